/*
 * Turns a press on an on-screen direction pad into one of four movement directions by comparing
 * the current poke position with the pad's centre. It leaves requests alone that an earlier
 * controller already handled.
 */
using GalraLin;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using Render.ContentManagement;
using System;
using VisualCore;
using World.Elements.Player;

namespace Render.IOControllers
{
    public class FourButtonMovementController : MovementController
    {
        public LayoutElement DpadControl { get; set; }

        protected override void OnMoveRequested(PlayerMoveRequestedEventArgs e)
        {
            if (e.IsHandled)
                return;

            if (DpadControl != null && DpadControl.IsPressed)
            {
                e.IsHandled = true;
                // The poke is scaled to screen coordinates and then made relative to the pad, so
                // the centre lies at half the pad's width and height.
                Point relativePokePosition = DpadControl.GetRelativePoint(PokeStateHolder.PokePosition.GetPointScaledToScreen());
                Point offsetFromPadCenter = relativePokePosition - new Point(DpadControl.Width / 2, DpadControl.Height / 2);
                // The larger axis of the offset wins: an offset of (30, -10) gives East, and a tie
                // such as (10, -10) falls to the vertical branch, giving North.
                if (Math.Abs(offsetFromPadCenter.X) > Math.Abs(offsetFromPadCenter.Y))
                {
                    if (offsetFromPadCenter.X > 0)
                        e.MoveDirection = Direction.East;
                    else
                        e.MoveDirection = Direction.West;
                }
                else
                {
                    // Positive Y maps to South, and a zero offset on both axes gives North.
                    if (offsetFromPadCenter.Y > 0)
                        e.MoveDirection = Direction.South;
                    else
                        e.MoveDirection = Direction.North;
                }
            }
        }

    }
}
