/*
 * A horizontal integer slider whose Thumb child is placed over a "ThumbSlide" track. Value is
 * clamped to the min and max; a change raises ValueChanged and moves the thumb. Arrange fixes the
 * pixel origin and travel of the thumb's center. PositionThumb maps Value onto that span, and
 * FindThumbPosition maps the mouse X back to a value, snapping to multiples of Increment when it
 * is non-zero. Mouse input reaches the thumb first, then the track, and a press on the track jumps
 * the value to the pointer.
 */
using System;
using Microsoft.Xna.Framework;

namespace Layout
{
    public class Slider : PaintablePresenter
    {
        public event EventHandler ValueChanged;

        public int Value
        {
            get { return _value; }
            set
            {
                // Clamping before the comparison means a write that clamps to the current value
                // raises no event.
                value = ConstrainValue( value );
                if ( _value != value )
                {
                    _value = value;
                    ValueChanged?.Invoke( this, EventArgs.Empty );
                    PositionThumb();
                }
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                if ( _maxValue != value )
                {
                    _maxValue = value;
                    EnforceMinMax();
                    // For example, lowering MaxValue from 10 to 4 while Value is 7 sets Value to 4
                    // and raises ValueChanged.
                    Value = ConstrainValue( Value );
                    // Repositioning is needed even when Value is unchanged, because the thumb's
                    // fraction depends on the range.
                    PositionThumb();
                }
            }
        }

        public int MinValue
        {
            // Nothing here assigns _minValue, so it keeps its default of 0.
            get { return _minValue; }
        }

        public int Increment { get; set; }

        public Slider()
            : base( "ThumbSlide" )
        {
            _thumb = new Thumb( this );
        }

        internal override void OnEnabled()
        {
            _thumb.IsEnabled = true;
        }

        internal override void OnDisabled()
        {
            _thumb.IsEnabled = false;
        }

        public override void Arrange( Rectangle availableSpace )
        {
            base.Arrange( availableSpace );

            // For a track with left edge 100 and width 200 and a thumb 20 wide, the center starts
            // at 110 and travels 180 pixels.
            _thumbStart = DestinationRectangle.Left + _thumb.DestinationRectangle.Width / 2;
            _thumbDistance = DestinationRectangle.Width - _thumb.DestinationRectangle.Width;

            PositionThumb();
        }

        public override void Update( GameTime gameTime )
        {
            _thumb.Update( gameTime );
        }

        public override void Draw()
        {
            base.Draw();
            _thumb.Draw();
        }

        public override void CheckMouse( ref bool isHandled, ref Point position )
        {
            _thumb.CheckMouse( ref isHandled, ref position );

            base.CheckMouse( ref isHandled, ref position );

            // While the track is pressed, every mouse check moves the value to the pointer.
            if ( IsPressed )
            {
                FindThumbPosition( position );
            }
        }

        public void IncrementValue()
        {
            Value += Increment;
        }

        public void DecrementValue()
        {
            Value -= Increment;
        }

        internal void FindThumbPosition( Point position )
        {
            var xPos = position.X - _thumbStart;
            if ( Increment != 0 )
            {
                // With range 0–100, Increment 10 and 180 px of travel, there are 10 stops 18 px
                // apart. An xPos of 50 gives 2 clicks, and the remainder 14 ≥ 9 rounds up to 3, so
                // Value is 30.
                var numberOfStops    = ( MaxValue - MinValue ) / Increment;
                var distancePerClick = (double)_thumbDistance / numberOfStops;
                var numberOfClicks   = (int)( xPos / distancePerClick );

                if ( xPos % distancePerClick >= distancePerClick / 2 )
                {
                    numberOfClicks++;
                }

                Value = numberOfClicks * Increment;
            }
            else
            {
                // With 180 px of travel and xPos 90, the fraction is 0.5, which gives 50 on a
                // 0–100 range after truncation.
                var thumbPercent = (double)xPos / (double)_thumbDistance;
                Value = (int)( ( MaxValue - MinValue ) * thumbPercent ) + MinValue;
            }

            // This snaps the thumb to the computed stop even when the Value setter saw no change
            // and skipped positioning.
            PositionThumb();
        }

        private void PositionThumb()
        {
            var offset = 0;

            // When both bounds are zero the range is zero, so the thumb stays at offset 0.
            if ( MinValue != 0 || MaxValue != 0 )
            {
                var range           = Math.Abs( MaxValue - MinValue );
                var distanceFromMax = Math.Abs( MaxValue - Value );
                // With range 0–100 and Value 25, the fraction is 1 − 75/100 = 0.25, so 180 px of
                // travel gives an offset of 45.
                var fraction        = 1.0 - ( distanceFromMax / (double)range );

                offset = (int)( _thumbDistance * fraction );
            }

            _thumb.Measure();
            var rectangle = _thumb.DestinationRectangle;
            // The thumb is centered horizontally on _thumbStart + offset and vertically on the
            // track's middle.
            rectangle.Offset(
                _thumbStart + offset - _thumb.DestinationRectangle.Width / 2,
                DestinationRectangle.Top - _thumb.DestinationRectangle.Height / 2 + DestinationRectangle.Height / 2
            );
            _thumb.Arrange( rectangle );
        }

        private void EnforceMinMax()
        {
            // Only the maximum is raised; the minimum never moves here.
            if ( _minValue > _maxValue )
            {
                _maxValue = _minValue;
            }
        }

        private int ConstrainValue( int value )
        {
            // Because EnforceMinMax keeps max ≥ min, at most one of these branches applies.
            if ( value > _maxValue )
            {
                value = _maxValue;
            }
            else if ( value < _minValue )
            {
                value = _minValue;
            }

            return value;
        }

        private int _thumbStart;
        private int _thumbDistance;
        private Thumb _thumb;

        private int _value;
        private int _maxValue;
        private int _minValue;
    }
}
