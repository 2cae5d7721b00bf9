/*
 * View model for a parameter entered as free text. It starts from the parameter's default and
 * checks the text against the parameter type: a blank rule for strings, and int, float and
 * DateTime parsing in the current culture. Failures are recorded in the parent
 * ReportParametersViewModel, which is asked to re-evaluate Submit after each change. Ticking the
 * null box moves the text into _previousSelectedValue and disables input; unticking restores the
 * text and validates it again. The parent reads ParameterSelectedValue whenever this raises a
 * change for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Synetors.Reports.Engine;
using Synetors.Reports;

using Visibility = System.Windows.Visibility;
namespace Synetors.Controls.Reports.Primitives
{
    using Parameter = Synetors.Reports.Engine.Parameter;
	public sealed class ReportParameterTextBoxViewModel : ViewModelBase, IReportParameterControlViewModel
	{
		private readonly Parameter _parameter;
		private readonly ReportParametersViewModel _parentViewModel;
		private string _selectedValue;
		private string _previousSelectedValue;
		private bool _nullChecked;
        private bool _isEnabled;
			
        public ReportParameterTextBoxViewModel( Parameter parameter, ReportParametersViewModel parentViewModel )
		{
			parameter.NotNull( "parameter" );
			parentViewModel.NotNull( "parentViewModel" );

			this._parameter = parameter;
			this._parentViewModel = parentViewModel;

            _isEnabled = !parameter.Disabled;


			// The field is set directly, so no validation runs here. The parent calls ValidateData
			// after registering the control.
			this._selectedValue = this._parameter.DefaultValue;

            // A disabled nullable parameter starts with null ticked. The setter removes any error
            // by name and moves the default aside.
            if (parameter.Nullable && parameter.Disabled)
            {
                this.NullChecked = true;
            }
		}

        #region IReportParameterControlViewModel Implementation

		public string DisplayName
		{
			get
			{
				return !string.IsNullOrEmpty( _parameter.DisplayName ) ? _parameter.DisplayName : _parameter.Name;
			}
		}

		public string ParameterSelectedValue
		{
			get
			{
                // When null is ticked, the field is null, so the saved text is returned instead.
                if (!_nullChecked)
                {
                    return _selectedValue;
                }

                return _previousSelectedValue;
			}
            set
            {
                // Assigning the same text returns without validating or notifying. This includes
                // the restore during unticking when nothing changed.
                if (_selectedValue == value)
                {
                    return;
                }

                // The incoming text is validated before it is stored. Invalid text is still
                // stored, while its error stays in the parent and blocks Submit.
                ValidateData(value);

                _selectedValue = value;
                RaiseNotifyPropertyChanged("ParameterSelectedValue");

                _parentViewModel.RaiseSubmitCanExecute();
            }
		}

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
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
                if (_nullChecked != value)
                {
                    // This is stored before the branches so that ValidateData, when unticking,
                    // sees the new state and checks the text instead of passing early.
                    _nullChecked = value;

                    if (_nullChecked)
                    {
                        _parentViewModel.RemoveError(_parameter.Name);
                        // The text moves aside and the field becomes null, so
                        // ParameterSelectedValue yields the saved text.
                        _previousSelectedValue = _selectedValue;
                        _selectedValue = null;
                    }
                    else
                    {
                        // Unticking goes through the setter to restore the saved text and validate
                        // it. When the saved text equals the current field, it is validated directly.
                        if (_selectedValue == _previousSelectedValue)
                        {
                            ValidateData(_previousSelectedValue);
                        }
                        else
                        {
                            this.ParameterSelectedValue = _previousSelectedValue;
                        }
                    }

                    IsEnabled = !_nullChecked;

                    // This fires in both directions so the parent stores null or the restored
                    // text. When unticking goes through the setter, the notification is raised a
                    // second time.
                    RaiseNotifyPropertyChanged("ParameterSelectedValue");
                    RaiseNotifyPropertyChanged("NullChecked");
                    _parentViewModel.RaiseSubmitCanExecute();
                }
                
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
                return this._parameter; 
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
				// No value list is offered. The parent picks this control for disabled parameters
				// and for non-bool parameters without available values.
				return null;
			}
		}

		public bool ValidateData(string inputValue)
		{
			// Any earlier error is cleared first, so a passing check leaves no error behind.
			_parentViewModel.RemoveError(this._parameter.Name);

            // A ticked null only short-circuits for nullable parameters. A non-nullable parameter
            // still runs the type checks.
            if (this._parameter.Nullable && NullChecked)
            {
                return true;
            }

			Type type = this._parameter.ParameterType;
			string error = string.Empty;

            // Each check tests a different type, so at most one sets error. For example, with type
            // int, "12a" fails and gives InvalidInt, while "12" passes. Null or empty input fails
            // every TryParse here, so only string parameters can accept a blank, and only through
            // AllowBlank.
            if (type == typeof(string) && string.IsNullOrEmpty(inputValue) && !this._parameter.AllowBlank)
			{
				error = SR.ParametersValidationBlankValue;
			}

			int intVal;

            if (type == typeof(int) && !int.TryParse(inputValue, out intVal))
			{
				error = SR.ParametersValidationInvalidInt;
			}

			float floatVal;

			// Parsed with the current culture's number format.
			if (type == typeof(float) && !float.TryParse(inputValue, out floatVal))
			{
				error = SR.ParametersValidationInvalidFloat;
			}

			DateTime dateTime;

			// AllowWhiteSpaces tolerates extra spaces around and inside the text. The date format
			// follows the current culture.
			if (type == typeof(DateTime) && !DateTime.TryParse(inputValue, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime))
			{
				error = SR.ParametersValidationInvalidDateTime;
			}

			// Types other than string, int, float and DateTime are never rejected.
			if (string.IsNullOrEmpty(error) == false)
			{
				_parentViewModel.AddError(this._parameter.Name, error);
				return false;
			}
			else
			{
				return true;
			}
		}

		public void ValidateData()
		{
			ValidateData(this.ParameterSelectedValue);
		}

		/// <summary>
		/// columnName is ignored. The parent's stored error for this parameter is returned, or
		/// null.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				ParameterValidationError error = _parentViewModel.GetError(this.Model.Name);
				return (error == null) ? null : error.ValidationError;
			}
		}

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
