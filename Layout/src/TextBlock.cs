/*
 * Draws a fixed string in one sprite font, centred in its arranged rectangle. The string's pixel
 * size is measured once in the constructor, and both Measure and Arrange reuse it. The text cannot
 * be changed after construction.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;

namespace Layout
{
    public class TextBlock : LayoutElement
    {
        private SpriteFont _spriteFont;
        private string _text;
        private Vector2 _textPosition;
        /// <summary>
        /// Measured once at construction; Measure and Arrange both read this value.
        /// </summary>
        private Vector2 _textSize;

        public Color TextColor { get; set; } = Color.Black;

        public TextBlock(SpriteFont spriteFont, string text)
        {
            _spriteFont = spriteFont;
            _text = text;
            _textSize = spriteFont.MeasureString(_text);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            DestinationRectangle = availableSpace;

            // Centres the text, and the position may be fractional. Example: rectangle
            // (0,0,100,40) and text 53.6x20 give position (23.2, 10).
            _textPosition = new Vector2(
                DestinationRectangle.Left + (DestinationRectangle.Width / 2) - _textSize.X / 2,
                DestinationRectangle.Top + (DestinationRectangle.Height / 2) - _textSize.Y / 2);
        }

        public override void Measure()
        {
            int width = 0;
            int height = 0;

            if (Width != Int32.MinValue)
            {
                width = Width;
            }
            else
            {
                // The fractional text width is truncated before padding is added. For example,
                // 53.6 with padding 3 gives 59.
                width = (int)_textSize.X + Padding * 2;
            }

            if (Height != Int32.MinValue)
            {
                height = Height;
            }
            else
            {
                height = (int)_textSize.Y + Padding * 2;
            }

            DestinationRectangle = new Rectangle(0, 0, width, height);
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            base.CheckMouse(ref isHandled, ref position);
        }

        public override void Draw()
        {
            base.Draw();

            // The base draws first, whatever the visibility; the text is drawn only when the block
            // is visible.
            if (IsVisible)
            {
                RenderUtilities.SpriteBatch.DrawString(_spriteFont, _text, _textPosition, TextColor);
            }
        }
    }
}
