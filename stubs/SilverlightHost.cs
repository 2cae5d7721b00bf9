// Stand-ins for Silverlight's Application.Host (the plug-in: Source, the URI the application came
// from, and Content, the plug-in's area with ActualWidth and ActualHeight) and for
// FocusManager.GetFocusedElement() without an argument. A desktop application has no plug-in:
// Host.Source is the application's base URI (its folder, unless SourceUri is set) and Content is
// the main window's size; the focused element is the keyboard's.
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        internal SilverlightHost(Application application)
        {
            Content = new Content(application);
        }

        /// <summary>The URI the application came from; the application's folder unless set.</summary>
        public static Uri SourceUri { get; set; }

        public Uri Source
        {
            get { return SourceUri ?? new Uri(AppDomain.CurrentDomain.BaseDirectory); }
        }

        public Content Content { get; private set; }
    }

    public sealed class Content
    {
        private readonly Application _application;

        internal Content(Application application)
        {
            _application = application;
        }

        public double ActualWidth
        {
            get { return _application.MainWindow != null ? _application.MainWindow.ActualWidth : 0; }
        }

        public double ActualHeight
        {
            get { return _application.MainWindow != null ? _application.MainWindow.ActualHeight : 0; }
        }
    }

}

namespace System.Windows
{
    using System.Windows.Interop;

    public static class SilverlightHostStandIn
    {
        private static readonly ConditionalWeakTable<Application, SilverlightHost> hosts = new ConditionalWeakTable<Application, SilverlightHost>();

        extension(Application application)
        {
            public SilverlightHost Host
            {
                get { return hosts.GetValue(application, a => new SilverlightHost(a)); }
            }
        }

        extension(FocusManager)
        {
            public static object GetFocusedElement()
            {
                return Keyboard.FocusedElement;
            }
        }
    }
}
