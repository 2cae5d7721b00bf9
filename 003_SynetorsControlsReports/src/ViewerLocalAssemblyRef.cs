/// <summary>
/// Holds the base assembly description as a compile-time constant string.
/// </summary>
internal static class ViewerLocalAssemblyRef
{
    internal const string AssemblyDescriptionBase = "Reporting Viewer Control for Silverlight";
}
