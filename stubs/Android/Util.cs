// Stand-in for Android.Util: the display metrics. The desktop reports 96 dpi.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Xdpi { get; set; } = 96f;

        public float Ydpi { get; set; } = 96f;
    }
}
