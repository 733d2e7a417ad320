/*
 * Builds the header shown above a level group: an icon at the left and a row of pips in which one
 * large numbered pip marks the group's position among eight small ones. The constructor creates
 * every presenter once, but adds only the icon and the still-empty pip row as children. Assigning
 * LevelGroup triggers LoadIcon, which rebuilds the pip row and picks the icon cue from the group's
 * index and lock state. Dispose releases each presenter the constructor created.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using GalraLin;
using VisualCore;
using World;
using Layout;

namespace Render.Scenes.LevelSelection
{
    public class LevelGroupHeader : StackPanel
    {
        private PaintablePresenter _headerIcon;
        private DigitPresenter _levelGroupNumberDigitPresenter;

        private StackPanel _pipStackPanel;
        private BasicPanel _bigPipPanel;
        private PaintablePresenter _bigPipPresenter;
        /// <summary>
        /// Eight reusable small pips; LoadIcon re-adds these same instances on each call rather
        /// than creating new ones.
        /// </summary>
        private List<PaintablePresenter> _littlePipPresenterCollection;

        /// <summary>
        /// Write-only; assigning the instance already held is ignored, so LoadIcon runs only when
        /// the group actually changes.
        /// </summary>
        public LevelGroup LevelGroup
        {
            set
            {
                if (_levelGroup != value)
                {
                    _levelGroup = value;
                    LoadIcon();
                }
            }
        }
        private LevelGroup _levelGroup;

        public LevelGroupHeader() : base()
        {
            _headerIcon = new PaintablePresenter("TileIcon");
            _headerIcon.VerticalJustification = VerticalJustification.Center;
            _headerIcon.HorizontalJustification = HorizontalJustification.Left;
            _headerIcon.Margin = RenderUtilities.TileQuarterSize;
            AddChild(_headerIcon);

            _pipStackPanel = new StackPanel();
            _pipStackPanel.Orientation = Orientation.Horizontal;
            _pipStackPanel.HorizontalJustification = HorizontalJustification.Center;
            _pipStackPanel.VerticalJustification = VerticalJustification.Center;
            AddChild(_pipStackPanel);

            // Holds the big pip image and the group number together, so both are inserted into the
            // pip row as a single child.
            _bigPipPanel = new BasicPanel();
            _bigPipPresenter = new PaintablePresenter("PipBig");
            _bigPipPresenter.VerticalJustification = VerticalJustification.Center;
            _bigPipPanel.AddChild(_bigPipPresenter);

            _levelGroupNumberDigitPresenter = new DigitPresenter(FontSize.Big);
            _levelGroupNumberDigitPresenter.Paintable.Tint = Color.White;
            _levelGroupNumberDigitPresenter.HorizontalJustification = HorizontalJustification.Center;
            _levelGroupNumberDigitPresenter.VerticalJustification = VerticalJustification.Center;
            _bigPipPanel.AddChild(_levelGroupNumberDigitPresenter);

            // The small pips stay out of the visual tree here; they first appear when LoadIcon
            // fills _pipStackPanel.
            _littlePipPresenterCollection = new List<PaintablePresenter>();
            for (int i = 0; i < 8; i++)
            {
                var littlePipPresenter = new PaintablePresenter("PipSmall");
                littlePipPresenter.VerticalJustification = VerticalJustification.Center;
                _littlePipPresenterCollection.Add(littlePipPresenter);
            }
        }

        /// <summary>
        /// Must run only after LevelGroup is set, since it reads _levelGroup's members with no null
        /// check.
        /// </summary>
        public void LoadIcon()
        {
            // Index is zero-based while the shown number is one-based, so group 0 displays 1.
            _levelGroupNumberDigitPresenter.Digit = _levelGroup.Index + 1;

            // Clearing first lets repeated calls rebuild the row without duplicating pips or
            // leaving the big pip at an old position.
            _pipStackPanel.ClearChildren();

            for (int i = 0; i < _littlePipPresenterCollection.Count; i++)
            {
                _pipStackPanel.AddChild(_littlePipPresenterCollection[i]);
            }

            // Inserting at Index places the big pip after that many small pips: for Index 2 the
            // row reads small, small, big (showing 3), then six small, nine pips in all.
            _pipStackPanel.InsertChild(_bigPipPanel, _levelGroup.Index);

            // Unlocked groups show their one-based number as the icon cue; locked groups show a
            // padlock instead.
            if (!_levelGroup.IsLocked)
            {
                _headerIcon.Cue(new Cue(DigitToCueUtilities.FindDigit(_levelGroup.Index + 1, false)));
            }
            else
            {
                _headerIcon.Cue(new Cue(GameEvent.PadlockLocked));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Each field is nulled after disposal, so a second Dispose call skips it through these
            // null checks.
            if (disposing)
            {
                if (_headerIcon != null)
                {
                    _headerIcon.Dispose();
                    _headerIcon = null;
                }

                if (_levelGroupNumberDigitPresenter != null)
                {
                    _levelGroupNumberDigitPresenter.Dispose();
                    _levelGroupNumberDigitPresenter = null;
                }

                if (_pipStackPanel != null)
                {
                    _pipStackPanel.Dispose();
                    _pipStackPanel = null;
                }

                if (_bigPipPanel != null)
                {
                    _bigPipPanel.Dispose();
                    _bigPipPanel = null;
                }

                if (_bigPipPresenter != null)
                {
                    _bigPipPresenter.Dispose();
                    _bigPipPresenter = null;
                }

                if (_littlePipPresenterCollection != null)
                {
                    for (int i = 0; i < _littlePipPresenterCollection.Count; i++)
                    {
                        _littlePipPresenterCollection[i].Dispose();
                    }
                    _littlePipPresenterCollection.Clear();
                    _littlePipPresenterCollection = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
