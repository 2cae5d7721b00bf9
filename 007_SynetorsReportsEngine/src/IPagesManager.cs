using System;
using System.Collections.Generic;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Pages are numbered from 1, and TotalPages holds the highest page number stored.
    /// </summary>
    internal interface IPagesManager : IDisposable
    {
        /// <summary>
        /// Add page to persistence.
        /// </summary>
        /// <param name="page">Page to persist.</param>
        void AddNewPage(Page page);

        /// <summary>
        /// Gets page from persistence.
        /// </summary>
        /// <param name="pageNumber">The page number of page to restore from persistence.</param>
        /// <returns>Page.</returns>
        Page GetPage(int pageNumber);

        /// <summary>
        /// Retrieves <see cref="Page"/>s from persistence.
        /// </summary>
        /// <param name="from">First page in the range to restore.</param>
        /// <param name="to">Last page in the range to restore.</param>
        /// <returns>Collection of <see cref="Page"/>s.</returns>
        IEnumerable<Page> GetPageRange(int from, int to);

        /// <summary>
        /// Gets count of pages in the persistence.
        /// </summary>
        int TotalPages { get; set; }

        /// <summary>
        /// Remove all pages.
        /// </summary>
        void ClearAll();
    }
}
