using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
    /// Contains constants for Models DataXml formats.
    /// </summary>
    public static class DataXmlConstants
    {
        /// <summary>
        /// The Synetors XML namespace prefix for the main Model purposes.
        /// </summary>
        public const string ModelsUriPrefix = "models:";

        /// <summary>
        /// The Synetors XML namespace.
        /// </summary>
        public const string ModelsXmlNamespace = "http://www.synetors.example/models";

        /// <summary>
        /// Gets the namespace for a specified <see cref="DataXmlFormat"/> value.
        /// </summary>
        internal static string GetFormatNamespace(DataXmlFormat format)
        {
            // Every format other than Xaml maps to the models namespace, so a newly added
            // DataXmlFormat value gets the models namespace unless this test is changed.
            return format != DataXmlFormat.Xaml
                ? ModelsXmlNamespace
                : XamlNamespace;
        }

        /// <summary>
        /// The XAML namespace.
        /// </summary>
        public const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
    }
}
