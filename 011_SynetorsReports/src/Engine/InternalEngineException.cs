/*
 * Two exception types carry lists of engine errors: InternalEngineException is raised inside the
 * engine, and EngineException, built on the client's BaseException, goes to callers with a Detail
 * text. Each keeps its own list, filled through its constructors or AddError. AddErrorRange takes
 * a whole sequence, such as an InternalEngineException's Errors, in one call.
 */
namespace Synetors.Reports.Engine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An exception inside the engine that carries the engine errors behind it.
    /// </summary>
    public class InternalEngineException : Exception
    {
        /// <summary>
        /// Starts empty, so Errors is never null even when no error was given.
        /// </summary>
        private readonly List<EngineError> _errors = new List<EngineError>();

        public InternalEngineException()
        {
        }

        public InternalEngineException(string message)
            : base(message)
        {
        }

        public InternalEngineException(string message, Exception exception)
            : base(message, exception)
        {
        }

        public InternalEngineException(string message, EngineError engineError)
            : base(message)
        {
            this.AddError(engineError);
        }

        /// <summary>
        /// Takes its message from the error, so a null engineError throws NullReferenceException
        /// here before AddError's NotNull check is reached.
        /// </summary>
        public InternalEngineException(EngineError engineError)
            : this(engineError.Message, engineError)
        {
        }

        public IEnumerable<EngineError> Errors
        {
            // Hands out the list itself, so errors added later appear in it.
            get { return _errors; }
        }

        public void AddError(EngineError engineError)
        {
            DataContract.NotNull(engineError, "engineError");
            _errors.Add(engineError);
        }
    }

    /// <summary>
    /// The exception that the engine hands to its callers, with the engine errors and a detail
    /// text.
    /// </summary>
    public class EngineException : Synetors.Reports.Client.Services.Report.BaseException
    {
        private readonly List<EngineError> _errors = new List<EngineError>();

        public EngineException()
        {
        }

        public EngineException(string message)
            : base(message)
        {
        }

        public EngineException(string message, Exception exception)
            : base(message, exception)
        {
        }

        public override IEnumerable<EngineError> Errors
        {
            get { return _errors; }
        }

        public override string Detail { get; set; }

        public void AddError(EngineError engineError)
        {
            DataContract.NotNull(engineError, "engineError");
            _errors.Add(engineError);
        }

        public void AddErrorRange(IEnumerable<EngineError> engineErrors)
        {
            DataContract.NotNull(engineErrors, "engineErrors");
            _errors.AddRange(engineErrors);
        }
    }
}
