using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Synetors.Controls.Reports;
using Synetors.Reports;
using Synetors.Reports.Excel;
using Synetors.Reports.Export;
using Synetors.Reports.Html;
using Synetors.Reports.InteractivePdf;
using Synetors.Reports.PageLayout;
using Synetors.Reports.Pdf;
using Synetors.Reports.Primitives;
using Synetors.Reports.Text;

namespace Synetors.Controls.Reports
{
    /// <markdown>
    /// ---
    /// title: ClientRenderSettings Class
    /// page_title: ClientRenderSettings Class
    /// description: Customize settings for Client Side Render for WPF Report Viewer for UWP
    /// ---
    /// 
    /// ## Remarks ##
    /// 
    /// `ClientRenderSettings` class provides properties to manage the Client Side Render type settings configuration. 
    /// 
    /// ## Example ##
    /// The following example illustrates how to create Client Side Render settings. 
    /// 
    /// ```xaml
    /// <Window x:Name="win">
    ///      <igRptViewer:ReportViewer Width="800" Height="600"
    ///            ReportSource="/HappyPath15.irpt">
    ///            <igRptViewer:ReportViewer.RenderSettings>
    ///                <igRptViewer:ClientRenderSettings DefinitionUri="HappyPath15.irpt">
    ///                    <igRptViewer:ClientRenderSettings.DataSources>
    ///                        <igRptViewer:DataSource TargetDataSource="Employee Data"
    ///                                                ItemsSource="{Binding MyEmployees, ElementName=win}" />
    ///                    </igRptViewer:ClientRenderSettings.DataSources>
    ///                 </igRptViewer:ClientRenderSettings>
    ///             </igRptViewer:ReportViewer.RenderSettings>
    ///     </igRptViewer:ReportViewer> 
    /// </Window>
    /// ```
    /// 
    /// ## See Also ##
    ///
    /// [ServerRenderSettings Class](ServerRenderSettings.html)
    /// [SettingsBase Class](SettingsBase.html)
    /// [ViewerRenderSettings Class](ViewerRenderSettings.html)
    ///
    /// </markdown>
    public sealed class ClientRenderSettings : ViewerRenderSettings
    {
        #region members

        #region property names

        /// <summary>
        /// The name constants must match the registered dependency property names, because the
        /// change callbacks pass them to RaisePropertyChangedEvent and listeners compare against
        /// them.
        /// </summary>
        internal const string DefinitionUriPropertyName = "DefinitionUri";
        internal const string DataSourcesPropertyName = "DataSources";

        #endregion

        #region settings properties

