using System.ComponentModel;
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

using Visibility = System.Windows.Visibility;
namespace Synetors.Controls.Reports
{
    /// <markdown>
    /// ---
    /// title: ToolBarSettings Class
    /// page_title: ToolBarSettings Class
    /// description: The ToolBarSettings Class allows you to customize the layout of a particular WPF Report Viewer ToolBar Buttons.
    /// keywords: report viewer, settings, toolbuttons
    /// ---
    ///
    /// ## Remarks ##
    ///
    /// This class contains all the parameters you can adjust to customize your [WPF Report Viewer](WPF-Reports-Viewer.html) layout. Most of these are various visibility settings.
    /// 
    /// ## Example ##
    ///
    /// The following example illustrates how to use the properties provided by the ToolBarSettings Class to customize the layout of the WPF Report Viewer.
    ///
    /// ```xaml
    /// <igRptViewer:ReportViewer.ToolBarSettings>
    ///             <igRptViewer:ToolBarSettings RefreshVisibility="Collapsed"/>
    /// </igRptViewer:ReportViewer.ToolBarSettings>
    /// ```
    /// 
    /// ## See Also ##
    ///
    /// [ViewerSettings Class](ViewerSettings.html)
    ///
    /// </markdown>
    public sealed class ToolBarSettings : SettingsBase
    {
        #region members

        #region property names

        /// <summary>
        /// Each constant must match the name used in its DependencyProperty.Register call, since
        /// the change callbacks raise PropertyChanged with these strings and consumers compare by
        /// name.
        /// </summary>
        internal const string ToolBarVisibilityPropertyName = "ToolBarVisibility";
        internal const string PagerVisibilityPropertyName = "PagerVisibility";
        internal const string RefreshVisibilityPropertyName = "RefreshVisibility";
        internal const string ExportVisibilityPropertyName = "ExportVisibility";
        internal const string JumpToPageVisibilityPropertyName = "JumpToPageVisibility";
        internal const string ZoomScaleVisibilityPropertyName = "ZoomScaleVisibility";
        internal const string FitToPageVisibilityPropertyName = "FitToPageVisibility";
        internal const string FitToWidthVisibilityPropertyName = "FitToWidthVisibility";
        internal const string PrintVisibilityPropertyName = "PrintVisibility";
        internal const string PageSettingsVisibilityPropertyName = "PageSettingsVisibility";

        #endregion

        #region settings properties

