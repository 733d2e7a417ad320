using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.OS;
using Android.Views;
using FMOD.Studio;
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
    /// Starts the game once, as Android does, on a thread of its own; on the title screen it taps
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
            int ticks = 0;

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
                // Enter is tapped, one tick down and four up, so that no press outlasts the title.
                if (scene == SceneType.Title && clock.Elapsed.TotalSeconds > 1 && ticks++ % 5 == 0)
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
        private readonly RunningGame _game;

        public StartTests(RunningGame game)
        {
            _game = game;
        }

        /// <summary>
        /// The instance of the main menu's tune, from the content's MainMenu bank.
        /// </summary>
        private static EventInstance MenuMusic()
        {
            FmodEngine.GetEventDescription("event:/Music/MainMenuMusic").getInstanceList(out EventInstance[] instances);
            return instances.Single();
        }

        [Fact]
        public void StartShowsSplashThenTitleThenMainMenuOnAKeyWithItsTune()
        {
            Assert.Equal(new[] { SceneType.Splash, SceneType.Title, SceneType.MainMenu }, _game.Scenes);
            PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
            float volume = 0;
            _game.RunOnGame(() =>
            {
                MenuMusic().getPlaybackState(out state);
                MenuMusic().getVolume(out volume);
            });
            Assert.Equal(PLAYBACK_STATE.PLAYING, state);
            Assert.True(volume > 0);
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
                music = MenuMusic();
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
