/*
 * Builds the title screen as a centred horizontal row: the level select button in a border, a
 * panel with the options and info buttons, and the resume control. An exit button and a
 * disable-ads panel sit in the top-right corner. Presses leave the menu only through the four
 * Requested events. Pressing info swaps the row for a shaded credits overlay until an
 * AnyInputListener reports a release, then restores the row and focus. Shared singletons drive the
 * rest: ad status and purchase events build, tear down and busy the ads panel, and screen mode
 * changes show or hide the exit button.
 */
using Microsoft.Xna.Framework;
using Render.Ads;
using Render.Settings;
using Render.TextWriter;
using Strings;
using GalraLin;
using Layout;
using System;
using VisualCore;
using World.Undo;
using Render.Scenes.LevelSelection;
using Microsoft.Xna.Framework.Graphics;
using Render.Scenes.Events;

namespace Render.Scenes.UIs
{
    public class TitleScreenMenu : BasicPanel
    {
        /// <summary>
        /// Exists only while the info overlay is open; Update polls it and its release handler
        /// clears it.
        /// </summary>
        private AnyInputListener _anyInputListener;
        private StackPanel _mainStackPanel;
        private Container _optionButtonContainer;
        private NineSliceBorder _levelSelectContainer;
        private ResumeCurrentLevelControl _resumeCurrentLevelControl;
        private Button _optionsButton;
        private Button _levelSelectButton;
        private Button _exitButton;
        /// <summary>
        /// Kept out of the tree until the info button is pressed; it holds _nineSliceBorder, which
        /// receives _infoPanel.
        /// </summary>
        private BasicPanel _shadedOverlay;
        private NineSliceBorder _nineSliceBorder;
        private Button _infoButton;
        private BasicPanel _infoPanel;
        /// <summary>
        /// Counts info presses over the menu's lifetime; it is never reset.
        /// </summary>
        private int _infoButtonPressCount;
        private BasicPanel _disableAdsPanel;
        private PaintablePresenter _disableAdsPresenter;
        private TextBlock _disableAdsText;
        private PaintablePresenter _creditsMe;
        private PaintablePresenter _creditsMonogame;
        private PaintablePresenter _creditsFMOD;
        private LevelGroupCollection _levelGroupCollection;
        private BasicPanel _infoAndOptionsPanel;

        /// <summary>
        /// Raised from button commands or from the resume control's callback; what each request
        /// does is left to subscribers.
        /// </summary>
        public event EventHandler ExitRequested;
        public event EventHandler OptionsRequested;
        public event EventHandler LevelSelectRequested;
        public event EventHandler ResumeRequested;

        #region NavigationNodes

        /// <summary>
        /// Controller navigation nodes, linked into a graph at the end of the constructor;
        /// ExitNavigationNode stays null when exiting is not allowed.
        /// </summary>
        public ButtonNavigationNode ResumeNavigationNode { get; private set; }
        public ButtonNavigationNode LevelSelectNavigationNode { get; private set; }
        public ButtonNavigationNode InfoNavigationNode { get; private set; }
        public ButtonNavigationNode OptionNavigationNode { get; private set; }
        public ButtonNavigationNode ExitNavigationNode { get; private set; }

        #endregion

