using System.Globalization;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Finds the culture that values are formatted in: the language of the item being processed,
    /// else that of the report, else the current culture.
    /// </summary>
    internal class CultureResolver
    {
        private readonly ILocalizableItem _rootItem;

        public CultureResolver(ILocalizableItem rootItem)
        {
            this._rootItem = rootItem;
        }

        internal ILocalizableItem CurrentItem { get; set; }

        internal CultureInfo Culture
        {
            get { return GetCulture(this.CurrentItem) ?? GetCulture(this._rootItem) ?? CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// The expression function GetLanguage(Culture): the name of a culture, such as "en-US".
        /// </summary>
        public static string GetLanguage(CultureInfo culture)
        {
            return culture.Name;
        }

        private static CultureInfo GetCulture(ILocalizableItem item)
        {
            if (item == null || item.Language == null || string.IsNullOrEmpty(item.Language.Value))
                return null;

            return CultureInfo.GetCultureInfo(item.Language.Value);
        }
    }
}
