/// <summary>
/// Holds a string constant describing the assembly; because it is const, its value is copied into
/// callers at compile time.
/// </summary>
internal static class ModelAssemblyRef
{
    internal const string AssemblyDescriptionBase = "Reporting Core Library Silverlight";
}
