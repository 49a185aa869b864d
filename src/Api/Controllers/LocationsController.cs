/*
 * Applies the same text-to-DTO translation as the groups endpoint to locations under
 * api/locations, but saves through the synchronous SaveLocationsToFile. GET parses each manager
 * line into a number and a name. POST rebuilds zero-padded lines and maps an
 * InvalidOperationException to 409 Conflict.
 */
using System.Linq;
using System.Collections.Generic;
using Indbo.BLL.LocationManager;
using Microsoft.AspNetCore.Mvc;
using Indbo.Api.Models;

namespace Indbo.Api.Controllers
{
    [ApiController]
    [Route("api/locations")]
    public class LocationsController : ControllerBase
    {
        private readonly ILocationManager _locationManager;

        public LocationsController(ILocationManager locationManager)
        {
            _locationManager = locationManager;
        }

        [HttpGet]
        public ActionResult<List<LocationDto>> GetLocations()
        {
            var locations = _locationManager.GetLocationsAsList()
                .Select((line, index) =>
                {
                    var parts = line?.Split(' ', 2);
                    // When the first token is not an integer, the line's index becomes the number,
                    // and a null line yields an empty name. For example "07 Garage" gives 7 and
                    // "Garage".
                    int number = parts != null && parts.Length == 2 && int.TryParse(parts[0], out var n) ? n : index;
                    string name = parts != null && parts.Length == 2 ? parts[1] : (line ?? string.Empty);
                    return new LocationDto { Number = number, Name = name };
                })
                .ToList();

            return Ok(locations);
        }

        [HttpPost]
        public IActionResult SaveLocations([FromBody] List<LocationDto> locations)
        {
            // {Number = 7, Name = "Garage"} becomes "07 Garage". Negative numbers keep their sign,
            // so -1 gives "-01".
            string locationsText = string.Join(
                Environment.NewLine,
                (locations ?? new List<LocationDto>()).Select(x => $"{x.Number:00} {x.Name}"));

            try
            {
                // An InvalidOperationException from the manager, such as the one
                // LocationHttpService throws when the server rejects a POST, becomes 409 with its
                // message.
                _locationManager.SaveLocationsToFile(locationsText);
                return Ok();
            }
            catch (InvalidOperationException exception)
            {
                return Conflict(exception.Message);
            }
        }
    }
}
