/*
 * Defines the array data type and picks a string serializer for arrays by element type: byte
 * elements share one static byte-array serializer, elements with their own serializer get a
 * generic ArraySerializer<T>, and other element types get none. ArraySerializer joins item strings
 * with commas and splits them back, escaping backslashes and commas inside items so each item
 * survives the round trip. Both directions hand each item to the element type's serializer,
 * passing the serialization context only when one is given. Each direction borrows its working
 * buffer from DataPool and returns it before returning.
 */
namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using Synetors.Models.Data.Serialization;

    #endregion // Using Directives

    /// <summary>
    /// Represents a type definition for an array type.
    /// </summary>
    public class DataArrayType : DataType
    {
        #region Member Variables

        /// <summary>
        /// One shared instance serves every byte-element array; GetSerializer returns it and
        /// ByteArraySerializer exposes it.
        /// </summary>
        internal static readonly DataByteArraySerializer ByteSerializer = new DataByteArraySerializer();

        #endregion // Member Variables

        #region Constructor

        /// <summary>
        /// Passes Object as the base type and null for type arguments, member loading and
        /// serializer to the base constructor.
        /// </summary>
        internal DataArrayType(string ns, string name, DataTypeKind kind, Type instanceType, Func<DataType, object> createInstanceFunc)
            : base(ns, name, kind, instanceType, typeof(Object), null, createInstanceFunc, null, null)
        { }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the serializer that is specific to byte serialization.
        /// </summary>
        public static DataByteArraySerializer ByteArraySerializer { get { return ByteSerializer; } }

        /// <summary>
        /// Gets the strongly typed type argument of the specific item type.
        /// </summary>
        public override DataType ItemType
        {
            // Reads the first type argument, the same slot ArraySerializer treats as the element
            // type.
            get { return this.TypeArguments[0]; }
        }

        /// <summary>
        /// Gets a value indicating whether the type represents multiple instances of the item type.
        /// </summary>
        public override bool IsArray { get { return true; } }

        #endregion // Properties  

        #region Members

        #region GetSerializer<T>()

        /// <summary>
        /// Byte is tested first, so byte arrays use the dedicated serializer even if the byte type
        /// has its own element serializer. A null result means no array serializer is provided for
        /// this element type.
        /// </summary>
        internal static DataSerializer GetSerializer<T>(DataType elementType)
        {
            if (elementType == DataBuiltInTypes.Byte)
                return ByteSerializer;

            if (elementType.Serializer != null)
                return new ArraySerializer<T>();

            return null;
        }

        #endregion // GetSerializer<T>()

        #endregion // Members  

        #region ArraySerializer

        /// <summary>
        /// Generic over the element type T so parsed items can be gathered in a typed list and
        /// returned as a T[] rather than an object array.
        /// </summary>
        private class ArraySerializer<T> : DataSerializer
        {
            public override object ObjectFromString(DataType type, string value)
            {
                return ConvertFromString(type, value, null);
            }

            public override string ObjectToString(DataType type, object obj)
            {
                return ConvertToString(type, obj, null);
            }

            public override object ObjectFromString(DataType type, string value, IDataSerializationContext context)
            {
                return ConvertFromString(type, value, context);
            }

            public override string ObjectToString(DataType type, object obj, IDataSerializationContext context)
            {
                return ConvertToString(type, obj, context);
            }

            /// <summary>
            /// Each item is parsed in order by the element serializer and cast to T, so that
            /// serializer must return objects of type T or the cast throws.
            /// </summary>
            private static object ConvertFromString(DataType type, string value, IDataSerializationContext context)
            {
                // The pooled list may still hold items from an earlier use, so it is cleared
                // before filling.
                DataCollection<T> list = DataPool.Get<DataCollection<T>>();
                list.Clear();

                DataType elementType = type.TypeArguments[0];
                DataSerializer serializer = elementType.Serializer;

                int start = 0;

                // Splits on commas not preceded by a backslash. A trailing comma adds an empty last
                // item, and an empty string gives an empty array. For example, a\,b,c yields "a,b"
                // and "c".
                for (int i = 0; value.Length > 0 && i <= value.Length; ++i)
                {
                    // Reaching the end of the string closes the last item, so the final item is
                    // emitted without needing a trailing comma.
                    if (i == value.Length || value[i] == ',')
                    {
                        string item = value.Substring(start, i - start);
                        // Escapes are undone only after the item's boundaries are found, so an
                        // escaped comma never splits an item.
                        item = item.Replace(@"\,", @",").Replace(@"\\", @"\");

                        T tItem;
                        if (context != null)
                            tItem = (T)serializer.ObjectFromString(elementType, item, context);
                        else
                            tItem = (T)serializer.ObjectFromString(elementType, item);

                        list.Add(tItem);
                        // The next item starts just past the separator.
                        start = i + 1;
                        continue;
                    }

                    // A backslash skips the character after it, which keeps the comma in \, from
                    // acting as a separator; a backslash at the very end is not skipped and stays
                    // in the last item.
                    if (value[i] == '\\' && 1 + i < value.Length)
                    {
                        ++i;
                        continue;
                    }
                }

                // The array is copied out before the list goes back to the pool, so the result
                // does not depend on the pooled list.
                T[] typedArray = list.ToArray();
                DataPool.Release<DataCollection<T>>(list);
                return typedArray;
            }

            /// <summary>
            /// Reads obj as an array and walks only its first dimension.
            /// </summary>
            private static string ConvertToString(DataType type, object obj, IDataSerializationContext context)
            {
                var tArray = (Array)obj;
                int length = tArray.GetLength(0);

                StringBuilder items = DataPool.Get<StringBuilder>();
                // Resetting Length clears any text left in the pooled builder.
                items.Length = 0;

                DataType elementType = type.TypeArguments[0];
                DataSerializer serializer = elementType.Serializer;

                for (int i = 0; i < length; i++)
                {
                    // A comma goes before every item except the first, so n items give n-1
                    // separators and an empty array gives an empty string.
                    if (i != 0)
                        items.Append(",");

                    string value;
                    if (context != null)
                        value = serializer.ObjectToString(elementType, tArray.GetValue(i), context);
                    else
                        value = serializer.ObjectToString(elementType, tArray.GetValue(i));

                    // Backslashes are doubled before commas are escaped; the other order would
                    // double the backslash just added before each comma. For example, the item
                    // a,b\c becomes a\,b\\c.
                    value = value.Replace(@"\", @"\\").Replace(",", @"\,");
                    items.Append(value);
                }

                string result = items.ToString();
                // Cleared again before release so the pooled builder does not keep the text.
                items.Length = 0;
                DataPool.Release<StringBuilder>(items);

                return result;
            }
        }

        #endregion //ArraySerializer
    }
}
