/*
 * Builds and runs the on-screen controls for a level being played: the level view, d-pad, reset,
 * undo, menu and character-switch buttons, plus a pause overlay that holds the level menu or the
 * options menu. The constructor creates every element, adds the in-play controls to
 * LayoutManager.CorePanel, and subscribes to the player controller, the game settings and the
 * menus. The owning scene calls ShowInterface or HideInterface, and Update each frame, which
 * drives the one-time fly-in of the buttons. Opening the menu swaps the play buttons for the
 * overlay, and CloseMenu reverses this. The _showingOptions flag records which menu the overlay
 * currently holds.
 */
using System;
using System.Collections.Generic;
using GalraLin;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using Render.Settings;
using VisualCore;
using World.Elements.Player;
using World.Maps;

namespace Render.Scenes.UIs
{
  /// <summary>
  /// Owns its buttons, menus and hotkey reminders, and disposes them in Dispose(bool). Events are
  /// raised for the scene to open the menu, close it, or go home.
  /// </summary>
  public class ActiveLevelUI : IDisposable
  {
    public LevelPresenter LevelPresenter { get; private set; }
    public DPadStack DPadStack { get; private set; }
    public Button ResetButton { get; private set; }
    public UndoButton UndoButton { get; private set; }
    public Button MenuButton { get; private set; }
    public Button WarkButton { get; private set; }
    public Button WimbleButton { get; private set; }

    /// <summary>
    /// Duration of the fly-in that FlyUIIn passes to the animator. It is shared by all instances.
    /// </summary>
    private static TimeSpan _flyInTime = TimeSpan.FromSeconds(1.0);

    /// <summary>
    /// True while the overlay shows the options menu instead of the level menu. CloseMenu reads it
    /// to decide whether to step back to the level menu or close the overlay.
    /// </summary>
    private bool _showingOptions;
    private GameSettings _gameSettings;
    private BasicPanel _overlayPanel;
    private TileBackground _tileBackground;
    private BasicPanel _menuContainer;
    private ActiveLevelMenu _activeLevelMenu;
    private OptionsMenu _optionsMenu;
    private GameUIBehavior _gameUIBehavior;
    private PointToPointOverTime _flyInPointToPoint;
    private HotkeyReminder _undoButtonHotkeyReminder;
    private HotkeyReminder _resetButtonHotkeyReminder;
    private HotkeyReminder _warkButtonHotkeyReminder;
    private HotkeyReminder _wimbleButtonHotkeyReminder;
    /// <summary>
    /// Holds every reminder that was created, so show, hide and suppress loops reach the optional
    /// Wark and Wimble reminders without null checks.
    /// </summary>
    private List<HotkeyReminder> _hotkeyReminders;

