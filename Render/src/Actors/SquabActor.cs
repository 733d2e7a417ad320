/*
 * Animates a squab. It sleeps when initialized or activated, and it hops and plays Waking when its
 * element wakes. A move onto a liquid tile is handled here instead of by the base movement start.
 * Being snap trapped adds a Whacked animation before the base destruction handling. The Waking
 * subscription is removed on disposal.
 */
using System;
using GalraLin;
using World.Elements.Enemies;
using Microsoft.Xna.Framework;
using Render.Actors.StretchPaintables;
using World.Elements;

namespace Render.Actors
{
    public class SquabActor : Actor
    {
        public Squab Squab { get; private set; }

        public SquabActor(Squab squab)
            : base(squab, "Squab")
        {
            this.Squab = squab;
            Squab.Waking += Squab_Waking;

            base.IsBouncy = false;
        }

        public override void OnInitialized()
        {
            base.OnInitialized();

            // Cued directly on the visual manager with the element's facing, then invalidated so
            // the sleeping frame is taken up at once.
            this.VisualManager.CueAnimation(new Cue(GameEvent.Sleeping, this.Element.Facing), true);
            this.Invalidate();
        }

        public override void OnActivated()
        {
            base.OnActivated();
            this.Cue(new Cue(GameEvent.Sleeping, this.Element.Facing), true);
        }

        void Squab_Waking(object sender, EventArgs e)
        {
            Hop(Direction.North);
            this.Cue(new Cue(GameEvent.Waking, this.Element.Facing), true);
        }

        protected override void OnElementMovingStarted(World.Elements.ElementMovingStartedEventArgs e)
        {
            if (e.MovingToTile.TileProperties.IsLiquid)
            {
                // Floor becomes int.MinValue, the lowest int, and the base movement start is
                // skipped on this path, so the hop and WaterEntered take its place.
                base.Floor = int.MinValue;
                Hop(Direction.North);
                this.Cue(new Cue(GameEvent.WaterEntered, this.Element.Facing), true);
            }
            else
            {
                base.OnElementMovingStarted(e);
            }
        }

        protected override void OnElementDestroyed(World.Elements.Events.DestroyedEventArgs e)
        {
            // Only snap-trap destruction adds Whacked, and every reason still goes on to the base
            // handler.
            if (e.Reason == DestroyReason.SnapTrapped)
            {
                this.Cue(new Cue(GameEvent.Whacked, this.Element.Facing), true);
            }

            base.OnElementDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Squab is cleared below, so a second dispose skips the unsubscribe.
            if (disposing && Squab != null)
            {
                Squab.Waking -= Squab_Waking;
                Squab = null;
            }

            base.Dispose(disposing);
        }
    }
}
