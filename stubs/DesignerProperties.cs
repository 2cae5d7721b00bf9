// Stand-in for Silverlight's DesignerProperties.IsInDesignTool, which WPF's DesignerProperties
// lacks: code run here is never hosted in a design tool.
namespace System.ComponentModel
{
    public static class DesignerPropertiesStandIn
    {
        extension(DesignerProperties)
        {
            public static bool IsInDesignTool => false;
        }
    }
}
