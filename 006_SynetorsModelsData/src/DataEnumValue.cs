using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Represents a named value of a <see cref="DataEnumType"/>.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public class DataEnumValue : DataObject
    {
        #region Static Fields

        public static readonly DataType DataTypeInstance = new DataType(@"Synetors.Models.Data", "DataEnumValue", DataTypeKind.CompositeType, typeof(DataEnumValue), typeof(DataObject), null, t => new DataEnumValue(), LoadTypeMembers, null);
        public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
        public static readonly DataProperty ValueProperty = DataProperty.Create(DataTypeInstance, "Value", typeof(int), 0, DataPropertyFlags.None);
        #endregion
        #region Fields

        private string _name;
        private int _value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEnumValue"/> class.
        /// </summary>
        public DataEnumValue()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEnumValue"/> class with a name and a value.
        /// </summary>
        public DataEnumValue(string name, int value)
        {
            this.Name = name;
            this.Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the value.
        /// </summary>
        public string Name
        {
            get { return this._name; }
            set
            {
                if (this._name != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Name");
                    DataObjectImpl.SetValue<string>(this, NameProperty, value, null, ref this._name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the integer value.
        /// </summary>
        public int Value
        {
            get { return this._value; }
            set
            {
                if (this._value != value)
                    DataObjectImpl.SetValue<int>(this, ValueProperty, value, null, ref this._value);
            }
        }
        #endregion

        #region new DataObject Members

        /// <summary>
        /// Gets the type of this data object.
        /// </summary>
        public override DataType GetDataType()
        {
            return DataEnumValue.DataTypeInstance;
        }

        #endregion
        #region Protected Methods

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteString(NameProperty, this._name);
            writer.WriteInt(ValueProperty, this._value);
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch (prop.Name.Length)
            {
                case 4:
                    if (object.ReferenceEquals(prop, NameProperty))
                        return this.Name;
                    break;
                case 5:
                    if (object.ReferenceEquals(prop, ValueProperty))
                        return this.Value;
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 4:
                    if (object.ReferenceEquals(prop, NameProperty))
                    {
                        this.Name = (string)value;
                        return;
                    }
                    break;
                case 5:
                    if (object.ReferenceEquals(prop, ValueProperty))
                    {
                        this.Value = (int)value;
                        return;
                    }
                    break;
            }
            base.SetValue(prop, value);
        }

        #endregion
        #region Private Methods

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 2; // known beforehand
            collection.Add(NameProperty);
            collection.Add(ValueProperty);
        }

        private void Initialize()
        {
            this.Name = string.Empty;
        }

        #endregion
    }
}
