/*
 * Describes a CLR enum T as a data enum type. The flags setting comes from FlagsAttribute on T,
 * and the value list is filled by reflection the first time Values is read.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace Synetors.Models.Data
{
    public class DataPrimitiveEnumType<T> : DataEnumType
    {
        #region Constructors

        public DataPrimitiveEnumType(Type dataType)
            : base(dataType.Namespace, typeof(T).Name, typeof(T), (t) => Activator.CreateInstance(typeof(T)), CheckIsFlags())
        {
        }

        #endregion

        #region Overrides

        protected override void OnLoadValues(DataCollection<DataEnumValue> collection)
        {
            var fields = this.InstanceType.GetFields();

            foreach (var field in fields)
            {
                // Skips the enum's special-name backing field, leaving only its named constants.
                if (field.IsSpecialName)
                    continue;

                var value = new DataEnumValue { Name = field.Name, Value = Convert.ToInt32(field.GetValue(this.InstanceType), CultureInfo.InvariantCulture) };
                // Adding through Values works because its getter stores the new collection before
                // it calls OnLoadValues.
                this.Values.Add(value);
            }
        }

        #endregion

        #region Private Methods

        private static bool CheckIsFlags()
        {
            var att = typeof(T).GetCustomAttributes(typeof(FlagsAttribute), false);
            return att.Length > 0;
        }

        #endregion
    }
}
