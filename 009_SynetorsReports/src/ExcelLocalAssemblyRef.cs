/// <summary>
/// Exposes one compile-time constant holding the base description text for the assembly.
/// </summary>
internal static class ExcelLocalAssemblyRef
{
    internal const string AssemblyDescriptionBase = "Reporting Excel Exporting for Silverlight";
}
