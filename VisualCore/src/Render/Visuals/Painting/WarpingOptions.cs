/*
 * Holds the sprite effects, stretch and rotation used for drawing. A private IsWarped flag is
 * recomputed by each setter and is true when any of the three differs from None or 0. Reset writes
 * the fields directly and clears the flag. Stretch can be set but not read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GalraLin;

namespace Render.Visuals.Painting
{
    public class WarpingOptions
    {
        #region Fields

        private SpriteEffects _spriteEffects;
        private Stretch _stretch;
        private float _roation;

        #endregion

        #region Properties

        private bool IsWarped { set; get; }

        public SpriteEffects SpriteEffects
        {
            get { return _spriteEffects; }
            set
            {
                _spriteEffects = value;
                FindIsWarping();
            }
        }

        public Stretch Stretch
        {
            set
            {
                _stretch = value;
                FindIsWarping();
            }
        }

        public float Rotation
        {
            get { return _roation; }
            set
            {
                _roation = value;
                FindIsWarping();
            }
        }

        #endregion

        #region Methods

        public void Reset()
        {
            _spriteEffects = SpriteEffects.None;
            _stretch = Stretch.None;
            _roation = 0;

            this.IsWarped = false;
        }

        /// <summary>
        /// Any nonzero rotation counts as warped, even a whole turn.
        /// </summary>
        private void FindIsWarping()
        {
            if (_spriteEffects == SpriteEffects.None && _stretch == Stretch.None && _roation == 0)
            {
                IsWarped = false;
            }
            else
            {
                IsWarped = true;
            }
        }

        #endregion
    }
}
