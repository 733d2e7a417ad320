// Stand-in for Android.Content and Android.Content.Res: the app's Context (its private files, its
// resources and its APK assets) and shared preferences. An app's private files are the personal
// folder, where the project's AndroidXMLLoader writes them; the APK's assets are the files beside
// the program. Preferences live as long as the process.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Resources Resources { get; } = new Resources();

        public virtual AssetManager Assets { get; } = new AssetManager();

        /// <summary>
        /// Throws FileNotFoundException when the app has no such file.
        /// </summary>
        public virtual Stream OpenFileInput(string name)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return File.OpenRead(Path.Combine(folder, name));
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        void Apply();
    }

    internal class SharedPreferences : ISharedPreferences
    {
        private readonly Dictionary<string, bool> _booleans = new Dictionary<string, bool>();

        public bool GetBoolean(string key, bool defValue)
        {
            lock (_booleans)
            {
                return _booleans.TryGetValue(key, out bool value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, bool> _booleans = new Dictionary<string, bool>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                _booleans[key] = value;
                return this;
            }

            public void Apply()
            {
                lock (_preferences._booleans)
                {
                    foreach (KeyValuePair<string, bool> pair in _booleans)
                    {
                        _preferences._booleans[pair.Key] = pair.Value;
                    }
                }
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, fileName));
        }
    }
}
