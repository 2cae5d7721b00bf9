namespace Synetors.Models.Data
{
    #region Using Directives

    using Synetors.Models.Data.Serialization;
    using System;

    #endregion // Using Directives

    /// <summary>
    /// Supports serialization/deserialization operations for <see cref="DataType"/>s
    /// that represent enum types flagged with the <see cref="System.FlagsAttribute"/>.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags", Justification = "The term flags is used to indicate that the enum contains flags.")]
    public class DataEnumFlagsSerializer : DataSerializer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataEnumFlagsSerializer"/> class.
        /// </summary>
        public DataEnumFlagsSerializer()
        {
        }

        #endregion // Constructor

        #region Singleton Instance

        /// <summary>
        /// Shared instance created once when the class is first used; the serializer keeps no
        /// per-call state, so one instance can serve every flags type.
        /// </summary>
        private static readonly DataEnumFlagsSerializer _SerializerInstance = new DataEnumFlagsSerializer();

        /// <summary>
        /// Gets an instance of the <see cref="DataEnumFlagsSerializer"/> that can be used across
        /// all data types to serialize flags enum types.
        /// </summary>
        public static DataEnumFlagsSerializer Instance
        {
            get { return _SerializerInstance; }
        }

        #endregion // Singleton Instance

        #region Static Methods

        /// <summary>
        /// Returns an enum value based on serializaed, comma-delimited list of flags,
        /// whose names must defined in the provided type, or an exception will be raised.
        /// </summary>
        /// <param name="type">a data type that corresponds to an enum type</param>
        /// <param name="value">a string of one or more <see cref="DataEnumValue"/> names, delimited by the bar '|' character</param>
        /// <returns>the flags enum value</returns>
        public static int ValueFromString(DataType type, string value)
        {
            // The cast throws InvalidCastException when the type is not a DataEnumType, so callers
            // must pass an enum data type.
            DataEnumType typeCast = (DataEnumType)type;
            int result = 0;
            int startIndex = 0;

            // An empty string never enters the loop and yields 0. A trailing bar also ends the
            // loop without adding a name.
            while (startIndex < value.Length)
            {
                // Each pass handles one segment up to the next bar, or up to the end of the string
                // for the last segment.
                int index = value.IndexOf('|', startIndex);
                if (index == -1) 
                    index = value.Length;

                // Skips leading blanks. A segment made only of blanks, such as "A| |B", runs this
                // past the segment into the next name or off the end of the string.
                while (char.IsWhiteSpace(value[startIndex]))
                    startIndex++;

                var valueIndex = index;
                // Trims trailing blanks before the bar. For "A | B" the first segment ends at
                // index 1, so the name is "A".
                while (char.IsWhiteSpace(value[valueIndex - 1]))
                    valueIndex--;

                // Names are compared with ordinal equality, so matching is case-sensitive.
                string name = value.Substring(startIndex, valueIndex - startIndex);
                bool found = false;
                for (int i = 0; i < typeCast.Values.Count; i++)
                {
                    // No break here, so every value with this name is OR'ed in when names repeat.
                    if (typeCast.Values[i].Name == name)
                    {
                        // Bits accumulate with OR, so "Extension|NotCloneable" gives 1 | 2 = 3 for
                        // DataPropertyFlags.
                        result |= typeCast.Values[i].Value;
                        found = true;
                    }
                }

                // An unknown name rejects the whole string rather than being skipped.
                if (!found)
                    throw new ArgumentException(SR.EnumNameNotDefined(name, type.FullName));

                // Moves past the bar to the start of the next segment.
                startIndex = index + 1;
            }

            return result;
        }

        /// <summary>
        /// Returns the serialized form of the provided enum value, or throws an exception
        /// if the provided enum value is not defined for the type.
        /// </summary>
        /// <param name="type">a data type that corresponds to an enum type</param>
        /// <param name="enumValue">an enum value that corresponds to the provided type</param>
        /// <returns>a string form of the enum </returns>
        public static string ValueToString(DataType type, int enumValue)
        {
            // Same precondition as ValueFromString: the type must be a DataEnumType or the cast
            // throws.
            DataEnumType typeCast = (DataEnumType)type;
            string result = string.Empty;
            // Zero serializes to the empty string, even when the enum defines a zero-valued name.
            if (enumValue != 0)
            {
                bool safeValue = false;

                // Try to find an exact match for the value in our data type.
                for (int i = 0; i < typeCast.Values.Count; i++)
                {
                    DataEnumValue candidateValue = typeCast.Values[i];
                    if (candidateValue.Value == enumValue)
                    {
                        result = candidateValue.Name;
                        safeValue = true;
                        break;
                    }
                }

                // If we didn't find an exact match, let's try to find the flag combination
                if (!safeValue)
                {
                    int setBits = enumValue;
                    for (int i = 0; i < typeCast.Values.Count; i++)
                    {
                        DataEnumValue dataValue = typeCast.Values[i];
                        // Values are taken in declaration order. A multi-bit value is chosen when
                        // it shares a bit with the remainder and all of its bits are set. For
                        // DataPropertyFlags, 3 gives "Extension|NotCloneable".
                        if ((dataValue.Value & enumValue) != 0 && (dataValue.Value & ~setBits) == 0)
                        {
                            if (string.IsNullOrEmpty(result))
                            {
                                result = dataValue.Name;
                            }
                            else
                            {
                                result += '|' + dataValue.Name;
                            }
                            // Clears the bits already covered, so a later value overlapping the
                            // same bits is skipped.
                            enumValue &= ~dataValue.Value;
                            if (enumValue == 0)
                                break;
                        }
                    }

                    // Bits left over that no defined value covers make the value unrepresentable.
                    if (enumValue != 0)
                        throw new ArgumentException(SR.EnumValueNotDefined(enumValue, type.FullName));
                }
            }

            return result;
        }

        #endregion // Static Methods

        #region Base Class Overrides

        /// <summary>
        /// Deserializes and returns an object from the supplied string.
        /// </summary>
        /// <param name="type">the type that is being serialized</param>
        /// <param name="value">the string that needs to be deserialized</param>
        /// <returns>the deserialized object</returns>
        public override object ObjectFromString(DataType type, string value)
        {
            return ValueFromString(type, value);
        }

        /// <summary>
        /// Serializes and returns the supplied object.
        /// </summary>
        /// <param name="type">the type that will be serialized</param>
        /// <param name="obj">the object that needs to be serialized</param>
        /// <returns>the serialized string</returns>
        public override string ObjectToString(DataType type, object obj)
        {
            // The unboxing cast requires obj to be a boxed int; a boxed enum of another underlying
            // type throws.
            return ValueToString(type, (int)obj);
        }

        #endregion // Base Class Overrides
    }
}
