using System.Linq;
using GalraLin;
using VisualCore;
using VisualCore.Particles;
using World.Elements;
using World.Elements.Enemies;

namespace Render.Actors
{
    /// <summary>
    /// Objective actor drawn flat. It plays the send effect and clears the teleported Veltatia.
    /// </summary>
    public class SingularityActor : ObjectiveActor
    {
        public Singularity Singularity { get; private set; }

        public SingularityActor(Singularity singularity)
            : base(singularity, "Singularity")
        {
            base.IsFlat = true;

            Singularity = singularity;
        }

        protected override void OnObjectiveStatusChanged()
        {
            base.OnObjectiveStatusChanged();
            // A fixed problem cues the Complete animation on this actor, in addition to
            // the cue made by the base class.
            if (Singularity.ObjectiveStatus == ObjectiveStatus.Complete)
            {
                this.Cue(new Cue(GameEvent.Complete), true);
            }
        }

        public void Send()
        {
            this.Cue(new Cue(GameEvent.TeleportSendingSucceeded), true);

            // Only the first Veltatia on the singularity's tile is removed.
            Element teleportedElement = Singularity.Level[Singularity.MapLocation].Elements.Where(t => t.Category == GameObjectKind.Veltatia).FirstOrDefault();
            if (teleportedElement != null)
            {
                PaintableObject po = teleportedElement.VisualData as PaintableObject;
                this.VisualManager.CueParticle(GameEvent.TeleportElementMoved, po, null);
                // The particle is cued on the sprite before the sprite expires.
                po.Expire();
            }
        }
    }
}
