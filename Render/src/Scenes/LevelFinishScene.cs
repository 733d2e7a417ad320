/*
 * Ends a level on a copy of the finished level's picture and lets subclasses open the level list.
 * A level choice from the level group starts the menu's own fade-out, and only that transition's
 * completion asks for the Level scene, so the switch waits for the fade. Closing the menu instead
 * goes straight to the main menu. The flag set when the menu is shown is what ties the menu's
 * completed marks to render-target rebuilds. Dispose unhooks the menu, its transition and the
 * passed-in level group.
 */
using GalraLin;
using Layout;
using TalteroAudio;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using Render.Scenes.UIs;
using System;
using World.Elements.Player;
using World.Maps;

namespace Render.Scenes
{
    /// <summary>
    /// Scene shown after a level. It copies the level's painter and can show level selection;
    /// choosing a level fades out to a level scene, and closing the menu goes to the main menu.
    /// </summary>
    public abstract class LevelFinishScene : LevelScene
    {
        #region Fields

        private bool _isShowingLevelSelectionMenu;

        #endregion Fields

        #region Properties

        protected LevelGroupCollection LevelGroupCollection { get; set; }

        protected LevelSelectionMenu LevelSelectionMenu { get; set; }

        #endregion Properties

        #region Constructors

        public LevelFinishScene(LevelScene levelScene, LevelGroupCollection levelGroupCollection)
        {
            // The base constructor here gets no level, so this copy of the previous scene's
            // painter is the only source of what this scene draws.
            LevelPainter = new LevelPainter(levelScene.LevelPainter);

            // The copied painter must listen itself to show particles and paintables made after
            // the copy.
            LevelPainter.ParticleManager.IsListeningForParticleCues = true;
            LevelPainter.PaintableCollection.IsListeningForCreatedPaintables = true;

            LevelGroupCollection = levelGroupCollection;
            LevelGroupCollection.NewSceneRequested += LevelGroupCollection_NewSceneRequested;
            LevelSelectionMenu = new LevelSelectionMenu(levelGroupCollection, false);
            // The menu owns this transition; this scene only listens for its end to change scenes.
            LevelSelectionMenu.FadeOutToLevelTransition.TransitionCompleted += FadeOutToLevelTransition_TransitionCompleted;
            LevelSelectionMenu.Closed += LevelSelectionMenu_Closed;
        }

        #endregion Constructors

        #region Methods

        protected void ShowLevelSelectionMenu()
        {
            LayoutManager.CorePanel.AddChild(LevelSelectionMenu);
            _isShowingLevelSelectionMenu = true;
            // Focus goes to the level buttons' navigation region, so button navigation starts on
            // the level list.
            ButtonNavigator.Instance.Focus(LevelSelectionMenu.LevelSelectButtonGroup.ButtonNavigationRegion);
        }

        #region Event Invokers

        private void FadeOutToLevelTransition_TransitionCompleted(object sender, EventArgs e)
        {
            RequestNewScene(SceneType.Level);
        }

        private void LevelSelectionMenu_Closed(object sender, EventArgs e)
        {
            // Both exits drop focus and hide the completed marks before the scene changes.
            ButtonNavigator.Instance.UnFocus(false);
            LevelSelectionMenu.HideCompletedStates();
            RequestNewScene(SceneType.MainMenu);
        }

        private void LevelGroupCollection_NewSceneRequested(object sender, SceneType e)
        {
            ButtonNavigator.Instance.UnFocus(false);
            LevelSelectionMenu.HideCompletedStates();

            MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(1.0));

            // ClearColor is passed so the fade-out ends in this scene's own clear color rather
            // than a fixed black.
            StartTransition(LevelSelectionMenu.FadeOutToLevelTransition, GlobalTimeSpans.ToNextLevelTransitionTime, TransitionKind.Out, ClearColor);
        }

        #endregion Event Invokers

        /// <summary>
        /// The completed-state marks must be rebuilt with the render target, but only once the menu
        /// is shown.
        /// </summary>
        protected override void OnSceneRenderTargetRebuilt()
        {
            base.OnSceneRenderTargetRebuilt();

            // Until the menu is shown, a rebuild adds no marks.
            if (_isShowingLevelSelectionMenu)
                LevelSelectionMenu?.ShowCompletedStates();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Handlers are unhooked only on managed disposal; base disposal runs in both cases.
            if (disposing)
            {
                if (LevelSelectionMenu != null)
                {
                    LevelSelectionMenu.Closed -= LevelSelectionMenu_Closed;
                    LevelSelectionMenu.FadeOutToLevelTransition.TransitionCompleted -= FadeOutToLevelTransition_TransitionCompleted;
                    LevelSelectionMenu.Dispose();
                    LevelSelectionMenu = null;
                }

                if (LevelGroupCollection != null)
                {
                    LevelGroupCollection.NewSceneRequested -= LevelGroupCollection_NewSceneRequested;
                    LevelGroupCollection = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #endregion Methods
    }
}
