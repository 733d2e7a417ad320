/*
 * Base for victory scenes. The constructor takes the level's background colour as clear colour,
 * creates the point-tile transition and the offset and alpha animators, and adds a level presenter
 * to the core layout panel. Start freezes the level (flows, world publishers, tile animations,
 * tile and overlay drawing, player input) and runs a two-second transition, from the last
 * completed objective's tile when one exists. While it runs, its drawing-begun handler draws the
 * tile background and its drawing-finished handler draws the level. Once it ends, the background
 * is placed behind the presenter; each update then pushes offset and alpha to the painter, and
 * completing the alpha fade opens level selection.
 */
namespace Render.Scenes.VictoryScenes
{
    using GalraLin;
    using global::Layout;
    using LevelSelection;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using TalteroAudio;
    using System;
    using Transitions;
    using UIs;
    using VisualCore;
    using Events;
    using World.Elements;
    using World.Elements.Events;
    using World.Elements.Player;
    using GalraLin.Kinds;

    /// <summary>
    /// A victory scene is an abstract base class that has a number of default behaviors related to the
    /// transitioning of one scene to another via the use of a PointTileTransition
    /// </summary>
    public abstract class VictoryScene : LevelFinishScene
    {
        private TileBackground _tileBackground;
        private LevelPresenter _levelPresenter;

        public VictoryScene(LevelScene levelScene, LevelGroupCollection levelGroupCollection) : base(levelScene, levelGroupCollection)
        {
            // Used only until Start, which switches the clear colour to black.
            this.ClearColor = this.LevelPainter.BackgroundColor;

            VictoryTransitionIn = new PointTileTransition();
            VictoryTransitionIn.TransitionDrawingBegun += VictoryTransitionIn_TransitionDrawingBegun;
            VictoryTransitionIn.TransitionDrawingFinished += VictoryTransitionIn_TransitionDrawingFinished;

            LevelPixelOffset = new PointToPointOverTime();
            AlphaOverTime = new FloatOverTime(1);
            // Unsubscribed in Dispose; derived scenes start this fade to finish the scene.
            AlphaOverTime.Completed += AlphaOverTime_Completed;

            _levelPresenter = new LevelPresenter();
            _levelPresenter.HorizontalJustification = HorizontalJustification.Center;
            _levelPresenter.LevelPainter = this.LevelPainter;

            _tileBackground = new TileBackground();
            _tileBackground.IsClickable = false;

            LayoutManager.CorePanel.AddChild(_levelPresenter);

            this.OnSceneRenderTargetRebuilt();
        }

        /// <summary>
        /// The hook for when the current scene is made active.
        /// At this point, it is possible to call some additional set-up for the active level
        /// </summary>
        public override void Start()
        {
            // Called before tile and overlay drawing are switched off on the painter.
            this.ForceDrawScene();
            this.ClearColor = Color.Black;
            this.LevelPainter.IsDrawingTiles = false;
            this.LevelPainter.IsDrawingOverlays = false;
            this.LevelPainter.PaintableLevel.Level.DestroyFlows();
            this.LevelPainter.PaintableLevel.EndWorldPublishers();
            this.LevelPainter.PaintableLevel.StopTileAnimations();
            this.LevelPainter.PaintableCollection.TintAll(Color.White);
            UpdateCycleCompletedEventArgs.Raise();

            var lastCompleted = this.LevelPainter.PaintableLevel.Level.LastCompletedObjective;
            // Without a last completed objective, StartTile keeps whatever value the transition
            // already has.
            if (lastCompleted != null)
            {
                this.VictoryTransitionIn.StartTile = lastCompleted.MapLocation;
            }
            // Input stays disabled here; nothing in this class turns it back on.
            PlayerController.Instance.IsInputEnabled = false;
            this.StartTransition(this.VictoryTransitionIn, new TimeSpan(0, 0, 2), TransitionKind.Out, _tileBackground.BackgroundColor);

            // The background is measured and arranged to the render target bounds so it fills them
            // when the transition's drawing handler draws it.
            _tileBackground.Measure();
            _tileBackground.Arrange(this.RenderTarget.Bounds);
        }

        /// <summary>
        /// The menu has to be shown first so the following calls act on it: it completes the
        /// current level and flies in from the north.
        /// </summary>
        private void AlphaOverTime_Completed(object sender, EventArgs e)
        {
            this.ShowLevelSelectionMenu();
            this.LevelSelectionMenu.CompleteCurrentLevel(true);
            this.LevelSelectionMenu.FlyIn(Direction.North);
        }

        private void VictoryTransitionIn_TransitionDrawingBegun(object sender, EventArgs e)
        {
            // The background is drawn with point-clamp sampling, while the level in the other
            // handler uses the default sampler.
            RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, null);
            _tileBackground.Draw();
            RenderUtilities.SpriteBatch.End();
        }

        private void VictoryTransitionIn_TransitionDrawingFinished(object sender, EventArgs e)
        {
            RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
            this.LevelPainter.Draw();
            RenderUtilities.SpriteBatch.End();
        }

        /// <summary>
        /// When overridden in a derived class, allows for that class to make updates to the game state.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void UpdateScene(GameTime gameTime)
        {
            // The base update runs first, then both animators advance and their current values are
            // copied onto the painter each frame.
            base.UpdateScene(gameTime);

            LevelPixelOffset.Update(gameTime);
            AlphaOverTime.Update(gameTime);
            this.LevelPainter.PixelOffset = LevelPixelOffset.CurrentLocation;
            this.LevelPainter.Alpha = AlphaOverTime.CurrentLocation;
        }

        /// <param name="oldTransition">The current Transition object.</param>
        protected override void OnTransitionEnded(Transition oldTransition)
        {
            // Only the victory transition's end is handled; any other ending transition is
            // ignored.
            if (oldTransition == this.VictoryTransitionIn)
            {
                // Inserting at index 0 puts the background before the level presenter among the
                // core panel's children.
                LayoutManager.CorePanel.InsertChild(_tileBackground, 0);
                _tileBackground.ScrollSpeed = TileBackground.StandardScrollSpeed;
                _levelPresenter.HorizontalJustification = HorizontalJustification.Right;
            }
        }

        protected PointToPointOverTime LevelPixelOffset { get; private set; }

        protected FloatOverTime AlphaOverTime { get; private set; }

        protected PointTileTransition VictoryTransitionIn { get; private set; }

        public override SceneType SceneType
        {
            get { return SceneType.Victory; }
        }

        /// <summary>
        /// Clean-up happens only when disposing is true; the offset animator is just released,
        /// while the alpha animator's Completed handler is removed first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_tileBackground != null)
                {
                    _tileBackground.Dispose();
                    _tileBackground = null;
                }

                if (this.VictoryTransitionIn != null)
                {
                    this.VictoryTransitionIn.Dispose();
                    this.VictoryTransitionIn = null;
                }

                if (this.LevelPixelOffset != null)
                {
                    this.LevelPixelOffset = null;
                }

                if (this.AlphaOverTime != null)
                {
                    this.AlphaOverTime.Completed -= AlphaOverTime_Completed;
                    this.AlphaOverTime = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
