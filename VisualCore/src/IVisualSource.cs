/*
 * Contract for anything drawn from a texture region with sprite flip effects; AnimationFrame
 * implements it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace VisualCore
{
    public interface IVisualSource
    {
        Rectangle SourceRectangle { get; }
        SpriteEffects SpriteEffects { get; }
        Texture2D GetTexture();
    }
}
