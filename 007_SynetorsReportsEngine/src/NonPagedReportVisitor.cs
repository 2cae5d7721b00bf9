#region Using namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Synetors.Reports.Logging;


#endregion

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
	/// <summary>
	/// This visitor is used to perform export for the non-paged reports. 
	/// It performs section merger where necessary. This visitor uses the visted class which can visit report items (NonPagedVisited)
	/// </summary>
	[Export( typeof( IReportItemVisitor ) )]
	internal class NonPagedReportVisitor : ReportVisitorBase
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the NonPagedReportVisitor class.
		/// </summary>
		/// <param name="reportProcessor">The report processor used to create all the pages of a paged report.</param>
		/// <param name="document">An IDocument object where the report items will be rendered.</param>
		/// <param name="exporterEventsNotifier">An object that supports the sending of events
		/// to the exporter.</param>
		[ImportingConstructor]
		public NonPagedReportVisitor( IReportProcessor reportProcessor, IDocument document, IReportExporterEventsNotifier exporterEventsNotifier )
			: base( reportProcessor, document, exporterEventsNotifier )
		{
		}

		#endregion // Constructor

		#region Base class overrides

		public override void VisitEnter()
		{
			// NonPagedVisited changes how sections and tables are walked compared with the paged
			// path.
			VisitReport( new NonPagedVisited( this ) );
		}

		public override void VisitLeave()
		{
		}

		/// <summary>
		/// Non-paged export works on fragments instead of pages, using the same finished-processing
		/// check and blocking-wait pattern as the base class.
		/// </summary>
		protected override void VisitReport( IVisited visited )
		{
			if ( !ReportProcessor.HasEndedProcessing() )
				throw new InternalEngineException( SR.ScenarioNotImplementedErrorMsg );

			using ( ManualResetEvent doneVisiting = new ManualResetEvent( false ) )
			{
				var action = new AsyncReportProcessorAction<IEnumerable<Fragment>>()
				{
					Result = fragments => ExportFragments( visited, doneVisiting, fragments ),
					// just rethrow
					AsyncError = ex => { throw ex; }
				};

				ReportProcessor.GetFragments( action );
				// Blocks until ExportFragments calls Set; the same hang rule as the paged path
				// applies.
				doneVisiting.WaitOne();
			}
		}
		#endregion
		

		#region Private static methods

		/// <summary>
		/// Requires the last item of fragment and the first item of nextFragment to be Sections;
		/// otherwise the cast throws. The boundary sections are merged, and the rest of
		/// nextFragment's items are appended after them.
		/// </summary>
		private static void MergeFragments( Fragment fragment, Fragment nextFragment )
		{
			Section lastSection = ( Section ) fragment.Items.Last();
			Section nextSection = ( Section ) nextFragment.Items.First();

			MergeSections( lastSection, nextSection );

			// Copied with ToArray because the loop removes items from the collection it reads.
			foreach ( var item in nextFragment.Items.Skip( 1 ).ToArray() )
			{
				nextFragment.Items.Remove( item );
				fragment.Items.Add( item );
			}

			// Keeps the unsafe tail of the next fragment. For example, fragment 100/90 and next
			// 50/40: the tail is 10, the new height is 150, and the new safe height is 140.
			var nextFragmentUnsafeHeight = nextFragment.HeightInPt - nextFragment.SafeHeight;

			fragment.HeightInPt += nextFragment.HeightInPt;
			fragment.SafeHeight = fragment.HeightInPt - nextFragmentUnsafeHeight;
		}

		private static void MergeSections( Section firstSection, Section secondSection )
		{
			// firstly go for the splitted items
			foreach ( var splittedItem in firstSection.Items.Where( i => i.SplittedItem ).ToArray() )
			{
				// search for the splitted item's continuation, and move it to firstSection
				var item = secondSection.Items.FirstOrDefault( i => AreEqual( i.RelatedReportItem, splittedItem.RelatedReportItem ) );
				if ( item != null )
				{
					// The continuation of a split item is placed directly below the part already
					// in the first section.
					item.PositionYInPt = splittedItem.PositionYInPt + splittedItem.HeightInPt;
					secondSection.Items.Remove( item );
					firstSection.Items.Add( item );
				}
				// Cleared even when no continuation is found, so a flag never survives a merge.
				splittedItem.SplittedItem = false;
			}

			// move the remaining items from the secondSection to firstSection
			foreach ( var obj in secondSection.Items.ToArray() )
			{
				// Offsets by the first section's height before that height grows, so the items
				// land below its existing content.
				obj.PositionYInPt += firstSection.HeightInPt;
				secondSection.Items.Remove( obj );
				firstSection.Items.Add( obj );
			}

			firstSection.HeightInPt += secondSection.HeightInPt;
		}

		/// <summary>
		/// Matches a split item to its continuation by type and layout bounds only; two distinct
		/// items with the same bounds are treated as the same item.
		/// </summary>
		private static bool AreEqual( Synetors.Reports.ReportItem first, Synetors.Reports.ReportItem second )
		{
			if ( !first.GetType().Equals( second.GetType() ) )
				return false;
			if ( first.Left != second.Left || first.Top != second.Top || first.Width != second.Width || first.Height != second.Height )
				return false;
			return true;
		}

		#endregion

		private void ExportFragments( IVisited visited, ManualResetEvent doneVisiting, IEnumerable<Fragment> fragments )
		{
			if ( fragments == null )
			{
				doneVisiting.Set();
				return;
			}

			ILogger logger = LogManager.GetLogger( new string[] { "Engine", "Export" } );
			// Counts before walking, so fragments is enumerated twice and must give the same
			// sequence both times. Merged fragments still count toward this total.
			int fragmentCount = fragments.Count();

			var enumerator = fragments.GetEnumerator();
			int fragmentCounter = 0;
			while ( enumerator.MoveNext() )
			{
				if ( CancelationProvider != null && CancelationProvider.Canceled )
					break;

				var fragment = enumerator.Current;
				logger.InfoFormatted( LogSR.NonPagedReportVisitor_ProcessingFragment, fragment.ToString() );

				// Keeps merging following fragments while the content overflows the safe height.
				// It stops when the last section has no item extending past its safe height.
				while ( fragment.Height > fragment.SafeHeight )
				{
					var section = ( Section ) fragment.Items.Last();

					double sectionSafeHeightInPt = section.SafeHeight;
					var hasUnsafeContent = section.Items.Any( i => i.PositionYInPt + i.HeightInPt > sectionSafeHeightInPt );
					if ( !hasUnsafeContent )
						break;

					// perform section merger
					if ( CancelationProvider != null && CancelationProvider.Canceled )
						break;

					// The loop ends when there is no further fragment or when Current
					// comes back null.
					if ( !enumerator.MoveNext() )
						break;
					Fragment nextFragment = enumerator.Current;

					logger.InfoFormatted( LogSR.NonPagedReportVisitor_MergingFragment, fragment, nextFragment );

					if ( nextFragment == null )
						break;

					MergeFragments( fragment, nextFragment );
					// Each absorbed fragment also advances the counter, so progress can still
					// reach fragmentCount.
					fragmentCounter++;
				}

				logger.InfoFormatted( LogSR.NonPagedReportVisitor_ExportingFragment, fragment );

				visited.Accept( fragment );

				// On cancel, the fragment just rendered is not reported.
				if ( CancelationProvider != null && CancelationProvider.Canceled )
					break;

				ExporterEventsNotifier.NotifyExportProgress( ++fragmentCounter, fragmentCount, false );
			}

			// Reached on every path after the null check, including cancellation, which releases
			// the wait in VisitReport.
			doneVisiting.Set();
		}
	}
}
