namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using System.Globalization;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    public partial class DataEnumType
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEnumType"/> class. Its values are held as
        /// <see cref="int"/>s and written by the names in <see cref="Values"/>.
        /// </summary>
        /// <param name="ns">Namespace of the type.</param>
        /// <param name="name">Name of the type.</param>
        /// <param name="instanceType">The CLR enum type that the values take at run time.</param>
        /// <param name="createInstanceFunc">A function that returns the default value.</param>
        /// <param name="flags">True if the values are bit flags that can be combined.</param>
        public DataEnumType(string ns, string name, Type instanceType, Func<DataType, object> createInstanceFunc, bool flags)
            : base(ns, name, DataTypeKind.Enum, instanceType, null, null, createInstanceFunc, null,
                flags ? (DataSerializer)DataEnumFlagsSerializer.Instance : EnumSerializer.Instance)
        {
            // The field is set directly: this constructor can run while the static fields of this
            // class, FlagsProperty included, are still being initialized.
            this._flags = flags;
        }

        #endregion // Constructor

        #region EnumSerializer

        /// <summary>
        /// Writes a value of an enum that is not a flags enum as the name of the value in
        /// <see cref="Values"/> that equals it, and reads it back.
        /// </summary>
        private class EnumSerializer : DataSerializer
        {
            internal static readonly EnumSerializer Instance = new EnumSerializer();

            public override object ObjectFromString(DataType type, string value)
            {
                var values = ((DataEnumType)type).Values;
                for (int i = 0; i < values.Count; i++)
                {
                    if (values[i].Name == value)
                        return values[i].Value;
                }

                throw new ArgumentException(SR.EnumNameNotDefined(value, type.FullName));
            }

            public override string ObjectToString(DataType type, object obj)
            {
                // The value comes as an int from the generated WriteValues, or as the enum itself
                // from an object-typed property.
                int enumValue = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
                var values = ((DataEnumType)type).Values;
                for (int i = 0; i < values.Count; i++)
                {
                    if (values[i].Value == enumValue)
                        return values[i].Name;
                }

                throw new ArgumentException(SR.EnumValueNotDefined(enumValue, type.FullName));
            }
        }

        #endregion // EnumSerializer
    }
}
