/*
 * Shows a flame turret and supplies the actors for its fireballs. Each FireballCreated event from
 * the turret either makes a new FireballActor or recycles the one already stored on the fireball,
 * then initializes and activates it. Firing adds a light screen shake, and a finished firing
 * animation is cued again toward the look ring's direction.
 */
using GalraLin;
using Render.Scenes;
using Render.Scenes.Events;
using VisualCore;
using VisualCore.Animation;
using VisualCore.Events;
using World.Elements.Enemies;

namespace Render.Actors
{
    public class FlameTurretActor : TurretActor
    {
        FlameTurret _flameTurret;

        public FlameTurretActor(FlameTurret flameTurret, string name) :
            base(flameTurret, name)
        {
            _flameTurret = flameTurret;
            _flameTurret.FireballCreated += _flameTurret_FireballCreated;
        }

        protected override void OnTurretFiring(TurretTargetState e)
        {
            base.OnTurretFiring(e);

            ShakeScreenEventArgs.Raise(ScreenShakeType.Light);
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            if (e.Cue.Category == GameEvent.Firing)
            {
                // Re-cues the firing animation toward the direction the look ring points; other
                // animation ends are ignored and not passed to the base.
                VisualManager.CueAnimation(new Cue(GameEvent.Firing, TurretLookRingInstance.Direction), false);
            }
        }

        void _flameTurret_FireballCreated(object sender, Fireball e)
        {
            FireballActor fireballActor;
            // A fireball with no visual data gets a new actor, which is announced and drawn one
            // layer below the turret.
            if (e.VisualData == null)
            {
                fireballActor = new FireballActor(e, "Fireball");
                PaintableCollectionObjectCreatedEventArgs.Raise(fireballActor, false, null, false);
                fireballActor.SortModifier = SortModifier - 1;
            }
            else
            {
                // A fireball that already carries a FireballActor in its visual data reuses it
                // after Recycle instead of building another.
                fireballActor = e.VisualData as FireballActor;
                fireballActor.Recycle();
            }

            fireballActor.Initialize();
            fireballActor.Activate();
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is unhooked only on a disposing call.
            if (disposing && _flameTurret != null)
            {
                _flameTurret.FireballCreated -= _flameTurret_FireballCreated;
                _flameTurret = null;
            }

            base.Dispose(disposing);
        }
    }
}
