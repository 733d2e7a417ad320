/*
 * Keeps one global record of which input kind (keyboard, gamepad or none) last drove button
 * navigation. It raises ButtonNavigationDetected, with a null sender, whenever a call to
 * EnableButtonNavigation changes that record.
 */
using System;

namespace FenraTro
{
    public enum ButtonNavigationKind
    {
        None,
        Keyboard,
        Gamepad
    }
    public static class ButtonNavigationState
    {
        static ButtonNavigationKind _lastButtonNavigationKind;

        public static event EventHandler ButtonNavigationDetected;

        public static ButtonNavigationKind LastButtonNavigationKind
        {
            get => _lastButtonNavigationKind;
            private set
            {
                // Setting the same kind again does nothing, so listeners hear only real changes.
                if (_lastButtonNavigationKind != value)
                {
                    _lastButtonNavigationKind = value;
                    ButtonNavigationDetected?.Invoke(null, EventArgs.Empty);
                }
            }
        }
        public static void EnableButtonNavigation(ButtonNavigationKind buttonNavigationKind)
        {
            LastButtonNavigationKind = buttonNavigationKind;
        }
    }
}
