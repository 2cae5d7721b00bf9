using System;
using System.Globalization;
using System.Linq;

namespace Synetors.Reports.Logging
{
    /// <summary>
    ///     SilverlightLogger
    /// </summary>
    internal class SilverlightLogger : LoggerBase
    {
        #region Fields

        /// <summary>
        /// The logger keeps this array for its whole life and uses it both for filtering and for
        /// the message prefix.
        /// </summary>
        private readonly string[] _tags;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SilverlightLogger" /> class.
        /// </summary>
        /// <param name="tags">The tags.</param>
        internal SilverlightLogger(string[] tags)
        {
            _tags = tags;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        ///     Gets the log level.
        /// </summary>
        /// <value>The log level.</value>
        public static LogLevel LogLevel { get; set; }

        /// <summary>
        ///     Gets a value indicating whether [log addditional infor].
        /// </summary>
        /// <value><c>true</c> if [log addditional infor]; otherwise, <c>false</c>.</value>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "..")]
        public bool LogAdditionalInfo
        {
            get
            {
                return LogService.LogAdditionalInfo;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether to [log call stack].
        /// </summary>
        /// <value><c>true</c> if [log call stack]; otherwise, <c>false</c>.</value>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "..")]
        public bool LogCallStack
        {
            get
            {
                return LogService.LogCallStack;
            }
        }

        #endregion

        /// <summary>
        ///     Logs a message with the given level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        public override void LogEvent(LogLevel level, string message)
        {
            // The cheap global level test runs first. The tag filter runs only when the level
            // passes.
            if (ShouldLogLevel(level))
            {
                if (ShouldLog())
                {
                    LogService.WriteMessage(this.MessageFactory.GetMessage(_tags, message));
                }
            }
        }

        /// <summary>
        ///     Logs a message with the given level and tag, and an exception.
        /// </summary>
        /// <param name="level">The log level to use for this message.</param>
        /// <param name="message">The text to log.</param>
        /// <param name="exception">An exception to log.</param>
        public override void LogEvent(LogLevel level, string message, Exception exception)
        {
            if (ShouldLogLevel(level))
            {
                if (ShouldLog())
                {
                    LogService.WriteMessage(this.MessageFactory.GetMessage(_tags, message, exception));
                }
            }
        }

        /// <summary>
        ///     Logs m ultiple parameters.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        /// <param name="parameters">The parameters.</param>
        public override void LogEvent(LogLevel level, string message, params object[] parameters)
        {
            if (ShouldLogLevel(level))
            {
                if (ShouldLog())
                {
                    // The arguments are formatted with the current culture, unlike the invariant
                    // header. Formatting runs only after both filters pass.
                    var formattedMessage =
                        string.Format(CultureInfo.CurrentCulture, message, parameters);
                    LogService.WriteMessage(this.MessageFactory.GetMessage(_tags, formattedMessage));
                }
            }
        }

        /// <summary>
        ///     Should this log with the given level.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldLog()
        {
            // Logging is off until IsEnabled is set, even when a level is configured.
            if (!LogService.IsEnabled)
            {
                return false;
            }

            // A null tag list blocks all output. There is no default of "all tags".
            if (LogService.EnabledTags == null)
            {
                return false;
            }

            // Every tag of this logger must be enabled. For example, tags {"A","B"} with only "A"
            // enabled log nothing.
            return _tags.All(tag => LogService.EnabledTags.Contains(tag));
        }

        /// <summary>
        ///     Should log
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns></returns>
        public override bool ShouldLog(string tag)
        {
           // Checks a single tag, independent of the tags this logger was created with.
           return LogService.IsEnabled && LogService.EnabledTags != null && LogService.EnabledTags.Contains(tag);
        }
    }
}
