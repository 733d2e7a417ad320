using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Android.OS;
using Microsoft.Xna.Framework.Input;
using Render.Scenes;
using SysaBex.Example;
using Xunit;

namespace SysaBex.Tests
{
    /// <summary>
    /// Needs a display (xvfb-run).
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// MonoGame's desktop keyboard state is built from this list of held keys.
        /// </summary>
        private static List<Keys> HeldKeys => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        [Fact]
        public void StartShowsSplashThenTitleThenMainMenuOnAKey()
        {
            System.Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            Activity1 activity = new Activity1();
            Handler mainHandler = new Handler(Looper.MainLooper);
            List<SceneType> scenes = new List<SceneType>();
            Stopwatch clock = Stopwatch.StartNew();

            void Watch()
            {
                SceneType scene = NewSceneRequestedArgs.Instance.SceneType;
                if (scenes.Count == 0 || scenes[scenes.Count - 1] != scene)
                {
                    scenes.Add(scene);
                }
                HeldKeys.Remove(Keys.Enter);
                if (scene == SceneType.MainMenu || clock.Elapsed.TotalSeconds > 60)
                {
                    // The main menu runs a second before the activity finishes.
                    mainHandler.PostDelayed(activity.Finish, 1000);
                    return;
                }
                if (scene == SceneType.Title && clock.Elapsed.TotalSeconds > 1)
                {
                    HeldKeys.Add(Keys.Enter);
                }
                mainHandler.PostDelayed(Watch, 200);
            }

            mainHandler.Post(Watch);
            AndroidHost.Start(activity);

            Assert.Equal(new[] { SceneType.Splash, SceneType.Title, SceneType.MainMenu }, scenes);
        }
    }
}
