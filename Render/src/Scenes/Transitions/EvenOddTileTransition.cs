/*
 * Shrinks or grows each source tile about its centre while spinning it, with the tiles split into
 * two groups by i.IsOdd(j) that animate in turn. Start caches half the duration. GetSize and
 * GetRotation turn the remaining time into each tile's scale and angle, which DrawTransition uses
 * for every tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using GalraLin;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public class EvenOddTileTransition : TileTransition
    {
        /// <summary>
        /// Half of TransitionTime in seconds, set in Start; each tile group animates over one half.
        /// </summary>
        double _transitionHalfTime;

        public override void Start(RenderTarget2D sourceTexture, TimeSpan transitionTime, TransitionKind kind, Color transitionColor)
        {
            base.Start(sourceTexture, transitionTime, kind, transitionColor);
            _transitionHalfTime = this.TransitionTime.TotalSeconds / 2f;
        }

        protected override void DrawTransition()
        {
            for (int j = 0; j < this.YTileCount; j++)
            {
                for (int i = 0; i < this.XTileCount; i++)
                {
                    int size = this.GetSize(i.IsOdd(j));
                    // (TileSize - size) / 2 + size / 2 is within a pixel of half a tile, which
                    // matches the tile-centre origin passed below, so each scaled tile stays
                    // centred on its cell. XRemainder shifts both rectangles by the same amount.
                    int drawPointX = i * RenderUtilities.TileSize + (RenderUtilities.TileSize - size) / 2 + size / 2 - this.XRemainder;
                    int drawPointY = j * RenderUtilities.TileSize + (RenderUtilities.TileSize - size) / 2 + size / 2 - this.YRemainder;
                    RenderUtilities.SpriteBatch.Draw(
                        this.SourceTexture,
                        new Rectangle(
                            drawPointX,
                            drawPointY,
                            size,
                            size),
                        new Rectangle(
                            i * RenderUtilities.TileSize - this.XRemainder,
                            j * RenderUtilities.TileSize - this.YRemainder,
                            RenderUtilities.TileSize,
                            RenderUtilities.TileSize),
                          Color.White,
                          this.GetRotation(i.IsOdd(j)),
                          new Vector2(RenderUtilities.TileHalfSize, RenderUtilities.TileHalfSize),
                          SpriteEffects.None,
                          0);
                }
            }
        }

        private float GetRotation(bool isEven)
        {
            double remainingTime = this.TransitionTimeRemaining.TotalSeconds;
            // The true group sees only the time above the half-way mark, so it animates first and
            // then holds. The other group is capped at the half, so it animates second. With a 2 s
            // transition and 1.5 s remaining, they see 0.5 s and 1 s.
            if (isEven)
            {
                remainingTime = Math.Max(remainingTime - _transitionHalfTime, 0);
            }
            else
            {
                remainingTime = Math.Min(remainingTime, _transitionHalfTime);
            }

            if (Kind == TransitionKind.In)
            {
                // Radians: 0 at t = half, about -4.2 at t = 0.
                return 5 * (float)Math.Sin(remainingTime / _transitionHalfTime - 1);
            }
            else
            {
                // About 4.2 at t = half, falling to 0 at t = 0.
                return 5 * (float)Math.Sin(remainingTime / _transitionHalfTime);
            }
        }

        private int GetSize(bool isEven)
        {
            double remainingTime = this.TransitionTimeRemaining.TotalSeconds;
            // Same time split as GetRotation.
            if (isEven)
            {
                remainingTime = Math.Max(remainingTime - _transitionHalfTime, 0);
            }
            else
            {
                remainingTime = Math.Min(remainingTime, _transitionHalfTime);
            }

            if (Kind == TransitionKind.In)
            {
                // Shrinks from a full tile to 0; in the example above, the groups get half a tile
                // and a full tile.
                return (int)(RenderUtilities.TileSize * (remainingTime / _transitionHalfTime));
            }
            else
            {
                // Grows from 0 to a full tile.
                return (int)(RenderUtilities.TileSize * (1 - remainingTime / _transitionHalfTime));
            }
        }
    }
}
