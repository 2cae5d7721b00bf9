/*
 * Deserializes data objects from XML written in either the ModelsXml or the Xaml format. Every
 * public load or update call funnels into LoadInternal, which wraps an XmlReader in a Reader. The
 * Reader first reads a Synetors.Models processing instruction and the root's namespace prefixes.
 * ReadObject then maps elements to data types, attributes and property elements to properties, and
 * other children to a content property, recursing for nested objects. Settings hooks run around
 * each object; they can redirect assignments, receive binding expressions, defer unresolved GUID
 * references or supply objects from external documents. In update mode existing objects are
 * reused, and properties the XML omits are reset to their defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Provides methods to deserialize data objects from the XML format.
	/// </summary>
	public static class DataXmlReader
	{
		/// <summary>
		/// Deserializes an object of type T from a file.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized object. If the type of the deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="fileName">The name of the file to load the object from.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		/// <returns>The deserialized object.</returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter",
			Justification = "In this case is preferred to indicate the type explicitly to avoid errors.")]
		public static T Load<T>(string fileName, DataXmlReaderSettings settings = null)
			where T : class
		{
			// The whole object is read before the using block ends and disposes the file reader.
			using (var input = new StreamReader(fileName))
			{
				return Load<T>(input, settings);
			}
		}

		/// <summary>
		/// Deserializes an object of type T from a text stream.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized object. If the type of the deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="input">The <see cref="System.IO.TextReader" /> object to read the object from.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		/// <returns>The deserialized object.</returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter",
			Justification = "In this case is preferred to indicate the type explicitly to avoid errors.")]
		public static T Load<T>(TextReader input, DataXmlReaderSettings settings = null)
			where T : class
		{
			// default(T) is null for a class type, so LoadInternal creates new objects rather than
			// updating one; Update passes a real object through the same path.
			return LoadInternal(default(T), input, settings);
		}

		/// <summary>
		/// Deserializes an object of type T from a string.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized object. If the type of the deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="content">The string whose contents represent the serialized object to load.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		/// <returns>The deserialized object.</returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter",
			Justification = "In this case is preferred to indicate the type explicitly to avoid errors.")]
		public static T LoadFromString<T>(string content, DataXmlReaderSettings settings = null)
			where T : class
		{
			// StringReader's constructor throws on null content, unlike LoadObjectsFromString,
			// which yields nothing for null or empty input.
			using (var input = new StringReader(content))
			{
				return Load<T>(input, settings);
			}
		}

		/// <summary>
		/// Returns an <see cref="IEnumerable&lt;T&gt;"/> object that allows enumerating multiple T objects serialized in the specified stream.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized objects. If the type of a deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="content">The string whose contents represent the serialized object to load.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		/// <returns>An <see cref="IEnumerable&lt;T&gt;"/> object that allows enumerating deserialized objects;</returns>
		public static IEnumerable<T> LoadObjectsFromString<T>(string content, DataXmlReaderSettings settings = null)
			where T : class
		{
			// Because the method is an iterator, this check and all reading run only when
			// enumeration starts. The StringReader and Reader stay open until the enumeration ends
			// or is disposed.
			if (string.IsNullOrEmpty(content))
			{
				yield break;
			}

			using (var input = new StringReader(content))
			{
				if (settings == null)
				{
					settings = _DefaultSettings;
				}

				// updateObject is false, so every object in the stream is created fresh. The
				// fragment conformance set by Reader's TextReader constructor lets the content
				// hold several top-level elements in a row. The version and prefix tables come
				// only from the first of them, because the constructor reads them once.
				using (var reader = new Reader(input, settings, false))
				{
					// When T names a proxy type, a root element whose name matches the proxy is
					// read as that proxy. Migration is also skipped, because ReadObject migrates
					// only when no proxy is expected.
					DataType expectedProxy = GetExpectedProxy<T>();

					object obj;
					for (; ; )
					{
						// Begin and end notifications bracket each object, so a custom reader and
						// bindings serializer see one read cycle per yielded item.
						NotifyBeginRead(settings);

						// ReadObject returns false once no further element is found, which ends
						// the sequence.
						if (!reader.ReadObject(null, expectedProxy, out obj))
						{
							break;
						}

						var objT = obj as T;
						if (objT == null)
						{
							throw new ArgumentException(SR.InvalidReadObjectType(obj.GetType().FullName, typeof(T).FullName));
						}

						// The end notification comes before the yield, so the hooks finish their
						// work before the caller sees the object.
						NotifyEndRead(settings, objT);
						yield return objT;
					}
				}
			}
		}

		/// <summary>
		/// Deserializes an object from a string. The specified object is updated with the contents of the string.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized object. If the type of the deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="obj">The object to update.</param>
		/// <param name="content">The string whose contents represent the serialized object used to update the specified object.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		public static void UpdateFromString<T>(T obj, string content, DataXmlReaderSettings settings = null)
			where T : DataObject
		{
			using (var input = new StringReader(content))
			{
				Update(obj, input, settings);
			}
		}

		/// <summary>
		/// Deserializes an object from a stream. The specified object is updated with the contents of the stream.
		/// </summary>
		/// <typeparam name="T">The expected type of the deserialized object. If the type of the deserialized object doesn't match, an exception is raised.</typeparam>
		/// <param name="obj">The object to update.</param>
		/// <param name="input">The <see cref="System.IO.TextReader" /> object to read the object from.</param>
		/// <param name="settings">A <see cref="DataXmlReaderSettings" /> object that allows customizing the deserialization behaviour.</param>
		public static void Update<T>(T obj, TextReader input, DataXmlReaderSettings settings = null)
			where T : DataObject
		{
			// Passing the existing object puts the Reader in update mode: matching child objects
			// are reused, and properties absent from the XML are reset to their defaults.
			LoadInternal(obj, input, settings);
		}

		private static T LoadInternal<T>(T objectToUpdate, TextReader input, DataXmlReaderSettings settings)
			where T : class
		{
			// Fragment conformance lets the input hold several top-level elements rather than
			// exactly one document root.
			var readerSettings = new XmlReaderSettings
			{
				ConformanceLevel = ConformanceLevel.Fragment,
			};

			return LoadInternal(objectToUpdate, XmlReader.Create(input, readerSettings), settings);
		}

		private static T LoadInternal<T>(T objectToUpdate, XmlReader input, DataXmlReaderSettings settings)
			where T : class
		{
			if (settings == null)
			{
				settings = _DefaultSettings;
			}

			// updateObject is true only when an object to update was passed. That flag turns on
			// both the tracking of read properties and the reuse of existing children.
			using (var reader = new Reader(input, settings, objectToUpdate != null))
			{
				NotifyBeginRead(settings);

				object result;
				// Load passes null as the object to update, which makes the root element create a
				// new object.
				if (!reader.ReadObject(objectToUpdate as DataObject, GetExpectedProxy<T>(), out result))
				{
					// An input with no element at all is an error for single-object loads, whereas
					// LoadObjectsFromString treats it as an empty sequence.
					throw new ArgumentException(SR.NoObjectToRead);
				}

				T objT;
				// A null result is returned as null without a type check. This happens, for
				// example, when a root Object reference can't be resolved.
				if (result == null)
				{
					objT = null;
				}
				else
				{
					objT = result as T;
					if (objT == null)
					{
						throw new ArgumentException(SR.InvalidReadObjectType(result.GetType().FullName, typeof(T).FullName));
					}
				}

				NotifyEndRead(settings, objT);

				return objT;
			}
		}

		/// <summary>
		/// Default settings shared by every call that passes null settings.
		/// </summary>
		private static readonly DataXmlReaderSettings _DefaultSettings = new DataXmlReaderSettings();

		/// <summary>
		/// The bindings serializer is told a read begins only in ModelsXml format, the same
		/// condition ReadBindings uses before passing binding expressions to it.
		/// </summary>
		private static void NotifyBeginRead(DataXmlReaderSettings settings)
		{
			if (settings.CustomReader != null)
			{
				settings.CustomReader.BeginRead();
			}

			if (settings.BindingsSerializer != null &&
				settings.Format == DataXmlFormat.ModelsXml)
			{
				settings.BindingsSerializer.BeginRead();
			}
		}

		/// <summary>
		/// objT reaches the custom reader only after the whole element tree has been read.
		/// </summary>
		private static void NotifyEndRead<T>(DataXmlReaderSettings settings, T objT)
		{
			if (settings.CustomReader != null)
			{
				settings.CustomReader.EndRead(objT);
			}

			if (settings.BindingsSerializer != null)
			{
				settings.BindingsSerializer.EndRead();
			}
		}

		/// <summary>
		/// Proxy detection goes by the type name alone. Any T whose name ends in "Proxy", in any
		/// letter case (for example OrderProxy), is looked up in the proxy catalog. Other types
		/// give null, and the element name then decides the type.
		/// </summary>
		private static DataType GetExpectedProxy<T>()
		{
			DataType expectedProxy = null;
			Type type = typeof(T);
			if (type.Name.EndsWith("Proxy", StringComparison.OrdinalIgnoreCase))
			{
				expectedProxy = DataTypeCatalog.GetProxyDataType(typeof(T));
			}

			return expectedProxy;
		}

		/// <summary>
		/// Holds the state of one read pass over an XmlReader: the format, namespace resolution
		/// tables, a one-entry type cache, maps from ids to objects already read, and, in update
		/// mode, the list of properties read so far. It also serves serializers as their
		/// IDataSerializationContext, resolving prefixes and type names against the document being
		/// read.
		/// </summary>
		private class Reader : IDisposable, IDataSerializationContext
		{
			public Reader(TextReader input, DataXmlReaderSettings settings, bool updateObject)
				: this(XmlReader.Create(input, new XmlReaderSettings
					{
						ConformanceLevel = ConformanceLevel.Fragment,
					}), settings, updateObject)
			{
			}

			/// <summary>
			/// The constructor consumes the leading nodes. ReadVersion reads up to the first
			/// element, and ReadPrefixByNamespaceTable collects that element's namespace
			/// declarations, so the reader is left on the root element or at the end of input.
			/// </summary>
			public Reader(XmlReader reader, DataXmlReaderSettings settings, bool updateObject)
			{
				_reader = reader;
				_settings = settings;
				_format = settings.Format;
				_namespaceTable = new DataXmlNamespaceTable();
				_prefixByNamespace = new Dictionary<string, string>();

				_updateObject = updateObject;
				if (updateObject)
				{
					// In update mode, each property read is added to this list. The reset writer
					// shares the same list so it can find the properties the XML didn't mention.
					_objectPropertiesRead = new List<DataProperty>();
					_notReadPropertiesResetWriter = new NotReadPropertiesResetWriter(_objectPropertiesRead);
				}

				ReadVersion();
				ReadPrefixByNamespaceTable();
			}

			private readonly DataXmlFormat _format;
			private readonly DataXmlNamespaceTable _namespaceTable;
			private readonly DataXmlReaderSettings _settings;
			private readonly bool _updateObject;
			private readonly List<DataProperty> _objectPropertiesRead;
			private readonly NotReadPropertiesResetWriter _notReadPropertiesResetWriter;
			private XmlReader _reader;
			/// <summary>
			/// Single-entry cache of the last element type resolved, keyed by name, namespace URI
			/// and type-arguments string, so runs of sibling elements of one type skip the catalog
			/// lookup.
			/// </summary>
			private DataType _lastType;
			private string _lastTypeNamespaceUri;
			private string _lastTypeTypeArguments;
			/// <summary>
			/// These maps are created on first use by ReadAttributes. One holds objects with GUID
			/// Uids and the other holds those with local "$" ids; references resolve against them.
			/// </summary>
			private Dictionary<Guid, DataObject> _readObjectsById;
			private Dictionary<string, DataObject> _readObjectsByLocalId;
			private Dictionary<string, string> _prefixByNamespace;
			/// <summary>
			/// Set from the Synetors.Models processing instruction before the root element, if
			/// there is one. A non-null version triggers the migration check on the root.
			/// </summary>
			private string _modelVersion;
			private string _modelName;

			/// <summary>
			/// Public entry for top-level reads. A root that is a format-namespace Object element
			/// yields only a reference id, which is resolved here against the objects read so far.
			/// If it can't be resolved, obj stays null.
			/// </summary>
			public bool ReadObject(DataObject objectToUpdate, DataType expectedProxy, out object obj)
			{
				string refId;
				bool result = ReadObject(null, objectToUpdate, expectedProxy, out obj, out refId);

				if (result && obj == null && !string.IsNullOrEmpty(refId))
				{
					obj = GetReferencedObject(refId);
				}

				return result;
			}

			#region IDisposable Members

			/// <summary>
			/// Disposes the current XmlReader, which after a migration is the reader returned by
			/// the migration manager.
			/// </summary>
			void IDisposable.Dispose()
			{
				IDisposable disposable = _reader;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			#endregion

			/// <summary>
			/// Serializers call this to learn which prefix the root element declared for a type's
			/// XML namespace. A namespace declared only on an inner element is not in the table, so
			/// asking for it throws.
			/// </summary>
			string IDataSerializationContext.GetPrefix(DataType type)
			{
				string ns = DataTypeCatalog.GetXmlNamespace(type.AssemblyName, type.Namespace);
				string prefix;
				if (_prefixByNamespace.TryGetValue(ns, out prefix))
				{
					return prefix;
				}

				throw new ArgumentException(SR.XmlNamespaceNotDefinedInCurrentXmlDocument(ns));
			}

			/// <summary>
			/// Resolves a qualified type name written in a value. Example: "p:List&lt;p:Item&gt;"
			/// splits at the first colon into prefix "p" and "List&lt;p:Item&gt;", then at the
			/// '&lt;' into "List" with arguments "p:Item", which ReadTypeArguments resolves. An
			/// unprefixed name uses the default namespace in scope at the reader's current node.
			/// </summary>
			DataType IDataSerializationContext.GetType(string typeName)
			{
				string namespaceUri;

				int index = typeName.IndexOf(':');
				// A colon at the very end is not treated as a prefix separator, so the whole
				// string stays the name.
				if (index != -1 && index < typeName.Length - 1)
				{
					namespaceUri = _reader.LookupNamespace(typeName.Substring(0, index));
					typeName = typeName.Substring(index + 1);
				}
				else
				{
					namespaceUri = _reader.LookupNamespace(string.Empty);
				}

				DataType[] typeArguments = DataType.EmptyTypes;

				int index2 = typeName.IndexOf('<');
				// Type arguments are split off only when the name also ends with '>'; otherwise
				// '<' stays part of the name.
				if (index2 != -1 &&
					index2 < typeName.Length - 1 &&
					typeName[typeName.Length - 1] == '>')
				{
					string typeArgumentsStr = typeName.Substring(index2 + 1, typeName.Length - index2 - 2);
					typeName = typeName.Substring(0, index2);
					typeArguments = ReadTypeArguments(typeArgumentsStr);
				}

				return DataTypeCatalog.GetDataType(namespaceUri, typeName, typeArguments, true, true);
			}

			/// <summary>
			/// Pulls attribute="value" out of processing-instruction text by plain search. Example:
			/// for 'name="Sample" version="X"' and attribute "name", the search finds 'name="',
			/// starts after it and stops at the next quote, giving "Sample". A missing attribute or
			/// a missing closing quote gives null.
			/// </summary>
			private static string GetProcessingInstructionAttribute(string value, string attribute)
			{
				string attValue = attribute + "=\"";
				int index = value.IndexOf(attValue, StringComparison.Ordinal);
				if (index != -1)
				{
					index += attValue.Length;
					int index2 = value.IndexOf('"', index);
					if (index2 != -1)
					{
						return value.Substring(index, index2 - index);
					}
				}

				return null;
			}

			/// <summary>
			/// TypeArguments is read from the format's own namespace, not from the element's
			/// namespace.
			/// </summary>
			private static string ReadTypeArgumentsAttribute(XmlReader reader, DataXmlFormat format)
			{
				return reader.GetAttribute("TypeArguments", DataXmlConstants.GetFormatNamespace(format));
			}

			/// <summary>
			/// The content property comes from the type's serialization metadata. A type without
			/// one can't take text or content elements, so reading such content for it throws.
			/// </summary>
			private static DataProperty GetContentProperty(DataType type, SerializationMetadata serializationMetadata)
			{
				if (serializationMetadata != null && !string.IsNullOrEmpty(serializationMetadata.Content))
				{
					return type.GetProperty(serializationMetadata.Content, true, true);
				}

				throw new DataException(SR.DataTypeDoesntHaveAContentProperty(type.FullName));
			}

			/// <summary>
			/// Converts each bare "\n" to "\r\n" and leaves existing "\r\n" pairs alone. Example:
			/// "a\nb" copies "a", appends '\r', then continues copying from the '\n', giving
			/// "a\r\nb". A value with no '\n' is returned as the same instance.
			/// </summary>
			private static string RestoreNewLines(string value)
			{
				int newLinePos = -1;
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (ch == '\n')
					{
						newLinePos = i;
						break;
					}
				}

				if (newLinePos == -1)
				{
					return value;
				}

				// The builder starts with the text before the first newline; the capacity argument
				// only sizes its buffer.
				StringBuilder sb = new StringBuilder(value, 0, newLinePos, value.Length - 1);
				int nonNewLineStartIndex = newLinePos;
				for (int i = newLinePos; i < value.Length; i++)
				{
					char ch = value[i];
					if (ch == '\n')
					{
						if (i == 0 || value[i - 1] != '\r')
						{
							if (nonNewLineStartIndex < i)
							{
								sb.Append(value, nonNewLineStartIndex, i - nonNewLineStartIndex);
							}
							sb.Append('\r');
							// The segment start is set to the '\n' itself, so the next copy
							// includes it right after the inserted '\r'.
							nonNewLineStartIndex = i;
						}
					}
				}

				if (nonNewLineStartIndex < value.Length)
				{
					sb.Append(value, nonNewLineStartIndex, value.Length - nonNewLineStartIndex);
				}

				return sb.ToString();
			}

			/// <summary>
			/// Removes each backslash and keeps the character after it. Example: "a\,b" becomes
			/// "a,b", and "a\\b" becomes "a\b". A trailing lone backslash is dropped. Values
			/// without a backslash are returned unchanged.
			/// </summary>
			private static string Unescape(string value)
			{
				int backslashPos = -1;
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (ch == '\\')
					{
						backslashPos = i;
						break;
					}
				}

				if (backslashPos == -1)
				{
					return value;
				}

				StringBuilder sb = new StringBuilder(value, 0, backslashPos, value.Length - 1);
				int nonBackslashStartIndex = backslashPos;
				for (int i = backslashPos; i < value.Length; i++)
				{
					char ch = value[i];
					if (ch == '\\')
					{
						if (nonBackslashStartIndex < i)
						{
							sb.Append(value, nonBackslashStartIndex, i - nonBackslashStartIndex);
						}
						// Skipping the next index keeps an escaped backslash as a literal instead
						// of letting it start another escape.
						i++;
						nonBackslashStartIndex = i;
					}
				}

				if (nonBackslashStartIndex < value.Length)
				{
					sb.Append(value, nonBackslashStartIndex, value.Length - nonBackslashStartIndex);
				}

				return sb.ToString();
			}

			/// <summary>
			/// Splits a trailing {expression} off an attribute value. The scan goes back from the
			/// final '}' to the nearest '{' that is not the second of a "{{" pair. Example:
			/// "Total{Sum}" gives the expression "Sum" and leaves "Total", while "{Sum}" leaves
			/// null as the value. Doubled braces inside are collapsed. An empty "{}" returns null
			/// as the expression, but the value is still cut.
			/// </summary>
			private static string ExtractBindingExpression(ref string value)
			{
				if (value.Length > 0 && value[value.Length - 1] == '}')
				{
					int startIndex = value.Length - 1;
					for (; startIndex >= 0; startIndex--)
					{
						if (value[startIndex] == '{')
						{
							if (startIndex == 0 || value[startIndex - 1] != '{')
							{
								break;
							}
							// A "{{" pair is an escaped brace, so both of its braces are passed over.
							startIndex--;
						}
					}

					string expression = XmlUtility.RemoveDoubleBraces(value.Substring(startIndex + 1, value.Length - startIndex - 2));
					value = value.Substring(0, startIndex);
					if (value.Length == 0)
					{
						value = null;
					}

					if (expression.Length != 0)
					{
						return expression;
					}
				}

				return null;
			}

			/// <summary>
			/// Local ids start with '$' and have at least one more character, such as "$a"; every
			/// other id is parsed as a GUID.
			/// </summary>
			private static bool IsLocalId(string id)
			{
				return !string.IsNullOrEmpty(id) && id[0] == '$' && id.Length > 1;
			}

			/// <summary>
			/// Fallback name passed to migration when the processing instruction gave no model
			/// name: the namespace URI, local name and type-arguments text joined with no
			/// separator.
			/// </summary>
			private static string GetMigrationTypeName(string namespaceUri, string localName, string typeArguments)
			{
				return namespaceUri + localName + typeArguments;
			}

			/// <summary>
			/// Collects namespace declarations from the root element only; GetPrefix answers from
			/// this table.
			/// </summary>
			private void ReadPrefixByNamespaceTable()
			{
				// ReadVersion leaves the reader on the root element or just before it; the reader is
				// put back on the element once its attributes are read.
				if (_reader.MoveToContent() == XmlNodeType.Element)
				{
					while (_reader.MoveToNextAttribute())
					{
						if (_reader.Prefix == "xmlns")
						{
							// The table is keyed by namespace; a namespace declared under two prefixes keeps the last.
							_prefixByNamespace[_reader.Value] = _reader.LocalName;
						}
						else if (string.IsNullOrEmpty(_reader.Prefix) && _reader.LocalName == "xmlns")
						{
							// A default namespace declaration maps to the empty prefix.
							_prefixByNamespace[_reader.Value] = string.Empty;
						}
					}

					_reader.MoveToElement();
				}
			}

			/// <summary>
			/// Reads the nodes before the root element, looking for a Synetors.Models processing
			/// instruction. The loop stops at the first element. Once a version is found it stops
			/// after one more Read, so the reader may rest on a node after the instruction;
			/// ReadPrefixByNamespaceTable's MoveToContent then passes over that node.
			/// </summary>
			private void ReadVersion()
			{
				_modelVersion = null;

				while (_reader.Read() && _modelVersion == null)
				{
					if (_reader.NodeType == XmlNodeType.Element)
					{
						break;
					}

					if (_reader.NodeType == XmlNodeType.None)
					{
						return;
					}

					if (_reader.NodeType == XmlNodeType.ProcessingInstruction &&
						_reader.Name == "Synetors.Models")
					{
						_modelVersion = GetProcessingInstructionAttribute(_reader.Value, "version");
						_modelName = GetProcessingInstructionAttribute(_reader.Value, "name");
					}
				}
			}

			/// <summary>
			/// Builds the array to assign from items gathered in a temporary collection. In update
			/// mode without a custom reader, an existing array of the same length whose items are
			/// equal in order is kept: the method returns false and the property isn't set.
			/// Example: existing [1, 2] and items [1, 2] give false, while items [1, 3] give a new
			/// array.
			/// </summary>
			private bool CreateArray(IDataCollection collection, Type elementType, DataObject obj, DataProperty property, out Array array)
			{
				bool createArray = true;
				if (_updateObject &&
					_settings.CustomReader == null)
				{
					Array existingValue = (Array)property.GetValue(obj);
					if (existingValue != null && existingValue.Length == collection.Count)
					{
						bool equals = true;
						for (int i = 0; i < existingValue.Length; i++)
						{
							object value = existingValue.GetValue(i);
							object newValue = collection[i];
							// Items compare by reference first and by Equals otherwise, so boxed
							// values with equal contents count as equal.
							if (((value == null && newValue != null) ||
								(value != null && newValue == null) ||
								(value != newValue && !value.Equals(newValue))))
							{
								equals = false;
								break;
							}
						}

						if (equals)
						{
							createArray = false;
						}
					}
				}

				if (!createArray)
				{
					array = null;
					return false;
				}

				array = Array.CreateInstance(elementType, collection.Count);
				for (int i = 0; i < collection.Count; i++)
				{
					array.SetValue(collection[i], i);
				}

				return true;
			}

			/// <summary>
			/// In update mode, picks the existing object a child element should update: the
			/// collection item at the cursor, or the current value of a composite property.
			/// Otherwise it returns null, which makes the element create a new object.
			/// </summary>
			private DataObject GetValueToUpdate(DataObject obj, DataProperty property, DataCollectionState collectionState)
			{
				if (_updateObject)
				{
					if (collectionState != null)
					{
						if (collectionState.NextIndex < collectionState.Collection.Count)
						{
							return collectionState.Collection[collectionState.NextIndex] as DataObject;
						}
					}
					else if (property.Type.Kind == DataTypeKind.CompositeType)
					{
						return property.GetValue(obj, false) as DataObject;
					}
				}

				return null;
			}

			/// <summary>
			/// An item is inserted only when the slot is past the end or holds a different
			/// instance. When an existing item was updated in place, the same instance is already
			/// in the slot and nothing is inserted. Leftover items beyond the cursor are removed
			/// afterwards by the callers.
			/// </summary>
			private void AddCollectionItem(DataObject obj, DataProperty property, IDataCollection collection, int index, object item)
			{
				if (index >= collection.Count || collection[index] != item)
				{
					if (_settings.CustomReader == null)
					{
						collection.Insert(index, item);
					}
					else
					{
						_settings.CustomReader.InsertItem(obj, property, collection, index, item);
					}
				}
			}

			private DataType GetDataType(string namespaceUri, string typeName, string typeArgumentsStr)
			{
				return GetDataType(namespaceUri, typeName, typeArgumentsStr, true);
			}

			/// <summary>
			/// The type-arguments string, if present, is resolved first; the type is then looked up
			/// in the namespace-table entry for the URI.
			/// </summary>
			private DataType GetDataType(string namespaceUri, string typeName, string typeArgumentsStr, bool throwExceptionIfNotFound)
			{
				DataType[] typeArguments = (typeArgumentsStr == null) ? DataType.EmptyTypes : ReadTypeArguments(typeArgumentsStr);
				DataXmlNamespaceEntry ns = _namespaceTable.Get(namespaceUri);
				return ns.GetDataType(typeName, typeArguments, throwExceptionIfNotFound);
			}

			private DataType GetElementType(string namespaceUri, string typeName, string typeArguments)
			{
				return GetElementType(namespaceUri, typeName, typeArguments, true);
			}

			/// <summary>
			/// Consults the one-entry cache before the namespace table. Only successful lookups
			/// update the cache, so a missing type leaves the previous entry in place.
			/// </summary>
			private DataType GetElementType(string namespaceUri, string typeName, string typeArguments, bool throwExceptionIfNotFound)
			{
				if (_lastType != null &&
					_lastType.Name == typeName &&
					_lastTypeNamespaceUri == namespaceUri &&
					_lastTypeTypeArguments == typeArguments)
				{
					return _lastType;
				}

				DataType dataType = GetDataType(namespaceUri, typeName, typeArguments, throwExceptionIfNotFound);
				if (dataType == null)
				{
					return null;
				}

				_lastType = dataType;
				_lastTypeNamespaceUri = namespaceUri;
				_lastTypeTypeArguments = typeArguments;

				return _lastType;
			}

			private DataType GetElementTypeFromXmlReader(XmlReader reader)
			{
				string typeArguments = ReadTypeArgumentsAttribute(reader, _format);
				return GetElementType(reader.NamespaceURI, reader.LocalName, typeArguments);
			}

			/// <summary>
			/// Resolves an attached member written as "Type.Property". When Type is the element's
			/// own type in the same namespace, that type is used directly; otherwise the owner type
			/// is resolved by name. An extension property is preferred, then an ordinary property,
			/// and a name matching neither throws.
			/// </summary>
			private DataProperty GetExtensionProperty(DataType objectType, string objectTypeUri, string propertyTypeUri, string typeName, string propertyName)
			{
				DataType type;
				if (typeName == objectType.Name &&
					propertyTypeUri == objectTypeUri)
				{
					type = objectType;
				}
				else
				{
					type = GetElementType(propertyTypeUri, typeName, null);
					if (type == null)
					{
						return null;
					}
				}

				DataProperty property = type.GetExtensionProperty(propertyName, true, false);
				if (property == null)
				{
					property = type.GetProperty(propertyName, true, false);
					if (property == null)
					{
						throw new ArgumentException(SR.PropertyNorExtensionPropertyDefined(propertyName, type.FullName));
					}
				}

				return property;
			}

			/// <summary>
			/// External documents are searched in array order, and the first one holding the UUID
			/// wins.
			/// </summary>
			private DataObject GetObjectFromExternalDocument(Guid id)
			{
				for (int i = 0; i < _settings.ExternalDocuments.Length; i++)
				{
					DataDocument document = _settings.ExternalDocuments[i];
					DataObject obj = document.GetByUuid(id);
					if (obj != null)
					{
						return obj;
					}
				}

				return null;
			}

			private DataProperty GetProperty(DataType type, string typeNamespaceUri, string localName, bool fromAttribute, string prefix, string namespaceUri, DataType ownerDataType)
			{
				return GetProperty(type, typeNamespaceUri, localName, fromAttribute, localName.IndexOf('.'), prefix, namespaceUri, ownerDataType);
			}

			/// <summary>
			/// Chooses the property for an attribute or element name. Names with a dot go to
			/// GetExtensionProperty. Prefixed names without a dot give null, which makes
			/// ReadAttributes throw and makes elements fall through to content. In ModelsXml, a
			/// leading underscore names an extension property of the owner type, so "_Tag" looks up
			/// "Tag". Otherwise the object's own property is looked up.
			/// </summary>
			private DataProperty GetProperty(DataType objType, string objTypeUri, string localName, bool fromAttribute, int dotIndex, string prefix, string propertyTypeUri, DataType ownerDataType)
			{
				DataProperty property;
				if (dotIndex == -1)
				{
					if (!string.IsNullOrEmpty(prefix))
					{
						return null;
					}
					if (_format == DataXmlFormat.ModelsXml &&
						localName.Length > 0 &&
						localName[0] == '_')
					{
						property = (ownerDataType ?? objType).GetExtensionProperty(localName.Substring(1), true, true);
					}
					else
					{
						// Property elements can only occur in 'Models Xml', not in 'Xaml'.
						if (!fromAttribute && _format == DataXmlFormat.Xaml)
						{
							return null;
						}

						property = objType.GetProperty(localName, true, false);
					}
				}
				else
				{
					return GetExtensionProperty(objType, objTypeUri, propertyTypeUri, localName.Substring(0, dotIndex), localName.Substring(dotIndex + 1));
				}

				return property;
			}

			/// <summary>
			/// Looks up a reference. Local ids are searched only among objects read earlier in this
			/// document. GUIDs are searched in the read map, then the reference collector, then
			/// external documents. Null means unresolved, and callers decide whether to throw or
			/// defer. Because lookups happen when references are met, a local id must appear in a
			/// Uid before any reference to it.
			/// </summary>
			private DataObject GetReferencedObject(string refId)
			{
				if (IsLocalId(refId))
				{
					DataObject obj;
					if (_readObjectsByLocalId != null &&
						_readObjectsByLocalId.TryGetValue(refId, out obj))
					{
						return obj;
					}
				}
				else
				{
					// A non-local id that isn't GUID text makes the Guid constructor throw a
					// FormatException.
					Guid refUuid = new Guid(refId);
					DataObject obj;
					if (_readObjectsById != null &&
						_readObjectsById.TryGetValue(refUuid, out obj))
					{
						return obj;
					}

					if (_settings.ReferenceCollector != null &&
						_settings.ReferenceCollector.TryGetReference(refUuid, out obj))
					{
						return obj;
					}

					if (_settings.ExternalDocuments != null)
					{
						obj = GetObjectFromExternalDocument(refUuid);
						if (obj != null)
						{
							return obj;
						}
					}
				}

				return null;
			}

			/// <summary>
			/// A value, or a null value with no reference id, is stored directly. Only a null value
			/// that has a reference id goes through reference resolution. In a collection the
			/// cursor advances by one either way.
			/// </summary>
			private void LoadValue(DataObject obj, DataProperty property, DataCollectionState collectionState, object value, string objId)
			{
				if (value != null || string.IsNullOrEmpty(objId))
				{
					if (collectionState != null)
					{
						AddCollectionItem(obj, property, collectionState.Collection, collectionState.NextIndex, value);
						collectionState.NextIndex++;
					}
					else
					{
						SetObjectValue(obj, property, value);
					}
				}
				else
				{
					if (collectionState != null)
					{
						ReadCollectionItemReference(obj, property, collectionState, objId);
					}
					else
					{
						ReadObjectReference(obj, property, objId);
					}
				}
			}

			/// <summary>
			/// Reads the current element's attributes as properties of obj. Namespace declarations
			/// and xml:space are skipped. Attributes in the format namespace are control
			/// attributes, and of those only Uid is acted on. Every other attribute must name a
			/// property, or an exception is thrown.
			/// </summary>
			private void ReadAttributes(DataObject obj, DataType objType, string typeNamespaceUri, DataType ownerDataType)
			{
				while (_reader.MoveToNextAttribute())
				{
					string attributeName = _reader.LocalName;
					if (attributeName == "xmlns" ||
						_reader.Prefix == "xmlns")
					{
						continue;
					}

					if (attributeName == "space" &&
						_reader.Prefix == "xml")
					{
						continue;
					}

					string prefix = _reader.Prefix;

					string namespaceUri = _reader.NamespaceURI;
					// Unprefixed attributes have no namespace in XML, so the default namespace in
					// scope is used. In a document whose default namespace is the format
					// namespace, a plain Uid attribute therefore counts as the control attribute.
					if (string.IsNullOrEmpty(namespaceUri))
					{
						namespaceUri = _reader.LookupNamespace(string.Empty);
					}

					if (namespaceUri == DataXmlConstants.GetFormatNamespace(_format))
					{
						if (_reader.LocalName == "Uid")
						{
							if (IsLocalId(_reader.Value))
							{
								if (_readObjectsByLocalId == null)
								{
									_readObjectsByLocalId = new Dictionary<string, DataObject>();
								}
								// Dictionary.Add throws on a second object with the same local id,
								// as it does below for a repeated GUID.
								_readObjectsByLocalId.Add(_reader.Value, obj);
							}
							else
							{
								Guid uuid = new Guid(_reader.Value);
								// The GUID becomes the object's UUID and is recorded as read, so
								// the reset pass doesn't touch it.
								DataId.SetUuid(obj, uuid);

								if (_readObjectsById == null)
								{
									_readObjectsById = new Dictionary<Guid, DataObject>();
								}
								_readObjectsById.Add(uuid, obj);

								// The collector is told about the object so it can resolve
								// references to this UUID.
								if (_settings.ReferenceCollector != null)
								{
									_settings.ReferenceCollector.AddResolvedReference(uuid, obj);
								}

								if (_objectPropertiesRead != null)
								{
									_objectPropertiesRead.Add(DataId.UuidExtensionProperty);
								}
							}
						}
					}
					else
					{
						DataProperty property = GetProperty(objType, typeNamespaceUri, attributeName, true, prefix, namespaceUri, ownerDataType);
						if (property == null)
						{
							throw new ArgumentException(SR.PropertyNotDefined(attributeName, objType.FullName));
						}

						if (_objectPropertiesRead != null)
						{
							_objectPropertiesRead.Add(property);
						}

						string value = _reader.Value;
						// Without bindings, the whole attribute text is the value. With bindings,
						// a trailing {expression} is split off, the rest is set as the value if
						// non-empty, and the expression is passed to the bindings serializer after
						// the value.
						if (!ReadBindings())
						{
							SetPropertyValue(obj, property, value);
						}
						else
						{
							string expression = ExtractBindingExpression(ref value);
							if (value != null)
							{
								SetPropertyValue(obj, property, value);
							}

							if (expression != null)
							{
								_settings.BindingsSerializer.Read(obj, property, expression);
							}
						}
					}
				}
			}

			/// <summary>
			/// Walks the element's direct children at depth + 1 until the reader leaves the
			/// element. Child elements are tried as property elements first and otherwise read as
			/// content. Text and CDATA are joined into one content string, which is set on the
			/// content property at the end. Element readers advance the reader themselves, so only
			/// other nodes are stepped past here.
			/// </summary>
			private void ReadChildElements(DataObject obj, DataType type, string typeNamespaceUri, int depth, DataType ownerDataType, SerializationMetadata serializationMetadata)
			{
				DataObject contentObject = null;
				DataProperty contentProperty = null;
				DataCollectionState collectionState = null;
				string contentText = null;

				bool contentWasRead = false;

				while (!_reader.EOF && _reader.Depth > depth)
				{
					bool skipRead = true;

					if (_reader.Depth == depth + 1)
					{
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:

								string localName = _reader.LocalName;
								int dotIndex = localName.IndexOf('.');

								bool readAsElementMember;
								// In ModelsXml, undotted names count as property elements only
								// until the first content element. After that only dotted names
								// are tried, so a later element named like a property is read as
								// content.
								if (dotIndex != -1 || (_format == DataXmlFormat.ModelsXml && !contentWasRead))
								{
									readAsElementMember = ReadPropertyElement(obj, type, typeNamespaceUri, localName, dotIndex, ownerDataType);
								}
								else
								{
									readAsElementMember = false;
								}

								if (!readAsElementMember)
								{
									ReadContentElement(obj, type, ownerDataType, serializationMetadata,
										ref contentObject, ref contentProperty, ref collectionState);
									contentWasRead = true;
								}

								skipRead = false;
								break;

							case XmlNodeType.Text:

								// Text gets bare newlines restored and is trimmed unless
								// xml:space="preserve" is in effect; CDATA below is kept exactly
								// as written.
								string text = RestoreNewLines(_reader.Value);
								if (_reader.XmlSpace != XmlSpace.Preserve)
								{
									text = text.Trim();
								}
								if (contentText == null)
								{
									contentText = text;
								}
								else
								{
									contentText += text;
								}
								break;

							case XmlNodeType.CDATA:

								text = _reader.Value;
								if (contentText == null)
								{
									contentText = text;
								}
								else
								{
									contentText += text;
								}
								break;
						}
					}

					if (skipRead)
					{
						_reader.Read();
					}
				}

				// Text content takes precedence: when there is any text, the content property is
				// set from the string and a collected array is not assigned.
				if (contentText != null)
				{
					if (contentProperty == null)
					{
						contentProperty = GetContentProperty(type, serializationMetadata);
					}

					if (_objectPropertiesRead != null)
					{
						_objectPropertiesRead.Add(contentProperty);
					}

					SetPropertyValue(obj, contentProperty, contentText);
				}
				else if (contentProperty != null && contentProperty.Type.IsArray)
				{
					Array array;
					if (CreateArray(collectionState.Collection, contentProperty.Type.ItemType.InstanceType, obj, contentProperty, out array))
					{
						SetObjectValue(obj, contentProperty, array);
					}

					collectionState.Collection.Clear();
					DataPool.Release((DataCollection<object>)collectionState.Collection);
				}

				// In update mode, existing items past the last one read are removed, so the
				// collection ends up matching the XML. Example: an existing list of 4 items with 2
				// read leaves NextIndex at 2, and the last 2 items are removed.
				if (_updateObject &&
					collectionState != null &&
					collectionState.NextIndex < collectionState.Collection.Count)
				{
					collectionState.Collection.RemoveRange(collectionState.NextIndex, collectionState.Collection.Count - collectionState.NextIndex);
				}
			}

			/// <summary>
			/// Parses a comma-separated string into collection items, honouring backslash escapes.
			/// Example: "a,b\,c" gives the items "a" and "b,c". An empty string leaves the
			/// collection untouched. With a custom reader the collection is cleared first and
			/// refilled through InsertItem. Otherwise, items whose serialized form already matches
			/// are kept, and extra trailing items are removed.
			/// </summary>
			private void ReadCollectionFromString(DataObject ownerObj, DataProperty property, IDataCollection collection, DataType itemType, string value)
			{
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				if (_settings.CustomReader != null)
				{
					collection.Clear();
				}

				DataSerializer serializer = itemType.Serializer;

				int index = 0;
				int collectionIndex = 0;
				while (index < value.Length)
				{
					// A comma escaped by a backslash belongs to the item, so escaped characters are passed over.
					int indexOfComma = index;
					while (indexOfComma < value.Length && value[indexOfComma] != ',')
					{
						// Stepping by two past a backslash can overshoot the end when the string
						// ends in a backslash, hence the clamp below.
						indexOfComma += (value[indexOfComma] == '\\') ? 2 : 1;
					}
					if (indexOfComma > value.Length)
					{
						indexOfComma = value.Length;
					}

					string itemStr = Unescape(value.Substring(index, indexOfComma - index));

					bool addCollectionItem = true;
					// In update mode, an existing item is kept when serializing it gives the same
					// text, so unchanged items keep their identity.
					if (_updateObject &&
						_settings.CustomReader == null &&
						collectionIndex < collection.Count &&
						serializer.ObjectToString(itemType, collection[collectionIndex], this) == itemStr)
					{
						addCollectionItem = false;
					}

					if (addCollectionItem)
					{
						object item = serializer.ObjectFromString(itemType, itemStr, this);
						AddCollectionItem(ownerObj, property, collection, collectionIndex, item);
					}

					// A trailing comma ends the loop without adding an extra item, whereas ",a"
					// gives an empty first item.
					index = indexOfComma + 1;
					collectionIndex++;
				}

				if (_settings.CustomReader == null &&
					collection.Count > collectionIndex)
				{
					collection.RemoveRange(collectionIndex, collection.Count - collectionIndex);
				}
			}

			/// <summary>
			/// Resolves a reference for the collection slot at the cursor. An unresolved GUID is
			/// handed to the reference collector together with the slot index. A local id, or any
			/// id when no collector is set, throws instead. The cursor advances even when the
			/// reference is deferred, so later items keep their positions.
			/// </summary>
			private void ReadCollectionItemReference(DataObject ownerObj, DataProperty property, DataCollectionState collectionState, string refId)
			{
				DataObject refObj = GetReferencedObject(refId);
				if (refObj != null)
				{
					AddCollectionItem(ownerObj, property, collectionState.Collection, collectionState.NextIndex, refObj);
				}
				else
				{
					if (_settings.ReferenceCollector == null ||
						IsLocalId(refId))
					{
						throw new InvalidOperationException(SR.DataReferenceNotResolvedAndLoaderNotDefined(refId));
					}

					_settings.ReferenceCollector.AddCollectionReference(ownerObj, property, collectionState.Collection, collectionState.NextIndex, new Guid(refId), _settings.CustomReader);
				}

				collectionState.NextIndex++;
			}

			/// <summary>
			/// Reads one content element; the first call works out where content goes. When obj is
			/// a collection, content goes into obj itself; otherwise it goes into the type's
			/// content property. If that property's type has a content property of its own, an
			/// intermediate object is reused or created, and content goes one level down. Example:
			/// type A with content Items of type B, whose content is List, puts each element into
			/// a.Items.List.
			/// </summary>
			private void ReadContentElement(DataObject obj, DataType objType, DataType ownerDataType, SerializationMetadata serializationMetadata,
				ref DataObject contentObject, ref DataProperty contentProperty, ref DataCollectionState collectionState)
			{
				if (contentProperty == null)
				{
					IDataCollection collection = obj as IDataCollection;
					if (collection == null)
					{
						contentProperty = GetContentProperty(objType, serializationMetadata);
						SerializationMetadata contentSerializationMetadata = contentProperty.Type.GetMetadata<SerializationMetadata>();
						if (contentSerializationMetadata != null && !string.IsNullOrEmpty(contentSerializationMetadata.Content))
						{
							DataObject contentContentObject = GetValueToUpdate(obj, contentProperty, collectionState);

							if (contentContentObject == null)
							{
								contentContentObject = (DataObject)contentProperty.Type.CreateInstance();
								SetObjectValue(obj, contentProperty, contentContentObject);
							}
							contentObject = contentContentObject;
							contentProperty = contentProperty.Type.GetProperty(contentSerializationMetadata.Content);
						}
						else
						{
							contentObject = obj;
						}

						if (contentProperty.Type.IsCollection)
						{
							collectionState = new DataCollectionState((IDataCollection)contentProperty.GetValue(contentObject));
						}
						else if (contentProperty.Type.IsArray)
						{
							// Array items are gathered in a pooled collection and assigned as an
							// array when ReadChildElements finishes.
							collectionState = new DataCollectionState(DataPool.Get<DataCollection<object>>());
						}
					}
					else if (collectionState == null || collectionState.Collection != collection)
					{
						collectionState = new DataCollectionState(collection);
					}
				}

				if (contentObject == null)
				{
					contentObject = obj;
				}

				DataObject objectToUpdate = GetValueToUpdate(contentObject, contentProperty, collectionState);

				object value;
				string refId;
				// Extension names on the item resolve against the content property's owner type;
				// without a content property, the caller's owner type is used.
				DataType readObjectOwnerDataType = (contentProperty == null) ? ownerDataType : contentProperty.OwnerDataType;
				if (ReadObject(readObjectOwnerDataType, objectToUpdate, null, out value, out refId))
				{
					LoadValue(contentObject, contentProperty, collectionState, value, refId);
				}
			}

			/// <summary>
			/// Handles an element in the format namespace. Only Object is accepted, and it must
			/// carry a non-empty Ref. The reader then steps one node ahead, and the id is returned
			/// for the caller to resolve. Any other name throws, with the element's markup in the
			/// message.
			/// </summary>
			private bool ReadElementExtension(out string refId)
			{
				string localName = _reader.LocalName;

				if (localName == "Object")
				{
					refId = _reader.GetAttribute("Ref");
					if (string.IsNullOrEmpty(refId))
					{
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, SR.MissingReferenceRefAttribute));
					}

					_reader.Read();

					return true;
				}

				throw new ArgumentException(SR.InvalidElementExtension(_reader.ReadOuterXml()));
			}

			/// <summary>
			/// ModelsXml value escapes. "#null" sets null and "#empty" sets an empty string; both
			/// return false so the caller assigns them. Any other "#id" is a reference to the
			/// object with that id, so "#$a" refers to local id "$a". That case returns true,
			/// because the reference has already been handled.
			/// </summary>
			private bool ReadModelsXmlMarkupExtension(DataObject obj, DataProperty property, ref string attValue)
			{
				if (attValue == "#null")
				{
					attValue = null;
					return false;
				}

				if (attValue == "#empty")
				{
					attValue = string.Empty;
					return false;
				}

				ReadObjectReference(obj, property, attValue.Substring(1));
				return true;
			}

			/// <summary>
			/// Reads the next element as an object and returns false when input has run out. At
			/// depth 0 with no expected proxy, the root may be migrated first; this swaps the
			/// reader, so the start is found again. Format-namespace elements yield only a
			/// reference id. Otherwise the object is read, the rest of its element is skipped and
			/// its end tag consumed, leaving the reader at the following sibling.
			/// </summary>
			private bool ReadObject(DataType ownerDataType, DataObject objectToUpdate, DataType expectedProxy, out object obj, out string refId)
			{
				if (!MoveToObjectStart())
				{
					obj = null;
					refId = null;
					return false;
				}

				if (_reader.Depth == 0 && expectedProxy == null &&
					(_modelVersion != null || _settings.ForceMigrationCheck))
				{
					if (MigrateIfRequired())
					{
						if (!MoveToObjectStart())
						{
							obj = null;
							refId = null;
							return false;
						}
					}
				}

				int depth = _reader.Depth;

				if (_reader.NamespaceURI == DataXmlConstants.GetFormatNamespace(_format))
				{
					obj = null;
					return ReadElementExtension(out refId);
				}

				DataType type = ReadElementType(expectedProxy);

				obj = ReadObjectData(objectToUpdate, type, _reader.NamespaceURI, depth, ownerDataType, type);

				// The empty loop body reads forward until the reader is back at the element's own
				// depth.
				do
				{
				}
				while (_reader.Depth > depth && _reader.Read());

				if (_reader.Depth == depth && _reader.NodeType == XmlNodeType.EndElement)
				{
					_reader.Read();
				}

				refId = null;

				return true;
			}

			/// <summary>
			/// Moves past whitespace, comments, end tags and other nodes until it reaches an
			/// element, and returns false at the end of input. The explicit Read is needed because
			/// MoveToContent stops on end tags.
			/// </summary>
			private bool MoveToObjectStart()
			{
				while (_reader.MoveToContent() != XmlNodeType.Element)
				{
					if (_reader.NodeType == XmlNodeType.None)
					{
						return false;
					}

					_reader.Read();
				}

				return true;
			}

			/// <summary>
			/// Migrates the root when its type is unknown or its root-model version differs from
			/// the instruction's version. Example: a document marked version X whose root type now
			/// declares version Y is migrated from X to Y. With ForceMigrationCheck and no
			/// instruction, the document version is null, so any declared version differs and
			/// triggers migration. The migration manager returns a replacement XmlReader.
			/// </summary>
			private bool MigrateIfRequired()
			{
				string docVersion = _modelVersion ?? string.Empty;

				string typeArguments = ReadTypeArgumentsAttribute(_reader, _format);
				DataType dataType = GetElementType(_reader.NamespaceURI, _reader.LocalName, typeArguments, false);
				if (dataType == null)
				{
					string actualName = _modelName ?? GetMigrationTypeName(_reader.NamespaceURI, _reader.LocalName, typeArguments);

					_reader = (_settings.MigrationManager ?? Migration.DataMigration.DefaultManager).Migrate(_reader, _settings.DocumentProvider, actualName, docVersion);
					return true;
				}

				RootModelMetadata metadata = dataType.GetMetadata<RootModelMetadata>();
				if (metadata != null &&
					metadata.Version != _modelVersion)
				{
					string actualName = _modelName ?? GetMigrationTypeName(_reader.NamespaceURI, _reader.LocalName, typeArguments);

					_reader = (_settings.MigrationManager ?? Migration.DataMigration.DefaultManager).Migrate(_reader, _settings.DocumentProvider, actualName, docVersion, metadata.Version);
					return true;
				}

				return false;
			}

			/// <summary>
			/// The qualified element name is compared with the proxy's name; any other element is
			/// resolved from its namespace, name and TypeArguments.
			/// </summary>
			private DataType ReadElementType(DataType expectedProxy)
			{
				if (expectedProxy != null &&
					_reader.Name == expectedProxy.Name)
				{
					return expectedProxy;
				}

				return GetElementTypeFromXmlReader(_reader);
			}

			/// <summary>
			/// Fills obj, or a new object of the type, from the element at depth. A type with a
			/// serializer is read from the element's text when nothing is being updated; in Xaml,
			/// DataObject types are excluded from that path. An object of a different type than the
			/// one to update is replaced by a new instance. Attributes are read only while the
			/// reader is still on the start element.
			/// </summary>
			private object ReadObjectData(DataObject obj, DataType type, string typeNamespaceUri, int depth, DataType ownerDataType, DataType childrenOwnerDataType)
			{
				if (obj == null &&
					type.Serializer != null &&
					(_settings.Format != DataXmlFormat.Xaml || !DataObject.DataTypeInstance.IsBaseTypeOf(type)))
				{
					return Deserialize(type, _reader.ReadElementContentAsString());
				}

				if (obj == null || type != obj.GetDataType())
				{
					obj = type.CreateInstance() as DataObject;
					if (obj == null)
					{
						throw new ArgumentException(SR.NonDataObjectsCannotBeDefinedInXmlElement(type.FullName, typeof(DataObject).Name));
					}
				}

				SerializationMetadata serializationMetadata = type.GetMetadata<SerializationMetadata>();

				// The properties recorded from startIndex on belong to this object. They are
				// dropped once used, so nested objects keep separate records.
				int startIndex = (_objectPropertiesRead != null) ? _objectPropertiesRead.Count : 0;

				if (_reader.Depth == depth)
				{
					ReadAttributes(obj, type, typeNamespaceUri, ownerDataType);

					_reader.Read();
					_reader.MoveToContent();
				}

				// When the Uid just read names an object in an external document, that object is
				// returned instead, and the element's children are skipped.
				if (_settings.ExternalDocuments != null)
				{
					DataObject external = TryReuseObjectFromExternalDocument(obj);
					if (external != null)
					{
						SkipChildElements(depth);

						if (_objectPropertiesRead != null)
						{
							_objectPropertiesRead.RemoveRange(startIndex, _objectPropertiesRead.Count - startIndex);
						}
						return external;
					}
				}

				ReadChildElements(obj, type, typeNamespaceUri, depth, childrenOwnerDataType, serializationMetadata);

				if (_objectPropertiesRead != null)
				{
					ResetPropertiesNotRead(obj, startIndex);
					_objectPropertiesRead.RemoveRange(startIndex, _objectPropertiesRead.Count - startIndex);
				}

				return obj;
			}

			/// <summary>
			/// obj.Write walks the object's properties through the writer callbacks. Each callback
			/// resets its property to the default unless the property was read since the offset.
			/// </summary>
			private void ResetPropertiesNotRead(DataObject obj, int propertiesOffset)
			{
				_notReadPropertiesResetWriter.Prepare(obj, propertiesOffset);
				obj.Write(_notReadPropertiesResetWriter);
			}

			/// <summary>
			/// Sets a property from a referenced object, or defers the property to the reference
			/// collector under its GUID. Local ids, and any id when no collector is set, can't be
			/// deferred and throw instead.
			/// </summary>
			private void ReadObjectReference(DataObject obj, DataProperty property, string refId)
			{
				DataObject refObj = GetReferencedObject(refId);
				if (refObj != null)
				{
					SetObjectValue(obj, property, refObj);
				}
				else
				{
					if (_settings.ReferenceCollector == null ||
						IsLocalId(refId))
					{
						throw new InvalidOperationException(SR.DataReferenceNotResolvedAndLoaderNotDefined(refId));
					}

					_settings.ReferenceCollector.AddPropertyReference(obj, property, new Guid(refId), _settings.CustomReader);
				}
			}

			/// <summary>
			/// Reads a property element such as &lt;Name&gt; or &lt;Owner.Prop&gt;, and returns
			/// false when the name is not a property, so the caller reads it as content. The
			/// element may carry Bind and Ref attributes in the format namespace; Ref makes it a
			/// reference and skips the element. Collections are read into their existing instance
			/// and arrays are read item by item. Other values go through the ModelsXml checks
			/// below, or the single child element is read as the value.
			/// </summary>
			private bool ReadPropertyElement(DataObject obj, DataType objType, string typeNamespaceUri, string elementName, int dotIndex, DataType ownerDataType)
			{
				string prefix = _reader.Prefix;

				string namespaceUri = _reader.NamespaceURI;
				if (string.IsNullOrEmpty(namespaceUri))
				{
					namespaceUri = _reader.LookupNamespace(string.Empty);
				}

				DataProperty property = GetProperty(objType, typeNamespaceUri, elementName, false, dotIndex, prefix, namespaceUri, ownerDataType);
				if (property == null)
				{
					return false;
				}

				if (_objectPropertiesRead != null)
				{
					_objectPropertiesRead.Add(property);
				}

				string formatNamespace = DataXmlConstants.GetFormatNamespace(_format);

				string bindExpression = null;
				if (ReadBindings())
				{
					bindExpression = _reader.GetAttribute("Bind", formatNamespace);
				}

				string refId = _reader.GetAttribute("Ref", formatNamespace);
				if (refId != null)
				{
					ReadObjectReference(obj, property, refId);
					_reader.Skip();
				}
				else if (property.Type.IsCollection)
				{
					DataObject collectionObj = (DataObject)property.GetValue(obj);
					// The property element itself is read as the collection object at its own
					// depth, so its attributes and children go to the existing collection.
					ReadObjectData(collectionObj, collectionObj.GetDataType(), null, _reader.Depth, objType, objType);
				}
				else if (property.Type.IsArray)
				{
					ReadPropertyElementArray(obj, objType, property, property.Type.ItemType.InstanceType);
				}
				else
				{
					int initialDepth = _reader.Depth;
					DataObject objectToUpdate = GetValueToUpdate(obj, property, null);

					bool doNormalLoad = true;
					bool read = true;

					// For a concrete ModelsXml type without a serializer, the property element may
					// itself hold the object's members. With no attributes and some content, the
					// first child decides. An unprefixed child that names a member of the property
					// type means inline members, as in <Address><Street>…</Street></Address>. A
					// child whose type fits the property is read normally as the value, and
					// anything else is read inline. An element with attributes, or an empty one,
					// is read as the object itself.
					if (_format == DataXmlFormat.ModelsXml &&
						!property.Type.IsAbstract &&
						property.Type.Serializer == null)
					{
						if (_reader.AttributeCount == 0 && !_reader.IsEmptyElement)
						{
							_reader.Read();
							_reader.MoveToContent();
							while (_reader.MoveToContent() != XmlNodeType.Element &&
								_reader.NodeType != XmlNodeType.None &&
								_reader.NodeType != XmlNodeType.EndElement)
							{
								_reader.Read();
							}
							if (string.IsNullOrEmpty(_reader.Prefix))
							{
								DataProperty contentProperty = GetProperty(property.Type, null, _reader.LocalName, false, string.Empty, _reader.NamespaceURI, property.Type);
								if (contentProperty != null)
								{
									object value = ReadObjectData(objectToUpdate, property.Type, null, initialDepth, objType, property.Type);
									SetObjectValue(obj, property, value);
									doNormalLoad = false;
								}
							}

							if (doNormalLoad)
							{
								DataType elementType = GetElementTypeFromXmlReader(_reader);
								if (property.Type.IsAssignableFrom(elementType))
								{
									// The reader already stands on the child element, so the
									// normal path must not step forward again.
									read = false;
								}
								else
								{
									object value = ReadObjectData(objectToUpdate, property.Type, null, initialDepth, objType, property.Type);
									SetObjectValue(obj, property, value);
									doNormalLoad = false;
								}
							}
						}
						else
						{
							object value = ReadObjectData(objectToUpdate, property.Type, null, initialDepth, objType, property.Type);
							SetObjectValue(obj, property, value);
							doNormalLoad = false;
						}
					}

					if (doNormalLoad)
					{
						if (read)
						{
							// Moves into the property element so that ReadObject reads its first
							// child as the value.
							_reader.Read();
							_reader.MoveToContent();
						}

						object value;
						string refValue;
						if (ReadObject(objType, objectToUpdate, null, out value, out refValue))
						{
							LoadValue(obj, property, null, value, refValue);
						}
					}
				}

				// The binding expression is applied after the value has been set.
				if (bindExpression != null)
				{
					_settings.BindingsSerializer.Read(obj, property, bindExpression);
				}

				return true;
			}

			/// <summary>
			/// Reads an array property element, and an empty element sets an empty array. Otherwise
			/// each child is read into a pooled collection until the reader leaves the children's
			/// depth or input ends; in update mode, the existing composite item at the same index
			/// is reused. The array is assigned only if CreateArray builds one.
			/// </summary>
			private void ReadPropertyElementArray(DataObject obj, DataType objType, DataProperty property, Type elementType)
			{
				if (_reader.IsEmptyElement)
				{
					_reader.Read();
					SetObjectValue(obj, property, Array.CreateInstance(elementType, 0));
					return;
				}

				DataCollectionState collectionState = new DataCollectionState(DataPool.Get<DataCollection<object>>());

				Array existingArray = null;
				if (_updateObject &&
					property.Type.ItemType.Kind == DataTypeKind.CompositeType)
				{
					existingArray = (Array)property.GetValue(obj, false);
				}

				_reader.Read();
				int initialDepth = _reader.Depth;

				int arrayIndex = 0;
				while (_reader.Depth >= initialDepth)
				{
					DataObject objectToUpdate = null;
					if (existingArray != null && arrayIndex < existingArray.Length)
					{
						objectToUpdate = existingArray.GetValue(arrayIndex) as DataObject;
					}

					object value;
					string refId;
					if (!ReadObject(objType, objectToUpdate, null, out value, out refId))
					{
						break;
					}

					LoadValue(obj, property, collectionState, value, refId);

					arrayIndex++;
				}

				Array array;
				if (CreateArray(collectionState.Collection, elementType, obj, property, out array))
				{
					SetObjectValue(obj, property, array);
				}

				collectionState.Collection.Clear();
				DataPool.Release((DataCollection<object>)collectionState.Collection);
			}

			/// <summary>
			/// Resolves a comma-separated list of type names, each with an optional prefix.
			/// Example: "p:Item, Other" gives Item in the namespace bound to p, and Other in the
			/// default namespace. Leading spaces of each entry are skipped. The list comes from a
			/// pool and is returned to it after copying.
			/// </summary>
			private DataType[] ReadTypeArguments(string s)
			{
				List<DataType> list = DataPool.Get<List<DataType>>();
				list.Clear();

				int pos = 0;

				while (pos < s.Length)
				{
					while (pos < s.Length && char.IsWhiteSpace(s[pos]))
					{
						pos++;
					}

					int indexOfComma = s.IndexOf(',', pos);
					if (indexOfComma == -1)
					{
						indexOfComma = s.Length;
					}

					int indexOfEnd = indexOfComma;
					while (indexOfEnd > 0 && char.IsWhiteSpace(s[indexOfEnd - 1]))
					{
						indexOfEnd--;
					}

					int indexOfColon = s.IndexOf(':', pos);
					if (indexOfColon != -1 && indexOfColon < indexOfComma)
					{
						string namespaceName = s.Substring(pos, indexOfColon - pos);
						string typeName = s.Substring(indexOfColon + 1, indexOfComma - indexOfColon - 1);
						list.Add(GetDataType(_reader.LookupNamespace(namespaceName), typeName, null));
					}
					else
					{
						string typeName = s.Substring(pos, indexOfComma - pos);
						list.Add(GetDataType(_reader.LookupNamespace(string.Empty), typeName, null));
					}

					pos = indexOfComma + 1;
				}

				DataType[] ret = list.ToArray();
				DataPool.Release(list);

				return ret;
			}

			/// <summary>
			/// Handles a Xaml value in braces, looking up the prefix before a colon as an XML
			/// namespace. {x:Null}, with x bound to the XAML language namespace, sets null and
			/// returns false. For "{x:Null}", endIndex becomes 6, the prefix is "x" and the name
			/// "Null". {Reference id} refers to the object with that id, and any other extension
			/// throws.
			/// </summary>
			private bool ReadXamlMarkupExtension(DataObject obj, DataProperty property, ref string attValue)
			{
				int endIndex = attValue.Length - 1;
				if (attValue[attValue.Length - 1] == '}')
				{
					endIndex--;
				}

				string prefix;
				string localName;

				int index = attValue.IndexOf(':');
				if (index == -1)
				{
					prefix = string.Empty;
					localName = attValue.Substring(1, endIndex).Trim();
				}
				else
				{
					prefix = attValue.Substring(1, index - 1).Trim();
					localName = attValue.Substring(index + 1, endIndex - index).Trim();
				}

				string xamlNamespace = _reader.LookupNamespace(prefix);
				if (xamlNamespace == "http://schemas.microsoft.com/winfx/2006/xaml" &&
					localName == "Null")
				{
					attValue = null;
					return false;
				}
				else if (localName.StartsWith("Reference ", StringComparison.Ordinal))
				{
					ReadObjectReference(obj, property, localName.Substring("Reference ".Length));
				}
				else
				{
					throw new DataException(SR.InvalidMarkupExtension(attValue));
				}

				return true;
			}

			/// <summary>
			/// All object assignments go through here so that a custom reader can intercept them.
			/// </summary>
			private void SetObjectValue(DataObject obj, DataProperty property, object value)
			{
				if (_settings.CustomReader == null)
				{
					property.SetValue(obj, value);
				}
				else
				{
					_settings.CustomReader.SetPropertyValue(obj, property, value);
				}
			}

			/// <summary>
			/// Converts an attribute or text value and sets it, handling leading escapes first. In
			/// Xaml a leading "{}" is dropped, so "{}{a}" sets "{a}"; in ModelsXml "##a" sets "#a".
			/// Other values starting with a brace or '#' are markup extensions. In update mode, a
			/// simple value whose current string form already equals the text is left alone, so
			/// unchanged properties aren't reassigned.
			/// </summary>
			private void SetPropertyValue(DataObject obj, DataProperty property, string value)
			{
				if (value.Length > 0)
				{
					if (_format == DataXmlFormat.Xaml &&
						value[0] == '{')
					{
						if (value.Length > 1 && value[1] == '}')
						{
							value = value.Substring(2);
						}
						else if (ReadXamlMarkupExtension(obj, property, ref value))
						{
							return;
						}
					}
					else if (_format == DataXmlFormat.ModelsXml &&
						value[0] == '#')
					{
						if (value.Length > 1 && value[1] == '#')
						{
							value = value.Substring(1);
						}
						else if (ReadModelsXmlMarkupExtension(obj, property, ref value))
						{
							return;
						}
					}
				}

				if (_updateObject &&
					property.Type.Serializer != null &&
					_settings.CustomReader == null &&
					!property.Type.IsCollection &&
					property.Type != DataBuiltInTypes.Object &&
					property.GetValueAsString(obj) == value)
				{
					return;
				}

				// Collection properties are parsed from a comma list into the existing collection,
				// whose item type must have a serializer.
				if (property.Type.IsCollection)
				{
					IDataCollection collection = (IDataCollection)property.GetValue(obj);
					DataType itemType = collection.ItemType;
					if (itemType.Serializer == null)
					{
						throw new ArgumentException(SR.PropertyCollectionItemsNotSerializableValueCannotBeConverted(property.Name, value));
					}

					ReadCollectionFromString(obj, property, collection, itemType, value);
				}
				else
				{
					if (value == null)
					{
						if (_settings.CustomReader == null)
						{
							property.SetValue(obj, null);
						}
						else
						{
							_settings.CustomReader.SetPropertyValue(obj, property, null);
						}
					}
					else
					{
						if (property.Type.Serializer == null)
						{
							throw new ArgumentException(SR.PropertyNotSerializableValueCannotBeConverted(property.Name, value));
						}

						if (_settings.CustomReader == null)
						{
							// Object-typed properties get the raw string when no custom reader is
							// set, whereas a custom reader gets the deserialized value.
							if (property.Type == DataBuiltInTypes.Object)
							{
								property.SetValue(obj, value);
							}
							else
							{
								property.SetValue(obj, Deserialize(property, value));
							}
						}
						else
						{
							_settings.CustomReader.SetPropertyValue(obj, property, Deserialize(property, value));
						}
					}
				}
			}

			private object Deserialize(DataProperty property, string value)
			{
				return Deserialize(property.Type, value);
			}

			private object Deserialize(DataType type, string value)
			{
				return type.Serializer.ObjectFromString(type, value, this);
			}

			/// <summary>
			/// Reads forward until the reader leaves the element at depth or the input ends.
			/// </summary>
			private void SkipChildElements(int depth)
			{
				while (!_reader.EOF && _reader.Depth > depth)
				{
					_reader.Read();
				}
			}

			/// <summary>
			/// An object whose UUID is Guid.Empty is not looked up in external documents.
			/// </summary>
			private DataObject TryReuseObjectFromExternalDocument(DataObject obj)
			{
				Guid id = DataId.GetUuid(obj);
				if (id != Guid.Empty)
				{
					return GetObjectFromExternalDocument(id);
				}

				return null;
			}

			/// <summary>
			/// Bindings are read only in ModelsXml format, and only when a bindings serializer is
			/// configured.
			/// </summary>
			private bool ReadBindings()
			{
				return _settings.BindingsSerializer != null && _settings.Format == DataXmlFormat.ModelsXml;
			}
		}

		/// <summary>
		/// Pairs a target collection with the next slot to fill. In update mode this also tracks
		/// how far the existing items have been matched.
		/// </summary>
		private class DataCollectionState
		{
			public DataCollectionState(IDataCollection collection)
			{
				_collection = collection;
				NextIndex = 0;
			}

			private readonly IDataCollection _collection;

			public IDataCollection Collection
			{
				get { return _collection; }
			}

			public int NextIndex { get; set; }
		}

		/// <summary>
		/// Receives every property of an object through the writer callbacks and ignores the
		/// values; each callback only decides whether to reset its property. Prepare must be called
		/// before each use, since one instance serves all objects of a read.
		/// </summary>
		private class NotReadPropertiesResetWriter : IDataPropertyWriter
		{
			public NotReadPropertiesResetWriter(List<DataProperty> objectPropertiesRead)
			{
				_objectPropertiesRead = objectPropertiesRead;
			}

			private readonly List<DataProperty> _objectPropertiesRead;
			private DataObject _obj;
			private int _offset;

			public void Prepare(DataObject obj, int offset)
			{
				_obj = obj;
				_offset = offset;
			}

			public void WriteBool(DataProperty prop, bool value)
			{
				ResetIfWasNotRead(prop);
			}


			public void WriteByte(DataProperty prop, byte value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteByteArray(DataProperty prop, byte[] buffer)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteByteArray(DataProperty prop, byte[] buffer, int offset, int count)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteChar(DataProperty prop, char value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteDataObject(DataProperty prop, DataObject obj)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteDateTime(DataProperty prop, DateTime value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteDecimal(DataProperty prop, decimal value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteDouble(DataProperty prop, double value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteEnum(DataProperty prop, int value, bool flags)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteFloat(DataProperty prop, float value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteGuid(DataProperty prop, Guid value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteInt(DataProperty prop, int value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteLong(DataProperty prop, long value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteObject(DataProperty prop, object obj)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteShort(DataProperty prop, short value)
			{
				ResetIfWasNotRead(prop);
			}

			public void WriteString(DataProperty prop, string value)
			{
				ResetIfWasNotRead(prop);
			}

			/// <summary>
			/// Only persistent, non-calculated, non-collection properties other than the UUID are
			/// reset. The search starts at the offset, so only properties recorded for the current
			/// object count as read; any other eligible property is set to its default.
			/// </summary>
			private void ResetIfWasNotRead(DataProperty prop)
			{
				if (prop.IsPersistent &&
					!prop.IsCalculated &&
					!prop.Type.IsCollection &&
					prop != DataId.UuidExtensionProperty)
				{
					bool read = false;
					for (int i = _offset; i < _objectPropertiesRead.Count; i++)
					{
						if (_objectPropertiesRead[i] == prop)
						{
							read = true;
							break;
						}
					}

					if (!read)
					{
						prop.SetDefaultValue(_obj);
					}
				}
			}
		}
	}
}
