using System;
using Microsoft.Xna.Framework;
using Render.Ads;
using Render.Settings;
using VisualCore;
using Xunit;

namespace Render.Tests
{
    /// <summary>
    /// One GraphicsDevice for the whole run (under xvfb-run where there is no display), set up as
    /// the game's start sets it up: settings, ad controller and RenderUtilities.
    /// </summary>
    public class GraphicsFixture : IDisposable
    {
        public Game Game { get; }
        public GraphicsDeviceManager Graphics { get; }

        public GraphicsFixture()
        {
            Game = new Game();
            Graphics = new GraphicsDeviceManager(Game);
            ((IGraphicsDeviceManager)Graphics).CreateDevice();
            RenderUtilities.DisplayChanged(Graphics, 1040, 800);
            GameSettings.Initialize(false, false, TouchControl.Swipe, new TestXMLLoader());
            AdDisplayController.Instance.SetupAdController(new NoAdsController());
        }

        public void Dispose()
        {
            RenderUtilities.CleanUp();
            Game.Dispose();
        }
    }

    /// <summary>
    /// The game's singletons (event aggregator, settings, player controller) are shared, so the
    /// tests run one at a time.
    /// </summary>
    [CollectionDefinition("Render")]
    public class RenderCollection : ICollectionFixture<GraphicsFixture>
    {
    }
}
