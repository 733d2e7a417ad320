using System;
using GalraLin.XML;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Render.Ads;
using Render.Scenes;
using Render.Scenes.LevelSelection;
using VisualCore;

namespace Render
{
    /// <summary>
    /// Runs the game for the host: builds the level groups and the scene manager, starts at the
    /// splash scene, updates and draws the scenes each frame, and raises Exit when the game asks to
    /// leave. GameSettings must be initialized first.
    /// </summary>
    public class TestRenderer
    {
        private LevelGroupCollection _levelGroupCollection;
        private SceneManager _sceneManager;

        public event EventHandler Exit;

        /// <summary>
        /// The ad controller set up in AdDisplayController gets the scene manager here.
        /// </summary>
        public void Initialize(ContentManager contentManager, IXMLLoader xmlLoader)
        {
            _levelGroupCollection = new LevelGroupCollection(xmlLoader);
            _sceneManager = new SceneManager(contentManager, _levelGroupCollection, xmlLoader);
            _sceneManager.GameExitRequested += SceneManager_GameExitRequested;
            AdDisplayController.Instance.AdController?.Initialize(_sceneManager);
        }

        /// <summary>
        /// Needs RenderUtilities.DisplayChanged to have run, since a scene builds its render target
        /// from it. Splash is the only scene that can come first.
        /// </summary>
        public void Load()
        {
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            _sceneManager.SetScene(NewSceneRequestedArgs.Instance);
        }

        public void Update(GameTime gameTime)
        {
            RenderUtilities.Update(gameTime);
            ButtonNavigator.Instance.Update(gameTime);
            _sceneManager.Update(gameTime);
        }

        /// <summary>
        /// The scene draws into its render target, which is then drawn to the back buffer scaled
        /// to the drawable area.
        /// </summary>
        public void Draw()
        {
            _sceneManager.Draw();

            var graphicsDevice = RenderUtilities.GraphicsDevice;
            graphicsDevice.SetRenderTarget(null);
            graphicsDevice.Clear(Color.Black);
            RenderUtilities.SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null);
            RenderUtilities.SpriteBatch.Draw(_sceneManager.CurrentScene.RenderTarget,
                new Rectangle(0, 0, RenderUtilities.CurrentEnvironment.DrawableAreaWidth, RenderUtilities.CurrentEnvironment.DrawableAreaHeight),
                Color.White);
            RenderUtilities.SpriteBatch.End();
        }

        public void Unload()
        {
            if (_sceneManager != null)
            {
                _sceneManager.GameExitRequested -= SceneManager_GameExitRequested;
                // Also disposes the level groups.
                _sceneManager.Dispose();
                _sceneManager = null;
                _levelGroupCollection = null;
            }
        }

        private void SceneManager_GameExitRequested(object sender, EventArgs e)
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }
    }
}
