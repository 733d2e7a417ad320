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

            this.Cue(new Cue(GameEvent.Idle), true);
        }

        /// <summary>
        /// Each activate animation is followed by its partner. An ended Activating cues
        /// Activated, and an ended Deactivating cues Deactivated.
        /// </summary>
        protected override void OnAnimationEnded(AnimationEndedEventArgs e)
        {
            base.OnAnimationEnded(e);
            if (base.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Activating)
                this.Cue(new Cue(GameEvent.Activated), true);
            if (base.VisualManager.CurrentAnimation.Definition.Cue.Category == GameEvent.Deactivating)
                this.Cue(new Cue(GameEvent.Deactivated), true);
        }

        protected override void OnUndoing()
        {
            base.OnUndoing();
            // Undo only cues Activated for a block that is still activated.
            if (KeyBlockBase.IsActivated)
                this.Cue(new Cue(GameEvent.Activated), true);
        }

        void KeyBlockBase_ActivatedChanged(object sender, EventArgs e)
        {
            // When the block becomes activated, Activating is cued; when it is deactivated,
            // Deactivating is cued.
            if (KeyBlockBase.IsActivated)
                this.Cue(new Cue(GameEvent.Activating), true);
            else
                this.Cue(new Cue(GameEvent.Deactivating), true);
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
