using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    /// <summary>
    /// A radio button and an image button side by side acting as one control; the panel takes the
    /// mouse and passes hover and clicks to both children.
    /// </summary>
    public class RadioButtonWithContent : BasicPanel
    {
        private StackPanel _panel;
        private Button _button;
        private RadioButton _radioButton;

        public event System.EventHandler IsCheckedChanged; 

        /// <summary>
        /// The checked state lives only in the inner radio button.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _radioButton.IsChecked;
            }
            set
            {
                _radioButton.IsChecked = value;
            }
        }

        internal override void OnMouseEnter()
        {
            base.OnMouseEnter();
            _button.OnMouseEnter();
            _radioButton.OnMouseEnter();
        }

        internal override void OnMouseLeave()
        {
            base.OnMouseLeave();
            _button.OnMouseLeave();
            _radioButton.OnMouseLeave();
        }

        internal override void OnClick()
        {
            base.OnClick();
            _button.OnClick();

            // Clicking the button sets the toogle button in the radiobuttongroup to checked and un-checks the current one.
            // This results in the OnMouseEnter and OnMouseLeave methods being called for these toggle buttons, which in turns
            // results in some Cue changes.
            // This hack manually restores the appropriate toggle buttons to their proper states (and momentarily screws up another).
            // Eventually, the OnMouseLeave will be called on the new button, and it will fall back. 
            _button.OnMouseEnter();
            _radioButton.OnMouseEnter();
        }

        public RadioButtonWithContent(string buttonImageName, RadioButtonGroup radioButtonGroup)
        {
            _panel = new StackPanel();
            // The inner pieces are not clickable so that hit testing goes to this outer panel,
            // which then forwards events itself.
            _panel.IsClickable = false;
            _panel.Orientation = Orientation.Horizontal;
            AddChild(_panel);

            _radioButton = new RadioButton("RadioButton");
            _radioButton.Margin = RenderUtilities.TileQuarterSize;
            _radioButton.IsClickable = false;
            // Joining the group here means checking one option unchecks the others in the same
            // group.
            _radioButton.RadioButtonGroup = radioButtonGroup;
            _radioButton.VerticalJustification = VerticalJustification.Center;
            _panel.AddChild(_radioButton);

            _button = new Button(buttonImageName);
            _button.IsClickable = false;
            _button.VerticalJustification = VerticalJustification.Center;
            // Clicking the image only checks the radio button; the group then handles unchecking
            // the rest.
            _button.Command = () => { _radioButton.IsChecked = true; };
            _panel.AddChild(_button);

            // The inner radio button's change is re-raised with this control as the sender.
            _radioButton.IsCheckedChanged += _radioButton_IsCheckedChanged;
        }

        private void _radioButton_IsCheckedChanged(object sender, System.EventArgs e)
        {
            IsCheckedChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _radioButton?.Dispose();
                _radioButton = null;

                _button?.Dispose();
                _button = null;

                _panel?.Dispose();
                _panel = null;

                // The children were already disposed just above, so only the now stale references
                // are removed.
                this.ClearChildren();
            }

            base.Dispose(disposing);
        }
    }
}
