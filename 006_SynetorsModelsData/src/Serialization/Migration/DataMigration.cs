using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// Provides methods for model data migration.
	/// </summary>
	public static class DataMigration
	{
		/// <summary>
		/// One manager is shared by every static method for the life of the process. Registration
		/// writes to plain dictionaries, so finish registering before migrations run on several
		/// threads.
		/// </summary>
		private static readonly DataMigrationManager _Manager = new DataMigrationManager();

		/// <summary>
		/// Gets the migration manager that the static methods of DataMigration class are using.
		/// </summary>
		public static DataMigrationManager DefaultManager
		{
			get
			{
				return _Manager;
			}
		}

		/// <summary>
		/// Registers the specified migrator to the <see cref="DefaultManager"/>.
		/// </summary>
		/// <param name="migrator">Migrator to register. You can inherit the <see cref="DataXmlDomMigrator"/> class and override the <see cref="DataXmlDomMigrator.Migrate"/> method if you need to perform migrations that are simpler to perform by using a mutable DOM tree structure (i.e. modifying the structure of the updated model entity). If you only need to update the properties of the entity, you can inherit the <see cref="DataXmlReaderMigrator"/> class, which will be faster for large documents.</param>
		/// <remarks>For each pair of consequtive versions (i.e. 1 ==&gt; 2, 2 ==&gt; 4, but not 1 ==&gt; 3), you need to register a separate migrator. See <see cref="IDataXmlDomMigrator.SourceVersion"/> and <see cref="IDataXmlDomMigrator.TargetVersion"/> properties to get more information.
		/// 
		/// <para/>You can specify a wildcard in the <see cref="IDataXmlDomMigrator.TypeName"/> property of the specified migrator, so that any type will be migrated by that migrator, as long as no more specific migrator is registered. To specify a wildcard, use the empty string.
		/// <para/>Also, if you want to specify the newest version for the target version of a migration, use the empty string as well.</remarks>
		public static void Register(IDataXmlDomMigrator migrator)
		{
			// The registry keeps one migrator per type name and source version. Registering a
			// second one with the same pair throws ArgumentException from the underlying
			// dictionary.
			_Manager.Register(migrator);
		}

		/// <summary>
		/// Registers the specified migrator to the <see cref="DefaultManager"/>.
		/// </summary>
		/// <param name="migrator">Migrator to register. The migrator is used to transform the XML document and can only modify the data of individual model entities. If you need to modify the hierarchy of the model entities, use the other overloads that uses a DOM model for the document. Performance: since the XML reader migrator is not working on the entire document but parts of the document, it runs significantly faster for large documents (especially those with many elements).</param>
		/// <remarks>For each pair of consequtive versions (i.e. 1 ==&gt; 2, 2 ==&gt; 4, but not 1 ==&gt; 3), you need to register a separate migrator. See <see cref="IDataXmlReaderMigrator.SourceVersion"/> and <see cref="IDataXmlReaderMigrator.TargetVersion"/> properties to get more information.
		/// 
		/// <para/>You can specify a wildcard in the <see cref="IDataXmlReaderMigrator.TypeName"/> property of the specified migrator, so that any type will be migrated by that migrator, as long as no more specific migrator is registered. To specify a wildcard, use the empty string.
		/// <para/>You can also select a wildcard for the target version (for all <see cref="IDataXmlReaderMigrator.SourceVersion"/> properties), to specify a wildcard, use the empty string.</remarks>
		public static void Register(IDataXmlReaderMigrator migrator)
		{
			_Manager.Register(migrator);
		}

		/// <summary>
		/// Registers the specified migrator to the <see cref="DefaultManager"/>.
		/// </summary>
		/// <param name="typeName">Name of the type to register the migration for.</param>
		/// <param name="fromVersion">The source version number.</param>
		/// <param name="toVersion">The target version number.</param>
		/// <param name="migrator">Delegate method that will be used to migrate the data.</param>
		/// <remarks>For each pair of consequtive versions (i.e. 1 ==&gt; 2, 2 ==&gt; 4, but not 1 ==&gt; 3), you need to register a separate migrator. 
		/// <para/>You can specify a wildcard for the type name (<paramref name="typeName"/> parameter), by specifying the empty string. In this case the migration will be applied for all types, unless they override it.
		/// <para/>Also, if you want to specify the newest version for the target version of a migration, use the empty string as well.</remarks>
		public static void Register(string typeName, string fromVersion, string toVersion, Action<XDocument, DataMigrationServices> migrator)
		{
			// The delegate is wrapped in a DOM migrator, so this step always loads the document
			// into an XDocument. Namespace declarations on the root element are collected before
			// the delegate runs.
			_Manager.Register(typeName, fromVersion, toVersion, migrator);
		}

		/// <summary>
		/// Migrates an XML of the specified type, version and format to the target version using the <see cref="DefaultManager"/>.
		/// </summary>
		/// <param name="reader">XML reader of the input model document.</param>
		/// <param name="provider">Provider that will be used to load additional documents from the API.</param>
		/// <param name="typeName">Name of the type that the XML corresponds to.</param>
		/// <param name="fromVersion">Version of the XML to use as the source.</param>
		/// <param name="toVersion">Version of the XML to migrate to. Use the empty string to migrate to the latest version.</param>
		/// <returns>A new reader (created from the original reader unless the original reader doesn't support XML migration) that can be used to read the migrated XML of the specified version. If the migrator used the untyped XML migration DOM, a new XML reader is created based on that document.</returns>
		public static XmlReader Migrate(XmlReader reader, IDataDocumentProvider provider, string typeName, string fromVersion, string toVersion)
		{
			// A type name with no entry, and no wildcard entry, throws MigrationException even
			// when fromVersion equals toVersion. Any registration for the type, including one for
			// unrelated versions, lets equal versions return the reader unchanged.
			return _Manager.Migrate(reader, provider, typeName, fromVersion, toVersion);
		}

		/// <summary>
		/// Migrates an XML of the specified type, version and format to the target version using the <see cref="DefaultManager"/>.
		/// </summary>
		/// <param name="source">Stream that holds the input model document.</param>
		/// <param name="provider">Provider that will be used to load additional documents from the API.</param>
		/// <param name="typeName">Name of the type that the XML corresponds to.</param>
		/// <param name="fromVersion">Version of the XML to use as the source.</param>
		/// <param name="toVersion">Version of the XML to migrate to. Use the empty string to migrate to the latest version.</param>
		/// <returns>A new reader that can be used to read the migrated XML of the specified version. The migrator can always create a new XML reader in migration.</returns>
		public static XmlReader Migrate(System.IO.Stream source, IDataDocumentProvider provider, string typeName, string fromVersion, string toVersion)
		{
			// The created reader is handed on and may be returned itself. This method closes
			// neither the reader nor the stream, so the caller owns both until reading has
			// finished.
			return Migrate(XmlReader.Create(source), provider, typeName, fromVersion, toVersion);
		}
	}
}
