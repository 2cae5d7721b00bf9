using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Synetors.Controls.Reports;
using Synetors.Reports;
using Synetors.Reports.Data;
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
    /// title: ViewerRenderSettings Class
    /// page_title: ViewerRenderSettings Class
    /// description: The ViewerRenderSettings Class allows to obtain the client side render settings.
    /// keywords: client side render, export
    /// ---
    ///
    /// ## Remarks ##
    ///
    /// The ViewerRenderSettings Class fires the DataReady event. An event handler for this event get the client side render settings upon their installation.
    /// This class provides properties to manage the access to data sources. 
    /// For an example for the ViewerRenderSettings Class, see the [ClientRenderSettings Class](ClientRenderSettings_Members.html).
    ///
    /// ## See Also ##
    ///
    /// [ClientRenderSettings Class](ClientRenderSettings.html)
    /// [ServerRenderSettings Class](ServerRenderSettings.html)
    /// [SettingsBase Class](SettingsBase.html)
    ///
    /// </markdown>
    public abstract class ViewerRenderSettings : SettingsBase
    {

        #region members

        #region events

        /// <summary>
        /// This event is raised when data is prepared, and accessible in the instance of property. Required for changing client side render settings on the fly.
        /// </summary>
        internal event EventHandler DataReady;

        #endregion

        #endregion // members

        #region internal methods
        /// <summary>
        /// True when enough settings are present for the viewer to start rendering.
        /// </summary>
        internal abstract bool IsRequiredConfigurationSet();
        /// <summary>
        /// True when all data the settings depend on has arrived; renderers that need none return
        /// true.
        /// </summary>
        internal abstract bool IsRequiredDataSource();
        #endregion

        #region protected methods

        /// <summary>
        /// Raises the DataReady event. All the data needed to correctly render reports must be accessible.
        /// </summary>
        protected void RaiseDataReady()
        {
            if (null != DataReady)
            {
                DataReady(this, null);
            }
        }

        #endregion // Protected Methods


    }
}
