/*
 * A report data source that can derive a processed source from data requirements in an evaluation
 * context. It can also open a cursor and exposes its model source, id and enumerator.
 */
using System;
using System.Collections;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine
{
	#region IReportDataSource
	 
	 internal interface IReportDataSource
	 {
		IReportDataSource GetProcessedDataSource( IDataRequirements dataRequirements, IEvaluationContext evaluationContext );

		IReportDataSourceCursor GetCursor( );

		DataSource CurrentModelDataSource
		{
			get;
		}

		Guid ReportDataSourceId
		{
			get;
		}

		/// <summary>
		/// A property, not a method, so it is read without parentheses and foreach does not bind to
		/// it.
		/// </summary>
		IEnumerator GetEnumerator
		{
			get;
		}
    }
	
	#endregion // IReportDataSource
}