        /// <summary>
        /// Gets or sets the different visibility values of the toolbar.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsToolBarVisibleDescription")]
        public Visibility ToolBarVisibility
        {
            // All visibility properties default to Visible through their metadata, so an unset
            // ToolBarSettings shows every toolbar part.
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.ToolBarVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.ToolBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Pager visibility values of the toolbar.
        /// </summary>
        /// <remarks>
        /// The Pager visibility setting is designed to control the appearance of all the left navigation buttons. 
        /// If you do not want to display these buttons, keep the Report Viewer small, and don’t allow the users to resize the Report Viewer, be sure to set the PagerVisibility setting = Collapsed so that the paging buttons will not appear.
        /// </remarks>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsPagerVisibleDescription")]
        public Visibility PagerVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarSettings.PagerVisibilityProperty); }
            set { this.SetValue(ToolBarSettings.PagerVisibilityProperty, value); }
        }

        /// <summary>
        /// Determines whether the toolbar refresh button has an Hidden or Visible status.
        /// </summary>
        /// <remarks>
        /// When using a server based approach and when the data source for a report supports refreshing the data, the refresh operation will be visible by default.
        /// </remarks>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsRefreshVisibleDescription")]
        public Visibility RefreshVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarSettings.RefreshVisibilityProperty); }
            set { this.SetValue(ToolBarSettings.RefreshVisibilityProperty, value); }
        }

        /// <summary>
        /// Sets the export behavior of the toolbar control as visible or hidden.
        /// </summary>
        /// <remarks>
        /// If the export functionality is visible, you can use the Format property to determine the export format settings.
        /// </remarks>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsExportVisibleDescription")]
        public Visibility ExportVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarSettings.ExportVisibilityProperty); }
            set { this.SetValue(ToolBarSettings.ExportVisibilityProperty, value); }
        }

        /// <summary>
        /// Determines whether the jump to page part of the toolbar is visible.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsJumpToPageVisibleDescription")]
        public Visibility JumpToPageVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarSettings.JumpToPageVisibilityProperty); }
            set { this.SetValue(ToolBarSettings.JumpToPageVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the zoom scale visibility property value.
        /// </summary>
        /// <remarks>
        /// If you need to change the scale value of report pages, this property should be equal Visible.
        /// Otherwise, change it to Collapsed and values from 100 to 20 will be set automatically.
        /// </remarks>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsZoomScaleVisibleDescription")]
        public Visibility ZoomScaleVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.ZoomScaleVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.ZoomScaleVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Fit to page visibility property value.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsFitToPageVisibleDescription")]
        public Visibility FitToPageVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.FitToPageVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.FitToPageVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Fit to width visibility property value.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("IsFitToWidthVisibleDescription")]
        public Visibility FitToWidthVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.FitToWidthVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.FitToWidthVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the print visibility property value.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("PrintVisibilityDescription")]
        public Visibility PrintVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.PrintVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.PrintVisibilityProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the page settings visibility property value.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategoryAttribute("SettingsCategory")]
        [LocalizedDescriptionAttribute("PageSettingsDescription")]
        public Visibility PageSettingsVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ToolBarSettings.PageSettingsVisibilityProperty);
            }
            set
            {
                this.SetValue(ToolBarSettings.PageSettingsVisibilityProperty, value);
            }
        }

        #endregion

        #region dependency properties

        /// <summary>
        /// Identifies the <see cref="ToolBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolBarVisibilityProperty =
            DependencyProperty.Register("ToolBarVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnToolBarVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PagerVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PagerVisibilityProperty =
            DependencyProperty.Register("PagerVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnPagerVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="RefreshVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshVisibilityProperty =
            DependencyProperty.Register("RefreshVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnRefreshVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ExportVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExportVisibilityProperty =
            DependencyProperty.Register("ExportVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnExportVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="JumpToPageVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty JumpToPageVisibilityProperty =
            DependencyProperty.Register("JumpToPageVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnJumpToPageVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ZoomScaleVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomScaleVisibilityProperty =
            DependencyProperty.Register("ZoomScaleVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnZoomScaleVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FitToPageVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FitToPageVisibilityProperty =
            DependencyProperty.Register("FitToPageVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnFitToPageVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FitToWidthVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FitToWidthVisibilityProperty =
            DependencyProperty.Register("FitToWidthVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnFitToWidthVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PrintVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PrintVisibilityProperty =
            DependencyProperty.Register("PrintVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnPrintVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="PageSettingsVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSettingsVisibilityProperty =
            DependencyProperty.Register("PageSettingsVisibility", typeof(Visibility), typeof(ToolBarSettings), new PropertyMetadata(Visibility.Visible, OnPageSettingsVisibilityPropertyChanged));

        #endregion

        #endregion // members

        #region private methods

        #region dependency properties changed

        /// <summary>
        /// Each callback does nothing except forward its constant name; adding a visibility
        /// property needs a new name constant, registration and callback kept in step.
        /// </summary>
        private static void OnToolBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.ToolBarVisibilityPropertyName);
        }

        private static void OnPagerVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.PagerVisibilityPropertyName);
        }

        private static void OnRefreshVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.RefreshVisibilityPropertyName);
        }

        private static void OnExportVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.ExportVisibilityPropertyName);
        }

        private static void OnJumpToPageVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.JumpToPageVisibilityPropertyName);
        }

        private static void OnZoomScaleVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.ZoomScaleVisibilityPropertyName);
        }

        private static void OnFitToPageVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.FitToPageVisibilityPropertyName);
        }

        private static void OnFitToWidthVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.FitToWidthVisibilityPropertyName);
        }

        private static void OnPrintVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.PrintVisibilityPropertyName);
        }

        private static void OnPageSettingsVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarSettings settingsInstance = (ToolBarSettings)d;
            settingsInstance.RaisePropertyChangedEvent(ToolBarSettings.PageSettingsVisibilityPropertyName);
        }

        #endregion
        #endregion  // Private Methods

        #region  initialization
        /// <summary>
        /// Initializes an instance of the ToolBarSettings class.
        /// </summary>
        public ToolBarSettings() : base() { }
        #endregion // Initialization
    }
}
