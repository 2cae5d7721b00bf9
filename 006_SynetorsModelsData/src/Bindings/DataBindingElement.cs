namespace Synetors.Models.Data.Bindings
{
    /// <summary>
    /// A binding declared on an <see cref="IDataBindable"/> object.
    /// </summary>
    public class DataBindingElement
    {
    }
}
