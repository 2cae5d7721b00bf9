namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// The kind of a <see cref="Brush"/>.
    /// </summary>
    public enum BrushType
    {
        SolidColor,
        LinearGradient,
        RadialGradient
    }
}
