using System;
using System.Collections.Generic;
using System.Reflection;

namespace Synetors
{
    /// <summary>
    /// Reads the value of a property path ("Name" or "Address.City") from items, caching the
    /// property lookups per type. A null or empty path gives the item itself.
    /// </summary>
    public class FastReflectionHelper
    {
        private string _propertyName;
        private string[] _parts = new string[0];
        private Dictionary<Type, PropertyInfo>[] _properties = new Dictionary<Type, PropertyInfo>[0];

        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                _propertyName = value;
                _parts = string.IsNullOrEmpty(value) ? new string[0] : value.Split('.');
                _properties = new Dictionary<Type, PropertyInfo>[_parts.Length];
                for (int i = 0; i < _parts.Length; i++)
                    _properties[i] = new Dictionary<Type, PropertyInfo>();
            }
        }

        /// <summary>
        /// Gets the value of the path on the item; null when a step is null or names no readable
        /// property of the object it is read from.
        /// </summary>
        public object GetPropertyValue(object item)
        {
            var value = item;
            for (int i = 0; i < _parts.Length && value != null; i++)
            {
                var type = value.GetType();
                PropertyInfo property;
                if (!_properties[i].TryGetValue(type, out property))
                {
                    property = type.GetProperty(_parts[i], BindingFlags.Public | BindingFlags.Instance);
                    _properties[i][type] = property;
                }

                value = property != null && property.CanRead && property.GetIndexParameters().Length == 0
                    ? property.GetValue(value, null)
                    : null;
            }

            return value;
        }
    }
}
