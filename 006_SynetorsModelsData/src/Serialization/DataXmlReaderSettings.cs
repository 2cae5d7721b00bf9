using Synetors.Models.Data.Serialization.Migration;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Settings that customize how <see cref="DataXmlReader"/> deserializes data objects.
	/// </summary>
	public class DataXmlReaderSettings
	{
		/// <summary>
		/// Initializes a new instance that reads the <see cref="DataXmlFormat.ModelsXml"/> format.
		/// </summary>
		public DataXmlReaderSettings()
			: this(DataXmlFormat.ModelsXml)
		{
		}

		/// <summary>
		/// Initializes a new instance that reads the specified format.
		/// </summary>
		/// <param name="format">The XML format of the input.</param>
		public DataXmlReaderSettings(DataXmlFormat format)
		{
			this.Format = format;
		}

		/// <summary>
		/// Gets or sets the serializer that reads binding expressions (ModelsXml only), or null to
		/// read none.
		/// </summary>
		public IDataBindingsSerializer BindingsSerializer { get; set; }

		/// <summary>
		/// Gets or sets a reader that receives the values instead of setting them on the objects,
		/// or null.
		/// </summary>
		public IDataCustomReader CustomReader { get; set; }

		/// <summary>
		/// Gets or sets the provider of documents that migrators may need, or null.
		/// </summary>
		public IDataDocumentProvider DocumentProvider { get; set; }

		/// <summary>
		/// Gets or sets documents whose objects may be referenced by id, and which replace read
		/// objects that have the same id; or null.
		/// </summary>
		public DataDocument[] ExternalDocuments { get; set; }

		/// <summary>
		/// Gets or sets whether the root is checked for migration even without a version
		/// processing instruction.
		/// </summary>
		public bool ForceMigrationCheck { get; set; }

		/// <summary>
		/// Gets or sets the XML format of the input.
		/// </summary>
		public DataXmlFormat Format { get; set; }

		/// <summary>
		/// Gets or sets the migration manager, or null to use <see cref="DataMigration.DefaultManager"/>.
		/// </summary>
		public DataMigrationManager MigrationManager { get; set; }

		/// <summary>
		/// Gets or sets the collector that resolves references to objects that are not read yet,
		/// or null.
		/// </summary>
		public IDataReferenceCollector ReferenceCollector { get; set; }
	}
}
