/*
 * Draws a resizable frame made of nine sprites, one for each cued direction, and hosts optional
 * content inside it. The constructor builds the nine slices and takes the border thickness from
 * one of them. Measure sizes the frame around the content or to an explicit size. Arrange lays the
 * slices out in corners, edges and a centre, then places the content. Draw submits the slices with
 * one shared tint before the base draws. Update advances every slice's animation before the base
 * update.
 */
using System;
using System.Collections.Generic;
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VisualCore;
using static VisualCore.RenderUtilities;

namespace Layout
{
    public class NineSliceBorder : ContentPresenter
    {
        /// <summary>
        /// One paintable per entry of DirectionUtilities.Directions, each cued to its own
        /// direction; Arrange later reads that cue back to decide where the slice goes.
        /// </summary>
        private List<BasicPaintable> _backgroundPaintables;
        /// <summary>
        /// Side length of each square corner and the depth of each edge strip, in pixels; every
        /// layout calculation in this class relies on it.
        /// </summary>
        private int _borderThickness;

        public Color? Tint
        {
            // Reads only the first slice, which stays in step with the rest because the setter
            // writes the same value to all of them.
            get { return _backgroundPaintables[0].Tint; }
            set
            {
                for (var i = 0; i < _backgroundPaintables.Count; i++)
                {
                    _backgroundPaintables[i].Tint = value;
                }
            }
        }

        public NineSliceBorder()
        {
            // The list's capacity is set to the number of directions, since exactly one slice is
            // created per direction.
            _backgroundPaintables = new List<BasicPaintable>(DirectionUtilities.Directions.Count);

            for (var i = 0; i < DirectionUtilities.Directions.Count; i++)
            {
                var paintable = new BasicPaintable("9SliceBorder", VisualLayer.UI);
                // Each slice shares the "9SliceBorder" visual and differs only in the Idle cue's
                // direction, which selects the frame for that part of the border.
                paintable.Cue(new Cue(GameEvent.Idle, DirectionUtilities.Directions[i]), true);
                _backgroundPaintables.Add(paintable);
            }

            // Takes the thickness from the width of the ninth slice, so Directions must have at
            // least nine entries or this index throws.
            _borderThickness = _backgroundPaintables[8].Width;
        }

