namespace Synetors.Models.Data
{
    /// <summary>
    /// Shared parts of the proxy data objects.
    /// </summary>
    internal static class DataProxyImpl
    {
        /// <summary>
        /// Stored in a proxy's value storage in place of a value that lives on the target object;
        /// readers of the storage fetch the real value through GetValue.
        /// </summary>
        public static readonly object ValueChangedToken = new object();
    }
}
