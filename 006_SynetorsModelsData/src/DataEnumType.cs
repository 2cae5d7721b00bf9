using System;
using Synetors.Models.Data.Serialization;
using System.CodeDom.Compiler;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Represents an enumeration in runtime.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public partial class DataEnumType : DataType
    {
        #region Static Fields

        public static readonly DataType DataTypeInstance = new DataType(@"Synetors.Models.Data", "DataEnumType", DataTypeKind.CompositeType, typeof(DataEnumType), typeof(DataType), null, DataObjectImpl.ThrowCreateInstanceNotSupported, LoadTypeMembers, null);
        public static readonly DataProperty FlagsProperty = DataProperty.Create(DataTypeInstance, "Flags", typeof(bool), false, DataPropertyFlags.None);
        public static readonly DataProperty ValuesProperty = DataProperty.Create(DataTypeInstance, "Values", typeof(DataCollection<DataEnumValue>), null, DataPropertyFlags.None);
        #endregion
        #region Fields

        private bool _flags;
        private DataCollection<DataEnumValue> _values;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a flag that indicates if the enumeration represents bit flags or not.
        /// </summary>
        public bool Flags
        {
            get { return this._flags; }
            set
            {
                if (this._flags != value)
                    DataObjectImpl.SetValue<bool>(this, FlagsProperty, value, null, ref this._flags);
            }
        }

        /// <summary>
        /// Gets the list of possible enumeration values.
        /// </summary>
        public DataCollection<DataEnumValue> Values
        {
            get
            {
                if (this._values == null)
                {
                    this._values = new DataCollection<DataEnumValue>(this, ValuesProperty);
                    OnValuesCollectionCreated(this._values);
                    DataObjectImpl.NotifyCollectionCreated(this, ValuesProperty, this._values);
                }

                return this._values;
            }
        }
        #endregion

        #region Protected Methods

        protected virtual void OnLoadValues(DataCollection<DataEnumValue> collection)
        {
        }

        private void OnValuesCollectionCreated(DataCollection<DataEnumValue> collection)
        {
            OnLoadValues(collection);
        }

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 2; // known beforehand
            collection.Add(FlagsProperty);
            collection.Add(ValuesProperty);
        }

        #endregion
        #region new DataObject Members

        /// <summary>
        /// Gets the type of this data object.
        /// </summary>
        public override DataType GetDataType()
        {
            return DataEnumType.DataTypeInstance;
        }

        #endregion
        #region Protected Methods

        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteBool(FlagsProperty, this._flags);
            if (this._values != null)
                writer.WriteDataObject(ValuesProperty, this._values);
            base.WriteValues(writer);
        }

        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            switch (prop.Name.Length)
            {
                case 5:
                    if (object.ReferenceEquals(prop, FlagsProperty))
                        return this.Flags;
                    break;
                case 6:
                    if (object.ReferenceEquals(prop, ValuesProperty))
                        return this.Values;
                    break;
            }
            return base.GetValue(prop, createDefaultInstance);
        }

        protected override void SetValue(DataProperty prop, object value)
        {
            switch (prop.Name.Length)
            {
                case 5:
                    if (object.ReferenceEquals(prop, FlagsProperty))
                    {
                        this.Flags = (bool)value;
                        return;
                    }
                    break;
                case 6:
                    if (object.ReferenceEquals(prop, ValuesProperty))
                        DataObjectImpl.ThrowCannotSetCollectionProperty("Values");
                    break;
            }
            base.SetValue(prop, value);
        }

        #endregion
    }
}
