// Stand-ins for Silverlight's Application.RootVisual and XamlReader.Load(string), as extension
// members on WPF's types: the root visual of a WPF application is its main window, and WPF reads
// XAML text with XamlReader.Parse.
using System.Windows.Markup;

namespace System.Windows
{
    public static class ApplicationRootVisualExtensions
    {
        extension(Application application)
        {
            public UIElement RootVisual
            {
                get { return application.MainWindow; }
            }
        }
    }
}

namespace System.Windows.Markup
{
    public static class XamlReaderLoadExtensions
    {
        extension(XamlReader)
        {
            public static object Load(string xaml)
            {
                return XamlReader.Parse(xaml);
            }
        }
    }
}
