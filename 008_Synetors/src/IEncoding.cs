namespace Synetors
{
    /// <summary>
    /// An encoding that the EncodingService finds by its code page or its name.
    /// </summary>
    public interface IEncoding
    {
        int CodePage { get; }

        string Name { get; }
    }
}
