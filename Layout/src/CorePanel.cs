/*
 * Root panel that, on each update after updating its children, runs the mouse check with the poke
 * position scaled to the screen.
 */
using FenraTro;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    public class CorePanel : BasicPanel
    {
        public CorePanel()
        {
            HandlesMouseWithMouseOver = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            bool isHandled = false;
            var pokePoint = RenderUtilities.GetPointScaledToScreen(PokeStateHolder.PokePosition);
            CheckMouse(ref isHandled, ref pokePoint);
        }
    }
}
