namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    /// <summary>
    /// Represents the type of a <see cref="Nullable{T}"/>: the values of its value type, or null.
    /// </summary>
    public class DataNullableType : DataType
    {
        #region Constructor

        private DataNullableType(Type instanceType, Type valueType, DataSerializer serializer)
            : base(instanceType.Namespace, "Nullable", DataTypeKind.PrimitiveType, instanceType, null, new Type[] { valueType }, t => null, null, serializer)
        { }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Returns a new type for the values of <see cref="Nullable{T}"/>. The catalog calls it once
        /// for each nullable type and keeps the result.
        /// </summary>
        /// <typeparam name="T">The underlying value type.</typeparam>
        /// <param name="valueType">The type of <typeparamref name="T"/>, or null if it has none.</param>
        /// <returns>The nullable type, or null when <paramref name="valueType"/> is null.</returns>
        public static DataType GetInstanceFor<T>(DataType valueType) where T : struct
        {
            if (valueType == null)
                return null;

            if (valueType.InstanceType != typeof(T))
                throw new ArgumentException(SR.ValueTypeNotCorrespondToNullableType);

            // A value that is not null is a value of the value type. Null never reaches the
            // serializer, since writers and readers handle it themselves.
            return new DataNullableType(typeof(T?), typeof(T), valueType.Serializer != null ? NullableSerializer.Instance : null);
        }

        #endregion // Methods

        #region NullableSerializer

        /// <summary>
        /// Serializes a value through the serializer of the value type.
        /// </summary>
        private class NullableSerializer : DataSerializer
        {
            internal static readonly NullableSerializer Instance = new NullableSerializer();

            public override object ObjectFromString(DataType type, string value)
            {
                DataType valueType = type.TypeArguments[0];
                return valueType.Serializer.ObjectFromString(valueType, value);
            }

            public override string ObjectToString(DataType type, object obj)
            {
                DataType valueType = type.TypeArguments[0];
                return valueType.Serializer.ObjectToString(valueType, obj);
            }

            public override object ObjectFromString(DataType type, string value, IDataSerializationContext context)
            {
                DataType valueType = type.TypeArguments[0];
                return valueType.Serializer.ObjectFromString(valueType, value, context);
            }

            public override string ObjectToString(DataType type, object obj, IDataSerializationContext context)
            {
                DataType valueType = type.TypeArguments[0];
                return valueType.Serializer.ObjectToString(valueType, obj, context);
            }
        }

        #endregion // NullableSerializer
    }
}
