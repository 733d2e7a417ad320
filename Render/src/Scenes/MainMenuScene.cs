/*
 * Runs the main menu scene: a tile background and a centered container that swaps between the
 * title menu, an options panel built on first use, and the level selection menu. Events from those
 * menus and from the level group collection drive the swaps, and each swap arranges the layout and
 * then moves button focus. Leaving the menu starts an outgoing swipe transition with a music fade.
 * When that transition ends, OnTransitionEnded picks the next scene: the intro when forced or
 * requested, otherwise the current level. Dispose removes the subscriptions it made and disposes
 * each child.
 */
using System;
using GalraLin;
using GalraLin.Kinds;
using Layout;
using Microsoft.Xna.Framework;
using TalteroAudio;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using Render.Scenes.UIs;
using Render.Settings;

namespace Render.Scenes
{
    public class MainMenuScene : Scene
    {
        /// <summary>
        /// True while the level selection menu is in the container; OnSceneRenderTargetRebuilt
        /// checks it to decide whether to refresh the completed-state markers.
        /// </summary>
        private bool _isShowingLevelSelection;

        private LevelGroupCollection _levelGroupCollection;
        private TileBackground _tileBackground;
        private TitleScreenMenu _titleScreenMenu;
        private OptionsMenu _optionsMenu;
        private LevelSelectionMenu _levelSelectionMenu;
        private BasicPanel _menuContainer;

        public override SceneType SceneType => SceneType.MainMenu;

        /// <summary>
        /// Read when the outgoing transition ends, and only Intro changes the outcome there; any
        /// other value, including this Level default, leads to the current level.
        /// </summary>
        private SceneType _nextScene = SceneType.Level;

        public MainMenuScene(LevelGroupCollection levelGroupCollection, SceneType previousSceneType)
        {
            _levelGroupCollection = levelGroupCollection;
            _levelGroupCollection.NewSceneRequested += LevelGroupCollection_NewSceneRequested;
            this.ClearColor = Color.Black;
            _levelSelectionMenu = new LevelSelectionMenu(levelGroupCollection, true);
            _levelSelectionMenu.Closed += LevelSelectionMenu_Closed;

            _tileBackground = new TileBackground
            {
                IsClickable = false
            };
            LayoutManager.CorePanel.AddChild(_tileBackground);

            _menuContainer = new BasicPanel()
            {
                HorizontalJustification = HorizontalJustification.Center,
                VerticalJustification = VerticalJustification.Center
            };

            _titleScreenMenu = new TitleScreenMenu(_levelGroupCollection);
            _titleScreenMenu.VerticalJustification = VerticalJustification.Center;
            _titleScreenMenu.HorizontalJustification = HorizontalJustification.Center;
            _menuContainer.AddChild(_titleScreenMenu);

            LayoutManager.CorePanel.AddChild(_menuContainer);
            _titleScreenMenu.ExitRequested += _titleScreenMenu_ExitRequested;
            _titleScreenMenu.OptionsRequested += _titleScreenMenu_OptionsRequested;
            _titleScreenMenu.ResumeRequested += _titleScreenMenu_ResumeRequested;
            _titleScreenMenu.LevelSelectRequested += _titleScreenMenu_LevelSelectRequested;

            // Coming back from a level opens straight on level selection; any other origin shows
            // the title menu, and the second Raise flag is true only when the previous scene was
            // the title.
            if (previousSceneType == SceneType.Level)
            {
                this.ShowLevelSelectScreen();
            }
            else
            {
                MenuShownStateChangedEventArgs.Raise(true, previousSceneType == SceneType.Title);
                LayoutManager.Arrange();
                ButtonNavigator.Instance.Focus(_titleScreenMenu.ResumeNavigationNode);
            }

            // Runs the rebuilt-target hook once at construction, so with level selection showing,
            // ShowCompletedStates is called a second time.
            this.OnSceneRenderTargetRebuilt();
        }

