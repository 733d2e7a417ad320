/*
 * Shows a jail holding a jailed Taltero actor that the jail creates and owns. The constructor
 * builds the NPC actor, marks it jailed, registers it under a randomly chosen left or right name
 * and activates it. Retract releases the NPC with a hop and plays the jail's retracting cue. Level
 * completion stops the jail's current animation, and Dispose disposes the NPC before the base.
 */
using World.Elements.Player;
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using VisualCore;
using World.Elements.Events;
using VisualCore.Events;

namespace Render.Actors
{
    public class JailActor : Actor
    {
        #region Player

        TalteroNPCActor _jailedTalteroActor;

        public Jail Jail { get; private set; }

        #endregion

        #region Constructor

        public JailActor(Jail jail) :
            base(jail, "Jail")
        {
            Jail = jail;
            _jailedTalteroActor = new TalteroNPCActor(Jail.JailedTaltero);
            _jailedTalteroActor.IsJailed = true;
            // A coin flip picks between the right and left jailed animation names.
            PaintableCollectionObjectCreatedEventArgs.Raise(_jailedTalteroActor, true, RandomUtilities.GetRandom() ? "JailedTalteroRight" : "JailedTalteroLeft", false);
            _jailedTalteroActor.Initialize();
            _jailedTalteroActor.Activate();

            EventAggregator.Subscribe<LevelCompletedEventArgs>(OnLevelCompleted);
        }
        #endregion

        public override void OnInitialized()
        {
            base.OnInitialized();
            // Set after base initialization so the base value does not override it.
            SortModifier = 4;
        }

        public void Retract()
        {
            // Re-raises the created event for the NPC with no name and the last flag set, then
            // resets it to idle facing its element's direction.
            PaintableCollectionObjectCreatedEventArgs.Raise(_jailedTalteroActor, true, null, true);
            _jailedTalteroActor.VisualManager.SetToAnimation(new Cue(GameEvent.Idle, _jailedTalteroActor.Element.Facing), true);
            _jailedTalteroActor.Hop();
            Cue(new Cue(GameEvent.Retracting), this, Jail.MapLocation, true);
            // IsJailed is cleared only after the hop and the retract cue have started.
            _jailedTalteroActor.IsJailed = false;
        }
        #region Overrides

        void OnLevelCompleted(LevelCompletedEventArgs e)
        {
            VisualManager.CurrentAnimation.Stop();
        }

        protected override void OnExpired()
        {
            base.OnExpired();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_jailedTalteroActor != null)
                {
                    // The NPC actor belongs to this jail, so it is disposed here and cleared to
                    // avoid disposing it twice.
                    _jailedTalteroActor.Dispose();
                    _jailedTalteroActor = null;
                }
                EventAggregator.Unsubscribe<LevelCompletedEventArgs>(OnLevelCompleted);
            }
            base.Dispose(disposing);
        }
    }
}
