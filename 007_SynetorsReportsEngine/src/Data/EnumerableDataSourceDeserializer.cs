/*
 * Rebuilds report records from a serialized stream. The deserialization target loads the stream
 * and supplies field names paired with types. A runtime type is then built with one property per
 * field, and each record's text fields are parsed into an instance of it. ConvertToString and
 * ConvertFromString are a culture-invariant pair over the same primitive types, so text written by
 * one can be read back by the other. The target must be assigned before Deserialize is called, and
 * it is driven in a fixed order: load, metadata, then records in sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Synetors.Reports.Engine.Data
{
	class EnumerableDataSourceDeserializer : IDataSourceDeserializer
	{
		/// <summary>
		/// Stateful reader shared by every step of Deserialize; it keeps the current record
		/// position between HasRecords and ReadField calls.
		/// </summary>
		private IDeserializationTarget _deserializationTarget;

		public IDeserializationTarget DeserializationTarget 
		{ 
			get 
			{ 
				return _deserializationTarget; 
			} 
			set 
			{ 
				_deserializationTarget = value; 
			} 
		}

		/// <summary>
		/// Metadata is read once and walked twice: first to declare the properties of the generated
		/// type, then per record to read and set each field by the same name.
		/// </summary>
		public IEnumerable Deserialize(Stream serializedData)
		{
			_deserializationTarget.LoadSerializedData(serializedData);

			var metaData = _deserializationTarget.ReadMetadata();
			
			var typeBuilder = DynamicDataTypeHelper.GenerateDynamicDataTypeBuilder();
				
			foreach (var metaPair in metaData)
			{
				DynamicDataTypeHelper.GenerateDynamicProperty(typeBuilder, metaPair.Key, metaPair.Value);
			}

			var dynamicType = typeBuilder.CreateType();
			// The list is created as List<T> of the generated type, so consumers see a strongly
			// typed element type rather than object; null is returned if the created object is not
			// an IList.
			IList result = Activator.CreateInstance(typeof(List<>).MakeGenericType(dynamicType)) as IList;

			if (result == null)
				return null;

			while (_deserializationTarget.HasRecords())
			{
				object dynamicRecord = Activator.CreateInstance(dynamicType);

				foreach (var metaPair in metaData)
				{
					// Fields are read by name in metadata order within the current record.
					var rawValue = _deserializationTarget.ReadField(metaPair.Key);
					var actualValue = ConvertFromString(rawValue, metaPair.Value);

					// A null or empty raw value leaves the property at its default: null for
					// reference or Nullable properties, zero or false for plain value types.
					if (actualValue == null)
						continue;

					var propInfo = dynamicType.GetProperty(metaPair.Key);
					propInfo.SetValue(dynamicRecord, actualValue, null);
				}

				result.Add(dynamicRecord);
			}       

			return result;
		}

		/// <summary>
		/// Null becomes an empty string, which ConvertFromString turns back into null, so an unset
		/// value reads back as an unset property; for example 1.5 as a Double gives "1.5" whatever
		/// the current culture.
		/// </summary>
		internal static string ConvertToString(object value)
		{
            if (value == null)
                return string.Empty;

			var valueType = value.GetType();

			if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				valueType = valueType.GetGenericArguments()[0];
			}

			if (valueType == typeof(Int16))
			{
				return Convert.ToString((Int16) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Int32))
			{
				return Convert.ToString((Int32) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Int64))
			{
				return Convert.ToString((Int64) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(UInt16))
			{
				return Convert.ToString((UInt16) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(UInt32))
			{
				return Convert.ToString((UInt32) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(UInt64))
			{
				return Convert.ToString((UInt64) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Double))
			{
				return Convert.ToString((Double) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Single))
			{
				return Convert.ToString((Single) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Decimal))
			{
				return Convert.ToString((Decimal) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Boolean))
			{
				return Convert.ToString((Boolean) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(DateTime))
			{
				return Convert.ToString((DateTime) value, CultureInfo.InvariantCulture);
			}
			// Guid.ToString gives the hyphenated form, which the Guid constructor in
			// ConvertFromString parses back.
			if (valueType == typeof(Guid))
			{
				return value.ToString();
			}
			if (valueType == typeof(Byte))
			{
				return Convert.ToString((Byte) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(SByte))
			{
				return Convert.ToString((SByte) value, CultureInfo.InvariantCulture);
			}
			if (valueType == typeof(Char))
			{
				return Convert.ToString((Char) value, CultureInfo.InvariantCulture);
			}

			// Any other type falls back to its own ToString, which may depend on the current
			// culture.
			return value.ToString();
		}

		/// <summary>
		/// Convert throws FormatException or OverflowException on malformed or out-of-range text;
		/// for example "42" with target Int32? is unwrapped to Int32 and returns a boxed 42.
		/// </summary>
		private static object ConvertFromString(string stringValue, Type targetType)
		{
			if (string.IsNullOrEmpty(stringValue))
				return null;

			// Unwrapping Nullable means the boxed result can be assigned to both a T and a T?
			// property.
			if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				targetType = targetType.GetGenericArguments()[0];
			}

			if (targetType == typeof(Int16))
			{
				return Convert.ToInt16(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Int32))
			{
				return Convert.ToInt32(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Int64))
			{
				return Convert.ToInt64(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(UInt16))
			{
				return Convert.ToUInt16(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(UInt32))
			{
				return Convert.ToUInt32(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(UInt64))
			{
				return Convert.ToUInt64(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Double))
			{
				return Convert.ToDouble(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Single))
			{
				return Convert.ToSingle(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Decimal))
			{
				return Convert.ToDecimal(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Boolean))
			{
				return Convert.ToBoolean(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(DateTime))
			{
				return Convert.ToDateTime(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Guid))
			{
				return new Guid(stringValue);
			}
			if (targetType == typeof(Byte))
			{
				return Convert.ToByte(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(SByte))
			{
				return Convert.ToSByte(stringValue, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(Char))
			{
				return Convert.ToChar(stringValue, CultureInfo.InvariantCulture);
			}

			// Unlisted target types get the raw string, which only fits a string property.
			return stringValue;
		}
	}
}
