using System;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Interface for the Instance Model builder object
    /// </summary>
	internal interface IReportInstanceModelBuilder
	{ 

		/// <summary>
		/// Raised for each page the builder creates during BuildReport.
		/// </summary>
		event EventHandler<PageAvailableEventArgs> PageCreatedHandler;

		/// <summary>
		/// Starts the model building process.
		/// </summary>
		void BuildReport( );

	}
}
