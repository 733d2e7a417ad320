/*
 * Runs a playable level from intro to exit. Start queues the level's actors, and UpdateScene
 * reveals them one by one with a hop. TransitionAfterIntro then opens the full level behind a tile
 * transition. OnTransitionEnded is the hub where input, UI, pause, undo lock and music are
 * switched on or off. _activeSceneState, set by the home, skip and reset handlers before an Out
 * transition, picks what happens when that transition ends: reset and play again, go to the Skip
 * scene, or go to the main menu. Level completion, objective failure and undo arrive as events and
 * drive the failure spotlight, the music cues and the Victory scene.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Kinds;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalteroAudio;
using Render.Actors;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using Render.Scenes.Transitions;
using Render.Scenes.UIs;
using System;
using System.Collections.Generic;
using System.Linq;
using VisualCore;
using World.Elements;
using World.Elements.Events;
using World.Elements.Player;
using World.Maps;
using World.Undo;

namespace Render.Scenes
{
    public class ActiveLevelScene : LevelScene
    {
        #region Fields

        /// <summary>
        /// Gap between one intro actor appearing and the next.
        /// </summary>
        private TimeSpan _introElementTime = new TimeSpan(0, 0, 0, 0, 110);
        /// <summary>
        /// Pause after the last intro actor appears, before TransitionAfterIntro runs.
        /// </summary>
        private TimeSpan _introFinishedDelay = new TimeSpan(0, 0, 0, 0, 850);
        /// <summary>
        /// Idle time after the level opens, a reset or an undo before the objective reminder is
        /// raised.
        /// </summary>
        private TimeSpan _timeTilShowObjectives = new TimeSpan(0, 0, 0, 0, 2500);
        /// <summary>
        /// Set by the home, skip and reset handlers, and reset to Normal when an In transition
        /// ends. OnTransitionEnded reads it to choose the next step.
        /// </summary>
        private ActiveSceneState _activeSceneState;
        private ResetController _resetController;

        /// <summary>
        /// Queue of actors still to be revealed during the intro, taken from the front.
        /// </summary>
        private List<Actor> _introPaintablesToAdd = new List<Actor>();
        private bool _paintIntroPaintables;
        /// <summary>
        /// Counts down to the objective reminder. It only runs while it is above zero and the intro
        /// is not painting.
        /// </summary>
        private TimeSpan _timeTilShowObjectivesRemaining;
        private TimeSpan _introElementTimeRemaining;

        /// <summary>
        /// Non-null only while a failed objective is being highlighted. OnTransitionEnded (Out),
        /// UndoFinished and Dispose each dispose it and set it back to null.
        /// </summary>
        private Spotlight _failedObjectiveSpotlight;

        #endregion Fields

        #region Properties

        public ActiveLevelUI ActiveLevelUI { get; private set; }

        public override SceneType SceneType => SceneType.Level;

        #endregion Properties

        #region Constructors

        public ActiveLevelScene(ContentLoader contentLoader, Level level, LevelGroupCollection levelGroupCollection) : base(contentLoader, level)
        {
            ClearColor = Color.Black;

            // Removed again on completion, skip, home and dispose, so the Victory path runs at
            // most once and never after leaving by another route.
            LevelPainter.PaintableLevel.Level.LevelCompleted += Level_LevelCompleted;


            // A quarter of 2500 ms, which is 625 ms. OnTransitionEnded replaces it with the full
            // 2500 ms when the level opens.
            _timeTilShowObjectivesRemaining = TimeSpan.FromSeconds(_timeTilShowObjectives.TotalSeconds / 4.0);

            _resetController = ResetController.Instance;
            _resetController.ResetRequested += ResetController_ResetRequested;
            _resetController.SkipRequested += ResetController_SkipRequested;

            ActiveLevelUI = new ActiveLevelUI(levelGroupCollection, levelGroupCollection.CurrentLevel.GameUIBehavior);
            ActiveLevelUI.LevelPresenter.LevelPainter = LevelPainter;
            ActiveLevelUI.HomeRequested += ActiveLevelUI_HomeRequested;
            ActiveLevelUI.MenuOpened += ActiveLevelUI_MenuOpened;
            ActiveLevelUI.MenuClosed += ActiveLevelUI_MenuClosed;

            OnSceneRenderTargetRebuilt();

            EventAggregator.Subscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
            EventAggregator.Subscribe<ObjectiveFailingEventArgs>(ObjectiveFailing);
            EventAggregator.Subscribe<ObjectiveFailedEventArgs>(ObjectiveFailed);
            EventAggregator.Subscribe<UndoFinishedEventArgs>(UndoFinished);
            EventAggregator.Subscribe<ShowObjectiveReminderChangedEventArgs>(ShowObjectiveReminderChanged);
        }

        /// <summary>
        /// Hiding the reminder restarts the full 2500 ms countdown, so it shows again after another
        /// idle period.
        /// </summary>
        private void ShowObjectiveReminderChanged(ShowObjectiveReminderChangedEventArgs e)
        {
            if (!e.ShowObjectives)
                _timeTilShowObjectivesRemaining = _timeTilShowObjectives;
        }

        #endregion Constructors

        #region Methods

        public override void Start()
        {
            ActiveLevelUI.HideInterface();
            PlayerController.Instance.IsInputEnabled = false;

            // An empty override list makes the painter show only the actors that UpdateScene adds
            // one by one. Tiles are also hidden until the transition.
            LevelPainter.PaintableCollectionOverride = new List<PaintableObject>();
            LevelPainter.IsDrawingTiles = false;

            // The order of these calls is the reveal order: Veltatia, nests, eggs, food, fans, key
            // blocks, then locks.
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<VeltatiaActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<NestActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<EggActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<FoodActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<FanActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<KeyBlockActor>());
            _introPaintablesToAdd.AddRange(LevelPainter.PaintableCollection.Paintables.OfType<LockActor>());

            _introElementTimeRemaining = _introElementTime;

            _paintIntroPaintables = true;
            // While paused, the painter does not update the actors. The loop in UpdateScene
            // updates the revealed actors itself so their hops still play.
            LevelPainter.IsPaused = true;
        }

        public override void UpdateScene(GameTime gameTime)
        {
            base.UpdateScene(gameTime);

            ActiveLevelUI.Update(gameTime);

            if (_failedObjectiveSpotlight != null)
                _failedObjectiveSpotlight.Update(gameTime);

            if (_paintIntroPaintables)
            {
                // Reveal timing for n actors: the first appears after 110 ms and each next one 110
                // ms later, then 850 ms pass. With 7 actors, TransitionAfterIntro runs at 7 × 110
                // + 850 = 1620 ms.
                _introElementTimeRemaining -= gameTime.ElapsedGameTime;
                if (_introElementTimeRemaining <= TimeSpan.Zero)
                {
                    if (_introPaintablesToAdd.Count == 0)
                    {
                        TransitionAfterIntro();
                    }
                    else
                    {
                        _introElementTimeRemaining = _introElementTime;
                        var actorToAdd = _introPaintablesToAdd.First();
                        actorToAdd.Hop(Direction.None);
                        LevelPainter.PaintableCollectionOverride.Add(actorToAdd);
                        _introPaintablesToAdd.RemoveAt(0);

                        // Re-sorted after every addition so actors lower on screen draw over those
                        // above them.
                        LevelPainter.PaintableCollectionOverride.Sort(PaintableYPositionComparer.Instance);

                        if (_introPaintablesToAdd.Count == 0)
                        {
                            _introElementTimeRemaining = _introFinishedDelay;
                        }
                    }
                }
                for (var i = 0; i < LevelPainter.PaintableCollectionOverride.Count; i++)
                {
                    LevelPainter.PaintableCollectionOverride[i].Update(gameTime);
                }
            }
            else if (_timeTilShowObjectivesRemaining > TimeSpan.Zero)
            {
                _timeTilShowObjectivesRemaining -= gameTime.ElapsedGameTime;
                if (_timeTilShowObjectivesRemaining <= TimeSpan.Zero)
                {
                    ShowObjectiveReminderChangedEventArgs.Raise(true);
                }
            }
        }

        private void TransitionAfterIntro()
        {
            ClearColor = LevelPainter.BackgroundColor;

            // The intro state is turned off only briefly. Draw then renders the complete level
            // with tiles and the full sorted collection, which the transition reveals. The intro
            // state is restored afterwards so only the intro actors paint on top while the
            // transition runs.
            LevelPainter.IsPaused = true;
            _paintIntroPaintables = false;
            LevelPainter.IsDrawingTiles = true;

            var oldCollection = LevelPainter.PaintableCollectionOverride;
            LevelPainter.PaintableCollectionOverride = null;

            LevelPainter.PaintableCollection.Sort();

            Draw();

            _paintIntroPaintables = true;
            LevelPainter.IsDrawingTiles = false;
            LevelPainter.PaintableCollectionOverride = oldCollection;

            var transition = new PointTileTransition();
            // The reveal starts from the first Veltatia, else from the first food. If neither
            // exists, StartTile keeps its default.
            var levelElementToStartTransitionAt = LevelPainter.Level.Elements.Where(t => t.Category == GameObjectKind.Veltatia).FirstOrDefault();
            if (levelElementToStartTransitionAt == null)
                levelElementToStartTransitionAt = LevelPainter.Level.Elements.Where(t => t.Category == GameObjectKind.Food).FirstOrDefault();

            if (levelElementToStartTransitionAt != null)
                transition.StartTile = levelElementToStartTransitionAt.MapLocation;
            StartTransition(transition, new TimeSpan(0, 0, 2), TransitionKind.In, Color.Black);
            // Subscribed after StartTransition. OnTransitionEnded removes this subscription when
            // the In transition ends.
            transition.TransitionDrawingBegun += Transition_TransitionDrawingBegun;
        }

        private void Transition_TransitionDrawingBegun(object sender, EventArgs e)
        {
            // Once the intro state is cleared, the transition draws without the overlay.
            if (_paintIntroPaintables)
            {
                RenderUtilities.SpriteBatch.Begin(samplerState: SamplerState.PointClamp);
                LevelPainter.Draw();
                RenderUtilities.SpriteBatch.End();
            }
        }

        protected override void OnDrawSceneCompleted()
        {
            // After completion the scene is redrawn every time, so the finished board stays
            // current during the exit.
            if (LevelPainter.Level.IsLevelCompleted)
                ForceDrawScene();
            else
                base.OnDrawSceneCompleted();
        }

        private void Level_LevelCompleted(object sender, EventArgs e)
        {
            MusicFadeOutRequest.Raise(TimeSpan.FromSeconds(1.5));

            // The world publishers are ended and the handler is removed before the scene change,
            // so no further world events reach this scene.
            LevelPainter.PaintableLevel.EndWorldPublishers();

            LevelPainter.PaintableLevel.Level.LevelCompleted -= Level_LevelCompleted;

            RequestNewScene(SceneType.Victory);

            PlayerController.Instance.IsInputEnabled = false;
        }

        private void PlayerDestroyed(PlayerDestroyedEventArgs e)
        {
            // CleanUp destroys are not player deaths, so they get no cue.
            if (e.Reason != DestroyReason.CleanUp)
                MusicCueRequest.Raise(MusicKind.Crickets, false);
        }

        private void ShowSpotlight(Element element)
        {
            // The failing and failed events cast their objective with as. A non-Element objective
            // arrives as null and shows nothing.
            if (element == null)
                return;

            MusicFadeOutRequest.Raise(new TimeSpan(0, 0, 0, 0, 500));
            PlayerController.Instance.IsInputEnabled = false;

            var paintablesToSpotlight = new List<PaintableObject>();
            // The spotlight keeps every Veltatia actor and the objective's own actor visible. If
            // something has grabbed the objective, the grabber's actor and its tongue stay visible
            // too.
            paintablesToSpotlight.AddRange(LevelPainter.PaintableCollection.FindAll<VeltatiaActor>());

            paintablesToSpotlight.Add(element.VisualData as PaintableObject);

            if (element.Grabber != null)
            {
                var elementGrabberActor = element.Grabber.VisualData as GribActor;
                paintablesToSpotlight.Add(elementGrabberActor);
                paintablesToSpotlight.Add(elementGrabberActor.Tongue);
            }

            // Centred on the tile the element is moving to rather than where it was, over 500 ms.
            _failedObjectiveSpotlight = new Spotlight(this, element.MovingToMapLocation, Color.Black, new TimeSpan(0, 0, 0, 0, 500), paintablesToSpotlight);
        }

        private void ObjectiveFailing(ObjectiveFailingEventArgs e)
        {
            ShowSpotlight(e.Objective as Element);
        }

        private void ObjectiveFailed(ObjectiveFailedEventArgs e)
        {
            if (e.Reason != DestroyReason.CleanUp)
            {
                // If ObjectiveFailing already lit this objective, no second spotlight is created.
                // The cue still plays.
                if (_failedObjectiveSpotlight == null)
                    ShowSpotlight(e.Objective as Element);

                MusicCueRequest.Raise(MusicKind.Crickets, false);
            }
        }

        protected override void OnTransitionEnded(Transition oldTransition)
        {
            // Every In transition (the intro reveal or the reset reveal) ends with the level live
            // and state Normal, so the branch below starts the level music.
            if (oldTransition.Kind == TransitionKind.In)
            {
                PlayerController.Instance.IsInputEnabled = true;
                ActiveLevelUI.ShowInterface();
                LevelPainter.IsPaused = false;
                UndoMachine.IsUndoCommandLocked = false;
                MusicVolumeMultiplierChangeRequest.Raise(1.0f);

                _activeSceneState = ActiveSceneState.Normal;

                _timeTilShowObjectivesRemaining = _timeTilShowObjectives;

                // True only after the intro transition. Here the override and the extra draw hook
                // are dropped, and normal tile drawing resumes.
                if (_paintIntroPaintables)
                {
                    _paintIntroPaintables = false;
                    LevelPainter.PaintableCollectionOverride = null;
                    LevelPainter.IsDrawingTiles = true;

                    oldTransition.TransitionDrawingBegun -= Transition_TransitionDrawingBegun;
                }
            }
            else
            {
                // An Out transition has covered the screen, so any failure spotlight is no longer
                // needed.
                if (_failedObjectiveSpotlight != null)
                {
                    _failedObjectiveSpotlight.Dispose();
                    _failedObjectiveSpotlight = null;
                }
            }

            oldTransition.Dispose();
            if (_activeSceneState == ActiveSceneState.Normal)
            {
                MusicCueRequest.Raise(MusicKind.Level, false);
            }
            else if (_activeSceneState == ActiveSceneState.Resetting)
            {
                // Resetting: after the screen goes dark, the painter is rebuilt via Recyle and
                // drawn once. It is then revealed with a 750 ms In transition, whose end returns
                // the state to Normal.
                LevelPainter.Recyle();
                ForceDrawScene();

                var transition = new EvenOddTileTransition();
                StartTransition(transition, new TimeSpan(0, 0, 0, 0, 750), TransitionKind.In, Color.Black);
            }
            else if (_activeSceneState == ActiveSceneState.Skipping)
            {
                MusicCueRequest.Raise(MusicKind.Crickets, false);
                ClearColor = Color.Black;
                LevelPainter.PaintableLevel.Level.LevelCompleted -= Level_LevelCompleted;
                RequestNewScene(SceneType.Skip);
            }
            else if (_activeSceneState == ActiveSceneState.ReturnToMainMenu)
            {
                MusicCueRequest.Raise(MusicKind.Crickets, false);
                ClearColor = Color.Black;
                LevelPainter.PaintableLevel.Level.LevelCompleted -= Level_LevelCompleted;
                RequestNewScene(SceneType.MainMenu);
            }
        }

        /// <summary>
        /// Reverses MenuOpened: the game resumes, undo is unlocked and full music volume is
        /// restored.
        /// </summary>
        private void ActiveLevelUI_MenuClosed(object sender, EventArgs e)
        {
            MenuShownStateChangedEventArgs.Raise(false, false);
            MusicVolumeMultiplierChangeRequest.Raise(1.0f);
            LevelPainter.IsPaused = false;
            UndoMachine.IsUndoCommandLocked = false;
        }

        private void ActiveLevelUI_MenuOpened(object sender, EventArgs e)
        {
            MenuShownStateChangedEventArgs.Raise(true, false);
            // Pausing also makes ResetController_ResetRequested ignore resets while the menu is
            // open.
            LevelPainter.IsPaused = true;
            UndoMachine.IsUndoCommandLocked = true;
        }

        private void ActiveLevelUI_HomeRequested(object sender, EventArgs e)
        {
            // The current frame is drawn first, so the swipe covers an up-to-date image.
            ForceDrawScene();

            MusicVolumeMultiplierChangeRequest.Raise(1.0f);
            var transition = new SwipeTileTransition();
            StartTransition(transition, new TimeSpan(0, 0, 0, 0, 750), TransitionKind.Out, Color.Black);
            _activeSceneState = ActiveSceneState.ReturnToMainMenu;
        }

        private void ResetController_SkipRequested(object sender, EventArgs e)
        {
            // LevelCompletedEventArgs is raised for this level, but the Victory handler is
            // removed. The exit therefore goes through the Skip scene when the swipe ends.
            LevelCompletedEventArgs.Raise(LevelPainter.Level);

            LevelPainter.PaintableLevel.EndWorldPublishers();
            LevelPainter.PaintableLevel.Level.LevelCompleted -= Level_LevelCompleted;

            ForceDrawScene();

            MusicCueRequest.Raise(MusicKind.Crickets, false);
            var transition = new SwipeTileTransition();
            StartTransition(transition, GlobalTimeSpans.SwipeTransitionTime, TransitionKind.Out, Color.Black);
            _activeSceneState = ActiveSceneState.Skipping;
        }

        private void ResetController_ResetRequested(object sender, EventArgs e)
        {
            // Resets are ignored while paused, which covers the intro and the open menu.
            if (LevelPainter.IsPaused)
                return;

            // Only from Normal, so a second request during a reset, skip or home transition does
            // nothing.
            if (_activeSceneState == ActiveSceneState.Normal)
            {
                var transition = new EvenOddTileTransition();
                StartTransition(transition, new TimeSpan(0, 0, 0, 0, 750), TransitionKind.Out, Color.Black);
                _activeSceneState = ActiveSceneState.Resetting;

                ClearColor = LevelPainter.BackgroundColor;
            }
        }

        private void UndoFinished(UndoFinishedEventArgs e)
        {
            // An undo closes any failure highlight and restarts the reminder countdown and the
            // level music.
            if (_failedObjectiveSpotlight != null)
            {
                _failedObjectiveSpotlight.Dispose();
                _failedObjectiveSpotlight = null;
            }

            _timeTilShowObjectivesRemaining = _timeTilShowObjectives;

            MusicCueRequest.Raise(MusicKind.Level, false);
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every release below is guarded and nulls its field, so a second Dispose call
                // skips it.
                if (LevelPainter != null && LevelPainter.PaintableLevel != null)
                {
                    LevelPainter.PaintableLevel.Level.LevelCompleted -= Level_LevelCompleted;
                }

                if (_resetController != null)
                {
                    _resetController.ResetRequested -= ResetController_ResetRequested;
                    _resetController.SkipRequested -= ResetController_SkipRequested;
                    _resetController = null;
                }

                if (_failedObjectiveSpotlight != null)
                {
                    _failedObjectiveSpotlight.Dispose();
                    _failedObjectiveSpotlight = null;
                }

                if (ActiveLevelUI != null)
                {
                    ActiveLevelUI.MenuOpened -= ActiveLevelUI_MenuOpened;
                    ActiveLevelUI.MenuClosed -= ActiveLevelUI_MenuClosed;
                    ActiveLevelUI.HomeRequested -= ActiveLevelUI_HomeRequested;
                    ActiveLevelUI.Dispose();
                    ActiveLevelUI = null;

                    // These unsubscriptions sit inside the ActiveLevelUI check, so they run only
                    // while ActiveLevelUI is still set.
                    EventAggregator.Unsubscribe<PlayerDestroyedEventArgs>(PlayerDestroyed);
                    EventAggregator.Unsubscribe<ObjectiveFailingEventArgs>(ObjectiveFailing);
                    EventAggregator.Unsubscribe<ObjectiveFailedEventArgs>(ObjectiveFailed);
                    EventAggregator.Unsubscribe<UndoFinishedEventArgs>(UndoFinished);
                    EventAggregator.Unsubscribe<ShowObjectiveReminderChangedEventArgs>(ShowObjectiveReminderChanged);
                }
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #endregion Methods
    }
}
