using System.Net.Http;
using System.Text;
using System.Text.Json;
using Indbo.Api.Models;
using Indbo.BLL.GroupManager;

namespace Indbo.Api.HttpServices;

/// <summary>
/// Client for the groups API with a local cache keyed by group number. Each value is a whole
/// display line, such as "03 Tools".
/// </summary>
public class GroupHttpService : IGroupManager
{
    private const string BaseUrl = "http://localhost:5050/api/groups";

    private readonly HttpClient _client = new()
    {
        Timeout = TimeSpan.FromSeconds(10)
    };

    private Dictionary<int, string> _cache = new();

    public GroupHttpService()
    {
        // Construction makes a blocking request. If the API cannot be reached, it throws.
        RefreshCache();
    }

    private void RefreshCache()
    {
        var list = FetchListFromApi();
        BuildDictionary(list);
    }

    private List<string> FetchListFromApi()
    {
        // Any failure, including a timeout or bad JSON, throws and leaves the cache as it was.
        var request = new HttpRequestMessage(HttpMethod.Get, BaseUrl);
        using var response = _client.Send(request);

        response.EnsureSuccessStatusCode();

        var json = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
        var groups = JsonSerializer.Deserialize<List<GroupDto>>(json, options) ?? [];
        // Numbers are padded to two digits, and a negative number is replaced by its list
        // index. {3, "Tools"} gives "03 Tools"; {-1, "X"} at index 0 gives "00 X".
        return groups.Select((x, index) => $"{(x.Number >= 0 ? x.Number : index):00} {x.Name}").ToList();
    }

    private void BuildDictionary(List<string> list)
    {
        _cache = [];
        for (var i = 0; i < list.Count; i++)
        {
            var parts = list[i].Split(' ', 2);
            // The key is the leading number, or the line's index when the line has no space or no
            // numeric prefix. A duplicate key overwrites the earlier line.
            int key = parts.Length == 2 && int.TryParse(parts[0], out int n) ? n : i;
            _cache[key] = list[i];
        }
    }

    // ── IGroupManager members ─────────────────────────────────────

    public List<string> GetGroupsAsList() => [.. _cache.Values];

    public Dictionary<int, string> GroupItemStringDictionary => _cache;

    public string MapGroupFromNumberToString(int number)
        => _cache.TryGetValue(number, out var v) ? v : "NA";

    public int MapGroupFromStringToNumber(string groupAsText)
        => _cache.FirstOrDefault(x => x.Value != null && x.Value.Contains(groupAsText)).Key;

    public int GetGroupCount() => _cache.Count;

    /// <summary>Persist groups to the API.</summary>
    public void SaveGroups(string groupsToSave)
    {
        SaveGroupsAsync(groupsToSave).GetAwaiter().GetResult();
    }

    public async Task SaveGroupsAsync(string groupsToSave)
    {
        var groups = (groupsToSave ?? string.Empty)
            .Split(["\r\n", "\n"], StringSplitOptions.RemoveEmptyEntries)
            .Select((line, index) =>
            {
                var parts = line.Split(' ', 2);
                // Parsed like BuildDictionary. The index counts only non-empty lines, and a line
                // with no leading number becomes the whole name.
                int number = parts.Length == 2 && int.TryParse(parts[0], out var n) ? n : index;
                var name = parts.Length == 2 && int.TryParse(parts[0], out _) ? parts[1] : line;
                return new GroupDto { Number = number, Name = name };
            })
            .Where(x => !string.IsNullOrWhiteSpace(x.Name))
            .ToList();

        var json = JsonSerializer.Serialize(groups);
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        using (var response = await _client.PostAsync(BaseUrl, content))
        {
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(await response.Content.ReadAsStringAsync());
        }

        // Reloads from the server so the cache shows what was stored rather than the text sent.
        RefreshCache();
    }

    /// <summary>Collect the active groups dictionary and flush to the API.</summary>
    public void SaveCurrentGroupsToFile()
    {
        var text = string.Join(Environment.NewLine, _cache.Values);
        SaveGroups(text);
    }

    /// <summary>Re-load the groups from the API; the file name is not used.</summary>
    public bool ImportGroupsFromCsv(string fileName)
    {
        // The file name is ignored. Returns true only when the reload found at least one group.
        RefreshCache();
        return _cache.Count > 0;
    }

    /// <summary>Build the local group cache from a list of strings.</summary>
    public void CreateGroupsFromCsv(List<string> groupsFromTextFile)
    {
        // Replaces only the local cache; nothing is sent to the API.
        BuildDictionary(groupsFromTextFile);
    }
}
