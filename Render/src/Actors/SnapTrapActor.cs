/*
 * Drives a snap trap's animations from its element's events. It starts asleep on each activation,
 * plays Waking as the trap wakes and Idle once it is awake, and on a snap chooses a big or small
 * snap by the category of the element that triggered it. When a snap animation ends, the matching
 * unsnap animation is cued once.
 */
using System;
using GalraLin;
using VisualCore;
using VisualCore.Animation;
using World.Elements;
using World.Elements.Enemies;

namespace Render.Actors
{
    public class SnapTrapActor : Actor
    {
        public SnapTrap SnapTrap { get; private set; }

        public SnapTrapActor(SnapTrap snapTrap)
            : base(snapTrap, "SnapTrap")
        {
            SnapTrap = snapTrap;
            SnapTrap.Waking += SnapTrap_Waking;
            SnapTrap.Snapping += SnapTrap_Snapping;
            SnapTrap.Awake += SnapTrap_Awake;
        }

        /// <summary>
        /// Raised after waking has finished, and it returns the trap to its Idle animation.
        /// </summary>
        void SnapTrap_Awake(object sender, EventArgs e)
        {
            this.Cue(new Cue(GameEvent.Idle), true);
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // Set on every activation, not once in the constructor.
            base.SortModifier = 1;

            // Each activation restarts the trap in its Sleeping animation, whatever state it was
            // showing before.
            this.Cue(new Cue(GameEvent.Sleeping), true);
        }

        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            base.OnAnimationEnded(e);

            // Snap animations go on into their Unsnap animation once, so the trap resets after
            // each snap and then rests.
            if (e.Cue.Category == GameEvent.SnapTrapped)
            {
                this.Cue(new Cue(GameEvent.Unsnap), true);
            }
            else if (e.Cue.Category == GameEvent.SnapBig)
            {
                this.Cue(new Cue(GameEvent.UnsnapBig), true);
            }
        }

        /// <summary>
        /// e is the element that sprang the trap, and its category alone picks the animation.
        /// </summary>
        void SnapTrap_Snapping(object sender, Element e)
        {
            // Stone blocks, guards and squabs trigger the big snap. Everything else triggers the small
            // one.
            if (e.Category == GameObjectKind.StoneBlock || e.Category == GameObjectKind.Guard || e.Category == GameObjectKind.Squab)
                this.Cue(new Cue(GameEvent.SnapBig), true);
            else
                this.Cue(new Cue(GameEvent.SnapTrapped), true);
        }

        void SnapTrap_Waking(object sender, EventArgs e)
        {
            this.Cue(new Cue(GameEvent.Waking), true);
        }
    }
}
