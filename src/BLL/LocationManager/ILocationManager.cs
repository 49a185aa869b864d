/*
 * Location catalogue operations: saving newline-separated "NN name" text, importing from CSV, and
 * lookups between numbers and lines held in a dictionary. LocationHttpService implements it with a
 * cache backed by the API.
 */
using System.Collections.Generic;

namespace Indbo.BLL.LocationManager
{
    public interface ILocationManager
    {
        bool ImportLocationsFromCsv(string fileName);
        void SaveCurrentLocationsToFile();
        void SaveLocationsToFile(string locationsToSave);
        void CreateLocationsFromCsv(List<string> locationsFromTextFile);
        Dictionary<int, string> LocationItemStringDictionary { get; }
        List<string> GetLocationsAsList();
        string MapLocationFromNumberToString(int number);
        int MapLocationFromStringToNumber(string locationAsText);
        int GetLocationCount();
    }
}
