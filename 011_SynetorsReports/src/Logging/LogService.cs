using System.Collections.Generic;
using System.IO;

namespace Synetors.Reports.Logging
{
    /// <summary>
    ///     This is Public API to the logging system.
    /// </summary>
    public static class LogService
    {
        /// <summary>
        ///     internal log memory stream
        /// </summary>
        private static MemoryStream _log = new MemoryStream();

        /// <summary>
        /// All messages from every logger are appended through this one writer.
        /// </summary>
        private static StreamWriter _logWriter = new StreamWriter(_log);

        private static readonly object _logLock = new object();

        #region Public Properties

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public static bool IsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the enabled tags.
        /// </summary>
        /// <value>The enabled tags.</value>
        public static IEnumerable<string> EnabledTags { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [log addditional infor].
        /// </summary>
        /// <value><c>true</c> if [log addditional infor]; otherwise, <c>false</c>.</value>
        public static bool LogAdditionalInfo { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether to [log call stack].
        /// </summary>
        /// <value><c>true</c> if [log call stack]; otherwise, <c>false</c>.</value>
        public static bool LogCallStack { get; set; }

        /// <summary>
        ///     Gets or sets the log level.
        /// </summary>
        /// <value>The log level.</value>
        public static LogLevel LogLevel
        {
            get
            {
                return LogManager.LogLevel;
            }
            set
            {
                LogManager.LogLevel = value;
            }
        }

        /// <summary>
        ///     Gets the logged stream.
        /// </summary>
        /// <value>The logged stream.</value>
        public static MemoryStream LoggedStream
        {
            get
            {
                return _log;
            }
        }

        #endregion

        /// <summary>
        ///     Resets the log.
        /// </summary>
        public static void ResetLog()
        {
            // Callers that already took LoggedStream keep the old stream, holding the old
            // contents. Fetch LoggedStream again after a reset.
            lock (_logLock)
            {
                _log = new MemoryStream();
                _logWriter = new StreamWriter(_log);
            }
        }

        internal static void WriteMessage(string message)
        {
            lock (_logLock)
            {
                _logWriter.WriteLine(message);
                // The flush after each line makes the text visible in LoggedStream at once, at the
                // cost of one flush per message.
                _logWriter.Flush();
            }
        }
    }
}