        public TitleScreenMenu(LevelGroupCollection levelGroupCollection)
        {
            _levelGroupCollection = levelGroupCollection;

            // Children are added in row order: level select, then the info and options panel, then
            // the resume control.
            _mainStackPanel = new StackPanel();
            _mainStackPanel.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.HorizontalJustification = HorizontalJustification.Center;
            _mainStackPanel.Orientation = Orientation.Horizontal;
            AddChild(_mainStackPanel);

            _levelSelectContainer = new NineSliceBorder();
            _levelSelectContainer.Margin = RenderUtilities.TileQuarterSize;
            _levelSelectContainer.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.AddChild(_levelSelectContainer);

            _levelSelectButton = new Button("SquareButton", "LevelSelectButton");
            _levelSelectButton.Cue(new Cue(GameEvent.Idle));
            _levelSelectButton.HorizontalJustification = HorizontalJustification.Center;
            _levelSelectButton.VerticalJustification = VerticalJustification.Center;
            // Null-conditional invoke, so a press with no subscriber does nothing.
            _levelSelectButton.Command = () => LevelSelectRequested?.Invoke(this, EventArgs.Empty);
            _levelSelectContainer.Content = _levelSelectButton;

            _infoAndOptionsPanel = new BasicPanel();
            _mainStackPanel.AddChild(_infoAndOptionsPanel);

            _optionButtonContainer = new Container("CircleButtonBorder");
            _optionButtonContainer.VerticalJustification = VerticalJustification.Top;
            _infoAndOptionsPanel.AddChild(_optionButtonContainer);

            _optionsButton = new Button("MiniCircleButton", "OptionsButton");
            _optionsButton.HorizontalJustification = HorizontalJustification.Center;
            _optionsButton.VerticalJustification = VerticalJustification.Center;
            _optionsButton.Command = () => OptionsRequested?.Invoke(this, EventArgs.Empty);
            _optionButtonContainer.Child = _optionsButton;

            _resumeCurrentLevelControl = new ResumeCurrentLevelControl(levelGroupCollection, () => ResumeRequested?.Invoke(this, EventArgs.Empty));
            _resumeCurrentLevelControl.VerticalJustification = VerticalJustification.Center;
            _mainStackPanel.AddChild(_resumeCurrentLevelControl);

            // Panel height is the resume background's height plus 45 % of it, truncated; a
            // 100-pixel background gives 145.
            _infoAndOptionsPanel.Height = _resumeCurrentLevelControl.Background.Paintable.Height +
                    (int)(_resumeCurrentLevelControl.Background.Paintable.Height * .45);
            _infoAndOptionsPanel.Margin = -RenderUtilities.TileSize;

            _infoButton = new Button("InfoButton");
            _infoButton.HorizontalJustification = HorizontalJustification.Center;
            _infoButton.VerticalJustification = VerticalJustification.Center;
            // Offsets the info button by 2.3 tiles on Y, truncated to whole pixels.
            _infoButton.Translation = new Point(0, (int)(RenderUtilities.TileSize * 2.3));
            _infoButton.Command = InfoButtonPressed;
            _infoAndOptionsPanel.AddChild(_infoButton);

            // Fills the screen with 50 % black; it and its children are built now but added only
            // when info is pressed.
            _shadedOverlay = new BasicPanel();
            _shadedOverlay.VerticalJustification = VerticalJustification.Stretch;
            _shadedOverlay.HorizontalJustification = HorizontalJustification.Stretch;
            _shadedOverlay.Fill = new Color(Color.Black, 0.5f);

            _nineSliceBorder = new NineSliceBorder();
            _nineSliceBorder.HorizontalJustification = HorizontalJustification.Center;
            _nineSliceBorder.VerticalJustification = VerticalJustification.Center;
            _nineSliceBorder.IsClickable = false;
            _shadedOverlay.AddChild(_nineSliceBorder);

            _infoPanel = new BasicPanel();
            _infoPanel.HorizontalJustification = HorizontalJustification.Stretch;
            _infoPanel.VerticalJustification = VerticalJustification.Stretch;
            _infoPanel.Width = 650;
            _infoPanel.Height = 350;
            _infoPanel.Margin = RenderUtilities.TileSize;
            _infoPanel.IsClickable = false;

            // Credits layout: one image at top centre and the two library credits at bottom left
            // and bottom right.
            _creditsMe = new PaintablePresenter("CreditsMe");
            _creditsMe.HorizontalJustification = HorizontalJustification.Center;
            _creditsMe.VerticalJustification = VerticalJustification.Top;
            _creditsMe.IsClickable = false;
            _infoPanel.AddChild(_creditsMe);

            _creditsMonogame = new PaintablePresenter("CreditsMonogame");
            _creditsMonogame.HorizontalJustification = HorizontalJustification.Left;
            _creditsMonogame.VerticalJustification = VerticalJustification.Bottom;
            _creditsMonogame.IsClickable = false;
            _infoPanel.AddChild(_creditsMonogame);

            _creditsFMOD = new PaintablePresenter("CreditsFMOD");
            _creditsFMOD.HorizontalJustification = HorizontalJustification.Right;
            _creditsFMOD.VerticalJustification = VerticalJustification.Bottom;
            _creditsFMOD.IsClickable = false;
            _infoPanel.AddChild(_creditsFMOD);

            // The controller is a shared Instance, so this handler keeps the menu reachable from
            // it until Dispose removes it.
            AdDisplayController.Instance.AdsStatusChanged += _adController_AdsStatusChanged;
            SetAdsButtonVisibility();

            // The exit button and its screen-mode subscription exist only when settings allow
            // exiting; every later use null-checks _exitButton.
            if (GameSettings.Instance.AllowExit)
            {
                _exitButton = new Button("MiniCircleButton", "Cancel");
                _exitButton.HorizontalJustification = HorizontalJustification.Right;
                _exitButton.VerticalJustification = VerticalJustification.Top;
                _exitButton.Margin = RenderUtilities.TileSize;
                _exitButton.Command = () => ExitRequested?.Invoke(this, EventArgs.Empty);
                GameSettings.Instance.ScreenModeChanged += GameSettings_ScreenModeChanged;

                // Sets the initial visibility from the current screen mode before the button joins
                // the tree.
                SetExitButtonVisibility();
                AddChild(_exitButton);
            }

            ResumeNavigationNode = new ButtonNavigationNode(_resumeCurrentLevelControl.ResumeButton);
            LevelSelectNavigationNode = new ButtonNavigationNode(_levelSelectButton);
            InfoNavigationNode = new ButtonNavigationNode(_infoButton);
            OptionNavigationNode = new ButtonNavigationNode(_optionsButton);

            // Resume is the hub: level select lies to its west, options to the north, info to the
            // south and, when present, exit to the east.
            ResumeNavigationNode.Attach(LevelSelectNavigationNode, Direction.West);
            ResumeNavigationNode.Attach(OptionNavigationNode, Direction.North);
            ResumeNavigationNode.Attach(InfoNavigationNode, Direction.South);

            LevelSelectNavigationNode.Attach(ResumeNavigationNode, Direction.East);
            LevelSelectNavigationNode.Attach(OptionNavigationNode, Direction.North);
            LevelSelectNavigationNode.Attach(InfoNavigationNode, Direction.South);

            // Info sends north and east back to resume, and options sends south and east; both
            // send west to level select, and level select has no west neighbour.
            InfoNavigationNode.Attach(ResumeNavigationNode, Direction.East);
            InfoNavigationNode.Attach(LevelSelectNavigationNode, Direction.West);
            InfoNavigationNode.Attach(ResumeNavigationNode, Direction.North);

            OptionNavigationNode.Attach(ResumeNavigationNode, Direction.East);
            OptionNavigationNode.Attach(LevelSelectNavigationNode, Direction.West);
            OptionNavigationNode.Attach(ResumeNavigationNode, Direction.South);

            if (_exitButton != null)
            {
                // Exit is linked only to and from resume, so no other node reaches it directly.
                ExitNavigationNode = new ButtonNavigationNode(_exitButton);
                ResumeNavigationNode.Attach(ExitNavigationNode, Direction.East);
                ExitNavigationNode.Attach(ResumeNavigationNode, Direction.West);
            }
        }

