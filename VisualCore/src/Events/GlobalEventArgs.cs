/*
 * Publishes a cue at a map location through the event aggregator, reusing one static instance for
 * every publish.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using World;

namespace VisualCore.Events
{
    public class GlobalEventArgs
    {
        public Point Location { get; set; }
        public Cue Cue { get; set; }

        private static GlobalEventArgs Instance = new GlobalEventArgs();

        public static void Raise(Cue cue, Point location, AreaOfEffect areaOfEffect)
        {
            Instance.Cue = cue;
            Instance.Location = location;
            EventAggregator.Publish(Instance);

            // For AreaOfEffect.Five, the same object is published again at each cardinal neighbour
            // with only Location changed. A subscriber that keeps the reference will therefore see
            // the last location.
            if (areaOfEffect == AreaOfEffect.Five)
            {
                for (int i = 0; i < DirectionUtilities.CardinalDirections.Count; i++)
                {
                    Instance.Location = location + DirectionXNAInterop.PointFromDirection(DirectionUtilities.CardinalDirections[i]);
                    EventAggregator.Publish(Instance);
                }
            }
        }
    }
}
