/*
 * Draws the whole source texture onto itself with a white tint whose alpha follows the remaining
 * time, so it fades out for In and fades in for Out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public class FadeTransition  : Transition 
    {
        protected override void DrawTransition()
        {
            RenderUtilities.SpriteBatch.Draw(
                this.SourceTexture,
                this.SourceTexture.Bounds,
                this.SourceTexture.Bounds,
                this.GetAlpha());
        }

        private Color GetAlpha()
        {
            double remainingTime = this.TransitionTimeRemaining.TotalSeconds;
            int alphaValue = 0;
            if (Kind == TransitionKind.In)
            {
                // Alpha is 255 when remaining equals the total and 0 at the end; halfway through,
                // it gives 127 after truncation.
                alphaValue = (int)(255 * (remainingTime / this.TransitionTime.TotalSeconds));
            }
            else
            {
                alphaValue = (int)(255 * (1 - remainingTime / this.TransitionTime.TotalSeconds));
            }
            return new Color(255, 255, 255, alphaValue);
        }
    }
}
