/*
 * A toggle button that belongs to at most one RadioButtonGroup. The write-only property moves it
 * from its old group to the new one, and null detaches it. Clicking is ignored while the button is
 * checked, so a click can only check a button and never uncheck it.
 */
namespace Layout
{
    public class RadioButton : ToggleButton
    {
        private RadioButtonGroup _radioButtonGroup;

        public RadioButtonGroup RadioButtonGroup
        {
            set
            {
                // Assigning the same group again is a no-op, so the button is never added to one
                // group twice.
                if (_radioButtonGroup != value)
                {
                    if (_radioButtonGroup != null)
                    {
                        // Remove this button from its current RadioButtonGroup
                        _radioButtonGroup.RemoveButton(this);
                    }

                    _radioButtonGroup = value;

                    if (_radioButtonGroup != null)
                    {
                        _radioButtonGroup.AddButton(this);
                    }
                }
            }
        }

        public RadioButton(string name) : base(name)
        {
        }

        internal override void OnClick()
        {
            // Only an unchecked button passes the click on to the toggle logic.
            if (!IsChecked)
            {
                base.OnClick();
            }
        }
    }
}