    public ActiveLevelUI(LevelGroupCollection levelGroupCollection, GameUIBehavior gameUIBehavior)
    {
      _gameSettings = GameSettings.Instance;
      _gameUIBehavior = gameUIBehavior;

      this.LevelPresenter = new LevelPresenter();
      this.LevelPresenter.HorizontalJustification = HorizontalJustification.Center;
      LayoutManager.CorePanel.AddChild(this.LevelPresenter);

      this.DPadStack = new DPadStack();
      this.DPadStack.HorizontalJustification = HorizontalJustification.Left;
      this.DPadStack.VerticalJustification = VerticalJustification.Bottom;
      // Bottom-anchored controls are shifted down by the environment's YClipped offset. The undo
      // button gets the same offset, and Update restores that offset during the fly-in.
      this.DPadStack.Translation = new Point(0, RenderUtilities.CurrentEnvironment.YClipped);
      LayoutManager.CorePanel.AddChild(this.DPadStack);

      // In Hide mode the reset and undo buttons are never created and stay null. The show, hide
      // and close paths check the mode before touching them.
      if (_gameUIBehavior != GameUIBehavior.Hide)
      {
        this.ResetButton = new Button("MiniCircleButton", "ResetButton");
        this.ResetButton.Hotkey = Keys.R;
        this.ResetButton.HotButton = Buttons.Y;
        this.ResetButton.Content.Fill = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        this.ResetButton.HorizontalJustification = HorizontalJustification.Left;
        this.ResetButton.VerticalJustification = VerticalJustification.Top;
        this.ResetButton.Margin = RenderUtilities.TileQuarterSize;
        this.ResetButton.Command = Reset;
        LayoutManager.CorePanel.AddChild(this.ResetButton);

        this.UndoButton = new UndoButton();
        this.UndoButton.Hotkey = Keys.Space;
        this.UndoButton.HotButton = Buttons.B;
        this.UndoButton.Content.Fill = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        this.UndoButton.HorizontalJustification = HorizontalJustification.Right;
        this.UndoButton.VerticalJustification = VerticalJustification.Bottom;
        this.UndoButton.Margin = RenderUtilities.TileQuarterSize;
        this.UndoButton.Translation = new Point(0, RenderUtilities.CurrentEnvironment.YClipped);
        LayoutManager.CorePanel.AddChild(this.UndoButton);

        // Character-switch buttons exist only when the level prefers WarkAndWimble. Wark and Wimble
        // are always created together.
        if (levelGroupCollection.CurrentLevel.PreferredCharacter == PreferredCharacter.WarkAndWimble)
        {
          WarkButton = new Button("CircleButton", "WarkButton");
          WarkButton.Hotkey = Keys.X;
          WarkButton.HotButton = Buttons.X;
          WarkButton.HorizontalJustification = HorizontalJustification.Right;
          WarkButton.VerticalJustification = VerticalJustification.Center;
          WarkButton.Margin = -RenderUtilities.TileHalfSize;
          // Both character buttons run the same switch command and share the X hotkey.
          // SetCharacterButtonVisibility keeps only one of them enabled and visible at a time.
          WarkButton.Command = () => World.Elements.Player.PlayerController.Instance.SwitchCharacters();
          LayoutManager.CorePanel.AddChild(WarkButton);

          WimbleButton = new Button("CircleButton", "WimbleButton");
          // Starts disabled so that only Wark answers the shared hotkey until
          // SetCharacterButtonVisibility runs.
          WimbleButton.IsEnabled = false;
          WimbleButton.Hotkey = Keys.X;
          WimbleButton.HotButton = Buttons.X;
          WimbleButton.HorizontalJustification = HorizontalJustification.Right;
          WimbleButton.VerticalJustification = VerticalJustification.Center;
          WimbleButton.Margin = -RenderUtilities.TileHalfSize;
          WimbleButton.Command = () => World.Elements.Player.PlayerController.Instance.SwitchCharacters();
          LayoutManager.CorePanel.AddChild(WimbleButton);
        }

        // In FlyIn mode the buttons start a full scene width off screen. Reset starts to the left,
        // while undo and Wark start to the right. Update then moves them back to their resting
        // place.
        if (_gameUIBehavior == GameUIBehavior.FlyIn)
        {
          _flyInPointToPoint = new PointToPointOverTime();
          _flyInPointToPoint.Completed += _flyInPointToPoint_Completed;

          this.ResetButton.Translation = new Point(-RenderUtilities.CurrentEnvironment.SceneWidth, 0);
          this.UndoButton.Translation = new Point(RenderUtilities.CurrentEnvironment.SceneWidth, 0);

          if (WarkButton != null)
            WarkButton.Translation = new Point(RenderUtilities.CurrentEnvironment.SceneWidth, 0);
        }
      }

      this.MenuButton = new Button("MenuButton");
      this.MenuButton.HorizontalJustification = HorizontalJustification.Right;
      this.MenuButton.VerticalJustification = VerticalJustification.Top;
      this.MenuButton.Margin = RenderUtilities.TileQuarterSize;
      this.MenuButton.Command = MenuButton_Command;
      this.MenuButton.Hotkey = Keys.Escape;
      this.MenuButton.HotButton = Buttons.Start;
      LayoutManager.CorePanel.AddChild(this.MenuButton);

      PlayerController.Instance.InputCharacterChanged += PlayerController_InputCharacterChanged;

      _overlayPanel = new BasicPanel();
      _overlayPanel.VerticalJustification = VerticalJustification.Stretch;
      _overlayPanel.HorizontalJustification = HorizontalJustification.Stretch;
      // Half-transparent black covers the whole scene behind the menus. It is only added to
      // CorePanel while the menu is open.
      _overlayPanel.Fill = new Color(Color.Black, 0.5f);

      _tileBackground = new TileBackground("BackgroundTile");
      // A band six tiles tall, centred vertically, that scrolls behind the menu.
      _tileBackground.Height = RenderUtilities.TileSize * 6;
      _tileBackground.VerticalJustification = VerticalJustification.Center;
      _tileBackground.BackgroundColor = new Color(37, 56, 84);
      _tileBackground.IsClickable = false;
      _tileBackground.ScrollSpeed = TileBackground.StandardScrollSpeed;
      _overlayPanel.AddChild(_tileBackground);

      _menuContainer = new BasicPanel();
      _menuContainer.HorizontalJustification = HorizontalJustification.Stretch;
      _menuContainer.VerticalJustification = VerticalJustification.Stretch;
      _overlayPanel.AddChild(_menuContainer);

      // Stays false when there is no next level, so the menu treats the last level like one whose
      // successor is unlocked.
      bool nextLevelIsLocked = false;
      SelectableLevel nextLevel = levelGroupCollection.GetNextSelectableLevel(levelGroupCollection.CurrentLevel);
      if (nextLevel != null)
      {
        // Last level will be null
        if (nextLevel.LevelState == LevelState.Locked)
          nextLevelIsLocked = true;
      }

      _activeLevelMenu = new ActiveLevelMenu(levelGroupCollection, nextLevelIsLocked);
      _activeLevelMenu.HorizontalJustification = HorizontalJustification.Stretch;
      _activeLevelMenu.VerticalJustification = VerticalJustification.Stretch;
      _activeLevelMenu.SkipRequested += _activeLevelMenu_SkipRequested;
      _activeLevelMenu.OptionsRequested += _activeLevelMenu_OptionsRequested;
      _activeLevelMenu.HomeRequested += _activeLevelMenu_HomeRequested;
      _activeLevelMenu.Closed += Menu_Closed;
      // Only the level menu goes into the container now. The options menu is swapped in later by
      // _activeLevelMenu_OptionsRequested.
      _menuContainer.AddChild(_activeLevelMenu);

      _optionsMenu = new OptionsMenu();
      _optionsMenu.Margin = RenderUtilities.TileSize;
      _optionsMenu.HorizontalJustification = HorizontalJustification.Center;
      _optionsMenu.VerticalJustification = VerticalJustification.Center;
      // Both menus close through Menu_Closed, so closing options returns to the level menu instead
      // of ending the pause.
      _optionsMenu.Closed += Menu_Closed;

      // Settings is a singleton that outlives this object, so Dispose must remove this handler.
      _gameSettings.TouchControlsChanged += _gameSettings_TouchControlsChanged;

      _undoButtonHotkeyReminder = new HotkeyReminder(this.UndoButton);
      _resetButtonHotkeyReminder = new HotkeyReminder(this.ResetButton);
      _hotkeyReminders = new List<HotkeyReminder>() {_undoButtonHotkeyReminder, _resetButtonHotkeyReminder};

      if (WarkButton != null)
      {
        _warkButtonHotkeyReminder = new HotkeyReminder(this.WarkButton);
        _hotkeyReminders.Add(_warkButtonHotkeyReminder);
      }

      if (WimbleButton != null)
      {
        _wimbleButtonHotkeyReminder = new HotkeyReminder(this.WimbleButton);
        _hotkeyReminders.Add(_wimbleButtonHotkeyReminder);
      }
    }

