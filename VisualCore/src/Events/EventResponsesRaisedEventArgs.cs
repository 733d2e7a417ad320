/*
 * Publishes a set of event responses for a target through the EventAggregator, using one shared
 * static args object. Raise overwrites every property of that instance and then publishes it, so
 * handlers see only the values of the current raise.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using VisualCore.Painting;
using VisualCore.Particles;

namespace VisualCore.Events
{
    public class EventResponsesRaisedEventArgs
    {
        public static EventResponsesRaisedEventArgs Instance { get { return instance; } }
        static EventResponsesRaisedEventArgs instance = new EventResponsesRaisedEventArgs();

        public PaintableBase Target { get; set; }
        public Cue TargetCue { get; set; }
        public IList<EventResponse> EventResponses { get; set; }
        public ParticleKiller ParticleKiller { get; set; }
        public bool SuppressSound { get; set; }

        /// <summary>
        /// Because the same object is reused for every raise, a handler that keeps a reference will
        /// see its fields replaced by the next Raise, so the values must be read during the
        /// publish.
        /// </summary>
        public static void Raise(PaintableBase target, Cue targetCue, IList<EventResponse> eventResponses, bool suppressSound, ParticleKiller particleKiller = null)
        {
            Instance.Target = target;
            Instance.TargetCue = targetCue;
            Instance.EventResponses = eventResponses;
            Instance.ParticleKiller = particleKiller;
            Instance.SuppressSound = suppressSound;

            EventAggregator.Publish(Instance);
        }
    }
}
