using System.Globalization;

namespace Synetors
{
    /// <summary>
    /// Provides values to be used globally for the current culture info.
    /// </summary>
    public static class CultureInfoHelper
    {
        /// <summary>
        /// Gets the culture to be used globally.
        /// </summary>
        public static CultureInfo CultureToUse
        {
            get
            {
                // A neutral culture has no region, so formatting falls back to the invariant
                // culture rather than to an incomplete culture.
                if (CultureInfo.CurrentCulture == null || CultureInfo.CurrentCulture.IsNeutralCulture)
                    return CultureInfo.InvariantCulture;
                else
                    return CultureInfo.CurrentCulture;
            }
        }
    }
}
