using System;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Settings that customize how <see cref="DataXmlWriter"/> serializes data objects.
	/// </summary>
	public class DataXmlWriterSettings
	{
		/// <summary>
		/// Initializes a new instance that writes the <see cref="DataXmlFormat.ModelsXml"/> format
		/// with object ids included.
		/// </summary>
		public DataXmlWriterSettings()
		{
			// References to objects of external documents can only be resolved through their
			// uuids, so ids are written unless a caller turns them off.
			this.IncludeId = true;
		}

		/// <summary>
		/// Gets or sets the serializer that supplies binding expressions (ModelsXml only), or null
		/// to write none.
		/// </summary>
		public IDataBindingsSerializer BindingsSerializer { get; set; }

		/// <summary>
		/// Gets or sets a writer that is told about each document and object written and may
		/// change the values to write, or null.
		/// </summary>
		public IDataCustomWriter CustomWriter { get; set; }

		/// <summary>
		/// Gets or sets documents whose objects are written as references instead of inline, or
		/// null.
		/// </summary>
		public DataDocument[] ExternalDocuments { get; set; }

		/// <summary>
		/// Gets or sets the XML format of the output.
		/// </summary>
		public DataXmlFormat Format { get; set; }

		/// <summary>
		/// Gets or sets whether every written object gets a uuid if it has none.
		/// </summary>
		public bool GenerateId { get; set; }

		/// <summary>
		/// Gets or sets whether object uuids are written and used for references. When false,
		/// references use ids local to the document.
		/// </summary>
		public bool IncludeId { get; set; }

		/// <summary>
		/// Gets or sets whether elements are written on separate, indented lines.
		/// </summary>
		public bool Indented { get; set; }

		/// <summary>
		/// Gets or sets the listener told about each reference written, or null.
		/// </summary>
		public IDataReferenceListener ReferenceListener { get; set; }

		/// <summary>
		/// Gets or sets a function that decides which objects are written as references, or null.
		/// </summary>
		public Func<DataObject, bool> WriteAsReference { get; set; }
	}
}
