/// <summary>
/// The description text is kept as a constant so it can be used in attribute arguments.
/// </summary>
internal static class EngineAssemblyRef
{
    // used by silverlight
    internal const string AssemblyDescriptionBase = "Reporting PDF Exporting for Silverlight";
}