        /// <summary>
        /// Gets or sets the URI of the report definition.
        /// </summary>
        /// <value>A URI of the Uri type.</value>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("DefinitionUriDescription")]
        public Uri DefinitionUri
        {
            get
            {
                return (Uri)this.GetValue(ClientRenderSettings.DefinitionUriProperty);
            }
            set
            {
                this.SetValue(ClientRenderSettings.DefinitionUriProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets data sources (a collection of data sources, which are pointing to the <see cref="System.Object"/> which implements the <see cref="System.Collections.IEnumerable"/> interface.)
        /// </summary>
        /// <value>The data source <see cref="Controls.Reports.DataSourceCollection"/>, collection of <see cref="Controls.Reports.DataSource"/> items.</value>
        [Browsable(false)]
        public DataSourceCollection DataSources
        {
            get
            {
                return (DataSourceCollection)this.GetValue(ClientRenderSettings.DataSourcesProperty);
            }
            set
            {
                this.SetValue(ClientRenderSettings.DataSourcesProperty, value);
            }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Identifies the <see cref="DefinitionUri"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefinitionUriProperty =
            DependencyProperty.Register("DefinitionUri", typeof(Uri), typeof(ClientRenderSettings), new PropertyMetadata(OnDefinitionUriPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DataSources"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourcesProperty =
            DependencyProperty.Register("DataSources", typeof(DataSourceCollection), typeof(ClientRenderSettings), new PropertyMetadata(null, OnDataSourcesPropertyChanged));

        #endregion

        #region private fields

        /// <summary>
        /// Tracks which DataSource items currently have OnDataReadyNotifierItemMonitor attached, so
        /// a later collection change can detach exactly those and attach only new ones; the
        /// capacity of 5 is only an initial size.
        /// </summary>
        private readonly IList<DataSource> _currentlyRegistered = new List<DataSource>(5);

        #endregion // private fields

        #endregion // members

        #region initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientRenderSettings"/> class.
        /// </summary>
        public ClientRenderSettings()
        {
            // Assigning a fresh collection here runs OnDataSourcesPropertyChanged, which hooks the
            // monitors. The metadata's default is null: a dependency object as a default value
            // would be shared by every instance, and WPF refuses it.
            this.DataSources = new DataSourceCollection();
        }

        #endregion // Initialization

        #region internal methods

        internal override Boolean IsRequiredConfigurationSet()
        {
            // A DefinitionUri that is null or renders as blank text counts as not configured.
            if ((null == this.DefinitionUri) || (string.IsNullOrWhiteSpace(this.DefinitionUri.ToString())))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty or null collection counts as ready, so DataReady can fire with no data sources
        /// at all; readiness fails only when some listed DataSource still has a null ItemsSource.
        /// </summary>
        internal override Boolean IsRequiredDataSource()
        {
            if ((null != this.DataSources) &&
                (0 < this.DataSources.Count))
            {
                foreach (DataSource dataSource in this.DataSources)
                {
                    if (null == dataSource.ItemsSource)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        #region private methods

        #region dependency properties changed

        private static void OnDefinitionUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClientRenderSettings settingsInstance = (ClientRenderSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ClientRenderSettings.DefinitionUriPropertyName);
        }

        /// <summary>
        /// Raises the change notification before rewiring, so listeners see the new collection
        /// before any DataReady raised by ReplaceDataReadyNotifier.
        /// </summary>
        private static void OnDataSourcesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClientRenderSettings settingsInstance = (ClientRenderSettings)d;
            DataSourceCollection oldCollection = (DataSourceCollection)e.OldValue;
            DataSourceCollection newCollection = (DataSourceCollection)e.NewValue;
            settingsInstance.RaisePropertyChangedEvent(ClientRenderSettings.DataSourcesPropertyName);
            settingsInstance.ReplaceDataReadyNotifier(oldCollection, newCollection);
        }

        #endregion

        #region private properties helper methods

        /// <summary>
        /// Detaches every handler from the old collection and its items, then attaches to the new
        /// collection and each item, and raises DataReady at once if the new set is already
        /// complete.
        /// </summary>
        private void ReplaceDataReadyNotifier(DataSourceCollection oldCollection, DataSourceCollection newCollection)
        {
            // Cleared first because the registered list always mirrors the collection currently
            // assigned; items of the old collection are unhooked below from the collection itself.
            this._currentlyRegistered.Clear();

            if (null != oldCollection)
            {
                oldCollection.CollectionChanged -= OnDataReadyNotifierCollectionMonitor;
                foreach (var dataSource in oldCollection)
                {
                    dataSource.PropertyChanged -= OnDataReadyNotifierItemMonitor;
                }
            }

            if (null != newCollection)
            {
                newCollection.CollectionChanged += OnDataReadyNotifierCollectionMonitor;
                // calling for all items mentioned OnCollectionChanged(action = items added)
                foreach (var dataSource in newCollection)
                {
                    this._currentlyRegistered.Add(dataSource);
                    dataSource.PropertyChanged += OnDataReadyNotifierItemMonitor;
                }
                // if data is ready, then call
                if (this.IsRequiredDataSource())
                {
                    this.RaiseDataReady();
                }
            }
        }

        /// <summary>
        /// Reconciles the registered list with the collection after any change, without relying on
        /// the event arguments: stale items are unhooked first, then missing ones are hooked, so
        /// each item ends with exactly one handler.
        /// </summary>
        private void OnDataReadyNotifierCollectionMonitor(object sender, EventArgs eventArgs)
        {
            DataSourceCollection senderCollection = (DataSourceCollection)sender;
            // The index advances only when nothing is removed, since Remove shifts the next item
            // into the current slot.
            for (int i = 0; i < _currentlyRegistered.Count; )
            {
                var dataSource = _currentlyRegistered[i];
                if (!senderCollection.Contains(dataSource))
                {
                    _currentlyRegistered.Remove(dataSource);
                    dataSource.PropertyChanged -= OnDataReadyNotifierItemMonitor;
                } else
                {
                    ++i;
                }
            }
            // Contains on the registered list keeps an item that was already hooked from getting a
            // second handler.
            for (int i = 0; i < senderCollection.Count; ++i)
            {
                var dataSource = senderCollection[i];
                if (!_currentlyRegistered.Contains(dataSource))
                {
                    _currentlyRegistered.Add(dataSource);
                    dataSource.PropertyChanged += OnDataReadyNotifierItemMonitor;
                }
            }
            // if data is ready, then call
            if (this.IsRequiredDataSource())
            {
                this.RaiseDataReady();
            }
        }

        /// <summary>
        /// Only an ItemsSource change can alter readiness; a TargetDataSource change is ignored
        /// here.
        /// </summary>
        private void OnDataReadyNotifierItemMonitor(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("ItemsSource") && this.IsRequiredDataSource())
            {
                this.RaiseDataReady();
            }
        }

        #endregion


        #endregion  // Private Methods




    }
}
