using System;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
    /// <summary>
    /// Creates a positioned, sized horizontal line instance from its definition.
    /// </summary>
    internal class HorizontalLineProcessor : IReportItemProcessor
    {
        #region Fields

        private readonly HorizontalLine _horizontalLineDefinition;
		private readonly IReportItemProcessorHost _processorHost;
        
        #endregion

        #region Constructor
        
        public HorizontalLineProcessor(HorizontalLine horizontalLineDefinition, IReportItemProcessorHost processorHost)
        {
            _horizontalLineDefinition = horizontalLineDefinition;
            _processorHost = processorHost;

            ProcessingStatus = ProcessingStatus.None;
        } 

        #endregion

        #region IReportItemProcessor members
		
		/// <summary>
        /// Actual reportItem definition processed by instance of this class.
        /// </summary>
		public Synetors.Reports.ReportItem ReportItemDefinition { get { return _horizontalLineDefinition; } }
        
        /// <summary>
        /// Current state of processing Horizontal Line. Values: 0 - Processing not started. 1 - Processing finished.
        /// </summary>
        public ProcessingStatus ProcessingStatus { get; private set; }

        /// <summary>
        /// A reportItem instance generation. 
        /// </summary>
        /// <param name="boundaries">Boundaries of location where result reportItem should 'sit' on report view..</param>
		/// <returns>Reference to result reportItem that is <see cref="Synetors.Reports.Instance.ReportItem"/>.</returns>
        public Synetors.Reports.Instance.ReportItem ProcessItem(Rectangle boundaries)
        {
            DataContract.NotNull(boundaries, "boundaries");

            try
            {
                //Get all values for sizes and location
                double width = double.IsNaN(_horizontalLineDefinition.Width.Value) ? boundaries.Width : _horizontalLineDefinition.Width.InPixels;
                // The height is always the line thickness; the boundary height is ignored.
                double height = _horizontalLineDefinition.LineThickness.InPixels;

                //Create instance
                var result = new Synetors.Reports.Instance.HorizontalLine(_horizontalLineDefinition);

                //Set instance values
                result.PositionXInPx = boundaries.Left;
                result.PositionYInPx = boundaries.Top;
                result.WidthInPx = width;
                result.HeightInPx = height;
                // Clipping matches the full size so the whole line is shown.
                result.ClipW = width;
                result.ClipH = height;

                //Make identification of binding and format to evaluate and get control engine
                this._processorHost.ResolveBindings(result);

                //Set status
                ProcessingStatus = ProcessingStatus.Processed;

                //Return 
                return result;
            }
            catch (InternalEngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is reported as an error tied to this line definition, keeping
                // the original as inner exception.
                ReportItemProcessorEngineError error = new ReportItemProcessorEngineError(this.ReportItemDefinition, ErrorSeverity.Error);
                throw new InternalProcessorException(error.Message, ex);
            }
        }

        /// <summary>
        /// Cancels generation of the reportItem.
        /// </summary>
        public void Cancel()
        {
            
        } 
        #endregion
    }
}
