/*
 * Contract for loading a report or an assembly, with an event that carries download-completed
 * arguments.
 */
using System;
using System.Reflection;

namespace Synetors.Reports.Engine
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", 
		"CA1711:IdentifiersShouldNotHaveIncorrectSuffix", 
		Justification = "The downloading nature of this class justifies the event suffix")]
	internal interface IReportLoader
	{
		event EventHandler<ReportDownloadCompletedEventArgs> DownloadCompleted;

		Report LoadReport();

		/// <summary>
		/// Takes no arguments, so the source of the assembly comes from the implementing loader.
		/// </summary>
		Assembly LoadAssemblyFromUri();
	}


}
