/*
 * Event whose handlers run in ascending priority order; each handler receives the sender given at
 * construction. While Invoke is looping over the handlers, Add and Remove do not touch the list.
 * Instead they queue the change in an ActionProcessor, so the list is not altered mid-loop. When
 * the loop ends, the flag is cleared and ProcessAll is called on that queue.
 */
using GalraLin.ActionProcessors;
using System;
using System.Collections.Generic;

namespace GalraLin.Events
{
    public class PrioritizedEvent<T> where T : EventArgs
    {
        #region Private Variables

        private object _sender;
        /// <summary>
        /// Set only around the handler loop in Invoke. It decides whether Add and Remove apply the
        /// change at once or defer it.
        /// </summary>
        private bool _isInvoking;
        private List<EventHandlerWithPriority<T>> _eventHandlers = new List<EventHandlerWithPriority<T>>();
        private ActionProcessor _actionProcessor = new ActionProcessor();

        #endregion Private Variables

        #region Constructors

        public PrioritizedEvent(object sender)
        {
            _sender = sender;
        }

        #endregion Constructors

        #region Public Methods

        public void Add(EventHandler<T> eventHandler, int priority)
        {
            var eventHandlerWithPriority = new EventHandlerWithPriority<T>(eventHandler, priority);

            if (_isInvoking)
            {
                // The handler is wrapped before queuing, so the deferred call adds exactly this
                // priority pairing.
                _actionProcessor.Add(() => AddEventHandler(eventHandlerWithPriority));
            }
            else
            {
                AddEventHandler(eventHandlerWithPriority);
            }
        }

        public void Remove(EventHandler<T> eventHandler)
        {
            if (_isInvoking)
            {
                _actionProcessor.Add(() => RemoveEventHandler(eventHandler));
            }
            else 
            {
                RemoveEventHandler(eventHandler);
            }
        }

        public void Invoke(T eventArgs)
        {
            _isInvoking = true;

            for (int i = 0; i < _eventHandlers.Count; i++)
            {
                _eventHandlers[i].EventHandler.Invoke(_sender, eventArgs);
            }

            _isInvoking = false;

            _actionProcessor.ProcessAll();
        }

        #endregion Public Methods

        #region Private Methods

        private void AddEventHandler(EventHandlerWithPriority<T> eventHandlerWithPriority)
        {
            _eventHandlers.Add(eventHandlerWithPriority);

            // Sort.
            _eventHandlers.Sort(delegate (EventHandlerWithPriority<T> a, EventHandlerWithPriority<T> b)
            {
                // Sorts ascending by priority, so priorities 5, 1 and 3 run as 1, 3, 5. List.Sort
                // is not stable, so handlers with equal priorities have no guaranteed relative
                // order.
                return a.Priority.CompareTo(b.Priority);
            });
        }

        private void RemoveEventHandler(EventHandler<T> eventHandler)
        {
            for (int i = 0; i < _eventHandlers.Count; i++)
            {
                // Delegates are compared by equality, and only the first match is removed. A
                // handler added twice therefore needs two Remove calls.
                if (eventHandler == _eventHandlers[i].EventHandler)
                {
                    _eventHandlers.RemoveAt(i);
                    break;
                }
            }
        }

        #endregion Private Methods
    }
}
