using System;
using System.Globalization;
using System.Threading;

namespace Synetors.Models.Data
{
	/// <summary>
	/// Provides the built-in primitive data types.
	/// </summary>
	public static class DataBuiltInTypes
	{
		#region Member Variables

		private static DataPrimitiveType<bool> _BoolType;
		private static DataPrimitiveType<byte> _ByteType;
		private static DataPrimitiveType<char> _CharType;
		private static DataPrimitiveType<DateTime> _DateTimeType;
		private static DataPrimitiveType<decimal> _DecimalType;
		private static DataPrimitiveType<double> _DoubleType;
		private static DataPrimitiveType<float> _FloatType;
		private static DataPrimitiveType<Guid> _GuidType;
		private static DataPrimitiveType<int> _IntType;
		private static DataPrimitiveType<long> _LongType;
		private static DataPrimitiveType<object> _ObjectType;
		private static DataPrimitiveType<sbyte> _SbyteType;
		private static DataPrimitiveType<short> _ShortType;
		private static DataPrimitiveType<string> _StringType;
		private static DataPrimitiveType<Type> _TypeType;
		private static DataPrimitiveType<uint> _UIntType;
		private static DataPrimitiveType<ulong> _ULongType;
		private static DataPrimitiveType<ushort> _UShortType;

		#endregion // Member Variables

		#region Properties

		#region BoolType

		/// <summary>
		/// The bool type corresponding to <see cref="System.Boolean"/>.
		/// </summary>
		/// <value>The bool type corresponding to <see cref="System.Boolean"/>.</value>
		public static DataPrimitiveType<bool> Bool
		{
			get
			{
				if (_BoolType == null)
					Interlocked.CompareExchange(ref _BoolType, new BoolDataType(), null);


				return _BoolType;
			}
		}

		#endregion // BoolType

		#region ByteType

		/// <summary>
		/// The byte type corresponding to <see cref="System.Byte"/>.
		/// </summary>
		/// <value>The byte type corresponding to <see cref="System.Byte"/>.</value>
		public static DataPrimitiveType<byte> Byte
		{
			get
			{
				if (_ByteType == null)
					Interlocked.CompareExchange(ref _ByteType, new ByteDataType(), null);
				return _ByteType;
			}
		}

		#endregion // ByteType

		#region CharType

		/// <summary>
		/// The char type corresponding to <see cref="System.Char"/>.
		/// </summary>
		/// <value>The char type corresponding to <see cref="System.Char"/>.</value>
		public static DataPrimitiveType<char> Char
		{
			get
			{
				if (_CharType == null)
					Interlocked.CompareExchange(ref _CharType, new CharDataType(), null);
				return _CharType;
			}
		}

		#endregion // CharType

		#region DateTimeType

		/// <summary>
		/// The datetime type corresponding to <see cref="System.DateTime"/>.
		/// </summary>
		/// <value>The datetime type corresponding to <see cref="System.DateTime"/>.</value>
		public static DataPrimitiveType<DateTime> DateTime
		{
			get
			{
				if (_DateTimeType == null)
					Interlocked.CompareExchange(ref _DateTimeType, new DateTimeDataType(), null);
				return _DateTimeType;
			}
		}

		#endregion // DateTimeType

		#region DecimalType

		/// <summary>
		/// The decimal type corresponding to <see cref="System.Decimal"/>.
		/// </summary>
		/// <value>The decimal type corresponding to <see cref="System.Decimal"/>.</value>
		public static DataPrimitiveType<decimal> Decimal
		{
			get
			{
				if (_DecimalType == null)
					Interlocked.CompareExchange(ref _DecimalType, new DecimalDataType(), null);
				return _DecimalType;
			}
		}

		#endregion // DecimalType

		#region DoubleType

		/// <summary>
		/// The double type corresponding to <see cref="System.Double"/>.
		/// </summary>
		/// <value>The double type corresponding to <see cref="System.Double"/>.</value>
		public static DataPrimitiveType<double> Double
		{
			get
			{
				if (_DoubleType == null)
					Interlocked.CompareExchange(ref _DoubleType, new DoubleDataType(), null);
				return _DoubleType;
			}
		}

