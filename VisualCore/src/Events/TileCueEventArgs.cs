/*
 * Publishes a cue aimed at a tile location and target through one reused static instance, carrying
 * a sound-suppression flag and an optional particle killer.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using VisualCore.Particles;

namespace VisualCore.Events
{
    public class TileCueEventArgs
    {
        public Point Location { get; set; }
        public Cue Cue { get; set; }
        public PaintableBase Target { get; set; }
        public ParticleKiller ParticleKiller { get; set; }
        public bool SuppressSound { get; set; }

        private static TileCueEventArgs Instance = new TileCueEventArgs();

        public static void Raise(Cue cue, PaintableBase target, Point location, bool suppressSound, ParticleKiller particleKiller = null)
        {
            Instance.Cue = cue;
            Instance.Target = target;
            Instance.Location = location;
            // Every field is assigned on each raise, so an omitted particle killer becomes null
            // instead of keeping the previous event's value.
            Instance.ParticleKiller = particleKiller;
            Instance.SuppressSound = suppressSound;

            EventAggregator.Publish(Instance);
        }
    }
}
