/*
 * Data-layer location storage that mirrors the location manager contract, lacking only its count
 * and save-current operations.
 */
using System.Collections.Generic;

namespace Indbo.Repository
{
    public interface ILocationRepository
    {
        bool ImportLocationsFromCsv(string fileName);

        void SaveLocationsToFile(string locationsToSave);

        void CreateLocationsFromCsv(List<string> locationsFromTextFile);
        Dictionary<int, string> LocationItemStringDictionary { get; }
        List<string> GetLocationsAsList();
        string MapLocationFromNumberToString(int number);
        int MapLocationFromStringToNumber(string locationAsText);
    }
}
