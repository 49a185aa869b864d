namespace Indbo.Api.Models;

// Represents a group as seen over the HTTP API.
public class GroupDto
{
    /// <summary>
    /// Group key. The HTTP client replaces a negative number by the group's list position.
    /// </summary>
    public int Number { get; set; }

    // Human-readable name of the group.
    public string Name { get; set; } = string.Empty;
}