        public override void Arrange(Rectangle availableSpace)
        {
            DestinationRectangle = availableSpace;

            for (var i = 0; i < _backgroundPaintables.Count; i++)
            {
                // The slice's position comes from the direction of its current animation's cue,
                // not from its index in the list, so list order does not matter.
                var cueDirection = _backgroundPaintables[i].VisualManager.CurrentAnimation.Definition.Cue.Direction;

                if (cueDirection == Direction.None)
                {
                    // Centre slice: the space shrunk by the thickness on every side. With
                    // thickness 8 and space (0,0,100,60) it becomes (8,8,84,44).
                    var destinationRectangle = availableSpace;
                    destinationRectangle.Inflate(-_borderThickness, -_borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.North)
                {
                    // Stretch horizontally across top.
                    var destinationRectangle = availableSpace;
                    // Inflate with a negative amount cuts the thickness off both ends, so the
                    // strip starts after the left corner and stops before the right one. In the
                    // 100x60 example the top strip is (8,0,84,8).
                    destinationRectangle.Inflate(-_borderThickness, 0);
                    destinationRectangle = new Rectangle(destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.Northeast)
                {
                    // Top right corner.
                    var destinationRectangle = new Rectangle(availableSpace.Right - _borderThickness, availableSpace.Top, _borderThickness, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.East)
                {
                    // Stretch vertically down right side.
                    var destinationRectangle = availableSpace;
                    // Trims the thickness off the top and bottom so the strip fits between the two
                    // right-hand corners. In the example this gives (92,8,8,44).
                    destinationRectangle.Inflate(0, -_borderThickness);
                    destinationRectangle = new Rectangle(availableSpace.Right - _borderThickness, destinationRectangle.Y, _borderThickness, destinationRectangle.Height);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.Southeast)
                {
                    // Bottom right corener.
                    var destinationRectangle = new Rectangle(availableSpace.Right - _borderThickness, availableSpace.Bottom - _borderThickness, _borderThickness, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.South)
                {
                    // Stretch horizontally along bottom.
                    var destinationRectangle = availableSpace;
                    destinationRectangle.Inflate(-_borderThickness, 0);
                    // Keeps the trimmed X and width, then moves the strip to the bottom band:
                    // (8,52,84,8) in the 100x60 example.
                    destinationRectangle = new Rectangle(destinationRectangle.X, availableSpace.Bottom - _borderThickness, destinationRectangle.Width, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.Southwest)
                {
                    // Bottom left corner.
                    var destinationRectangle = new Rectangle(availableSpace.Left, availableSpace.Bottom - _borderThickness, _borderThickness, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.West)
                {
                    // Stretch vertically down left side.
                    var destinationRectangle = availableSpace;
                    destinationRectangle.Inflate(0, -_borderThickness);
                    // Same vertical trimming as the east strip, but anchored at the left edge:
                    // (0,8,8,44) in the example.
                    destinationRectangle = new Rectangle(availableSpace.Left, destinationRectangle.Y, _borderThickness, destinationRectangle.Height);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
                else if (cueDirection == Direction.Northwest)
                {
                    // Top left corner.
                    var destinationRectangle = new Rectangle(availableSpace.Left, availableSpace.Top, _borderThickness, _borderThickness);
                    _backgroundPaintables[i].DestinationRectangle = destinationRectangle;
                }
            }

            if (Content != null)
            {
                // The content is placed within the whole frame rectangle using Padding and the
                // content's own margin and justification. It uses the size the content reported
                // from its last Measure.
                var horizontalSpan = LayoutUtilities.Justify(DestinationRectangle.Left, DestinationRectangle.Width, Padding, Content.DestinationRectangle.Width, Content.Margin, Content.HorizontalJustification);
                var verticalSpan = LayoutUtilities.Justify(DestinationRectangle.Top, DestinationRectangle.Height, Padding, Content.DestinationRectangle.Height, Content.Margin, Content.VerticalJustification);
                Content.Arrange(LayoutUtilities.RectangleFromSpans(horizontalSpan, verticalSpan));
            }
        }

        public override void Measure()
        {
            int width = 0;
            int height = 0;

            // int.MinValue marks an unset Width, so an explicit width of any other value wins when
            // there is no content.
            if (Width != int.MinValue)
            {
                width = Width;
            }
            else
            {
                // With no explicit size and no content, the frame is just two border thicknesses
                // wide, so only the corners show.
                width = _borderThickness * 2;
            }

            if (Height != int.MinValue)
            {
                height = Height;
            }
            else
            {
                height = _borderThickness * 2;
            }

            if (Content != null)
            {
                Content.Measure();
                // When there is content this replaces any explicit Width and Height; e.g. content
                // 50 wide, margin 4, thickness 8, no padding gives 50 + 8 + 16 = 74.
                width = Content.DestinationRectangle.Width + _borderThickness * 2 + Padding * 2 + Content.Margin * 2;
                height = Content.DestinationRectangle.Height + _borderThickness * 2 + Padding * 2 + Content.Margin * 2;
            }

            // Only the size matters here; the position is left at the origin until Arrange assigns
            // real coordinates.
            DestinationRectangle = new Rectangle(0, 0, width, height);
        }

        public override void Draw()
        {
            if (!IsVisible)
            {
                return;
            }

            // A null tint draws the sprites untinted, since white leaves colours unchanged.
            Color tint = Tint.HasValue ? Tint.Value : Color.White;

            for (var i = 0; i < _backgroundPaintables.Count; i++)
            {
                var destinationRectangle = _backgroundPaintables[i].DestinationRectangle;
                // Translation is applied only at draw time and is never stored in the slice
                // rectangles, so a translated frame does not need to be re-arranged.
                destinationRectangle.Offset(Translation);
            
                RenderUtilities.SpriteBatch.Draw(
                    _backgroundPaintables[i].VisualManager.VisualSource.GetTexture(),
                    destinationRectangle,
                    _backgroundPaintables[i].VisualManager.VisualSource.SourceRectangle,
                    tint,
                    0,
                    Vector2.Zero,
                    _backgroundPaintables[i].VisualManager.CurrentAnimation.CurrentFrame.SpriteEffects,
                    0.0f);
            }

            // Called after all nine slices are submitted to the sprite batch.
            base.Draw();
        }

        public override void Update(GameTime gameTime)
        {
            for (var i = 0; i < _backgroundPaintables.Count; i++)
            {
                // Every slice is updated so that animated border frames stay in step.
                _backgroundPaintables[i].Update(gameTime);
            }

            base.Update(gameTime);
        }

        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            if (!IsVisible) return;
            // Mouse input goes only to the content and the base implementation is not called, so
            // the border itself never handles the pointer. A hidden border passes nothing on.
            Content?.CheckMouse(ref isHandled, ref position);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes and removes the slices from the front until the list is empty.
                while (this._backgroundPaintables.Count > 0)
                {
                    this._backgroundPaintables[0].Dispose();
                    this._backgroundPaintables.RemoveAt(0);
                }
            }

            base.Dispose(disposing);
        }
    }
}
