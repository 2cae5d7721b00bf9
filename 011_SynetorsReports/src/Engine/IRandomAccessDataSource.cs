/*
 * Extends a report data source with a count, lookup of an index by value, and positional access
 * through an indexer.
 */
namespace Synetors.Reports.Engine
{
    internal interface IRandomAccessDataSource : IReportDataSource
    {
        #region Properties
        int Count
        {
            get;
        }

        int IndexOf( object value );

        object this[int index]
        {
            get;
        }
        #endregion // Properties
    }
}