    /// <summary>
    /// Reminders wait until the buttons have landed. Showing them at the start of the flight would
    /// place them beside buttons that are still off screen.
    /// </summary>
    private void _flyInPointToPoint_Completed(object sender, EventArgs e)
    {
      for (int i = 0; i < _hotkeyReminders.Count; i++)
        _hotkeyReminders[i].ShowReminders();
    }

    /// <summary>
    /// Hides the controls but leaves them in CorePanel, so ShowInterface only has to flip
    /// visibility back.
    /// </summary>
    public void HideInterface()
    {
      for (int i = 0; i < _hotkeyReminders.Count; i++)
        _hotkeyReminders[i].HideReminders();

      if (WarkButton != null)
        WarkButton.IsVisible = false;

      if (WimbleButton != null)
        WimbleButton.IsVisible = false;

      if (_gameUIBehavior != GameUIBehavior.Hide)
      {
        this.ResetButton.IsVisible = false;
        this.UndoButton.IsVisible = false;
      }

      this.MenuButton.IsVisible = false;
      this.DPadStack.IsVisible = false;
    }

    /// <summary>
    /// Character buttons go through SetCharacterButtonVisibility rather than being made visible
    /// directly, so only the current character's button reappears.
    /// </summary>
    public void ShowInterface()
    {
      if (_gameUIBehavior != GameUIBehavior.Hide)
      {
        this.ResetButton.IsVisible = true;
        this.UndoButton.IsVisible = true;
      }

      this.MenuButton.IsVisible = true;
      this.DPadStack.IsVisible = true;

      SetCharacterButtonVisibility();

      // The first call in FlyIn mode plays the flight, and reminders appear when it completes. In
      // every other case they appear at once.
      if (_gameUIBehavior == GameUIBehavior.FlyIn)
      {
        FlyUIIn();
      }
      else
      {
        for (int i = 0; i < _hotkeyReminders.Count; i++)
          _hotkeyReminders[i].ShowReminders();
      }
    }

