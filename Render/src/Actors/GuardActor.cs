/*
 * Turns a guard's movement and state events into animation cues. OnElementMovingStarted picks one
 * branch by priority: liquid first, then an awake voluntary step, then a sleeping or grabbed drag,
 * and otherwise a slide. OnElementMovingFinished closes only the liquid and drag cases. Waking,
 * trapping and attacking each cue a single pose, and idle loops itself when it ends.
 * Initialization shows sleeping, and activation then picks sleeping or idle from the guard's
 * actual state.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;
using VisualCore.Animation;
using World.Elements;
using World.Elements.Enemies;

namespace Render.Actors
{
    /// <summary>
    /// Guard enemy whose move animation depends on liquid, sleep and being grabbed.
    /// </summary>
    public class GuardActor : Actor
    {
        public Guard Guard { get; private set; }

        public GuardActor(Guard guard, string name) :
            base(guard, name)
        {
            Guard = guard;
            Guard.Waking += Guard_Waking;
            Guard.Trapped += Guard_Trapped;
            Guard.Attacking += Guard_Attacking;
            this.IsBouncy = false;
        }
        protected override void OnElementMovingStarted(ElementMovingStartedEventArgs e)
        {
            // Entering liquid drops it below all floors with a hop and a panic cue, then it drowns
            // when the move finishes.
            if (e.MovingToTile.TileProperties.IsLiquid)
            {
                Floor = int.MinValue;
                Hop();
                Cue(new Cue(GameEvent.Horrified), true);
            }
            else if (!Guard.IsSleeping && e.MovementType == MovementType.Voluntary)
            {
                // No branch calls the base move handling, so an awake step shows only this look
                // response toward the move.
                VisualManager.CueEventResponse(new Cue(GameEvent.Look, e.DirectionMoving), this, SuppressSounds);
            }
            else if (Guard.IsSleeping || Guard.Grabber != null)
            {
                VisualManager.CueEventResponse(new Cue(GameEvent.SlideStarted, e.DirectionMoving), this, SuppressSounds);
                // The slide starts on the destination tile, while a transition cue plays on the
                // tile being left.
                Cue(new Cue(GameEvent.SlideStarted, e.DirectionMoving), new Cue(GameEvent.SlideStarted, e.DirectionMoving), new Cue(GameEvent.SlideStarted, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);
                Cue(new Cue(GameEvent.EnemyTransition, e.DirectionMoving), new Cue(GameEvent.EnemyTransition, e.DirectionMoving), new Cue(GameEvent.EnemyTransition, e.DirectionMoving), this, e.MovingFromTile.MapLocation, true);

                // Only an awake guard being carried shows the grabbed pose.
                if (!Guard.IsSleeping)
                {
                    Cue(new Cue(GameEvent.GrabStarted, e.DirectionMoving), new Cue(GameEvent.GrabStarted, e.DirectionMoving), new Cue(GameEvent.GrabStarted, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);
                }
            }
            else
            {
                // Any other move, such as an involuntary move of an awake, ungrabbed guard, slides
                // toward the destination.
                Cue(new Cue(GameEvent.Sliding, e.DirectionMoving), new Cue(GameEvent.Sliding, e.DirectionMoving), new Cue(GameEvent.Sliding, e.DirectionMoving), this, e.MovingToTile.MapLocation, true);
            }
        }
        public override void OnInitialized()
        {
            base.OnInitialized();

            // Sleeping is shown straight away with the element's facing, and Invalidate redraws
            // with it.
            VisualManager.CueAnimation(new Cue(GameEvent.Sleeping, Element.Facing), true);
            Invalidate();
        }

        public override void OnActivated()
        {
            base.OnActivated();

            if (Guard.IsSleeping)
            {
                Cue(new Cue(GameEvent.Sleeping), true);
            }
            else
            {
                Cue(new Cue(GameEvent.Idle), true);
            }
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            // Other animation ends get no handling here and are not passed to the base handler.
            if (e.Cue.Category == GameEvent.Idle)
            {
                // Loops idle with no direction.
                VisualManager.CueAnimation(new Cue(GameEvent.Idle, Direction.None), true);
            }
        }

        protected override void OnElementMovingFinished(ElementMovingFinishedEventArgs e)
        {
            if (e.MovedToTile.TileProperties.IsLiquid)
            {
                Cue(new Cue(GameEvent.Sunken, Element.Facing), this, Element.MapLocation, true);
            }
            else if (Guard.IsSleeping || Guard.Grabber != null)
            {
                // Finishes only the dragged moves. Normal steps and slides have no end cue here.
                Cue(new Cue(GameEvent.SlideEnded, e.DirectionMovedFrom), true);
            }
        }

        void Guard_Waking(object sender, System.EventArgs e)
        {
            // Waking reuses the GrabStarted cue instead of a cue of its own.
            Cue(new Cue(GameEvent.GrabStarted), true);
        }

        void Guard_Trapped(object sender, System.EventArgs e)
        {
            Cue(new Cue(GameEvent.Idle), true);
        }
        void Guard_Attacking(object sender, System.EventArgs e)
        {
            // Attacking uses the guard's current Facing, not a move direction.
            Cue(new Cue(GameEvent.Attacking, Guard.Facing), true);
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are removed only on explicit dispose. Clearing Guard makes a repeat dispose
            // skip the unhooking.
            if (disposing)
            {
                if (Guard != null)
                {
                    Guard.Waking -= Guard_Waking;
                    Guard.Trapped -= Guard_Trapped;
                    Guard.Attacking -= Guard_Attacking;
                    Guard = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
