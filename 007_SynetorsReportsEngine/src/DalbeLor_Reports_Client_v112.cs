/*
 * Splits laid-out report sections into fragments, measures them and stores them, and builds the
 * data processing schemes that say how report, group and label data are read and aggregated.
 * FragmentsManager collects sections into the current fragment until a header, footer or caller
 * closes it. It then measures and restacks the sections on the Deployment dispatcher, saves the
 * fragment through IReportStorage with FragmentSerializer, and raises FragmentAddedHanlder.
 * Readers later call Reset and then MoveNext to load the stored fragments back by position. The
 * two scheme builders turn report groups and label bindings into DataProcessingScheme trees,
 * sorting aggregate expressions by the data source their scope resolves to.
 */
namespace Synetors.Reports.Engine 
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using Synetors.Reports;
	using Synetors.Reports.Instance;
	using Synetors.Models.Data;
	using Synetors.Models.Data.Serialization;
	using Synetors.Reports.Engine.Controls;
	using Synetors.Reports.Engine.Measuring;
	using Section = Synetors.Reports.Instance.Section;
	using DataObject = Synetors.Models.Data.DataObject;


	#region ClassDeclarations

	#region FragmentsManager

	/// <summary>
	/// Builds fragments and also reads them back, and both jobs share the same CurrentFragment
	/// property. Everything except the fragment under construction lives in IReportStorage.
	/// </summary>
	internal class FragmentsManager : IFragmentsManager
	{
		#region Static members

		/// <summary>
		/// Module key under which every entry of this manager is saved and restored.
		/// </summary>
		const string ModuleName = "FRAGMENTS";

		const string FragmentsCountEntry = "COUNT";

		/// <summary>
		/// Key for fragment entries, which are further indexed by fragment position.
		/// </summary>
		const string FragmentsEntry = "ITEM";

		const string PageHeaderEntry = "PAGEHEADER";

		const string PageFooterEntry = "PAGEFOOTER";

		#endregion

		#region Members

		readonly IReportStorage _storage;
		readonly Report _report;
		readonly ITextMeasurer _textMeasurer;
		readonly ISerializer<Fragment> _fragmentSerializer;
		readonly ISerializer<Section> _sectionSerializer;

		/// <summary>
		/// One instance is shared by every section measured, across all fragments, so displacement
		/// state carries over from one section to the next.
		/// </summary>
		readonly DisplacementManagerForMeasuring _displacementManager;

		/// <summary>
		/// Last section laid out by MeasureAndLayout, used to derive the fragment's SafeHeight.
		/// </summary>
		Section _lastProcessedSection;
		/// <summary>
		/// Read cursor for MoveNext: 0 before the first fragment, then equal to the position of
		/// CurrentFragment.
		/// </summary>
		int _currentPosition;
		int _sectionCount;
		/// <summary>
		/// Set by Finish so that the event for the final fragment reports that processing is
		/// finishing.
		/// </summary>
		bool _finishing;
		#endregion

		#region Construction

		public FragmentsManager(IReportStorage storage, Report report, ITextMeasurer textMeasurer)
		{
			_storage = storage;
			_report = report;
			_textMeasurer = textMeasurer;
			_fragmentSerializer = new FragmentSerializer(report);
			_sectionSerializer = new SectionSerializer(report);
			_displacementManager = new DisplacementManagerForMeasuring();

			// A missing PageSettings or Margin gives a margin of 0, and negative margins are
			// clamped to 0.
			double reportMarginLeft = (_report.PageSettings == null || _report.PageSettings.Margin == null) ? 0 : Math.Max(0, _report.PageSettings.Margin.Left.InPixels);
			double reportMarginRight = (_report.PageSettings == null || _report.PageSettings.Margin == null) ? 0 : Math.Max(0, _report.PageSettings.Margin.Right.InPixels);
			// With design-time settings, the width is the design surface width minus both margins,
			// e.g. 800 − 50 − 30 = 720 px. Without them, it is the oriented page width with no
			// margins subtracted, or 0 when there are no page settings.
			MaximumFragmentWidth = _report.DesignTimeSettings == null
				? _report.PageSettings == null ? 0 : _report.PageSettings.OrientedWidth.InPixels
				: _report.DesignTimeSettings.DesignSurfaceWidth.InPixels - reportMarginLeft - reportMarginRight;

			// Fixed value, used as the Bottom of CurrentFragmentAvailableSpace.
			MaximumFragmentHeight = 1000;

			// Fragment positions start at 1, and SaveFragment treats the position as the running
			// count.
			CurrentFragment = new Fragment()
					  {
					      Position = 1
					  };
		}

		#endregion

		#region IFragmentsManager implementation

		/// <summary>
		/// Not cached: each read goes to storage, including the read on every MoveNext call.
		/// </summary>
		public int TotalFragments
		{
			get { return _storage.Restore<int>(ModuleName, FragmentsCountEntry); }
			set { _storage.Save<int>(ModuleName, FragmentsCountEntry, value); }
		}

		public Section PageHeader
		{
			get { return _storage.Restore<Section>(ModuleName, PageHeaderEntry, _sectionSerializer); }
			set { _storage.Save<Section>(ModuleName, PageHeaderEntry, value, _sectionSerializer); }
		}

		public Section PageFooter
		{
			get { return _storage.Restore<Section>(ModuleName, PageFooterEntry, _sectionSerializer); }
			set { _storage.Save<Section>(ModuleName, PageFooterEntry, value, _sectionSerializer); }
		}

		/// <summary>
		/// Positions are 1-based, matching the positions assigned when fragments are built.
		/// </summary>
		public Fragment GetFragment(int position)
		{
			return _storage.Restore<Fragment>(ModuleName, FragmentsEntry, position, _fragmentSerializer);
		}

		/// <summary>
		/// The count is overwritten with this fragment's position, so saving fragments 1, 2, 3 in
		/// order leaves TotalFragments at 3.
		/// </summary>
		public void SaveFragment(Fragment fragment)
		{
			TotalFragments = fragment.Position;
			_storage.Save<Fragment>(ModuleName, FragmentsEntry, fragment.Position, fragment, _fragmentSerializer);
		}

		/// <summary>
		/// Raised after a fragment is saved, with the fragment itself as sender.
		/// </summary>
		public event EventHandler<FragmentAvailableEventArgs> FragmentAddedHanlder;

		public double MaximumFragmentWidth { get; protected set; }

		public double MaximumFragmentHeight { get; protected set; }

		public Fragment CurrentFragment { get; protected set; }

		public double CurrentFragmentHeight { get; protected set; }

		/// <summary>
		/// The space still free in the current fragment, from its filled height down to
		/// MaximumFragmentHeight. For example, a height of 300 gives Top 300 and Bottom 1000 across
		/// the full width.
		/// </summary>
		public Rectangle CurrentFragmentAvailableSpace
		{
			get
			{
				return new Rectangle()
				{
					Left = 0,
					Right = MaximumFragmentWidth,
					Top = CurrentFragmentHeight,
					Bottom = MaximumFragmentHeight
				};
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Appends a section below the existing content of the current fragment. A page header,
		/// page footer or report footer section first flushes any non-empty current fragment, so it
		/// always starts a new fragment rather than following earlier content. Passing
		/// closeFragment flushes the fragment after this section is added.
		/// </summary>
		public void AddToCurrentFragment(Section section, bool closeFragment)
		{
			// A null section is ignored and is not counted.
			if (section == null)
			{
				return;
			}

			if (section.RelatedSection is PageHeaderSection || section.RelatedSection is PageFooterSection || section.RelatedSection is ReportFooterSection)
			{
				// An empty fragment is not flushed, so no empty fragment is saved here.
				if (CurrentFragment.Items.Any())
				{
					AddCurrentFragment();
				}
			}

			// Provisional offset at the current bottom; MeasureAndLayout recomputes it from
			// measured heights.
			section.PositionYInPx = CurrentFragment.HeightInPx;
			CurrentFragment.Items.Add(section);
			// These flags are overwritten by every section added, so the fragment carries the
			// values of its latest section.
			CurrentFragment.HeaderAndFooter = section.HeaderAndFooter;
			CurrentFragment.BelongsToPageHeader = section.BelongsToPageHeader;
			CurrentFragment.BelongsToPageFooter = section.BelongsToPageFooter;
			// Width is the widest section and height is the sum of heights. Sections of 500×40 and
			// 600×60 give 600×100.
			CurrentFragment.WidthInPx = Math.Max(CurrentFragment.WidthInPx, section.WidthInPx);
			CurrentFragment.HeightInPx += section.HeightInPx;
			CurrentFragmentHeight = CurrentFragment.HeightInPx;

			_sectionCount++;
			if (closeFragment)
			{
				AddCurrentFragment();
			}
		}

		/// <summary>
		/// Flushes the current fragment whatever it holds, with the finishing flag set for the
		/// event.
		/// </summary>
		public void Finish()
		{
			_finishing = true;
			AddCurrentFragment();
		}

		/// <summary>
		/// Places the cursor before the first stored fragment; CurrentFragment stays null until
		/// MoveNext loads one.
		/// </summary>
		public void Reset()
		{
			_currentPosition = 0;
			CurrentFragment = null;
		}

		/// <summary>
		/// With TotalFragments = 3, three calls load fragments 1, 2 and 3 and return true. A fourth
		/// call sets CurrentFragment to null and returns false.
		/// </summary>
		public bool MoveNext()
		{
			if (_currentPosition >= 0 && _currentPosition < TotalFragments)
			{
				CurrentFragment = GetFragment(++_currentPosition);
			}
			else
			{
				CurrentFragment = null;
				return false;
			}

			return true;
		}

		public void Finished()
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Measures the fragment on the Deployment dispatcher while the calling thread blocks on
		/// the event until that work ends. The caller must therefore run off that dispatcher's
		/// thread, or the wait would never be released.
		/// </summary>
		protected virtual void AddCurrentFragment()
		{
			var mre = new System.Threading.ManualResetEvent(false);
			var dispatcher = System.Windows.Deployment.Current.Dispatcher;
			dispatcher.BeginInvoke(() => 
			{
				try
				{
					MeasureAndLayout(CurrentFragment);
				}
				finally
				{
					// Set in finally so that the waiting thread resumes even if measuring throws.
					// Such an exception is raised on the dispatcher, and the caller still goes on
					// to save the fragment.
					mre.Set();
				}
			});
			mre.WaitOne();

			// Saved only after layout, so the stored heights and offsets are the measured ones.
			SaveFragment(CurrentFragment);

			if (this.FragmentAddedHanlder != null)
			{
				// The position is read before CurrentFragment is replaced below.
				int fragmentNumber = CurrentFragment.Position;
				FragmentAddedHanlder(CurrentFragment, new FragmentAvailableEventArgs(fragmentNumber, _finishing, null));
			}

			// SaveFragment has just set the count to the saved position, so numbering continues:
			// after saving fragment 4 the next one is 5.
			CurrentFragment = new Fragment
                              {
                                  Position = TotalFragments + 1
                              };

			CurrentFragmentHeight = 0;
		}

		/// <summary>
		/// Only Section items are measured. Each one is measured and relaid out, then restacked
		/// from the top using its measured height.
		/// </summary>
		protected void MeasureAndLayout(Fragment fragment)
		{
			double positionY = 0;
			foreach (var section in fragment.Items.OfType<Section>())
			{
				_displacementManager.NotifyNewInstanceToMeasure(section);

				var measurer = new SectionMeasurer(section, _textMeasurer, _displacementManager);
				measurer.MeasureAndRelayout();

				// Offsets are assigned after measuring, so each section starts where the measured
				// sections above it end.
				section.PositionYInPx = positionY;
				positionY += section.HeightInPx;
				_lastProcessedSection = section;
			}

			// SafeHeight is the last section's offset plus its own safe height. Sections of 40 and
			// 60 px with a last safe height of 50 give 40 + 50 = 90, while HeightInPx is 100.
			if (_lastProcessedSection != null)
			{
				fragment.HeightInPx = positionY;
				fragment.SafeHeight = _lastProcessedSection.PositionYInPx + _lastProcessedSection.SafeHeight;
			}
		}
		#endregion
	}

	#endregion FragmentsManager

	#region FragmentSerializer

	/// <summary>
	/// Writes a fragment as an XML string, stored as one length-prefixed string in the stream. The
	/// report's DataDocument is passed as an external document to both the reader and the writer.
	/// </summary>
	internal class FragmentSerializer : ISerializer<Fragment>
	{
		#region Members

		readonly Report _report;
		readonly DataDocument _document;
		readonly DataXmlReaderSettings _readerSettings;
		readonly DataXmlWriterSettings _writterSettings;
		#endregion

		#region Construction

		public FragmentSerializer(Report report)
		{
			_report = report;
			_document = new DataDocument(_report);
			_readerSettings = new DataXmlReaderSettings()
			{
				ExternalDocuments = new DataDocument[] { _document },
				ReferenceCollector = null,
			};
			_writterSettings = new DataXmlWriterSettings()
			{
				ExternalDocuments = new DataDocument[] { _document },
			};
		}
		#endregion

		#region ISerializer<Fragment> implementation

		public void Serialize(System.IO.Stream stream, Fragment fragment)
		{
			// The writer is not disposed, so the stream stays open for the storage that owns it.
			var writer = new System.IO.BinaryWriter(stream);
			writer.Write(SaveToString(fragment, _writterSettings));
		}

		public Fragment Deserialize(System.IO.Stream stream)
		{
			// Reads back the single length-prefixed string that Serialize wrote.
			var reader = new System.IO.BinaryReader(stream);
			return RestoreFromString(reader.ReadString(), _readerSettings);
		}
		#endregion

		#region Helper methods
		static string SaveToString(DataObject fragment, 
			DataXmlWriterSettings settings)
		{
			// A null fragment is written as an empty string, which RestoreFromString turns back
			// into null.
			return fragment != null ? DataXmlWriter.SaveToString(fragment, settings) : string.Empty;
		}

		static Fragment RestoreFromString(string fragment, 
			DataXmlReaderSettings settings)
		{
			return !string.IsNullOrEmpty(fragment) ? DataXmlReader.LoadFromString<Fragment>(fragment, settings) : null;
		}
		#endregion
	}
	#endregion FragmentSerializer

	#region SectionSerializer

	/// <summary>
	/// Same storage format as FragmentSerializer, used for the page header and page footer
	/// sections.
	/// </summary>
	internal class SectionSerializer : ISerializer<Section>
	{
		#region Members

		readonly Report _report;
		readonly DataDocument _document;
		readonly DataXmlReaderSettings _readerSettings;
		readonly DataXmlWriterSettings _writterSettings;
		#endregion

		#region Construction

		public SectionSerializer(Report report)
		{
			_report = report;
			_document = new DataDocument(_report);
			_readerSettings = new DataXmlReaderSettings()
			{
				ExternalDocuments = new DataDocument[] { _document },
				ReferenceCollector = null,
			};
			_writterSettings = new DataXmlWriterSettings()
			{
				ExternalDocuments = new DataDocument[] { _document },
			};
		}
		#endregion

		#region ISerializer<Section> implementation

		public void Serialize(System.IO.Stream stream, Section section)
		{
			var writer = new System.IO.BinaryWriter(stream);
			writer.Write(SaveToString(section, _writterSettings));
		}

		public Section Deserialize(System.IO.Stream stream)
		{
			var reader = new System.IO.BinaryReader(stream);
			return RestoreFromString(reader.ReadString(), _readerSettings);
		}
		#endregion

		#region Helper methods
		static string SaveToString(DataObject section, 
			DataXmlWriterSettings settings)
		{
			return section != null ? DataXmlWriter.SaveToString(section, settings) : string.Empty;
		}

		static Section RestoreFromString(string section, 
			DataXmlReaderSettings settings)
		{
			return !string.IsNullOrEmpty(section) ? DataXmlReader.LoadFromString<Section>(section, settings) : null;
		}
		#endregion
	}
	#endregion SectionSerializer

	#region ReportAssemblyNotFoundException
	/// <summary>
	/// Occurs when a load of an external <see cref="System.Reflection.Assembly"/> failed.
	/// </summary>
	public class ReportAssemblyNotFoundException : InternalEngineException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportAssemblyNotFoundException"/>.
		/// </summary>
		public ReportAssemblyNotFoundException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportAssemblyNotFoundException"/> class with a specified error message.
		/// </summary>
		/// <param name="message"></param>
		public ReportAssemblyNotFoundException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportAssemblyNotFoundException"/> class with a specified error message
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="exception"></param>
		public ReportAssemblyNotFoundException(string message, Exception exception)
			: base(message, exception)
		{
		}
	}
	#endregion ReportAssemblyNotFoundException

	#endregion
}
namespace Synetors.Reports.Engine.Controls 
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Synetors.Reports.Expressions;
	using Synetors.Reports.Instance;
	using Synetors.Reports.Engine.Measuring;

	#region ClassDeclarations

	#region ImageProcessor

	/// <summary>
	/// Creates the instance image for an image definition, placed at the top-left of the boundaries
	/// it is given. Binding resolution is left to the host.
	/// </summary>
	internal class ImageProcessor : IReportItemProcessor
	{
		#region Members

		readonly IReportItemProcessorHost _processorHost;
		readonly Reports.Image _imageDefinition;
		readonly IMappedImagesManager _imagesManager;
		readonly bool _serverProcessing;
		readonly IReportStorage _storage;

		#endregion

		#region Construction

		public ImageProcessor(Reports.Image imageDefinition, IReportItemProcessorHost processorHost, IMappedImagesManager imagesManager, IReportStorage storage, bool serverProcessing)
		{
			_processorHost = processorHost;
			_imageDefinition = imageDefinition;
			_imagesManager = imagesManager;
			_serverProcessing = serverProcessing;
			_storage = storage;
			ProcessingStatus = ProcessingStatus.NotProcessedYet;

			DataContract.NotNull(_imagesManager, "_imagesManager");
			DataContract.NotNull(_serverProcessing, "_serverProcessing");
			DataContract.NotNull(_storage, "_storage");
		}
		#endregion

		#region Implementation of IReportItemProcessor

		/// <summary>
		/// Cancels the processing of the report item
		/// </summary>
		public void Cancel()
		{
			// No-op -- this processor does NOT support cancellation.
		}
		
		public Reports.ReportItem ReportItemDefinition { get { return _imageDefinition; } }

		public ProcessingStatus ProcessingStatus { get; private set; }

		/// <summary>
		/// Each dimension comes from the definition when it is set and non-zero, otherwise from the
		/// boundaries. A definition width of 0 in 200 px wide boundaries gives an image 200 px
		/// wide, and the clip size equals the size.
		/// </summary>
		public Instance.ReportItem ProcessItem(Rectangle boundaries)
		{
			DataContract.NotNull(boundaries, "boundaries");
			try
			{
				double width = !double.IsNaN(_imageDefinition.Width.Value) && _imageDefinition.Width.Value != 0 ? _imageDefinition.Width.InPixels : boundaries.Width;
				double height = !double.IsNaN(_imageDefinition.Height.Value) && _imageDefinition.Height.Value != 0 ? _imageDefinition.Height.InPixels : boundaries.Height;
				var reportItem = new Instance.Image(_imageDefinition)
				                 	{
				                 		PositionXInPx = boundaries.Left,
				                 		PositionYInPx = boundaries.Top,
				                 		WidthInPx = width,
				                 		HeightInPx = height,
				                 		ClipW = width,
				                 		ClipH = height,
				                 	};

				// Bindings are resolved after the geometry is set, and only then is the status
				// marked Finished.
				_processorHost.ResolveBindings(reportItem);
				ProcessingStatus = ProcessingStatus.Finished;

				return reportItem;
			}
			catch (InternalEngineException)
			{
				throw;
			}
			catch (Exception e)
			{
				var error = new ReportItemProcessorEngineError(ReportItemDefinition, ErrorSeverity.Error);
				throw new InternalProcessorException(error.Message, e);
			}
		}
		#endregion
	}
	#endregion ImageProcessor

	#region LabelProcessingSchemeBuilder

	/// <summary>
	/// Works out which data region, data source and aggregate expressions a label's bindings depend
	/// on.
	/// </summary>
	internal class LabelProcessingSchemeBuilder : IDataProcessingSchemeBuilder
	{
		#region Members

		readonly Reports.Label _label;
		readonly IEnumerable<DataSource> _dataSources;

		#endregion

		#region Construction

		/// <summary>
		/// Label processing scheme builder is responsible for getting the processing scheme for the label visual element.
		/// </summary>
		/// <param name="label">A <see cref="Reports.Label"/> which data are to be planned.</param>
		/// <param name="dataSources"></param>
		internal LabelProcessingSchemeBuilder(Reports.Label label, IEnumerable<DataSource> dataSources)
		{
			DataContract.NotNull(label, "label");
			DataContract.NotNull(dataSources, "dataSources");
			_label = label;
			_dataSources = dataSources;
		}
		#endregion

		/// <summary>
		/// Every binding that parses without errors and contains aggregates switches on
		/// ConsiderAggregates. Each of its aggregates goes to the list for the data source its
		/// scope resolves to, or to the top-level list when the scope resolves to no data source.
		/// Both collections are handed to the scheme before they are filled, so the scheme sees
		/// what the loop adds.
		/// </summary>
		public IDataProcessingScheme GetProcessingPlan()
		{
			var topLevelExpressions = new List<FunctionCallExpression>();
			var expressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>();

			var scheme = new DataProcessingScheme()
				{
					DataRegionItem = GetDataRegion(),
					ReportDataSource = GetDataSource(),
					AggregateExpressions = topLevelExpressions,
					ExternalAggregateExpressions = expressions
				};

			foreach (var item in _label.Bindings)
			{
				var parseResult = Binding.GetExpression(item) as ParseResult;
				if (parseResult != null && 
					!parseResult.Errors.Any() && 
					parseResult.AggregateExpressions.Any())
				{
					scheme.ConsiderAggregates = true;
					foreach (var aggregateExpression in parseResult.AggregateExpressions)
					{
						// Resolve the data source for the expression's Scope.
						var resolver = new ScopeResolver(_dataSources);
						var ds = resolver.Resolve(aggregateExpression.Scope) as DataSource;
						if (ds == null)
							topLevelExpressions.Add(aggregateExpression);
						else
						{
							ICollection<FunctionCallExpression> data;
							// Creates the list for a data source the first time one of its
							// aggregates appears.
							if (!expressions.TryGetValue(ds, out data))
								expressions[ds] = data = new List<FunctionCallExpression>();
							data.Add(aggregateExpression);
						}
					}
				}
			}

			return scheme;
		}

		/// <summary>
		/// Moves up one level before each test, so the first ancestor tested is the parent of the
		/// label's parent. Returns the nearest such ancestor that is a data region, or null.
		/// </summary>
		IDataRegion GetDataRegion()
		{
			ModelItem parent = _label.Parent;
			while (parent != null)
			{
				parent = parent.Parent;

				var dataRegion = parent as IDataRegion;
				if (dataRegion != null)
					return dataRegion;
			}

			return null;
		}

		/// <summary>
		/// Uses the nearest data region's source name. If that name is empty, it keeps climbing to
		/// the first region that has one. It returns the first data source whose name matches
		/// exactly, or null when none matches.
		/// </summary>
		DataSource GetDataSource()
		{
			IDataRegion dataRegion = GetDataRegion();

			string dataSourceName = dataRegion == null ? string.Empty : dataRegion.DataSourceName;
			// Falls back to the wider search both when no data region exists and when the nearest
			// one names no source.
			if (string.IsNullOrEmpty(dataSourceName))
			{
				ModelItem parent = _label.Parent;
				while (parent != null)
				{
					parent = parent.Parent;

					dataRegion = parent as IDataRegion;
					if (dataRegion != null && !string.IsNullOrEmpty(dataRegion.DataSourceName))
					{
						dataSourceName = dataRegion.DataSourceName;
						break;
					}
				}
			}

			return
				_dataSources.Where(x => x.Name == dataSourceName).
					FirstOrDefault();

		}
	}

	#endregion LabelProcessingSchemeBuilder
	#endregion
}
namespace Synetors.Reports.Engine.Data 
{
    using System;

