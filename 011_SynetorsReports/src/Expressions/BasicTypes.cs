/*
 * Supplies one shared set of the basic CLR types the expression code works with, along with their
 * full type names, the list of those names, and a table that turns text into a value of each type.
 * Instance builds the shared object on first use under a static lock. Each property fills its own
 * field on first read under a per-object lock and returns the cached value after that. The name
 * properties read the type properties, BasicTypeNames collects every string property by
 * reflection, and ParseFunctions is keyed by the same names, so a name from the list can be used
 * to look up its parser.
 */
namespace Synetors.Reports.Expressions
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;

	internal class BasicTypes
	{
		/// <summary>
		/// Stays null until Instance is first read, then holds the object shared by all callers of
		/// Instance.
		/// </summary>
		private static BasicTypes _instance;

		internal static BasicTypes Instance
		{
			get
			{
				// The static Lock stops two threads that read Instance at the same moment from
				// each building and returning their own object.
				lock (Lock)
				{
					return _instance ?? (_instance = new BasicTypes());
				}
			}
		}

		/// <summary>
		/// The constructor is public, so code can still build separate objects alongside the shared
		/// one, and each of them keeps its own caches.
		/// </summary>
		public BasicTypes()
		{
		}

		/// <summary>
		/// Guards every lazily filled field of one object. Monitor locks are re-entrant, so a name
		/// getter can call its type getter while it already holds this lock without deadlocking.
		/// </summary>
		private readonly object _instanceLock = new object();

		private static readonly object Lock = new object();

		private Type _boolean;
		internal Type Boolean
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._boolean ?? (this._boolean = typeof(bool));
				}
			}
		}

		private Type _short;
		internal Type Short
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._short ?? (this._short = typeof (short));
				}
			}
		}

		private Type _int;
		internal Type Int
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._int ?? (this._int = typeof (int));
				}
			}
		}

		private Type _long;
		internal Type Long
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._long ?? (this._long = typeof (long));
				}
			}
		}

		private Type _uShort;
		internal Type Ushort
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uShort ?? (this._uShort = typeof (ushort));
				}
			}
		}

		private Type _uInt;
		internal Type Uint
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uInt ?? (this._uInt = typeof (uint));
				}
			}
		}

		private Type _uLong;
		internal Type Ulong
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uLong ?? (this._uLong = typeof (ulong));
				}
			}
		}

		private Type _byte;
		internal Type Byte
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._byte ?? (this._byte = typeof (byte));
				}
			}
		}

		private Type _sByte;
		internal Type SByte
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._sByte ?? (this._sByte = typeof (sbyte));
				}
			}
		}

		private Type _byteArray;
		internal Type ByteArray
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._byteArray ?? (this._byteArray = typeof(byte[]));
				}
			}
		}

		private Type _single;
		internal Type Single
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._single ?? (this._single = typeof (float));
				}
			}
		}

		private Type _double;
		internal Type Double
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._double ?? (this._double = typeof (double));
				}
			}
		}

		private Type _decimal;
		internal Type Decimal
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._decimal ?? (this._decimal = typeof (decimal));
				}
			}
		}

		private Type _char;
		internal Type Char
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._char ?? (this._char = typeof (char));
				}
			}
		}

		private Type _string;
		internal Type String
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._string ?? (this._string = typeof (string));
				}
			}
		}

		private Type _dateTime;
		internal Type DateTime
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._dateTime ?? (this._dateTime = typeof(System.DateTime));
				}
			}
		}

		private Type _timeSpan;
		internal Type TimeSpan
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._timeSpan ?? (this._timeSpan = typeof(System.TimeSpan));
				}
			}
		}

		private Type _guid;
		internal Type Guid
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._guid ?? (this._guid = typeof(System.Guid));
				}
			}
		}

		private string _booleanTypeName;
		internal string BooleanTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					// Each name is the Type.FullName, for example System.Boolean, and the same
					// string is the key for that type in ParseFunctions.
					return this._booleanTypeName ?? (this._booleanTypeName = this.Boolean.FullName);
				}
			}
		}

		private string _shortTypeName;
		internal string ShortTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._shortTypeName ?? (this._shortTypeName = this.Short.FullName);
				}
			}
		}

		private string _intTypeName;
		internal string IntTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._intTypeName ?? (this._intTypeName = this.Int.FullName);
				}
			}
		}

		private string _longTypeName;
		internal string LongTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._longTypeName ?? (this._longTypeName = this.Long.FullName);
				}
			}
		}

		private string _uShortTypeName;
		internal string UshortTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uShortTypeName ?? (this._uShortTypeName = this.Ushort.FullName);
				}
			}
		}

		private string _uIntTypeName;
		internal string UintTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uIntTypeName ?? (this._uIntTypeName = this.Uint.FullName);
				}
			}
		}

		private string _uLongTypeName;
		internal string UlongTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._uLongTypeName ?? (this._uLongTypeName = this.Ulong.FullName);
				}
			}
		}

		private string _byteTypeName;
		internal string ByteTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._byteTypeName ?? (this._byteTypeName = this.Byte.FullName);
				}
			}
		}

		private string _sByteTypeName;
		internal string SByteTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._sByteTypeName ?? (this._sByteTypeName = this.SByte.FullName);
				}
			}
		}

		private string _byteArrayTypeName;
		internal string ByteArrayTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					// For byte[] the full name is System.Byte[].
					return this._byteArrayTypeName ?? (this._byteArrayTypeName = this.ByteArray.FullName);
				}
			}
		}

		private string _singleTypeName;
		internal string SingleTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._singleTypeName ?? (this._singleTypeName = this.Single.FullName);
				}
			}
		}

		private string _doubleTypeName;
		internal string DoubleTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._doubleTypeName ?? (this._doubleTypeName = this.Double.FullName);
				}
			}
		}

		private string _decimalTypeName;
		internal string DecimalTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._decimalTypeName ?? (this._decimalTypeName = this.Decimal.FullName);
				}
			}
		}

		private string _charTypeName;
		internal string CharTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._charTypeName ?? (this._charTypeName = this.Char.FullName);
				}
			}
		}

		private string _stringTypeName;
		internal string StringTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._stringTypeName ?? (this._stringTypeName = this.String.FullName);
				}
			}
		}

		private string _dateTimeTypeName;
		internal string DateTimeTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._dateTimeTypeName ?? (this._dateTimeTypeName = this.DateTime.FullName);
				}
			}
		}

		private string _timeSpanTypeName;
		internal string TimeSpanTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._timeSpanTypeName ?? (this._timeSpanTypeName = this.TimeSpan.FullName);
				}
			}
		}

		private string _guidTypeName;
		internal string GuidTypeName
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._guidTypeName ?? (this._guidTypeName = this.Guid.FullName);
				}
			}
		}

		/// <summary>
		/// Cached as an unevaluated LINQ query, not as a list. Each enumeration reflects over the
		/// properties again and calls their getters, which take the lock at that time.
		/// </summary>
		private IEnumerable<string> _basicTypeNames;
		internal IEnumerable<string> BasicTypeNames
		{
			get
			{
				lock (this._instanceLock)
				{
					return this._basicTypeNames ?? (this._basicTypeNames = this.GetBasicTypeNames());
				}
			}
		}

		private IDictionary<string, Func<string, object>> _parseFunctions;
		internal IDictionary<string, Func<string, object>> ParseFunctions
		{
			get
			{
				lock (this._instanceLock)
				{
					// The same Dictionary object is handed to every caller, so an entry added or
					// replaced through it is seen by all users of this object.
					return this._parseFunctions ?? (this._parseFunctions =  this.GetParseFunctions());
				}
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "We cannot avoid that here")]
		private IDictionary<string, Func<string, object>> GetParseFunctions()
		{
			// Keys are full type names, so a caller looks up a parser with Type.FullName. For
			// example, System.Int32 leads to int.Parse.
			var parseFunctions = new Dictionary<string, Func<string, object>>();
			// bool.Parse accepts True or False in any letter case and throws FormatException for
			// any other text.
			parseFunctions[this.BooleanTypeName] = value => bool.Parse(value);
			// The numeric, date and time parsers read text in the current thread culture. "1,5"
			// parsed as a double gives 1.5 under a culture whose decimal separator is a comma, but
			// 15 under en-US, where the comma is a group separator.
			parseFunctions[this.SByteTypeName] = value => sbyte.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.ByteTypeName] = value => byte.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.ShortTypeName] = value => short.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.IntTypeName] = value => int.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.LongTypeName] = value => long.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.UshortTypeName] = value => ushort.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.UintTypeName] = value => uint.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.UlongTypeName] = value => ulong.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.SingleTypeName] = value => float.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.DoubleTypeName] = value => double.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.DecimalTypeName] = value => decimal.Parse(value, CultureInfo.CurrentCulture);
			parseFunctions[this.CharTypeName] = value =>
			{
				char result;
				// char.TryParse succeeds only for text of exactly one character, so "" or "ab"
				// ends in the FormatException below.
				var isSuccessful = char.TryParse(value, out result);
				if (!isSuccessful)
					throw new FormatException(SR.StringToCharConversionErrorMsg);
				return result;
			};
			// For string, the input text is returned unchanged.
			parseFunctions[this.StringTypeName] = value => value;
			parseFunctions[this.DateTimeTypeName] = value => System.DateTime.Parse(value, CultureInfo.CurrentCulture);
			// Guid.Parse takes no culture argument, so the current culture does not affect this
			// entry.
			parseFunctions[this.GuidTypeName] = value => System.Guid.Parse(value);
			parseFunctions[this.TimeSpanTypeName] = value => System.TimeSpan.Parse(value, CultureInfo.CurrentCulture);
			// The byte[] entry also returns the input string itself, not a byte array.
			parseFunctions[this.ByteArrayTypeName] = value => value;
			return parseFunctions;
		}

		private IEnumerable<string> GetBasicTypeNames()
		{
			// Internal instance properties count as NonPublic. The static Instance is left out
			// because of BindingFlags.Instance.
			var properties = typeof(BasicTypes).GetProperties(BindingFlags.NonPublic | BindingFlags.Instance);
			// Only string-typed properties pass this filter, and those are the type name
			// properties. Any new internal string instance property added to this class would join
			// the list.
			var originalTypeNames = properties.Where(pi => pi.PropertyType.Equals(typeof(string)));
			// Each value is read through its getter, so enumerating the list also fills the name
			// caches.
			return originalTypeNames.Select(property => (string)property.GetValue(this, null));
		}
	}
}
