/*
 * Builds an animation by cutting a grid of frames out of a sprite-sheet region at a given tile
 * location, giving each frame an equal share of the requested length. It always passes singleton
 * true to the base, so all callers share one instance, and Update advances that instance directly.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using VisualCore.Random;

namespace VisualCore.Animation
{
    public class TiledAnimationDefinition : AnimationDefinition
    {
        public bool HasTransparentPixels { get; private set; }

        int _hashCode;

        public TiledAnimationDefinition(AnimationFrameSource sourceFrame, TimeSpan animationLength, int framesX, int framesY, Point frameLocation, AnimationBehavior behavior, float rotation = 0.0f, bool hasTransparentPixels = false, int hashCode = -1) :
            base(default, default, behavior, AnimationUndoStateBehavior.Ignore, true, rotation)
        {
            HasTransparentPixels = hasTransparentPixels;
            _hashCode = hashCode;
            int framesInAnimation = framesX * framesY;
            // Integer division drops any remainder: 1000 ticks over 3 frames gives 333 per frame,
            // so AnimationLength ends at 999 ticks.
            long ticksPerFrame = animationLength.Ticks / framesInAnimation;
            int singleFrameWidth = sourceFrame.SourceRectangle.Width / framesX;
            int singleFrameHeight = sourceFrame.SourceRectangle.Height / framesY;
            List<AnimationFrameSource> sourceList = new List<AnimationFrameSource>();
            for (int frameY = 0; frameY < framesY; frameY++)
            {
                for (int frameX = 0; frameX < framesX; frameX++)
                {
                    // Each frame's origin is the tile location times TileSize, plus the column or
                    // row index times the region size divided by the grid count, plus the region's
                    // own offset. Every frame is one tile square, and frames are added row by row.
                    Rectangle sourceRect = new Rectangle(frameLocation.X * RenderUtilities.TileSize + frameX * singleFrameWidth + sourceFrame.SourceRectangle.X, frameLocation.Y * RenderUtilities.TileSize + frameY * singleFrameHeight + sourceFrame.SourceRectangle.Y, RenderUtilities.TileSize, RenderUtilities.TileSize);
                    sourceList.Add(new AnimationFrameSource(sourceFrame.Texture, sourceRect));
                }
            }

            BuildFramesAtRegularIntervals(sourceList, TimeSpan.FromTicks(ticksPerFrame));
        }

        public void Update(GameTime gameTime, PaintableBase context = null)
        {
            // The shared instance is advanced only after GetInstance has created it.
            if (SingletonInstance != null)
            {
                SingletonInstance.Update(gameTime, context);
            }
        }

        protected override AnimationInstance GenerateInstance()
        {
            return new TiledAnimationInstance(this);
        }
    }
}
