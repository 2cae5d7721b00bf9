/*
 * Records the type of a data item and the type of each of its named fields.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine.Data
{
    internal class DataItemTypeInfo
    {
        private readonly IDictionary<string, Type> _fieldTypes = new Dictionary<string, Type>();

        public Type DataItemType
        {
            get;
            set;
        }

        /// <summary>
        /// The first type added for a field name wins, and later calls with that name are ignored.
        /// </summary>
        public void AddFieldType(string fieldName, Type fieldType)
        {
            if (!_fieldTypes.ContainsKey(fieldName))
            {
                _fieldTypes.Add(fieldName, fieldType);
            }
        }

        /// <summary>
        /// An unknown field name gives typeof(object) instead of throwing.
        /// </summary>
        public Type GetFieldType(string fieldName)
        {
            if (!_fieldTypes.ContainsKey(fieldName))
            {
                return typeof(object);
            }
            return _fieldTypes[fieldName];
        }

        public IDictionary<string, Type> FieldTypes
        {
            get
            {
                return _fieldTypes;
            }
        }
    }
}
