/*
 * Gives a Bollard its on-screen actor. The constructor hooks the bollard's Retracting and
 * Extending events, and each handler cues the matching animation at the bollard's tile. The actor
 * is flat only while the Retracting animation is current. After an undo, flatness is recomputed
 * from the restored IsExtended state.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;
using World.Elements;
using World.Elements.Enemies;
using GameEvent = GalraLin.GameEvent;

namespace Render.Actors
{
    public class BollardActor : Actor, IExplodeable
    {
        public Bollard Bollard { get; private set; }

        public BollardActor(Bollard bollard)
            : base(bollard, "Bollard")
        {
            Bollard = bollard;
            Bollard.Retracting += Bollard_Retracting;
            Bollard.Extending += Bollard_Extending;
        }

        protected override void OnAnimationChanged()
        {
            base.OnAnimationChanged();

            if (VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Retracting)
            {
                IsFlat = true;
                return;
            }

            IsFlat = false;
        }

        private void Bollard_Extending(object sender, System.EventArgs e)
        {
            Cue(new Cue(GameEvent.Extending), this, Bollard.MapLocation, true);
        }

        private void Bollard_Retracting(object sender, System.EventArgs e)
        {
            Cue(new Cue(GameEvent.Retracting), this, Bollard.MapLocation, true);
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Runs after base.OnUndoing, so it reads the restored state: a bollard that is not
            // extended lies flat, as it does during Retracting.
            IsFlat = !Bollard.IsExtended;
        }

        public void Explode()
        {
            // Dropping the floor to int.MinValue removes anything for the actor to stand on.
            Floor = int.MinValue;
        }
    }
}
