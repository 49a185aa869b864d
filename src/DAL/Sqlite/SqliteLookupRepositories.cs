/*
 * Lookup repositories for item groups and locations, backed by the shared SQLite database. Each
 * keeps a cached id-to-name dictionary. The cache is loaded in the constructor and reloaded after
 * every save or import and on each list request. Text to save is split into lines of the form "id
 * name" and written as entries. Lines without a numeric prefix get their position as id.
 */
namespace Indbo.DAL.Sqlite;

/// <summary>
/// An immutable id and name pair passed to the database when groups or locations are saved.
/// </summary>
public sealed class LookupEntry(int id, string name)
{
    public int Id { get; } = id;
    public string Name { get; } = name;
}

public sealed class SqliteGroupRepository : Indbo.Repository.IGroupRepository
{
    private readonly SqliteDatabase database;
    /// <summary>
    /// This cache is what the mapping methods read; it is reloaded from the database rather than
    /// edited in place.
    /// </summary>
    private Dictionary<int, string> groups;

    public SqliteGroupRepository(SqliteDatabase database)
    {
        this.database = database;
        groups = database.GetGroups();
    }

    public Dictionary<int, string> GroupItemStringDictionary => groups;

    public bool ImportGroups(string fileName)
    {
        groups = database.GetGroups();
        // The result is true when the database holds at least one group after the reload.
        return groups.Count > 0;
    }

    public void SaveGroups(string groupsToSave)
    {
        var entries = ParseEntries(groupsToSave);
        database.SaveGroups(entries);
        // Reloading after the save makes the cache hold the ids as the database stored them.
        groups = database.GetGroups();
    }

    public void CreateGroupsFromCsv(List<string> groupsFromTextFile)
    {
        // A null list becomes empty text, which parses to no entries.
        SaveGroups(string.Join(Environment.NewLine, groupsFromTextFile ?? []));
    }

    public List<string> GetGroupsAsList()
    {
        groups = database.GetGroups();
        // Names come back sorted by id.
        return groups.OrderBy(entry => entry.Key).Select(entry => entry.Value).ToList();
    }

    public string MapGroupFromNumberToString(int number)
    {
        return groups.TryGetValue(number, out var name) ? name : "NA";
    }

    public int MapGroupFromStringToNumber(string groupAsText)
    {
        // Matching is by substring on the first entry found; when nothing matches, the default
        // pair's key 0 is returned.
        var entry = groups.FirstOrDefault(entry => entry.Value != null && entry.Value.Contains(groupAsText));
        return entry.Key;
    }

    private static List<LookupEntry> ParseEntries(string text)
    {
        // Empty lines are removed before numbering, so the index counts only non-empty lines; a
        // whitespace-only line still takes an index but is then dropped because its name is blank.
        return (text ?? string.Empty)
            .Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries)
            .Select((line, index) => ParseEntry(index, line))
            .Where(entry => !string.IsNullOrWhiteSpace(entry.Name))
            .ToList();
    }

    private static LookupEntry ParseEntry(int fallbackId, string line)
    {
        line = line.Trim();
        var separator = line.IndexOf(' ');
        // For "05 Kitchen", the prefix "05" parses to id 5 and the name is "Kitchen"; for
        // "Kitchen" alone there is no space, so the fallback index is used.
        if (separator > 0 && int.TryParse(line[..separator], out var id))
            return new LookupEntry(id, line[(separator + 1)..].Trim());
        return new LookupEntry(fallbackId, line.Trim());
    }
}

public sealed class SqliteLocationRepository : Indbo.Repository.ILocationRepository
{
    private readonly SqliteDatabase database;
    /// <summary>
    /// This cache is reloaded from the database after each save or import and on each list request.
    /// </summary>
    private Dictionary<int, string> locations;

    public SqliteLocationRepository(SqliteDatabase database)
    {
        this.database = database;
        locations = database.GetLocations();
    }

    public Dictionary<int, string> LocationItemStringDictionary => locations;

    public bool ImportLocationsFromCsv(string fileName)
    {
        locations = database.GetLocations();
        return locations.Count > 0;
    }

    public void SaveLocationsToFile(string locationsToSave)
    {
        var entries = ParseEntries(locationsToSave);
        database.SaveLocations(entries);
        locations = database.GetLocations();
    }

    public void CreateLocationsFromCsv(List<string> locationsFromTextFile)
    {
        SaveLocationsToFile(string.Join(Environment.NewLine, locationsFromTextFile ?? []));
    }

    public List<string> GetLocationsAsList()
    {
        locations = database.GetLocations();
        // Names come back sorted by id.
        return locations.OrderBy(entry => entry.Key).Select(entry => entry.Value).ToList();
    }

    public string MapLocationFromNumberToString(int number)
    {
        return locations.TryGetValue(number, out var name) ? name : "NA";
    }

    public int MapLocationFromStringToNumber(string locationAsText)
    {
        // Returns the key of the first location whose name contains the text, or 0 when none does.
        var entry = locations.FirstOrDefault(entry => entry.Value != null && entry.Value.Contains(locationAsText));
        return entry.Key;
    }

    private static List<LookupEntry> ParseEntries(string text)
    {
        return (text ?? string.Empty)
            .Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries)
            .Select((line, index) => ParseEntry(index, line))
            .Where(entry => !string.IsNullOrWhiteSpace(entry.Name))
            .ToList();
    }

    private static LookupEntry ParseEntry(int fallbackId, string line)
    {
        line = line.Trim();
        var separator = line.IndexOf(' ');
        if (separator > 0 && int.TryParse(line[..separator], out var id))
            return new LookupEntry(id, line[(separator + 1)..].Trim());
        return new LookupEntry(fallbackId, line.Trim());
    }
}
