/*
 * Converts byte arrays to and from Base64 text for the data serializer; the object overloads
 * ignore the data type argument and cast the value to byte[].
 */
using System;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
	public class DataByteArraySerializer : DataSerializer
	{
        public static byte[] ValueFromString(string str)
        {
            return System.Convert.FromBase64String(str);
        }

        public static string ValueToString(byte[] value)
        {
            return System.Convert.ToBase64String(value);
        }

        public override object ObjectFromString(DataType type, string value)
        {
            return ValueFromString(value);
        }

		public override string ObjectToString(DataType type, object obj)
		{
			return ValueToString((byte[])obj);
		}
	}
}
