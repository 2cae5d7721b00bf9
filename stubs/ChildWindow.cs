// Stand-in for Silverlight's System.Windows.Controls.ChildWindow, a modal window inside the
// plug-in. On the desktop it is a window of its own; every member the code uses (Title, Style,
// Content, Show, Close, Closed) is WPF's Window's.
namespace System.Windows.Controls
{
    public class ChildWindow : Window
    {
    }
}
