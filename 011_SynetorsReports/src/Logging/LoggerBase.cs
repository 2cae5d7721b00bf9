using System;

namespace Synetors.Reports.Logging
{
    /// <summary>
    ///     LoggerBase base for lgging classes
    /// </summary>
    internal abstract class LoggerBase : ILogger
    {
        #region Fields

        /// <summary>
        ///     TraceSourceName const for TraceSource
        /// </summary>
        protected const string TraceSourceName = "NetAdvantageReporting";

        private readonly MessageFactory _messageFactory;

        #endregion Fields

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoggerBase" /> class.
        /// </summary>
        protected LoggerBase()
        {
            // Only a SilverlightLogger receives a working factory here; for any other subclass the
            // cast gives null, so the factory holds no logger.
            _messageFactory = new MessageFactory(this as SilverlightLogger);
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        ///     Logs an event with a given level and tag
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        public abstract void LogEvent(LogLevel level, string message);

        /// <summary>
        ///     Logs an event with a given level and tag with exception
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public abstract void LogEvent(LogLevel level, string message, Exception exception);

        /// <summary>
        ///     Logs events with arguments
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="parameters"></param>
        public abstract void LogEvent(LogLevel level, string message, params object[] parameters);

        /// <summary>
        ///     Should this log with the given level
        /// </summary>
        /// <returns></returns>
        public abstract bool ShouldLog();

        /// <summary>
        ///     Should log
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
        public abstract bool ShouldLog(string tag);

        /// <summary>
        /// Shared with subclasses so every LogEvent override builds its text the same way.
        /// </summary>
        protected MessageFactory MessageFactory
        {
            get
            {
                return _messageFactory;
            }
        }

        /// <summary>
        ///     Does this logger log events at or below the specified level?
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        public virtual bool ShouldLogLevel(LogLevel level)
        {
            // The threshold is global through LogManager; it is not set per logger or per tag.
            return LogManager.ShouldLogLevel(level);
        }

        /// <summary>
        /// The helpers below only fix the level. All filtering happens in the LogEvent overrides.
        /// </summary>
        public void Info(string message)
        {
            LogEvent(LogLevel.Info, message);
        }

        public void Info(string message, Exception exception)
        {
            LogEvent(LogLevel.Info, message, exception);
        }

        /// <summary>
        /// The message is a composite format string filled from the parameters, so literal braces
        /// in it must be doubled.
        /// </summary>
        public void InfoFormatted(string message, params object[] parameters)
        {
            LogEvent(LogLevel.Info, message, parameters);
        }

        public void Warn(string message)
        {
            LogEvent(LogLevel.Warning, message);
        }

        public void Warn(string message, Exception exception)
        {
            LogEvent(LogLevel.Warning, message, exception);
        }

        public void WarnFormatted(string message, params object[] parameters)
        {
            LogEvent(LogLevel.Warning, message, parameters);
        }

        public void Error(string message)
        {
            LogEvent(LogLevel.Error, message);
        }

        public void Error(string message, Exception exception)
        {
            LogEvent(LogLevel.Error, message, exception);
        }

        public void ErrorFormatted(string message, params object[] parameters)
        {
            LogEvent(LogLevel.Error, message, parameters);
        }

        public void Fatal(string message)
        {
            LogEvent(LogLevel.Fatal, message);
        }

        public void Fatal(string message, Exception exception)
        {
            LogEvent(LogLevel.Fatal, message, exception);
        }

        public void FatalFormatted(string message, params object[] parameters)
        {
            LogEvent(LogLevel.Fatal, message, parameters);
        }
        #endregion Public methods
    }
}
