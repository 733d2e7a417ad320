/*
 * Builds the in-level menu: a centred horizontal row holding a bordered home button, a panel with
 * an options button at its top and, when canSkip is true, a skip button at its bottom, and a
 * resume control. Each button's command only raises one of the class's events; resume raises
 * Closed through a callback handed to ResumeCurrentLevelControl, and Escape is bound to it as a
 * hotkey. Navigation nodes wrap the buttons and are linked one direction at a time so directional
 * input can move focus between them. The skip button, its container and its node exist only when
 * skipping is allowed, so code using them must allow for null.
 */
namespace Render.Scenes.UIs
{
    using GalraLin;
    using global::Layout;
    using LevelSelection;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using TalteroAudio;
    using System;
    using VisualCore;
    using World.Elements;

    /// <summary>
    /// A view over which the rest of the game is laid,
    /// components of this view allow for such things as letting the player
    /// reset the level (primarily during testing of levels),
    /// exit the level and audio to be turned off.
    /// </summary>
    public class ActiveLevelMenu : BasicPanel
    {
        private StackPanel _mainStackPanel;
        private ResumeCurrentLevelControl _resumeCurrentLevelControl;
        private Container _optionButtonContainer;
        private Container _skipButtonContainer;
        private NineSliceBorder _homeContainer;
        private Button _optionsButton;
        private Button _skipButton;
        private Button _homeButton;
        /// <summary>
        /// Holds the two round buttons; they share this panel and are told apart only by top and
        /// bottom vertical justification.
        /// </summary>
        private BasicPanel _infoAndOptionsPanel;

        public ActiveLevelMenu(LevelGroupCollection levelGroupCollection, bool canSkip)
        {
            _mainStackPanel = new StackPanel();
            _mainStackPanel.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.HorizontalJustification = HorizontalJustification.Center;
            _mainStackPanel.Orientation = Orientation.Horizontal;
            this.AddChild(_mainStackPanel);

            _homeContainer = new NineSliceBorder();
            // A quarter-tile margin keeps the home border off its neighbours in the row.
            _homeContainer.Margin = RenderUtilities.TileQuarterSize;
            _homeContainer.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.AddChild(_homeContainer);

            _homeButton = new Button("SquareButton", "HomeButton");
            _homeButton.HorizontalJustification = HorizontalJustification.Center;
            _homeButton.VerticalJustification = VerticalJustification.Center;
            // With no subscriber the null-conditional call does nothing, so pressing home is then
            // silently ignored.
            _homeButton.Command = () => { this.HomeRequested?.Invoke(this, EventArgs.Empty); };
            _homeContainer.Content = _homeButton;

            _infoAndOptionsPanel = new BasicPanel();
            _mainStackPanel.AddChild(_infoAndOptionsPanel);

            // When canSkip is false the skip fields stay null; the navigation setup and Dispose
            // both test for that.
            if (canSkip)
            {
                _skipButtonContainer = new Container("CircleButtonBorder");
                _skipButtonContainer.VerticalJustification = VerticalJustification.Bottom;
                _infoAndOptionsPanel.AddChild(_skipButtonContainer);

                _skipButton = new Button("MiniCircleButton", "SkipButton");
                _skipButton.HorizontalJustification = HorizontalJustification.Center;
                _skipButton.VerticalJustification = VerticalJustification.Center;
                _skipButton.Command = () => { this.SkipRequested?.Invoke(this, EventArgs.Empty); };
                // After the button is placed, its foreground is shifted right by half a quarter
                // tile; the cast assumes the button content is a BackAndFrontPaintablePresenter.
                _skipButtonContainer.Child = _skipButton;
                (_skipButton.Content as BackAndFrontPaintablePresenter).Foreground.Translation =
                    new Point(RenderUtilities.TileQuarterSize/2, 0);
            }

            _optionButtonContainer = new Container("CircleButtonBorder");
            _optionButtonContainer.VerticalJustification = VerticalJustification.Top;
            _infoAndOptionsPanel.AddChild(_optionButtonContainer);

            _optionsButton = new Button("MiniCircleButton", "OptionsButton");
            _optionsButton.HorizontalJustification = HorizontalJustification.Center;
            _optionsButton.VerticalJustification = VerticalJustification.Center;
            _optionsButton.Command = () => { this.OptionsRequested?.Invoke(this, EventArgs.Empty); };
            _optionButtonContainer.Child = _optionsButton;

            // Unlike the other events, Closed is invoked without a null check, so a handler has to
            // be attached before the resume callback can run.
            _resumeCurrentLevelControl = new ResumeCurrentLevelControl(levelGroupCollection, () => { Closed.Invoke(this, EventArgs.Empty); });
            _resumeCurrentLevelControl.ResumeButton.Hotkey = Keys.Escape;
            _resumeCurrentLevelControl.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.AddChild(_resumeCurrentLevelControl);

            // The panel is 1.45 times the resume background's height, with the extra part
            // truncated to an int: a 64-pixel background gives 64 + (int)28.8 = 92.
            _infoAndOptionsPanel.Height = _resumeCurrentLevelControl.Background.Paintable.Height + (int)(_resumeCurrentLevelControl.Background.Paintable.Height * 0.45);
            // The margin is the negated full tile size.
            _infoAndOptionsPanel.Margin = -RenderUtilities.TileSize;

            ResumeNavigationNode = new ButtonNavigationNode(_resumeCurrentLevelControl.ResumeButton);
            HomeNavigationNode = new ButtonNavigationNode(_homeButton);
            OptionNavigationNode = new ButtonNavigationNode(_optionsButton);

            // Attach links are one-way, so each direction is added separately: resume goes west to
            // home and north to options, home goes east to resume and north to options, and
            // options leads back to resume both east and south.
            ResumeNavigationNode.Attach(HomeNavigationNode, GalraLin.Direction.West);
            ResumeNavigationNode.Attach(OptionNavigationNode, GalraLin.Direction.North);
            HomeNavigationNode.Attach(ResumeNavigationNode, GalraLin.Direction.East);
            HomeNavigationNode.Attach(OptionNavigationNode, GalraLin.Direction.North);
            OptionNavigationNode.Attach(ResumeNavigationNode, GalraLin.Direction.East);
            OptionNavigationNode.Attach(HomeNavigationNode, GalraLin.Direction.West);
            OptionNavigationNode.Attach(ResumeNavigationNode, GalraLin.Direction.South);

            // Skip sits below resume and home: both gain a south link to it, while skip itself
            // leads east and north to resume and west to home.
            if (_skipButton != null)
            {
                LevelSkipNavigationNode = new ButtonNavigationNode(_skipButton);
                LevelSkipNavigationNode.Attach(ResumeNavigationNode, GalraLin.Direction.East);
                LevelSkipNavigationNode.Attach(HomeNavigationNode, GalraLin.Direction.West);
                LevelSkipNavigationNode.Attach(ResumeNavigationNode, GalraLin.Direction.North);

                ResumeNavigationNode.Attach(LevelSkipNavigationNode, GalraLin.Direction.South);
                HomeNavigationNode.Attach(LevelSkipNavigationNode, GalraLin.Direction.South);
            }
        }

