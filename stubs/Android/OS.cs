// Stand-in for Android.OS: Bundle, and the main thread's Looper with a Handler that posts to it.
// The game's frames pump the main Looper (see MonoGame/AndroidGameActivity.cs), as Android's main
// thread runs posted messages between frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public class Looper : Java.Lang.Object
    {
        private struct Message
        {
            public long When;
            public Action Action;
        }

        private readonly List<Message> _messages = new List<Message>();
        private readonly Stopwatch _uptime = Stopwatch.StartNew();

        public static Looper MainLooper { get; } = new Looper();

        internal long UptimeMillis => _uptime.ElapsedMilliseconds;

        internal void Enqueue(Action action, long when)
        {
            lock (_messages)
            {
                int index = _messages.FindIndex(m => m.When > when);
                _messages.Insert(index < 0 ? _messages.Count : index, new Message { When = when, Action = action });
            }
        }

        /// <summary>
        /// Runs every message that is due, in order; messages posted meanwhile wait for the next
        /// call.
        /// </summary>
        internal void DispatchDueMessages()
        {
            List<Action> due = new List<Action>();
            lock (_messages)
            {
                while (_messages.Count > 0 && _messages[0].When <= UptimeMillis)
                {
                    due.Add(_messages[0].Action);
                    _messages.RemoveAt(0);
                }
            }
            foreach (Action action in due)
            {
                action();
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public bool Post(Action action)
        {
            return PostDelayed(action, 0);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, _looper.UptimeMillis + delayMillis);
            return true;
        }
    }
}
