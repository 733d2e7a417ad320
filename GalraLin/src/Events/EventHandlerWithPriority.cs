/*
 * Pairs an event handler with an integer priority, both fixed at construction. PrioritizedEvent
 * sorts these pairs by ascending priority, so lower numbers are invoked first.
 */
using System;

namespace GalraLin.Events
{
    public class EventHandlerWithPriority<T> where T : EventArgs
    {
        #region Public Properties

        public EventHandler<T> EventHandler { get; private set; }

        public int Priority { get; private set; }

        #endregion Public Properties

        #region Constructors

        public EventHandlerWithPriority(EventHandler<T> eventHandler, int priority)
        {
            EventHandler = eventHandler;
            Priority = priority;
        }

        #endregion Constructors
    }
}
