using Layout;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Render.TextWriter
{
    /// <summary>
    /// Builds text blocks in the game font. The font is loaded through ContentManager on first use
    /// and kept until Unload, which must follow every unload of that ContentManager.
    /// </summary>
    public static class TextWriterFactory
    {
        private const string FontAssetName = "Font";

        private static SpriteFont _font;

        public static ContentManager ContentManager { get; set; }

        public static TextBlock GetTextBlock(string text)
        {
            if (_font == null)
            {
                _font = ContentManager.Load<SpriteFont>(FontAssetName);
            }
            return new TextBlock(_font, text);
        }

        /// <summary>
        /// Drops the cached font, which the ContentManager has already disposed.
        /// </summary>
        public static void Unload()
        {
            _font = null;
        }
    }
}
