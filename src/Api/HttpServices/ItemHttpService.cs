/*
 * Implements IItemManager as a client of the items API on localhost port 5050, so code written
 * against the manager interface works over HTTP. Loads send a GET, optionally with a fileName
 * query, and turn the returned ItemDto JSON back into Item objects. Stores map Items to DTOs and
 * POST them as JSON. Each network call blocks on HttpClient.Send and swallows any exception, so
 * failures show up only as an empty collection or false.
 */
using Indbo.Api.Models;
using Indbo.BLL.ItemManager;
using Indbo.Models;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace Indbo.Api.HttpServices
{
    public class ItemHttpService : IItemManager
    {
        private const string BaseUrl = "http://localhost:5050/api/items";

        /// <summary>
        /// Case-insensitive matching lets JSON property names bind regardless of casing; the same
        /// options serialize outgoing DTOs.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions =
            new() { PropertyNameCaseInsensitive = true };

        public ObservableCollection<Item> LoadItemsFromLastSavedDB()
            => FetchItems(BaseUrl);

        /// <summary>
        /// Uses the same URL as LoadItemsFromLastSavedDB, so the server picks the default source in
        /// both cases.
        /// </summary>
        public ObservableCollection<Item> LoadItems()
            => FetchItems(BaseUrl);

        public ObservableCollection<Item> LoadItems(string fileName)
        {
            // EscapeDataString percent-encodes the name, so a path containing spaces, & or ? stays
            // a single query value.
            string url = $"{BaseUrl}?fileName={Uri.EscapeDataString(fileName)}";
            return FetchItems(url);
        }

        /// <summary>
        /// One HttpClient per service instance is reused for every request. A call that exceeds 30
        /// seconds throws, and the callers turn that into an empty result or false.
        /// </summary>
        private readonly HttpClient _client = new() { Timeout = TimeSpan.FromSeconds(30) };

        private ObservableCollection<Item> FetchItems(string url)
        {
            try
            {
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
                using var response = _client.Send(httpRequest);
                // A non-success status falls through to the empty collection just as an exception
                // does, and a JSON body of null also yields an empty collection.
                if (response.IsSuccessStatusCode)
                {
                    var stream = response.Content.ReadAsStream();
                    var json = new StreamReader(stream).ReadToEnd();
                    var items = JsonSerializer.Deserialize<List<ItemDto>>(json, JsonOptions);
                    return items != null
                        ? new ObservableCollection<Item>(items.ConvertAll(ItemDtoMapper.ToDomain))
                        : new ObservableCollection<Item>();
                }
            }
            catch { }
            return new ObservableCollection<Item>();
        }

        public bool StoreItems(ObservableCollection<Item> items)
            => PostItems(BaseUrl, items);

        public bool StoreItems(string fileName, ObservableCollection<Item> items)
        {
            string url = $"{BaseUrl}?fileName={Uri.EscapeDataString(fileName)}";
            return PostItems(url, items);
        }

        private bool PostItems(string url, ObservableCollection<Item> items)
        {
            try
            {
                // A null items argument throws here and is reported as false like any other
                // failure.
                var dtos = items.Select(ItemDtoMapper.ToDto).ToList();
                var content = new StringContent(
                    JsonSerializer.Serialize(dtos, JsonOptions),
                    Encoding.UTF8,
                    "application/json");

                var httpRequest = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                using var response = _client.Send(httpRequest);
                return response.IsSuccessStatusCode;
            }
            catch { }
            return false;
        }

        public ObservableCollection<Item> LoadItemsFromCsv(string fileName)
        {
            try
            {
                string url = $"{BaseUrl}/from-csv?fileName={Uri.EscapeDataString(fileName)}";
                // The CSV import is a POST with no body; the file is named only in the query
                // string.
                var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
                using var response = _client.Send(httpRequest);
                if (response.IsSuccessStatusCode)
                {
                    var stream = response.Content.ReadAsStream();
                    var json = new StreamReader(stream).ReadToEnd();
                    var items = JsonSerializer.Deserialize<List<ItemDto>>(json, JsonOptions);
                    return items != null
                        ? new ObservableCollection<Item>(items.ConvertAll(ItemDtoMapper.ToDomain))
                        : new ObservableCollection<Item>();
                }
            }
            catch { }
            return new ObservableCollection<Item>();
        }

        public void MakeDummyItems()
        {
            // Loading dummy data is a no-op on the client
        }
    }
}