		#endregion // DoubleType

		#region FloatType

		/// <summary>
		/// The float type corresponding to <see cref="System.Single"/>.
		/// </summary>
		/// <value>The float type corresponding to <see cref="System.Single"/>.</value>
		public static DataPrimitiveType<float> Float
		{
			get
			{
				if (_FloatType == null)
					Interlocked.CompareExchange(ref _FloatType, new FloatDataType(), null);
				return _FloatType;
			}
		}

		#endregion // FloatType

		#region GuidType

		/// <summary>
		/// The guid type corresponding to <see cref="System.Guid"/>.
		/// </summary>
		/// <value>The guid type corresponding to <see cref="System.Guid"/>.</value>
		public static DataPrimitiveType<Guid> Guid
		{
			get
			{
				if (_GuidType == null)
					Interlocked.CompareExchange(ref _GuidType, new GuidDataType(), null);
				return _GuidType;
			}
		}

		#endregion // GuidType

		#region IntType

		/// <summary>
		/// The int type corresponding to <see cref="System.Int32"/>.
		/// </summary>
		/// <value>The int type corresponding to <see cref="System.Int32"/>.</value>
		public static DataPrimitiveType<int> Int
		{
			get
			{
				if (_IntType == null)
					Interlocked.CompareExchange(ref _IntType, new IntDataType(), null);
				return _IntType;
			}
		}

		#endregion // IntType	

		#region LongType

		/// <summary>
		/// The long type corresponding to <see cref="System.Int64"/>.
		/// </summary>
		/// <value>The long type corresponding to <see cref="System.Int64"/>.</value>
		public static DataPrimitiveType<long> Long
		{
			get
			{
				if (_LongType == null)
					Interlocked.CompareExchange(ref _LongType, new LongDataType(), null);
				return _LongType;
			}
		}

		#endregion // LongType

		#region ObjectType
		/// <summary>
		/// The object type corresponding to <see cref="System.Object"/>.
		/// </summary>
		/// <value>The object type corresponding to <see cref="System.Object"/>.</value>
		public static DataPrimitiveType<object> Object
		{
			get
			{
				if (_ObjectType == null)
					Interlocked.CompareExchange(ref _ObjectType, new ObjectDataType(), null);

				return _ObjectType;
			}
		}

		#endregion // ObjectType

		#region SbyteType

		/// <summary>
		/// The sbyte type corresponding to <see cref="System.SByte"/>.
		/// </summary>
		/// <value>The sbyte type corresponding to <see cref="System.SByte"/>.</value>
		[CLSCompliant(false)]
		public static DataPrimitiveType<sbyte> Sbyte
		{
			get
			{
				if (_SbyteType == null)
					Interlocked.CompareExchange(ref _SbyteType, new SbyteDataType(), null);
				return _SbyteType;
			}
		}
		#endregion // SbyteType

		#region ShortType

		/// <summary>
		/// The short type corresponding to <see cref="System.Int16"/>.
		/// </summary>
		/// <value>The short type corresponding to <see cref="System.Int16"/>.</value>
		public static DataPrimitiveType<short> Short
		{
			get
			{
				if (_ShortType == null)
					Interlocked.CompareExchange(ref _ShortType, new ShortDataType(), null);
				return _ShortType;
			}
		}

		#endregion // ShortType

		#region StringType

		/// <summary>
		/// The string type corresponding to <see cref="System.String"/>.
		/// </summary>
		/// <value>The string type corresponding to <see cref="System.String"/>.</value>
		public static DataPrimitiveType<string> String
		{
			get
			{
				if (_StringType == null)
					Interlocked.CompareExchange(ref _StringType, new StringDataType(), null);
				return _StringType;
			}
		}

		#endregion // StringType

		#region TypeType

