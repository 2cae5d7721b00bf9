namespace Synetors.Reports.Instance
{
    /// <summary>
    /// A document that renders elements: BeginRender and EndRender bracket an element, so its
    /// children render between the two calls.
    /// </summary>
    internal interface IRenderableElementRenderer
    {
        RenderResult BeginRender(IRenderableElement element);

        RenderResult EndRender(IRenderableElement element);
    }
}
