/*
 * Caches player one's gamepad state once per Update so every reader in a frame sees the same
 * snapshot; IsButtonPressed reads that snapshot, not the live pad.
 */
using FenraTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FenraTro
{
    public static class GamePadStateHolder
    {
        public static GamePadState State { get; private set; }

        public static void Update()
        {
            State = GamePad.GetState(PlayerIndex.One);
        }

        public static bool IsButtonPressed()
        {
            if (State.IsButtonDown(Buttons.A) ||
                State.IsButtonDown(Buttons.B) ||
                State.IsButtonDown(Buttons.X) ||
                State.IsButtonDown(Buttons.Y) ||
                State.IsButtonDown(Buttons.Start))
            {
                // Any of A, B, X, Y or Start also marks the gamepad as the active navigation kind.
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Gamepad);
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
