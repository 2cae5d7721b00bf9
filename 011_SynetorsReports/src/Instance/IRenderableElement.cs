namespace Synetors.Reports.Instance
{
    /// <summary>
    /// An element that a renderer can render; every rendered report item is one.
    /// </summary>
    internal interface IRenderableElement
    {
    }
}
