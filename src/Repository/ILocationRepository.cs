using System.Collections.Generic;

namespace Indbo.Repository
{
    public interface ILocationRepository
    {
        bool ImportLocationsFromCsv(string fileName);

        void SaveLocationsToFile(string groupsToSave);

        void CreateLocationsFromCsv(List<string> groupsFromTextFile);
        Dictionary<int, string> LocationItemStringDictionary { get; }
        List<string> GetLocationsAsList();
        string MapLocationFromNumberToString(int number);
        int MapLocationFromStringToNumber(string locationAsText);
    }
}
