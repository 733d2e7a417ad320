// Stand-in for Android.App: Activity, Application, ActionBar, and Instrumentation, through which
// Android (here the host example) calls an activity's lifecycle.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        public ActionBar ActionBar { get; } = new ActionBar();

        public Window Window { get; } = new Window();

        public Application Application => (Application)Application.Context;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void SetContentView(View view)
        {
        }

        public void AddContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
        }

        /// <summary>
        /// The task goes behind the others: the activity loses focus and pauses.
        /// </summary>
        public virtual bool MoveTaskToBack(bool nonRoot)
        {
            OnWindowFocusChanged(false);
            OnPause();
            return true;
        }

        /// <summary>
        /// Finish does nothing in this stub; on Android it ends the activity, which then goes
        /// through its pause, stop and destroy callbacks.
        /// </summary>
        public virtual void Finish()
        {
        }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        public override Context ApplicationContext => this;
    }

    public class ActionBar : Java.Lang.Object
    {
        public void Hide()
        {
        }
    }

    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.OnCreate(icicle);
        }

        public void CallActivityOnResume(Activity activity)
        {
            activity.OnResume();
        }

        public void CallActivityOnPause(Activity activity)
        {
            activity.OnPause();
        }
    }
}
