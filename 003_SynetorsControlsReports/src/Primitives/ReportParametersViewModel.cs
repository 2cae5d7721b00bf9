/*
 * Coordinates the parameter pane. It builds one control view model for each visible parameter that
 * has no value yet, collects chosen values in a case-insensitive dictionary, and keeps a
 * per-parameter error dictionary that gates the Submit command. Controls call AddError,
 * RemoveError and RaiseSubmitCanExecute on it, and it listens for their ParameterSelectedValue
 * changes. When a parameter with children changes, it drops the descendants' values and raises
 * ParametersNeedToReload. Reset reseeds the values from BindedParameterValues and clears errors
 * and controls, and Submit hands the current errors to SubmitClicked handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;

namespace Synetors.Controls.Reports.Primitives
{
    using Parameter = Synetors.Reports.Engine.Parameter;
    public sealed class ReportParametersViewModel : ViewModelBase
    {
        #region public

        #region public Properties

        #region ParameterControlViewModels
        /// <summary>
        /// Controls appear in parameter order from the first build. A rebuilt control keeps its
        /// slot.
        /// </summary>
        public ObservableCollection<IReportParameterControlViewModel> ParameterControlViewModels
        {
            get { return this._parameterControlViewModels; }
        }
        #endregion ParameterControlViewModels

        #region Parameters
        public IEnumerable<Parameter> Parameters
        {
            get
            {
                return this._parameters;
            }
            set
            {
                // Controls are rebuilt without clearing first. Parameters with a stored value or a
                // Hidden flag are skipped, and controls for names missing from the new set are
                // left in place.
                this._parameters = value;
                this.LoadReportParameterControlViewModels();
                this.RaiseNotifyPropertyChanged("Parameters");
            }
        }
        #endregion Parameters

        #region SubmitCommand
        public DelegateCommand SubmitCommand
        {
            get
            {
                // The command is created on first access and reused, so every
                // RaiseSubmitCanExecute reaches the same command.
                if (this._submitCommand != null) return this._submitCommand;

                this._submitCommand = new DelegateCommand(Submit, SubmitCanExecute);

                return this._submitCommand;
            }
        }
        #endregion SumbitCommand

        #region SelectedParameterValues
        public IDictionary<string, string> SelectedParameterValues
        {
            get
            {
                // Each read returns a new dictionary, so changes to it don't reach this view
                // model. A null value marks a parameter whose null box is ticked.
                return this._selectedParameterValues.ToDictionary(keyValuePair => keyValuePair.Key, keyValuePair => keyValuePair.Value, StringComparer.OrdinalIgnoreCase);
            }
        }
        #endregion SelectedParameterValues

        #region ProcessingMode
        public ReportProcessingMode ProcessingMode 
        { 
            get; 
            set; 
        } 
        #endregion ProcessingMode

        #region ReportSource
        public ReportSource ReportSource
        { 
            get; 
            set; 
        }  
        #endregion

        #region ServerUri
        public Uri ServerUri
        { 
            get; 
            set; 
        } 
        #endregion ServerUri

        public string Source
        { 
            get; 
            set; 
        } 
        #endregion public Properties

        internal event EventHandler<ParametersEventArgs> ParametersProcessingFinished;
        internal event EventHandler<EventArgs> ParametersNeedToReload;
        internal event EventHandler<ParametersValidationEventArgs> SubmitClicked;

        #region public Methods

        public void Submit(object parameter)
        {
            // Handlers receive the live Values view of _validationErrors, not a snapshot.
            if (this.SubmitClicked != null)
                this.SubmitClicked(this, new ParametersValidationEventArgs(this._validationErrors.Values));
        }
        #endregion public Methods

        #endregion public

        #region internal

        #region internal Properties

        #region BindedParameterValues
        /// <summary>
        /// After Reset, these names already have a selected value, so their parameters get no
        /// control.
        /// </summary>
        internal IDictionary<string, string> BindedParameterValues
        {
            get;
            set;
        } 
        #endregion BindedParameterValues

        #endregion internal Properties  

        #region internal Methods

        #region LoadReportParameters
        internal void LoadReportParameters(IEnumerable<Parameter> parameters)
        {
            bool showPane = true;
            // This is a deferred query, so each Any() below enumerates parameters again.
            var reportParameters = parameters.Where(x => !x.Hidden);

            // With bound values, the pane shows only if some visible parameter is unbound. For
            // example, visible A and B with bound "a" leaves B unbound, so the pane shows; with
            // bound "a" and "B", it hides, because names compare ignoring case.
            if (this.BindedParameterValues != null && this.BindedParameterValues.Count > 0)
            {
                showPane = ShowParametersPane(parameters);
            }

            showPane &= !ForceHideParametersPane;

            // When the pane stays hidden, _parameters is not replaced and no controls are built.
            if (reportParameters.Any() && showPane)
            {
                this._parameters = parameters;

                this.LoadReportParameterControlViewModels();
            }

            // This is raised in every case; the flag tells handlers whether the pane should show.
            if (this.ParametersProcessingFinished != null)
                this.ParametersProcessingFinished(this, new ParametersEventArgs(reportParameters.Any() && showPane));
        }
        #endregion LoadReportParameters

        #region Reset
        internal void Reset()
        {
            // Stale values must go, because control building skips any parameter that already has
            // a selected value.
            this._selectedParameterValues.Clear();

            if (this.BindedParameterValues != null && this.BindedParameterValues.Count() > 0)
            {
                // Bound values become selected values, which keeps their parameters out of the
                // control list.
                foreach (var item in this.BindedParameterValues)
                {
                    this._selectedParameterValues.Add(item.Key, item.Value);
                }
            }

            this._validationErrors.Clear();
            this._parameterControlViewModels.Clear();
            // Cleared together with the collection, so name lookups and the shown list stay in
            // step.
            this._controlViewModelsDictionary.Clear();
        }
        #endregion Reset

        #region AddError
        internal void AddError(string parameterName, string errorMessage)
        {
            // The dictionary indexer throws KeyNotFoundException for an unregistered name, so a
            // control must be registered before it adds an error.
            IReportParameterControlViewModel controlViewModel = this._controlViewModelsDictionary[parameterName];
            var parameterValidationError = new ParameterValidationError(parameterName, controlViewModel.DisplayName, errorMessage);
            // Assigning through the indexer replaces any previous error, so each parameter holds
            // at most one.
            this._validationErrors[parameterName] = parameterValidationError;
        }
        #endregion AddError

        #region RemoveError
        internal void RemoveError(string parameterName)
        {
            // Removing a name that has no error does nothing.
            this._validationErrors.Remove(parameterName);
        }
        #endregion RemoveError

        #region GetError
        internal ParameterValidationError GetError(string parameterName)
        {
            ParameterValidationError error;
            // Returns null when the parameter has no recorded error.
            return this._validationErrors.TryGetValue(parameterName, out error) ? error : null;
        }
        #endregion GetError


        #region ForceHideParametersPane
        /// <summary>
        /// When true, LoadReportParameters builds no controls and reports the pane as hidden,
        /// whatever the parameters are.
        /// </summary>
        internal bool ForceHideParametersPane
        {
            get;
            set;
        } 
        #endregion ForceHideParametersPane

        #region RaiseSubmitCanExecute
        internal void RaiseSubmitCanExecute()
        {
            // Controls call this after adding or removing errors so that Submit's enabled state
            // follows the error count.
            SubmitCommand.RaiseCanExecuteChanged();
        } 
        #endregion RaiseSubmitCanExecute
        #endregion internal Methods

        #endregion internal

        #region private 

        #region private Fields
        private readonly ObservableCollection<IReportParameterControlViewModel> _parameterControlViewModels;
        /// <summary>
        /// Case-insensitive, so bound names match engine names regardless of case.
        /// </summary>
        private readonly IDictionary<string, string> _selectedParameterValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Uses the default comparer, so control lookups by name are case-sensitive, unlike
        /// selected values.
        /// </summary>
        private readonly IDictionary<string, IReportParameterControlViewModel> _controlViewModelsDictionary = new Dictionary<string, IReportParameterControlViewModel>();
        private IEnumerable<Parameter> _parameters;
        private DelegateCommand _submitCommand;
        /// <summary>
        /// Keyed by parameter name. Any entry here disables Submit.
        /// </summary>
        private readonly IDictionary<string, ParameterValidationError> _validationErrors = new Dictionary<string, ParameterValidationError>();
        #endregion private Fields

        #region Constructor
        internal ReportParametersViewModel()
        {
            _parameterControlViewModels = new ObservableCollection<IReportParameterControlViewModel>();
        }
        #endregion Constructor

        #region private Methods

        #region ShowParametersPane
        /// <summary>
        /// Returns true at the first visible parameter whose name is not among the bound keys,
        /// compared ignoring case. Returns false when every visible parameter is bound or none is
        /// visible.
        /// </summary>
        private bool ShowParametersPane(IEnumerable<Parameter> engineParameters)
        {
            var bindedParametersNames = this.BindedParameterValues.Keys;
            var showParameters = false;

            foreach (var engineParameter in engineParameters)
            {
                if (!bindedParametersNames.Any(x => x.Equals(engineParameter.Name, StringComparison.OrdinalIgnoreCase))
                    && !engineParameter.Hidden)
                {
                    showParameters = true;
                    break;
                }
            }

            return showParameters;
        }
        #endregion ShowParametersPane

        #region SubmitCanExecute
        private bool SubmitCanExecute(object parameter)
        {
            // Submit is enabled only while no parameter has a recorded error.
            return this._validationErrors.Count == 0;
        }
        #endregion SubmitCanExecute

        #region LoadReportParameterControlViewModels
        private void LoadReportParameterControlViewModels()
        {
            foreach (var reportParameter in this._parameters)
            {
                // Parameters that already hold a value are skipped, whether bound, defaulted
                // earlier or chosen by the user. On a reload, only cleared children and parameters
                // without a value get rebuilt.
                if (!this._selectedParameterValues.ContainsKey(reportParameter.Name) 
                    && !reportParameter.Hidden)
                {
                    IReportParameterControlViewModel controlViewModel;
                    int index = -1;

                    // An existing control for the name is taken out and its index remembered, so
                    // the replacement appears in the same place.
                    if (this._controlViewModelsDictionary.TryGetValue(reportParameter.Name, out controlViewModel))
                    {
                        index = this.ParameterControlViewModels.IndexOf(controlViewModel);
                        this.ParameterControlViewModels.Remove(controlViewModel);
                        this._controlViewModelsDictionary.Remove(reportParameter.Name);
                    }

                    // Control choice: a disabled parameter gets a text box, available values give
                    // a combo box, bool gives a check box, and anything else gets a text box.
                    if (reportParameter.Disabled)
                    {
                        controlViewModel = new ReportParameterTextBoxViewModel(reportParameter, this);
                    }
                    else
                    {
                        if (reportParameter.AvailableValues != null)
                        {
                            controlViewModel = new ReportParameterComboBoxViewModel(reportParameter, this);
                        }
                        else
                        {
                            if (reportParameter.ParameterType == typeof(bool))
                            {
                                controlViewModel = new ReportParameterCheckBoxViewModel(reportParameter, this);
                            }
                            else
                            {
                                controlViewModel = new ReportParameterTextBoxViewModel(reportParameter, this);
                            }
                        }
                    }

                    // Notifications raised inside the constructor happened before this
                    // subscription, so the default is stored explicitly below.
                    controlViewModel.PropertyChanged += this.ControlViewModelPropertyChanged;

                    if (index > -1)
                    {
                        this.ParameterControlViewModels.Insert(index, controlViewModel);
                    }
                    else
                    {
                        this.ParameterControlViewModels.Add(controlViewModel);
                    }

                    // A null or empty default stores nothing, leaving the parameter without a
                    // value until one is chosen.
                    if (!string.IsNullOrEmpty(reportParameter.DefaultValue))
                    {
                        this._selectedParameterValues[reportParameter.Name] = reportParameter.DefaultValue;
                    }

                    // Registration must come before ValidateData, because AddError looks the
                    // control up by name. The earlier removal keeps Add from finding a duplicate
                    // key.
                    this._controlViewModelsDictionary.Add(reportParameter.Name, controlViewModel);
                    // Records any error for the starting value, such as an unselected list or an
                    // invalid default. Any recorded error blocks Submit.
                    controlViewModel.ValidateData();
                }
            }
        } 
        #endregion LoadReportParameterControlViewModel

        #region ControlViewModelPropertyChanged
        private void ControlViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var controlViewModel = sender as IReportParameterControlViewModel;

            // Only value changes are handled; IsEnabled and other notifications are ignored.
            if (controlViewModel != null && e.PropertyName.Equals("ParameterSelectedValue"))
            {
                // A ticked null is stored as null even if an error exists.
                if( controlViewModel.NullChecked )
                {
                    this._selectedParameterValues[controlViewModel.Model.Name] = null;
                }
                else
                {
                    // Controls validate before notifying, so this reflects the new value. An
                    // invalid value is not stored, the last valid value stays, and children are
                    // not cleared.
                    if( this._validationErrors.ContainsKey( controlViewModel.Model.Name ))
                    {
                        return;
                    }

                    this._selectedParameterValues[controlViewModel.Model.Name] = controlViewModel.ParameterSelectedValue;
                }


                var parameter = controlViewModel.Model;
                // A changed parent invalidates dependent values. All descendants' values are
                // removed, then listeners are asked to reload.
                if (parameter.ChildParameters != null && parameter.ChildParameters.Any())
                {
                    ClearChildParametersSelectedValues(parameter);

                    if (ParametersNeedToReload != null)
                        ParametersNeedToReload(this, new EventArgs());
                }
            }
        }
        #endregion ControlViewModelPropertyChanged

        #region ClearChildParametersSelectedValues
        /// <summary>
        /// Descends through every level of children, so on the next load each descendant lacks a
        /// value and gets a fresh control.
        /// </summary>
        private void ClearChildParametersSelectedValues(Parameter parameter)
        {
            if (parameter.ChildParameters == null)
            {
                return;
            }

            foreach (var childParameter in parameter.ChildParameters)
            {
                this._selectedParameterValues.Remove(childParameter.Name);
                this.ClearChildParametersSelectedValues(childParameter);
            }
        } 
        #endregion ClearChildParametersSelectedValues

        #endregion private Methods
        #endregion private
    }
}
