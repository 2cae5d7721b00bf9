using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Synetors.Reports;
using Synetors.Reports.PageLayout;
using Synetors.Reports.Primitives;
using System.Diagnostics.CodeAnalysis;
using Synetors.Controls.Reports;
using Synetors.Reports.Text;
using Synetors.Reports.Html;

namespace Synetors.Controls.Reports.Primitives
{
    /// <summary>
    /// Selects different report parameter datatemplates depending on report parameter type.
    /// </summary>
    /// <remarks>
    /// ParameterDataTemplateSelector class retrieves an instance of type <see cref="T:System.Windows.DataTemplate"/> depending on provided <see cref="T:System.Type">Type</see>. 
    /// <para>
    /// This class is used to select instance of a specific datatemplate for specialized report parameter types with their extended data members like AvailableValues in <see cref="ReportParameterComboBoxViewModel"/> class.
    /// </para>
    /// <para>
    /// In cause of constant data members are contained in specific class types only like <see cref="ReportParameterCheckBoxViewModel"/>.
	/// </para>
    /// </remarks>
    public sealed class ParameterDataTemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate ReportParameterTextBoxTemplate { get; set; }
        public System.Windows.DataTemplate ReportParameterCheckBoxTemplate { get; set; }
        public System.Windows.DataTemplate ReportParameterComboBoxTemplate { get; set; }

        /// <summary>
        /// Order matters only if a view model type derives from another; unknown or null items fall
        /// back to the text box template, and a template property left unset yields null.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var reportParameterItem = item as ReportParameterComboBoxViewModel;
            if (reportParameterItem != null)
            {
                return ReportParameterComboBoxTemplate;
            }
            var reportParameterTextBoxItem = item as ReportParameterTextBoxViewModel;
            if (reportParameterTextBoxItem != null)
            {
                return ReportParameterTextBoxTemplate;
            }
            var reportParameterCheckBoxItem = item as ReportParameterCheckBoxViewModel;
            if (reportParameterCheckBoxItem != null)
            {
                return ReportParameterCheckBoxTemplate;
            }
            return this.ReportParameterTextBoxTemplate;
        }
    }

}
