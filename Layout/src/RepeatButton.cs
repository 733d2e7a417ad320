/*
 * A button whose Command repeats while it is held. Pressing starts a countdown of RepeatInterval.
 * Each Update while pressed counts down and, on expiry, runs Command and restarts the countdown.
 * Once it has repeated, the normal click is dropped so the command does not run one extra time.
 */
using System;
using Microsoft.Xna.Framework;

namespace Layout
{
    public class RepeatButton : Button
    {
        private TimeSpan _timeTilRepeat;
        private bool _hasRepeated;

        public TimeSpan RepeatInterval { get; set; } = new TimeSpan(0, 0, 0, 0, 100);

        public RepeatButton(string backgroundName, string foregroundName) : base(backgroundName, foregroundName)
        {
        }

        internal override void OnPressed()
        {
            base.OnPressed();
            _timeTilRepeat = RepeatInterval;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsPressed)
            {
                // The countdown restarts at the full interval and does not carry over the extra
                // time. With 16 ms frames and 100 ms, Command fires at 112, 224 and 336 ms.
                _timeTilRepeat -= gameTime.ElapsedGameTime;
                if (_timeTilRepeat <= System.TimeSpan.Zero)
                {
                    Command?.Invoke();
                    _timeTilRepeat = RepeatInterval;
                    _hasRepeated = true;
                }
            }
            else
            {
                // Cleared on the first Update in which the button is not pressed.
                _hasRepeated = false;
            }
        }

        internal override void OnClick()
        {
            if (!_hasRepeated)
            {
                base.OnClick();
            }
        }
    }
}
