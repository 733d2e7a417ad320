using System;
using VisualCore.Events;

namespace VisualCore.Definitions
{
    /// <summary>
    /// Base of the visual, flow and world definitions: holds the responses cued for their events.
    /// </summary>
    public abstract class EventfulDefinition : IDisposable
    {
        public EventResponseMap Events { get; private set; } = new EventResponseMap();

        protected EventfulDefinition()
        {
        }

        /// <summary>
        /// Definitions are shared through the content library, so disposing one that was handed
        /// out leaves its animations and events in place for the other users.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
