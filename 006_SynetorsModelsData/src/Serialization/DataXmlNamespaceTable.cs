using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Synetors.Shared;

namespace Synetors.Models.Data.Serialization
{
    /// <summary>
    /// Provides a mechanism for maintaining a list of model XML namespaces.
    /// </summary>
    internal class DataXmlNamespaceTable
    {
        #region Private Members

        private readonly List<DataXmlNamespaceEntry> _namespaceList;

        #endregion // Private Members

        #region Constructor

        /// <summary>
        /// Initializes a new <see cref="DataXmlNamespaceTable"/>.
        /// </summary>
        public DataXmlNamespaceTable()
        {
            _namespaceList = new List<DataXmlNamespaceEntry>();
        }

        #endregion // Constructor

        #region Methods

        #region Get

        /// <summary>
        /// Gets the XML namespace entry corresponding to the provided namespace URI. This method automatically creates
        /// new entries for namespaces that haven't been referred before.
        /// </summary>
        /// <param name="xmlNamespace">The namespace URI to look for.</param>
        /// <exception cref="DataException">  an unsupported namespace URI is provided. Only values starting with <see cref="DataXmlConstants.ModelsUriPrefix"/> are supported</exception>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#", Justification = "It is exposed as an string in the XmlReader, so it is easy to receive it here as a string too.")]
        public DataXmlNamespaceEntry Get(string xmlNamespace)
        {
            // try to find an existing entry 
            for (int i = _namespaceList.Count - 1; i >= 0; i--)
            {
                // The comparison is ordinal and case-sensitive, while CreateEntry matches the
                // prefix case-insensitively. URIs that differ only in case therefore produce
                // separate entries.
                if (_namespaceList[i].XmlNamespace == xmlNamespace)
                {
                    return _namespaceList[i];
                }
            }

            // if no match was found, create a new one
            var newEntry = CreateEntry(xmlNamespace);
            _namespaceList.Add(newEntry);
            return newEntry;
        }

        private static DataXmlNamespaceEntry CreateEntry(string xmlNamespace)
        {
            // A null argument throws NullReferenceException here, before the empty check below
            // runs. Only an empty string reaches the DataException.
            if (!xmlNamespace.StartsWith(DataXmlConstants.ModelsUriPrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(xmlNamespace))
                    throw new DataException(SR.EmptyTypeNamespaceUriPrefix(DataXmlConstants.ModelsUriPrefix));

                // An unprefixed URI is cached as-is with no assembly, so GetDataType falls back to
                // a lookup by URI.
                return new DataXmlNamespaceEntry(xmlNamespace, null, null); // we don't recognize the namespace - assume it's a CLR namespace
            }

            string assemblyName = null;

            // The first ';' ends the CLR namespace part. With no ';', the whole remainder is the
            // namespace and no assembly can be present, so the assembly check below throws.
            int end = xmlNamespace.IndexOf(';');
            if (end == -1)
            {
                end = xmlNamespace.Length;
            }
            else
            {
                int start = end + 1;
                while (start < xmlNamespace.Length)
                {
                    int split = xmlNamespace.IndexOf('=', start);
                    // Each key=value pair ends at the next ';' after its '='. For
                    // "models:A.B;assembly=X", the key is "assembly" and the value is "X".
                    int nstop = split == -1 ? xmlNamespace.Length : xmlNamespace.IndexOf(';', split + 1);
                    if (nstop == -1) nstop = xmlNamespace.Length;

                    // A segment with no '=' sets split to -1, which is less than nstop, so a
                    // negative Substring length would be computed here.
                    if (split < nstop)
                    {
                        string key = xmlNamespace.Substring(start, split - start);
                        string value = xmlNamespace.Substring(split + 1, nstop - split - 1);

                        switch (key)
                        {
                            // Keys are matched exactly and case-sensitively. Unknown keys are
                            // ignored, and a repeated "assembly" key keeps the last value.
                            case "assembly":
                                assemblyName = value;
                                break;
                        }
                    }

                    // Moving past the ';' that ended the pair ends the loop once it passes the
                    // string length.
                    start = nstop + 1;
                }
            }

            // A prefixed URI must name an assembly, because the catalog lookup by assembly needs
            // one.
            if (assemblyName == null)
                throw new DataException(SR.InvalidTypeNamespaceUriMissingAssembly(xmlNamespace));

            // the following could produce and empty string, indicating the global namespace
            string clrNamespace = xmlNamespace.Substring(DataXmlConstants.ModelsUriPrefix.Length, end - DataXmlConstants.ModelsUriPrefix.Length);

            // "models:;assembly=X" yields an empty CLR namespace.
            return new DataXmlNamespaceEntry(xmlNamespace, assemblyName, clrNamespace);
        }

        #endregion // Get

        #endregion // Methods
    }
}
