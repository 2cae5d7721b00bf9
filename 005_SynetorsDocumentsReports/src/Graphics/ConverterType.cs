namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// The pixel format an <see cref="ImageConverter"/> produces.
    /// </summary>
    public enum ConverterType
    {
        RGB,
        Grey,
        BW
    }
}
