using System;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine.Controls
{
    /// <summary>
    /// Creates a positioned, sized label instance from its definition, before any text growth.
    /// </summary>
    internal class LabelProcessor : IReportItemProcessor
    {
        #region Fields
		
		private readonly Label _labelDefinition;
		private readonly IReportItemProcessorHost _processorHost;
        
        #endregion

        #region Constructor

        public LabelProcessor(Label label, IReportItemProcessorHost processorHost)
        {
            _labelDefinition = label; 
			_processorHost = processorHost;
            ProcessingStatus = ProcessingStatus.None;
        } 
        
        #endregion

        #region IReportItemProcessor Members

		/// <summary>
		/// Actual ReportItem definition processed by instance of this class.
		/// </summary>
		public Synetors.Reports.ReportItem ReportItemDefinition { get { return _labelDefinition; } }

        /// <summary>
        /// Current state of processing label. Values: 0 - Processing not started. 1 - Processing finished.
        /// </summary>
        public ProcessingStatus ProcessingStatus { get; private set; }

        /// <summary>
        /// A ReportItem instance generation.
        /// </summary>
        public Synetors.Reports.Instance.ReportItem ProcessItem(Rectangle boundaries)
        {
            DataContract.NotNull(boundaries, "boundaries");

            try
            {
                //Get all values for sizes and location
                var width = (!double.IsNaN(_labelDefinition.Width.Value) && _labelDefinition.Width.Value != 0) ? _labelDefinition.Width.InPixels : boundaries.Width;
                var height = (!double.IsNaN(_labelDefinition.Height.Value) && _labelDefinition.Height.Value != 0) ? _labelDefinition.Height.InPixels : boundaries.Height;

                //Create instance
                var result = new Synetors.Reports.Instance.Label(_labelDefinition);
                
                //Set instance values
                result.PositionXInPx = boundaries.Left;
                result.PositionYInPx = boundaries.Top;
                result.WidthInPx = width;
                result.HeightInPx = height;
                // Clipping starts at the full size; measuring may grow the height later.
                result.ClipW = width;
                result.ClipH = height;
				
				//-- FORMATTING
				result.Text = _labelDefinition.Text;

                //Make identification of binding and format to evaluate and get control engine.
                _processorHost.ResolveBindings(result);

                //Set status
                ProcessingStatus = ProcessingStatus.Processed;

                //Return 
                return result;
            }
            catch(InternalEngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Other failures become one processor error for this label, with the original
                // exception kept.
                ReportItemProcessorEngineError error = new ReportItemProcessorEngineError(this.ReportItemDefinition, ex, ErrorSeverity.Error);
                throw new InternalProcessorException(error.Message, ex);
            }
        }

        /// <summary>
        /// Cancels generation of the ReportItem.
        /// </summary>
        public void Cancel()
        {
        } 

        #endregion
    }
}
