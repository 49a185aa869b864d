/*
 * Event payload that carries a single text message about updated groups.
 */
namespace Indbo.Models
{
    public class GroupsUpdatedEventInfo
    {
        public string Message { get; set; }
    }
}
