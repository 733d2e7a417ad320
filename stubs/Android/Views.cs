// Stand-in for Android.Views: views, view groups, the activity's window and the flags the project
// sets on them. Nothing is drawn: the game draws its own window.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public ViewStates Visibility { get; set; } = ViewStates.Visible;
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public void AddView(View child)
        {
            _children.Add(child);
        }

        public void RemoveAllViews()
        {
            _children.Clear();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();

        /// <summary>
        /// The flags are dropped in this stub; on Android, AddFlags sets them on the window, so
        /// KeepScreenOn keeps the display awake.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
        }
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Bottom = 80
    }
}
