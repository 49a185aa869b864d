/*
 * Database operations the database endpoints delegate to: the active file path, a revision number,
 * and create, open, save-as and XML/CSV import by path.
 */
namespace Indbo.BLL.DatabaseManager
{
    public interface IDatabaseManager
    {
        string ActiveDatabasePath { get; }

        long GetDataRevision();
        void CreateNew(string path);
        void Open(string path);
        void SaveAs(string path);
        void ImportXml(string sourcePath, string destinationPath);
        void ImportCsv(string sourcePath, string destinationPath);
    }
}
