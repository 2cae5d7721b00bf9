namespace Synetors.Controls.Reports
{
    using Synetors.Models.Data;

    /// <summary>
    /// The binding styles by which the viewer renders report pages and items.
    /// </summary>
    internal static class ViewerBindings
    {
        public static readonly DataType DataTypeInstance = new DataType(
            "Synetors.Controls.Reports", "ViewerBindings", DataTypeKind.Bindings, typeof(ViewerBindings));
    }

    /// <summary>
    /// Registers the viewer's mappings from report items to their controls.
    /// </summary>
    internal static class RegisterMappings
    {
        public static void RegisterViewerMappings()
        {
            // The mappings belong to the viewer's page renderer, which draws the pages on screen;
            // the viewer's logic needs none.
        }
    }
}
