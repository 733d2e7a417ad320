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
