/*
 * Caches the touch panel state once per Update; PokeStateHolder reads its count and first touch.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace FenraTro
{
    public static class TouchStateHolder
    {
        public static TouchCollection TouchCollection { get; private set; }

        public static void Update()
        {
            TouchCollection = TouchPanel.GetState();
        }
    }
}
