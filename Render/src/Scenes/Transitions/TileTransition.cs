/*
 * Base for tile transitions: Start works out how many tile columns and rows cover the source
 * texture, and the pixel shifts that line the tile grid up with the map's width centered in the
 * source.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public abstract class TileTransition : Transition
    {
        public int XTileCount { get; private set; }
        public int YTileCount { get; private set; }
        public int XRemainder { get; private set; } // x pixels off screen for x axis
        public int YRemainder { get; private set; } // y pixels off screen for y axis

        public override void Start(RenderTarget2D sourceTexture, TimeSpan transitionTime, TransitionKind kind, Color transitionColor)
        {
            base.Start(sourceTexture, transitionTime, kind, transitionColor);
            XTileCount = SourceTexture.Bounds.Width / RenderUtilities.TileSize;
            YTileCount = SourceTexture.Bounds.Height / RenderUtilities.TileSize;
            // Example with a tile size of 32: a width of 800 and a MapWidth of 640 leave 80 pixels
            // on each side, 80 % 32 is 16, so XRemainder becomes 32 - 16 = 16 and the 25 columns
            // grow to 26.
            XRemainder = Math.Abs(( SourceTexture.Bounds.Width - RenderUtilities.CurrentEnvironment.MapWidth) / 2) % RenderUtilities.TileSize;
            XRemainder = RenderUtilities.TileSize - XRemainder;

            if (XRemainder > 0)
            {
                XTileCount++;
            }

            // A further column is added when the shift plus the leftover width run past one tile.
            if (XRemainder + SourceTexture.Bounds.Width % RenderUtilities.TileSize > RenderUtilities.TileSize)
            {
                XTileCount++;
            }

            YRemainder = SourceTexture.Bounds.Height % RenderUtilities.TileSize;

            if (YRemainder > 0)
            {
                YTileCount++;
            }
        }
    }
}
