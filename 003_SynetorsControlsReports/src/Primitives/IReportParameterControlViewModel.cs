/*
 * Describes the view model behind one report parameter control: display name, selected value,
 * enabled and visibility states, a null toggle, the engine parameter, its parent view model and
 * offered value pairs. Changes are announced through INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Synetors.Reports.Engine;
using Synetors.Reports;
using System.Windows.Controls;
using SL = System.Windows.Controls;

using Visibility = System.Windows.Visibility;
namespace Synetors.Controls.Reports.Primitives
{
    using Parameter = Synetors.Reports.Engine.Parameter;
    public interface IReportParameterControlViewModel : INotifyPropertyChanged
    {
        string DisplayName { get; }
        string ParameterSelectedValue { get; }
        bool IsEnabled { get; }
        bool NullChecked { get; set; }
        Visibility Visible { get; }
        Visibility NullVisible { get;}
        Parameter Model { get; }
        ReportParametersViewModel ParentViewModel { get; }
        IEnumerable<ParameterValuePair> AvailableValues { get; }
        /// <summary>
        /// One overload checks a given input string and returns the outcome; the other takes no
        /// input.
        /// </summary>
        bool ValidateData(string inputValue);
        void ValidateData();
    }
}
