/*
 * Caches the mouse state once per Update for the rest of the frame to read.
 */
using FenraTro;
using Microsoft.Xna.Framework.Input;

namespace FenraTro
{
    public static class MouseStateHolder
    {
        public static MouseState MouseState { get; private set; }

        public static void Update()
        {
            MouseState = Mouse.GetState();
        }
    }
}
