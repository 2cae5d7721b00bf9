namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Represents data cursor bookmark.
    /// </summary>
    internal interface IDataCursorBookmark
    {
        #region Properties
        /// <summary>
        /// Index is a position in DataCursor, so pair it with that cursor when restoring.
        /// </summary>
        int Index { get; }

        IRandomAccessDataCursor DataCursor { get; }

        #endregion // Properties
    }
}