    #region ClassDeclarations

    #region PlannerException
    /// <summary>
    /// Thrown to indicate an error while a processing scheme is being 
    /// built.
    /// </summary>
    public class PlannerException : InternalEngineException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PlannerException"/>.
        /// </summary>
        public PlannerException()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PlannerException"/>.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public PlannerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PlannerException"/>.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="exception">
        /// The exception that caused this exception to be thrown. 
        /// </param>
        public PlannerException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
    #endregion PlannerException

    #endregion ClassDeclarations

}
namespace Synetors.Reports.Engine 
{
	using System.Collections.Generic;
	using System.Linq;
	using Ig = Synetors;
	using Synetors.Reports.Expressions;
	using Synetors.Reports.Engine.Data;

	#region ClassDeclarations

	#region ReportDataProcessingSchemeBuilder

	/// <summary>
	/// Builds the report-level scheme tree: a root carrying the report filters and sort, a detail
	/// scheme for the first group, and one nested scheme per descendant group. Aggregates found in
	/// group sections are then attached to those schemes.
	/// </summary>
	internal class ReportDataProcessingSchemeBuilder : IDataProcessingSchemeBuilder
	{
		#region Members

		readonly DataSource[] _reportDataSources;
		readonly IDataProcessingSchemeBuilderFactory _dataProcessingSchemeBuilderFactory;
		/// <summary>
		/// Group name to group. A repeated name keeps the group registered last.
		/// </summary>
		readonly IDictionary<string, Group> _groups;
		/// <summary>
		/// Definition group to the scheme built for it, read when aggregates are merged.
		/// </summary>
		readonly IDictionary<Group, IDataProcessingScheme> _groupProcessingSchemes;
		readonly Report _reportDefinition;
		#endregion

