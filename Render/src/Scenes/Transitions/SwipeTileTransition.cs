/*
 * Slides each tile-high row of the source horizontally, with the center row moving first and rows
 * farther out starting later. Start derives the timing and the acceleration, and DrawTransition
 * draws each row at the offset GetXPosition gets from the time remaining.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public class SwipeTileTransition : TileTransition
    {
        private int _centerRowIndex;
        private double _threeQuarterTime;
        private double _oneQuarterTime;
        private double _acceleration;

        public override void Start(RenderTarget2D sourceTexture, TimeSpan transitionTime, TransitionKind kind, Color transitionColor)
        {
            base.Start(sourceTexture, transitionTime, kind, transitionColor);
            _centerRowIndex = YTileCount / 2;
            _threeQuarterTime = transitionTime.TotalSeconds * .75;
            _oneQuarterTime = transitionTime.TotalSeconds * .25;
            // Chosen so that half of the acceleration times the squared three-quarter time equals
            // the render target width, so a row crosses the full width in three quarters of the
            // transition.
            _acceleration = 2 * RenderTarget.Width / Math.Pow(_threeQuarterTime, 2);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void DrawTransition()
        {
            for (int y = 0; y < YTileCount; y++)
            {
                int rowIndexFromOrigin = Math.Abs(y - _centerRowIndex);
                int xPosition = GetXPosition(rowIndexFromOrigin);
                int yPosition = y * RenderUtilities.TileSize - YRemainder;

                RenderUtilities.SpriteBatch.Draw(
                     SourceTexture,
                    new Rectangle(
                      xPosition,
                      yPosition,
                      RenderTarget.Width,
                      RenderUtilities.TileSize
                    ),
                    new Rectangle(
                      0,
                      y * RenderUtilities.TileSize - YRemainder,
                      RenderTarget.Width,
                      RenderUtilities.TileSize
                    ),
                    Color.White
                );
            }
        }

        private int GetXPosition(int rowIndexFromOrigin)
        {
            if (Kind == TransitionKind.In)
            {
                // Each row away from the center adds one factor of delay, so the outermost row
                // lags the center row by a quarter of the total time. For In, at the start the
                // center row's subtractTime is the three-quarter time, which puts it a full width
                // to the right, and it reaches 0 when a quarter of the time remains.
                double factor = _oneQuarterTime / _centerRowIndex;
                double subtractTime = Math.Min(_threeQuarterTime, TransitionTimeRemaining.TotalSeconds - _oneQuarterTime + factor * rowIndexFromOrigin);
                return (int)(_acceleration * Math.Pow(Math.Max(subtractTime, 0), 2)) / 2;
            }
            else
            {
                double factor = _oneQuarterTime / _centerRowIndex;
                double subtractTime = Math.Min(_threeQuarterTime, TransitionTimeRemaining.TotalSeconds - _oneQuarterTime + factor * rowIndexFromOrigin);
                // Out mirrors In: a row starts at 0 and accelerates left, reaching minus the width
                // when its subtractTime hits 0.
                return -(int)(_acceleration * Math.Pow(_threeQuarterTime - subtractTime, 2)) / 2;
            }
        }
    }
}
