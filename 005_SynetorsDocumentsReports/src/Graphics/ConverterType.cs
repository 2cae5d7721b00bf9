namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// The pixel format an <see cref="ImageConverter"/> produces.
    /// </summary>
    public enum ConverterType
    {
        RGB,
        Grey,
        BW,

        /// <summary>
        /// ARGB through System.Drawing, alpha kept (<see cref="ArgbImageConverter"/>).
        /// </summary>
        Gdi
    }
}