        /// <summary>
        /// Each owned control is disposed and its field set to null, so a repeated call skips it;
        /// the skip fields may already be null from construction.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_infoAndOptionsPanel != null)
            {
                _infoAndOptionsPanel.Dispose();
                _infoAndOptionsPanel = null;
            }

            if (_resumeCurrentLevelControl != null)
            {
                _resumeCurrentLevelControl.Dispose();
                _resumeCurrentLevelControl = null;
            }

            if (_optionButtonContainer != null)
            {
                _optionButtonContainer.Dispose();
                _optionButtonContainer = null;
            }

            if (_skipButtonContainer != null)
            {
                _skipButtonContainer.Dispose();
                _skipButtonContainer = null;
            }

            if (_optionsButton != null)
            {
                _optionsButton.Dispose();
                _optionsButton = null;
            }

            if (_skipButton != null)
            {
                _skipButton.Dispose();
                _skipButton = null;
            }

            if (_mainStackPanel != null)
            {
                _mainStackPanel.Dispose();
                _mainStackPanel = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Set only in the constructor; LevelSkipNavigationNode stays null when the menu was built
        /// without skipping.
        /// </summary>
        public ButtonNavigationNode ResumeNavigationNode { get; private set; }
        public ButtonNavigationNode HomeNavigationNode { get; private set; }
        public ButtonNavigationNode LevelSkipNavigationNode { get; private set; }
        public ButtonNavigationNode OptionNavigationNode { get; private set; }

        /// <summary>
        /// The home, options and skip events are raised only by their buttons' commands, and Closed
        /// only by the resume control's callback.
        /// </summary>
        public event EventHandler HomeRequested;
        public event EventHandler OptionsRequested;
        public event EventHandler SkipRequested;
        public event EventHandler Closed;
    }
}
