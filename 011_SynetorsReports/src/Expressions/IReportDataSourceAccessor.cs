using System;
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Gives expressions the field values of the current record or group, and caches aggregate
    /// values for them. The engine's ReportDataSourceAccessor implements it.
    /// </summary>
    internal interface IReportDataSourceAccessor
    {
        DataSource CurrentDataSource { get; }

        IEnumerable<object> CurrentGroupPath { get; }

        object GetValue(string fieldName);

        IEnumerable<object> GetValues(Func<object, object> selector);

        IEnumerable<object> GetValues(Func<object, object> selector, string scope);

        void AddCachedValue(object expression, object value);

        bool TryGetCachedValue(object expression, out object value);
    }
}
