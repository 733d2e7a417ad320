/*
 * Refreshes each input state holder in turn, so movement controllers reading them later see
 * current keyboard, touch, mouse, poke and gamepad state.
 */
using GalraLin.Events;
using FenraTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Render.ContentManagement;

namespace Render.IOControllers
{
    public static class InputManager
    {
        public static void Update(GameTime gameTime)
        {
            KeyboardStateHolder.Update();
            TouchStateHolder.Update();
            MouseStateHolder.Update();
            PokeStateHolder.Update();
            GamePadStateHolder.Update();
        }
    }
}
