using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Synetors.Models.Data.Serialization.Migration;
using System.Xml.Linq;
using System.Xml;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// The migration manager is used to automatically migrate models between various versions during load. You can register custom mappers based on your needs.
	/// </summary>
	/// <remarks>Each type can have multiple migrators, but a maximum of single mapper per version type. The manager will automatically detemrine the sequence of migration steps to your target version (should you request that).</remarks>
    public class DataMigrationManager
    {
		/// <summary>
		/// Keyed by type name, with AnyType ("") as the fallback key. Each entry maps a source
		/// version to exactly one migrator, and a migration path is found by following
		/// TargetVersion from step to step.
		/// </summary>
		private readonly IDictionary<string, RegistryEntry> _mappers = new Dictionary<string, RegistryEntry>();

		/// <summary>
		/// Constant that represents the last version of the current type. It is used when you're registering a migrator from your current source version to the newest one.
		/// </summary>
		public const string LastVersion = "";

		/// <summary>
		/// Constant that represents a place of an implicit migrator for any type. If there is no correspondig implicit migrator, you may also explicitly register a specific mapper for the required type name.
		/// </summary>
		public const string AnyType = "";

		/// <summary>
		/// Automatically migrates an XML to the target version.
		/// </summary>
		/// <param name="reader">The source XML that needs to be migrated.</param>
		/// <param name="provider">A provider for additional XML documents.</param>
		/// <param name="typeName">Type name of the source XML source.</param>
		/// <param name="fromVersion">Version of the source XML.</param>
		/// <returns>A stream that can be read to migrate the source version of the XML.</returns>
		public XmlReader Migrate(XmlReader reader, IDataDocumentProvider provider, string typeName, string fromVersion)
		{
			return this.Migrate(reader, provider, typeName, fromVersion, LastVersion);
		}

		/// <summary>
		/// Automatically migrates an XML to the target version.
		/// </summary>
		/// <param name="reader">The source XML that needs to be migrated.</param>
		/// <param name="provider">A provider for additional XML documents.</param>
		/// <param name="typeName">Type name of the source XML source.</param>
		/// <param name="fromVersion">Version of the source XML.</param>
		/// <param name="toVersion">Target version of the destination XML.</param>
		/// <returns>A stream that can be read to migrate the source version of the XML.</returns>
		public XmlReader Migrate(XmlReader reader, IDataDocumentProvider provider, string typeName, string fromVersion, string toVersion)
		{
			RegistryEntry entry;
			// The fallback is chosen once for the whole path. If a type-specific entry exists,
			// wildcard migrators are never consulted, even for versions that the specific entry
			// lacks.
			if (!this._mappers.TryGetValue(typeName, out entry) && !this._mappers.TryGetValue(AnyType, out entry))
			{
				throw new MigrationException(MigrationError.NoAvailableMigrationPath, SR.NoAvailableMigrationPathFromTo(fromVersion, toVersion, fromVersion));
			}

			// Invariant for the loop: exactly one of currentReader and xdoc holds the current
			// document.
			string currentVersion = fromVersion;

			XmlReader currentReader = reader;
			XDocument xdoc = null;

			while (true)
			{
				// Versions are compared as exact strings. LastVersion ("") is reached only when
				// some migrator's TargetVersion is "". The loop has no step limit, so the
				// registered versions must not form a cycle that avoids toVersion.
				if (currentVersion == toVersion)
				{
					return currentReader ?? xdoc.CreateReader(); // avoid unnecessary wrapping of an XML reader over a DOM tree
				}

				IDataXmlMigrator migrator;

				// The next step is chosen by the current version alone, and toVersion is not
				// consulted. For example, with 1→3 and 3→4 registered, migrating from 1 to 2
				// passes 3 and 4 and then throws at 4.
				if (!entry.TryGet(currentVersion, out migrator))
				{
					throw new MigrationException(MigrationError.NoAvailableMigrationPath, SR.NoAvailableMigrationPathFromTo(currentVersion, toVersion, fromVersion));
				}

				// see if we need to use a DOM structure in here or we can use the XMLReader for migration
				var domMigrator = migrator as IDataXmlDomMigrator;
				// A migrator that implements both interfaces is always run as a DOM migrator.
				if (domMigrator != null)
				{
					// create a DOM migration if we don't have the input DOM - this could happen if we used a reader-migrator before
					if (xdoc == null)
					{
						// Loading reads the source reader to its end but does not close it.
						xdoc = XDocument.Load(currentReader); // copy everything, because some of the XmlReaders could cause problems being wrapped in another XmlReader
						currentReader = null;
					}

					// Consecutive DOM steps share the tree without parsing it again. The returned
					// document may be a new instance.
					xdoc = domMigrator.Migrate(xdoc, provider);
				}
				else
				{
					// use the XDocument support for xml readers in .NET framework
					var readerMigrator = migrator as IDataXmlReaderMigrator;
					if (currentReader == null)
					{
						// Going from the tree back to a reader. Clearing xdoc keeps only one
						// representation current.
						currentReader = xdoc.CreateReader();
						xdoc = null;
					}

					// Only the two typed Register overloads reach the registry, so a migrator that
					// is not a DOM migrator is a reader migrator here.
					currentReader = readerMigrator.Migrate(currentReader, provider);
				}

				currentVersion = migrator.TargetVersion;
			}
		}

		/// <summary>
		/// Registers a migrator that works using the XmlReader apis
		/// </summary>
		/// <param name="mapper">The mapper to register.</param>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We only allow specific subtypes of the xml migrator")]
		public void Register(IDataXmlReaderMigrator mapper)
		{
			this.Register((IDataXmlMigrator)mapper);
		}

		/// <summary>
		/// Registers a migrator that works on a DOM tree with XDocuments, which can restructure the DOM of the xml and corresponds to the loaded resource (model entity)
		/// </summary>
		/// <param name="mapper">The mapper to register.</param>
		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "We only allow specific subtypes of the xml migrator")]
		public void Register(IDataXmlDomMigrator mapper)
		{
			this.Register((IDataXmlMigrator)mapper);
		}

		/// <summary>
		/// Registers a migration method as a delegate. Wrapping it under a DOM migrator.
		/// </summary>
		/// <param name="typeName">Name of the type to register the migration for.</param>
		/// <param name="fromVersion">Source version of the XML.</param>
		/// <param name="toVersion">Target version of the XML.</param>
		/// <param name="migrator">Migrator method, which can take a parsed <see cref="XDocument"/> or <see cref="XElement"/> and update it.</param>
		public void Register(string typeName, string fromVersion, string toVersion, Action<XDocument, DataMigrationServices> migrator)
		{
			this.Register(new DataXmlDomMigratorByDelegate(typeName, fromVersion, toVersion, migrator));
		}

		/// <summary>
		/// Only the typed overloads call this, which limits the registry to reader and DOM
		/// migrators.
		/// </summary>
		private void Register(IDataXmlMigrator mapper)
		{
			RegistryEntry entry;
			if (!this._mappers.TryGetValue(mapper.TypeName, out entry))
			{
				this._mappers.Add(mapper.TypeName, new RegistryEntry(mapper));
				return;
			}

			// Entry is a struct copy, but its dictionary is a shared reference, so adding through
			// the copy updates the stored entry.
			entry.Add(mapper);
		}

	#region RegistryEntry struct

	/// <summary>
	/// Only reference fields are held, so copies returned by TryGetValue still share the same
	/// migrator dictionary.
	/// </summary>
	private struct RegistryEntry
	{
		private readonly string _typeName;
		private readonly Dictionary<string, IDataXmlMigrator> _migrators;

		public RegistryEntry(IDataXmlMigrator migrator)
		{
			this._typeName = migrator.TypeName;
			this._migrators = new Dictionary<string, IDataXmlMigrator>();

			this.Add(migrator);
		}

		public void Add(IDataXmlMigrator migrator)
		{
			// A duplicate source version for the same type name throws ArgumentException.
			this._migrators.Add(migrator.SourceVersion, migrator);
		}

		public bool TryGet(string sourceVersion, out IDataXmlMigrator migrator)
		{
			return this._migrators.TryGetValue(sourceVersion, out migrator);
		}
	}

	#endregion RegistryEntry struct

	#region DataXmlDomMigratorDelegate class

	private class DataXmlDomMigratorByDelegate : DataXmlDomMigrator
	{
		private Action<XDocument, DataMigrationServices> _migrator;

		public DataXmlDomMigratorByDelegate(string typeName, string sourceVersion, string targetVersion, Action<XDocument, DataMigrationServices> migrator)
			: base(typeName, sourceVersion, targetVersion)
		{
			this._migrator = migrator;
		}

		public override XDocument Migrate(XDocument source, IDataDocumentProvider provider)
		{
			var namespaces = new Dictionary<string, XNamespace>();
			XNamespace defaultNamespace = null;
			// Only declarations on the root element are collected. Declarations made on nested
			// elements are not available through the services.
			foreach (var attribute in source.Root.Attributes().Where(a => a.IsNamespaceDeclaration))
			{
				// A default xmlns attribute has a name with no namespace, while prefixed
				// declarations are named in the xmlns namespace. None therefore marks the default
				// declaration.
				var attributeNamespace = attribute.Name.Namespace;
				var @namespace = XNamespace.Get(attribute.Value);
				// The key comes from the declared value, not the prefix. Two declarations whose
				// values reduce to the same key share one entry, and the later one is kept.
				var key = GetNamespaceKey(attribute);
				namespaces[key] = @namespace;

				if (attributeNamespace == XNamespace.None)
				{
					defaultNamespace = @namespace;
				}
			}

			// execute the migrator
			this._migrator(source, new DataMigrationServices(provider, namespaces, defaultNamespace));
			// The delegate receives the same document that is returned, so it must edit that
			// document in place.
			return source;
		}

		private static string GetNamespaceKey(XAttribute attribute)
		{
			string ns;
			var value = attribute.Value;

			// cut off the bit afterwards, which is called the component names
			int index;
			// Example: "clr-namespace:A.B;assembly=C" cuts at ";assembly=" and then after the
			// first colon, giving "A.B". A value without ":" and without ";assembly=" is returned
			// whole.
			int componentIndex = value.LastIndexOf(";assembly=", StringComparison.Ordinal);
			if (componentIndex == -1)
			{
				index = value.Length;
			}
			else
			{
				index = componentIndex;
			}

			// if it starts with family name, cut that as well
			int prefixIndex = value.IndexOf(':');
			if (prefixIndex != -1)
			{
				ns = value.Substring(prefixIndex + 1, index - prefixIndex - 1);
			}
			else
			{
				ns = value.Substring(0, index);
			}

			return ns;
		}
	}

	#endregion DataXmlDomMigratorDelegate class
	}
}
