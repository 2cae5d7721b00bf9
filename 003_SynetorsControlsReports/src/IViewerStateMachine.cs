/*
 * Declares the viewer's control surface: report source, data source and parameter properties,
 * rendering, repagination, export to a stream, printing, cancellation, error checks and page
 * navigation hooks. IsExporting and IsPrinting expose busy states as read-only flags, and
 * TotalPages exposes the page count read-only. The rendering engine factory is settable, so the
 * engine used for processing can be swapped in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using SL = System.Windows.Controls;
namespace Synetors.Controls.Reports
{
    internal interface IViewerStateMachine
    {
        bool IsVisualReady { get; set; }
        bool IsExporting { get; }
        bool IsPrinting { get; }
        System.Uri DefinitionUri { get; set; }
        System.Uri ServerUri { get; set; }
        Synetors.Reports.Report ReportDefinition { get; set; }
        IEnumerable<DataSource> DataSources { get; set; }
        IDictionary<string, string> SelectedParameterValues { get; set; }
        Synetors.Reports.Engine.ReportProcessingMode ProcessingMode { get; set; }
        int TotalPages { get; }
        //We use the below property to disallow user clicks during "Repaginate" operation.
        bool ChangingSettingsDemarcationFlag { get; set; }
        
        PageSettingsData CurrentPageSettingsData { get; set; }        
        void ApplyAutoRender();
        void Render(bool firstRender, IDictionary<string, string> selectedParameterValues);
        void Repaginate(PageSettingsData pageSettingsData);
        /// <summary>
        /// Writes into the caller's stream in the named rendering format, using the given viewbox
        /// factory and embedded fonts.
        /// </summary>
        void Export(Stream targetStream, string renderingFormat, IViewboxFactory viewboxFactory, IEnumerable<Synetors.Reports.EmbeddedFont> embeddedFonts);
        void PrintWithDialog();
        void CancelPrinting();
        void CancelExport();
        void Cancel();
        bool CheckIfErrorOccurred(Exception ex);
        bool CheckIfErrorOccurred(Exception ex, bool stopProcessing);
        void ClosePreview();
        IRenderingEngineFactory RenderingEngineFactory { get; set; }

        void GetParametersValues(IDictionary<string, string> selectedParameterValues);
        void ParametersReady(IDictionary<string, string> selectedParameterValues);
        bool CanNavigate();
        /// <summary>
        /// Receives both the current page number and the requested new one.
        /// </summary>
        void CurrentPageChanged(int actualPage, int newPage);
        /// <summary>
        /// Matches the standard event handler signature, so it can be subscribed directly to an
        /// event.
        /// </summary>
        void ErrorClosed(object sender, EventArgs e);
    }
}
