// Stand-in for Android.Runtime (Xamarin.Android): the linker's Preserve attribute.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
