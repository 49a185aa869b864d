/*
 * Implements the database-manager contract in process by delegating to a SQLite database object,
 * using the item repository only for CSV import. Path commands pass straight through. Both imports
 * first check that the source file exists; the CSV import also parses the items up front and
 * refuses an empty result before the database is touched.
 */
using Indbo.DAL.ItemRepository;
using Indbo.DAL.Sqlite;

namespace Indbo.BLL.DatabaseManager;

public sealed class DatabaseManager : IDatabaseManager
{
    private readonly SqliteDatabase database;
    private readonly IItemRepository itemRepository;

    public DatabaseManager(SqliteDatabase database, IItemRepository itemRepository)
    {
        this.database = database;
        this.itemRepository = itemRepository;
    }

    public string ActiveDatabasePath => database.ActivePath;

    public long GetDataRevision()
    {
        return database.GetDataRevision();
    }

    public void Initialize()
    {
        database.Initialize();
    }

    public void CreateNew(string path)
    {
        database.CreateEmpty(path);
    }

    public void Open(string path)
    {
        database.Open(path);
    }

    public void SaveAs(string path)
    {
        database.SaveAs(path);
    }

    public void ImportXml(string sourcePath, string destinationPath)
    {
        if (!File.Exists(sourcePath))
            throw new FileNotFoundException("The selected XML file was not found.", sourcePath);

        database.ImportXml(sourcePath, destinationPath);
    }

    public void ImportCsv(string sourcePath, string destinationPath)
    {
        if (!File.Exists(sourcePath))
            throw new FileNotFoundException("The selected CSV file was not found.", sourcePath);

        // The CSV is parsed here, and both the source path and the parsed items are handed on to
        // the database.
        var items = itemRepository.LoadItemsFromCsv(sourcePath);
        // A file that yields zero items raises InvalidDataException, so the destination is never
        // written.
        if (items.Count == 0)
            throw new InvalidDataException("The CSV file did not contain any valid inventory items.");

        database.ImportCsv(sourcePath, destinationPath, items);
    }
}