        /// <summary>
        /// Shows the button only in full screen and hides it in any other mode; returns at once
        /// when there is no exit button.
        /// </summary>
        private void SetExitButtonVisibility()
        {
            if (_exitButton == null)
            {
                return;
            }
            if (GameSettings.Instance.ScreenMode != ScreenMode.FullScreen)
            {
                _exitButton.IsVisible = false;
            }
            else
            {
                _exitButton.IsVisible = true;
            }
        }

        private void GameSettings_ScreenModeChanged(object sender, EventArgs e)
        {
            SetExitButtonVisibility();
        }

        /// <summary>
        /// Called at construction and on every ads status change. Active builds the panel and
        /// subscribes to purchase events; any other known status tears the panel down if it was
        /// built. Connecting leaves things as they are.
        /// </summary>
        private void SetAdsButtonVisibility()
        {
            if (AdDisplayController.Instance.AdController.AdsStatus == GalraLin.AdsStatus.Active)
            {
                // Each call with Active builds a new panel and adds its handlers again, so
                // repeated Active notifications stack panels and subscriptions.
                _disableAdsPanel = new BasicPanel();
                _disableAdsPanel.Margin = RenderUtilities.TileHalfSize;
                _disableAdsPanel.HorizontalJustification = HorizontalJustification.Right;
                _disableAdsPanel.VerticalJustification = VerticalJustification.Top;
                AddChild(_disableAdsPanel);

                _disableAdsPresenter = new PaintablePresenter("NoAds");
                _disableAdsPresenter.HorizontalJustification = HorizontalJustification.Center;
                _disableAdsPresenter.VerticalJustification = VerticalJustification.Center;
                _disableAdsPanel.AddChild(_disableAdsPresenter);

                _disableAdsText = TextWriterFactory.GetTextBlock(VeltatiaStringsGetter.GetString(AdStringsType.Disable));
                // A quarter tile halved by integer division, about an eighth of a tile.
                _disableAdsText.Padding = RenderUtilities.TileQuarterSize / 2;
                _disableAdsText.Fill = new Color(Color.Black, 0.4f);
                _disableAdsText.TextColor = Color.White;
                _disableAdsText.HorizontalJustification = HorizontalJustification.Center;
                _disableAdsText.VerticalJustification = VerticalJustification.Center;
                _disableAdsText.Clicked += _disableAdsText_Clicked;
                _disableAdsPanel.AddChild(_disableAdsText);

                AdDisplayController.Instance.AdController.AdsPurchasingStarted += AdController_AdsPurchasingStarted;
                AdDisplayController.Instance.AdController.AdsPurchasingFinished += AdController_AdsPurchasingFinished;

            }
            else if (AdDisplayController.Instance.AdController.AdsStatus != GalraLin.AdsStatus.Connecting && _disableAdsPresenter != null)
            {
                RemoveChild(_disableAdsPanel);
                _disableAdsPanel.Dispose();
                _disableAdsPresenter = null;
                _disableAdsText = null;
            }
        }

