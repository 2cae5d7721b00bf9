using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
    /// title: DataSource Class
    /// page_title: DataSource Class
    /// description: The DataSource Class defines a single data source. This object is consider client side render.
    /// keywords: data source, client side render
    ///
    /// ---
    ///
    /// ## Remarks ##
    ///
    /// The DataSource Class defines data sources for client report generation.
    /// Data Sources provided via each instance of the DataSource Class. They are collected in the instance of the <see cref="DataSourceCollection" />, which is assigned to the [ClientRenderSettings.DataSources](ClientRenderSettings_members#datasources) property, spcified in then instance of the [ClientRenderSettings](ClientRenderSettings_Members.html) Class.
    ///
    ///  ## Example ##
    ///
    /// ```xaml
    /// <Window x:Name="win">
    ///     <igRptViewer:ReportViewer Width="800" Height="600" 
    ///             ReportSource="/HappyPath15.irpt">
    ///             <igRptViewer:ReportViewer.RenderSettings>
    ///                 <igRptViewer:ClientRenderSettings DefinitionUri="HappyPath15.irpt">
    ///                     <igRptViewer:ClientRenderSettings.DataSources>
    ///                         <igRptViewer:DataSource 
    ///                             TargetDataSource="Employee Data"
    ///                             ItemsSource="{Binding MyEmployees, 
    ///                             ElementName=win}" />
    ///                     </igRptViewer:ClientRenderSettings.DataSources>
    ///                 </igRptViewer:ClientRenderSettings>
    ///             </igRptViewer:ReportViewer.RenderSettings>
    ///     </igRptViewer:ReportViewer> 
    /// </Window>
    /// ```
    /// 
    /// ## See Also ##
    ///
    /// [ClientRenderSettings Class](ClientRenderSettings.html)
    ///
    /// </markdown>
    public sealed class DataSource : BindingContextPropagator
    {

        #region members

        #region property names

        /// <summary>
        /// Must equal the registered names; ClientRenderSettings filters item changes by the
        /// literal "ItemsSource", so renaming ItemsSourcePropertyName alone would silently stop
        /// DataReady.
        /// </summary>
        internal const string TargetDataSourcePropertyName = "TargetDataSource";
        internal const string ItemsSourcePropertyName = "ItemsSource";

        #endregion

        #region settings properties

        /// <summary>
        /// Gets or sets a defined name of the data source in the report sections.
        /// </summary>
        /// <value>A value of the <see cref="T:System.String"/>.</value>
        [Browsable(true)]
        public String TargetDataSource
        {
            get
            {
                return (String)this.GetValue(DataSource.TargetDataSourceProperty);
            }
            set
            {
                this.SetValue(DataSource.TargetDataSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the .NET object (IEnumerable, ADO.NET or similar data source).
        /// </summary>
        /// <value>A value of the <see cref="System.Object">Object</see>.</value>
        [Browsable(false)]
        public object ItemsSource
        {
            get
            {
                return this.GetValue(DataSource.ItemsSourceProperty);
            }
            set
            {
                this.SetValue(DataSource.ItemsSourceProperty, value);
            }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Identifies the <see cref="TargetDataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetDataSourceProperty =
            DependencyProperty.Register("TargetDataSource", typeof(string), typeof(DataSource), new PropertyMetadata(OnTargetDataSourcePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataSource), new PropertyMetadata(OnItemsSourcePropertyChanged));

        #endregion

        #endregion // members

        #region private methods

        #region dependency properties changed

        private static void OnTargetDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settingsInstance = (DataSource)d;
            settingsInstance.RaisePropertyChangedEvent(DataSource.TargetDataSourcePropertyName);
        }

        /// <summary>
        /// This notification is what lets ClientRenderSettings detect that a bound data collection
        /// has arrived and raise DataReady.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var settingsInstance = (DataSource)d;
            settingsInstance.RaisePropertyChangedEvent(DataSource.ItemsSourcePropertyName);
        }

        #endregion

        #endregion  // Private Methods

        #region initialization
        /// <summary>
        /// Initializes an instance of the <see cref="DataSource"/> class.
        /// </summary>
        public DataSource()
            : base() { }
        #endregion // Initialization

    }
}
