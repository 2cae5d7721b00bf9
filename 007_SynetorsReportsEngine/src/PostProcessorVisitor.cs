/*
 * Post-processes report instance items, dispatched by item type. A label has its bindings resolved
 * again in post-processing mode, but only once the session has finished processing. A page stores
 * its number in the evaluation globals. A chart gets a data-store loader created from a type name
 * and is fed the serialized data sources named in its requirement string, and every source loaded
 * is also kept for SerializedDataSourcesInCurrentPage. Other items are left unchanged.
 */
using System;
using System.Collections.Generic;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
	internal class PostProcessorVisitor : IPostProcessor
	{
		private readonly IReportInstanceSession _session;

		public PostProcessorVisitor( IReportInstanceSession session )
		{
			_session = session;
		}

		#region Implementation of IPostProcessor

		public void PostProcessReportItem(Synetors.Reports.Instance.Label label)
		{
			DataContract.NotNull(label, "label");

			Synetors.Reports.Expressions.IEvaluationContext context = _session.EvaluationContext;

			// only in finished report process
			if (!_session.ProcessingFinished)
				return;

			// The flag is set on the session's shared evaluation context and stays set after this
			// call.
			context.IsInPostProcessingStep = true;

			BindingManager manager = new BindingManager(context);
			manager.ResolveBindings(label, true);
		}

		private readonly IDictionary<Guid, byte[]> _serializedDataSources =
			new Dictionary<Guid, byte[]>();

		public void PostProcessReportItem(Synetors.Reports.Instance.Chart chart)
		{
			DataContract.NotNull(chart, "chart");

			string requirementsLoaderTypeName = Synetors.Reports.Instance.ReportItem.GetDataStoreLoaderTypeString( chart );
			if (string.IsNullOrEmpty(requirementsLoaderTypeName))
				return;

			// A named type that does not implement IDataStoreLoader becomes null through the as
			// cast and leads to the InvalidOperationException below.
			IDataStoreLoader loader = Activator.CreateInstance(Type.GetType(requirementsLoaderTypeName)) as IDataStoreLoader;
			if (loader == null)
				throw new InvalidOperationException(SR.InvalidDataStoreLoaderTypeErrorMsg);

			string properties = Synetors.Reports.Instance.ReportItem.GetDataRequirementsProperties(chart);
			// The requirement string is a '#'-separated list of 'dataSourceId;requirementName'
			// pairs: 'id1;Series#id2;Labels' maps Series and Labels to the bytes of those two
			// sources. Entries with an empty id are skipped.
			string[] propertiesArray = properties.Split('#');

			IDictionary<string, System.Collections.IEnumerable> requirements = new Dictionary<string, System.Collections.IEnumerable>();

			foreach (string propPair in propertiesArray)
			{
				string[] propArray = propPair.Split(';');
				if (!string.IsNullOrEmpty(propArray[0]))
				{
					Guid dataSourceId = new Guid(propArray[0]);
					ISerializedDataSourcesManager serializedDataSourceManager = _session.SerializedDataSourcesManager;
					byte[] dataSource = serializedDataSourceManager.GetDataSource(dataSourceId);
					// A data source id that appears twice, even across charts, keeps one entry;
					// this dictionary is never cleared here.
					_serializedDataSources[dataSourceId] = dataSource;
					requirements[propArray[1]] = dataSource;
				}
			}

			loader.LoadDataRequirements(chart, requirements);
		}

		public void PostProcessReportItem(Synetors.Reports.Instance.Page page)
		{
			DataContract.NotNull(page, "page");

			Expressions.IEvaluationContext context = _session.EvaluationContext;

			// The page number is written into the shared globals, where expressions evaluated
			// later through this context can read it.
			context.Globals.CurrentPage = page.PageNumber;
		}

		public void PostProcessReportItem(Synetors.Reports.Instance.ReportItem reportItem)
		{
			
		}

		#region SerializedDataSourcesInCurrentPage

		public IDictionary<Guid, byte[]> SerializedDataSourcesInCurrentPage
		{
			get
			{
				return  _serializedDataSources;
			}
		}

		#endregion
		#endregion
	}
}
