/*
 * Caches the keyboard state once per Update and answers whether any key other than a lone volume
 * key is down in that snapshot.
 */
using Microsoft.Xna.Framework.Input;

namespace FenraTro
{
    public static class KeyboardStateHolder
    {
        public static KeyboardState State { get; private set; }

        public static void Update()
        {
            State = Keyboard.GetState();
        }
        public static bool IsAnyKeyPressed()
        {
            var pressedKeys = State.GetPressedKeys();
            if (pressedKeys.Length > 0)
            {
                // The kind is set before the volume check, so a lone volume key still switches
                // navigation to Keyboard even though the method then returns false.
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);

                // Only a single pressed key is filtered: VolumeUp alone gives false, but VolumeUp
                // with Space gives true.
                if (pressedKeys.Length == 1)
                {
                    var onlyPressedKey = pressedKeys[0];
                    if (
                            onlyPressedKey == Keys.VolumeUp ||
                            onlyPressedKey == Keys.VolumeDown ||
                            onlyPressedKey == Keys.VolumeMute
                            )
                    {
                        return false;
                    }
                    
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
