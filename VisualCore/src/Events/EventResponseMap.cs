/*
 * Groups event response lists by cue and raises the matching list for a target. Add merges
 * incoming lists into lists the map creates and owns, so several sources can add responses to one
 * cue. Cue then finds a list by the exact cue or by the category's None-direction cue and
 * publishes it through EventResponsesRaisedEventArgs.
 */
using GalraLin;
using System.Collections.Generic;
using VisualCore.Particles;

namespace VisualCore.Events
{
    public class EventResponseMap
    {
        public IReadOnlyDictionary<Cue, EventResponseList> EventResponses { get { return _eventResponses; } }
        Dictionary<Cue, EventResponseList> _eventResponses = new Dictionary<Cue, EventResponseList>();

        public void Add(EventResponseList newEventResponses)
        {
            // The map keeps its own list per cue rather than the caller's, so later changes to the
            // caller's list do not reach the map, and merging two lists for one cue appends rather
            // than replaces.
            if (!this._eventResponses.TryGetValue(newEventResponses.Cue, out EventResponseList subEventList))
            {
                subEventList = new EventResponseList(newEventResponses.Cue);
                this._eventResponses.Add(newEventResponses.Cue, subEventList);
            }

            subEventList.AddRange(newEventResponses);
        }

        public void Add(EventResponseMap eventResponseMap)
        {
            // Merges every cue of the other map; responses for a cue present in both maps are
            // appended after this map's existing ones.
            foreach (var cueList in eventResponseMap.EventResponses.Values)
            {
                this.Add(cueList);
            }
        }

        public void Clear()
        {
            this._eventResponses.Clear();
        }

        public void Cue(Cue cue, PaintableBase target, bool suppressSound, ParticleKiller particleKiller = null)
        {
            EventResponseList eventResponses = null;

            // An exact cue match wins; otherwise a directional cue falls back to the same category
            // with None direction. With no match nothing is raised.
            if (this._eventResponses.TryGetValue(cue, out eventResponses) ||
                (cue.Direction != Direction.None && this._eventResponses.TryGetValue(new Cue(cue.Category, Direction.None), out eventResponses)))
            {
                EventResponsesRaisedEventArgs.Raise(target, cue, eventResponses, suppressSound, particleKiller);
            }
        }
    }
}
