/*
 * Keeps a set of radio buttons mutually exclusive by routing each added button's IsCheckedChanged
 * event to one handler, which sets every other member's IsChecked to false when a button becomes
 * checked. RemoveButton and Dispose detach that handler; after Dispose the list is null, so it
 * must be the last call on the group.
 */
using System;
using System.Collections.Generic;

namespace Layout
{
    public class RadioButtonGroup : IDisposable
    {
        public void AddButton( RadioButton toggleButton )
        {
            _radioButtons.Add( toggleButton );
            // Adding the same button twice stores two entries and subscribes the handler twice.
            toggleButton.IsCheckedChanged += RadioButton_Checked;
        }

        public void RemoveButton( RadioButton radioButton )
        {
            // Unsubscribes only if the button was actually in the list.
            if ( _radioButtons.Remove( radioButton ) )
            {
                radioButton.IsCheckedChanged -= RadioButton_Checked;
            }
        }

        private void ToggleOthers( RadioButton radioButton )
        {
            for ( var i = 0; i < _radioButtons.Count; i++ )
            {
                var tb = _radioButtons[i];

                if ( tb != radioButton )
                {
                    // When called from the handler, radioButton is checked, so this writes false
                    // to every other member.
                    tb.IsChecked = !radioButton.IsChecked;
                }
            }
        }

        private void RadioButton_Checked( object sender, EventArgs e )
        {
            // Unchecked events are ignored, so clearing the other buttons in ToggleOthers does not
            // start another pass.
            if ( sender is RadioButton radioButton && radioButton.IsChecked )
            {
                ToggleOthers( radioButton );
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
            // The null check makes a second Dispose do nothing.
            if ( disposing && _radioButtons != null )
            {
                for ( var i = 0; i < _radioButtons.Count; i++ )
                {
                    _radioButtons[i].IsCheckedChanged -= RadioButton_Checked;
                }

                _radioButtons.Clear();
                _radioButtons = null;
            }
        }

        private List<RadioButton> _radioButtons = new List<RadioButton>();
    }
}
