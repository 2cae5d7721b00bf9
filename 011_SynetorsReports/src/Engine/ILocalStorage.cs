namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides generic data serialization facilities for local storage (disk, isolated storage and etc).
    /// </summary>
    public interface ILocalStorage
    {
        /// <summary>
        /// Serializes the buffer content to a file.
        /// </summary>
        /// <param name="data">Data buffer</param>
        /// <returns>File path</returns>
        string ToFile( byte[] data );
    }
}
