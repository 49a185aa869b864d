/*
 * Keeps item groups as a numbered dictionary loaded from a text file. The file's path is built
 * from a directory in the registry, or from the working directory when that value is empty. The
 * constructor imports the file, or writes ten default groups when the import fails. Saving writes
 * the whole text in ISO-8859-1 and immediately re-imports it. Each group's key is therefore its
 * line position in the file. The last text read is kept so that a deleted group file can be
 * written again.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Unity;
using Util;

namespace Indbo.Repository;

public class GroupRepository : IGroupRepository
{
    private Dictionary<int, string> groupItemStringDictionary;
    public Dictionary<int, string> GroupItemStringDictionary
    {
        get => groupItemStringDictionary;
        set => groupItemStringDictionary = value;
    }

    /// <summary>
    /// This holds the text of the last import, one line per group each followed by a newline;
    /// ImportGroups uses it to recreate a missing group file.
    /// </summary>
    private string groupsAsStrings = "";

    [InjectionConstructor]
    public GroupRepository()
    {
        // In a freshly constructed instance the dictionary is still null here, so this branch runs
        // on every construction.
        if (GroupItemStringDictionary == null)
        {
            var groupFile = GetCurrentGroupFile();
            // A successful import of the current group file skips the defaults.
            if (ImportGroups(groupFile)) return;

            groupItemStringDictionary = new Dictionary<int, string>();
            // The defaults use keys 0 to 9, matching the positions they will get when the file is
            // re-imported.
            groupItemStringDictionary.Add(0, "00 Gruppe ikke defineret");
            groupItemStringDictionary.Add(1, "01 Bil, motor, tilbehør");
            groupItemStringDictionary.Add(2, "02 Diverse");
            groupItemStringDictionary.Add(3, "03 Særligt indbo (smykker...)");
            groupItemStringDictionary.Add(4, "04 Have, Hobby");
            groupItemStringDictionary.Add(5, "05 Køkken");
            groupItemStringDictionary.Add(6, "06 Møbler, lamper, tæpper");
            groupItemStringDictionary.Add(7, "07 Tv, hifi");
            groupItemStringDictionary.Add(8, "08 Elektronik");
            groupItemStringDictionary.Add(9, "09 PC, Mobil, tablets");
            var valueCollection = from kvp in groupItemStringDictionary select kvp.Value;
            groupsAsStrings = string.Join(Environment.NewLine, valueCollection);
            // SaveGroups writes the file and re-imports it, replacing this dictionary with one
            // built from the file's lines.
            SaveGroups(groupsAsStrings);
        }
    }


    private static string GetCurrentGroupFile()
    {
        var regData = Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedDbDir");
        Console.WriteLine("ReadKeyValueFromRegistry('{0}') returns '{1}'", "LastSavedDbDir", regData);
        string fileName;
        if (regData != "")
        {
            // With a registry value of X, the file is X\groups\groups.dk.txt.
            fileName = regData + "\\groups\\groups.dk.txt";
        }
        else
        {
            fileName = Directory.GetCurrentDirectory() + "\\Setup\\groups\\groups.dk.txt";
        }

        return fileName;
    }


    public List<string> GetGroupsAsList()
    {
        return groupItemStringDictionary.Values.ToList();
    }
        

    public bool ImportGroups(string fileName)
    {
        // The literal "lastSavedDbDir" is a sentinel that selects the current group file.
        if (fileName == "lastSavedDbDir")
        {
            fileName =  GetCurrentGroupFile();
        }

        try
        {
            if (File.Exists(fileName))
            {
                groupsAsStrings = "";
                // The file is read in the same ISO-8859-1 encoding that SaveGroups writes, so
                // characters such as "ø" survive the round trip.
                List<string> groups = [.. File.ReadLines(fileName, Encoding.GetEncoding("iso-8859-1"))];
                if (groups.Count > 0)
                {
                    groups.ForEach(text =>
                    {
                        groupsAsStrings += text;
                        groupsAsStrings += System.Environment.NewLine;
                    });
                    // An empty file is not imported: it returns false and leaves the cached text
                    // cleared.
                    CreateGroupsFromCsv(groups);
                    return true;
                }
            }
            else
            {
                if (!File.Exists(fileName) && !Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(Path.GetDirectoryName(fileName)));
                }
                // A missing group file is recreated from the last text read, if there is one;
                // any other missing file is not imported.
                if (groupsAsStrings.Length > 0 && fileName == GetCurrentGroupFile())
                {
                    // SaveGroups writes the file and then calls ImportGroups on it; the file now
                    // exists, so this branch is not reached again.
                    SaveGroups(groupsAsStrings);
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            // Any I/O failure is reported and treated as a failed import.
            MessageBox.Show(ex.Message);
            return false;
        }
        return false;
    }


    public void CreateGroupsFromCsv(List<string> groupsFromTextFile)
    {
        int count = 0;
        // Keys are line positions, so the third line gets key 2, whatever number its text starts
        // with.
        groupItemStringDictionary = [];
        groupsFromTextFile.ForEach(groupName =>
        {
            Console.WriteLine(groupName);
            groupItemStringDictionary.Add(count++, groupName);
        });
    }

    public void SaveGroups(string groupsToSave)
    {
        var fileToWriteTo = GetCurrentGroupFile();

        try
        {
            if (!File.Exists(fileToWriteTo) && !Directory.Exists(Path.GetDirectoryName(fileToWriteTo)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileToWriteTo));
                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(Path.GetDirectoryName(fileToWriteTo)));
            }

            File.WriteAllText(fileToWriteTo, groupsToSave, Encoding.GetEncoding("iso-8859-1"));
            ImportGroups(fileToWriteTo);
        }
        catch (Exception ex)
        {
            // The failure is shown and swallowed, and the dictionary keeps its previous contents.
            MessageBox.Show("Kunne ikke opdatere grupper, fejlen er: " + ex.Message, "Fejl", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    public string MapGroupFromNumberToString(int number)
    {
        try
        {
            // Keys run from 0 to Count-1 as assigned on import, so with 10 groups, 10 or -1
            // returns "NA".
            if (number >= 0 && number < groupItemStringDictionary.Count)
                return groupItemStringDictionary[number];
        }
        catch (Exception _)
        {
            return "NA";
        }
        return "NA";
    }

    public int MapGroupFromStringToNumber(string groupAsText)
    {
        // Matching is a substring test; when no name contains the text, the default pair's key 0
        // is returned.
        return groupItemStringDictionary.FirstOrDefault(x => x.Value != null && x.Value.Contains(groupAsText)).Key;
    }
}
