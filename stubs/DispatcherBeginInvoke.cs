// Stand-in for Silverlight's Dispatcher.BeginInvoke(Action), which WPF's Dispatcher lacks (an
// anonymous method has no delegate type of its own to pass as its Delegate). Where the dispatcher's
// loop runs (its synchronization context is in place) the action is queued at normal priority,
// through the overload that Mono's WindowsBase implements too; on the dispatcher's own thread with
// no loop to serve it, the action runs at once and no operation is returned. It stands in namespace
// System.Windows, which its callers import.
using System.Threading;
using System.Windows.Threading;

namespace System.Windows
{
    public static class DispatcherStandIn
    {
        public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess() && !(SynchronizationContext.Current is DispatcherSynchronizationContext))
            {
                action();
                return null;
            }
            return dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
