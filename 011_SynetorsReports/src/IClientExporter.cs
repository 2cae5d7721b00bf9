using System;
using System.Collections.Generic;
using System.IO;

namespace Synetors.Reports
{
    /// <summary>
    /// Abstracts report document renderer.
    /// </summary>
    public interface IClientExporter : IDisposable
    {
        #region events
        /// <summary>
        /// Occurs on export start.
        /// </summary>
        event EventHandler<EventArgs> ExportStarted;

        /// <summary>
        /// Occurs on export completion.
        /// </summary>
        event EventHandler<ExportCompletedEventArgs> ExportCompleted;

        /// <summary>
        /// Occurs on canceled export.
        /// </summary>
        event EventHandler<ExportCanceledEventArgs> ExportCanceled;

        /// <summary>
        /// Occurs on export progress change.
        /// </summary>
        event EventHandler<ExportProgressEventArgs> ExportProgress;
        
        #endregion

        #region properties
        /// <summary>
        /// Service definition uri.
        /// </summary>
        Uri DefinitionUri { get; }

        /// <summary>
        /// Service endpoint uri.
        /// </summary>
        Uri ServiceEndpointUri { get; }

        /// <summary>
        /// External data sources for databinding.
        /// </summary>
        IEnumerable<DataSourceValue> DataSources { get; set; }

        /// <summary>
        /// Report parameters values.
        /// </summary>
        IEnumerable<ParameterValue> Parameters { get; set; }

        /// <summary>
        /// External fonts to be used in report.
        /// </summary>
        IEnumerable<EmbeddedFont> EmbeddedFonts { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Initiate asynchronous export.
        /// </summary>
        /// <param name="targetStream">Target stream.</param>
        /// <param name="renderingFormat">Rendering format.</param>
        void ExportAsync(Stream targetStream, string renderingFormat);

        /// <summary>
        /// Cancels running export.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Obtains available rendering formats.
        /// </summary>
        IEnumerable<string> AvailableFormats { get; }  
        #endregion
    }
}
