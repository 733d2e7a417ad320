/*
 * Maps held arrow keys or WASD to a movement direction for a move request.
 */
using GalraLin;
using FenraTro;
using Microsoft.Xna.Framework.Input;
using Render.ContentManagement;
using World.Elements.Player;

namespace Render.IOControllers
{
    public class KeyboardMovementController : MovementController
    {


        /// <summary>
        /// When no mapped key is down, the request is left as it was.
        /// </summary>
        protected override void OnMoveRequested(PlayerMoveRequestedEventArgs e)
        {

            // Directions are tested in the order West, North, East, South, so the earliest wins:
            // Left and Up held together give West. Either the arrow key or its letter key counts.
            if (KeyboardStateHolder.State.IsKeyDown(Keys.Left) || KeyboardStateHolder.State.IsKeyDown(Keys.A))
            {
                e.MoveDirection = Direction.West;
                e.IsHandled = true;
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Up) || KeyboardStateHolder.State.IsKeyDown(Keys.W))
            {
                e.MoveDirection = Direction.North;
                e.IsHandled = true;
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Right) || KeyboardStateHolder.State.IsKeyDown(Keys.D))
            {
                e.MoveDirection = Direction.East;
                e.IsHandled = true;
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Down) || KeyboardStateHolder.State.IsKeyDown(Keys.S))
            {
                e.MoveDirection = Direction.South;
                e.IsHandled = true;
            }
        }
    }
}
