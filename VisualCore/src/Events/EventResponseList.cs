/*
 * Holds the event responses for one cue, keeping that cue alongside the list.
 */
using GalraLin;
using GalraLin.Events;
using System.Collections.Generic;

namespace VisualCore.Events
{
    public class EventResponseList : List<EventResponse>
    {
        public Cue Cue { get; private set; }

        public EventResponseList(Cue cue)
        {
            Cue = cue;
        }
    }
}
