namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    /// <summary>
    /// Represents a type whose values are plain CLR values that are written and read as strings,
    /// rather than data objects with members.
    /// </summary>
    public abstract class DataPrimitiveType : DataType
    {
        #region Constructor

        internal DataPrimitiveType(Type instanceType, Func<DataType, object> createInstanceFunc, DataSerializer serializer)
            : base(instanceType.Namespace, instanceType.Name, DataTypeKind.PrimitiveType, instanceType, null, null, createInstanceFunc, null, serializer)
        { }

        #endregion // Constructor
    }

    /// <summary>
    /// Represents a primitive type for the values of the CLR type <typeparamref name="T"/>. A derived
    /// class supplies the conversion of the values to and from strings.
    /// </summary>
    /// <typeparam name="T">The CLR type of the values.</typeparam>
    public abstract class DataPrimitiveType<T> : DataPrimitiveType
    {
        #region Member Variables

        private static readonly PrimitiveSerializer _Serializer = new PrimitiveSerializer();
        private readonly T _defaultValue;

        #endregion // Member Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance whose default value is the default of <typeparamref name="T"/>.
        /// </summary>
        protected DataPrimitiveType()
            : this(default(T))
        { }

        /// <summary>
        /// Initializes a new instance with the specified default value.
        /// </summary>
        /// <param name="defaultValue">The value that new instances of the type take.</param>
        protected DataPrimitiveType(T defaultValue)
            : base(typeof(T), t => ((DataPrimitiveType<T>)t)._defaultValue, _Serializer)
        {
            _defaultValue = defaultValue;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the default value of the type.
        /// </summary>
        public override object DefaultValueObject
        {
            get { return _defaultValue; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Converts a value of any CLR type to <typeparamref name="T"/>. The base implementation casts
        /// it, which unboxes value types only from their exact boxed type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        public virtual T ConvertFromObject(object value)
        {
            return (T)value;
        }

        /// <summary>
        /// Converts a string to a value.
        /// </summary>
        protected abstract T ValueFromString(string str);

        /// <summary>
        /// Converts a value to a string that <see cref="ValueFromString"/> reads back.
        /// </summary>
        protected abstract string ValueToString(T value);

        #endregion // Methods

        #region PrimitiveSerializer

        /// <summary>
        /// Serializes the values of every primitive type of <typeparamref name="T"/> through the
        /// conversions of the type it is given.
        /// </summary>
        private class PrimitiveSerializer : DataSerializer
        {
            public override object ObjectFromString(DataType type, string value)
            {
                return ((DataPrimitiveType<T>)type).ValueFromString(value);
            }

            public override string ObjectToString(DataType type, object obj)
            {
                var primitiveType = (DataPrimitiveType<T>)type;
                return primitiveType.ValueToString(primitiveType.ConvertFromObject(obj));
            }
        }

        #endregion // PrimitiveSerializer
    }
}
