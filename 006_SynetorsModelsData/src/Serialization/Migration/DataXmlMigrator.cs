using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// Base interface for all the migrators during deserialization.
	/// </summary>
	public interface IDataXmlMigrator
	{
		/// <summary>
		/// Gets the source version of the migration.
		/// </summary>
		string SourceVersion { get; }

		/// <summary>
		/// Gets the target version of the migration.
		/// </summary>
		string TargetVersion { get; }

		/// <summary>
		/// Gets a type name during which the migrator is used.
		/// </summary>
		string TypeName { get; }
	}

	/// <summary>
	/// A migrator that runs on XmlReader readers - should be faster.
	/// </summary>
	/// <remarks>You need to implement the <see cref="Migrate"/> method when you derive from this interface.</remarks>
	public interface IDataXmlReaderMigrator : IDataXmlMigrator
	{
		/// <summary>
		/// Migrates the specified XML file based on by using a reader.
		/// </summary>
		/// <param name="source">A simple read-only reader, which you can use to read the XML.</param>
		/// <param name="provider">Information provider that can be used to load more documents if needed.</param>
		/// <returns>A migrated XML reader (which can also be the same reader).</returns>
		XmlReader Migrate(XmlReader source, IDataDocumentProvider provider);
	}

	/// <summary>
	/// Migrator that uses a DOM document.
	/// </summary>
	/// <remarks>You need to implement the <see cref="Migrate"/> method when you derive from this interface.</remarks>
	public interface IDataXmlDomMigrator : IDataXmlMigrator
	{
		/// <summary>
		/// Migrates the specified XML file based on a DOM.
		/// </summary>
		/// <param name="source">Input XDocument.</param>
		/// <param name="provider">Provider that can be used to migrate other documents.</param>
		/// <returns>The changed document.</returns>
		XDocument Migrate(XDocument source, IDataDocumentProvider provider);
	}
}