		/// <summary>
		/// The type type corresponding to System.Type.
		/// </summary>
		/// <value>The type type corresponding to System.Type.</value>
		public static DataPrimitiveType<Type> Type
		{
			get
			{
				if (_TypeType == null)
					Interlocked.CompareExchange(ref _TypeType, new TypeDataType(), null);
				return _TypeType;
			}
		}
		#endregion // TypeType

		#region UIntType

		/// <summary>
		/// The uint type corresponding to <see cref="System.UInt32"/>.
		/// </summary>
		/// <value>The uint type corresponding to <see cref="System.UInt32"/>.</value>
		[CLSCompliant(false)]
		public static DataPrimitiveType<uint> UInt
		{
			get
			{
				if (_UIntType == null)
					Interlocked.CompareExchange(ref _UIntType, new UIntDataType(), null);
				return _UIntType;
			}
		}
		#endregion // UIntType

		#region ULongType

		/// <summary>
		/// The ulong type corresponding to <see cref="System.UInt64"/>.
		/// </summary>
		/// <value>The ulong type corresponding to <see cref="System.UInt64"/>.</value>
		[CLSCompliant(false)]
		public static DataPrimitiveType<ulong> ULong
		{
			get
			{
				if (_ULongType == null)
					Interlocked.CompareExchange(ref _ULongType, new ULongDataType(), null);
				return _ULongType;
			}
		}

		#endregion // ULongType	

		#region UShortType

		/// <summary>
		/// The ushort type corresponding to <see cref="System.UInt16"/>.
		/// </summary>
		/// <value>The ushort type corresponding to <see cref="System.UInt16"/>.</value>
		[CLSCompliant(false)]
		public static DataPrimitiveType<ushort> UShort
		{
			get
			{
				if (_UShortType == null)
					Interlocked.CompareExchange(ref _UShortType, new UShortDataType(), null);
				return _UShortType;
			}
		}

		#endregion // UShortType

		#endregion // Properties

		#region Private classes

		#region BoolDataType

