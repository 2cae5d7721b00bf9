/*
 * Writes a data source as XML in the layout that XmlDeserializationTarget reads. Initialize opens
 * a ReportDataSource root element. SerializeMetadata writes a Metadata element with one Field per
 * required field. Each record is then written by BeginSerializeRecord, SerializeField calls and
 * EndSerializeRecord, and ReleaseResources closes the root element and the writer. Calls must
 * follow this order, because each End or Release call closes the element most recently opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Synetors.Reports;
using Synetors.Reports.Expressions;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// Serializes the data using the Xml encoding.
    /// </summary>
    internal class XmlSerializationTarget : ISerializationTarget
    {
        /// <summary>
        /// Created in Initialize and used by every later call, so Initialize must come first.
        /// </summary>
        private XmlWriter _writer;

        #region Methods

        #region Public

        #region ISerializationTarget Members

        public void Initialize(Stream targetStream)
        {
            DataContract.NotNull(targetStream, "targetStream");

            // Indenting and putting attributes on new lines only change layout; the reader does
            // not depend on them.
            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = true
            };
            _writer = XmlWriter.Create(targetStream, settings);
            if (_writer == null)
            {
                throw new EngineDataException(SR.XmlWriterCreateErrorMsg);
            }

            _writer.WriteStartElement("ReportDataSource");
        }

        public void BeginSerializeRecord()
        {
            _writer.WriteStartElement("Record");
        }

        public void SerializeField(string fieldName, object fieldValue)
        {
            DataContract.NotNull(fieldName, "fieldName");

            // The field name becomes an attribute name, so it must be a valid XML name, and calls
            // must come before any child content of the Record element; the value is stored as
            // text produced by EnumerableDataSourceDeserializer.ConvertToString.
            _writer.WriteAttributeString(fieldName, EnumerableDataSourceDeserializer.ConvertToString(fieldValue));
        }

        public void EndSerializeRecord()
        {
            // Closes the Record element opened by BeginSerializeRecord.
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Only fields listed in requiredFields are written. There may be none.
        /// </summary>
        public void SerializeMetadata(DataSource modelDataSource, ICollection<string> requiredFields)
        {
            DataContract.NotNull(modelDataSource, "modelDataSource");

            _writer.WriteStartElement("Metadata");

            var fields = GetFields(modelDataSource);
            foreach (Field field in fields)
            {
                // Fields missing from requiredFields are left out of the metadata entirely.
                if (requiredFields.Contains(field.Name))
                {
                    _writer.WriteStartElement("Field");
                    _writer.WriteAttributeString("Name", field.Name);
                    _writer.WriteAttributeString("Type", field.FieldTypeString);
                    _writer.WriteEndElement();
                }
            }

            // Closes Metadata; it is also written, empty, when no field matches.
            _writer.WriteEndElement();
        }

        public void ReleaseResources()
        {
            // Closes the ReportDataSource root opened in Initialize, then flushes and closes the
            // writer and its output.
            _writer.WriteEndElement();
            _writer.Flush();
            _writer.Close();
        }

        #endregion //ISerializationTarget Members

        #endregion //Public

        #region Private

        private static IEnumerable<Field> GetFields(DataSource dataSource)
        {
            var objectDataSource = dataSource as ObjectDataSource;
            if (objectDataSource != null)
            {
                // For an object data source, the fields are taken from the properties of the type
                // named by ResultType instead of from its declared field list.
                ReflectionType type = new ReflectionType(Type.GetType(objectDataSource.ResultType));
                // Each property becomes a Field with the property's name and its type name.
                return type.GetProperties().Select(p => new Field
                                                            {
                                                                Name = p.Name,
                                                                FieldTypeString = p.PropertyType.TypeName
                                                            });
            }

            // All other data sources supply their declared fields directly.
            return dataSource.Fields;
        }

        #endregion //Private

        #endregion //Methods
    }
}
