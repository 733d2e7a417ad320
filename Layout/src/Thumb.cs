/*
 * A draggable grip for a Slider. Pressing captures the poke and releasing lets it go, neither
 * calling the base. While pressed, each mouse check passes the pointer position to the slider,
 * which places the thumb.
 */
using Microsoft.Xna.Framework;

namespace Layout
{
    public class Thumb : BackAndFrontPaintablePresenter
    {
        private Slider _slider;

        public Thumb(Slider slider) : base("Thumb", "Grip")
        {
            _slider = slider;
        }

        internal override void OnPressed()
        {
            this.CapturePoke();
        }

        internal override void OnReleased()
        {
            this.ReleasePoke();
        }

        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            base.CheckMouse(ref isHandled, ref position);

            // Runs after the base has handled the mouse, so IsPressed reflects this check.
            if (IsPressed)
            {
                _slider.FindThumbPosition(position);
            }
        }
    }
}
