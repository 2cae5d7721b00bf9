using System;

namespace Synetors.Reports.Logging
{
    /// <summary>
    ///     A logger of one set of tags; LoggerBase implements it.
    /// </summary>
    internal interface ILogger
    {
        void LogEvent(LogLevel level, string message);
        void LogEvent(LogLevel level, string message, Exception exception);
        void LogEvent(LogLevel level, string message, params object[] parameters);
        bool ShouldLog();
        bool ShouldLog(string tag);
        bool ShouldLogLevel(LogLevel level);
        void Info(string message);
        void Info(string message, Exception exception);
        void InfoFormatted(string message, params object[] parameters);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void WarnFormatted(string message, params object[] parameters);
        void Error(string message);
        void Error(string message, Exception exception);
        void ErrorFormatted(string message, params object[] parameters);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
        void FatalFormatted(string message, params object[] parameters);
    }

    /// <summary>
    ///     Log levels from the most severe up: a threshold logs its own level and every level
    ///     before it (LogManager.ShouldLogLevel); Off logs nothing.
    /// </summary>
    public enum LogLevel
    {
        Off = 0,
        Fatal = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5,
    }
}
