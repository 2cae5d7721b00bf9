using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Tells that a page is stored and can be read: its number is the number of pages made so far.
    /// </summary>
    public class PageAvailableEventArgs : EventArgs
    {
        public PageAvailableEventArgs(int pageNumber) : this(pageNumber, null)
        {
        }

        public PageAvailableEventArgs(int pageNumber, Exception error)
        {
            this.PageNumber = pageNumber;
            this.Error = error;
        }

        public int PageNumber { get; private set; }

        public Exception Error { get; private set; }
    }
}