		#region Construction

		public ReportDataProcessingSchemeBuilder(Report reportDefinition, DataSource[] reportDataSources, DataProcessingSchemeBuilderFactory dataProcessingSchemeBuilderFactory)
		{
			Ig.Reports.DataContract.NotNull(reportDefinition, "reportDefinition");
			Ig.Reports.DataContract.NotNull(reportDataSources, "reportDataSources");
			Ig.Reports.DataContract.NotNull(dataProcessingSchemeBuilderFactory, "dataProcessingSchemeBuilderFactory");
			_reportDefinition = reportDefinition;
			_reportDataSources = reportDataSources;
			_dataProcessingSchemeBuilderFactory = dataProcessingSchemeBuilderFactory;
			_groupProcessingSchemes = new Dictionary<Group, IDataProcessingScheme>();
			_groups = new Dictionary<string, Group>();
		}
		#endregion
		
		/// <summary>
		/// Expects at least one group, since Groups[0] is read without a check. The root's data
		/// source is the first one named by the report, or null if there is no match.
		/// </summary>
		public IDataProcessingScheme GetProcessingPlan()
		{
			var dataSource = _reportDataSources.Where(x => x.Name == _reportDefinition.DataSourceName).
				FirstOrDefault();

			var root = new DataProcessingScheme()
			           	{
			           		AggregateExpressions = Enumerable.Empty<FunctionCallExpression>(),
			           		ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>(0),
							Group = null,
			           		Filters = _reportDefinition.Filters.ToArray(),
			           		SortExpressions = _reportDefinition.SortExpressions.ToArray(),
							ReportDataSource = dataSource
			           	};
			Group first = _reportDefinition.Groups[0];
			var detail = new DataProcessingScheme()
			             	{
			             		DataRegionItem = _reportDefinition,
			             		ReportDataSource = dataSource,
								AggregateExpressions = Enumerable.Empty<FunctionCallExpression>(),
								ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>(0),
			             		Group = new Group()
			             				{
			             					Name = first.Name,
			             					IsDetail = first.IsDetail,
			             				},
			             		Parent = root
			             	};
			// The scheme's group is a new Group holding copies of the definition's expressions,
			// filters and sorts.
			detail.Group.GroupExpressions.AddRange(first.GroupExpressions);
			detail.Group.Filters.AddRange(first.Filters);
			detail.Group.SortExpressions.AddRange(first.SortExpressions.ToArray());
			root.AddChildProcessingItem(detail);

			foreach (var child in first.Children)
			{
				CreateProcessingSchemeFor(child, detail);
			}

			// Registered before aggregate extraction, so every group in the tree can be found by
			// name.
			_groupProcessingSchemes[first] = detail;
			_groups[first.Name] = first;

			ExtractAggregatesFromSections();

			return root;
		}