        /// <summary>
        /// These purchase handlers stay attached after teardown, so each one checks the presenter
        /// first; finishing returns it to the idle cue.
        /// </summary>
        private void AdController_AdsPurchasingFinished(object sender, EventArgs e)
        {
            if (_disableAdsPresenter != null)
            {
                _disableAdsPresenter.Cue(new Cue(GameEvent.Idle));
            }
        }

        /// <summary>
        /// Starting a purchase switches the presenter to its busy cue.
        /// </summary>
        private void AdController_AdsPurchasingStarted(object sender, EventArgs e)
        {
            if (_disableAdsPresenter != null)
            {
                _disableAdsPresenter.Cue(new Cue(GameEvent.Busy));
            }
        }

        /// <summary>
        /// The call's outcome is not read here; the panel changes only through the purchasing and
        /// status events.
        /// </summary>
        private void _disableAdsText_Clicked(object sender, EventArgs e)
        {
            AdDisplayController.Instance.AdController.TryDisableAds();
        }

        /// <summary>
        /// Polls the listener each frame while the info overlay is open; it is null at all other
        /// times.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _anyInputListener?.Update();
        }

        private void _adController_AdsStatusChanged(object sender, EventArgs e)
        {
            SetAdsButtonVisibility();
        }

        /// <summary>
        /// Closes the info overlay. The listener is detached and cleared first, so Update stops
        /// polling it.
        /// </summary>
        private void _anyInputListener_InputReleased(object sender, EventArgs e)
        {
            _anyInputListener.InputReleased -= _anyInputListener_InputReleased;
            _anyInputListener = null;

            // The text and presenter are set and cleared together, so one check covers both.
            if (_disableAdsText != null)
            {
                _disableAdsPresenter.IsVisible = true;
                _disableAdsText.IsVisible = true;
            }
            if (_exitButton != null)
            {
                // Recomputes visibility instead of forcing it on, so a windowed game keeps exit
                // hidden.
                SetExitButtonVisibility();
            }
            _nineSliceBorder.Tint = null;
            RemoveChild(_shadedOverlay);
            // Reports the menu as shown again before the row returns; InfoButtonPressed raises the
            // opposite state.
            MenuShownStateChangedEventArgs.Raise(true, false);
            AddChild(_mainStackPanel);

            // Focus returns to the info button that opened the overlay.
            ButtonNavigator.Instance.Focus(InfoNavigationNode);
        }

