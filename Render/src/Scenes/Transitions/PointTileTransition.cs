/*
 * Grows or shrinks each screen tile by its distance from a start tile, so a circular front spreads
 * out from that point. Start fixes the front's full distance and speed, Update moves the front
 * each frame, and DrawTransition asks GetSize for each tile's drawn size. Tiles inside the shifted
 * ignore rectangle are drawn whole. Start must run before Update or drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using VisualCore;

namespace Render.Scenes.Transitions
{
    public class PointTileTransition : TileTransition
    {
        /// <summary>
        /// The front's full radius in tiles; _distanceTraveled is its current radius.
        /// </summary>
        private double _totalDistance;
        private double _distanceTraveled;
        private double _tilesPerSecond;
        private Rectangle _ignoreTransitionRange;

        public Point StartTile { get; set; }
        public Rectangle IgnoreTransitionRange { get { return _ignoreRange; } }
        private double _startX;
        private double _startY;
        private Rectangle _ignoreRange;
        private bool _reverse;
        public bool IsReversed { get { return _reverse; } }


        public override void Start(RenderTarget2D sourceTexture, TimeSpan transitionTime, TransitionKind kind, Color transitionColor)
        {
            base.Start(sourceTexture, transitionTime, kind, transitionColor);
            // Spans from the start tile to the grid edges on each axis; the larger of each pair,
            // joined by GetHypotenuse, gives the distance to the farthest corner.
            int minX = Math.Abs(StartTile.X) - 1;
            int maxX = Math.Abs(XTileCount - StartTile.X);
            int minY = Math.Abs(StartTile.Y) + 1;
            int maxY = Math.Abs(YTileCount - StartTile.Y);

            // The start column and the ignore rectangle are moved by the same XTileCount / 2 - 6
            // offset, so both sit in the grid coordinates DrawTransition loops over.
            _startX = XTileCount / 2 - 6 + StartTile.X;
            _startY = StartTile.Y;
            _ignoreTransitionRange = new Rectangle(XTileCount / 2 - 6 + IgnoreTransitionRange.X, IgnoreTransitionRange.Y, IgnoreTransitionRange.Width, IgnoreTransitionRange.Height);
            _totalDistance = RenderUtilities.GetHypotenuse(Math.Max(minX, maxX), Math.Max(minY, maxY));
            // Constant speed: for example, 20 tiles over 2 seconds moves the front 10 tiles per
            // second.
            _tilesPerSecond = _totalDistance / TransitionTime.TotalSeconds;
            // A reversed run starts with the front at its full radius and shrinks it back toward
            // zero.
            _distanceTraveled = IsReversed ? _totalDistance : 0;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // _distanceTraveled is not clamped here; GetSize clamps each tile's ratio instead.
            if (IsReversed)
            {
                _distanceTraveled -= _tilesPerSecond * gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                _distanceTraveled += _tilesPerSecond * gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        protected override void DrawTransition()
        {
            for (int y = 0; y < YTileCount; y++)
            {
                for (int x = 0; x < XTileCount; x++)
                {
                    // Tiles inside the ignore rectangle are copied at full size, with no scaling.
                    if (_ignoreTransitionRange.Contains(x, y))
                    {
                        int xPosition = x * RenderUtilities.TileSize - XRemainder;
                        int yPosition = y * RenderUtilities.TileSize - YRemainder;

                        RenderUtilities.SpriteBatch.Draw(
                            SourceTexture,
                            new Rectangle(
                              xPosition,
                              yPosition,
                              RenderUtilities.TileSize,
                              RenderUtilities.TileSize
                            ),
                            new Rectangle(
                              xPosition,
                              yPosition,
                              RenderUtilities.TileSize,
                              RenderUtilities.TileSize
                            ),
                            Color.White
                      );
                    }
                    else
                    {
                        int tileSize = GetSize(x, y);
                        // Centers the smaller tile in its cell: a tile at half size is inset by a
                        // quarter of TileSize on each side.
                        int xOffset = x * RenderUtilities.TileSize + (RenderUtilities.TileSize - tileSize) / 2 - XRemainder;
                        int yOffset = y * RenderUtilities.TileSize + (RenderUtilities.TileSize - tileSize) / 2 - YRemainder;

                        // The source is the whole cell, so the cell's full content is scaled down
                        // into the smaller destination.
                        RenderUtilities.SpriteBatch.Draw(
                          SourceTexture,
                            new Rectangle(
                              xOffset,
                              yOffset,
                              tileSize,
                              tileSize
                            ),
                            new Rectangle(
                              x * RenderUtilities.TileSize - XRemainder,
                              y * RenderUtilities.TileSize - YRemainder,
                              RenderUtilities.TileSize,
                              RenderUtilities.TileSize
                            ),
                            Color.White
                      );
                    }
                }
            }
        }

        private int GetSize(int x, int y)
        {
            double xDistance = Math.Abs(_startX - x);
            double yDistance = Math.Abs(_startY - y);
            double hypotenuse = RenderUtilities.GetHypotenuse(xDistance, yDistance);
            // outerSize minus innerSize is always 1, so a tile's ratio is how far the front has
            // moved through the one-tile band around that tile's own distance.
            double outerSize = hypotenuse + .5;
            double innerSize = hypotenuse - .5;
            double distance = outerSize - innerSize;

            // Example: a tile 3 tiles from the start, with the front at 3.0, gives innerSize 2.5
            // and ratio 0.5, so it is drawn at half of TileSize; at 3.5 or beyond it is full size,
            // at 2.5 or below it is zero.
            double ratio = Math.Max(_distanceTraveled - innerSize, 0);
            ratio = Math.Min(ratio, 1);
            if (Kind == TransitionKind.Out)
            {
                // For Out the ratio is inverted, so tiles shrink to nothing as the front passes
                // them instead of growing.
                ratio = distance - ratio;
            }

            return (int)Math.Round((ratio / distance) * RenderUtilities.TileSize);
        }
    }
}
