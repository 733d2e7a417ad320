/*
 * Turns the cached keyboard and gamepad state into UI navigation events on each Update call: a
 * confirm press, its release, and at most one focus move in a compass direction. Each move records
 * which device made it in ButtonNavigationState and starts a cooldown timer. No further moves are
 * read while that timer reports IsEnabled. Because it reads KeyboardStateHolder and
 * GamePadStateHolder, those must be updated earlier in the frame.
 */
using GalraLin;
using GalraLin.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace FenraTro
{
    public class ButtonNavigatorInputListener
    {
        /// <summary>
        /// Cooldown between focus moves, built with a quarter-second span; Start is called on every
        /// move.
        /// </summary>
        UpdateTimer _nextMoveCoolDownTimer = new UpdateTimer(TimeSpan.FromSeconds(0.25), false, false);

        public event EventHandler<Direction> MoveFocus;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public bool IsPressed { get; private set; }

        public void Update(GameTime gameTime)
        {
            _nextMoveCoolDownTimer.Update(gameTime.ElapsedGameTime);

            // Enter, gamepad A and gamepad B all count as the same confirm press.
            if (KeyboardStateHolder.State.IsKeyDown(Keys.Enter) || GamePadStateHolder.State.IsButtonDown(Buttons.A) || GamePadStateHolder.State.IsButtonDown(Buttons.B))
            {
                if (!IsPressed)
                {
                    IsPressed = true;
                    Pressed?.Invoke(this, EventArgs.Empty);
                    // On the frame the press begins the method returns early, so no focus move is
                    // read that frame; while the press is held, later frames fall through to the
                    // direction checks.
                    return;
                }

            }
            else
            {
                if (IsPressed)
                {
                    IsPressed = false;
                    // Release does not return, so a move can still be read on the release frame.
                    Released?.Invoke(this, EventArgs.Empty);
                }

            }

            if (_nextMoveCoolDownTimer.IsEnabled == true)
                return;

            // Keyboard is checked before gamepad, and West, North, East, South in that order
            // within each, so only the first match fires: holding Left and Up together moves West.
            if (KeyboardStateHolder.State.IsKeyDown(Keys.Left) || KeyboardStateHolder.State.IsKeyDown(Keys.A))
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.West);
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Up) || KeyboardStateHolder.State.IsKeyDown(Keys.W))
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.North);
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Right) || KeyboardStateHolder.State.IsKeyDown(Keys.D))
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.East);
            }
            else if (KeyboardStateHolder.State.IsKeyDown(Keys.Down) || KeyboardStateHolder.State.IsKeyDown(Keys.S))
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.South);
            }
            else if (GamePadStateHolder.State.IsButtonDown(Buttons.DPadLeft) || GamePadStateHolder.State.ThumbSticks.Left.X < -0.3f)
            {
                // The thumbstick must be more than 0.3 off center. X = -0.5 moves West and X =
                // -0.2 does nothing. A diagonal stick at X = -0.5, Y = 0.5 also goes West, because
                // the left test comes first.
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Gamepad);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.West);

            }
            else if (GamePadStateHolder.State.IsButtonDown(Buttons.DPadUp) || GamePadStateHolder.State.ThumbSticks.Left.Y > 0.3f)
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Gamepad);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.North);

            }
            else if (GamePadStateHolder.State.IsButtonDown(Buttons.DPadRight) || GamePadStateHolder.State.ThumbSticks.Left.X > 0.3f)
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Gamepad);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.East);

            }
            else if (GamePadStateHolder.State.IsButtonDown(Buttons.DPadDown) || GamePadStateHolder.State.ThumbSticks.Left.Y < -0.3f)
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Gamepad);
                _nextMoveCoolDownTimer.Start();
                MoveFocus?.Invoke(this, Direction.South);

            }

        }

    }
}
