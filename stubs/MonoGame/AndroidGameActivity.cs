// Stand-in for MonoGame's Android-only pieces, which DesktopGL lacks: AndroidGameActivity, the
// static Game.Activity, and the game's View in Game.Services. DesktopGL has no hook where the View
// could be registered as the game is made, so the activity registers it through MonoGame's internal
// Game.Instance when it first sets its content view after making the game. As on Android, the
// game's frames run the main Looper's messages, pausing and resuming the activity deactivates and
// activates the game, and finishing it ends the game. With no home screen to go back to,
// MoveTaskToBack ends the game too.
using System.Reflection;
using Android.OS;
using Android.Views;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        private Game _game;

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            GameActivityExtensions.Current = this;
        }

        public override void SetContentView(View view)
        {
            if (view == null)
            {
                view = AttachGame();
            }
            base.SetContentView(view);
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            SetGameActive(false);
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            SetGameActive(true);
        }

        public override bool MoveTaskToBack(bool nonRoot)
        {
            bool moved = base.MoveTaskToBack(nonRoot);
            _game?.Exit();
            return moved;
        }

        public override void Finish()
        {
            base.Finish();
            _game?.Exit();
        }

        private View AttachGame()
        {
            Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (game == null)
            {
                return null;
            }
            View view = (View)game.Services.GetService(typeof(View));
            if (view == null)
            {
                view = new View();
                game.Services.AddService(typeof(View), view);
                game.Components.Add(new LooperPump(game));
                _game = game;
            }
            return view;
        }

        private void SetGameActive(bool isActive)
        {
            if (_game == null)
            {
                return;
            }
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_game);
            platform.GetType().GetProperty("IsActive", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(platform, isActive);
        }

        private class LooperPump : GameComponent
        {
            public LooperPump(Game game)
                : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                Looper.MainLooper.DispatchDueMessages();
            }
        }
    }

    public static class GameActivityExtensions
    {
        internal static AndroidGameActivity Current;

        extension(Game)
        {
            /// <summary>
            /// The activity that hosts the game, set when it is created.
            /// </summary>
            public static AndroidGameActivity Activity => Current;
        }
    }
}