    /// <summary>
    /// Only runs the animation while it is in progress. The buttons keep their last Translation
    /// once IsCompleted is true.
    /// </summary>
    public void Update(GameTime gameTime)
    {
      if (_flyInPointToPoint != null && _flyInPointToPoint.IsCompleted == false)
      {
        _flyInPointToPoint.Update(gameTime);

        // The animator moves from (-SceneWidth, 0) to the origin. Reset uses that location
        // directly, while undo and Wark use the mirrored X. For example, with a width of 1280,
        // when the location X is -640, reset sits at -640 and undo at +640, and both reach 0
        // together.
        this.ResetButton.Translation = _flyInPointToPoint.CurrentLocation;
        this.UndoButton.Translation = new Point(- _flyInPointToPoint.CurrentLocation.X, RenderUtilities.CurrentEnvironment.YClipped);

        if (WarkButton != null)
          WarkButton.Translation = new Point(- _flyInPointToPoint.CurrentLocation.X, 0);
      }
    }

    /// <summary>
    /// Returns early unless both buttons exist, which is only on WarkAndWimble levels. Any
    /// character other than Wark counts as Wimble here.
    /// </summary>
    public void SetCharacterButtonVisibility()
    {
      if (WarkButton == null || WimbleButton == null)
        return;

      if (PlayerController.Instance.InputCharacter == PreferredCharacter.Wark)
      {
        // The chained assignment sets IsEnabled first and then IsVisible to the same value. A
        // hidden button therefore is also disabled and cannot take the shared X hotkey.
        WarkButton.IsVisible = WarkButton.IsEnabled = true;
        WimbleButton.IsVisible = WimbleButton.IsEnabled = false;
      }
      else
      {
        WarkButton.IsVisible = WarkButton.IsEnabled = false;
        WimbleButton.IsVisible = WimbleButton.IsEnabled = true;
      }
    }

    private void PlayerController_InputCharacterChanged(object sender, EventArgs e)
    {
      if (WarkButton == null)
        return;

      SetCharacterButtonVisibility();
    }
    
    private void _gameSettings_TouchControlsChanged(object sender, EventArgs e)
    {
      // Forces CorePanel to lay out again after the touch-control setting changes.
      LayoutManager.CorePanel.Invalidate();
    }

