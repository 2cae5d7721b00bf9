using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// Native Models DataModel migrator that works on an <see cref="XDocument"/> DOM tree.
	/// </summary>
	public abstract class DataXmlDomMigrator : IDataXmlDomMigrator
	{
		/// <summary>
		/// Creates a new instance of the migrator.
		/// </summary>
		/// <param name="typeName">Name of the type that the migrator is used for.</param>
		/// <param name="sourceVersion">Name of the source version number.</param>
		/// <param name="targetVersion">Name of the target version number.</param>
		protected DataXmlDomMigrator(string typeName, string sourceVersion, string targetVersion)
		{
			// TypeName "" acts as the wildcard for any type. SourceVersion is the registry key,
			// unique per type name, and TargetVersion "" means the latest version. These values
			// are fixed at construction because the registry relies on them.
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
		/// Abstract method that all the derived migrators have to implement. It runs the custom DOM migrator logic.
		/// </summary>
		/// <param name="source">Source model DOM tree.</param>
		/// <param name="provider">A provider, which allows accessing other model DOM trees that could help the migration (optional).</param>
		/// <returns>A migrated DOM tree.</returns>
		public abstract XDocument Migrate(XDocument source, IDataDocumentProvider provider);
	}
}
