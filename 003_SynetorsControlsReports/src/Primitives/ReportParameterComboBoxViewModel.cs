/*
 * View model for a parameter chosen from a list of value pairs. It preselects the pair whose Value
 * equals the parameter's default and records whether any selection was made. It reports validity
 * to the parent ReportParametersViewModel through AddError and RemoveError, then asks the parent
 * to re-evaluate Submit. Ticking the null box keeps the current pair aside and disables the list.
 * The parent collects the chosen value through ParameterSelectedValue change notifications, and
 * the indexer reads error text back from the parent's store.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Synetors.Reports;
using Synetors.Reports.Engine;

using Visibility = System.Windows.Visibility;
namespace Synetors.Controls.Reports.Primitives
{
    using Parameter = Synetors.Reports.Engine.Parameter;
    public sealed class ReportParameterComboBoxViewModel : ViewModelBase, IReportParameterControlViewModel
    {
        private readonly Parameter _parameter;
        private readonly ReportParametersViewModel _parentViewModel;
        private ParameterValuePair _selectedValue;
        private bool _isEnabled;
        private ParameterValuePair _previousSelectedValue;
        private bool _nullChecked;
        private bool _selectionMade;

        public ReportParameterComboBoxViewModel(Parameter parameter, ReportParametersViewModel parentViewModel)
        {
            parameter.NotNull("parameter");
            parentViewModel.NotNull("parentViewModel");

            _parameter = parameter;
            _parentViewModel = parentViewModel;
            _isEnabled = !parameter.Disabled;

            _selectedValue = null;

            // Matching uses string ==, so it is ordinal and case-sensitive. If no pair matches,
            // nothing is selected and _selectionMade stays false, so validation later reports that
            // a value must be selected.
            foreach( var value in AvailableValues )
            {
                if( value.Value == _parameter.DefaultValue )
                {
                    // This goes through the setter, which sets _selectionMade before ValidateData.
                    // As a result, this path only calls RemoveError, which works even though the
                    // parent has not yet registered this control by name.
                    ParameterSelectedValuePair = value;
                    break;
                }
            }
        }

        #region IReportParameterControlViewModel Implementation

        public string DisplayName
        {
            get
            {
                return !string.IsNullOrEmpty(_parameter.DisplayName) ? _parameter.DisplayName : _parameter.Name;
            }
        }

        public string ParameterSelectedValue
        {
            get
            {
                // While null is ticked, this returns the pair saved at tick time rather than null.
                // The parent checks NullChecked itself and stores null.
                if (_nullChecked)
                {
                    return _previousSelectedValue is null ? null : _previousSelectedValue.Value;
                }

                return _selectedValue is null ? null : _selectedValue.Value;
            }
        }

        public ParameterValuePair ParameterSelectedValuePair
        {
            get
            {
                return _selectedValue;
            }

            set
            {
                // Any assignment counts as a selection, including null. After this, ValidateData
                // always passes.
                _selectionMade = true;
                _selectedValue = value;

                // ValidateData ignores its argument. Only NullChecked and _selectionMade decide
                // the result.
                ValidateData(null);

                RaiseNotifyPropertyChanged("ParameterSelectedValuePair");
                RaiseNotifyPropertyChanged("ParameterSelectedValue");

                // This comes after the error update, so Submit's CanExecute sees the current error
                // count.
                _parentViewModel.RaiseSubmitCanExecute();
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if( _isEnabled != value )
                {
                    _isEnabled = value;
                    RaiseNotifyPropertyChanged("IsEnabled");
                }
            }
        }

        public bool NullChecked
        {
            get
            {
                return _nullChecked;
            }
            set
            {
                // Assigning the current value returns here, without notifications or a Submit
                // re-check.
                if (_nullChecked == value)
                {   
                    return;
                }

                _nullChecked = value;

                if (_nullChecked)
                {
                    // A null value needs no selection, so any pending "must be selected" error is
                    // dropped.
                    _parentViewModel.RemoveError(_parameter.Name);
                    // _selectedValue is left as it is. The saved copy is what
                    // ParameterSelectedValue returns while the box is ticked.
                    _previousSelectedValue = _selectedValue;
                    RaiseNotifyPropertyChanged("ParameterSelectedValuePair");
                    RaiseNotifyPropertyChanged("ParameterSelectedValue");
                }
                else
                {
                    // Validation runs before the restore. If nothing was ever selected, the error
                    // is added back.
                    ValidateData(null);
                    // Restores the pair saved when the box was ticked.
                    _selectedValue = _previousSelectedValue;
                    RaiseNotifyPropertyChanged("ParameterSelectedValuePair");
                    RaiseNotifyPropertyChanged("ParameterSelectedValue");
                }

                // The list is disabled while null is ticked and re-enabled afterwards. This
                // replaces the starting value that came from parameter.Disabled.
                IsEnabled = !_nullChecked;
                _parentViewModel.RaiseSubmitCanExecute();
            }
        }

        public Visibility Visible
        {
            get
            {
                return _parameter.Hidden ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility NullVisible
        {
            get
            {
                return _parameter.Nullable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Parameter Model 
        { 
            get 
            { 
                return _parameter; 
            } 
        }

        public ReportParametersViewModel ParentViewModel
        {
            get
            {
                return _parentViewModel;
            }
        }

        public IEnumerable<ParameterValuePair> AvailableValues
        {
            get
            {
                return _parameter.AvailableValues;
            }
        }

        public bool ValidateData(string inputValue)
        {
            // Passes when null is ticked or any selection has been made. The selected value itself
            // is never examined.
            if (NullChecked || _selectionMade)
            {   
                _parentViewModel.RemoveError(_parameter.Name);
                return true;
            }

            // AddError looks this control up in the parent by name, so the control must already be
            // registered there.
            _parentViewModel.AddError(_parameter.Name, SR.ParametersValueMustBeSelected);
            
            return false;
        }

        /// <summary>
        /// The parent calls this parameterless form right after registering the control.
        /// </summary>
        public void ValidateData()
        {
            ValidateData(ParameterSelectedValue);
        }

        /// <summary>
        /// columnName is ignored. Every property reports the parent's stored error for this
        /// parameter, or null when there is none.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var error = _parentViewModel.GetError(Model.Name);
                return error == null ? null : error.ValidationError;
            }
        }

        /// <summary>
        /// The object-level error is always null. Errors are reported per parameter through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get 
            {
                return null; 
            }
        }

        #endregion
    }
}