    /// <summary>
    /// Closing has two steps. If options are open, the call only swaps back to the level menu,
    /// refocuses it and returns with the overlay still up. A second call removes the overlay and
    /// restores the play buttons.
    /// </summary>
    public void CloseMenu()
    {
      if (_showingOptions)
      {
        _showingOptions = false;

        _menuContainer.RemoveChild(_optionsMenu);
        // Reports the menu as shown again, since the level menu is back on screen. This matches
        // the Raise in MenuButton_Command.
        MenuShownStateChangedEventArgs.Raise(true, false);
        _menuContainer.AddChild(_activeLevelMenu);
        ButtonNavigator.Instance.Focus(_activeLevelMenu.OptionNavigationNode);
        return;
      }

      // Reverses MenuButton_Command: the overlay goes out and the menu button goes back. Reset and
      // undo return only when they exist, which is outside Hide mode.
      LayoutManager.CorePanel.RemoveChild(_overlayPanel);
      LayoutManager.CorePanel.AddChild(this.MenuButton);

      if (_gameUIBehavior != GameUIBehavior.Hide)
      {
        LayoutManager.CorePanel.AddChild(this.ResetButton);
        LayoutManager.CorePanel.AddChild(this.UndoButton);
      }

      MenuShownStateChangedEventArgs.Raise(false, false);
      this.MenuClosed?.Invoke(this, EventArgs.Empty);
      ButtonNavigator.Instance.UnFocus(false);

      // Show reminders
      for (int i = 0; i < _hotkeyReminders.Count; i++)
      {
        // Clears the suppression set in MenuButton_Command. Otherwise ShowReminders would be
        // blocked while the menu is closed.
        _hotkeyReminders[i].IsSuppressed = false;
        _hotkeyReminders[i].ShowReminders();
      }
    }

    private void Menu_Closed(object sender, EventArgs e)
    {
      CloseMenu();
    }

    private void _activeLevelMenu_HomeRequested(object sender, EventArgs e)
    {
      ButtonNavigator.Instance.UnFocus(false);

      this.HomeRequested?.Invoke(this, EventArgs.Empty);
    }

    private void _activeLevelMenu_OptionsRequested(object sender, EventArgs e)
    {
      // Set before the swap so that a Closed raised by the options menu takes the step-back path
      // in CloseMenu.
      _showingOptions = true;

      MenuShownStateChangedEventArgs.Raise(false, false);

      _menuContainer.RemoveChild(_activeLevelMenu);
      _menuContainer.AddChild(_optionsMenu);
      // Arranges the layout right away so that the options menu's navigation nodes are in place
      // before focus is moved onto them.
      LayoutManager.Arrange();

      // Focus goes to the node one step south of the options cancel button.
      ButtonNavigator.Instance.Focus(_optionsMenu.CancelButtonNavigationNode.Travel(Direction.South));
    }

    /// <summary>
    /// Reminders are hidden before the level is reset.
    /// </summary>
    private void Reset()
    {
      for (int i = 0; i < _hotkeyReminders.Count; i++)
        _hotkeyReminders[i].HideReminders();

      ResetController.Instance.Reset();
    }

    private void _activeLevelMenu_SkipRequested(object sender, EventArgs e)
    {
      // Drops focus and reports the menu as closed before the skip, because the overlay is not
      // removed here.
      ButtonNavigator.Instance.UnFocus(false);
      MenuShownStateChangedEventArgs.Raise(false, false);

      ResetController.Instance.Skip();
    }

    /// <summary>
    /// Opens the pause menu. Reminders are suppressed as well as hidden so that nothing shows them
    /// while the overlay is up, until CloseMenu clears the flag.
    /// </summary>
    private void MenuButton_Command()
    {
      for (int i = 0; i < _hotkeyReminders.Count; i++)
      {
        _hotkeyReminders[i].IsSuppressed = true;
        _hotkeyReminders[i].HideReminders();
      }

      LayoutManager.CorePanel.RemoveChild(this.MenuButton);
      LayoutManager.CorePanel.RemoveChild(this.ResetButton);
      LayoutManager.CorePanel.RemoveChild(this.UndoButton);

      LayoutManager.CorePanel.AddChild(_overlayPanel);
      // Arranges the layout before Focus so that the resume node has a position when it is
      // selected.
      LayoutManager.Arrange();

      ButtonNavigator.Instance.Focus(_activeLevelMenu.ResumeNavigationNode);

      MenuShownStateChangedEventArgs.Raise(true, false);
      this.MenuOpened?.Invoke(this, EventArgs.Empty);
    }

