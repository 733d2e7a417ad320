/*
 * Publishes whether a menu is shown, with an optional flag about ads, reusing one static instance
 * that each Raise overwrites before publishing it.
 */
using GalraLin.Events;

namespace Render.Scenes.Events
{
    public class MenuShownStateChangedEventArgs
    {
        private static MenuShownStateChangedEventArgs _instance = new MenuShownStateChangedEventArgs();

        public bool IsShown { get; set; }

        public bool ForceDontShowAds { get; set; }

        public static void Raise(bool isShown, bool forceDontShowAds = false)
        {
            _instance.IsShown = isShown;
            _instance.ForceDontShowAds = forceDontShowAds;

            EventAggregator.Publish(_instance);
        }
    }
}
