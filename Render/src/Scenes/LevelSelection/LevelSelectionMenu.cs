/*
 * Builds the whole panel tree once in the constructor: a vertical stack that holds the header row
 * (previous arrow, group header, next arrow) above the level grid, plus buttons in the corners,
 * with their navigation nodes linked around the grid's region. The shown group is kept in
 * _levelGroup and changes only through ShowLevelGroup, which the arrow commands, the constructor
 * and CompleteCurrentLevel all call, so the header, the grid and the arrows' enabled states change
 * together. _isShowingCompletedStates outlives group changes, so ribbons come back on each newly
 * shown group. Progress changes go to LevelGroupCollection, and CompleteCurrentLevel saves them at
 * its end. FlyIn sets up a translation animation that Update advances each frame until it
 * completes.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using GalraLin;
using VisualCore;
using World;
using Layout;
using Render.Scenes.Events;
using Render.Scenes.Transitions;

namespace Render.Scenes.LevelSelection
{
    /// <summary>
    /// Level picker: a header and the level buttons of one group at a time, arrows to page to the
    /// previous and next group, and a close button that raises Closed. Picking a level goes
    /// through the level buttons to LevelGroupCollection. Only the menu opened from the main menu
    /// offers the intro replay, because only the main menu starts the intro it asks for.
    /// </summary>
    public class LevelSelectionMenu : BasicPanel
    {
        /// <summary>
        /// Static, so every menu flies in over the same one second.
        /// </summary>
        private static TimeSpan _flyInTime = TimeSpan.FromSeconds(1.0);

        private LevelGroupCollection _levelGroupCollection;
        /// <summary>
        /// The group on screen, which can differ from the current level's group after paging; it is
        /// null until the constructor's first ShowLevelGroup, so that call is never skipped by its
        /// equality check.
        /// </summary>
        private LevelGroup _levelGroup;
        /// <summary>
        /// Kept so that ShowLevelGroup can put the ribbons back after it clears them for a group
        /// change.
        /// </summary>
        private bool _isShowingCompletedStates;

        private StackPanel _mainStackPanel;
        private StackPanel _headerStackPanel;
        private LevelGroupHeader _levelGroupHeader;
        private Button _previousGroupButton;
        private Button _nextGroupButton;
        private Button _closeButton;
        private Button _introButton;

        private ButtonNavigationNode _previousGroupNavigationNode;
        private ButtonNavigationNode _nextGroupNavigationNode;
        private ButtonNavigationNode _closeNavigationNode;
        private ButtonNavigationNode _introNavigationNode;

        /// <summary>
        /// Null until FlyIn runs; Update only drives it while it exists and has not completed.
        /// </summary>
        private PointToPointOverTime _flyInPointToPoint;

        public event EventHandler Closed;

        public LevelSelectButtonGroup LevelSelectButtonGroup { get; private set; }

        /// <summary>
        /// The scene fades out with this once a level has been picked.
        /// </summary>
        public Transition FadeOutToLevelTransition { get; private set; }

        /// <summary>
        /// The furthest unlocked regular level, or null once every group is unlocked.
        /// </summary>
        public SelectableLevel LastUnlockedLevel
        {
            get
            {
                // A LastUnlockedGroupIndex at or past the group count is read as every group
                // unlocked. Otherwise both indexes select a level, so group index 1 and level
                // index 2 give the third level of the second group; the level index must be valid
                // for that group's Levels or the lookup throws.
                if (_levelGroupCollection.LastUnlockedGroupIndex >= _levelGroupCollection.LevelGroups.Count)
                {
                    return null;
                }
                return _levelGroupCollection.LevelGroups[_levelGroupCollection.LastUnlockedGroupIndex].Levels[_levelGroupCollection.LastUnlockedLevelIndex];
            }
        }

        public LevelSelectionMenu(LevelGroupCollection levelGroupCollection, bool allowIntroReplay)
        {
            _levelGroupCollection = levelGroupCollection;
            HorizontalJustification = HorizontalJustification.Center;
            VerticalJustification = VerticalJustification.Center;
            FadeOutToLevelTransition = new FadeTransition();

            _mainStackPanel = new StackPanel();
            _mainStackPanel.Orientation = Orientation.Vertical;
            _mainStackPanel.HorizontalJustification = HorizontalJustification.Center;
            _mainStackPanel.VerticalJustification = VerticalJustification.Center;
            AddChild(_mainStackPanel);

            _headerStackPanel = new StackPanel();
            _headerStackPanel.Orientation = Orientation.Horizontal;
            _headerStackPanel.HorizontalJustification = HorizontalJustification.Center;
            _mainStackPanel.AddChild(_headerStackPanel);

            _previousGroupButton = new Button("MiniCircleButton", "PreviousGroupButton");
            _previousGroupButton.VerticalJustification = VerticalJustification.Center;
            _previousGroupButton.Command = ShowPreviousLevelGroup;
            _headerStackPanel.AddChild(_previousGroupButton);

            _levelGroupHeader = new LevelGroupHeader();
            _levelGroupHeader.Orientation = Orientation.Horizontal;
            _levelGroupHeader.VerticalJustification = VerticalJustification.Center;
            _headerStackPanel.AddChild(_levelGroupHeader);

            _nextGroupButton = new Button("MiniCircleButton", "NextGroupButton");
            _nextGroupButton.VerticalJustification = VerticalJustification.Center;
            _nextGroupButton.Command = ShowNextLevelGroup;
            _headerStackPanel.AddChild(_nextGroupButton);

            LevelSelectButtonGroup = new LevelSelectButtonGroup();
            LevelSelectButtonGroup.HorizontalJustification = HorizontalJustification.Center;
            _mainStackPanel.AddChild(LevelSelectButtonGroup);

            _closeButton = new Button("MiniCircleButton", "Cancel");
            // Escape on a keyboard or Y on a gamepad presses this button as well, raising Closed
            // the same way a click does.
            _closeButton.Hotkey = Keys.Escape;
            _closeButton.HotButton = Buttons.Y;
            _closeButton.HorizontalJustification = HorizontalJustification.Right;
            _closeButton.VerticalJustification = VerticalJustification.Top;
            _closeButton.Command = () =>
            {
                Closed?.Invoke(this, EventArgs.Empty);
            };
            AddChild(_closeButton);

            // Navigation: the arrows sit west and east of the grid, the close button north of it.
            _previousGroupNavigationNode = new ButtonNavigationNode(_previousGroupButton);
            _nextGroupNavigationNode = new ButtonNavigationNode(_nextGroupButton);
            _closeNavigationNode = new ButtonNavigationNode(_closeButton);
            // The arrows and the close button link to the grid as a whole through this region, not
            // to one fixed level button.
            var region = LevelSelectButtonGroup.ButtonNavigationRegion;

            // Each button on the grid's west edge leads west to the previous arrow, each east-edge
            // button leads to the next arrow and each north-edge button leads to the close button,
            // so leaving the grid from any edge reaches the matching control.
            foreach (var node in LevelSelectButtonGroup.GetNavigationNodesAlongSide(Direction.West))
            {
                node.Attach(_previousGroupNavigationNode, Direction.West);
            }
            foreach (var node in LevelSelectButtonGroup.GetNavigationNodesAlongSide(Direction.East))
            {
                node.Attach(_nextGroupNavigationNode, Direction.East);
            }
            foreach (var node in LevelSelectButtonGroup.GetNavigationNodesAlongSide(Direction.North))
            {
                node.Attach(_closeNavigationNode, Direction.North);
            }
            // These are the return links: both arrows lead back into the grid and up to the close
            // button, and the close button leads down into the grid.
            _previousGroupNavigationNode.Attach(region, Direction.East);
            _previousGroupNavigationNode.Attach(_closeNavigationNode, Direction.North);
            _nextGroupNavigationNode.Attach(region, Direction.West);
            _nextGroupNavigationNode.Attach(_closeNavigationNode, Direction.North);
            _closeNavigationNode.Attach(region, Direction.South);

            // The intro button sits west of the close button; only the close button links to it,
            // and it leads east back to close and south into the grid.
            if (allowIntroReplay)
            {
                _introButton = new Button("MiniCircleButton", "IntroButton");
                _introButton.HorizontalJustification = HorizontalJustification.Left;
                _introButton.VerticalJustification = VerticalJustification.Top;
                _introButton.Command = () =>
                {
                    _levelGroupCollection.RequestIntroMovie();
                };
                AddChild(_introButton);

                _introNavigationNode = new ButtonNavigationNode(_introButton);
                _introNavigationNode.Attach(_closeNavigationNode, Direction.East);
                _introNavigationNode.Attach(region, Direction.South);
                _closeNavigationNode.Attach(_introNavigationNode, Direction.West);
            }

            // Opens on the group of the current level, with its button as the one to focus.
            ShowLevelGroup(_levelGroupCollection.LevelGroups[_levelGroupCollection.CurrentLevel.GroupIndex]);
            LevelSelectButtonGroup.SetCurrentButtonNavigationNode(_levelGroupCollection.CurrentLevel);
        }

        public void ShowCompletedStates()
        {
            // Sets the flag before showing the ribbons, so later group changes keep them on.
            _isShowingCompletedStates = true;
            LevelSelectButtonGroup.ShowCompletedStates();
        }

        public void HideCompletedStates()
        {
            _isShowingCompletedStates = false;
            // Clears the ribbons with the same call that ShowLevelGroup uses before a group
            // change.
            LevelSelectButtonGroup.PrepareForLevelChange();
        }

        /// <summary>
        /// Slides the menu in toward the direction, starting one scene length away: North comes
        /// up from below, West comes in from the right.
        /// </summary>
        public void FlyIn(Direction direction)
        {
            var point = DirectionXNAInterop.PointFromDirection(direction);
            // The start is the direction's point negated and scaled by the scene size. For
            // example, with a scene 800 high, a point of (0, -1) starts the menu at (0, 800),
            // below the scene, and it moves to Point.Zero.
            var start = new Point(-point.X * RenderUtilities.CurrentEnvironment.SceneWidth, -point.Y * RenderUtilities.CurrentEnvironment.SceneHeight);

            _flyInPointToPoint = new PointToPointOverTime();
            _flyInPointToPoint.Start(_flyInTime, start, Point.Zero, ValueOverTimeMovementType.Go, 2);
            // Set at once so the first frame draws at the start point, not at rest.
            Translation = start;
        }

        /// <summary>
        /// Solves the current level, or only completes it when it was skipped. The next level is
        /// unlocked, and the group's bonus levels once its regular levels are done. The current
        /// level then moves on to the next one, the menu pages to it, and progress is saved.
        /// </summary>
        public void CompleteCurrentLevel(bool solved)
        {
            // Captured before IncrementCurrentLevel, so the solve, the unlock and the bonus check
            // all apply to the level that was just played.
            var currentLevel = _levelGroupCollection.CurrentLevel;

            if (solved)
            {
                currentLevel.Solve();
            }
            else
            {
                currentLevel.Complete();
            }

            var nextLevel = _levelGroupCollection.GetNextSelectableLevel(currentLevel);
            // Only a locked next level is unlocked and announced; one that is already unlocked is
            // left as it is, and a null next level skips this step.
            if (nextLevel != null && nextLevel.LevelState == LevelState.Locked)
            {
                nextLevel.Unlock();
                LevelUnlockingEventArgs.Raise(nextLevel, solved);
            }

            var levelGroup = _levelGroupCollection.LevelGroups[currentLevel.GroupIndex];
            // The check runs after the current level's state has changed, so the completion that
            // finishes a group's regular levels unlocks its bonus levels straight away.
            if (levelGroup.AreBonusLevelUnlocked)
            {
                levelGroup.UnlockBonusLevels();
            }

            _levelGroupCollection.IncrementCurrentLevel();
            // Pages to the new current level's group, which is the next group after a group's last
            // level; if it is the same group, ShowLevelGroup returns early.
            ShowLevelGroup(_levelGroupCollection.LevelGroups[_levelGroupCollection.CurrentLevel.GroupIndex]);
            LevelSelectButtonGroup.SetCurrentButtonNavigationNode(_levelGroupCollection.CurrentLevel);

            // Save comes last, so the saved progress includes the unlocks and the moved current
            // level.
            _levelGroupCollection.Save();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Once the animation completes, Translation keeps its last location and the finished
            // animation is no longer updated.
            if (_flyInPointToPoint != null && _flyInPointToPoint.IsCompleted == false)
            {
                _flyInPointToPoint.Update(gameTime);
                Translation = _flyInPointToPoint.CurrentLocation;
            }
        }

        private void ShowPreviousLevelGroup()
        {
            var levelGroup = _levelGroupCollection.GetPreviousLevelGroup(_levelGroup);
            // A null result leaves the shown group as it is.
            if (levelGroup != null)
            {
                ShowLevelGroup(levelGroup);
            }
        }

        private void ShowNextLevelGroup()
        {
            var levelGroup = _levelGroupCollection.GetNextLevelGroup(_levelGroup);
            if (levelGroup != null)
            {
                ShowLevelGroup(levelGroup);
            }
        }

        /// <summary>
        /// The ribbons of the old group are cleared before the buttons take the new group's
        /// levels, and shown again for the new group if they were showing.
        /// </summary>
        private void ShowLevelGroup(LevelGroup levelGroup)
        {
            // Returns early for the shown group, so its ribbons are not cleared and drawn again
            // when a completion stays within the same group.
            if (_levelGroup == levelGroup)
            {
                return;
            }

            // Runs before LevelGroup is replaced, while the grid still shows the old group's
            // buttons.
            LevelSelectButtonGroup.PrepareForLevelChange();
            _levelGroup = levelGroup;
            _levelGroupHeader.LevelGroup = levelGroup;
            LevelSelectButtonGroup.LevelGroup = levelGroup;

            // The arrows are disabled at the lowest and highest group index, so paging stops at
            // both ends.
            _previousGroupButton.IsEnabled = !_levelGroupCollection.IsLowestGroupIndex(levelGroup.Index);
            _nextGroupButton.IsEnabled = !_levelGroupCollection.IsHighestGroupIndex(levelGroup.Index);

            if (_isShowingCompletedStates)
            {
                LevelSelectButtonGroup.ShowCompletedStates();
            }
        }

        /// <summary>
        /// Each part is disposed and then nulled, so a second Dispose finds nothing left to
        /// release. The grid's navigation region is disposed on its own before the grid, and the
        /// level group collection is only dropped, not disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (LevelSelectButtonGroup != null)
                {
                    LevelSelectButtonGroup.ButtonNavigationRegion.Dispose();
                    LevelSelectButtonGroup.Dispose();
                    LevelSelectButtonGroup = null;
                }

                if (_levelGroupHeader != null)
                {
                    _levelGroupHeader.Dispose();
                    _levelGroupHeader = null;
                }

                if (_previousGroupButton != null)
                {
                    _previousGroupButton.Dispose();
                    _previousGroupButton = null;
                }

                if (_nextGroupButton != null)
                {
                    _nextGroupButton.Dispose();
                    _nextGroupButton = null;
                }

                if (_closeButton != null)
                {
                    _closeButton.Dispose();
                    _closeButton = null;
                }

                if (_introButton != null)
                {
                    _introButton.Dispose();
                    _introButton = null;
                }

                if (FadeOutToLevelTransition != null)
                {
                    FadeOutToLevelTransition.Dispose();
                }

                _flyInPointToPoint = null;
                _levelGroupCollection = null;
            }

            base.Dispose(disposing);
        }
    }
}