		/// <summary>
		/// Builds depth first: a scheme's children are created and attached before the scheme
		/// itself is attached to its parent. Each child reuses its parent's data source.
		/// </summary>
		void CreateProcessingSchemeFor(Group group, IDataProcessingScheme parentScheme)
		{
			var scheme = new DataProcessingScheme()
			             	{
			             		DataRegionItem = _reportDefinition,
			             		ReportDataSource = parentScheme.ReportDataSource,
			             		AggregateExpressions = Enumerable.Empty<FunctionCallExpression>(),
			             		ExternalAggregateExpressions = new Dictionary<DataSource, ICollection<FunctionCallExpression>>(0),
			             		Group = new Group()
			             				{
			             					Name = @group.Name,
			             					IsDetail = @group.IsDetail,
			             				},
			             		Parent = parentScheme
			             	};

			scheme.Group.GroupExpressions.AddRange(group.GroupExpressions);
			scheme.Group.Filters.AddRange(group.Filters);
			scheme.Group.SortExpressions.AddRange(group.SortExpressions);

			foreach (var child in group.Children)
			{
				CreateProcessingSchemeFor(child, scheme);
			}

			parentScheme.AddChildProcessingItem(scheme);
			_groupProcessingSchemes[group] = scheme;
			_groups[group.Name] = group;
		}

