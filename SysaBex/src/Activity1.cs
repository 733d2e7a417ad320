/*
 * Hosts the game as an Android activity: it builds a SysaBexGame with itself as the IAssetManager,
 * shows the game's own View as the activity content, hides the system bars and keeps the screen
 * on, then starts the game loop. It also opens files packaged in the app's assets folder.
 */
using System.IO;
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Xna.Framework;
using Android.Views;
using Microsoft.Xna.Framework.Input.Touch;
using GalraLin;

namespace SysaBex
{
    [Preserve(AllMembers = true)]
    public class Activity1 : AndroidGameActivity, IAssetManager
    {
        private SysaBexGame _game;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _game = new SysaBexGame(this);
            // The game registers its Android View as a service during construction, so the View
            // can only be fetched after the game object exists.
            View view = (View)_game.Services.GetService(typeof(View));
            SetContentView(view);

            ApplyImmersiveFullScreen();

            _game.Run();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Reapplies the flags on every focus change so the bars are hidden again whenever the
            // window regains focus.
            ApplyImmersiveFullScreen();
        }

        public Stream GetStream(string filePath)
        {
            // The path is relative to the APK's assets folder.
            return Assets.Open(filePath);
        }

        private void ApplyImmersiveFullScreen()
        {
            ((View)_game.Services.GetService(typeof(View))).SystemUiVisibility = (StatusBarVisibility)(
                    SystemUiFlags.Fullscreen |
                    SystemUiFlags.LayoutHideNavigation |
                    SystemUiFlags.HideNavigation |
                    SystemUiFlags.LayoutFullscreen |
                    SystemUiFlags.Immersive |
                    SystemUiFlags.ImmersiveSticky
                );

            ActionBar?.Hide();
            // The decor view gets only LowProfile, separate from the immersive flags set on the
            // game view above.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LowProfile;
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
