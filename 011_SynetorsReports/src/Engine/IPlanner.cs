/*
 * Planning contract for a report run. After initialization it hands out report data sources by id,
 * or for a data region and cursor. It removes them at several scopes and supplies the processing
 * scheme for a report item. It also exposes invoice mode and whether data sources are serialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Synetors.Reports.Expressions;
using System.Windows;
using System.Reflection.Emit;

namespace Synetors.Reports.Engine
{
    internal interface IPlanner
    {
        #region Methods

        bool IsInvoiceMode
        {
            get;
        }


        bool SerializeDataSources
        {
            get;
        }


        void InitializePlanner( );

        // Processors
        IReportDataSource GetDataSourceById( Guid dataSourceId );

        void RemoveDataSourceById( Guid dataSourceId );


        /// <summary>
        /// Takes the cursor as well as the region, so one region may map to different sources at
        /// different cursor positions.
        /// </summary>
        IReportDataSource GetDataSourceFor( IDataRegion dataRegion, IReportDataSourceCursor dataCursor );

        void RemoveDataSourceFor( IDataRegion dataRegion );

        /// <summary>
        /// Same as the single-argument overload, but also takes a cursor location.
        /// </summary>
        void RemoveDataSourceFor( IDataRegion dataRegion, IDataCursorLocation dataCursorLocation );

        void RemoveAllDataSources( );

        IDataProcessingScheme GetDataProcessingSchemeFor( ReportItem item );
        #endregion // Methods
    }
}
