/*
 * Wraps a DomainDataSource object that is reached only through reflection and turns its
 * asynchronous loading into a blocking Data property. The constructor subscribes OnDataLoaded to
 * the LoadedData event. The Data getter then reads the source's Data on the UI thread, and if that
 * is empty it starts a manual Load, or waits for one already running. It blocks on an
 * AutoResetEvent until OnDataLoaded signals success or error, or the timeout runs out. A static
 * collection shared by all instances makes sure only one instance calls Load for a given domain
 * data source at a time, and the claim is released in a finally block and in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Synetors.Reports.Engine;
using Synetors.Reports.Engine.Data;

namespace Synetors.Reports.Engine.Data
{
	internal class RiaServicesReflectionBasedExternalDataSource : IExternalDataSource, IDisposable
	{
		// Constants
        #region Consts

        private const string DomainDataSourceClassName = "System.Windows.Controls.DomainDataSource";
        private const string AutoLoadPropertyName = "AutoLoad";
        private const string DataPropertyName = "Data";
        private const string IsLoadingDataPropertyName = "IsLoadingData";
        private const string LoadMethodName = "Load";
        private const string LoadedDataEventName = "LoadedData";
        private const string IsEmptyDomainDataSourceViewPropertyName = "IsEmpty";
        private const string HasErrorPropertytName = "HasError";
        private const string ErrorPropertytName = "Error";
        /// <summary>
        /// The wait loop runs at most 40 rounds of 1000 ms, so a load that never completes fails
        /// after about 40 seconds.
        /// </summary>
        private const int TimeOutRepetitions = 40;
        private const int TimeOutInterval = 1000;

        #endregion //Consts

		// Member variables
		private readonly string _dataSourceName = null;
		private readonly object _domainDataSource = null;
		private readonly Delegate _loadedData = null;
		private readonly AutoResetEvent _monitor = null;
		/// <summary>
		/// Domain data source objects whose manual load some instance has claimed; shared across
		/// all instances and guarded by locking on itself.
		/// </summary>
		private static readonly Collection<object> _manualLoadingQueued = new Collection<object>();
		private bool _isDataLoaded = false;
		private bool _hasError = false;
		private Exception _error = null;
		/// <summary>
		/// True only while this instance holds the manual-load claim for its domain data source.
		/// </summary>
		private bool _doManualLoadResponsible = false;

        // Constructors
		internal RiaServicesReflectionBasedExternalDataSource(string dataSourceName, object domainDataSource)
		{
            _dataSourceName = dataSourceName;
			_domainDataSource = domainDataSource;
            // Subscribed at construction so that a LoadedData event from any load, automatic or
            // manual, reaches OnDataLoaded.
            _loadedData = ReflectionHelper.RegisterEventHandler(_domainDataSource, LoadedDataEventName, this, "OnDataLoaded");
            _monitor = new AutoResetEvent(false);
		}

        // Public
        public static bool IsRiaServicesDataSource(Type type)
		{
			// Matches by exact full type name only, so any assembly defining that name qualifies.
			return ((null != type) && (null != type.FullName) && type.FullName.Equals(DomainDataSourceClassName));
		}

		public string DataSourceName
		{
			get { return _dataSourceName; }
		}

		public IEnumerable Data
		{
			get
			{
				IEnumerable enumerable = null;
				// Once a load has completed, the getter skips straight to reading Data.
				if (!_isDataLoaded)
				{
					try
					{
                        bool autoLoad = this.AutoLoad;
                        // Equivalent to !autoLoad || !IsLoadingData: data is read now unless an
                        // automatic load is in progress, in which case enumerable stays null and
                        // the wait below handles it.
                        if ((autoLoad && !this.IsLoadingData) || !autoLoad)
                        {
							enumerable = this.GetData();
							// enumerable cannot be null for Silverlight DomainDataSource. However, for some strange reason, it may not be so for WPF DomainDataSource.
							// That's why we still need to check it for null in order to call.
                            if (IsEmptyData(enumerable))
							{
								// Locks on the shared collection so that two readers of one
								// source cannot both claim the manual load.
								lock (_manualLoadingQueued)
								{
									if (!_manualLoadingQueued.Contains(_domainDataSource))
									{
										_manualLoadingQueued.Add(_domainDataSource);
										_doManualLoadResponsible = true;
									}
								}

								// An instance that finds the source already claimed does not call
								// Load but still waits below for the same LoadedData event.
								if (_doManualLoadResponsible)
								{
									this.Load();
								}
							}
						}

                        // Null here covers both an empty view and an automatic load that was still
                        // running above.
                        if (IsEmptyData(enumerable))
						{
							// Stops early once OnDataLoaded sets either flag; each WaitOne returns
							// on Set or after one interval.
							for (int round = 0; round < TimeOutRepetitions && !_isDataLoaded && !_hasError; round++)
							{
                                _monitor.WaitOne(TimeOutInterval);
							}

							if (!_isDataLoaded && !_hasError)
							{
								throw new EngineDataException(SR.RIAServicesConnectionTimeOutErrorMsg);
							}
							else if (_hasError)
							{
                                throw new EngineDataException(SR.RIAServicesGeneralErrorErrorMsg, new Synetors.Reports.DataEngineError(_dataSourceName, _error));
							}
						}
					}
					finally
					{
						// Runs on success and on exceptions, so a timeout or error still frees the
						// source for other instances.
						if (_doManualLoadResponsible)
						{
							lock (_manualLoadingQueued)
							{
								_manualLoadingQueued.Remove(_domainDataSource);
							}
							_doManualLoadResponsible = false;
						}
					}
                }

                // Data is read again, since the earlier read may have been empty or skipped;
                // callers receive an EnumerableAdapter around it.
                enumerable = this.GetData();
                return new EnumerableAdapter(enumerable);
            }
        }

        // Non-public
        private bool AutoLoad
        {
            get
            {
                // The property is read on the UI thread, and the second delegate maps a failure
                // there to EngineDataException.
                return UiThreadHelper.EvaluateInUiThread<bool>(
                    () =>
                    {
                        return ReflectionHelper.GetProperty<bool>(_domainDataSource, AutoLoadPropertyName);
                    },
                    e =>
                    {
                        return new EngineDataException(SR.RIAServicesGeneralErrorErrorMsg, e);
                    });
            }
        }

        private bool IsLoadingData
        {
            get
            {
                return UiThreadHelper.EvaluateInUiThread<bool>(
                    () =>
                    {
                        return ReflectionHelper.GetProperty<bool>(_domainDataSource, IsLoadingDataPropertyName);
                    },
                    e =>
                    {
                        return new EngineDataException(SR.RIAServicesGeneralErrorErrorMsg, e);
                    });
            }
        }

        /// <summary>
        /// Releases any claim still held, detaches the event handler and disposes the wait handle.
        /// </summary>
        public void Dispose()
        {
			if (_doManualLoadResponsible)
			{
				lock (_manualLoadingQueued)
				{
					_manualLoadingQueued.Remove(_domainDataSource);
				}
			}

			ReflectionHelper.UnregisterEventHandler(_domainDataSource, LoadedDataEventName, _loadedData);
			_monitor.Dispose();
		}

		internal void OnDataLoaded(object sender, EventArgs e)
		{
            // Detaches itself, so only the first LoadedData event after construction is handled.
            ReflectionHelper.UnregisterEventHandler(_domainDataSource, LoadedDataEventName, _loadedData);
            if (ReflectionHelper.GetProperty<bool>(e, HasErrorPropertytName))
			{
				_hasError = true;
                _error = ReflectionHelper.GetProperty<Exception>(e, ErrorPropertytName);
			}
			else
			{
                _isDataLoaded = true;
			}

			// Wakes the wait loop in the Data getter, which then checks the flags.
			_monitor.Set();
		}

		private static bool IsEmptyData(IEnumerable data)
		{
			// A null view counts as empty; otherwise the view's IsEmpty property is read by
			// reflection.
			return null == data || ReflectionHelper.GetProperty<bool>(data, IsEmptyDomainDataSourceViewPropertyName);
		}

		private IEnumerable GetData()
		{
            return UiThreadHelper.EvaluateInUiThread<IEnumerable>(
                () =>
                {
                    return ReflectionHelper.GetProperty<IEnumerable>(_domainDataSource, DataPropertyName);
                },
                e =>
                {
                    return new EngineDataException(SR.RIAServicesGeneralErrorErrorMsg, e);
                });
		}

		private void Load()
		{
            UiThreadHelper.DoInUiThread(
                () =>
                {
                    // Checked inside the UI-thread action so that Load is not started again while
                    // a load is already running.
                    if (!this.IsLoadingData)
                    {
                        MethodInfo load = _domainDataSource.GetType().GetMethod(LoadMethodName);
                        // The Load method is found by name and invoked with no arguments.
                        load.Invoke(_domainDataSource, new object[] { });
                    }
                },
                e =>
                {
                    return new EngineDataException(SR.RIAServicesGeneralErrorErrorMsg, e);
                });
		}
	}
}
