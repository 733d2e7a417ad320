// Stand-in for the Android host's part in the start example: an activity's lifecycle, called in
// the order Android calls it.
using Android.App;
using Android.OS;

namespace SysaBex.Example
{
    /// <summary>
    /// Calls an activity's lifecycle through Instrumentation, in the order Android does. On the
    /// desktop the game runs inside OnCreate until it ends, so whatever follows creation waits on
    /// the main looper, whose messages run between the game's frames.
    /// </summary>
    public static class AndroidHost
    {
        private static readonly Instrumentation Instrumentation = new Instrumentation();
        private static readonly Handler MainHandler = new Handler(Looper.MainLooper);

        /// <summary>
        /// Creates the activity, then resumes it; returns once the game has ended.
        /// </summary>
        public static void Start(Activity activity)
        {
            // Android gives every app its files folder, which the app reaches as the personal
            // folder; here it is made where the system puts that folder.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            MainHandler.Post(() => Resume(activity));
            Instrumentation.CallActivityOnCreate(activity, null);
        }

        /// <summary>
        /// The activity resumes, then its window gains focus.
        /// </summary>
        public static void Resume(Activity activity)
        {
            Instrumentation.CallActivityOnResume(activity);
            activity.OnWindowFocusChanged(true);
        }

        /// <summary>
        /// The window loses focus, then the activity pauses.
        /// </summary>
        public static void Pause(Activity activity)
        {
            activity.OnWindowFocusChanged(false);
            Instrumentation.CallActivityOnPause(activity);
        }
    }
}
