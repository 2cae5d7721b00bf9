using System;
using System.Collections.Generic;
using System.IO;

namespace Synetors.Reports
{
    /// <summary>
    /// Abstracts report document renderer.
    /// </summary>
    public interface IServerExporter : IDisposable
    {
        #region properties

        /// <summary>
        /// External data sources for databinding.
        /// </summary>
        IEnumerable<DataSourceValue> DataSources { get; set; }

        /// <summary>
        /// Report parameters values.
        /// </summary>
        IEnumerable<ParameterValue> Parameters { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Performs export.
        /// </summary>
        /// <param name="targetStream">Target stream.</param>
        /// <param name="renderingFormat">Rendering format.</param>
        void Export(Stream targetStream, string renderingFormat);

        /// <summary>
        /// Obtains available rendering formats.
        /// </summary>
        IEnumerable<string> AvailableFormats { get; }
        #endregion
    }
}
