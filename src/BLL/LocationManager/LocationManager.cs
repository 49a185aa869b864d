/*
 * Location manager that passes each call to an injected location repository, which holds the
 * location list and its number-to-text dictionary. Only saving the current set and counting read
 * that dictionary here; the remaining members return or forward the repository's results
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Indbo.Repository;
using Unity;

namespace Indbo.BLL.LocationManager
{
    public class LocationManager : ILocationManager
    {
        private ILocationRepository locationRepository;

        /// <summary>
        /// Marks this as the constructor the Unity container uses to inject the repository.
        /// </summary>
        [InjectionConstructor]
        public LocationManager(ILocationRepository locationRepository)
        {
            this.locationRepository = locationRepository;
        }

        public bool ImportLocationsFromCsv(string fileName)
        {
            return locationRepository.ImportLocationsFromCsv(fileName);
        }

        /// <summary>
        /// Joins the dictionary values with the platform newline, one location per line in
        /// enumeration order. The text then goes through the same repository save that
        /// SaveLocationsToFile uses.
        /// </summary>
        public void SaveCurrentLocationsToFile()
        {
            var locationLines = locationRepository.LocationItemStringDictionary.Select(kvp => kvp.Value);
            var locationsText = string.Join(Environment.NewLine, locationLines);
            locationRepository.SaveLocationsToFile(locationsText);
        }

        public void SaveLocationsToFile(string locationsToSave)
        {
            locationRepository.SaveLocationsToFile(locationsToSave);
        }

        public void CreateLocationsFromCsv(List<string> locationsFromTextFile)
        {
            locationRepository.CreateLocationsFromCsv(locationsFromTextFile);
        }

        public Dictionary<int, string> LocationItemStringDictionary => locationRepository.LocationItemStringDictionary;

        public List<string> GetLocationsAsList()
        {
            return locationRepository.GetLocationsAsList();
        }

        public string MapLocationFromNumberToString(int number)
        {
            return locationRepository.MapLocationFromNumberToString(number);
        }

        public int MapLocationFromStringToNumber(string locationAsText)
        {
            return locationRepository.MapLocationFromStringToNumber(locationAsText);
        }

        public int GetLocationCount()
        {
            // The count is read from the dictionary property on each call, so it reflects whatever
            // the repository currently exposes.
            return locationRepository.LocationItemStringDictionary.Count;
        }
    }
}
