/*
 * Group catalogue operations in the same number-to-line shape as locations: import, saving
 * newline-separated text either synchronously or asynchronously, a number-to-line dictionary, and
 * mappings in both directions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Indbo.BLL.GroupManager
{
    public interface IGroupManager
    {
        bool ImportGroupsFromCsv(string fileName);
        void SaveGroups(string groupsToSave);
        /// <summary>
        /// The groups endpoint awaits this overload and turns an InvalidOperationException from it
        /// into 409.
        /// </summary>
        Task SaveGroupsAsync(string groupsToSave);
        void SaveCurrentGroupsToFile();
        void CreateGroupsFromCsv(List<string> groupsFromTextFile);
        Dictionary<int, string> GroupItemStringDictionary { get; }
        List<string> GetGroupsAsList();
        string MapGroupFromNumberToString(int number);
        int MapGroupFromStringToNumber(string groupAsText);
        int GetGroupCount();
    }
}
