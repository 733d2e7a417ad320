// Stand-in for Android.Graphics.Color; the project only names it in a using alias.
namespace Android.Graphics
{
    public struct Color
    {
    }
}
