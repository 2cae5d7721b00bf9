namespace Synetors.Models.Data
{
    using System;

    /// <summary>
    /// Maps an XML namespace to a CLR namespace of an assembly, like XmlnsDefinitionAttribute, for
    /// the data type catalog. A loader key names the <see cref="IDataTypeLoader"/>, registered with
    /// <see cref="DataTypeCatalog.RegisterLoader"/>, that loads the types of the namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DataXmlnsDefinitionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataXmlnsDefinitionAttribute"/> class.
        /// </summary>
        /// <param name="xmlNamespace">The XML namespace.</param>
        /// <param name="clrNamespace">The CLR namespace that the XML namespace maps to.</param>
        public DataXmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace)
        {
            this.XmlNamespace = xmlNamespace;
            this.ClrNamespace = clrNamespace;
        }

        /// <summary>
        /// Gets or sets the name of the assembly of the CLR namespace. When it is not set, the
        /// assembly that carries the attribute is meant.
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets the CLR namespace.
        /// </summary>
        public string ClrNamespace { get; private set; }

        /// <summary>
        /// Gets the XML namespace.
        /// </summary>
        public string XmlNamespace { get; private set; }

        /// <summary>
        /// Gets or sets the key of the type loader that loads the types of the namespace, or null
        /// to find them by reflection.
        /// </summary>
        public string LoaderKey { get; set; }
    }
}
