using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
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
    /// title: ServerRenderSettings Class
    /// page_title: ServerRenderSettings Class
    /// description: Customize settings for Server Side Render for WPF Report Viewer for UWP
    /// ---
    ///
    /// ## Remarks ##
    /// 
    /// `ServerRenderSettings` class provides properties to manage the Server Side Render type settings configuration. 
    /// 
    /// ## Example ##
    /// The following example illustrates how to create Server Side Render settings. 
    /// 
    /// ```xaml
    /// <Window x:Name="win">
    ///     <Grid>
    ///         <igRptViewer:ReportViewer Width="800" Height="600" 
    ///             ReportSource="/HappyPath15.irpt">
    ///             <igRptViewer:ReportViewer.RenderSettings>
    ///                 <igRptViewer:ServerRenderSettings 
    ///                     ServiceEndpointUri="net.tcp://localhost:70/Imports/Synetors3/Reports.Service/Endpoint/ReportingDataService.svc" 
    ///                     DefinitionUri="HappyPath15.irpt" />
    ///             </igRptViewer:ReportViewer.RenderSettings>
    ///         </igRptViewer:ReportViewer>
    ///     </Grid>
    /// </Window> 
    /// ```
    /// 
    /// ## See Also ##
    ///
    /// [ClientRenderSettings Class](ClientRenderSettings.html)
    /// [SettingsBase Class](SettingsBase.html)
    /// [ViewerRenderSettings Class](ViewerRenderSettings.html)
    /// 
    /// </markdown>
    public sealed class ServerRenderSettings : ViewerRenderSettings
    {

        #region members

        #region property names

        internal const string DefinitionUriPropertyName = "DefinitionUri";
        internal const string ServiceEndpointUriPropertyName = "ServiceEndpointUri";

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
                return (Uri)this.GetValue(ServerRenderSettings.DefinitionUriProperty);
            }
            set
            {
                this.SetValue(ServerRenderSettings.DefinitionUriProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Uri of the Reports WCF service.
        /// </summary>
        /// <value>A URI of the Uri type.</value>
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("ServerUriDescription")]
        [Browsable(true)]
        public Uri ServiceEndpointUri
        {
            get { return (Uri)this.GetValue(ServerRenderSettings.ServiceEndpointUriProperty); }
            set { this.SetValue(ServerRenderSettings.ServiceEndpointUriProperty, value); }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Identifies the <see cref="DefinitionUri"/> dependency property.
        /// </summary> 
        public static readonly DependencyProperty DefinitionUriProperty =
            DependencyProperty.Register("DefinitionUri", typeof(Uri), typeof(ServerRenderSettings), new PropertyMetadata(OnDefinitionUriPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ServiceEndpointUri" /> dependency property.
        /// </summary> 
        public static readonly DependencyProperty ServiceEndpointUriProperty =
            DependencyProperty.Register("ServiceEndpointUri", typeof(Uri), typeof(ServerRenderSettings), new PropertyMetadata(OnServiceEndpointUriPropertyChanged));

        #endregion

        #endregion // members

        #region internal methods

        /// <summary>
        /// Both the definition and the service endpoint must be non-null and render as non-blank
        /// text.
        /// </summary>
        internal override bool IsRequiredConfigurationSet()
        {
            return null != this.DefinitionUri &&
                   !string.IsNullOrWhiteSpace(this.DefinitionUri.ToString()) &&
                   null != this.ServiceEndpointUri &&
                   !string.IsNullOrWhiteSpace(this.ServiceEndpointUri.ToString());
        }

        /// <summary>
        /// The remote service supplies data, so no local data ever has to arrive before rendering.
        /// </summary>
        internal override bool IsRequiredDataSource()
        {
            return true;
        }

        #endregion

        #region private methods

        #region dependency properties changed

        /// <summary>
        /// Only forwards the name; server settings have no DataReady logic tied to their
        /// properties.
        /// </summary>
        private static void OnDefinitionUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ServerRenderSettings settingsInstance = (ServerRenderSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ServerRenderSettings.DefinitionUriPropertyName);
        }

        private static void OnServiceEndpointUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ServerRenderSettings settingsInstance = (ServerRenderSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ServerRenderSettings.ServiceEndpointUriPropertyName);
        }

        #endregion

        #endregion  // Private Methods
    }
}
