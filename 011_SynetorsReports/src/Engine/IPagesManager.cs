using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// The interface encapsulating a pages manager, managing a list of pages.
    /// </summary>
    internal interface IPagesManager : IDisposable
    {
        #region methods

        void AddNewPage( Page page );

        Page GetPage( int pageNumber );

        /// <summary>
        /// Returns pages between from and to; check both against TotalPages before calling.
        /// </summary>
        IEnumerable<Page> GetPageRange( int from, int to );

        void ClearAll( );

        #endregion // methods

        #region properties

        int TotalPages
        {
            get;
        }

        #endregion // properties
    }
}
