/*
 * Contract for passing export progress counts and warnings to listeners.
 */
using System;

namespace Synetors.Reports.Engine
{
	internal interface IReportExporterEventsNotifier
	{
		void NotifyExportProgress(int elementsProcessed, int totalElements, bool isSaving);

		void NotifyExportWarning(Exception warning);
	}
}
