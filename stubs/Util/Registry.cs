// Stand-in for the maker's Util.Registry helper, which no registry serves. There is no Windows
// registry here, so each key's values are kept as JSON in a small file under the user's
// application-data folder.
using System.Text.Json;

namespace Util;

public static class Registry
{
    private static readonly object Sync = new();

    /// <summary>
    /// Returns the stored text, or "" when the value has never been written.
    /// </summary>
    public static string ReadKeyValueFromRegistry(string key, string valueName)
    {
        lock (Sync)
        {
            return Load(key).TryGetValue(valueName, out var value) ? value : "";
        }
    }

    public static bool WriteKeyToRegistry(string key, string valueName, string value)
    {
        lock (Sync)
        {
            var values = Load(key);
            values[valueName] = value;
            var path = KeyFile(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
            return true;
        }
    }

    private static Dictionary<string, string> Load(string key)
    {
        var path = KeyFile(key);
        return File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? []
            : [];
    }

    private static string KeyFile(string key) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Util", "Registry", key + ".json");
}
