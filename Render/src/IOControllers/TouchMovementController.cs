/*
 * Turns a drag into a movement direction. When a poke begins, its position becomes the anchor, and
 * each move request measures the current poke position against it. Once that distance exceeds
 * Tolerance, the direction of the offset is used.
 */
using GalraLin;
using FenraTro;
using Microsoft.Xna.Framework;
using Render.ContentManagement;
using System;
using VisualCore;
using World;
using World.Elements.Player;

namespace Render.IOControllers
{
    public class TouchMovementController : MovementController
    {
        /// <summary>
        /// Anchor point, set only when poking starts and fixed for the rest of the poke.
        /// </summary>
        Point _initialTouchLocation;
        Point _currentTouchLocation;
        /// <summary>
        /// Tolerance is 0 until ChangeTolerance is called.
        /// </summary>
        public int Tolerance { get; private set; }

        public TouchMovementController()
        {
            PokeStateHolder.IsPokingChanged += PokeStateHolder_IsPokingChanged;
        }

        public void ChangeTolerance(int tolerance)
        {
            this.Tolerance = tolerance;
        }

        protected override void OnMoveRequested(PlayerMoveRequestedEventArgs e)
        {
            // Without an active poke the anchor may be stale, so nothing is measured.
            if (e.IsHandled|| !PokeStateHolder.IsPoking)
                return;

            _currentTouchLocation = PokeStateHolder.PokePosition;
            Point differenceVector = _currentTouchLocation - _initialTouchLocation;
            // The absolute X and Y offsets from the anchor are combined by GetHypotenuse, and only
            // a result strictly above Tolerance triggers a move.
            if (RenderUtilities.GetHypotenuse(Math.Abs(_currentTouchLocation.X - _initialTouchLocation.X), Math.Abs(_currentTouchLocation.Y - _initialTouchLocation.Y)) > Tolerance)
            {
                e.MoveDirection = DirectionXNAInterop.DirectionFromPoint(differenceVector);
                e.IsHandled = true;
            }
        }

        private void PokeStateHolder_IsPokingChanged(object sender, System.EventArgs e)
        {
            // Only the start of a poke resets the anchor; a release leaves both points as they
            // were.
            if (PokeStateHolder.IsPoking)
            {
                _initialTouchLocation = _currentTouchLocation = PokeStateHolder.PokePosition;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes from the static event, so the holder stops calling this controller
            // after disposal.
            PokeStateHolder.IsPokingChanged -= PokeStateHolder_IsPokingChanged;
            base.Dispose(disposing);
        }
    }
}
