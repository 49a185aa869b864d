/*
 * Exposes the active database over HTTP under api/database. Every action hands the request path
 * straight to the injected IDatabaseManager, whether it reads the path or the data revision,
 * creates, opens or saves as, or imports XML or CSV into a destination file. Only the two import
 * actions catch exceptions. IsImportError picks out I/O, format, XML and SQLite failures, which
 * become a 400 carrying the exception message. Any other exception, or any failure from the other
 * actions, propagates out of the action.
 */
using Indbo.Api.Models;
using Indbo.BLL.DatabaseManager;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using System.Xml;

namespace Indbo.Api.Controllers;

[ApiController]
[Route("api/database")]
public class DatabasesController( IDatabaseManager databaseManager ) : ControllerBase
{
    private readonly IDatabaseManager databaseManager = databaseManager;

    [HttpGet]
    public ActionResult<string> GetActiveDatabase() => Ok( databaseManager.ActiveDatabasePath );

    [HttpGet("revision")]
    public ActionResult<long> GetDataRevision() => Ok( databaseManager.GetDataRevision() );

    [HttpPost("new")]
    public IActionResult CreateNew( [FromBody] DatabasePathRequest request )
    {
        databaseManager.CreateNew( request.Path );
        return Ok();
    }

    [HttpPost("open")]
    public IActionResult Open( [FromBody] DatabasePathRequest request )
    {
        databaseManager.Open( request.Path );
        return Ok();
    }

    [HttpPost("save-as")]
    public IActionResult SaveAs( [FromBody] DatabasePathRequest request )
    {
        databaseManager.SaveAs( request.Path );
        return Ok();
    }

    [HttpPost("import-xml")]
    public IActionResult ImportXml( [FromBody] DatabaseImportRequest request )
    {
        // The catch filter runs before the stack unwinds, so an exception it rejects reaches the
        // framework's error handling unchanged rather than being caught and rethrown.
        try
        {
            databaseManager.ImportXml( request.SourcePath, request.DestinationPath );
            return Ok();
        }
        catch ( Exception exception ) when ( IsImportError( exception ) )
        {
            return BadRequest( exception.Message );
        }
    }

    [HttpPost("import-csv")]
    public IActionResult ImportCsv( [FromBody] DatabaseImportRequest request )
    {
        try
        {
            databaseManager.ImportCsv( request.SourcePath, request.DestinationPath );
            return Ok();
        }
        catch ( Exception exception ) when ( IsImportError( exception ) )
        {
            return BadRequest( exception.Message );
        }
    }

    /// <summary>
    /// These are the exception types treated as bad import input. The `is` pattern also accepts
    /// subclasses, so FileNotFoundException, for example, counts as an IOException and gives 400.
    /// </summary>
    private static bool IsImportError( Exception exception )
        => exception is IOException
            or InvalidOperationException
            or FormatException
            or InvalidDataException
            or XmlException
            or SqliteException;
}
