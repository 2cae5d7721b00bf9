// Stand-in for Silverlight's Dispatcher.BeginInvoke(Action), which WPF's Dispatcher lacks (an
// anonymous method has no delegate type of its own to pass as its Delegate). The action is queued
// at normal priority, through the overload that Mono's WindowsBase implements too, and runs when
// the dispatcher's loop serves it. It stands in namespace System.Windows, which its callers import.
using System.Windows.Threading;

namespace System.Windows
{
    public static class DispatcherStandIn
    {
        public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
        {
            return dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
