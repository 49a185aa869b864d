/*
 * Data-layer group storage with import, text saving, CSV creation, a number-to-text dictionary and
 * lookups in both directions, lacking the manager's async save and count.
 */
using System.Collections.Generic;

namespace Indbo.Repository
{
    public interface IGroupRepository
    {
        bool ImportGroups(string fileName);
        void SaveGroups(string groupsToSave);
        void CreateGroupsFromCsv(List<string> groupsFromTextFile);
        Dictionary<int, string> GroupItemStringDictionary { get; }

        List<string> GetGroupsAsList();

        string MapGroupFromNumberToString(int number);
        int MapGroupFromStringToNumber(string groupAsText);
    }
}
