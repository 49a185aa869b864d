/*
 * Keeps the status bar's message and item count in step with ItemEventInfo events published on the
 * event aggregator passed in. Each event overwrites both values.
 */
using Caliburn.Micro;
using Indbo.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Indbo.ViewModels
{
    public class StatusbarViewModel : Screen, IHandle<ItemEventInfo>
    {
        private readonly IEventAggregator events;
        private string statusbarMessage;
        private int recordCount;

        public StatusbarViewModel(IEventAggregator events)
        {
            this.events = events;
            // Handlers run on the publisher's thread, so the property updates happen on whatever
            // thread publishes the event.
            events.SubscribeOnPublishedThread(this);
        }

        public string StatusbarMessage
        {
            get => statusbarMessage;
            set
            {
                // Notifies on every set, even when the value is unchanged.
                statusbarMessage = value;
                NotifyOfPropertyChange(() => StatusbarMessage);
            }
        }

        public int RecordCount
        {
            get => recordCount;
            set
            {
                recordCount = value;
                NotifyOfPropertyChange(() => RecordCount);
            }
        }

        /// <summary>
        /// Copies the count and message from the event and always returns a completed task whose
        /// result is true.
        /// </summary>
        public Task<bool> Handle(ItemEventInfo itemInfo)
        {
            RecordCount = itemInfo.NumberOfItems;
            StatusbarMessage = itemInfo.Message;

            return Task.FromResult(true);
        }

        public async Task HandleAsync(ItemEventInfo itemInfo, CancellationToken cancellationToken)
        {
            await Handle(itemInfo);
        }
    }
}
