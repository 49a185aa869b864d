/*
 * Carries an item count together with a message text.
 */
using Caliburn.Micro;

namespace Indbo.Models
{
    public class ItemEventInfo
    {
        public int NumberOfItems { get; set; }
        public string Message { get; set; }
    }
}
