using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// Provides services that the developers can use in custom migrators. The data migration provides you the services to make in an easier way to select specific namespace declarations and use the default model management call (that uses the default provider) if necessary.
	/// </summary>
	public class DataMigrationServices : IDataDocumentProvider
	{
		private readonly IDataDocumentProvider _provider;
		private readonly Dictionary<string, XNamespace> _namespaces;
		/// <summary>
		/// Null when the root element declares no default namespace.
		/// </summary>
		private readonly XNamespace _defaultNamespace;

		/// <summary>
		/// Creates a new instance of the Models Data DataMigrationServices instance.
		/// </summary>
		public DataMigrationServices(IDataDocumentProvider provider, Dictionary<string, XNamespace> namespaces, XNamespace defaultNamespace)
		{
			this._provider = provider;
			// The dictionary is kept by reference, not copied.
			this._namespaces = namespaces;
			this._defaultNamespace = defaultNamespace;
		}

		/// <summary>
		/// Gets the default namespace that the DOM uses (namespace without a prefix).
		/// </summary>
		public XNamespace DefaultNamespace
		{
			get
			{
				return this._defaultNamespace;
			}
		}

		/// <summary>
		/// Gets a namespace based on its familiar name (prefix)
		/// </summary>
		/// <param name="namespaceName">The name of the namespace.</param>
		/// <returns>An XNamespace instance.</returns>
		public XNamespace this[string namespaceName]
		{
			get
			{
				// The keys are the trimmed declaration values built by the delegate migrator. An
				// unknown name throws KeyNotFoundException.
				return this._namespaces[namespaceName];
			}
		}

		/// <summary>
		/// Gets the content of a document from the Models API.
		/// </summary>
		/// <param name="id">The GUID of the document</param>
		/// <param name="version">Version of the model entity</param>
		/// <returns>The stream with the content of the document. Use the Migrate() method if you need to migrate the XML first.</returns>
		public Stream GetDocument(Guid id, string version)
		{
			// The stream is returned as the provider delivers it, without any migration applied.
			return this._provider.GetDocument(id, version);
		}
	}
}
