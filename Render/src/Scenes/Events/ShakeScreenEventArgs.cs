/*
 * Requests a screen shake through the event aggregator; Raise defaults to a heavy shake when no
 * type is given and reuses one static instance.
 */
using GalraLin.Events;

namespace Render.Scenes.Events
{
    public class ShakeScreenEventArgs
    {
        private static ShakeScreenEventArgs _instance = new ShakeScreenEventArgs();

        public ScreenShakeType ScreenShakeType { get; set; }

        public static void Raise(ScreenShakeType screenShakeType = ScreenShakeType.Heavy)
        {
            _instance.ScreenShakeType = screenShakeType;

            EventAggregator.Publish(_instance);
        }
    }
}
