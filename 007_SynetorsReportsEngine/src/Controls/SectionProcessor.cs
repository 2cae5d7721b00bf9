/*
 * Lays out one report section's child controls into a section instance, one step at a time, and is
 * called again for each step until the section is complete. The constructor keeps only the
 * children that overlap the section rectangle and sorts them by top. ProcessItem asks the host for
 * a nested processor per control, places each returned instance and keeps the processors that came
 * back Suspended. On the next call those suspended processors are resumed first, in index order,
 * before untouched controls continue, while DisplacementManagerForProcessing supplies each
 * control's top and adjusts the container height. ProcessingStatus becomes Complete once every
 * control is done and nothing remains suspended, or when the section instance is invisible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Synetors.Reports.Instance;
using Synetors.Reports.Engine.Measuring;

namespace Synetors.Reports.Engine.Controls
{
	internal class SectionProcessor : IReportItemProcessor
	{
		/// <summary>
		/// Tolerance added to step heights; once the section already holds an item, a step with
		/// less than this height left stops placing controls.
		/// </summary>
		private const double Epsilon = 0.01;
		private readonly IReportItemProcessorHost _processorHost;
        private readonly DisplacementManagerForProcessing _displacementManager;
		/// <summary>
		/// Processors whose last ProcessItem returned Suspended, keyed by the control's index in
		/// _sectionControlsToProcess; an entry is removed when that processor reports Complete.
		/// </summary>
		private readonly Dictionary<int, IReportItemProcessor> _suspendedProcessors = new Dictionary<int, IReportItemProcessor>();
		private readonly CancelationStatus _cancelationStatus;
		private readonly Section _sectionDefinition;
		private readonly Rectangle _sectionDefinitionRectangle;
		/// <summary>
		/// Overlapping children sorted by definition top; every control index in this class refers
		/// to this array and to the same position in _sectionControlsRectangles.
		/// </summary>
		private readonly ReportItem[] _sectionControlsToProcess;
		private readonly Rectangle[] _sectionControlsRectangles;   // rectangles allocated to maintain processing relative distances between controls, e.g. difference in Y 
		private ProcessingStatus _processingStatus;
		private Rectangle _currentStepBoundaries;   // what would fit on screen - Width is ignored
		private Instance.Section _currentInstanceSection;
		/// <summary>
		/// Snapshot of suspended indices taken at the start of each step, walked by
		/// _lastRestoredControlIndex.
		/// </summary>
		private int[] _sectionControlsToRestore;
		/// <summary>
		/// -1 means no control has been placed yet; FinalizeCurrentProcessingStep compares it with
		/// the last index to detect completion.
		/// </summary>
		private int _lastProcessedControlIndex = -1;
		private int _lastRestoredControlIndex = -1;
		private int _currentControlIndex;
		private ReportItem _currentControlDefinition;
		private Rectangle _currentControlInstanceRectangle;
		private IReportItemProcessor _currentControlProcessor;
		private Instance.ReportItem _currentControlInstance;

		#region .ctor and properties
		public SectionProcessor(Section section, IReportItemProcessorHost processorHost, CancelationStatus cancelationStatus)
		{
			///////////////////////////////////////////////////////////////////////////////////////////
			DataContract.NotNull(section, "section");
			DataContract.NotNull(processorHost, "processorHost");
			///////////////////////////////////////////////////////////////////////////////////////////

			_processorHost = processorHost;
			_cancelationStatus = cancelationStatus;
			_displacementManager = new DisplacementManagerForProcessing();

			_sectionDefinition = section;
			// Must run before the next line, because IsVisible compares each child against this
			// rectangle.
			_sectionDefinitionRectangle = GetRectangle(_sectionDefinition);
			// Ordering by top lets the processing index move down the section, and the overlap
			// filter drops children lying outside the section.
			_sectionControlsToProcess = _sectionDefinition.Children.OfType<ReportItem>().Where(IsVisible).OrderBy(GetTop).ToArray();
			_sectionControlsRectangles = _sectionControlsToProcess.Select(GetRectangle).ToArray();
		}

		public IReportItemProcessorHost ProcessorHost
		{
			get { return _processorHost; }
		}

		// NOTE: this is public part of processor (for both processors)
		public ReportItem ReportItemDefinition
		{
			get { return _sectionDefinition; }
		}

		// NOTE: this is public part of processor (for both processors)
		public ProcessingStatus ProcessingStatus
		{
			get { return _processingStatus; }
		}
		#endregion

		public void Cancel() { }

		/// <summary>
		/// Builds the next section instance within boundaries by placing controls until the report
		/// is canceled or MoveToNextControlToProcess declines, then sets ProcessingStatus. Engine
		/// exceptions pass through unchanged; any other exception is wrapped in an
		/// InternalProcessorException that carries a critical error for this section.
		/// </summary>
		public Instance.ReportItem ProcessItem(Rectangle boundaries)
		{
			try
			{
				InitializeCurrentProcessingStep(boundaries);
				while (!ReportIsCanceled && MoveToNextControlToProcess())
				{
					AddCurrentControlInstance();
				}
				FinalizeCurrentProcessingStep();
				return _currentInstanceSection;
			}
			catch (InternalEngineException) { throw; }
			catch (Exception exception) { throw new InternalProcessorException(new ReportItemProcessorEngineError(ReportItemDefinition, ErrorSeverity.Critical).Message, exception); }
		}

		#region utility functions: control layout - definition/instance, common and control-specific
		// GENERAL: getting ReportItem bounds

		private static double GetLeft(ReportItem controlDefinition)
		{
			return controlDefinition.DefinitionRect.Left;
		}

		private static double GetRight(ReportItem controlDefinition)
		{
			return controlDefinition.DefinitionRect.Right;
		}

		private static double GetTop(ReportItem controlDefinition)
		{
			return controlDefinition.DefinitionRect.Top;
		}

		private static double GetBottom(ReportItem controlDefinition)
		{
			return controlDefinition.DefinitionRect.Bottom;
		}

		/// <summary>
		/// Instance rectangle from pixel position and size, e.g. X 10 and width 50 give Left 10 and
		/// Right 60.
		/// </summary>
		private static Rectangle GetRectangle(Instance.ReportItem controlInstance)
		{
			return new Rectangle
			{
				Left = GetLeft(controlInstance),
				Top = GetTop(controlInstance),
				Right = GetRight(controlInstance),
				Bottom = GetBottom(controlInstance)
			};
		}

		private static double GetLeft(Instance.ReportItem controlInstance)
		{
			return controlInstance.PositionXInPx;
		}

		private static double GetRight(Instance.ReportItem controlInstance)
		{
			return controlInstance.PositionXInPx + controlInstance.WidthInPx;
		}

		private static double GetTop(Instance.ReportItem controlInstance)
		{
			return controlInstance.PositionYInPx;
		}

		private static double GetBottom(Instance.ReportItem controlInstance)
		{
			return controlInstance.PositionYInPx + controlInstance.HeightInPx;
		}

		/// <summary>
		/// Tables always need measuring, labels only when CanGrow is set, and other controls never
		/// do.
		/// </summary>
		private static bool MeasuringRequiered(ReportItem item)
		{
			Label textControl = item as Label;
			Table tableControl = item as Table;
            return tableControl != null || (textControl != null && textControl.CanGrow);
		}
		#endregion

		/// <summary>
		/// Starts a step by taking a snapshot of the suspended indices to restore. It then creates
		/// the section instance at the step's position and width, with a height equal to the
		/// definition height less the progress the displacement manager has already accumulated.
		/// </summary>
		private void InitializeCurrentProcessingStep(Rectangle boundaries)
		{
			///////////////////////////////////////////////////////////////////////////////////////////
			DataContract.NotNull(boundaries, "boundaries");
			///////////////////////////////////////////////////////////////////////////////////////////

			_currentStepBoundaries = boundaries;
			// Suspended controls are restored first, in ascending key order, before any control
			// that has not been processed yet.
			_sectionControlsToRestore = _suspendedProcessors.Keys.OrderBy(i => i).ToArray();
			_lastRestoredControlIndex = -1;

			// Continuation reads the status left by the previous step's finalization, so it is
			// true only when the section was split before; HeaderAndFooter is false for page,
			// report header and report footer sections.
			_currentInstanceSection = new Instance.Section(_sectionDefinition) {
				PositionXInPx = _currentStepBoundaries.Left,
				PositionYInPx = _currentStepBoundaries.Top,
				WidthInPx = _currentStepBoundaries.Width,
                HeightInPx = _sectionDefinitionRectangle.Height - _displacementManager.AccumulatedDefinitionProgress,
				HeaderAndFooter = (!(_sectionDefinition is PageSection)) && (!(_sectionDefinition is ReportHeaderSection)) && (!(_sectionDefinition is ReportFooterSection)),
				Continuation = (_processingStatus == ProcessingStatus.Suspended)
			};
			_processorHost.ResolveBindings(_currentInstanceSection);

			_displacementManager.NotifyNewInstanceToProcess(_currentInstanceSection);
		}

		/// <summary>
		/// Complete when the section instance is invisible, or when nothing is suspended and the
		/// last index has been reached; with no controls at all, -1 &gt;= -1 also gives Complete.
		/// Otherwise the status is Suspended, which marks the instance as split before the
		/// container height is adjusted.
		/// </summary>
		private void FinalizeCurrentProcessingStep()
		{
            _processingStatus = !_currentInstanceSection.Visible
                || ((_suspendedProcessors.Count <= 0) && (_lastProcessedControlIndex >= _sectionControlsToProcess.Length - 1))
                ? ProcessingStatus.Complete
                : ProcessingStatus.Suspended;

			_currentInstanceSection.SplittedItem = (_processingStatus == ProcessingStatus.Suspended);
			_displacementManager.AdjustContainerHeight();
		}

		/// <summary>
		/// Picks the next control, runs its processor, stores the results in the _current fields,
		/// and returns false to end the step. Snapshot entries come first: suspended keys {3, 1}
		/// give [1, 3], so indices 1 and then 3 run while _lastProcessedControlIndex stays
		/// unchanged. Only after that does the index following _lastProcessedControlIndex run.
		/// </summary>
		private bool MoveToNextControlToProcess()
		{
			///////////////////////////////////////////////////////////////////////////////////////////
			// I hide nothing on invisible sections
			// unless we are processing PAGE SECTION
            if (!_currentInstanceSection.Visible && !(_sectionDefinition is PageSection))
			{
				return false;
			}
			///////////////////////////////////////////////////////////////////////////////////////////

			bool restoring = (_sectionControlsToRestore.Length > 0) && (0 <= _lastRestoredControlIndex + 1) && (_lastRestoredControlIndex + 1 < _sectionControlsToRestore.Length);
			int controlToRestoreIndex = restoring ? _lastRestoredControlIndex + 1 : _lastRestoredControlIndex;
			int controlToProcessIndex = restoring ? _lastProcessedControlIndex : _lastProcessedControlIndex + 1;
			int currentControlIndex = restoring ? _sectionControlsToRestore[controlToRestoreIndex] : controlToProcessIndex;
			///////////////////////////////////////////////////////////////////////////////////////////
			// If I have no controls to process, skip processing
			if ((_sectionControlsToProcess.Length <= 0) || (currentControlIndex < 0) || (currentControlIndex >= _sectionControlsToProcess.Length))
			{
				return false;
			}

			///////////////////////////////////////////////////////////////////////////////////////////

			ReportItem currentControl = _sectionControlsToProcess[currentControlIndex];
			Rectangle currentControlRectangle = _sectionControlsRectangles[currentControlIndex];
			Rectangle controlBoundaries = GetControlBoundaries(currentControlIndex, restoring);

			// I allow a given control inside an instance of a section, because I do not want to end up in an infinite loop
			if (
				(_currentInstanceSection.Items.Any() && (controlBoundaries.Height < Epsilon))
				||
				(
					_suspendedProcessors.Any() &&
						(
							currentControlRectangle.Top
							>
							_suspendedProcessors.Keys.Min(i => _sectionControlsRectangles[i].Bottom)
						)
				)
			)
			{
				return false;
			}

			// A restored control reuses its stored processor so it continues where it stopped; a
			// new control gets a fresh nested processor from the host.
			IReportItemProcessor currentProcessor = restoring
				? _suspendedProcessors[currentControlIndex]
				: _processorHost.GetReportItemProcessorFor(currentControl, nestedItem: true);
			Instance.ReportItem currentControlInstance = currentProcessor.ProcessItem(controlBoundaries);

			// A null instance ends the step without advancing either index, so the same control is
			// tried again in the next step.
			if (currentControlInstance == null)
			{
				return false;
			}

			// Indices advance only after a control has produced an instance.
			_lastRestoredControlIndex = controlToRestoreIndex;
			_lastProcessedControlIndex = controlToProcessIndex;

			_currentControlIndex = currentControlIndex;
			_currentControlProcessor = currentProcessor;
			_currentControlDefinition = currentControl;
			_currentControlInstance = currentControlInstance;
			_currentControlInstanceRectangle = GetRectangle(_currentControlInstance);
			return true;
		}

		private bool ReportIsCanceled 
		{
			get { return _cancelationStatus.IsCanceled; } 
		}

		/// <summary>
		/// Adds the placed instance to the section, grows the section and the step to fit it, and
		/// records whether its processor must be resumed later.
		/// </summary>
		private void AddCurrentControlInstance()
		{
			// Z-order follows the control's position among the section's ReportItem children, not
			// the top-sorted order.
			_currentControlInstance.ZIndex = GetOriginalControlZIndex(_currentControlDefinition);

			if (_currentControlInstance.Visible)
			{
				_currentInstanceSection.Items.Add(_currentControlInstance);
				_currentInstanceSection.MeasuringRequired |= MeasuringRequiered(_currentControlDefinition);
			}
			// The section grows to at least the instance's bottom, whether or not the instance is
			// visible.
			_currentInstanceSection.HeightInPx = Math.Max(_currentInstanceSection.HeightInPx, _currentControlInstance.InstanceRect.Bottom);

			// If the control reaches past the step height, the step is enlarged by the overflow
			// plus Epsilon. For example, height 500 and bottom 520 give 20.01, so controls placed
			// later in this step get the taller bounds.
			if (_currentControlInstanceRectangle.Bottom > _currentStepBoundaries.Height)
			{
				_currentStepBoundaries.ResizeBy(0, (_currentControlInstanceRectangle.Bottom - _currentStepBoundaries.Height) + Epsilon);
			}

			switch (_currentControlProcessor.ProcessingStatus)
			{
				// Complete drops any stored processor for this index, Suspended stores it for the
				// next step, and any other status leaves the dictionary unchanged.
				case ProcessingStatus.Complete:
					if (_suspendedProcessors.ContainsKey(_currentControlIndex))
					{
						_suspendedProcessors.Remove(_currentControlIndex);
					}
					break;
				case ProcessingStatus.Suspended:
					_suspendedProcessors[_currentControlIndex] = _currentControlProcessor;
					break;
			}

			_currentInstanceSection.RequiresPostProcessing |= _currentControlInstance.RequiresPostProcessing;

            if (_currentControlInstance.Visible)
            _displacementManager.NotifyControlMeasures(_currentControlInstance);
		}

		/// <summary>
		/// Left comes from the control's definition, right from the step, top from the displacement
		/// manager (told whether this is a continuation), and bottom from the step height plus
		/// Epsilon.
		/// </summary>
		private Rectangle GetControlBoundaries(int currentControlIndex, bool continuation)
		{
			return new Rectangle {
				Left = _sectionControlsRectangles[currentControlIndex].Left,
				Right = _currentStepBoundaries.Right,
				Top = _displacementManager.ComputeControlTop(_sectionControlsToProcess[currentControlIndex], continuation),
				Bottom = _currentStepBoundaries.Height + Epsilon
			};
		}

        /// <summary>
        /// Index of the control among the section's ReportItem children; FirstOrDefault yields 0 if
        /// it is not found.
        /// </summary>
        private int GetOriginalControlZIndex(ReportItem controlDefinition)
        {
            return _sectionDefinition.Children.OfType<ReportItem>().Select((control, index) => control == controlDefinition ? index : -1).FirstOrDefault(i => i >= 0);
        }

        /// <summary>
        /// Design surface width when design settings exist, else the oriented page width, minus
        /// both margins with negative margins counted as zero; e.g. 800 with margins 40 and -5
        /// gives 760.
        /// </summary>
        private double ContentWidth
        {
            get
            {
                var marginLeft = (_processorHost.ReportDefinition.Margin != null)
                                    ? Math.Max(0.0, _processorHost.ReportDefinition.Margin.Left.InPixels)
                                    : 0.0;

                var marginRight = (_processorHost.ReportDefinition.Margin != null)
                                    ? Math.Max(0.0, _processorHost.ReportDefinition.Margin.Right.InPixels)
                                    : 0.0;

                // calculation of content width NOTE: see ReportInitialization._DescribeRootSection
                var rootWidth = _processorHost.ReportDefinition.DesignTimeSettings != null 
                                ? _processorHost.ReportDefinition.DesignTimeSettings.DesignSurfaceWidth.InPixels 
                                : _processorHost.ReportDefinition.PageSettings.OrientedWidth.InPixels;

                return rootWidth - marginLeft - marginRight;
            }
        }
        
        /// <summary>
        /// Nested sections span from their left edge to ContentWidth rather than to their own right
        /// edge; other controls use their definition rectangle.
        /// </summary>
        private Rectangle GetRectangle(ReportItem controlDefinition)
		{
            var section = controlDefinition as Section;

            if (section != null)
            {
                return new Rectangle
                {
                    Left = GetLeft(section),
                    Top = GetTop(section),
                    Right = ContentWidth,
                    Bottom = GetBottom(section)
                };
            }

			return new Rectangle
			{
				Left = GetLeft(controlDefinition),
				Top = GetTop(controlDefinition),
				Right = GetRight(controlDefinition),
				Bottom = GetBottom(controlDefinition)
			};
		}

		/// <summary>
		/// A child counts as visible only when its definition rectangle overlaps the section's.
		/// </summary>
		private bool IsVisible(ReportItem item)
		{
			return _sectionDefinitionRectangle.Overlaps(GetRectangle(item));
		}
	}
}
