using System.Collections.Generic;

namespace Indbo.BLL.LocationManager
{
    public interface ILocationManager
    {
        bool ImportLocationsFromCsv(string fileName);
        void SaveCurrentLocationsToFile();
        void SaveLocationsToFile(string groupsToSave);
        void CreateLocationsFromCsv(List<string> groupsFromTextFile);
        Dictionary<int, string> LocationItemStringDictionary { get; }
        List<string> GetLocationsAsList();
        string MapLocationFromNumberToString(int number);
        int MapLocationFromStringToNumber(string groupAsText);
        int GetLocationCount();
    }
}
