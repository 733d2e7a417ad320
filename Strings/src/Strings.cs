/*
 * Returns localized text for an ad string kind from the assembly's embedded resources, creating
 * the resource manager on first use and caching it in a static field.
 */
using System.Reflection;
using System.Resources;

namespace Strings
{
    public static class VeltatiaStringsGetter
    {
        static ResourceManager _resourceManager;
        public static string GetString(AdStringsType adStringsType)
        {
            if (_resourceManager == null)
            {
                _resourceManager = new ResourceManager("Strings.AdStrings", typeof(VeltatiaStringsGetter).Assembly);
            }
            // The enum member's name is the resource key, so Buy looks up "Buy"; a missing key
            // returns null.
            return _resourceManager.GetString(adStringsType.ToString());
        }
    }

    public enum AdStringsType
    {
        Disable = 0,
        Buy = 1,
        Restore = 2
    }
}
