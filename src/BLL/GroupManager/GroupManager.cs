/*
 * Group manager that forwards each operation to an injected group repository, which owns the group
 * list and its number-to-text dictionary. Only SaveCurrentGroupsToFile and GetGroupCount read that
 * dictionary here; everything else is a direct call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Indbo.Repository;
using Unity;

namespace Indbo.BLL.GroupManager
{
    public class GroupManager : IGroupManager
    {
        private IGroupRepository groupRepository;

        /// <summary>
        /// Tells the Unity container to build the manager through this constructor.
        /// </summary>
        [InjectionConstructor]
        public GroupManager(IGroupRepository groupRepository)
        {
            this.groupRepository = groupRepository;
        }

        public bool ImportGroupsFromCsv(string fileName)
        {
            return groupRepository.ImportGroups(fileName);
        }

        /// <summary>
        /// Rebuilds the text form from the dictionary values, one group per line joined with the
        /// platform newline, and saves it through the repository. The saved order is therefore the
        /// dictionary's enumeration order.
        /// </summary>
        public void SaveCurrentGroupsToFile()
        {
            var groupLines = groupRepository.GroupItemStringDictionary.Select(kvp => kvp.Value);
            var groupsText = string.Join(Environment.NewLine, groupLines);
            groupRepository.SaveGroups(groupsText);
        }

        public void SaveGroups(string groupsToSave)
        {
            groupRepository.SaveGroups(groupsToSave);
        }

        public async Task SaveGroupsAsync(string groupsToSave)
        {
            // Runs the synchronous repository save on a thread-pool thread. The task completes
            // when the save ends and faults with any exception it throws.
            await Task.Run(() => groupRepository.SaveGroups(groupsToSave));
        }

        public void CreateGroupsFromCsv(List<string> groupsFromTextFile)
        {
            groupRepository.CreateGroupsFromCsv(groupsFromTextFile);
        }

        public Dictionary<int, string> GroupItemStringDictionary => groupRepository.GroupItemStringDictionary;

        public List<string> GetGroupsAsList()
        {
            return groupRepository.GetGroupsAsList();
        }

        public string MapGroupFromNumberToString(int number)
        {
            return groupRepository.MapGroupFromNumberToString(number);
        }

        public int MapGroupFromStringToNumber(string groupAsText)
        {
            return groupRepository.MapGroupFromStringToNumber(groupAsText);
        }

        /// <summary>
        /// Counts the dictionary entries directly rather than the list returned by GetGroupsAsList.
        /// </summary>
        public int GetGroupCount()
        {
            return groupRepository.GroupItemStringDictionary.Count;
        }
    }
}
