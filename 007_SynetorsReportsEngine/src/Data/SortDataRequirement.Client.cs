using System;
using Synetors.Reports.Expressions;

 namespace Synetors.Reports.Engine.Data
{
	/// <summary>
	/// Contains information about a sort operation over a 
	/// particular <see cref="Expression"/> when using
	/// a <see cref="EnumerableDataSource"/>.
	/// </summary>
	internal class SortDataRequirement : ISortDataRequirement
	{
		/// <summary>
		/// Gets or sets the expression used for sorting.
		/// </summary>
		public Expression Expression { get; set; }

		/// <summary>
		/// Gets or sets whether the sorting should be descending.
		/// </summary>
		public bool IsDesc { get; set; }
	}

	/// <summary>
	/// An exception which is raised when a data source 
	/// is requested that does not exist in the report.
	/// </summary>
	/// <seealso cref="LocalReportExecutionEngine"/>
	/// <seealso cref="ReportingEngine"/>
	public class UnknownDataSourceException: InternalEngineException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownDataSourceException"/> class.
		/// </summary>
		public UnknownDataSourceException() : base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownDataSourceException"/> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public UnknownDataSourceException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownDataSourceException"/> class
		/// with a specified error message and a reference to the inner exception that is 
		/// the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="exception">The exception that is the cause of the current exception. If innerException is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public UnknownDataSourceException(string message, Exception exception) : base(message, exception) { }
	}
}
