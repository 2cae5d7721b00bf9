using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Logging
{
    /// <summary>
    ///     LogManager is the main controller
    /// </summary>
    internal static class LogManager
    {
        #region Fields

        #region Static fields

        /// <summary>
        /// Guards the tag-to-logger map, since GetLogger can be called from several threads.
        /// </summary>
        private static readonly object _tagLoggerLock = new object();

        private static readonly Dictionary<HashSet<string>, ILogger> _tagLoggers =
            new Dictionary<HashSet<string>, ILogger>(HashSet<string>.CreateSetComparer());

        #endregion Static fields

        #endregion Fields

        #region Properties

        #region Public properties

        /// <summary>
        ///     Gets the active log level.
        /// </summary>
        public static LogLevel LogLevel
        {
            get
            {
                return SilverlightLogger.LogLevel;
            }
            set
            {
                SilverlightLogger.LogLevel = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is remote log.
        /// </summary>
        /// <value><c>true</c> if this instance is remote log; otherwise, <c>false</c>.</value>
        public static bool IsRemoteLog { get; set; }

        #endregion Public properties

        #endregion Properties

        /// <summary>
        ///     Gets the logger.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <returns></returns>
        public static ILogger GetLogger(params string[] tags)
        {
            ILogger logger;

            lock (_tagLoggerLock)
            {
                // Keys are tag sets, so the order of the tags plays no part in the lookup.
                if (!_tagLoggers.TryGetValue(new HashSet<string>(tags), out logger))
                {
                    // The logger gets its own copy of the tag array, so later changes to the
                    // caller's array do not reach it.
                    logger = new SilverlightLogger(tags.ToArray());
                    _tagLoggers.Add(new HashSet<string>(tags), logger);
                }
            }
            // Nothing is filtered at this point. Tag and level checks run only when the returned
            // logger logs.
            return logger;
        }

        /// <summary>
        ///     Determines whether the specified level should log.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        public static bool ShouldLogLevel(LogLevel level)
        {
            // Off always blocks logging. Otherwise a message passes when the active level compares
            // at or above its level.
            return LogLevel != LogLevel.Off && LogLevel >= level;
        }

        /// <summary>
        ///     Logs the event.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="message">The message.</param>
        public static void LogEvent(LogLevel level, string[] tags, string message)
        {
            // Each of these overloads looks up a logger on every call before delegating.
            GetLogger(tags).LogEvent(level, message);
        }

        /// <summary>
        ///     Logs the event.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public static void LogEvent(LogLevel level, string[] tags, string message, Exception exception)
        {
            GetLogger(tags).LogEvent(level, message, exception);
        }

        /// <summary>
        ///     Logs the event.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="tags">The tags.</param>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        public static void LogEvent(LogLevel level, string[] tags, string message, params object[] parameters)
        {
            GetLogger(tags).LogEvent(level, message, parameters);
        }
    }
}
