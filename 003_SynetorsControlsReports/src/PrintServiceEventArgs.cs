/*
 * Event argument types for the stages of printing: start, preparation start and finish, each page
 * becoming ready, the print dialog closing, and the end of printing. Each finish-type class has
 * one constructor taking an error and another taking a cancel flag, so an instance carries one or
 * the other. Page readiness carries the page number and the page total.
 */
using System;

namespace Synetors.Controls.Reports
{
    internal class PrintServiceStartedEventArgs : EventArgs
    {
        public PrintServiceStartedEventArgs()
            : base()
        { }
    }

    internal class PrintServiceFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Canceled false, so a handler can tell a failure from a cancellation.
        /// </summary>
        public PrintServiceFinishedEventArgs(Exception error)
            : base()
        {
            Error = error;
        }

        /// <summary>
        /// Leaves Error null; passing false gives arguments with neither a cancellation nor an
        /// error set.
        /// </summary>
        public PrintServiceFinishedEventArgs(bool canceled)
            : base()
        {
            Canceled = canceled;
        }

        public bool Canceled
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }
    }

    internal class PrintServicePageReadyEventArgs : EventArgs
    {
        /// <summary>
        /// Both numbers are stored exactly as passed, with no range check.
        /// </summary>
        public PrintServicePageReadyEventArgs(int pageNumber, int totalPages)
            : base()
        {
            PageNumber = pageNumber;
            TotalPages = totalPages;
        }
        public int PageNumber
        {
            get;
            private set;
        }

        public int TotalPages
        {
            get;
            private set;
        }
    }

    internal class PrintServicePreparingStartedEventArgs : EventArgs
    {
        public PrintServicePreparingStartedEventArgs()
            : base()
        { }
    }

    internal class PrintServicePreparingFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Like the finished arguments, this leaves Canceled false.
        /// </summary>
        public PrintServicePreparingFinishedEventArgs(Exception error)
            : base()
        {
            Error = error;
        }

        public PrintServicePreparingFinishedEventArgs(bool canceled)
            : base()
        {
            Canceled = canceled;
        }

        public bool Canceled
        {
            get;
            private set;
        }

        public Exception Error
        {
            get;
            private set;
        }
    }

    internal class PrintServicePrintDialogClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the cancel flag; no error can be reported when the dialog closes.
        /// </summary>
        public PrintServicePrintDialogClosedEventArgs(bool canceled)
            : base()
        {
            Canceled = canceled;
        }

        public bool Canceled
        {
            get;
            private set;
        }
    }
}
