namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Finds CLR types by name; a name that no loaded type has gives null.
    /// </summary>
    internal class ReflectionTypeFactory : ITypeFactory
    {
        public IType GetTypeFromTypeName(string typeName)
        {
            var type = TypesHelper.LoadType(typeName);
            return type == null ? null : new ReflectionType(type);
        }
    }
}
