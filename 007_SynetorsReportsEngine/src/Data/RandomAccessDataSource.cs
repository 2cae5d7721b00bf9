/*
 * Wraps a caller-supplied IList so records can be counted, searched and read or written by
 * position, and enumerated through both the GetEnumerator property and IEnumerable. The
 * processing, cursor and model-data-source members throw NotSupportedException, so the wrapper
 * serves only as indexed storage.
 */
using System;
using System.Collections;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// A random-access wrapper around a list of records.
    /// </summary>
    internal class RandomAccessDataSource : IRandomAccessDataSource, IEnumerable
    {
        private readonly IList _items;
        private readonly Guid _guid;

        public RandomAccessDataSource(IList items)
        {
            _items = items;
            // A fresh identifier per instance, so two wrappers over the same list still report
            // different ReportDataSourceId values.
            _guid = Guid.NewGuid();
        }

        #region IReportDataSource Members

        public IReportDataSource GetProcessedDataSource( IDataRequirements dataRequirements, Expressions.IEvaluationContext evaluationContext )
        {
            throw new NotSupportedException();
        }

        public IReportDataSourceCursor GetCursor()
        {
            throw new NotSupportedException();
        }

        public Synetors.Reports.DataSource CurrentModelDataSource
        {
            get { throw new NotSupportedException(); }
        }

        public Guid ReportDataSourceId { get { return _guid; } }

        public IEnumerator GetEnumerator { get { return _items.GetEnumerator();} }

        #endregion

        #region IRandomAccessDataSource Members

        public int Count { get { return _items.Count;} }

        public int IndexOf(object value)
        {
            return _items.IndexOf(value);
        }

        public object this[int index]
        {
            get
            {
                return _items[index];
            }
            set
            {
                _items[index] = value;
            }
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Delegates to the GetEnumerator property, so both enumeration routes walk the wrapped
            // list directly.
            return GetEnumerator;
        }

        #endregion

        public void Dispose()
        {
            // Empties the list passed to the constructor itself, since only its reference is
            // stored, so anyone else holding that list sees it cleared.
            if (_items != null)
                _items.Clear();
        }
    }
}
