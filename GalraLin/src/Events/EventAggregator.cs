/*
 * Static publish-subscribe hub keyed by payload type. Subscribe appends a callback to a list
 * stored under typeof(T), and Unsubscribe takes it out. Publish calls every callback in that list
 * in subscription order. The dictionary is static, so all callers share one set of subscriptions.
 */
using System;
using System.Collections.Generic;

namespace GalraLin.Events
{
    public static class EventAggregator
    {
        /// <summary>
        /// Values are stored as object, but each one is always a List&lt;Action&lt;T&gt;&gt; for
        /// the T of its key, and the casts below rely on that.
        /// </summary>
        private static Dictionary<Type, object> _subscriptions = new Dictionary<Type, object>();

        public static void Subscribe<T>(Action<T> action)
        {
            object storedActions = null;
            List<Action<T>> actions = null;
            if (!_subscriptions.TryGetValue(typeof(T), out storedActions))
            {
                actions = new List<Action<T>>();
                _subscriptions.Add(typeof(T), actions);
            }
            else
            {
                actions = storedActions as List<Action<T>>;
            }

            actions.Add(action);
        }

        public static void Unsubscribe<T>(Action<T> action)
        {
            object storedActions = null;
            if (_subscriptions.TryGetValue(typeof(T), out storedActions))
            {
                List<Action<T>> actions = storedActions as List<Action<T>>;
                // List.Remove takes out only the first matching delegate, so a callback subscribed
                // twice needs two unsubscribes. A type with no list is simply ignored.
                actions.Remove(action);
            }
        }

        public static void Publish<T>(T payload)
        {
            object storedActions = null;
            List<Action<T>> actions = null;

            if (_subscriptions.TryGetValue(typeof(T), out storedActions))
            {
                actions = storedActions as List<Action<T>>;

                // Count is re-read on every pass, so a callback subscribed for the same type
                // during publishing is also called in this pass.
                for (int i = 0; i < actions.Count; i++)
                {
                    actions[i].Invoke(payload);
                }
            }
        }
    }
}
