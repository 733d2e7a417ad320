/*
 * A single shared instance, made by the static constructor, relays reset and skip requests to
 * whoever subscribes to the matching event.
 */
using System;

namespace World.Maps
{
    public class ResetController
    {
        public static ResetController Instance { get; private set; }

        static ResetController()
        {
            Instance = new ResetController();
        }


        public event EventHandler<EventArgs> ResetRequested;
        public event EventHandler<EventArgs> SkipRequested;

        public void Reset()
        {
            // With no subscribers the null-conditional call makes this a no-op.
            this.ResetRequested?.Invoke(this, EventArgs.Empty);
        }
        public void Skip()
        {
            this.SkipRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
