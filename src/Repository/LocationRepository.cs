/*
 * Keeps item locations as a numbered dictionary loaded from a text file under a registry-given
 * directory, or under the working directory when that value is empty. It works the same way as the
 * file-based group store. The constructor imports the file, or writes six default locations when
 * the import fails. Saving writes the text in ISO-8859-1 and re-imports it, so each key is the
 * line's position. The last text read can recreate a missing location file.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Unity;
using Util;

namespace Indbo.Repository;

public class LocationRepository : ILocationRepository
{
    private Dictionary<int, string> locationItemStringDictionary;
    public Dictionary<int, string> LocationItemStringDictionary
    {
        get => locationItemStringDictionary;
        set => locationItemStringDictionary = value;
    }

    /// <summary>
    /// This holds the text of the last import, one line per location each followed by a newline,
    /// for rewriting a deleted location file.
    /// </summary>
    private string locationsAsStrings = "";

    [InjectionConstructor]
    public LocationRepository()
    {
        // The dictionary has no value yet in a new instance, so the import runs on each
        // construction.
        if (LocationItemStringDictionary == null)
        {
            var locationFile = GetCurrentLocationFile();
            // When the current file imports, the defaults below are skipped.
            if (ImportLocationsFromCsv(locationFile)) return;

            locationItemStringDictionary = new Dictionary<int, string>();
            // The six defaults take keys 0 to 5, the same positions a re-import assigns.
            locationItemStringDictionary.Add(0, "00 lokale ukendt");
            locationItemStringDictionary.Add(1, "01 stue");
            locationItemStringDictionary.Add(2, "02 køkken");
            locationItemStringDictionary.Add(3, "03 værelse");
            locationItemStringDictionary.Add(4, "04 bad");
            locationItemStringDictionary.Add(5, "05 kontor");
            var valueCollection = from kvp in locationItemStringDictionary select kvp.Value;
            locationsAsStrings = string.Join(Environment.NewLine, valueCollection);
            // Writing the defaults re-imports them, rebuilding the dictionary from the written
            // lines.
            SaveLocationsToFile(locationsAsStrings);
        }
    }

    private static string GetCurrentLocationFile()
    {
        var regData = Registry.ReadKeyValueFromRegistry("IndboCore", "LastSavedDbDir");
        Console.WriteLine("ReadKeyValueFromRegistry('{0}') returns '{1}'", "LastSavedDbDir", regData);
        string fileName;
        if (regData != "")
        {
            // With a registry value of X, the file is X\location\location.dk.txt.
            fileName = regData + "\\location\\location.dk.txt";
        }
        else
        {
            fileName = Directory.GetCurrentDirectory() + "\\Setup\\location\\location.dk.txt";
        }

        return fileName;
    }

    public List<string> GetLocationsAsList()
    {
        return locationItemStringDictionary.Values.ToList();
    }


    public bool ImportLocationsFromCsv(string fileName)
    {
        // The literal "lastSavedDbDir" selects the current location file.
        if (fileName == "lastSavedDbDir")
        {
            fileName =  GetCurrentLocationFile();
        }

        try
        {
            if (File.Exists(fileName))
            {
                locationsAsStrings = "";
                // The ISO-8859-1 encoding matches what SaveLocationsToFile writes.
                List<string> locations = [.. File.ReadLines(fileName, Encoding.GetEncoding("iso-8859-1"))];
                if (locations.Count > 0)
                {
                    locations.ForEach(text =>
                    {
                        locationsAsStrings += text;
                        locationsAsStrings += System.Environment.NewLine;
                    });
                    CreateLocationsFromCsv(locations);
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
                // Only the current location file is recreated, and only when earlier text exists;
                // any other missing file returns false.
                if (locationsAsStrings.Length > 0 && fileName == GetCurrentLocationFile())
                {
                    // The save re-imports the newly written file, which exists by then, so this
                    // branch is not entered again.
                    SaveLocationsToFile(locationsAsStrings);
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            return false;
        }
        return false;
    }

    public void CreateLocationsFromCsv(List<string> locationsFromTextFile)
    {
        int count = 0;
        // The old dictionary is replaced, and each line's key is its position, starting at 0.
        locationItemStringDictionary = [];
        locationsFromTextFile.ForEach(locationName =>
        {
            Console.WriteLine(locationName);
            locationItemStringDictionary.Add(count++, locationName);
        });
    }

    public void SaveLocationsToFile(string locationsToSave)
    {
        var fileToWriteTo = GetCurrentLocationFile();

        try
        {
            if (!File.Exists(fileToWriteTo) && !Directory.Exists(Path.GetDirectoryName(fileToWriteTo)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileToWriteTo));
                Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(Path.GetDirectoryName(fileToWriteTo)));
            }

            File.WriteAllText(fileToWriteTo, locationsToSave, Encoding.GetEncoding("iso-8859-1"));
            ImportLocationsFromCsv(fileToWriteTo);
        }
        catch (Exception ex)
        {
            // Errors are shown and swallowed, and the previous dictionary stays in place.
            MessageBox.Show("Kunne ikke opdatere grupper, fejlen er: " + ex.Message, "Fejl", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    public string MapLocationFromNumberToString(int number)
    {
        try
        {
            // Keys run from 0 to Count-1, so with six locations, 6 returns "NA".
            if (number >= 0 && number < locationItemStringDictionary.Count)
                return locationItemStringDictionary[number];
        }
        catch (Exception _)
        {
            return "NA";
        }
        return "NA";
    }

    public int MapLocationFromStringToNumber(string locationAsText)
    {
        // This is a substring match on the first hit; it returns 0 when no location name contains
        // the text.
        return locationItemStringDictionary.FirstOrDefault(x => x.Value != null && x.Value.Contains(locationAsText)).Key;
    }
        
}
