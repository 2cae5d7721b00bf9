namespace Synetors.Models.Data
{
    using System;
    using System.Collections;
    using Synetors.Models.Data.Serialization;

    /// <summary>
    /// A data property writer that collects the values into a collection.
    /// </summary>
    public class DataPropertyValueCollectionWriter : IDataPropertyWriter
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance that collects values into a new collection.
        /// </summary>
        public DataPropertyValueCollectionWriter()
        {
            _values = new DataPropertyValueCollection();
        }

        #endregion //Constructor

        #region IDataPropertyWriter

        /// <summary>
        /// Keep empty collections.
        /// </summary>
        private bool _includeEmptyCollections;

        /// <summary>
        /// The properties being written.
        /// </summary>
        private readonly DataPropertyValueCollection _values;

        /// <summary>
        /// Gets the properties that were written to this instance.
        /// </summary>
        public DataPropertyValueCollection Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Prepares this instance to capture values.
        /// </summary>
        public void Prepare(bool includeEmptyCollections)
        {
            _includeEmptyCollections = includeEmptyCollections;
            // Clearing here lets one writer be reused for several captures.
            this.Values.Clear();
        }

        /// <summary>
        /// Clears all properties being written.
        /// </summary>
        public void Clear()
        {
            this.Values.Clear();
        }

        /// <summary>
        /// Removes all null or default values. Important for comparing objects for data change.
        /// </summary>
        public void RemoveDefaultValues()
        {
            // Iterates backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = _values.Count - 1; i >= 0; i--)
            {
                DataProperty prop = _values[i].Property;
                object value = _values[i].Value;

                // Reference equality first catches the case where both the value and the default
                // are null. Equals handles boxed values, and the enum check compares against an
                // int default.
                if (value == prop.DefaultValue ||
                    value != null && (value.Equals(prop.DefaultValue) || IsEnumDefaultValue(prop, value)))
                {
                    _values.RemoveAt(i);
                }
                else if (!_includeEmptyCollections && prop.Type.IsCollection && prop.DefaultValue == null)
                {
                    // We don't want to persist empty collections so that the owner collection will pick
                    // up the default value of null so that the .Count of the owner collection is 0. The owner collection
                    // will create the empty collection on the fly if anyone accesses it.
                    IList valueAsList = value as IList;
                    if (valueAsList != null && valueAsList.Count == 0)
                    {
                        DataObject dataObject = value as DataObject;
                        if (dataObject != null && dataObject.CountExtensionProperty(null) == 0)
                            _values.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a bool property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteBool(DataProperty prop, bool value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a byte property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteByte(DataProperty prop, byte value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a byte array property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="buffer">The property value.</param>
        public void WriteByteArray(DataProperty prop, byte[] buffer)
        {
            // A null buffer is passed on with a count of 0 and stored as null.
            this.WriteByteArray(prop, buffer, 0, buffer == null ? 0 : buffer.Length);
        }

        /// <summary>
        /// Writes a byte array property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="buffer">An array of bytes containing values.</param>
        /// <param name="offset">The zero-based index of the first element to include from the <paramref name="buffer"/>.</param>
        /// <param name="count">The count of elements to include from the <paramref name="buffer"/>.</param>
        public void WriteByteArray(DataProperty prop, byte[] buffer, int offset, int count)
        {
            // The whole buffer is stored without copying, so later changes to the caller's array
            // show in the collected values.
            if (buffer == null || offset == 0 && count == buffer.Length)
            {
                _values.Add(prop, buffer);
            }
            else
            {
                // Only the requested slice is copied. For offset 2 and count 3, bytes 2 to 4 are
                // kept.
                byte[] arr = new byte[count];
                Array.Copy(buffer, offset, arr, 0, count);
                _values.Add(prop, arr);
            }
        }

        /// <summary>
        /// Writes a char property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteChar(DataProperty prop, char value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="DataObject"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="obj">The property value.</param>
        public void WriteDataObject(DataProperty prop, DataObject obj)
        {
            _values.Add(prop, obj);
        }

        /// <summary>
        /// Writes a <see cref="DateTime"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteDateTime(DataProperty prop, DateTime value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="Decimal"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteDecimal(DataProperty prop, decimal value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="Double"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteDouble(DataProperty prop, double value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes an enum property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The int value.</param>
        /// <param name="flags">Whether there are flags or not.</param>
        public void WriteEnum(DataProperty prop, int value, bool flags)
        {
            // Flags and plain enums are both stored as the raw int; the flags argument is not
            // used.
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="Single"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteFloat(DataProperty prop, float value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="Guid"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteGuid(DataProperty prop, Guid value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes an <see cref="Int32"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteInt(DataProperty prop, int value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="Int64"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteLong(DataProperty prop, long value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes an <see cref="object"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="obj">The property value.</param>
        public void WriteObject(DataProperty prop, object obj)
        {
            _values.Add(prop, obj);
        }

        /// <summary>
        /// Writes a <see cref="Int16"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteShort(DataProperty prop, short value)
        {
            _values.Add(prop, value);
        }

        /// <summary>
        /// Writes a <see cref="String"/> property.
        /// </summary>
        /// <param name="prop">The property being written.</param>
        /// <param name="value">The property value.</param>
        public void WriteString(DataProperty prop, string value)
        {
            _values.Add(prop, value);
        }

        private bool IsEnumDefaultValue(DataProperty property, object value)
        {
            // Enum values arrive as int from WriteEnum while the default is an enum, so the
            // default is cast to int before comparing.
            return property.Type.IsEnumType && property.DefaultValue != null && value.Equals((int)property.DefaultValue);
        }

        #endregion //IDataPropertyWriter
    }
}