        public override void Start()
        {
            // Draws the scene once before the 500 ms fade-in from white begins.
            this.Draw();

            var transition = new FadeTransition();
            StartTransition(transition, new TimeSpan(0, 0, 0, 0, 500), TransitionKind.In, Color.White);
        }

        public override void UpdateScene(GameTime gameTime)
        {
            base.UpdateScene(gameTime);
        }

        private void BeginTransitionToNewScene()
        {
            var transition = new SwipeTileTransition();
            StartTransition(transition, GlobalTimeSpans.SwipeTransitionTime, TransitionKind.Out, Color.Black);
            MusicFadeOutRequest.Raise(GlobalTimeSpans.SwipeTransitionTime);
            // Turns off clicks on the whole core panel so no menu reacts during the swipe; the Out
            // branch of OnTransitionEnded finishes the exit.
            LayoutManager.CorePanel.IsClickable = false;
        }

        /// <summary>
        /// Sets the flag before the swap, arranges before refreshing completed states, then focuses
        /// the level button group's navigation region.
        /// </summary>
        private void ShowLevelSelectScreen()
        {
            _isShowingLevelSelection = true;
            HideMainMenu();
            _menuContainer.AddChild(_levelSelectionMenu);
            LayoutManager.Arrange();
            _levelSelectionMenu.ShowCompletedStates();
            ButtonNavigator.Instance.Focus(_levelSelectionMenu.LevelSelectButtonGroup.ButtonNavigationRegion);
        }

        private void HideMainMenu()
        {
            MenuShownStateChangedEventArgs.Raise(false, false);
            _menuContainer.RemoveChild(_titleScreenMenu);
        }

        private void ShowMainMenu()
        {
            MenuShownStateChangedEventArgs.Raise(true,  false);
            _menuContainer.AddChild(_titleScreenMenu);
        }

        private void _titleScreenMenu_ResumeRequested(object sender, EventArgs e)
        {
            // Keeps _nextScene as it stands, Level unless set otherwise, so resuming normally
            // starts the current level.
            MenuShownStateChangedEventArgs.Raise(false, false);
            ButtonNavigator.Instance.UnFocus(false);
            BeginTransitionToNewScene();
        }

        /// <summary>
        /// Takes the same exit path as resume but records the requested scene type first.
        /// </summary>
        private void LevelGroupCollection_NewSceneRequested(object sender, SceneType e)
        {
            MenuShownStateChangedEventArgs.Raise(false, false);
            ButtonNavigator.Instance.UnFocus(false);
            _nextScene = e;
            BeginTransitionToNewScene();
        }

        private void _titleScreenMenu_OptionsRequested(object sender, EventArgs e)
        {
            // The options menu is built on the first request and reused after that. The
            // touch-controls subscription is made only here, which is why Dispose removes it only
            // when the menu exists.
            if (_optionsMenu == null)
            {
                _optionsMenu = new OptionsMenu();
                _optionsMenu.HorizontalJustification = HorizontalJustification.Left;
                _optionsMenu.VerticalJustification = VerticalJustification.Top;
                _optionsMenu.Closed += OptionsMenu_Closed;
                GameSettings.Instance.TouchControlsChanged += _gameSettings_TouchControlsChanged;
            }

            HideMainMenu();
            _menuContainer.AddChild(_optionsMenu);
            LayoutManager.Arrange();
            // Focus goes to the node south of the cancel button rather than to cancel itself.
            ButtonNavigator.Instance.Focus(_optionsMenu.CancelButtonNavigationNode.Travel(Direction.South));
        }

        private void OptionsMenu_Closed(object sender, EventArgs e)
        {
            _menuContainer.RemoveChild(_optionsMenu);
            ShowMainMenu();
            LayoutManager.Arrange();
            // Returning from options puts focus back on the title menu's options entry.
            ButtonNavigator.Instance.Focus(_titleScreenMenu.OptionNavigationNode);
        }

        private void _titleScreenMenu_LevelSelectRequested(object sender, EventArgs e)
        {
            this.ShowLevelSelectScreen();
        }