    private void FlyUIIn()
    {
      // Runs from one scene width to the left to the origin over _flyInTime. Update mirrors this
      // path for the buttons on the right.
      _flyInPointToPoint.Start(_flyInTime, new Point(- RenderUtilities.CurrentEnvironment.SceneWidth, 0), Point.Zero, ValueOverTimeMovementType.Go, 2);
      // Switching to Show makes this a one-time animation. Later ShowInterface calls skip the
      // flight and show the hotkey reminders straight away. The animator itself stays non-null, so
      // Update relies on IsCompleted to stop moving the buttons.
      _gameUIBehavior = GameUIBehavior.Show;
    }

    public event EventHandler HomeRequested;
    public event EventHandler MenuOpened;
    public event EventHandler MenuClosed;

    /// <summary>
    /// Dispose(true) releases everything. GC.SuppressFinalize is the standard call of the dispose
    /// pattern.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Each field is disposed and set to null behind a null check, so a second Dispose does nothing
    /// to it. That also covers elements never created in Hide mode or on single-character levels.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_flyInPointToPoint != null)
        {
          // Removes the handler so that a Completed raised later cannot call ShowReminders on
          // disposed reminders.
          _flyInPointToPoint.Completed -= _flyInPointToPoint_Completed;
          _flyInPointToPoint = null;
        }

        if (_resetButtonHotkeyReminder != null)
        {
          _resetButtonHotkeyReminder.Dispose();
          _resetButtonHotkeyReminder = null;
        }

        if (_undoButtonHotkeyReminder != null)
        {
          _undoButtonHotkeyReminder.Dispose();
          _undoButtonHotkeyReminder = null;
        }

        if (_warkButtonHotkeyReminder != null)
        {
          _warkButtonHotkeyReminder.Dispose();
          _warkButtonHotkeyReminder = null;
        }

        if (_wimbleButtonHotkeyReminder != null)
        {
          _wimbleButtonHotkeyReminder.Dispose();
          _wimbleButtonHotkeyReminder = null;
        }

        if (this.ResetButton != null)
        {
          this.ResetButton.Dispose();
          this.ResetButton = null;
        }
        
        if (this.UndoButton != null)
        {
          this.UndoButton.Dispose();
          this.UndoButton = null;
        }
        
        if (_overlayPanel != null)
        {
          _overlayPanel.Dispose();
          _overlayPanel = null;
        }

        if (_tileBackground != null)
        {
          _tileBackground.Dispose();
          _tileBackground = null;
        }

        if (this.DPadStack != null)
        {
          this.DPadStack.Dispose();
          this.DPadStack = null;
        }

        if (WarkButton != null)
        {
          WarkButton.Dispose();
          WarkButton = null;
        }

        // PlayerController is a singleton that outlives this UI. Removing the handler stops it
        // from keeping this object reachable and from calling SetCharacterButtonVisibility on
        // disposed buttons.
        PlayerController.Instance.InputCharacterChanged -= PlayerController_InputCharacterChanged;
        
        if (WimbleButton != null)
        {
          WimbleButton.Dispose();
          WimbleButton = null;
        }

        if (_activeLevelMenu != null)
        {
          // Each handler is removed before the menu is disposed, so nothing raised during or after
          // its disposal reaches this object.
          _activeLevelMenu.SkipRequested -= _activeLevelMenu_SkipRequested;
          _activeLevelMenu.OptionsRequested -= _activeLevelMenu_OptionsRequested;
          _activeLevelMenu.HomeRequested -= _activeLevelMenu_HomeRequested;
          _activeLevelMenu.Closed -= Menu_Closed;
          _activeLevelMenu.Dispose();
          _activeLevelMenu = null;
        }

        if (_optionsMenu != null)
        {
          _optionsMenu.Closed -= Menu_Closed;
          _optionsMenu.Dispose();
          _optionsMenu = null;
        }

        if (this.LevelPresenter != null)
        {
          this.LevelPresenter.Dispose();
          this.LevelPresenter = null;
        }

        if (_gameSettings != null)
        {
          // Removes the handler added in the constructor from the settings singleton, which would
          // otherwise keep this instance reachable.
          _gameSettings.TouchControlsChanged -= _gameSettings_TouchControlsChanged;

          _gameSettings = null;
        }
      }
    }
  }
}
