using System.IO;
using System.Text;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Serializes data object instances as XML.
	/// </summary>
	public static partial class DataXmlWriter
	{
		/// <summary>
		/// Shared default settings, used whenever a caller passes null.
		/// </summary>
		private static readonly DataXmlWriterSettings _DefaultSettings = new DataXmlWriterSettings();

		/// <summary>
		/// Serializes a data object instance as XML to the specified file.
		/// </summary>
		/// <param name="obj">The data object instance to serialize.</param>
		/// <param name="fileName">The path of the file serialized data is written to.</param>
		/// <param name="settings">Optional settings that customize serialization.</param>
		public static void Save(DataObject obj, string fileName, DataXmlWriterSettings settings = null)
		{
			using (StreamWriter writer = new StreamWriter(fileName))
				Save(obj, writer, settings);
		}

		/// <summary>
		/// Serializes a data object instances as XML to the specified <see cref="TextWriter"/>.
		/// </summary>
		/// <param name="obj">The data object instance to serialize.</param>
		/// <param name="output">The <see cref="TextWriter"/> serialized data is written to.</param>
		/// <param name="settings">Optional settings that customize serialization.</param>
		public static void Save(DataObject obj, TextWriter output, DataXmlWriterSettings settings = null)
		{
			// The whole document is built in memory first, because namespace declarations and Uids
			// are inserted after the body is written.
			output.Write(SaveToString(obj, settings));
		}

		/// <summary>
		/// Serializes a data object instances as a XML string.
		/// </summary>
		/// <param name="obj">The data object instance to serialize.</param>
		/// <param name="settings">Optional settings that customize serialization.</param>
		public static string SaveToString(DataObject obj, DataXmlWriterSettings settings = null)
		{
			if (settings == null)
				settings = _DefaultSettings;

			using (Writer writer = new Writer(settings))
			{
				if (settings.CustomWriter != null)
					settings.CustomWriter.BeginDocument(obj);

				// The order is fixed: the start sets the default namespace, the object write
				// builds the body, and the end inserts the xmlns declarations that the body
				// needed.
				writer.WriteStartDocument(obj);
				writer.WriteObject(obj, null, true);
				writer.WriteEndDocument();

				if (settings.CustomWriter != null)
					settings.CustomWriter.EndDocument(obj);

				return writer.GetString();
			}
		}
	}
}
