/*
 * Base class for non-interactive level scenes that show a level through a centred LevelPresenter
 * with player input disabled. Input releases are counted. From the second release on, if no
 * transition is running and CanSkip allows it, the scene marks itself as skipping and fades out
 * over 2 s. While a transition runs, the scene keeps updating and redrawing beneath it unless it
 * is skipping, in which case it stays on its last frame.
 */
using GalraLin;
using FenraTro;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalteroAudio;
using Render.Scenes.Transitions;
using Render.Scenes.UIs;
using System;
using World.Elements.Player;
using World.Maps;

namespace Render.Scenes
{
    public abstract class CutScene : LevelScene
    {
        #region Properties

        protected LevelPresenter LevelPresenter { get; private set; }

        public bool IsSkipping { get; private set; }

        protected int ClickCount { get; private set; }

        protected AnyInputListener AnyInputListener { get; private set; } = new AnyInputListener();
        public bool CanSkip { get; protected set; } = true;

        #endregion Properties

        #region Constructors

        public CutScene(ContentLoader contentLoader, Level level) : base(contentLoader, level)
        {
            Initialize();
        }

        /// <summary>
        /// Passes no level to the base, so LevelPainter may be null. Start uses ?. for this reason.
        /// </summary>
        public CutScene()
        {
            Initialize();
        }

        private void Initialize()
        {
            LevelPresenter = new LevelPresenter();
            LevelPresenter.HorizontalJustification = HorizontalJustification.Center;

            AnyInputListener.InputReleased += AnyInputListener_InputReleased;

            LevelPresenter.LevelPainter = LevelPainter;

            LayoutManager.CorePanel.AddChild(LevelPresenter);
        }

        #endregion Constructors

        #region Methods

        #region Event invokers

        private void AnyInputListener_InputReleased(object sender, EventArgs e)
        {
            if (!CanSkip)
                return;

            // The first release is only counted, so at least two releases are needed to skip.
            ClickCount++;
            if (ClickCount > 1 && CurrentTransition == null)
            {
                IsSkipping = true;
                TransitionOut();
            }
        }

        public void TransitionOut()
        {
            MusicFadeOutRequest.Raise(GlobalTimeSpans.MusicFadeOutTime);

            var transition = new FadeTransition();
            StartTransition(transition, new TimeSpan(0, 0, 0, 0, 2000), TransitionKind.Out, Color.Black);
        }

        #endregion Event invokers

        public override void Start()
        {
            PlayerController.Instance.IsInputEnabled = false;
            LevelPainter?.Initialize();

            OnSceneRenderTargetRebuilt();
        }

        public override void UpdateTransition(GameTime gameTime)
        {
            base.UpdateTransition(gameTime);
            // Without a skip, the cut scene keeps animating under the transition.
            if (!IsSkipping)
                base.UpdateScene(gameTime);
        }

        public override void UpdateScene(GameTime gameTime)
        {
            base.UpdateScene(gameTime);
            AnyInputListener.Update();
        }

        protected override void OnDrawTransition()
        {
            base.OnDrawTransition();

            if (!IsSkipping)
                ForceDrawScene();
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (AnyInputListener != null)
            {
                AnyInputListener.InputReleased -= AnyInputListener_InputReleased;
                AnyInputListener = null;
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #endregion Methods
    }
}