        private void LevelSelectionMenu_Closed(object sender, EventArgs e)
        {
            _isShowingLevelSelection = false;
            _menuContainer.RemoveChild(_levelSelectionMenu);
            ShowMainMenu();
            LayoutManager.Arrange();
            ButtonNavigator.Instance.Focus(_titleScreenMenu.LevelSelectNavigationNode);
        }

        private void _gameSettings_TouchControlsChanged(object sender, EventArgs e)
        {
            // A touch-controls change only invalidates the layout; focus is left as it is.
            LayoutManager.Invalidate();
        }

        private void _titleScreenMenu_ExitRequested(object sender, EventArgs e)
        {
            // Exit skips the swipe transition and requests the exit scene at once.
            this.RequestNewScene(SceneType.ExitGame);
        }

        protected override void OnSceneRenderTargetRebuilt()
        {
            base.OnSceneRenderTargetRebuilt();
            if (_isShowingLevelSelection)
            {
                // The null-conditional skips the refresh when the field is null.
                _levelSelectionMenu?.ShowCompletedStates();
            }
        }

        protected override void OnTransitionEnded(Transition oldTransition)
        {
            // Disposes the finished transition, then branches on whether it was fading in or
            // swiping out.
            oldTransition.Dispose();
            if (oldTransition.Kind == TransitionKind.In)
            {
                MusicCueRequest.Raise(MusicKind.Menu, false);
                // Once the fade-in ends, the menu music starts and the background scrolls at the
                // standard speed.
                _tileBackground.ScrollSpeed = TileBackground.StandardScrollSpeed;
            }
            else if (oldTransition.Kind == TransitionKind.Out)
            {
                // ForceShowIntro overrides whatever scene was requested.
                if (_levelGroupCollection.ForceShowIntro || _nextScene == SceneType.Intro)
                {
                    this.RequestNewScene(SceneType.Intro);
                }
                else
                {
                    // The second argument is true only when the current level is the last unlocked
                    // one. For example, picking the newest unlocked level passes true, and
                    // replaying an earlier level passes false.
                    LevelRequestedStartEventArgs.Raise(_levelGroupCollection.CurrentLevel, _levelSelectionMenu.LastUnlockedLevel == _levelGroupCollection.CurrentLevel);
                    this.RequestNewScene(SceneType.Level);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_levelGroupCollection != null)
                {
                    // The collection comes from outside this scene, so the handler is removed
                    // before the field is cleared and the collection no longer calls back into it.
                    _levelGroupCollection.NewSceneRequested -= LevelGroupCollection_NewSceneRequested;
                    _levelGroupCollection = null;
                }

                if (_tileBackground != null)
                {
                    _tileBackground.Dispose();
                    _tileBackground = null;
                }

                if (_titleScreenMenu != null)
                {
                    _titleScreenMenu.ExitRequested -= _titleScreenMenu_ExitRequested;
                    _titleScreenMenu.OptionsRequested -= _titleScreenMenu_OptionsRequested;
                    _titleScreenMenu.ResumeRequested -= _titleScreenMenu_ResumeRequested;
                    _titleScreenMenu.Dispose();
                    _titleScreenMenu = null;
                }

                if (_optionsMenu != null)
                {
                    // This settings subscription was made together with creating the options menu,
                    // so it is removed in the same block.
                    GameSettings.Instance.TouchControlsChanged -= _gameSettings_TouchControlsChanged;
                    _optionsMenu.Closed -= OptionsMenu_Closed;
                    _optionsMenu.Dispose();
                    _optionsMenu = null;
                }

                if (_levelSelectionMenu != null)
                {
                    _levelSelectionMenu.Closed -= LevelSelectionMenu_Closed;
                    _levelSelectionMenu.Dispose();
                    _levelSelectionMenu = null;
                }

                if (_menuContainer != null)
                {
                    _menuContainer.Dispose();
                    _menuContainer = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
