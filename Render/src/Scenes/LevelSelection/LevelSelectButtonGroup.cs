/*
 * Lays out a level group's buttons as a vertical stack of two bordered sections: six regular
 * levels in a three-column uniform grid, and three bonus levels in a stack panel below. Alongside
 * the visuals, the constructor builds a 3x3 grid of navigation nodes, rows 0 and 1 for the regular
 * buttons and row 2 for the bonus row. It links each node to its in-grid neighbours in every
 * cardinal direction and wraps them all in a ButtonNavigationRegion. Assigning LevelGroup binds
 * each button to its level, and SetCurrentButtonNavigationNode maps a level back to its node.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using GalraLin;
using VisualCore;
using World;
using Layout;

namespace Render.Scenes.LevelSelection
{
    public class LevelSelectButtonGroup : StackPanel
    {
        private UniformGrid _levelSelectGrid;
        private NineSliceBorder _levelSelectGridBorder;
        private StackPanel _bonusLevelSelectGrid;
        private NineSliceBorder _bonusLevelSelectGridBorder;

        /// <summary>
        /// All nine buttons in creation order: indices 0 to 5 are regular, 6 to 8 are bonus.
        /// </summary>
        private List<LockableLevelButton> _levelButtons;

        public ButtonNavigationRegion ButtonNavigationRegion { get; private set; }

        public LevelGroup LevelGroup
        {
            get { return _levelGroup; }
            set
            {
                if (_levelGroup != value)
                {
                    _levelGroup = value;
                    SetButtonContexts();
                }
            }
        }
        private LevelGroup _levelGroup;
        /// <summary>
        /// Indexed [column, row]; the two constructor loops fill every cell, so GetNavigationNode
        /// returns null only outside the grid.
        /// </summary>
        ButtonNavigationNode[,] _navigationNodes = new ButtonNavigationNode[3, 3];

        public LevelSelectButtonGroup() : base()
        {
            Orientation = GalraLin.Orientation.Vertical;
            _levelButtons = new List<LockableLevelButton>();

            _levelSelectGridBorder = new NineSliceBorder();
            _levelSelectGridBorder.HorizontalJustification = HorizontalJustification.Center;

            _levelSelectGrid = new UniformGrid();
            _levelSelectGrid.HorizontalJustification = HorizontalJustification.Center;
            _levelSelectGrid.VerticalJustification = VerticalJustification.Center;
            _levelSelectGrid.Columns = 3;
            _levelSelectGridBorder.Content = _levelSelectGrid;
            AddChild(_levelSelectGridBorder);
            for (int i = 0; i < 6; i++)
            {
                var levelButton = new LockableLevelButton(false);
                _levelButtons.Add(levelButton);
                levelButton.Margin = RenderUtilities.TileQuarterSize/4;
                _levelSelectGrid.AddChild(levelButton);
                // Button i goes to column i % 3, row i / 3, matching the uniform grid's three
                // columns: button 4 lands at column 1, row 1.
                var x = i % _levelSelectGrid.Columns;
                var y = i / _levelSelectGrid.Columns;
                _navigationNodes[x, y] = new ButtonNavigationNode(levelButton);
            }

            _bonusLevelSelectGrid = new StackPanel();
            _bonusLevelSelectGrid.HorizontalJustification = HorizontalJustification.Center;
            _bonusLevelSelectGrid.VerticalJustification = VerticalJustification.Center;
            _bonusLevelSelectGridBorder = new NineSliceBorder();
            _bonusLevelSelectGridBorder.HorizontalJustification = HorizontalJustification.Center;
            _bonusLevelSelectGridBorder.Content = _bonusLevelSelectGrid;
            _bonusLevelSelectGridBorder.Margin = RenderUtilities.TileQuarterSize;
            AddChild(_bonusLevelSelectGridBorder);
            for (int i = 0; i < 3; i++)
            {
                var levelButton = new LockableLevelButton(true);
                _levelButtons.Add(levelButton);
                levelButton.Margin = RenderUtilities.TileQuarterSize/4;
                _bonusLevelSelectGrid.AddChild(levelButton);
                // Bonus buttons fill row 2, the only row the six regular buttons leave free.
                _navigationNodes[i, 2] = new ButtonNavigationNode(levelButton);
            }

            List<ButtonNavigationNode> allNodes = new List<ButtonNavigationNode>();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    var node = _navigationNodes[i, j];
                    allNodes.Add(node);

                    // Each direction's point offset is added to this node's coordinates; off-grid
                    // neighbours come back null, and no link is made for that side.
                    for (int k = 0; k < DirectionUtilities.CardinalDirections.Count; k++)
                    {
                        var point = DirectionXNAInterop.PointFromDirection(DirectionUtilities.CardinalDirections[k]);

                        var otherNode = GetNavigationNode(i + point.X, j + point.Y);
                        if (otherNode != null)
                        {
                            node.Attach(otherNode, DirectionUtilities.CardinalDirections[k]);
                        }
                    }
                }
            }

            // The region receives the nodes column by column: [0,0], [0,1], [0,2], [1,0] and so
            // on.
            ButtonNavigationRegion = new ButtonNavigationRegion(allNodes);
        }

        /// <summary>
        /// Returns null for coordinates outside 0 to 2 on either axis, which lets the constructor
        /// probe neighbours without its own bounds checks.
        /// </summary>
        public ButtonNavigationNode GetNavigationNode(int x, int y)
        {
            if (x < 0 || x >= 3 || y < 0 || y >= 3) return null;
            return _navigationNodes[x, y];
        }

        /// <summary>
        /// Returns the three nodes on the given edge of the grid as [column, row] cells; any
        /// direction other than North, East or South, West included, yields the left column.
        /// </summary>
        public IEnumerable<ButtonNavigationNode> GetNavigationNodesAlongSide(GalraLin.Direction direction)
        {
            if (direction == GalraLin.Direction.North)
            {
                return new List<ButtonNavigationNode>() { _navigationNodes[0, 0], _navigationNodes[1, 0], _navigationNodes[2, 0]};
            }
            if (direction == GalraLin.Direction.East)
            {
                return new List<ButtonNavigationNode>() { _navigationNodes[2, 0], _navigationNodes[2, 1], _navigationNodes[2, 2] };
            }
            if (direction == GalraLin.Direction.South)
            {
                return new List<ButtonNavigationNode>() { _navigationNodes[0, 2], _navigationNodes[1, 2], _navigationNodes[2, 2] };
            }
            return new List<ButtonNavigationNode>() { _navigationNodes[0, 0], _navigationNodes[0, 1], _navigationNodes[0, 2] };
        }

        public void PrepareForLevelChange()
        {
            // Covers the bonus buttons as well, since _levelButtons holds all nine.
            for (int i = 0; i < _levelButtons.Count; i++)
            {
                _levelButtons[i].PrepareForLevelChange();
            }
        }

        public void ShowCompletedStates()
        {
            for (int i = 0; i < _levelButtons.Count; i++)
            {
                _levelButtons[i].ShowCompletedState();
            }
        }

        /// <summary>
        /// Expects Levels to hold at least six entries and BonusLevels at least three, since both
        /// are indexed up to those counts; buttons are found through each panel's child order,
        /// which matches creation order.
        /// </summary>
        private void SetButtonContexts()
        {
            for (int i = 0; i < 6; i++)
            {
                var level = LevelGroup.Levels[i];
                var levelButton = _levelSelectGrid.Children[i] as LockableLevelButton;
                levelButton.Level = level;
            }

            for (int i = 0; i < 3; i++)
            {
                var level = LevelGroup.BonusLevels[i];
                var levelButton = _bonusLevelSelectGrid.Children[i] as LockableLevelButton;
                levelButton.Level = level;
            }
        }

        /// <summary>
        /// Mirrors the constructor's placement: a bonus level's LevelIndex is its column in row 2,
        /// while a regular level at LevelIndex 5 maps to column 2, row 1.
        /// </summary>
        public void SetCurrentButtonNavigationNode(SelectableLevel currentLevel)
        {
            int x; 
            int y;
            if (currentLevel.IsBonusLevel)
            {
                x = currentLevel.LevelIndex;
                y = 2;
            }
            else
            {
                y = currentLevel.LevelIndex / _levelSelectGrid.Columns;
                x = currentLevel.LevelIndex % _levelSelectGrid.Columns;
            }

            ButtonNavigationRegion.LastFocusedNavigationNode = _navigationNodes[x, y];
        }

        /// <summary>
        /// Disposes the grid and every button, then clears and nulls the list so a repeated call
        /// skips this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_levelSelectGrid != null)
                {
                    _levelSelectGrid.Dispose();
                    _levelSelectGrid = null;
                }

                if (_levelButtons != null)
                {
                    for (int i = 0; i < _levelButtons.Count; i++)
                    {
                        _levelButtons[i].Dispose();
                    }
                    _levelButtons.Clear();
                    _levelButtons = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