		private class BoolDataType : DataPrimitiveType<bool>
		{
			/// <summary>
			/// bool.Parse has no culture overload and accepts "True" or "False" in any casing, with
			/// surrounding whitespace.
			/// </summary>
			protected override bool ValueFromString(string str) { return bool.Parse(str); }
			protected override string ValueToString(bool obj) { return obj.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // BoolDataType

		#region ByteDataType

		private class ByteDataType : DataPrimitiveType<byte>
		{
			protected override byte ValueFromString(string str) { return byte.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(byte obj) { return obj.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // ByteDataType

		#region CharDataType

		private class CharDataType : DataPrimitiveType<char>
		{
			protected override char ValueFromString(string str) 
			{
				// Null input throws NullReferenceException. Any length other than 1 throws
				// ArgumentException.
				if (1 != str.Length)
					throw new ArgumentException(SR.StringMustHaveLength1);

				return str[0];
			}
			
			protected override string ValueToString(char obj) { return obj.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // CharDataType

		#region DateTimeDataType

		private class DateTimeDataType : DataPrimitiveType<DateTime>
		{
			protected override DateTime ValueFromString(string str) { return System.DateTime.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(DateTime value)
			{
				// At exact midnight, with zero milliseconds, only the short date is written, for
				// example "01/31/2010". Otherwise the general format adds the time to whole
				// seconds, and nonzero milliseconds follow them, as in "01/31/2010 13:45:30.250".
				if (0 == value.Hour && 0 == value.Minute && 0 == value.Second && 0 == value.Millisecond)
					return value.ToString("d", CultureInfo.InvariantCulture);

				return value.ToString(0 == value.Millisecond ? "G" : "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
			}
		}

		#endregion // DateTimeDataType	

		#region DecimalDataType

		private class DecimalDataType : DataPrimitiveType<decimal>
		{
			protected override decimal ValueFromString(string str) { return decimal.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(decimal value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // DecimalDataType

		#region DoubleDataType

		private class DoubleDataType : DataPrimitiveType<double>
		{
			protected override double ValueFromString(string str) { return double.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(double value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // DoubleDataType

		#region FloatDataType

		private class FloatDataType : DataPrimitiveType<float>
		{
			protected override float ValueFromString(string str) { return float.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(float value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // FloatDataType

		#region GuidDataType

		private class GuidDataType : DataPrimitiveType<Guid>
		{
			protected override Guid ValueFromString(string str) { return new Guid(str); }
			/// <summary>
			/// The default "D" format is hyphenated 32-digit hex, which the Guid string constructor
			/// parses back.
			/// </summary>
			protected override string ValueToString(Guid value) { return value.ToString(); }
		}

		#endregion // GuidDataType	

		#region IntDataType

		private class IntDataType : DataPrimitiveType<int>
		{
			protected override int ValueFromString(string str) { return int.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(int obj) { return obj.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // IntDataType

		#region LongDataType

		private class LongDataType : DataPrimitiveType<long>
		{
			protected override long ValueFromString(string str) { return long.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(long value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // LongDataType

		#region ObjectDataType

		private class ObjectDataType : DataPrimitiveType<object>
		{
			/// <summary>
			/// Object values have no text form, so both directions throw.
			/// </summary>
			protected override object ValueFromString(string str) { throw new NotSupportedException(SR.ObjectDataTypeIsNotSerializable); }
			protected override string ValueToString(object obj) { throw new NotSupportedException(SR.ObjectDataTypeIsNotSerializable); }
		}

		#endregion // ObjectDataType

		#region SbyteDataType

		private class SbyteDataType : DataPrimitiveType<sbyte>
		{
			protected override sbyte ValueFromString(string str) { return sbyte.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(sbyte value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // SbyteDataType

		#region ShortDataType

		private class ShortDataType : DataPrimitiveType<short>
		{
			protected override short ValueFromString(string str) { return short.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(short value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // ShortDataType

		#region StringDataType

		private class StringDataType : DataPrimitiveType<string>
		{
			protected override string ValueFromString(string str) { return str; }
			protected override string ValueToString(string value) { return value; }
		}

		#endregion // StringDataType

		#region TypeDataType

		private class TypeDataType : DataPrimitiveType<Type>
		{
			/// <summary>
			/// Type.GetType returns null rather than throwing when the type can't be resolved, and
			/// the assembly-qualified name is needed to find types outside the calling assemblies.
			/// </summary>
			protected override Type ValueFromString(string str) { return System.Type.GetType(str); }
			protected override string ValueToString(Type value) { return value.AssemblyQualifiedName; }
		}

		#endregion // TypeDataType

		#region UIntDataType

		private class UIntDataType : DataPrimitiveType<uint>
		{
			public override uint ConvertFromObject(object value)
			{
				// A boxed int has to be unboxed as an int before
				// it can be converted to a uint.
				if (value is int)
					return (uint)(int)value;

				// Unboxing requires the exact boxed type. Any value that is neither int nor uint
				// throws InvalidCastException.
				return (uint)value;
			}

			protected override uint ValueFromString(string str) { return uint.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(uint value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // UIntDataType

		#region ULongDataType

		private class ULongDataType : DataPrimitiveType<ulong>
		{
			public override ulong ConvertFromObject(object value)
			{
				if (value is long)
					return (ulong)(long)value;

				return (ulong)value;
			}

			protected override ulong ValueFromString(string str) { return ulong.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(ulong value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // ULongDataType

		#region UShortDataType

		private class UShortDataType : DataPrimitiveType<ushort>
		{
			public override ushort ConvertFromObject(object value)
			{
				// A boxed short has to be unboxed as a short before
				// it can be converted to a ushort.
				if (value is short)
					return (ushort)(short)value;

				return (ushort)value;
			}	

			protected override ushort ValueFromString(string str) { return ushort.Parse(str, CultureInfo.InvariantCulture); }
			protected override string ValueToString(ushort value) { return value.ToString(CultureInfo.InvariantCulture); }
		}

		#endregion // UShortDataType

		#endregion // Private classes
	}
}
