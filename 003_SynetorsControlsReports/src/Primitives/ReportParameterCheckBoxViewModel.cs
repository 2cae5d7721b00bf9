using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Synetors.Reports;
using Synetors.Reports.Data;
using Synetors.Reports.Primitives;

namespace Synetors.Controls.Reports.Primitives
{
    /// <summary>
    /// This is viewmodel class that represents a model report parameter object. 
    /// </summary>
    /// <remarks>
    /// ReportParameterCheckBoxViewModel class is partially synthesized from <see cref="Synetors.Reports.Engine.Parameter"/> object.
    /// <para>
    /// Object of the class is intended to hold a value, specified and retrieved from the user.
    /// </para>
    /// <para>
    /// Serves to represent, the <see cref="Boolean"/> type parameter in the report.
    /// </para>
    /// </remarks>
	public sealed class ReportParameterCheckBoxViewModel : ViewModelBase, IReportParameterControlViewModel, INotifyPropertyChanged, IDataErrorInfo
    {
        #region members

        private readonly Synetors.Reports.Engine.Parameter _parameter;
        private readonly ReportParametersViewModel _parentViewModel;
        
        private string _selectedValue;
        private string _previousSelectedValue;
        private bool _nullChecked;
        private bool _isEnabled;

        #endregion // members

        #region initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameterCheckBoxViewModel"/> class.
        /// </summary>
        /// <param name="parameter">See <see cref="IReportParameterControlViewModel.Model"/>object.</param>
        /// <param name="parentViewModel">See <see cref="ViewModelBase.ParentViewModel"/> object.</param>
        internal ReportParameterCheckBoxViewModel(Synetors.Reports.Engine.Parameter parameter,
            ReportParametersViewModel parentViewModel)
        {
            Synetors.Reports.DataContract.NotNull(parameter, "parameter");
            Synetors.Reports.DataContract.NotNull(parentViewModel, "parentViewModel");

            _parameter = parameter;
            // A disabled parameter starts with the checkbox disabled; NullChecked later overrides
            // IsEnabled.
            _isEnabled = !(parameter.Disabled);
            _parentViewModel = parentViewModel;
            // The default value is kept as text, the same as for other parameter view models.
            _selectedValue = parameter.DefaultValue;
        }

        #endregion

        #region public properties

		/// <summary>
		/// Gets the display name of the <see cref="ReportParameterCheckBoxViewModel"/> object. String that represents the label of the report parameter in the report.
		/// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(_parameter.DisplayName))
                    return _parameter.DisplayName;
                return _parameter.Name;
            }
        }

		/// <summary>
		/// Gets or sets the value as a result of an opened dialog. This is not a valid <see cref="ReportParameterComboBoxViewModel" /> property.
		/// </summary>
        public string ParameterSelectedValue
        {
            // While NullChecked is set this returns the value saved before nulling, not the null
            // stored in _selectedValue.
            get { return _nullChecked ? _previousSelectedValue : _selectedValue; }
            set
            {
                // Equal values return early, so no notification and no submit re-evaluation
                // happen.
                if (_selectedValue == value)
                    return;
                _selectedValue = value;
                RaiseNotifyPropertyChanged("ParameterSelectedValue");

                _parentViewModel.RaiseSubmitCanExecute();
            }
        }

		/// <summary>
		/// Gets or sets a value as a result of checkbox state. It is a <b>false</b> value when checkbox is disabled and grayed, otherwise it is true. ParameterSelectedValue can not be edited.
		/// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                RaiseNotifyPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value as a result of report parameter checked state. It is a <b>false</b> value when the checkbox is not checked and vice versa. Not a valid <see cref="ReportParameterComboBoxViewModel" /> property.
        /// </summary>
        public bool NullChecked
        {
            get { return _nullChecked; }
            // Checking saves the current value and clears it, and drops any error for this
            // parameter by name; unchecking restores the saved value through the setter so
            // notifications run. Checking twice cannot overwrite the saved value because equal
            // values return early.
            set
            {
                if (_nullChecked == value) return;
                _nullChecked = value;
                if (_nullChecked)
                {
                    _parentViewModel.RemoveError(_parameter.Name);
                    _previousSelectedValue = _selectedValue;
                    _selectedValue = null;
                }
                else
                    ParameterSelectedValue = _previousSelectedValue;

                // The editor is disabled while null is chosen, and notifications fire again so the
                // bound value and the submit command refresh.
                IsEnabled = !_nullChecked;
                RaiseNotifyPropertyChanged("ParameterSelectedValue");
                _parentViewModel.RaiseSubmitCanExecute();
            }
        }

		/// <summary>
		/// Gets true if visible or false if hidden. 
		/// </summary>
        public System.Windows.Visibility Visible
        {
            get
            {
                return _parameter.Hidden ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

		/// <summary>
		/// Gets true if visible or false if hidden. Not a valid <see cref="ReportParameterComboBoxViewModel" /> property.
		/// </summary>
        public System.Windows.Visibility NullVisible
        {
            get
            {
                return _parameter.Nullable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the object that implements <see cref="IReportParameterControlViewModel.Model"/>object.
        /// </summary>
        public Synetors.Reports.Engine.Parameter Model
        {
            get { return _parameter; }
        }

        /// <summary>
        /// Gets the object that implements <see cref="ViewModelBase.ParentViewModel"/>object.
        /// </summary>
        public ReportParametersViewModel ParentViewModel
        {
            get { return _parentViewModel; }
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.Generic.IEnumerable{T}"/> obtained from the <see cref="Parameter"/> 
        /// </summary>
		/// <exception cref="System.NotSupportedException">A check box parameter has no available values.</exception>
        public IEnumerable<Synetors.Reports.Engine.ParameterValuePair> AvailableValues
        {
            // Always throws; callers must check the parameter kind before reading available
            // values.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Checks, validates if specified value is valid. When error occurs the list of errors is populeted.
        /// </summary>
		/// <remarks>
		/// This method does <b>nothing</b> when parameter type is <see cref="System.Boolean"/>. It comes from the specification of <see cref="System.Boolean"/> type.
		/// </remarks>
		/// <returns>
		/// This method allways return <b>true</b>.
		/// </returns>
		/// <param name="inputValue"/>
        public bool ValidateData(string inputValue)
        {
            // A boolean input has no invalid text form here, so validation never records an error.
            return true;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Checks, validates if value, retained from user display specification is correct. When error occurs the list of errors is populeted.
        /// </summary>
        public void ValidateData()
        {
            this.ValidateData(this.ParameterSelectedValue);
        }

        #endregion

        #region implementing IDataErrorInfo

        /// <summary>
        /// Gets the error message for the property with the given name..
        /// </summary>
        /// <value>
        /// A message string if there is error associated with member of the instance.
        /// </value>
        public string this[string columnName]
        {
            // Errors are never reported through IDataErrorInfo for this view model.
            get { return null; }
        }

        /// <summary>
        /// A message string if there is error associated with member of the instance.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        #endregion
    }
}
