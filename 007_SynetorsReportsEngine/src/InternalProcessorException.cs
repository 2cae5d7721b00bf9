/*
 * Exception type for internal processor failures; its three constructors pass message and inner
 * exception to InternalEngineException.
 */
using System;

namespace Synetors.Reports.Engine
{
    public class InternalProcessorException : InternalEngineException
    {
        public InternalProcessorException() { }

        public InternalProcessorException(string message) : base(message) { }

        public InternalProcessorException(string message, Exception exception) : base(message, exception) { }
    }
}
