/*
 * Reads the XML layout that XmlSerializationTarget writes: a Metadata element whose Field children
 * carry Name and Type attributes, followed by Record elements that hold one attribute per field
 * value. LoadSerializedData must be called first to create the reader. ReadMetadata then consumes
 * the Metadata element. After that, each HasRecords call moves the reader to the next Record, and
 * ReadField reads attributes of that record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Synetors.Reports.Engine.Data
{
    /// <summary>
    /// <c>IDeserializationTarget</c> implementation that uses an <see cref="XmlReader">Xml reader</see> 
    /// to read the serialized data.
    /// </summary>
    internal sealed class XmlDeserializationTarget : IDeserializationTarget, IDisposable
    {
        /// <summary>
        /// Single forward-only reader shared by all methods; its position is the state that links
        /// the calls.
        /// </summary>
        private XmlReader _xmlReader;

        #region IDeserializationTarget Members
        
        /// <inheridoc />
        public void LoadSerializedData(Stream serializedData)
        {
            _xmlReader = XmlReader.Create(serializedData);
        }

        /// <inheridoc />
        public IDictionary<string, Type> ReadMetadata()
        {
            Dictionary<string, Type> fieldTypes = new Dictionary<string, Type>();

            // Expects a Metadata element. When it has no Field child an empty dictionary is returned
            // before the do-while reads any attributes.
            _xmlReader.ReadToFollowing("Metadata");
            if (!_xmlReader.ReadToDescendant("Field"))
                return fieldTypes;
            do
            {
                // MoveToAttribute positions on the attribute, ReadAttributeValue moves onto its
                // text node, and Value then returns that text.
                _xmlReader.MoveToAttribute("Name");
                _xmlReader.ReadAttributeValue();
                string fieldName = _xmlReader.Value;
                _xmlReader.MoveToAttribute("Type");
                _xmlReader.ReadAttributeValue();
                string fieldTypeName = _xmlReader.Value;
                // Type.GetType returns null for a type name it cannot resolve, and Add throws
                // ArgumentException if a field name appears twice.
                fieldTypes.Add(fieldName, Type.GetType(fieldTypeName));
            }
            while (_xmlReader.ReadToNextSibling("Field"));

            return fieldTypes;
        }

        /// <inheridoc />
        public string ReadField(string fieldName)
        {
            // MoveToAttribute returns false and leaves the reader in place when the record has no
            // such attribute.
            _xmlReader.MoveToAttribute(fieldName);
            _xmlReader.ReadAttributeValue();
            return _xmlReader.Value;
        }

        /// <inheridoc />
        public bool HasRecords()
        {
            try
            {
                // Moves forward to the next Record element and returns false once the document
                // holds no more.
                return _xmlReader.ReadToFollowing("Record");
            }
            catch (XmlException)
            {
                // Malformed XML is treated as having no further records rather than as an error.
                return false;
            }
        }

        #endregion //IDeserializationTarget Members

        #region IDisposable Members

        /// <inheridoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only an explicit Dispose closes the reader.
            if (!disposing)
                return;

            if (_xmlReader != null)
                _xmlReader.Close();
        }

        #endregion //IDisposable Members
    }
}
