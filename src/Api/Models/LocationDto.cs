namespace Indbo.Api.Models;

// Represents a location as seen over the HTTP API.
public class LocationDto
{
    /// <summary>
    /// Location key, paired with Name the same way GroupDto pairs group numbers and names.
    /// </summary>
    public int Number { get; set; }

    // Human-readable name of the location.
    public string Name { get; set; } = string.Empty;
}
