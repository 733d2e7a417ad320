// The start example: it does what the Android host does on a phone, creating Activity1 and calling
// its lifecycle, so that the app's own classes run on the desktop.
namespace SysaBex.Example
{
    public static class Program
    {
        public static void Main()
        {
            AndroidHost.Start(new Activity1());
        }
    }
}
