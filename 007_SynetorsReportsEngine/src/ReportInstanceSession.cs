#region Using

using System;
using System.Collections.Generic;
using System.Reflection;
using Synetors.Models.Data;
using Synetors.Reports.Expressions;

#endregion Using

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Holds everything one report run needs: definition, storage, managers and cancellation state.
	/// Disposing it releases the storage and any external data sources that implement IDisposable.
	/// </summary>
	internal class ReportInstanceSession : IReportInstanceSession
	{
		#region Fields

		private readonly CancelationStatus _cancelationStatus;
		private readonly IEnumerable<IExternalDataSource> _externalDataSources;
		private Expressions.IEvaluationContext _evaluationContext;
        private DataDocument _reportDocument;

		private bool _disposed;
		#endregion Fields

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportInstanceSession"/> class.
		/// </summary>
		/// <param name="sessionId">The session id.</param>
		/// <param name="reportDefinition">The report definition.</param>
		/// <param name="reportAssembly">The report assembly.</param>
		/// <param name="externalDataSources">The external data sources.</param>
		/// <param name="reportStorage">The report storage.</param>
		/// <param name="mappedImagesManager">The mapped images manager.</param>
		/// <param name="pagesManager">The pages manager.</param>
		/// <param name="serializedDataSourcesManager">The serialized data sources manager.</param>
		/// <param name="fragmentsManager">The fragments manager.</param>
		/// <param name="isServerProcessing">if set to <c>true</c> [is server processing].</param>
		/// <param name="errorManager">The error manager.</param>
		public ReportInstanceSession( string sessionId, Report reportDefinition,
            Assembly reportAssembly, IEnumerable<IExternalDataSource> externalDataSources,
			IReportStorage reportStorage, IMappedImagesManager mappedImagesManager,
			IPagesManager pagesManager, ISerializedDataSourcesManager serializedDataSourcesManager,
			IFragmentsManager fragmentsManager, bool isServerProcessing, IErrorManager errorManager )
		{
			// Every dependency must be non-null except the report assembly and the external data
			// sources. The null-source case is tolerated later in Dispose.
			DataContract.NotNull( sessionId, "sessionId" );
			DataContract.NotNull( reportDefinition, "reportDefinition" );
			DataContract.NotNull( reportStorage, "reportStorage" );
			DataContract.NotNull( mappedImagesManager, "mappedImagesManager" );
			DataContract.NotNull( pagesManager, "pagesManager" );
			DataContract.NotNull( serializedDataSourcesManager, "serializedDataSourcesManager" );
			DataContract.NotNull( fragmentsManager, "fragmentsManager" );
			DataContract.NotNull( errorManager, "errorManager" );

            SessionId = sessionId;
			ReportDefinition = reportDefinition;
			ReportAssembly = reportAssembly;
			_externalDataSources = externalDataSources;
			ReportStorage = reportStorage;
			MappedImagesManager = mappedImagesManager;
			PagesManager = pagesManager;
			FragmentsManager = fragmentsManager;
			IsServerProcessing = isServerProcessing;
			// Cancellation state is built over the same storage the session uses, so it shares
			// that storage's lifetime.
			_cancelationStatus = new CancelationStatus( reportStorage );
			ErrorManager = errorManager;
			SerializedDataSourcesManager = serializedDataSourcesManager;
		}

		#region Implementation of IReportInstanceSession

		/// <summary>
		/// Gets the report document.
		/// </summary>
		/// <value>The report document.</value>
        public DataDocument ReportDocument
		{
			get
			{
                // The document is built once from the definition on first read and cached for
                // later reads.
                if( this._reportDocument == null && this.ReportDefinition != null )
				{
                    this._reportDocument = new DataDocument( this.ReportDefinition );
				}

				return this._reportDocument;
			}
		}

		/// <summary>
		/// Gets the report definition.
		/// </summary>
		/// <value>The report definition.</value>
		public Report ReportDefinition
		{ get; private set; }

		/// <summary>
		/// Gets the external data sources.
		/// </summary>
		/// <value>The external data sources.</value>
		public IEnumerable<IExternalDataSource> ExternalDataSources
		{
			get { return _externalDataSources; }
		}

		/// <summary>
		/// Gets the report assembly.
		/// </summary>
		/// <value>The report assembly.</value>
		public Assembly ReportAssembly
		{ get; private set; }

		/// <summary>
		/// Gets the cancelation status.
		/// </summary>
		/// <value>The cancelation status.</value>
		public CancelationStatus CancelationStatus
		{
			get { return _cancelationStatus; }
		}

		/// <summary>
		/// Gets the DPI.
		/// </summary>
		/// <value>The DPI.</value>
		public double SystemDpi
		{
			// DPI is kept in report storage under PROCESS/SYSTEMDPI rather than in a field.
			// Anything reading the same storage sees the saved value.
			get { return ReportStorage.Restore<double>( "PROCESS", "SYSTEMDPI" ); }
			set{ ReportStorage.Save<double>( "PROCESS", "SYSTEMDPI", value ); }
		}

		/// <summary>
		/// Gets a value indicating whether the process was canceled.
		/// </summary>
		/// <value><c>true</c> if canceled; otherwise, <c>false</c>.</value>
		public bool Canceled { get; set; }

		/// <summary>
		/// Gets the evaluation context.
		/// </summary>
		/// <value>The evaluation context.</value>
		public Expressions.IEvaluationContext EvaluationContext
		{
			get
			{
				// The context is built once on first access. TotalPages is copied at that moment,
				// so later page-count changes are not seen unless the setter replaces the context.
				if( _evaluationContext == null )
				{
					_evaluationContext = new EvaluationContextFactory( ).GetEvaluationContext(
						new DataEvaluationContext
						{
							DataSources = ReportDefinition.DataSources,
							RootLocalizableItem = ReportDefinition,
						}, false );

					_evaluationContext.Globals.TotalPages = PagesManager.TotalPages;
				}

				return _evaluationContext;
			}
			set
			{
				// Assigning null makes the next read build a fresh context.
				_evaluationContext = value;
			}
		}

		/// <summary>
		/// Gets the session id.
		/// </summary>
		/// <value>The session id.</value>
		public string SessionId
		{ get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is server processing.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is server processing; otherwise, <c>false</c>.
		/// </value>
		public bool IsServerProcessing
		{ get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether processing is finished or not.
		/// </summary>
		/// <value>
		/// <c>true</c> if [processing finished]; otherwise, <c>false</c>.
		/// </value>
		public bool ProcessingFinished
		{
			get
			{
				// The finished flag lives in storage, not in this object.
				return ReportStorage.IsTurnedOn( "FINISHED" );
			}
			set
			{
				// Only true is applied. Setting false does nothing, so this property cannot clear
				// the flag.
				if( value )
				{
					ReportStorage.TurnOn( "FINISHED" );
				}
			}
		}

		/// <summary>
		/// Gets the error manager.
		/// </summary>
		/// <value>The error manager.</value>
		public IErrorManager ErrorManager
		{ get; private set; }

		/// <summary>
		/// Gets the report storage.
		/// </summary>
		/// <value>The report storage.</value>
		public IReportStorage ReportStorage
		{ get; private set; }

		/// <summary>
		/// Gets the mapped images manager.
		/// </summary>
		/// <value>The mapped images manager.</value>
		public IMappedImagesManager MappedImagesManager
		{ get; private set; }

		/// <summary>
		/// Gets the serialized data sources manager.
		/// </summary>
		/// <value>The serialized data sources manager.</value>
		public ISerializedDataSourcesManager SerializedDataSourcesManager
		{ get; set; }

		/// <summary>
		/// Gets the pages manager.
		/// </summary>
		/// <value>The pages manager.</value>
		public IPagesManager PagesManager
		{ get; private set; }

		/// <summary>
		/// Gets the fragments manager.
		/// </summary>
		/// <value>The fragments manager.</value>
		public IFragmentsManager FragmentsManager
		{ get; private set; }

		#endregion

		#region Implementation of IDisposable

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		#region Implementation of IReportInstanceSession

		/// <summary>
		/// Cancels this session.
		/// </summary>
		public void Cancel( )
		{
			CancelationStatus.Cancel( );
		}

		/// <summary>
		/// Cleanups this session.
		/// </summary>
		/// <returns>
		///     <c>true</c> if cleaned up; otherwise, <c>false</c>.
		/// </returns>
		public bool Cleanup( )
		{
			// Cleanup happens only once processing has finished. Otherwise storage is left
			// untouched and false is returned.
			bool cleanedUp = ( ProcessingFinished && ReportStorage != null );
			if( cleanedUp )
			{
				// CANCELED is set after disposing, which clears the storage's flags too, so that the
				// session stays canceled.
				ReportStorage.Dispose( );
				ReportStorage.TurnOn( "CANCELED" );
			}
			return cleanedUp;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected virtual void Dispose( bool disposing )
		{
			// Repeated Dispose calls do nothing after the first.
			if( _disposed )
			{
				return;
			}

			if( disposing )
			{
				if( ReportStorage != null )
				{
					ReportStorage.Dispose( );
				}

				if( _externalDataSources != null )
				{
					// Only sources that implement IDisposable are disposed. Others are left as
					// they are.
					foreach( var externalDataSource in _externalDataSources )
					{
						var disposable = externalDataSource as IDisposable;

						if( disposable != null )
						{
							disposable.Dispose( );
						}
					}
				}
			}

			_disposed = true;
		}

		#endregion

	}
}
