namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// A method that a <see cref="CustomFunctionCall"/> runs.
    /// </summary>
    internal interface IMethodInfo
    {
        object Invoke(object instance, object[] arguments);
    }
}
