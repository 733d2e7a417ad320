/*
 * Polls keyboard, touch (pokes) and gamepad on each Update. It raises InputOccurred on every poll
 * while any input is held, and InputReleased once on the poll when all input stops.
 */
using FenraTro;
using System;

namespace Render.Scenes
{
    public class AnyInputListener
    {
        #region Fields

        /// <summary>
        /// True while input was seen on the last poll, so InputReleased fires only on the
        /// held-to-none change.
        /// </summary>
        private bool _isInputting;

        #endregion Fields

        #region Events

        public event EventHandler InputOccurred;

        public event EventHandler InputReleased;

        #endregion Events

        #region Methods

        public void Update()
        {
            if (KeyboardStateHolder.IsAnyKeyPressed() || PokeStateHolder.IsPoking || GamePadStateHolder.IsButtonPressed())
            {
                _isInputting = true;
                InputOccurred?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                if (_isInputting)
                {
                    _isInputting = false;
                    InputReleased?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion Methods
    }
}
