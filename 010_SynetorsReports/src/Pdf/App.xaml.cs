using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Browser;

namespace Synetors.Reports.Pdf
{
    /// <summary>
    /// Provides application-specific behavior to the Silverlight application.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // Startup and Exit handlers are empty; only the unhandled-exception handler does work.
            base.Startup += Application_Startup;
            base.Exit += Application_Exit;
            this.UnhandledException += Application_UnhandledException;

            InitializeComponent();
        }

        /// <summary>
        /// Invoked when the application should load.
        /// </summary>
        /// <param name="sender">The originator of the event.</param>
        /// <param name="e">The event data related to the application startup event.</param>
        static void Application_Startup(object sender, StartupEventArgs e)
        {

        }

        /// <summary>
        /// Invoked when the application should exit.
        /// </summary>
        /// <param name="sender">The originator of the event.</param>
        /// <param name="e">The event data related to the application exit event.</param>
        static void Application_Exit(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Invoked when the application throws an unhandled exception.
        /// </summary>
        /// <param name="sender">The originator of the event.</param>
        /// <param name="e">The event data related to the unhandled exception.</param>
        static void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached the exception stays unhandled so the debugger can break on
            // it.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                // Marking it handled keeps the plugin running; the browser report is queued on the
                // UI thread because HtmlPage is only reachable from there.
                Deployment.Current.Dispatcher.BeginInvoke(() => ReportErrorToDOM(e));
            }
        }

        /// <summary>
        /// Reports the unhabdled exception on the Browser's javascript console 
        /// </summary>
        /// <param name="e">The event data related to the unhandled exception.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ok..")]
        static void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF becomes a literal \n so the text
                // fits inside the double-quoted JavaScript string built below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // Throwing in the page surfaces the error in the browser console; any failure here
                // is swallowed so reporting never raises a second unhandled exception.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception) { }
        }
    }
}
