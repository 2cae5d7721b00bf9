/// <summary>
/// Holds a constant base description string for the PDF exporting assembly.
/// </summary>
internal static class PdfLocalAssemblyRef
{
    internal const string AssemblyDescriptionBase = "Reporting PDF Exporting for Silverlight";
}
