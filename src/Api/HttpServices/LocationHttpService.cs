/*
 * Implements ILocationManager against the locations API and keeps a local dictionary from location
 * number to the full "NN name" line. The constructor fills it with a blocking GET, and a
 * successful save fetches it again, so mapping, listing and counting are served from memory.
 * Saving parses text lines into DTOs, POSTs them, and throws InvalidOperationException with the
 * response body on a non-success status. Unlike the item client, fetch and save failures here
 * throw rather than being swallowed.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Indbo.Api.Models;
using Indbo.BLL.LocationManager;

namespace Indbo.Api.HttpServices
{
    public class LocationHttpService : ILocationManager
    {
        private const string BaseUrl = "http://localhost:5050/api/locations";

        /// <summary>
        /// Each request blocks for at most 10 seconds before throwing.
        /// </summary>
        private readonly HttpClient _client = new() { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Keys are location numbers and values are the whole formatted line including its number,
        /// so 7 maps to "07 Garage". BuildDictionary swaps in a new instance rather than clearing
        /// this one.
        /// </summary>
        private Dictionary<int, string> _cache = new();

        public LocationHttpService()
        {
            // Construction makes a network call, so it throws if the API cannot be reached or
            // answers with an error status.
            RefreshCache();
        }

        private void RefreshCache()
        {
            var list = FetchListFromApi();
            BuildDictionary(list);
        }

        private List<string> FetchListFromApi()
        {
            // A failure throws and leaves the cache as it was, as in the group client.
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, BaseUrl);
            using var response = _client.Send(httpRequest);
            response.EnsureSuccessStatusCode();
            var stream = response.Content.ReadAsStream();
            string json = new StreamReader(stream).ReadToEnd();
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var dtos = JsonSerializer.Deserialize<List<LocationDto>>(json, options) ?? new();
            // Rebuilds the "NN name" text that the rest of the class parses, using the list
            // position in place of a negative number. For example {Number = -1, Name = "Loft"} at
            // index 2 gives "02 Loft".
            return dtos.Select((x, index) =>
                $"{(x.Number >= 0 ? x.Number : index):00} {x.Name}").ToList();
        }

        private void BuildDictionary(List<string> list)
        {
            _cache = new Dictionary<int, string>();
            for (int i = 0; i < list.Count; i++)
            {
                var parts = list[i].Split(' ', 2);
                // A line whose first token is not an integer is keyed by its index. A later line
                // with the same number overwrites an earlier one, so the cache can hold fewer
                // entries than the list has lines.
                int key = parts.Length == 2 && int.TryParse(parts[0], out int n) ? n : i;
                _cache[key] = list[i];
            }
        }

        public List<string> GetLocationsAsList()
            => _cache.Values.ToList();

        /// <summary>
        /// Returns the live cache instance. A later refresh swaps in a new dictionary, so a
        /// reference taken earlier goes stale.
        /// </summary>
        public Dictionary<int, string> LocationItemStringDictionary => _cache;

        /// <summary>
        /// Returns the whole line, such as "07 Garage" for 7, or "NA" for an unknown number.
        /// </summary>
        public string MapLocationFromNumberToString(int number)
            => _cache.TryGetValue(number, out var v) ? v : "NA";

        /// <summary>
        /// Does a substring match over the full lines and returns the key of the first match in
        /// dictionary enumeration order. With no match, the default pair gives 0, and an empty
        /// search text matches any line.
        /// </summary>
        public int MapLocationFromStringToNumber(string locationAsText)
            => _cache.FirstOrDefault(x => x.Value != null && x.Value.Contains(locationAsText)).Key;

        public int GetLocationCount() => _cache.Count;

        public void SaveLocationsToFile(string locationsToSave)
        {
            var dtos = (locationsToSave ?? string.Empty)
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select((line, index) =>
                {
                    var parts = line.Split(' ', 2);
                    int number = parts.Length == 2 && int.TryParse(parts[0], out int n) ? n : index;
                    // A line with a space but no leading integer keeps its full text as the name.
                    // Blank-named lines are dropped only after numbering, so the fallback indexes
                    // count them; for example "05  " is dropped.
                    string name = parts.Length == 2 && int.TryParse(parts[0], out _) ? parts[1] : line;
                    return new LocationDto { Number = number, Name = name };
                })
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .ToList();

            var content = new StringContent(
                JsonSerializer.Serialize(dtos),
                Encoding.UTF8,
                "application/json");

            using var response = _client.Send(
                new HttpRequestMessage(HttpMethod.Post, BaseUrl) { Content = content });

            // The response body, such as the message carried by a 409 from the locations endpoint,
            // becomes the exception message, and the cache is left unrefreshed.
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

            // Re-reads from the server rather than keeping the posted list, so the cache matches
            // what the API returns.
            RefreshCache();
        }

        public void SaveCurrentLocationsToFile()
        {
            // Cache values already carry their number prefix, so they parse back to the same
            // numbers when saved.
            string text = string.Join(Environment.NewLine, _cache.Values);
            SaveLocationsToFile(text);
        }

        /// <summary>
        /// The fileName is ignored: this only re-fetches from the API and reports whether any
        /// location came back.
        /// </summary>
        public bool ImportLocationsFromCsv(string fileName)
        {
            // API returns already-imported data; reload from API
            RefreshCache();
            return _cache.Count > 0;
        }

        public void CreateLocationsFromCsv(List<string> locationsFromTextFile)
        {
            // Replaces only the local cache from the given lines; nothing is sent to the server.
            BuildDictionary(locationsFromTextFile);
        }
    }
}
