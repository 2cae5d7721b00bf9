namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A property of an <see cref="IType"/>.
    /// </summary>
    internal interface IPropertyInfo
    {
        string Name { get; }

        IType PropertyType { get; }

        object GetValue(object instance, object[] index);
    }
}
