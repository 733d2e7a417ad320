/*
 * Pairs a texture with the rectangle inside it that a frame draws; both are fixed at construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VisualCore.Animation
{
    public class AnimationFrameSource
    {
        public Texture2D Texture { get; private set; }
        public Rectangle SourceRectangle { get; private set; }

        public AnimationFrameSource(Texture2D texture, Rectangle sourceRectangle)
        {
            Texture = texture;
            SourceRectangle = sourceRectangle;
        }
    }
}
