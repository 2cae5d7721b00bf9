/*
 * Public contract for caller-supplied data: a name and an untyped sequence of records, both
 * read-only.
 */
using System.Collections;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Exposes methods for edternal datasources.
    /// </summary>
    public interface IExternalDataSource
    {
        #region Methods

        string DataSourceName
        {
            get;
        }


        /// <summary>
        /// Untyped, so records of any type can be supplied.
        /// </summary>
        IEnumerable Data
        {
            get;
        }


        #endregion // Methods
    }
}
