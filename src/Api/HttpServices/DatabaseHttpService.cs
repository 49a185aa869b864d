/*
 * Implements the database-manager contract by calling a local HTTP API synchronously. Each member
 * sends one request to a fixed base address, blocks on the result, and passes the response to
 * EnsureSuccess before reading any body. The path commands share Post, which serializes a request
 * object to JSON, while the two reads parse the response body themselves. A non-success status
 * surfaces as an InvalidOperationException that carries the server's body text or the status code.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Indbo.Api.Models;
using Indbo.BLL.DatabaseManager;

namespace Indbo.Api.HttpServices;

public sealed class DatabaseHttpService : IDatabaseManager
{
    private const string BaseUrl = "http://localhost:5050/api/database";

    /// <summary>
    /// One client serves the whole instance, so the 30-second timeout applies to every call; a
    /// timeout is thrown from the blocking wait itself and never reaches EnsureSuccess.
    /// </summary>
    private readonly HttpClient client = new()
    {
        Timeout = TimeSpan.FromSeconds(30)
    };

    public string ActiveDatabasePath
    {
        get
        {
            using var response = client.GetAsync(BaseUrl).GetAwaiter().GetResult();
            EnsureSuccess(response);

            var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            // Accepts either a JSON string literal or plain text. With a JSON media type, a body
            // of "inv.db" in quotes deserializes to inv.db, and a JSON null becomes an empty
            // string; any other body is returned with surrounding whitespace trimmed.
            return string.Equals(response.Content.Headers.ContentType?.MediaType, "application/json", StringComparison.OrdinalIgnoreCase)
                ? JsonSerializer.Deserialize<string>(content) ?? string.Empty
                : content.Trim();
        }
    }

    public long GetDataRevision()
    {
        using var response = client.GetAsync($"{BaseUrl}/revision").GetAwaiter().GetResult();
        EnsureSuccess(response);

        var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        // The body must be a bare JSON number such as 42, or Deserialize throws.
        return JsonSerializer.Deserialize<long>(content);
    }

    public void CreateNew(string path)
    {
        Post("new", new DatabasePathRequest { Path = path });
    }

    public void Open(string path)
    {
        Post("open", new DatabasePathRequest { Path = path });
    }

    public void SaveAs(string path)
    {
        Post("save-as", new DatabasePathRequest { Path = path });
    }

    public void ImportXml(string sourcePath, string destinationPath)
    {
        Post("import-xml", new DatabaseImportRequest { SourcePath = sourcePath, DestinationPath = destinationPath });
    }

    public void ImportCsv(string sourcePath, string destinationPath)
    {
        Post("import-csv", new DatabaseImportRequest { SourcePath = sourcePath, DestinationPath = destinationPath });
    }

    /// <summary>
    /// The action is appended to the base address, so "save-as" posts to .../api/database/save-as.
    /// </summary>
    private void Post(string action, object data)
    {
        var json = JsonSerializer.Serialize(data);
        using var content = new StringContent(json, Encoding.UTF8, "application/json");
        using var response = client.PostAsync($"{BaseUrl}/{action}", content).GetAwaiter().GetResult();
        EnsureSuccess(response);
    }

    private static void EnsureSuccess(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
            return;

        // The error body becomes the message; if it is blank, the message falls back to the
        // numeric status, e.g. "HTTP 500".
        var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        throw new InvalidOperationException(string.IsNullOrWhiteSpace(content)
            ? $"Database operation failed with HTTP {(int)response.StatusCode}."
            : content);
    }
}
