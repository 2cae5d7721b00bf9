using System.CodeDom.Compiler;
using Synetors.Shared;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Models.Data.Serialization
{
    /// <summary>
    /// Defines an entry in the model XML namespace table.
    /// </summary>
    /// <seealso cref="DataXmlNamespaceTable"/>
    internal class DataXmlNamespaceEntry
    {
        #region Private Members

        private readonly string _assemblyName;
        private readonly string _namespaceName;
        private readonly string _xmlNamespace;

        #endregion // Private Members

        #region Constructor

        /// <summary>
        /// Initializes a new <see cref="DataXmlNamespaceEntry"/>.
        /// </summary>
        public DataXmlNamespaceEntry(string xmlNamespace, string assemblyName, string namespaceName)
        {
            _xmlNamespace = xmlNamespace;
            _assemblyName = assemblyName;
            _namespaceName = namespaceName;
        }

        #endregion // Constructor

        #region Namespace

        /// <summary>
        /// Gets the CLR namespace in which types referred by this entry are defined.
        /// </summary>
        public string Namespace
        {
            get { return _namespaceName; }
        }

        #endregion // Namespace

        #region XmlNamespace

        /// <summary>
        /// Gets the Synetors model XML namespace associated to this entry.
        /// </summary>
        public string XmlNamespace
        {
            get { return _xmlNamespace; }
        }

        #endregion // XmlNamespace

        #region Methods

        /// <summary>
        /// Throws when the type is not found. Use the three-argument overload to get a non-throwing
        /// lookup.
        /// </summary>
        public DataType GetDataType(string typeName, DataType[] typeArguments)
        {
            return this.GetDataType(typeName, typeArguments, true);
        }

        public DataType GetDataType(string typeName, DataType[] typeArguments, bool throwExceptionIfNotFound)
        {
            // An entry with an assembly name resolves by assembly and CLR namespace. Entries built
            // from an unrecognized URI have no assembly, so the raw XML namespace string is passed
            // to the catalog as the lookup key.
            return _assemblyName != null
                ? DataTypeCatalog.GetDataType(_assemblyName, _namespaceName, typeName, typeArguments, true, throwExceptionIfNotFound)
                : DataTypeCatalog.GetDataType(_xmlNamespace, typeName, typeArguments, true, throwExceptionIfNotFound);
        }

        #endregion // Methods
    }
}
