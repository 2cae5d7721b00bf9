using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;

[assembly: AssemblyInformationalVersionAttribute( "11.2.20112.1002" )]

// Type: AssemblyRef
// <summary>
// The assembly ref consist of
// the assembly name, product name, description and name affixes
// </summary>
internal class AssemblyRef
{
    #region Constants

    internal const string AssemblyName              = "DalbeLor.Controls.Maps.XamGeographicMap.v11.2";

    internal const string AssemblyProduct           = "Synetors NetAdvantage for Silverlight";

    internal const string AssemblyDescriptionBase   = "Synetors DataChart for Silverlight";

    /// <summary>
    /// Empty configuration and suffix values add nothing to the composed names.
    /// </summary>
    internal const string Configuration             = "";

    internal const string ProductTitleSuffix        = "";

    internal const string AssemblyNamePrefix        = "DalbeLor";
    internal const string AssemblyNameSuffix        = ".v11.2";

    #endregion
}
