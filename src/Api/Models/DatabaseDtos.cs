/*
 * JSON request bodies for database calls: a single path, or a source and destination pair.
 */
using Indbo.Models;

namespace Indbo.Api.Models;

public class DatabasePathRequest
{
    public string Path { get; set; }
}

public class DatabaseImportRequest
{
    public string SourcePath { get; set; }
    public string DestinationPath { get; set; }
}
