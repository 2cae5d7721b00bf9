namespace Synetors.Models.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;

    /// <summary>Represents the data type of a proxy enum type.</summary>
    /// <remarks><para>The <see cref="DataProxyType"/> class is typically used for creating non-collection data types. This
    /// class provides the additional metadata that can be used to proxy the enum type; as well as factory methods for
    /// accessing data proxies of the enum.</para></remarks>
    /// <example title="Define Non-Generic Enum Proxy Types">
    /// <para>The following code sample demonstrates how to create an enum proxy type for a .NET enum:</para>
    /// <code language="cs">
    /// // .NET Enum that we're creating a data proxy type to wrap
    /// public enum NonGenericEnum
    /// {
    ///     Value1,
    ///     Value2
    /// }
    ///
    /// // Get the DataProxyEnumType for NonGenericEnum
    /// DataCollectionType nonGenericEnumType = DataTypeCatalog.GetDataType(typeof(NonGenericEnum), true) as DataProxyEnumType;
    /// </code>
    /// </example>
    /// <example title="Define Generic Enum Proxy Types">
    /// <para>The following code sample demonstrates how to create an enum proxy type for a .NET enum:</para>
    /// <code language="cs">
    /// // .NET Enum that we're creating a data proxy type to wrap
    /// public enum NonGenericEnum
    /// {
    ///     Value1,
    ///     Value2
    /// }
    ///
    /// // **Note that using generics for the enum accessor methods is optional** 
    /// public class GenericEnumAccessors
    /// {
    ///     public static DataCollectionType NonGenericEnumType
    ///     {
    ///             // Get the DataProxyEnumType for NonGenericEnum
    ///             return DataTypeCatalog.GetDataType(typeof(NonGenericEnum), true) as DataProxyEnumType;
    ///     }
    ///
    /// }
    /// </code>
    /// </example>
    public class DataProxyEnumType : DataEnumType
    {
        #region Constructors

        private DataProxyEnumType(string ns, string name, Type instanceType, Func<DataType, object> createInstanceFunc, bool flags)
            : base(ns, name, instanceType, createInstanceFunc, flags)
        {
            // Flags is passed to the base constructor and set again here.
            this.Flags = flags;
        }

        #endregion //Constructors
        #region Properties

        #region Public Properties

        #region Public static properties

        /// <summary>
        /// Gets a value indicating whether this instance is proxy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is proxy; otherwise, <c>false</c>.
        /// </value>
        public override bool IsProxy
        {
            get { return true; }
        }

        #endregion //Public static properties
        #endregion //Public Properties

        #endregion //Properties
        #region Methods

        #region Public Static methods

        #region Create
        /// <summary>
        /// Creates a <see cref="DataProxyEnumType"/> defined by the type of a normal CLR enum.
        /// </summary>
        /// <param name="type">CLR enum type.</param>
        /// <returns>A new DataEnumType</returns>
        public static DataProxyEnumType Create(Type type)
        {
            // Only a FlagsAttribute declared on the enum itself counts; inherited attributes are
            // not searched.
            object[] attributes = type.GetCustomAttributes(typeof(FlagsAttribute), false);
            bool flags = attributes != null && attributes.Length > 0;
            // New instances default to zero whatever values the enum declares.
            return new DataProxyEnumType(type.Namespace, type.Name, type, (t) => 0, flags);
        }
        #endregion //Create

        #endregion //Public Static methods

        #region Protected Methods

        #region OnLoadValues
        protected override void OnLoadValues(DataCollection<DataEnumValue> collection)
        {
            Type enumType = InstanceType;
            // Public fields include the special-name instance field that holds the underlying
            // value, so it is skipped below.
            FieldInfo[] fields = enumType.GetFields();
            for (int i = 0; i < fields.Length; ++i)
            {
                FieldInfo staticField = fields[i];
                if (staticField.IsSpecialName == true)
                    continue;

                // The values are converted to Int32, so underlying values outside the int range
                // throw OverflowException.
                var value = new DataEnumValue() { Name = staticField.Name, Value = Convert.ToInt32(staticField.GetValue(InstanceType), CultureInfo.InvariantCulture) };
                // Values are added to the Values property rather than to the collection argument.
                Values.Add(value);
            }
        }
        #endregion // OnLoadValues

        #endregion //Protected Methods

        #endregion //Methods

    }
}
