namespace Synetors.Reports.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// A report parameter as a session hands it out: its definition, the values it may take and
    /// the values selected, and the parameters whose available values depend on it.
    /// </summary>
    [DataContract]
    public class Parameter
    {
        private List<ParameterValuePair> _availableValues;
        private List<Parameter> _childParameters;

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public bool Nullable { get; set; }

        [DataMember]
        public bool AllowBlank { get; set; }

        [DataMember]
        public bool Hidden { get; set; }

        [DataMember]
        public bool Disabled { get; set; }

        public Type ParameterType { get; set; }

        /// <summary>
        /// The type by its name, so that it crosses the report server's wire with the parameter.
        /// </summary>
        [DataMember(Name = "ParameterType")]
        private string ParameterTypeName
        {
            get { return this.ParameterType == null ? null : this.ParameterType.AssemblyQualifiedName; }
            set { this.ParameterType = value == null ? null : Type.GetType(value); }
        }

        public List<object> SelectedValues { get; set; }

        public object SelectedValue
        {
            get { return this.SelectedValues == null ? null : this.SelectedValues.FirstOrDefault(); }
        }

        [DataMember]
        public List<ParameterValuePair> AvailableValues
        {
            get { return _availableValues; }
            set { _availableValues = value; }
        }

        [DataMember]
        public List<Parameter> ChildParameters
        {
            get { return _childParameters; }
            set { _childParameters = value; }
        }

        public void AddAvailableValue(ParameterValuePair value)
        {
            (_availableValues ?? (_availableValues = new List<ParameterValuePair>())).Add(value);
        }

        public void AddChildParameter(Parameter parameter)
        {
            (_childParameters ?? (_childParameters = new List<Parameter>())).Add(parameter);
        }

        public bool ContainsChildParameter(Parameter parameter)
        {
            return _childParameters != null && _childParameters.Contains(parameter);
        }

        /// <summary>
        /// The selected value converted to the parameter's type, as a one-value list. Callers
        /// validate the values first (Synetors.Reports.Parameter.ValidateParametersSelectedValues).
        /// </summary>
        public static List<object> GetParameterSelectedValuesList(Type parameterType, string selectedValue)
        {
            object value;
            Synetors.Reports.Parameter.ValidateSelectedValue(parameterType, selectedValue, out value);
            return new List<object> { value };
        }

        /// <summary>
        /// Whether another parameter of the list names this one among its children.
        /// </summary>
        public static bool ParameterIsChild(Parameter parameter, IEnumerable<Parameter> parameters)
        {
            return parameters.Any(p => p.ContainsChildParameter(parameter));
        }
    }

    [DataContract]
    public class ParameterValuePair
    {
        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
