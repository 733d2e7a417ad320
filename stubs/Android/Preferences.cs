// Stand-in for Android.Preferences.PreferenceManager: the app's default shared preferences, one
// set for the process.
using Android.Content;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        private static readonly ISharedPreferences DefaultPreferences = new SharedPreferences();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return DefaultPreferences;
        }
    }
}
