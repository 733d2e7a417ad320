using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.OS;
using Android.Views;
using FMOD.Studio;
using GalraLin.XML;
using Microsoft.Xna.Framework.Input;
using Render.Ads;
using Render.Scenes;
using Render.Scenes.Events;
using SysaBex.Example;
using TalteroAudio.FmodEngine;
using Xunit;

namespace SysaBex.Tests
{
    /// <summary>
    /// Starts the game once, as Android does, on a thread of its own; on the title screen it holds
    /// Enter, and once the main menu shows it lets the tests act between the game's frames until
    /// they are done. Needs a display (xvfb-run).
    /// </summary>
    public class RunningGame : IDisposable
    {
        private readonly Thread _thread;
        private readonly ManualResetEventSlim _atMainMenu = new ManualResetEventSlim();
        private Exception _error;

        public Activity1 Activity { get; } = new Activity1();
        public Handler MainHandler { get; } = new Handler(Looper.MainLooper);
        public List<SceneType> Scenes { get; } = new List<SceneType>();

        /// <summary>
        /// MonoGame's desktop keyboard state is built from this list of held keys.
        /// </summary>
        private static List<Keys> HeldKeys => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public RunningGame()
        {
            System.Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            Stopwatch clock = Stopwatch.StartNew();

            void Watch()
            {
                SceneType scene = NewSceneRequestedArgs.Instance.SceneType;
                if (Scenes.Count == 0 || Scenes[Scenes.Count - 1] != scene)
                {
                    Scenes.Add(scene);
                }
                HeldKeys.Remove(Keys.Enter);
                if (scene == SceneType.MainMenu || clock.Elapsed.TotalSeconds > 60)
                {
                    // The main menu runs a second before the tests go on.
                    MainHandler.PostDelayed(_atMainMenu.Set, 1000);
                    return;
                }
                if (scene == SceneType.Title && clock.Elapsed.TotalSeconds > 1)
                {
                    HeldKeys.Add(Keys.Enter);
                }
                MainHandler.PostDelayed(Watch, 200);
            }

            MainHandler.Post(Watch);
            _thread = new Thread(() =>
            {
                try
                {
                    AndroidHost.Start(Activity);
                }
                catch (Exception e)
                {
                    _error = e;
                }
                _atMainMenu.Set();
            });
            _thread.Start();
            _atMainMenu.Wait();
            ThrowError();
        }

        /// <summary>
        /// Runs the action between two frames of the game and waits for it.
        /// </summary>
        public void RunOnGame(Action action)
        {
            using var done = new ManualResetEventSlim();
            MainHandler.Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    _error = e;
                }
                done.Set();
            });
            done.Wait(TimeSpan.FromSeconds(30));
            ThrowError();
        }

        private void ThrowError()
        {
            if (_error != null)
            {
                ExceptionDispatchInfo.Throw(_error);
            }
        }

        public void Dispose()
        {
            MainHandler.Post(Activity.Finish);
            _thread.Join();
            ThrowError();
        }
    }

    public class StartTests : IClassFixture<RunningGame>
    {
        /// <summary>
        /// Serves one bank with one tune, as the content loader serves a pack's bank.
        /// </summary>
        private class BankLoader : IXMLLoader
        {
            public XElement GetXMLAsset(string path) { return null; }
            public XElement GetXMLFile(string path) { return null; }
            public void SaveXMLFile(string path, XElement element) { }

            public Stream GetResourceStream(string resourceName)
            {
                return resourceName == "Content/Banks/Focus.bank" ? new MemoryStream(Encoding.UTF8.GetBytes("event:/Music/FocusMusic\n")) : null;
            }
        }

        private readonly RunningGame _game;

        public StartTests(RunningGame game)
        {
            _game = game;
        }

        [Fact]
        public void StartShowsSplashThenTitleThenMainMenuOnAKey()
        {
            Assert.Equal(new[] { SceneType.Splash, SceneType.Title, SceneType.MainMenu }, _game.Scenes);
        }

        /// <summary>
        /// Losing focus pauses what plays and takes the shown banner down; regaining it plays on.
        /// </summary>
        [Fact]
        public void LosingFocusPausesAudioAndAdsUntilItReturns()
        {
            EventInstance music = default;
            bool paused = false;
            View banner = null;
            ViewStates bannerShown = ViewStates.Gone, bannerWhilePaused = ViewStates.Visible;
            _game.RunOnGame(() =>
            {
                FmodEngine.LoadBank("Focus", new BankLoader());
                FmodEngine.GetTune("FocusMusic").PlayBody();
                FmodEngine.GetEventDescription("event:/Music/FocusMusic").getInstanceList(out EventInstance[] instances);
                music = instances[0];
                // A menu shows, and the banner with it.
                MenuShownStateChangedEventArgs.Raise(true, false);
                banner = (View)typeof(AndroidAdController).GetField("_bannerFrame", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdDisplayController.Instance.AdController);
                bannerShown = banner.Visibility;

                AndroidHost.Pause(_game.Activity);
                music.getPaused(out paused);
                bannerWhilePaused = banner.Visibility;
            });
            Assert.True(paused);
            Assert.Equal(ViewStates.Visible, bannerShown);
            Assert.Equal(ViewStates.Gone, bannerWhilePaused);

            _game.RunOnGame(() =>
            {
                AndroidHost.Resume(_game.Activity);
                music.getPaused(out paused);
            });
            Assert.False(paused);
        }
    }
}
