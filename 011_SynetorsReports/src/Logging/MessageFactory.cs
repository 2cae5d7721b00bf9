/*
 * Formats log lines as "[long time][tags] Message=text", with the time taken from the local clock,
 * and returns the string without writing it anywhere. The plain overload may also append thread
 * and browser details and a call stack, depending on the logger's LogAdditionalInfo and
 * LogCallStack flags at the time of the call. The exception overload skips both extras and adds
 * the exception's message and stack trace on a new line.
 */
#pragma warning disable 1591

namespace Synetors.Reports.Logging
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows.Browser;

    /// <summary>
    ///     MessageFactory class
    /// </summary>
    internal class MessageFactory
    {
        /// <summary>
        /// Consulted on every plain GetMessage call for the two optional-detail flags, which
        /// SilverlightLogger reads from LogService, so changes there apply to the next message.
        /// </summary>
        private SilverlightLogger _logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MessageFactory" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public MessageFactory(SilverlightLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        ///     Gets the message.
        /// </summary>
        /// <param name="tags">The tag.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "..")]
        internal string GetMessage(string[] tags, string message)
        {
            const string mainmessage = "[{0}][{1}] Message={2}";

            var tag = GetTags(tags);

            var time = DateTime.Now.ToLongTimeString();

            // Example: tags {"Chart","Data"} and text "done" give "[<time>][Chart, Data]
            // Message=done".
            var traceMessage = string.Format(CultureInfo.InvariantCulture, mainmessage, time, tag, message);

            if (_logger.LogAdditionalInfo)
            {
                // The details are appended straight after the message text with no separator, and
                // each field ends in \r\n.
                var info = string.Format(
                    CultureInfo.InvariantCulture,
                    "ThreadID= {0} \r\n Browser Product Name= {1} \r\n Browser Product Version= {2} \r\n Browser Platform= {3} \r\n Browser Name= {4} \r\n Cookies Enabled= {5} \r\n",
                    Thread.CurrentThread.ManagedThreadId,
                    HtmlPage.BrowserInformation.ProductName,
                    HtmlPage.BrowserInformation.ProductVersion,
                    HtmlPage.BrowserInformation.Platform,
                    HtmlPage.BrowserInformation.Name,
                    HtmlPage.BrowserInformation.CookiesEnabled);
                traceMessage += info;
            }

            if (_logger.LogCallStack)
            {
                // Appended directly after the preceding text, followed by one method name per
                // line.
                var callStack = "Callstack= " + GetStackTrace();
                traceMessage += callStack;
            }

            return traceMessage;
        }

        /// <summary>
        ///     Gets the message.
        /// </summary>
        /// <param name="tags">The tag.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "..")]
        internal string GetMessage(string[] tags, string message, Exception exception)
        {
            const string mainmessage = "[{0}][{1}] Message={2}";

            var tag = GetTags(tags);

            var time = DateTime.Now.ToLongTimeString();

            var traceMessage = string.Format(CultureInfo.InvariantCulture, mainmessage, time, tag, message);

            // The exception must not be null, since its Message and StackTrace are read here.
            var exceptionMessage = string.Format(
                CultureInfo.InvariantCulture, "Exception [Message \"{0}\", StackTrace: {1}]", exception.Message, exception.StackTrace);

            return traceMessage + "\r\n" + exceptionMessage;
        }

        /// <summary>
        /// Joins tags with ", " and returns a single tag unchanged; it reads tags[0] first, so an
        /// empty array throws IndexOutOfRangeException rather than yielding an empty string.
        /// </summary>
        private static string GetTags(string[] tags)
        {
            var stringTags = tags[0];
            for (var i = 1; i < tags.Length; i++)
            {
                stringTags += ", " + tags[i];
            }
            return stringTags;
        }

        private static string GetStackTrace()
        {
            // The trace is captured here, so it includes this method and GetMessage as well as the
            // logging callers above them.
            var stkTrace = new StackTrace();
            var stackFrames = stkTrace.GetFrames();

            StringBuilder stackMessage = new StringBuilder();
            foreach (var frame in stackFrames)
            {
                // Only the method name is kept, with no declaring type, parameters or line
                // numbers.
                stackMessage.AppendLine(frame.GetMethod().Name);
            }

            return stackMessage.ToString();
        }
    }
}
