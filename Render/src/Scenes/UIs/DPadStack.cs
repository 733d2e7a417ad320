/*
 * Shows a square directional-pad presenter when the touch control setting is Dpad or DpadPlus, and
 * hides it otherwise. The constructor subscribes to the settings' TouchControlsChanged event, adds
 * the presenter as a child, hands it to the movement controller, then applies the current setting.
 * Each later change reruns that check. Disposing unsubscribes and disposes the presenter.
 */
using Layout;
using Render.IOControllers;
using Render.Settings;
using System;

namespace Render.Scenes.UIs
{
    public class DPadStack : BasicPanel
    {
        #region Fields

        private GameSettings _gameSettings;
        private PaintablePresenter _paintablePresenter;
        #endregion

        #region Constructors

        public DPadStack()
        {
            _gameSettings = GameSettings.Instance;
            // Removed again in Dispose, since the settings singleton would otherwise keep this
            // panel reachable through the handler.
            _gameSettings.TouchControlsChanged += _gameSettings_TouchControlsChanged;

            _paintablePresenter = new PaintablePresenter("DpadControl");
            AddChild(_paintablePresenter);
            CharacterMovementController.Instance.FourButtonMovement.DpadControl = _paintablePresenter;
            SetControls();
        }
        #endregion

        #region Methods

        public void SetSize(int width, int height)
        {
            // Panel and presenter always share one size, so the pad fills the panel.
            Width = _paintablePresenter.Width = width;
            Height = _paintablePresenter.Height = height;
        }

        private void SetControls()
        {
            if (_gameSettings.TouchControl == TouchControl.Dpad || _gameSettings.TouchControl == TouchControl.DpadPlus)
            {
                _paintablePresenter.IsVisible = true;
                // Dpad gets one inch of horizontal pixels and DpadPlus gets 1.5 inches, used for
                // both sides.
                int size = DpadSizeRetriever.GetSize(_gameSettings.TouchControl);
                SetSize(size, size);
            }
            else
            {
                // Hiding keeps the previous size.
                _paintablePresenter.IsVisible = false;
            }
        }
        #endregion

        #region Event Handlers

        private void _gameSettings_TouchControlsChanged(object sender, EventArgs e)
        {
            SetControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_gameSettings != null)
                {
                    _gameSettings.TouchControlsChanged -= _gameSettings_TouchControlsChanged;
                    _gameSettings = null;
                }

                if (_paintablePresenter != null)
                {
                    _paintablePresenter.Dispose();
                    _paintablePresenter = null;
                }
                base.Dispose(true);
            }
        }
        #endregion
    }
}
