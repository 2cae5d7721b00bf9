// Stand-in for Silverlight's Application.RootVisual and Application.UnhandledException (with its
// ApplicationUnhandledExceptionEventArgs), which WPF's Application lacks. RootVisual is shown as
// the content of the application's main window. UnhandledException is a handler property whose
// handlers WPF's DispatcherUnhandledException calls; what they mark as handled stays handled.
// Also Silverlight's XamlReader.Load(string): WPF reads XAML text with XamlReader.Parse.
using System.Runtime.CompilerServices;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public static class ApplicationStandIn
    {
        private sealed class Handlers
        {
            public EventHandler<ApplicationUnhandledExceptionEventArgs> Value;
        }

        private static readonly ConditionalWeakTable<Application, Handlers> handlers = new ConditionalWeakTable<Application, Handlers>();

        extension(Application application)
        {
            public UIElement RootVisual
            {
                get { return application.MainWindow?.Content as UIElement; }
                set
                {
                    application.MainWindow = new Window { Content = value };
                    application.MainWindow.Show();
                }
            }

            public EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException
            {
                get { return HandlersOf(application).Value; }
                set { HandlersOf(application).Value = value; }
            }
        }

        private static Handlers HandlersOf(Application application)
        {
            return handlers.GetValue(application, a =>
            {
                var h = new Handlers();
                a.DispatcherUnhandledException += (s, e) =>
                {
                    if (h.Value == null)
                        return;
                    var args = new ApplicationUnhandledExceptionEventArgs(e.Exception, e.Handled);
                    h.Value(a, args);
                    e.Handled = args.Handled;
                };
                return h;
            });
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
