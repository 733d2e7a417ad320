/*
 * Maps the current gamepad D-pad or left thumbstick to a movement direction for a move request.
 */
using GalraLin;
using FenraTro;
using Microsoft.Xna.Framework.Input;
using Render.ContentManagement;
using World.Elements.Player;

namespace Render.IOControllers
{
    public class GamePadMovementController : MovementController
    {
        protected override void OnMoveRequested(PlayerMoveRequestedEventArgs e)
        {

            // Directions are tested in the order West, North, East, South, so the first match
            // wins; a stick at (-0.5, 0.8) gives West. A stick axis must pass 0.3 in magnitude to
            // count.
            if ((GamePadStateHolder.State.DPad.Left == ButtonState.Pressed )||(GamePadStateHolder.State.ThumbSticks.Left.X < -0.3f))
            {
                e.MoveDirection = Direction.West;
                e.IsHandled = true;
            }
            else if ((GamePadStateHolder.State.DPad.Up == ButtonState.Pressed)||(GamePadStateHolder.State.ThumbSticks.Left.Y > 0.3f))
            {
                e.MoveDirection = Direction.North;
                e.IsHandled = true;
            }
            else if ((GamePadStateHolder.State.DPad.Right == ButtonState.Pressed ) || (GamePadStateHolder.State.ThumbSticks.Left.X > 0.3f))
            {
                e.MoveDirection = Direction.East;
                e.IsHandled = true;
            }
            else if ((GamePadStateHolder.State.DPad.Down == ButtonState.Pressed) || (GamePadStateHolder.State.ThumbSticks.Left.Y < -0.3f))
            {
                e.MoveDirection = Direction.South;
                // When nothing is pressed, the request is left unchanged.
                e.IsHandled = true;
            }
        }
    }
}
