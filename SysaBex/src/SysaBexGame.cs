/*
 * MonoGame game that sets landscape full screen, then in Initialize sets up game settings, loads
 * the FMOD native libraries, chooses a real or empty ad controller from a stored preference and
 * creates the renderer. Update and Draw pass each frame to the input manager and the renderer.
 * Once the ad controller reports ads disabled, the controller is swapped for NoAdsController and
 * the choice is saved so later launches start without ads. Losing and regaining focus suspends and
 * resumes both audio and ads.
 */
using Android.App;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using Render;
using Render.IOControllers;
using Render.Ads;
using Android.Preferences;
using Android.Gms.Ads;

namespace SysaBex
{
    public class SysaBexGame : Game
    {
        GraphicsDeviceManager graphics;
        TestRenderer _renderer;
        IAdController _androidAdController;
        const string LoadWithAdsKey = "LoadAds";

        public SysaBexGame(IAssetManager assetManager)
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.IsFullScreen = true;

            //Custom stuff
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
        }

        protected override void Initialize()
        {
            IsFixedTimeStep = true;
            var xmlLoader = new AndroidXMLLoader();
            Render.Settings.GameSettings.Initialize(false, false, Render.Settings.TouchControl.Swipe, xmlLoader);

            // The core FMOD library is loaded before the studio library.
            Java.Lang.JavaSystem.LoadLibrary("fmod");
            Java.Lang.JavaSystem.LoadLibrary("fmodstudio");

            // The preference defaults to true, so a fresh install starts with ads.
            if (ShouldLoadWithAds())
            {
                _androidAdController = new AndroidAdController(SysaBexGame.Activity);

                // Only the real controller is subscribed, since it is the one that can report ads
                // disabled.
                _androidAdController.AdsStatusChanged += _androidAdController_AdsStatusChanged;
            }
            else
            {
                _androidAdController = new NoAdsController();
            }

            AdDisplayController.Instance.SetupAdController(_androidAdController);
            Render.TextWriter.TextWriterFactory.ContentManager = Content;

            _renderer = new TestRenderer();
            _renderer.Initialize(Content, xmlLoader);
            _renderer.Exit += _renderer_Exit;
            // MonoGame's base.Initialize calls LoadContent, so the renderer must exist before this
            // call.
            base.Initialize();

            Deactivated += SysaBexGame_Deactivated;
            Activated += SysaBexGame_Activated;
        }

        private bool ShouldLoadWithAds()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(SysaBexGame.Activity);
            var ans = prefs.GetBoolean(LoadWithAdsKey, true);

            Console.WriteLine("Loading with ads: " + ans);
            return prefs.GetBoolean(LoadWithAdsKey, true);
        }

        private void DisableAds()
        {
            // Returning early makes a repeated call harmless once ads are already off.
            if (_androidAdController is NoAdsController)
                return;
            // The handler is removed before disposing, so the old controller can no longer call
            // back into this game.
            _androidAdController.AdsStatusChanged -= _androidAdController_AdsStatusChanged;
            _androidAdController.Dispose();
            _androidAdController = new NoAdsController();
            AdDisplayController.Instance.SetupAdController(_androidAdController);

            var prefs = PreferenceManager.GetDefaultSharedPreferences(SysaBexGame.Activity);
            using (var editor = prefs.Edit())
            {
                // Saving false makes ShouldLoadWithAds return false on the next launch; Apply
                // writes in the background.
                editor.PutBoolean(LoadWithAdsKey, false);
                editor.Apply();
            }
        }

        private void _androidAdController_AdsStatusChanged(object sender, EventArgs e)
        {
            if (_androidAdController.AdsStatus == GalraLin.AdsStatus.Disabled)
            {
                DisableAds();
            }
        }

        private void SysaBexGame_Activated(object sender, EventArgs e)
        {
            TalteroAudio.FmodEngine.FmodEngine.Resume();
            // _androidAdController is always set in Initialize, so this call works with either
            // controller type.
            _androidAdController.Resume();
        }

        private void SysaBexGame_Deactivated(object sender, EventArgs e)
        {
            TalteroAudio.FmodEngine.FmodEngine.Suspend();
            _androidAdController.Pause();
        }

        private void _renderer_Exit(object sender, EventArgs e)
        {
            // Exiting from the renderer sends the app to the background instead of ending the
            // process.
            SysaBexGame.Activity.MoveTaskToBack(true);
        }

        protected override void LoadContent()
        {
            // Called directly so display size and DPI are known before the renderer loads its
            // content.
            Window_ClientSizeChanged(this, EventArgs.Empty);
            _renderer.Load();
        }

        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            VisualCore.RenderUtilities.DisplayChanged(graphics, Window.ClientBounds.Width, Window.ClientBounds.Height, SysaBexGame.Activity.Resources.DisplayMetrics.Xdpi, SysaBexGame.Activity.Resources.DisplayMetrics.Ydpi);
            // The swipe tolerance is set as a physical length of 0.35 inch, converted to pixels,
            // so it feels the same at any screen density.
            CharacterMovementController.Instance.TouchMovement?.ChangeTolerance(VisualCore.RenderUtilities.GetXPixelLengthFromInches(0.35f));
        }

        protected override void UnloadContent()
        {
            // Tears down in reverse: the ad controller first, then the renderer, the content and
            // the shared render data.
            _androidAdController.AdsStatusChanged -= _androidAdController_AdsStatusChanged;
            _androidAdController.Dispose();
            _renderer.Exit -= _renderer_Exit;
            _renderer.Unload();
            Content.Unload();
            VisualCore.RenderUtilities.CleanUp();
        }

        protected override void Update(GameTime gameTime)
        {
            // Input is updated first so the renderer sees this frame's touches.
            InputManager.Update(gameTime);
            _renderer.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            _renderer.Draw();

            base.Draw(gameTime);
        }
    }
}
