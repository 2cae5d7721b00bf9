using System.Diagnostics.CodeAnalysis;
using System.Linq;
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
    /// title: DataSourceCollection Class
    /// page_title: DataSourceCollection Class
    /// description: The DataSourceCollection class defines a collection of <see cref="DataSource"/> items. This object is considered client side render only.
    /// keywords: data source, client side render
    /// ---
    ///
    /// ## Remarks ##
    ///
    /// The DataSourceCollection Class is a collection class derived from the DependencyObjectCollection class.  It defines a collection of <see cref="DataSource"/> items.
    /// For additional information on the DataSourceCollection Class, see the [ClientRenderSettings Class](ClientRenderSettings_Members.html) and the <see cref="DataSource">DataSource Class</see>.
    ///
    /// ## See Also ##
    ///
    /// [ClientRenderSettings Class](ClientRenderSettings.html)
    ///
    /// </markdown>
    public sealed class DataSourceCollection : DependencyObjectCollection<DataSource>
    {

        #region initialization

        /// <summary>
        /// Initializes an instance of the <see cref="DataSourceCollection"/> class.
        /// </summary>
        public DataSourceCollection()
            : base() { }

        #endregion // Initialization
    }
}
