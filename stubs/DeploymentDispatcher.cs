// Stand-in for the Dispatcher that Silverlight's Deployment.Current hands out, whose BeginInvoke
// takes an Action. On WPF's Dispatcher an anonymous method binds to BeginInvoke(Delegate, params
// object[]), which Mono's WindowsBase does not implement. Here BeginInvoke(Action) runs the action at
// once on the dispatcher's own thread where no loop serves it, and else queues it at normal priority
// (an overload that Mono implements). It converts to the thread's Dispatcher where a caller stores one.
using System.Threading;
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class DeploymentDispatcher
    {
        private readonly Dispatcher _dispatcher;

        internal DeploymentDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool CheckAccess()
        {
            return _dispatcher.CheckAccess();
        }

        public DispatcherOperation BeginInvoke(Action action)
        {
            if (_dispatcher.CheckAccess() && !(SynchronizationContext.Current is DispatcherSynchronizationContext))
            {
                action();
                return null;
            }
            return _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            return this.BeginInvoke(() => method.DynamicInvoke(args));
        }

        public static implicit operator Dispatcher(DeploymentDispatcher dispatcher)
        {
            return dispatcher == null ? null : dispatcher._dispatcher;
        }
    }
}
