using System;
using System.CodeDom.Compiler;
using System.Linq;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors;

namespace Synetors.Reports.Excel
{
    /// <summary>
    /// A convert to shape class.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
    public class ConvertToShape : DataObject
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="ConvertToShape"/>.
        /// </summary>
        public ConvertToShape()
        {
        }
        #endregion // Constructor

        #region Methods

        #region Convert
        /// <summary>
        /// Gets the value of the attached <see cref="ConvertExtensionProperty"/> property from the specified <see cref="DataObject"/> target.
        /// </summary>
        public static bool GetConvert(DataObject obj)
        {
            return (bool)ConvertExtensionProperty.GetValue(obj);
        }

        /// <summary>
        /// Sets the value of the attached <see cref="ConvertExtensionProperty"/> on the specified <see cref="DataObject"/> target.
        /// </summary>
        public static void SetConvert(DataObject obj, bool value)
        {
            ConvertExtensionProperty.SetValue(obj, value);
        }
        #endregion // Convert

        static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
        {
            collection.Capacity = 1;

            collection.Add(ConvertExtensionProperty);
        }
        #endregion // Methods

        #region Overrides

        #region GetDataType
        /// <summary>
        /// Returns the data type which describes the type of the object.
        /// </summary>
        /// <returns>The data type which describes the type of the object.</returns>
        public override DataType GetDataType()
        {
            return ConvertToShape.DataTypeInstance;
        }
        #endregion // GetDataType
        #endregion // Overrides

        #region Static

        #region DataTypeInstance

        /// <summary>
        /// Defines the data type which describes the type of the <see cref="ConvertToShape"/> object.
        /// </summary>
        public static readonly DataType DataTypeInstance =
            new DataType("Synetors.Reports.Excel", // namespace
            "ConvertToShape", // name
            DataTypeKind.Object, // kind
            typeof(ConvertToShape), // runtimeType
            typeof(DataObject), // baseType
            null, // baseInterfaces
            t => { return new ConvertToShape(); }, // createInstance
            LoadTypeMembers, // loadMembers
            (DataSerializer)null); // serializer

        #endregion // DataTypeInstance

        #region Convert Property
        /// <summary>
        /// Defines the info for the attached <see cref="ConvertExtensionProperty"/>.
        /// </summary>
        public static readonly DataProperty ConvertExtensionProperty =
            DataProperty.Create(DataTypeInstance, // type
            "Convert", // name
            typeof(bool), // propertyType
            false, // defaultValue
            DataPropertyFlags.Virtual | // flags
            DataPropertyFlags.Accessor |
            DataPropertyFlags.ReadWrite);
        #endregion // Convert

        #endregion // Static
    }
}
