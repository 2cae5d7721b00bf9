using System;
using System.Xml;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// Native Models DataModel migrator that works on an <see cref="XmlReader"/> reader.
	/// </summary>
	public abstract class DataXmlReaderMigrator : IDataXmlReaderMigrator
	{
		/// <summary>
		/// Creates a new instance of the migrator.
		/// </summary>
		/// <param name="typeName">Name of the type that the migrator is used for.</param>
		/// <param name="sourceVersion">Name of the source version number.</param>
		/// <param name="targetVersion">Name of the target version number.</param>
		protected DataXmlReaderMigrator(string typeName, string sourceVersion, string targetVersion)
		{
			// TypeName "" acts as the wildcard for any type, and TargetVersion "" means the latest
			// version. If the previous step worked on a DOM tree, the source reader is created
			// over that tree. The returned reader may be the source reader itself.
			this.TypeName = typeName;
			this.SourceVersion = sourceVersion;
			this.TargetVersion = targetVersion;
		}

		/// <summary>
		/// Source version number.
		/// </summary>
		public string SourceVersion { get; private set; }

		/// <summary>
		/// Target version number.
		/// </summary>
		public string TargetVersion { get; private set; }

		/// <summary>
		/// Type name the migrator is used for.
		/// </summary>
		public string TypeName { get; private set; }

		/// <summary>
		/// Abstract method that all the derived migrators have to implement. It runs the custom reader migrator logic.
		/// </summary>
		/// <param name="source">The source XML reader that allows forward-only reading of the XML.</param>
		/// <param name="provider">A provider, which allows accessing other model DOM trees that could help the migration (optional).</param>
		/// <returns>A migrated XML reader.</returns>
		public abstract XmlReader Migrate(XmlReader source, IDataDocumentProvider provider);
	}
}
