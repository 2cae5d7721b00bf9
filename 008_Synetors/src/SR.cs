/*
 * Creates a ResourceManager over the assembly's "Synetors.SR" resources on first use, then reads
 * strings from it in the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace Synetors
{
    /// <summary>
    /// Looks up the localized strings of the Synetors assembly.
    /// </summary>
    internal static class SR
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return _resourceManager ?? (_resourceManager = new ResourceManager("Synetors.SR", typeof(SR).Assembly)); }
        }

        public static string GetString(string name)
        {
            // A name with no resource gives null.
            return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
