/*
 * Builds one volume row from a toggle, minus and plus buttons, and a 0 to 100 slider with steps of
 * 10, all writing into the given VolumeSettings. The slider value divided by 100 becomes Volume.
 * The toggle's state becomes IsEnabled and also enables or disables the other three controls. As
 * an IButtonNavigable, it lets a controller step the slider with west and east and flip the toggle
 * on release.
 */
using GalraLin;
using Layout;
using TalteroAudio;
using System;
using VisualCore;

namespace Render.Scenes.UIs
{
    public class VolumeSlider : StackPanel, IButtonNavigable
    {
        private VolumeSettings _volumeSettings;
        private ToggleButton _enableButton;
        private Slider _volumeSlider;
        private RepeatButton _minusButton;
        private RepeatButton _plusButton;
        private bool _isFocused;

        public bool AllowPressOnFocus => false;

        public Positionable Positionable => this;

        /// <summary>
        /// The setter only stores the flag; Release reads it to decide whether to toggle.
        /// </summary>
        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                if (_isFocused != value)
                {
                    _isFocused = value;
                }
            }
        }

        public VolumeSlider(string iconName, VolumeSettings volumeSettings)
        {
            _volumeSettings = volumeSettings;

            _enableButton = new ToggleButton(iconName);
            // The toggle starts from the saved flag; SetEnabledState at the end of the constructor
            // applies it to the other controls.
            _enableButton.IsChecked = _volumeSettings.IsEnabled;
            _enableButton.Command = SetEnabledState;

            _volumeSlider = new Slider();
            // Slider range is 0 to 100, so a RawVolume of 0.73 becomes 73 and is written back as a
            // Volume of 0.73.
            _volumeSlider.MaxValue = 100;
            _volumeSlider.Increment = 10;
            // A quarter of the scene width, by integer division.
            _volumeSlider.Width = RenderUtilities.CurrentEnvironment.SceneWidth / 4;
            _volumeSlider.ValueChanged += _volumeSlider_ValueChanged;
            // Value needs to be set after event is assigned in order to update volume sound cue
            _volumeSlider.Value = (int)(_volumeSettings.RawVolume * 100);

            _minusButton = new RepeatButton("MiniCircleButton", "Minus");
            // Minus and plus reuse the slider's own step methods, so they change it the same way
            // Move does.
            _minusButton.Command = _volumeSlider.DecrementValue;
            _plusButton = new RepeatButton("MiniCircleButton", "Plus");
            _plusButton.Command = _volumeSlider.IncrementValue;

            this.AddChild(_enableButton);
            this.AddChild(_minusButton);
            this.AddChild(_volumeSlider);
            this.AddChild(_plusButton);

            // Applies the loaded flag to the buttons and slider, and also writes the same flag
            // back to the settings.
            SetEnabledState();
        }

        /// <summary>
        /// West steps down and east steps up; other directions are ignored here.
        /// </summary>
        public void Move(Direction direction)
        {
            if (direction == Direction.West)
            {
                _volumeSlider.DecrementValue();
            }
            else if (direction == Direction.East)
            {
                _volumeSlider.IncrementValue();
            }
        }

        public void Press() { }

        /// <summary>
        /// Flips the toggle only while this row has focus, then applies the new state as the
        /// toggle's Command would.
        /// </summary>
        public void Release()
        {
            if (this.IsFocused)
            {
                _enableButton.IsChecked = !_enableButton.IsChecked;
                SetEnabledState();
            }
        }

        private void SetEnabledState()
        {
            // The toggle's checked state is the one source for both the setting and all three
            // controls.
            _volumeSettings.IsEnabled = _enableButton.IsChecked;
            _minusButton.IsEnabled = _enableButton.IsChecked;
            _plusButton.IsEnabled = _enableButton.IsChecked;
            _volumeSlider.IsEnabled = _enableButton.IsChecked;
        }

        private void _volumeSlider_ValueChanged(Object sender, EventArgs e)
        {
            // Dividing by 100f makes this floating point, so 50 gives 0.5 rather than 0.
            _volumeSettings.Volume = _volumeSlider.Value / 100f;
        }

        /// <summary>
        /// Each child added in the constructor gets a quarter-tile margin and vertical centring
        /// before the base class handles it.
        /// </summary>
        protected override void OnChildAdding(LayoutElement child)
        {
            child.Margin = RenderUtilities.TileQuarterSize;
            child.VerticalJustification = VerticalJustification.Center;
            base.OnChildAdding(child);
        }

        /// <summary>
        /// Disposes the three buttons it created and nulls each one, so a repeated call skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_enableButton != null)
            {
                _enableButton.Dispose();
                _enableButton = null;
            }
            if (_minusButton != null)
            {
                _minusButton.Dispose();
                _minusButton = null;
            }
            if (_plusButton != null)
            {
                _plusButton.Dispose();
                _plusButton = null;
            }
            base.Dispose(disposing);
        }
    }
}
