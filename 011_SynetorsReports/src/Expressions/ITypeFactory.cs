namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Finds the <see cref="IType"/> for a type name, such as a field's type string or an object
    /// data source's result type.
    /// </summary>
    internal interface ITypeFactory
    {
        IType GetTypeFromTypeName(string typeName);
    }
}
