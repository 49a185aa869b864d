/*
 * Carries only a message string, with no location data attached.
 */
namespace Indbo.Models
{
    public class LocationsUpdatedEventInfo
    {
        public string Message { get; set; }
    }
}
