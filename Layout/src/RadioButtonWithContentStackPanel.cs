/*
 * Lets button-style navigation drive a row of RadioButtonWithContent children. West and East move
 * the check to the previous or next child. Press advances the check and wraps from the last child
 * to the first. A latch ignores repeated presses until Release is called. Focus changes are shown
 * by reusing the mouse-enter and mouse-leave handling.
 */
using System;
using GalraLin;
using VisualCore;

namespace Layout
{
    public class RadioButtonWithContentStackPanel : StackPanel, IButtonNavigable
    {
        private bool _isFocused;
        /// <summary>
        /// Set by Press and cleared only by Release, so holding the input down advances the
        /// selection once.
        /// </summary>
        private bool alreadyPressed = false;

        public bool AllowPressOnFocus
        {
            get
            {
                return false;
            }
        }

        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                if (_isFocused != value)
                {
                    // The field is updated even while disabled, but the hover visuals are only
                    // changed when enabled.
                    _isFocused = value;

                    if (!IsEnabled)
                    {
                        return;
                    }

                    if (IsFocused)
                    {
                        OnMouseEnter();
                    }
                    else
                    {
                        // When focus is lost, the hover state is kept if the mouse is still over
                        // the panel.
                        if (!IsMouseOver)
                        {
                            OnMouseLeave();
                        }
                    }
                }
            }
        }

        public Positionable Positionable
        {
            get
            {
                return this;
            }
        }

        public void Move(Direction direction)
        {
            int checkedIndex = -1;
            int moveIndex = -1;
            // When nothing is checked this is -1, so East checks child 0 and West leaves
            // everything as it is.
            checkedIndex = FindCheckedIndex();

            if(direction == Direction.West)
            {
                moveIndex = checkedIndex - 1;
            }
            else if(direction == Direction.East)
            {
                moveIndex = checkedIndex + 1; 
            }

            // Moving past either end does nothing, so Move never wraps around.
            if(moveIndex < 0 || moveIndex >= Children.Count)
            {
                return;
            }

            var radioButtonWithContent = Children[moveIndex] as RadioButtonWithContent;

            // Children that are not RadioButtonWithContent stop the move rather than being
            // skipped.
            if(radioButtonWithContent == null)
            {
                return;
            }

            radioButtonWithContent.IsChecked = true;
        }

        /// <summary>
        /// Returns the index of the first checked RadioButtonWithContent child, or -1 if none is
        /// checked.
        /// </summary>
        private int FindCheckedIndex()
        {
            int index = -1;
            for (int i=0; i<Children.Count; i++)
            {
                var radioButtonWithContent = Children[i] as RadioButtonWithContent;

                if(radioButtonWithContent != null)
                {
                    if (radioButtonWithContent.IsChecked)
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        public void Press()
        {
            if(alreadyPressed || Children.Count == 0)
            {
                return;
            }
            var index = FindCheckedIndex();
            // Wraps from the last child to the first. In every other case, including when none is
            // checked, this moves one step East.
            if(index == Children.Count - 1)
            {
                (Children[0] as RadioButtonWithContent).IsChecked = true; 
            }
            else
            {
                Move(Direction.East);
            }
            alreadyPressed = true;
        }

        public void Release()
        {
            alreadyPressed = false;
        }
    }
}
