/*
 * Declares one static slot holding a shared array of font families.
 */
using Synetors.Documents;

namespace System.Fonts
{
    internal static partial class FontData
    {
        /// <summary>
        /// Starts null because nothing here initializes the static field.
        /// </summary>
        internal static FontFamily[] FontFamilies;
    }
}
