using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports.Expressions;
using Synetors.Reports.Engine;
namespace Synetors.Reports
{
    /// <summary>
    /// Represents a parameter of a report.
    /// </summary>
    /// <remarks>
    /// Parameters permit a report to be tailored for a user. A report author might choose to use parameters 
    /// to specify report values, which are set by the consumer of a report instance. Parameters can be used 
    /// with query data sources.
    /// </remarks>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    internal class Parameter : DataObject
    {
        // Members
        private string _name;
        private string _displayName;
        private ValidParameterValues _validValues;
        private UntypedValue _defaultValue;
        private string _dataTypeString;
        private bool _allowBlank;
        private bool _hidden;
        private bool _nullable;

        // Types
        /// <summary>
        /// Gets the types that <see cref="Parameter"/> instances can hold
        /// </summary>
        public static IEnumerable<AvailableParameterType> AvailableParameterTypes
        {
            get
            {
                var result = new List<AvailableParameterType>
                {
                    new AvailableParameterType { ParameterTypeName="String", ParameterType=typeof(string) },
                    new AvailableParameterType { ParameterTypeName="Int", ParameterType=typeof(int) },
                    new AvailableParameterType { ParameterTypeName="Single", ParameterType=typeof(float) },
                    new AvailableParameterType { ParameterTypeName="Boolean", ParameterType=typeof(bool) },
                    new AvailableParameterType { ParameterTypeName="DateTime", ParameterType=typeof(DateTime) }
                };

                return result;
            }
        }

        public Type DataType
        {
            get
            {
                return Type.GetType(DataTypeString);
            }

            set
            {
                DataContract.NotNull(value, "value");
                
                DataTypeString = value.ToString();
            }
        }


        internal static void ValidateParametersSelectedValues(IEnumerable<KeyValuePair<string, string>> selectedParametersValues, IEnumerable<Engine.Parameter> reportParameters)
        {
            var reportParametersList =
                (from parameter in reportParameters
                 select new ParameterValidationData
                 {
                     AllowBlank = parameter.AllowBlank,
                     Nullable = parameter.Nullable,
                     Name = parameter.Name,
                     DataType = parameter.ParameterType
                 }).ToList();

            ValidateParametersSelectedValues(selectedParametersValues, reportParametersList);
        }

        internal static void ValidateParametersSelectedValues(IEnumerable<KeyValuePair<string, string>> selectedParametersValues, IEnumerable<Parameter> reportParameters)
        {
            var reportParametersList =
                (from parameter in reportParameters
                 select new ParameterValidationData
                 {
                     AllowBlank = parameter.AllowBlank,
                     Nullable = parameter.Nullable,
                     Name = parameter.Name,
                     DataType = parameter.DataType
                 }).ToList();

            ValidateParametersSelectedValues(selectedParametersValues, reportParametersList);
        }

        internal static bool ValidateSelectedValue(Type reportParameterType, string parameterValue, out object convertedParameterValue)
        {
            if (reportParameterType == typeof(string))
            {
                convertedParameterValue = parameterValue;
                return true;
            }

            if (reportParameterType == typeof(int))
            {
                int value;
                if (Int32.TryParse(parameterValue, out value))
                {
                    convertedParameterValue = value;
                    return true;
                }
            }
            else if (reportParameterType == typeof(bool))
            {
                bool value;
                if (Boolean.TryParse(parameterValue, out value))
                {
                    convertedParameterValue = value;
                    return true;
                }
            }
            else if (reportParameterType == typeof(float))
            {
                float value;
                if (Single.TryParse(parameterValue, out value))
                {
                    convertedParameterValue = value;
                    return true;
                }
            }
            else if (reportParameterType == typeof(DateTime))
            {
                DateTime value;
                if (DateTime.TryParse(parameterValue, out value))
                {
                    convertedParameterValue = value;
                    return true;
                }
            }

            convertedParameterValue = null;
            return false;
        }

        internal bool Unchanged(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Parameter paramToCompare = obj as Parameter;
            if (paramToCompare == null)
            {
                return false;
            }

            if (ValidValues != null && paramToCompare.ValidValues == null)
            {
                return false;
            }

            if (ValidValues == null && paramToCompare.ValidValues != null)
            {
                return false;
            }

            bool result = Name.Equals(paramToCompare.Name, StringComparison.Ordinal);
            result &= AllowBlank.Equals(paramToCompare.AllowBlank);
            result &= DataType.Equals(paramToCompare.DataType);
            result &= DefaultValue.ToString().Equals(paramToCompare.DefaultValue.ToString(), StringComparison.Ordinal);
            result &= DisplayName.Equals(paramToCompare.DisplayName, StringComparison.Ordinal);
            result &= Hidden.Equals(paramToCompare.Hidden);
            result &= Nullable.Equals(paramToCompare.Nullable);

            if (ValidValues != null)
            {
                result &= ValidValues.Unchanged(paramToCompare.ValidValues);
            }
            else if (paramToCompare.ValidValues != null)
            {
                result &= paramToCompare.ValidValues.Unchanged(ValidValues);
            }

            return result;
        }

        internal Parameter Clone()
        {
            return (Parameter)MemberwiseClone();
        }

        internal ParameterPrecedence ComputeParametersPrecedence(Parameter paramToCompare, IEnumerable<DataSource> reportDataSources, IEvaluationContext evaluationContext)
        {
            if (!HasDataSource && !paramToCompare.HasDataSource)
            {
                return PerformNameComparison(paramToCompare);
            }

            if (HasDataSource && !paramToCompare.HasDataSource)
            {
                var ds = reportDataSources.Where(x => x.Name.Equals(ValidValues.DataSourceReference.DataSourceName)).FirstOrDefault();
                if (ds == null)
                {
                    return PerformNameComparison(paramToCompare);
                }

                if (ContainsParameterInDataSource(ds, paramToCompare.Name, evaluationContext))
                {
                    return ParameterPrecedence.After;
                }
            }

            if (!HasDataSource && paramToCompare.HasDataSource)
            {
                var ds = reportDataSources.Where(x => x.Name.Equals(paramToCompare.ValidValues.DataSourceReference.DataSourceName)).FirstOrDefault();
                if (ds == null)
                {
                    return PerformNameComparison(paramToCompare);
                }

                if (ContainsParameterInDataSource(ds, Name, evaluationContext))
                {
                    return ParameterPrecedence.Before;
                }
            }

            if (HasDataSource && paramToCompare.HasDataSource)
            {
                var ds = reportDataSources.Where(x => x.Name.Equals(ValidValues.DataSourceReference.DataSourceName)).FirstOrDefault();
                var ds2 = reportDataSources.Where(x => x.Name.Equals(paramToCompare.ValidValues.DataSourceReference.DataSourceName)).FirstOrDefault();

                if (ds == null || ds2 == null)
                {
                    return PerformNameComparison(paramToCompare);
                }

                if (ContainsParameterInDataSource(ds, paramToCompare.Name, evaluationContext))
                {
                    return ParameterPrecedence.After;
                }

                if (ContainsParameterInDataSource(ds2, Name, evaluationContext))
                {
                    return ParameterPrecedence.Before;
                }
            }

            return PerformNameComparison(paramToCompare);
        }


        private static void ValidateParametersSelectedValues(IEnumerable<KeyValuePair<string, string>> selectedParametersValues, IEnumerable<ParameterValidationData> reportParameters)
        {
            if (selectedParametersValues == null)
            {
                return;
            }
            
            foreach (var selectedValuePair in selectedParametersValues)
            {
                string parameterName = selectedValuePair.Key;
                bool isThereParameterWithThatName = reportParameters.Any(x => x.Name.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
                if (!isThereParameterWithThatName)
                {
                    throw new InternalEngineException(SR.ParameterNamedDoesNotExistErrorMsg(parameterName));
                }

                var reportParameter = reportParameters.Where(x => x.Name.Equals(parameterName, StringComparison.OrdinalIgnoreCase))
                                                      .First();                    

                if ((selectedValuePair.Value == null) && (!reportParameter.Nullable))
                {
                    throw new InternalEngineException(SR.ParameterValueErrorMsg(parameterName));
                }

                var reportParameterType = reportParameter.DataType;
                if ((reportParameterType == typeof(string)) && (selectedValuePair.Value != null) && (selectedValuePair.Value.Length == 0) && (!reportParameter.AllowBlank))
                {
                    throw new InternalEngineException(SR.ParameterValueErrorMsg(parameterName));
                }

                if ((selectedValuePair.Value == null) && (reportParameter.Nullable))
                {
                    continue;
                }

                object convertedValue;
                bool isConversionSucceed = ValidateSelectedValue((reportParameterType), selectedValuePair.Value, out convertedValue);
                if (!isConversionSucceed)
                {
                    throw new InternalEngineException(SR.ParameterValueErrorMsg(parameterName));
                }
            }
        }

        private static bool ContainsParameterInDataSource(DataSource dataSource, string parameterNameToSearch, IEvaluationContext evaluationContext)
        {
            foreach (var dsParam in dataSource.Parameters)
            {
                string paramName = Utilities.GetParameterName(dsParam.Value, evaluationContext);
                if (!string.IsNullOrEmpty(paramName) && paramName.Equals(parameterNameToSearch, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private ParameterPrecedence PerformNameComparison(Parameter paramToCompare)
        {
            if (Name.CompareTo(paramToCompare.Name) == 0)
            {
                return ParameterPrecedence.Same;
            }
            else if (Name.CompareTo(paramToCompare.Name) <= 0)
            {
                return ParameterPrecedence.Before;
            }

            return ParameterPrecedence.After;
        }

        private bool HasDataSource
        {
            get
            {
                return ValidValues != null && ValidValues.DataSourceReference != null;
            }
        }



        // Constructors
        public Parameter()
        {
            this.Initialize();
        }

        // Type
        /// <summary>
        /// Identifies the <see cref="DataType"/> object that represents the type of the current instance.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType(
             "Synetors.Reports", "Parameter", DataTypeKind.Default, typeof(Parameter), typeof(DataObject),

             null, (t) => new Parameter(), LoadTypeMembers, null);

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 8;

            // Members
            collection.Add(NameProperty);
            collection.Add(DisplayNameProperty);
            collection.Add(ValidValuesProperty);
            collection.Add(DefaultValueProperty);
            collection.Add(DataTypeStringProperty);
            collection.Add(AllowBlankProperty);
            collection.Add(HiddenProperty);
            collection.Add(NullableProperty);
        }

        public override DataType GetDataType()
        {
            return DataTypeInstance;
        }

        // Methods
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteString(NameProperty, this._name);
            writer.WriteString(DisplayNameProperty, this._displayName);
            writer.WriteDataObject(ValidValuesProperty, this._validValues);
            writer.WriteObject(DefaultValueProperty, this._defaultValue);
            writer.WriteString(DataTypeStringProperty, this._dataTypeString);
            writer.WriteBool(AllowBlankProperty, this._allowBlank);
            writer.WriteBool(HiddenProperty, this._hidden);
            writer.WriteBool(NullableProperty, this._nullable);

            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch(prop.Name.Length)
            {
                case 4:
                    if (prop == NameProperty)
                        return this.Name;
                    break;
                case 6:
                    if (prop == HiddenProperty)
                        return this.Hidden;
                    break;
                case 8:
                    if (prop == NullableProperty)
                        return this.Nullable;
                    break;
                case 10:
                    if (prop == AllowBlankProperty)
                        return this.AllowBlank;
                    break;
                case 11:
                    if (prop == DisplayNameProperty)
                        return this.DisplayName;
                    if (prop == ValidValuesProperty)
                        return this.ValidValues;
                    break;
                case 12:
                    if (prop == DefaultValueProperty)
                        return this.DefaultValue;
                    break;
                case 14:
                    if (prop == DataTypeStringProperty)
                        return this.DataTypeString;
                    break;
            }

            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 4:
                    if (prop == NameProperty)
                    {
                        this.Name = (String)value;
                        return;
                    }
                    break;
                case 6:
                    if (prop == HiddenProperty)
                    {
                        this.Hidden = (Boolean)value;
                        return;
                    }
                    break;
                case 8:
                    if (prop == NullableProperty)
                    {
                        this.Nullable = (Boolean)value;
                        return;
                    }
                    break;
                case 10:
                    if (prop == AllowBlankProperty)
                    {
                        this.AllowBlank = (Boolean)value;
                        return;
                    }
                    break;
                case 11:
                    if (prop == DisplayNameProperty)
                    {
                        this.DisplayName = (String)value;
                        return;
                    }
                    if (prop == ValidValuesProperty)
                    {
                        this.ValidValues = (ValidParameterValues)value;
                        return;
                    }
                    break;
                case 12:
                    if (prop == DefaultValueProperty)
                    {
                        this.DefaultValue = (UntypedValue)value;
                        return;
                    }
                    break;
                case 14:
                    if (prop == DataTypeStringProperty)
                    {
                        this.DataTypeString = (String)value;
                        return;
                    }
                    break;
            }

            base.SetValue(prop, value);
        }

        private void Initialize()
        {
            this.Name = string.Empty;
            this.DisplayName = string.Empty;
            this.DataTypeString = string.Empty;
        }

        // Properties
        /// <summary>
        /// Gets or sets the Name of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// The name of this parameter. May not be null.
        /// </value>
        public String Name
        {
            get { return this._name; }
            set 
            {
                if (this._name != value)
                {
                    DataObjectImpl.ValidateStringValue((String)value, "Name");
                    DataObjectImpl.SetValue(this, NameProperty, (String)value, null, ref this._name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DisplayName of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// A string containing the display name of this parameter. May not be null.
        /// </value>
        public String DisplayName
        {
            get { return this._displayName; }
            set 
            {
                if (this._displayName != value)
                {
                    DataObjectImpl.ValidateStringValue((String)value, "DisplayName");
                    DataObjectImpl.SetValue(this, DisplayNameProperty, (String)value, null, ref this._displayName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ValidValues of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Container for identifying valid values for this parameter.
        /// </value>
        public ValidParameterValues ValidValues
        {
            get { return this._validValues; }
            set 
            {
                if (this._validValues != value)
                {
                    DataObjectImpl.SetDataObjectValue(this, ValidValuesProperty, value, null, ref this._validValues);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DefaultValue of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Container for identifying default value for this parameter. May not be null.
        /// </value>
        public UntypedValue DefaultValue
        {
            get { return this._defaultValue; }
            set 
            {
                if (this._defaultValue != value)
                {
                    DataObjectImpl.SetValue(this, DefaultValueProperty, value, null, ref this._defaultValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the DataType of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Data type of this parameter.
        /// </value>
        public String DataTypeString
        {
            get { return this._dataTypeString; }
            set 
            {
                if (this._dataTypeString != value)
                {
                    DataObjectImpl.ValidateStringValue((String)value, "DataTypeString");
                    DataObjectImpl.SetValue(this, DataTypeStringProperty, (String)value, null, ref this._dataTypeString);
                }
            }
        }

        /// <summary>
        /// Gets or sets the AllowBlank of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Boolean indicator specifying if the parameter is allowed blank value. May not be null.
        /// </value>
        public Boolean AllowBlank
        {
            get { return this._allowBlank; }
            set 
            {
                if (this._allowBlank != value)
                {
                    DataObjectImpl.SetValue(this, AllowBlankProperty, (Boolean)value, null, ref this._allowBlank);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Hidden of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Boolean indicator specifying if the parameter is hidden. May not be null; false by default.
        /// </value>
        public Boolean Hidden
        {
            get { return this._hidden; }
            set 
            {
                if (this._hidden != value)
                {
                    DataObjectImpl.SetValue(this, HiddenProperty, (Boolean)value, null, ref this._hidden);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Nullable of this <see cref="Parameter"/>.
        /// </summary>
        /// <value>
        /// Boolean indicator specifying if the parameter allows a null value. May not be null; false by default.
        /// </value>
        public Boolean Nullable
        {
            get { return this._nullable; }
            set 
            {
                if (this._nullable != value)
                {
                    DataObjectImpl.SetValue(this, NullableProperty, (Boolean)value, null, ref this._nullable);
                }
            }
        }

        // Fields
        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the Name property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty NameProperty = DataProperty.Create(
            DataTypeInstance, "Name", typeof(String), string.Empty, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the DisplayName property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty DisplayNameProperty = DataProperty.Create(
            DataTypeInstance, "DisplayName", typeof(String), string.Empty, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the ValidValues property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty ValidValuesProperty = DataProperty.Create(
            DataTypeInstance, "ValidValues", typeof(ValidParameterValues), null, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the DefaultValue property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty DefaultValueProperty = DataProperty.Create(
            DataTypeInstance, "DefaultValue", UntypedValueDataType.Instance, default(UntypedValue), DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the DataTypeString property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty DataTypeStringProperty = DataProperty.Create(
            DataTypeInstance, "DataTypeString", typeof(String), string.Empty, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the AllowBlank property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty AllowBlankProperty = DataProperty.Create(
            DataTypeInstance, "AllowBlank", typeof(Boolean), false, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the Hidden property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty HiddenProperty = DataProperty.Create(
            DataTypeInstance, "Hidden", typeof(Boolean), false, DataPropertyFlags.Default);

        /// <summary>
        /// Identifies the <see cref="DataProperty"/> object that represents the Nullable property when read from and written to instances of the <see cref="Parameter"/> type.
        /// </summary>
        public static readonly DataProperty NullableProperty = DataProperty.Create(
            DataTypeInstance, "Nullable", typeof(Boolean), false, DataPropertyFlags.Default);
    }

    internal class ParameterValidationData
    {
        public string Name { get; set; }
        
        public Type DataType { get; set; }
        
        public bool Nullable { get; set; }
        
        public bool AllowBlank { get; set; }
    }

    internal class AvailableParameterType
    {
        public string ParameterTypeName { get; set; }
        
        public Type ParameterType { get; set; }
    }
}
