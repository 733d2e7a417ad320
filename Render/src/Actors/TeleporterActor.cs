/*
 * Animates a teleporter and turns its send and receive results into cues. Teleporters are linked
 * through Next. The first one pulses on activation and on undo, and each ended pulse cues a pulse
 * on the next teleporter, so the pulse travels down the chain until Next is null. A failed receive
 * throws every non-teleporter element on the tile upward before cueing the failure animation.
 * Successful sends and receives also play a moved particle on the element that traveled.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Particles;
using World.Elements;
using World.Elements.Enemies;

namespace Render.Actors
{
    public class TeleporterActor : Actor
    {
        public Teleporter Teleporter { get; private set; }

        public TeleporterActor(Teleporter teleporter)
            : base(teleporter, "Teleporter")
        {
            Teleporter = teleporter;
            Teleporter.TeleportSendingSucceeded += Teleporter_TeleportSendingSucceeded;
            Teleporter.TeleportSendingFailed += Teleporter_TeleportSendingFailed;
            Teleporter.TeleportReceivingSucceeded += Teleporter_TeleportReceivingSucceeded;
            Teleporter.TeleportReceivingFailed += Teleporter_TeleportReceivingFailed;

            base.IsFlat = true;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Only the head of the chain starts the pulse, and the others wait for it to arrive
            // from the teleporter before them.
            if (Teleporter.IsFirst)
                this.Cue(new Cue(GameEvent.TeleporterPulse), true);
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            base.OnAnimationEnded(e);

            // Next's VisualData must be a TeleporterActor, or the cast gives null and the cue
            // throws.
            if (e.Cue.Category == GameEvent.TeleporterPulse && Teleporter.Next != null)
            {
                // Start the gate animation on the next teleporter
                (Teleporter.Next.VisualData as TeleporterActor).Cue(new Cue(GameEvent.TeleporterPulse), true);
            }
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Undo restarts the pulse at the head of the chain and resets every other teleporter
            // to Idle.
            if (Teleporter.IsFirst)
                this.Cue(new Cue(GameEvent.TeleporterPulse), true);
            else
                this.Cue(new Cue(GameEvent.Idle), true);
        }

        void Teleporter_TeleportReceivingFailed(object sender, EventArgs e)
        {
            // A teleporter that is no longer in a level has no tile to scan, so nothing is cued.
            if (Teleporter.Level == null)
                return;

            // Momentum is set rather than added. For example, if HopMomentum.Z is 10, each element
            // gets (0, 0, 5).
            for (int i = 0; i < Teleporter.Level[Teleporter.MapLocation].Elements.Count; i++)
            {
                Element t = Teleporter.Level[Teleporter.MapLocation].Elements[i];

                // Every element on the tile except a teleporter is thrown up at half the hop
                // momentum.
                if (t.Category != GameObjectKind.Teleporter) // Super Hard-Coded!
                {
                    (t.VisualData as PaintableObject).Momentum = new Vector3(0, 0, RenderUtilities.HopMomentum.Z / 2);
                }
            }

            this.Cue(new Cue(GameEvent.TeleportReceivingFailed), true);
        }

        void Teleporter_TeleportReceivingSucceeded(object sender, Element e)
        {
            this.Cue(new Cue(GameEvent.TeleportReceivingSucceeded), true);
            // e is the element that arrived, and its VisualData receives the moved particle.
            this.VisualManager.CueParticle(GameEvent.TeleportElementMoved, e.VisualData as PaintableObject, null);
        }

        void Teleporter_TeleportSendingFailed(object sender, EventArgs e)
        {
            this.Cue(new Cue(GameEvent.TeleportSendingFailed), true);
        }

        void Teleporter_TeleportSendingSucceeded(object sender, Element e)
        {
            this.Cue(new Cue(GameEvent.TeleportSendingSucceeded), true);
            // Unlike a failed send, a successful send also marks the departing element with the
            // moved particle.
            this.VisualManager.CueParticle(GameEvent.TeleportElementMoved, e.VisualData as PaintableObject, null);
        }
    }
}
