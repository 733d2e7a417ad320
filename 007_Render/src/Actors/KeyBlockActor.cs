using System;
using GalraLin;
using VisualCore;
using VisualCore.Animation;
using World.Elements.Blocks;

namespace Render.Actors
{
    /// <summary>
    /// Sprite for a key block; it plays the activate and deactivate animation pairs when the
    /// block's activated state changes or on undo.
    /// </summary>
    public class KeyBlockActor : BlockActor
    {
        /// <summary>
        /// Hides the base member so the subscription is kept and released on the KeyBlockBase type.
        /// </summary>
        public new KeyBlockBase KeyBlockBase { get; private set; }

        public KeyBlockActor(KeyBlockBase keyBlock, string name)
            : base(keyBlock, name)
        {
            this.KeyBlockBase = keyBlock;
            KeyBlockBase.ActivatedChanged += KeyBlockBase_ActivatedChanged;
        }

        /// <summary>
        /// A recycled actor starts from the standing animation, whatever it was last playing.
        /// </summary>
        public override void OnRecycled()
        {
            base.OnRecycled();

            this.Cue(new Cue(GameEvent.Stand), true);
        }

        /// <summary>
        /// Each activate animation is followed by its partner. An ended ActivateIdle cues
        /// DeactivateIdle, and an ended ActivateStart cues ActivateEnd.
        /// </summary>
        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            base.OnAnimationEnded(e);
            if (base.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.ActivateIdle)
                this.Cue(new Cue(GameEvent.DeactivateIdle), true);
            if (base.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.ActivateStart)
                this.Cue(new Cue(GameEvent.ActivateEnd), true);
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Undo only cues DeactivateIdle for a block that is still activated.
            if (KeyBlockBase.IsActivated)
                this.Cue(new Cue(GameEvent.DeactivateIdle), true);
        }

        void KeyBlockBase_ActivatedChanged(object sender, EventArgs e)
        {
            // When the block becomes activated, ActivateIdle is cued; when it is deactivated,
            // ActivateStart is cued.
            if (KeyBlockBase.IsActivated)
                this.Cue(new Cue(GameEvent.ActivateIdle), true);
            else
                this.Cue(new Cue(GameEvent.ActivateStart), true);
        }

        protected override void Dispose(bool disposing)
        {
            // The null check keeps a second Dispose from unsubscribing again.
            if (disposing && KeyBlockBase != null)
            {
                KeyBlockBase.ActivatedChanged -= KeyBlockBase_ActivatedChanged;
                KeyBlockBase = null;
            }

            base.Dispose(disposing);
        }
    }
}
