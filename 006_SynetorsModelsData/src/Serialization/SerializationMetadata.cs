using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Synetors.Shared;

namespace Synetors.Models.Data.Serialization
{
    /// <summary>
    /// Represents serialization metadata.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public class SerializationMetadata : DataObject
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializationMetadata"/> class.
        /// </summary>
        public SerializationMetadata()
        {
            this.Initialize();
        }

        #endregion // Constructors

        #region Type Information

        /// <summary>
        /// The <see cref="DataType" /> instance representing this data type.
        /// </summary>
        public static readonly DataType DataTypeInstance = new DataType(
            "Synetors.Models.Data.Serialization",
            "SerializationMetadata",
            DataTypeKind.CompositeType,
            typeof(SerializationMetadata), 
            typeof(DataObject), 
            null,
            t => new SerializationMetadata(), 
            LoadTypeMembers, 
            null);

        private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 1;

            collection.Add(ContentProperty);
        }

        /// <summary>
        /// Returns the runtime type for this instance.
        /// </summary>
        /// <returns></returns>
        public override DataType GetDataType()
        {
            return DataTypeInstance;
        }

        #endregion // Type Information

        #region Properties

        /// <summary>
        /// Identifies the <see cref="Content"/> property.
        /// </summary>
        public static readonly DataProperty ContentProperty = DataProperty.Create(
            DataTypeInstance, "Content", typeof(string), string.Empty, DataPropertyFlags.None);

        private string _content;

        #region Content

        /// <summary>
        /// Provides the string representation of the object.
        /// </summary>
        public string Content
        {
            get { return this._content; }
            set
            {
                if (this._content != value)
                {
                    DataObjectImpl.ValidateStringValue(value, "Content");
                    DataObjectImpl.SetValue(this, ContentProperty, value, null, ref _content);
                }
            }
        }

        #endregion // Content

        #endregion // Properties

        #region Methods

        #region WriteValues

        /// <summary>
        /// Writes the values of this instance when its <see cref="Object.ToString"/> method is called.
        /// </summary>
        /// <param name="writer">The <see cref="IDataPropertyWriter" /> where the values will be written.</param>
        protected override void WriteValues(IDataPropertyWriter writer)
        {
            writer.WriteString(SerializationMetadata.ContentProperty, _content);

            base.WriteValues(writer);
        }

        #endregion // WriteValues

        #region GetValue

        /// <summary>
        /// Returns the value of the specified property.
        /// </summary>
        /// <param name="prop">The <see cref="DataProperty" /> whose value will be returned.</param>
        /// <param name="createDefaultInstance">Indicates if a default instance should be created when a null value is encountered.</param>
        /// <returns>The value of the property.</returns>
        protected override object GetValue(DataProperty prop, bool createDefaultInstance)
        {
            int propertyName_Length = prop.Name.Length; // this speeds under runtime ID property comparisons
            if (propertyName_Length == 7 && prop == ContentProperty)
            {
                return this.Content;
            }
            else
            {
                return base.GetValue(prop, createDefaultInstance);
            }
        }

        #endregion // GetValue

        #region SetValue

        /// <summary>
        /// Sets the specified property with the new value.
        /// </summary>
        /// <param name="prop">The <see cref="DataProperty" /> that will be set.</param>
        /// <param name="value">The new value to set on the property.</param>
        protected override void SetValue(DataProperty prop, object value)
        {
            int propertyName_Length = prop.Name.Length; // this speeds under runtime ID property comparisons
            if (propertyName_Length == 7 && prop == ContentProperty)
            {
                this.Content = (string)value;
                return;
            }
            base.SetValue(prop, value);
        }

        #endregion // SetValue

        #region Initialize

        private void Initialize()
        {
            this.Content = string.Empty;
        }

        #endregion // Initialize

        #endregion // Methods
    }
}
