namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides cursor for random access enumeration over data source.
    /// </summary>
    /// <remarks>
    /// Provides random access ennumeration which takes into account grouping, and is not affected by manupulations with <see cref="IReportDataSource"/>
    /// </remarks>
    internal interface IRandomAccessDataCursor : IDataCursor
    {
        int Count { get; }

        int IndexOf( object value );

        object this[int index]
        {
            get;
        }

        /// <summary>
        /// A bookmark saves the position so GotoBookmark can return to it after further moves.
        /// </summary>
        IDataCursorBookmark GetBookmark();

        void GotoBookmark( IDataCursorBookmark bookmark );
    }
}