        /// <summary>
        /// Opens the info overlay: hides the corner controls, swaps the row for the overlay and
        /// waits for any input release.
        /// </summary>
        private void InfoButtonPressed()
        {
            if (_disableAdsText != null)
            {
                _disableAdsPresenter.IsVisible = false;
                _disableAdsText.IsVisible = false;
            }
            if (_exitButton != null)
            {
                _exitButton.IsVisible = false;
            }

            // Reassigned on every press, always with the same panel.
            _nineSliceBorder.Content = _infoPanel;

            this._infoButtonPressCount++;
            // Equality rather than >= means UnlockAll runs once, on the fifteenth press.
            if (this._infoButtonPressCount == 15)
            {
                _levelGroupCollection.UnlockAll();
            }

            MenuShownStateChangedEventArgs.Raise(false, false);
            RemoveChild(_mainStackPanel);
            AddChild(_shadedOverlay);
            // A fresh listener for each opening; the release handler unsubscribes and drops it.
            _anyInputListener = new AnyInputListener();
            _anyInputListener.InputReleased += _anyInputListener_InputReleased;
            // Clears navigation focus while the overlay is up; the release handler later focuses
            // the info node.
            ButtonNavigator.Instance.UnFocus(false);
        }

        /// <summary>
        /// Unhooks the singleton events so they no longer reach this menu, and disposes each child
        /// it created, nulling each field after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_exitButton != null)
            {
                GameSettings.Instance.ScreenModeChanged -= GameSettings_ScreenModeChanged;
                _exitButton.Dispose();
                _exitButton = null;
            }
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
            if (_levelSelectButton != null)
            {
                _levelSelectButton.Dispose();
                _levelSelectButton = null;
            }
            if (_optionsButton != null)
            {
                _optionsButton.Dispose();
                _optionsButton = null;
            }
            if (_infoButton != null)
            {
                _infoButton.Dispose();
                _infoButton = null;
            }
            // The listener is only detached and dropped, not disposed.
            if (_anyInputListener != null)
            {
                _anyInputListener.InputReleased -= _anyInputListener_InputReleased;
                _anyInputListener = null;
            }
            if (_shadedOverlay != null)
            {
                _shadedOverlay.Dispose();
                _shadedOverlay = null;
            }
            if (_nineSliceBorder != null)
            {
                _nineSliceBorder.Dispose();
                _nineSliceBorder = null;
            }
            if (_infoPanel != null)
            {
                _infoPanel.Dispose();
                _infoPanel = null;
            }
            if (_creditsMe != null)
            {
                _creditsMe.Dispose();
                _creditsMe = null;
            }
            if (_creditsMonogame != null)
            {
                _creditsMonogame.Dispose();
                _creditsMonogame = null;
            }
            if (_creditsFMOD != null)
            {
                _creditsFMOD.Dispose();
                _creditsFMOD = null;
            }
            if (_mainStackPanel != null)
            {
                _mainStackPanel.Dispose();
                _mainStackPanel = null;
            }
            if (_disableAdsPanel != null)
            {
                _disableAdsPanel.Dispose();
                _disableAdsPanel = null;
            }
            if (_disableAdsPresenter != null)
            {
                _disableAdsPresenter.Dispose();
                _disableAdsPresenter = null;
            }
            if (_disableAdsText != null)
            {
                _disableAdsText.Clicked -= _disableAdsText_Clicked;
                _disableAdsText.Dispose();
                _disableAdsText = null;
            }
            // Removed unconditionally, because every constructor run adds it.
            AdDisplayController.Instance.AdsStatusChanged -= _adController_AdsStatusChanged;
            base.Dispose(disposing);
        }
    }
}
