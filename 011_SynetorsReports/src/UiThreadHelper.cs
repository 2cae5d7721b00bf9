using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Synetors.Reports
{
    internal class UiThreadHelper
    {
        /// <summary>
        /// Saves UI dispatcher.
        /// </summary>
        private static Dispatcher _dispatcher;

        private static readonly object Lock = new object();

        /// <summary>
        /// Check whether caller thread is UI thread.
        /// </summary>
        /// <returns>True if calle thread is UI thread, false otherwise.</returns>
        internal static bool IsAlreadyInUiThread()
        {
            // Reading UiThreadDispatcher here may itself capture the deployment dispatcher on
            // first use.
            return UiThreadDispatcher.CheckAccess();
        }

        /// <summary>
        /// Returns current UI dispatcher.
        /// </summary>
        internal static Dispatcher UiThreadDispatcher
        {
            get
            {
                lock (Lock)
                {
                    // The dispatcher is taken lazily from the deployment unless it has been set
                    // beforehand.
                    if(_dispatcher == null)
                    {
                        _dispatcher = Deployment.Current.Dispatcher;
                    }
                    return _dispatcher;
                }
            }
            // The setter does not take the lock that the getter uses.
            set { _dispatcher = value; }
        }

        /// <summary>
        /// Run specified function inside UI thread.
        /// </summary>
        /// <param name="function">Function to be evaluated.</param>
        /// <param name="exceptionBuilder">Builder to use in case of exception aggregation.</param>
        /// <typeparam name="T">Type parameter of returned type of the passed function.</typeparam>
        /// <returns>Value which is returned by the function.</returns>
        /// <remarks>This method implements synchronous calling in UI thread.</remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need to handle exception in that way in order to propagate them.")]
        internal static T EvaluateInUiThread<T>(Func<T> function, Func<Exception, Exception> exceptionBuilder)
        {
            AutoResetEvent wait = new AutoResetEvent(false);
            Exception e = null;
            T returnValue = default(T);
            // When the caller is already on the UI thread, the function runs directly, because
            // queuing it and then waiting would block that thread forever.
            if (IsAlreadyInUiThread())
            {
                try
                {
                    returnValue = function();
                }
                catch (Exception exc)
                {
                    e = exc;
                }
            }
            else
            {
                UiThreadDispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        returnValue = function();
                    }
                    catch (Exception exc)
                    {
                        e = exc;
                    }
                    finally
                    {
                        wait.Set();
                    }
                });

                // This blocks until the queued call finishes; the finally block sets the event
                // even when the function throws.
                wait.WaitOne();
            }

            if (e != null)
            {
                // Exceptions are never rethrown as they are; the builder's result is thrown, and
                // the original exception is passed to it.
                throw exceptionBuilder(e);
            }

            return returnValue;
        }

        /// <summary>
        /// Run specified action inside UI thread.
        /// </summary>
        /// <param name="action">Action to be run.</param>
        /// <param name="exceptionBuilder">Builder to use in case of exception aggregation.</param>
        /// <remarks>This method implements synchronous calling in UI thread.</remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need to handle exception in that way in order to propagate them.")]
        internal static void DoInUiThread(Action action, Func<Exception, Exception> exceptionBuilder)
        {
            AutoResetEvent wait = new AutoResetEvent(false);
            Exception e = null;
            // This runs inline on the UI thread for the same reason as in EvaluateInUiThread:
            // waiting there would deadlock.
            if (IsAlreadyInUiThread())
            {
                try
                {
                    action();
                }
                catch (Exception exc)
                {
                    e = exc;
                }
            }
            else
            {
                UiThreadDispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception exc)
                    {
                        e = exc;
                    }
                    finally
                    {
                        wait.Set();
                    }
                });

                // The calling thread blocks until the action has run on the UI thread.
                wait.WaitOne();
            }

            if (e != null)
            {
                throw exceptionBuilder(e);
            }
        }
    }
}
