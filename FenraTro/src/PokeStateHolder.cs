/*
 * Merges touch and mouse into one pointer state: whether something is poking, where, and which
 * object has captured it. Update reads TouchStateHolder and MouseStateHolder, so both must be
 * updated first. Callers set and clear the capture. IsLockedOut tells other objects to ignore the
 * pointer while a different object holds it.
 */
using Microsoft.Xna.Framework;
using System;

namespace FenraTro
{
    public static class PokeStateHolder
    {
        static bool _isPoking;

        public static Object CapturedObject { get; private set; }

        public static Point PokePosition { get; private set; }

        public static bool IsPoking
        {
            get => _isPoking;
            private set
            {
                if (_isPoking != value)
                {
                    _isPoking = value;
                    IsPokingChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        public static event EventHandler IsPokingChanged;

        /// <summary>
        /// Objects are compared with ==, which for Object is reference equality; with nothing
        /// captured, no object is locked out.
        /// </summary>
        public static bool IsLockedOut(Object element)
        {
            if (CapturedObject == null || CapturedObject == element)
                return false;

            return true;
        }

        public static void CaptureObject(Object element)
        {
            CapturedObject = element;
        }

        public static void ReleaseCapture()
        {
            CapturedObject = null;
        }
        public static void Update()
        {
            // Exactly one touch takes precedence over the mouse and clears the navigation kind to
            // None; with zero touches, or two or more, the mouse decides.
            if (TouchStateHolder.TouchCollection.Count == 1)
            {
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.None);
                PokePosition = TouchStateHolder.TouchCollection[0].Position.ToPoint();
                IsPoking = true;
            }
            else
            {
                if (IsPoking)
                {
                    if (MouseStateHolder.MouseState.LeftButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                    {
                        IsPoking = false;
                        // Returning here leaves PokePosition at its last value on the frame the
                        // poke ends.
                        return;
                    }
                }
                
                if (MouseStateHolder.MouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                {
                    ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
                    IsPoking = true;
                }
                else
                {
                    IsPoking = false;
                }

                PokePosition = MouseStateHolder.MouseState.Position;

            }

        }
    }
}
