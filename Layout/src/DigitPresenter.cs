/*
 * Paintable that shows a digit by cueing the state found for its Digit and UseAlpha values.
 */
using GalraLin;
using Microsoft.Xna.Framework;

namespace Layout
{
    public class DigitPresenter : PaintablePresenter
    {
        private int _digit;
        private bool _isAlpha;

        public int Digit
        {
            get => _digit;
            set
            {
                if (_digit != value)
                {
                    // A change to either value re-cues and invalidates; since the fields start at
                    // 0 and false, no cue is sent until one of them is set to a different value.
                    _digit = value;
                    Cue(new Cue(DigitToCueUtilities.FindDigit(Digit, UseAlpha)));
                    Invalidate();
                }
            }
        }

        public bool UseAlpha
        {
            get => _isAlpha;
            set
            {
                if (_isAlpha != value)
                {
                    _isAlpha = value;
                    Cue(new Cue(DigitToCueUtilities.FindDigit(Digit, UseAlpha)));
                    Invalidate();
                }

            }
        }

        /// <summary>
        /// Small size uses "Digit"; any other size uses "DigitBig".
        /// </summary>
        public DigitPresenter(FontSize fontSize) : base(fontSize == FontSize.Small ? "Digit" : "DigitBig")
        {

        }
    }
}