		/// <summary>
		/// For each item in a group section, asks the factory for a planner and takes its scheme.
		/// When that scheme uses aggregates, they are merged into the scheme of the section's
		/// group. Union drops expressions that compare equal to ones already present.
		/// </summary>
		void ExtractAggregatesFromSections()
		{
			// Iterate over the group header sections
			foreach (var section in this._reportDefinition.Sections.OfType<GroupSection>())
			{
				// Iterate over each report item in a section
				foreach (var reportItem in section.Children.OfType<ReportItem>())
				{
					// Get the processor for the report item
					IDataProcessingSchemeBuilder dataProcessingSchemeBuilder =
						_dataProcessingSchemeBuilderFactory.GetProcessingPlannerForItem(reportItem, _reportDataSources);

					IDataProcessingScheme actualScheme = dataProcessingSchemeBuilder.GetProcessingPlan();
					if (actualScheme.ConsiderAggregates)
					{
						IDataProcessingScheme groupScheme = GetGroupDataProcessingSchemeFor(section);
						if (groupScheme != null)
						{
							groupScheme.ConsiderAggregates = true;
							groupScheme.AggregateExpressions = groupScheme.AggregateExpressions.Union((actualScheme.AggregateExpressions));
							DataProcessingScheme.MergeExternalAggregates(groupScheme.ExternalAggregateExpressions, actualScheme.ExternalAggregateExpressions);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looking up an unknown group name throws KeyNotFoundException from the dictionary indexer
		/// rather than returning null.
		/// </summary>
		IDataProcessingScheme GetGroupDataProcessingSchemeFor(GroupSection section)
		{
			var item = _groups[section.GroupName];
			return _groupProcessingSchemes[item];
		}
	}
	#endregion ReportDataProcessingSchemeBuilder

	#endregion
}
