using GalraLin;
using FenraTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using VisualCore;

namespace Layout
{
    public class Button : ContentPresenter, IButtonNavigable
    {
        private bool _preventMouseCheck;
        private bool _isFocused;

        /// <summary>
        /// The visual aspects of this button.
        /// </summary>
        public Positionable Positionable => this;

        /// <summary>
        /// The action to invoke when this is activated.
        /// </summary>
        public Action Command { get; set; }

        /// <summary>
        /// A keyboard key which activates this as if it were clicked.
        /// </summary>
        public Keys? Hotkey { get; set; }

        /// <summary>
        /// A gamepad button which activates this as if it were clicked.
        /// </summary>
        public Buttons? HotButton { get; set; }

        /// <summary>
        /// Focus alone may press this button, as Press and Release do.
        /// </summary>
        public bool AllowPressOnFocus => true;

        public bool IsFocused
        {
            get => _isFocused;
            set
            {
                if(_isFocused != value)
                {
                    _isFocused = value;

                    // The stored focus changes even while disabled, but the hover look is only
                    // updated when enabled.
                    if (!IsEnabled) return;

                    if(IsFocused)
                        OnMouseEnter();
                    else if(!IsMouseOver)
                        OnMouseLeave();
                }
            }
        }

        public Button()
        {
        }

        public Button(string paintableName)
        {
            Content = new BackAndFrontPaintablePresenter(paintableName);
        }

        public Button(string backgroundName, string foregroundName)
        {
            Content = new BackAndFrontPaintablePresenter(backgroundName, foregroundName);
        }


        public void Move(Direction direction)
        {
            //Nothing
        }

        public void Press()
        {
            if (!IsEnabled)
                return;

            AddInteractingSource(InteractionSource.Focus);
        }

        public void Release()
        {
            if (!IsEnabled)
                return;

            // Only a release while the button is still focused clicks it; the release that comes
            // with losing focus does not.
            RemoveInteractingSource(InteractionSource.Focus, ignoreClick: !IsFocused);
        }

        // All buttons pass cues to the underlying presenter.
        public override void Cue(Cue cue)
        {
            Content?.Cue(cue);
        }

        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            if (!IsEnabled || !IsVisible)
                return;

            // The mouse check uses its own flag, seeded with the incoming handled state; the
            // result is folded into isHandled afterwards.
            bool prePoked = isHandled;
            if (!_preventMouseCheck)
                base.CheckMouse(ref prePoked, ref position);

            // A poke held down without pressing this button turns mouse checks off on the next
            // frame, so dragging onto the button does not press it. Checks resume once the poke
            // ends.
            if (PokeStateHolder.IsPoking && !IsPressed)
                _preventMouseCheck = true;
            else
                _preventMouseCheck = false;

            isHandled |= prePoked;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // base.Update still runs while disabled; only hotkey and hot button polling stop.
            if(!IsEnabled) return;

            // Check the hotkey.
            if(Hotkey.HasValue)
            {
                var state = KeyboardStateHolder.State;
                // The key state is read every frame: a held key keeps the source active and a
                // released key removes it without forcing an update.
                if (state.IsKeyDown(Hotkey.Value))
                    AddInteractingSource(InteractionSource.Hotkey);
                else
                    RemoveInteractingSource(InteractionSource.Hotkey, false);
            }

            // Check the hotButton.
            if(HotButton.HasValue)
            {
                var state = GamePadStateHolder.State;
                if(state.IsButtonDown(HotButton.Value))
                    AddInteractingSource(InteractionSource.HotButton);
                else
                    RemoveInteractingSource(InteractionSource.HotButton, false);
            }
        }

        // When clicked, invoke the command property.
        internal override void OnClick()
        {
            // The command runs before the base click handling.
            if (Command != null) Command();
            base.OnClick();
        }

        // When the button is released while it has focus, have the background
        // look like the mouse is over the button.
        internal override void OnReleased()
        {
            // Content gets the press and release cues before the base handling.
            Content?.OnReleased();
            base.OnReleased();

            if (IsFocused)
                OnMouseEnter();
        }
        internal override void OnPressed()
        {
            Content?.OnPressed();
            base.OnPressed();
        }

        internal override void OnMouseEnter()
        {
            // While pressed, a hover cue would hide the pressed look, so it is skipped.
            if(!IsPressed)
            {
                Content?.OnMouseEnter();
                base.OnMouseEnter();
            }
        }

        internal override void OnMouseLeave()
        {
            // A focused button keeps its highlight when the mouse leaves.
            if (!IsFocused)
            {
                Content?.OnMouseLeave();
                base.OnMouseLeave();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Command = null;
            }

            base.Dispose(disposing);
        }
    }
}
