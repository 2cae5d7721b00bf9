using System;

namespace Synetors.Models.Data.Bindings.Cases
{
    /// <summary>
    /// Invokes a data action on the source object of a source action binding; handed to the
    /// target, which calls it from its event.
    /// </summary>
    internal class DataActionInvoker : IActionInvoker
    {
        private static readonly object[] _NoArguments = new object[0];

        private readonly DataAction _action;
        private readonly DataObject _source;
        private readonly Func<object, object[]> _getArguments;

        /// <param name="action">Action to invoke.</param>
        /// <param name="source">Object the action is invoked on.</param>
        /// <param name="getArguments">Makes the action arguments out of event arguments; null when the action takes none from the event.</param>
        public DataActionInvoker(DataAction action, DataObject source, Func<object, object[]> getArguments)
        {
            _action = action;
            _source = source;
            _getArguments = getArguments;
        }

        public void Invoke(params object[] args)
        {
            _action.Invoke(_source, args);
        }

        public void Raise(object sender, object args)
        {
            Invoke(_getArguments != null ? _getArguments(args) : _NoArguments);
        }
    }
}
