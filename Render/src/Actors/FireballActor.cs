/*
 * Shows a fireball shot from a turret. It plays idle without the base movement handling and cues a
 * burn particle on each element the fireball reports as burned. It resets its tint to white on the
 * initialization cue and after undo, and it unhooks the burn handler on dispose.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using World.Elements;
using World.Elements.Enemies;
using World.Elements.Events;

namespace Render.Actors
{
    public class FireballActor : Actor
    {
        Fireball _fireball;

        public FireballActor(Fireball element, string name) :
            base(element, name)
        {
            _fireball = element;
            _fireball.ElementBurned += Fireball_ElementBurned;
        }

        private void Fireball_ElementBurned(object sender, Element e)
        {
            // The particle is placed on the burned element's own visual, not on the fireball.
            VisualManager.CueParticle(GameEvent.Burned, e.VisualData as PaintableObject);
        }

        /// <summary>
        /// Both movement handlers are empty, so the base movement response never runs for
        /// fireballs.
        /// </summary>
        protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
        {
            // Do nothing
        }

        protected override void OnElementMovingFinished(ElementMovingFinishedEventArgs e)
        {
            // Do nothing
        }

        protected override void RaiseInitializationCue()
        {
            Cue(new Cue(GameEvent.Idle), new Cue(GameEvent.Idle), new Cue(GameEvent.Nothing),
                this, Element.MapLocation, true);
            Tint = Color.White;
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Applied after the base restore, so the tint is white whatever state undo brought
            // back.
            Tint = Color.White;
        }

        protected override void Dispose(bool disposing)
        {
            if (_fireball != null)
            {
                _fireball.ElementBurned -= Fireball_ElementBurned;
                _fireball = null;
            }

            base.Dispose(disposing);
        }
    }
}
