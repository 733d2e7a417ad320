// Stand-in for Java.Lang (Xamarin.Android's Java bindings): the base class of bound Java objects
// and System.loadLibrary. Nothing native is loaded here.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public static class JavaSystem
    {
        /// <summary>
        /// Android loads lib{name}.so from the APK; no native library is loaded here.
        /// </summary>
        public static void LoadLibrary(string libname)
        {
        }
    }
}
