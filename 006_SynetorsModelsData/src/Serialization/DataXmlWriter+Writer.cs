/*
 * Turns a data object graph into XML text: the root type sets the default namespace, each object
 * becomes an element whose simple property values go in attributes, and other values go in child
 * elements or element text. Everything is built in one in-memory StringBuilder, because text is
 * later inserted into parts already written. Objects met again are written as references, and a
 * Uid attribute is inserted into their earlier start tag. Prefixes are assigned on first use, and
 * the xmlns declarations go into the root start tag only at the end. WriteStartDocument must come
 * first, then WriteObject for the root, and WriteEndDocument last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Synetors.Models.Data.Serialization
{
	public static partial class DataXmlWriter
	{
		/// <summary>
		/// Tracks what was written last, so the next call knows whether an open start tag must be
		/// closed with "&gt;" or " /&gt;" and whether the closing tag needs indentation.
		/// </summary>
		private enum State
		{
			/// <summary>
			/// Set before the root element. None of the writers treat it like StartElement, so
			/// nothing is closed before the root start tag.
			/// </summary>
			StartDocument,
			/// <summary>
			/// A start tag is open ("&lt;name" with no "&gt;"), so attributes can still be appended
			/// to it.
			/// </summary>
			StartElement,
			Content,
			/// <summary>
			/// Text was written directly after the start tag. The end tag then follows on the same
			/// line, with no indentation before it.
			/// </summary>
			ContentOnlyValue
		}

		/// <summary>
		/// Maps pairs of assembly and CLR namespace to XML prefixes, remembering which entry
		/// introduced each prefix and so must declare it. Entries are only appended, so their order
		/// is the order in which prefixes were first used.
		/// </summary>
		private class NamespaceTable
		{
			private readonly List<PrefixData> _prefixes;
			/// <summary>
			/// A one-entry cache of the last entry resolved, so runs of lookups for the same
			/// namespace skip the list scan.
			/// </summary>
			private PrefixData _lastPrefix;

			public NamespaceTable()
			{
				this.DefaultXmlNamespace = string.Empty;
				_prefixes = new List<PrefixData>();
				_lastPrefix = new PrefixData(null, null, null, null, false);
			}

			public int Count
			{
				get { return _prefixes.Count; }
			}

			/// <summary>
			/// Set from the root type, and only read inside the table. That pair always maps to the
			/// empty prefix.
			/// </summary>
			public string DefaultAssemblyName { private get; set; }
			public string DefaultNamespace { private get; set; }
			/// <summary>
			/// The root's XML namespace. It is written as the default xmlns and used to look up
			/// type names that have no prefix.
			/// </summary>
			public string DefaultXmlNamespace { get; set; }

			public PrefixData this[int index]
			{
				get { return _prefixes[index]; }
			}

			public static string GetXmlNamespace(string namespaceName, string assemblyName)
			{
				// If the namespace passed is already an XML namespace, just return it.
				if (namespaceName == null)
					return null;

				if (namespaceName.StartsWith("http://", StringComparison.Ordinal))
					return namespaceName;

				string xmlNamespace = DataTypeCatalog.GetXmlNamespace(assemblyName, namespaceName);
				if (xmlNamespace != null)
					return xmlNamespace;

				return "models:" + namespaceName + ";assembly=" + assemblyName;
			}

			/// <summary>
			/// The first entry with a matching prefix wins. This is enough because entries that
			/// reuse a prefix share its XML namespace. An unknown prefix returns null whatever
			/// throwExceptionIfNotFound is, since the flag only reaches the catalog lookup.
			/// </summary>
			public DataType GetType(string prefix, string typeName, bool throwExceptionIfNotFound)
			{
				for (int i = 0; i < this.Count; i++)
				{
					PrefixData prefixData = this[i];
					if (prefixData.Prefix == prefix)
						return DataTypeCatalog.GetDataType(prefixData.XmlNamespace, typeName, true, throwExceptionIfNotFound);
				}

				return null;
			}

			/// <summary>
			/// Looks up the prefix of the format's own namespace with a null assembly. The writer
			/// uses that prefix for its Uid, Ref, Bind and TypeArguments attributes.
			/// </summary>
			public string GetPrefix(DataXmlFormat format)
			{
				return GetPrefix(DataXmlConstants.GetFormatNamespace(format));
			}

			public string GetPrefix(DataType type)
			{
				return GetPrefix(type.AssemblyName, type.Namespace);
			}

			public string GetPrefix(string namespaceName)
			{
				return GetPrefix(null, namespaceName);
			}

			/// <summary>
			/// Checks run from cheapest to most costly: the default pair, the cached entry, the
			/// existing entries, and finally a new entry. A lookup that falls through always adds
			/// an entry and updates the cache, so the same pair never gets two prefixes.
			/// </summary>
			public string GetPrefix(string assemblyName, string namespaceName)
			{
				// Don't declare a prefix for the default namespace

				if (namespaceName == this.DefaultNamespace && assemblyName == this.DefaultAssemblyName)
					return string.Empty;

				if (_lastPrefix.Namespace == namespaceName && _lastPrefix.Assembly == assemblyName)
					return _lastPrefix.Prefix;

				for (int i = 0; i < _prefixes.Count; i++)
				{
					if (_prefixes[i].Namespace == namespaceName && _prefixes[i].Assembly == assemblyName)
					{
						_lastPrefix = _prefixes[i];
						return _lastPrefix.Prefix;
					}
				}

				PrefixData prefixData;
				string xmlNamespace = DataTypeCatalog.GetXmlNamespace(assemblyName, namespaceName);
				if (xmlNamespace != null)
				{
					string prefix = null;

					// A namespace that maps to the default XML namespace gets the empty prefix. It
					// is still recorded, with DeclarePrefix false, so later lookups find it
					// without calling the catalog.
					if (xmlNamespace == this.DefaultXmlNamespace)
						prefix = string.Empty;
					else
					{
						// Reuse the prefix already used for the same XML namespace

						for (int i = 0; i < _prefixes.Count; i++)
						{
							// Another CLR namespace already maps to this XML namespace, so its
							// prefix is shared. The new entry does not declare it, because the
							// earlier entry already does.
							if (_prefixes[i].XmlNamespace == xmlNamespace)
							{
								prefix = _prefixes[i].Prefix;
								break;
							}
						}
					}

					// A fresh prefix is generated only when none could be reused, and only that
					// entry is marked for an xmlns declaration.
					if (prefix == null)
					{
						prefix = GeneratePrefixFromXmlNamespace(xmlNamespace);
						prefixData = new PrefixData(prefix, assemblyName, namespaceName, xmlNamespace, true);
					}
					else
						prefixData = new PrefixData(prefix, assemblyName, namespaceName, xmlNamespace, false);

					_prefixes.Add(prefixData);
				}
				else
				{
					prefixData = new PrefixData(GeneratePrefixFromClrNamespace(namespaceName),
						assemblyName, namespaceName, null, true);
					_prefixes.Add(prefixData);
				}

				_lastPrefix = prefixData;
				return prefixData.Prefix;
			}

			private bool ContainsPrefix(string prefix)
			{
				for (int i = 0; i < _prefixes.Count; i++)
				{
					if (_prefixes[i].Prefix == prefix)
						return true;
				}

				return false;
			}

			/// <summary>
			/// Picks "m" or "x" for the two fixed namespace names. For any other name it takes the
			/// lowercased first letter of the last segment. Collisions are resolved by appending 2,
			/// 3 and so on. For example "Acme.Shapes" gives "s", or "s2" if "s" is taken.
			/// </summary>
			[SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "ToLowerInvariant is not defined in Silverlight.")]
			private string GeneratePrefixFromClrNamespace(string namespaceName)
			{
				string prefix;

				if (namespaceName == "http://www.vendor.example/models")
				{
					prefix = "m";
					if (!ContainsPrefix(prefix))
						return prefix;
				}
				else if (namespaceName == "http://schemas.microsoft.com/winfx/2006/xaml")
				{
					prefix = "x";
					if (!ContainsPrefix(prefix))
						return prefix;
				}
				else
				{
					// Use the first letter of the last segment of the name, searching back from the
					// next to last character for a '/' or '.' separator.

					int start = Math.Max(0, namespaceName.Length - 2);
					for (; start > 0; start--)
					{
						char character = namespaceName[start];
						if (character == '/' || character == '.')
						{
							start++;
							break;
						}
					}

					prefix = null;
					if (start < namespaceName.Length)
					{
						char character = char.ToLower(namespaceName[start], CultureInfo.InvariantCulture);
						if (char.IsLetter(character))
						{
							prefix = character.ToString();
							if (!ContainsPrefix(prefix))
								return prefix;
						}
					}

					// An empty name, or one whose chosen character is not a letter, falls back to
					// "c". It then goes straight to the suffix loop, which yields "c2" first, not
					// "c".
					if (string.IsNullOrEmpty(prefix))
						prefix = "c";
				}

				int suffix = 2;
				while (true)
				{
					string candidate = prefix + suffix;
					if (!ContainsPrefix(candidate))
						return candidate;

					suffix++;
				}
			}

			/// <summary>
			/// Uses the letter after the last '/', stepping back past one trailing slash. For
			/// example "a/b/shapes/" gives "s". Unlike the CLR version, the letter keeps its case.
			/// With no usable letter the base is "m", and the suffix loop starts at "m2".
			/// </summary>
			private string GeneratePrefixFromXmlNamespace(string xmlNamespace)
			{
				string prefix = null;
				int start = xmlNamespace.LastIndexOf('/');
				if (start != -1)
				{
					if ((start + 1) == xmlNamespace.Length && start > 0)
						start = xmlNamespace.LastIndexOf('/', start - 1);

					if (start >= 0 && (start + 1) < xmlNamespace.Length && char.IsLetter(xmlNamespace[start + 1]))
					{
						prefix = xmlNamespace[start + 1].ToString();
						if (!ContainsPrefix(prefix))
							return prefix;
					}
				}

				if (string.IsNullOrEmpty(prefix))
					prefix = "m";

				int suffix = 2;
				while (true)
				{
					string candidate = prefix + suffix;
					if (!ContainsPrefix(candidate))
						return candidate;

					suffix++;
				}
			}
		}

		/// <summary>
		/// Orders the values to be written. Values from the same owner type keep declaration order
		/// through GlobalIndex. Non-extension properties come before extensions, and extensions are
		/// grouped by the ordinal name of their owner type. A base type's properties come before a
		/// derived type's. Two unrelated non-extension owners fall back to GlobalIndex.
		/// </summary>
		private class PersistenceComparer : IComparer<DataPropertyValue>
		{
			public int Compare(DataPropertyValue x, DataPropertyValue y)
			{
				DataProperty prop1 = x.Property;
				DataProperty prop2 = y.Property;
				if (prop1.OwnerDataType != prop2.OwnerDataType)
				{
					if (prop1.IsExtension)
					{
						// Order extension properties after non-extension properties.
						if (!prop2.IsExtension)
							return 1;

						// Order extension properties by their owner type's name.
						return string.Compare(prop1.OwnerDataType.Name, prop2.OwnerDataType.Name, StringComparison.Ordinal);
					}
					else if (prop2.IsExtension)
					{
						// Order non-extension properties before extension properties.
						return -1;
					}
					else
					{
						// Order by base classes first.
						if (prop1.OwnerDataType.IsBaseTypeOf(prop2.OwnerDataType))
							return -1;

						// The owner types differ but neither is a base of the other. This falls
						// through to the GlobalIndex comparison below.
						if (prop2.OwnerDataType.IsBaseTypeOf(prop1.OwnerDataType))
							return 1;
					}
				}

				// Otherwise, keep the original ordering (from the data type declaration).
				return prop1.GlobalIndex - prop2.GlobalIndex;
			}

			/// <summary>
			/// The comparer holds no state, so one shared instance serves every sort.
			/// </summary>
			internal static readonly PersistenceComparer Instance = new PersistenceComparer();
		}

		/// <summary>
		/// An immutable record of one prefix assignment. DeclarePrefix is true only for the entry
		/// that introduced the prefix, so each XML namespace is declared once.
		/// </summary>
		private class PrefixData
		{
			public PrefixData(string prefix, string assemblyName, string namespaceName, string xmlNamespace, bool declarePrefix)
			{
				this.Namespace = namespaceName;
				this.Assembly = assemblyName;
				this.Prefix = prefix;
				// A null XML namespace means the catalog had no mapping. The derived form is then
				// computed here.
				this.XmlNamespace = xmlNamespace ?? NamespaceTable.GetXmlNamespace(namespaceName, assemblyName);
				this.DeclarePrefix = declarePrefix;
			}

			public string Assembly { get; private set; }
			public bool DeclarePrefix { get; private set; }
			public string Namespace { get; private set; }
			public string Prefix { get; private set; }
			public string XmlNamespace { get; private set; }
		}

		/// <summary>
		/// Holds where an object's start tag can take more attributes: just after its element name
		/// (and TypeArguments attribute). The value is in unshifted coordinates, meaning output
		/// length minus all Uid text inserted so far.
		/// </summary>
		private struct WrittenObjectData
		{
			private readonly int _offset;

			public WrittenObjectData(int offset)
			{
				_offset = offset;
			}

			public int Offset
			{
				get { return _offset; }
			}
		}

		/// <summary>
		/// One entry per Uid insertion. Source offsets at or after SourceOffset sit Delta
		/// characters later in the real output. The list is kept sorted by SourceOffset, and each
		/// Delta is cumulative, covering every insertion at or before it.
		/// </summary>
		private struct OffsetShift
		{
			private readonly int _delta;
			private readonly int _sourceOffset;

			public OffsetShift(int sourceOffset, int delta)
			{
				_sourceOffset = sourceOffset;
				_delta = delta;
			}

			public int Delta
			{
				get { return _delta; }
			}

			public int SourceOffset
			{
				get { return _sourceOffset; }
			}
		}

		private class Writer : IDisposable, IDataSerializationContext
		{
			/// <summary>
			/// Cached from the settings. It decides the escape markers ("#" or "{}"), null syntax,
			/// reference syntax and property naming rules.
			/// </summary>
			private readonly DataXmlFormat _format;
			private readonly NamespaceTable _nsTable;
			private readonly StringBuilder _output;
			private readonly DataXmlWriterSettings _settings;
			/// <summary>
			/// Holds each object written in full, with its unshifted offset. It is used both to
			/// turn later occurrences into references and to find where to insert their Uid.
			/// </summary>
			private readonly Dictionary<DataObject, WrittenObjectData> _writtenObjects;
			/// <summary>
			/// Nesting level used for indentation. It is incremented after a start tag's
			/// indentation is written and decremented before the end tag.
			/// </summary>
			private int _depth;
			/// <summary>
			/// Stays -1 until the root start tag is written, then holds the output index just after
			/// the root element name, where xmlns declarations are inserted. It also sets the
			/// number of spaces used to indent continuation xmlns lines.
			/// </summary>
			private int _nsDefinitions;
			/// <summary>
			/// Built lazily on the first reference that has no property element, because it needs
			/// the format's prefix from the table.
			/// </summary>
			private string _objectElementName;
			/// <summary>
			/// Total length of all Uid attributes inserted so far. Subtracting it from the output
			/// length gives the unshifted offset stored for new objects.
			/// </summary>
			private int _offsetShiftSum;
			private List<OffsetShift> _offsetShifts;
			private State _state;
			private Dictionary<DataObject, int> _localReferences;
			/// <summary>
			/// The last local id handed out. Local ids are "$1", "$2" and so on, in the order
			/// objects are first referenced.
			/// </summary>
			private int _lastReferenceId;

			public Writer(DataXmlWriterSettings settings)
			{
				_settings = settings;
				_format = settings.Format;
				_output = new StringBuilder();
				_nsTable = new NamespaceTable();
				_writtenObjects = new Dictionary<DataObject, WrittenObjectData>();
			}

			public string GetString()
			{
				return _output.ToString();
			}

			/// <summary>
			/// Must run after everything else, because it inserts text at the root's name position.
			/// Uid text is only inserted at object offsets, which lie after the root element name,
			/// so that position stays valid.
			/// </summary>
			public void WriteEndDocument()
			{
				InsertNamespaceDeclarations();
			}

			/// <summary>
			/// The object is registered in _writtenObjects before its properties are written. A
			/// cycle that leads back to it within its own values therefore becomes a reference, not
			/// endless recursion. Ids are generated before the start tag is written, so the Uuid is
			/// among the values collected for the object.
			/// </summary>
			public void WriteObject(DataObject obj, DataType ownerDataType, bool writeTags)
			{
				if (ShouldWriteObjectAsReference(obj))
				{
					WriteObjectReference(null, null, obj, null);
					return;
				}

				if (_settings.CustomWriter != null)
					_settings.CustomWriter.BeginWrite(obj);

				if (_settings.GenerateId)
					DataId.GenerateUuid(obj);

				string objectElementName = null;
				if (writeTags)
					objectElementName = WriteStartObject(obj.GetDataType());

				// Recorded after the start tag is written, so a later Uid lands inside this tag
				// rather than before it.
				int offset = _output.Length - _offsetShiftSum;

				// Create a reference after writing the start object tag so Uid attributes can be
				// inserted into that location of the output, instead of being inserted before it.
				_writtenObjects.Add(obj, new WrittenObjectData(offset));

				WritePropertyValues(obj, ownerDataType, offset);

				// Collection items are written after the object's own properties, as child
				// elements. Passing a null property makes a null item raise the general collection
				// error.
				IDataCollection collection = obj as IDataCollection;
				if (collection != null)
					WriteCollection(collection, ownerDataType, null);

				if (writeTags)
					WriteEndObject(objectElementName);

				if (_settings.CustomWriter != null)
					_settings.CustomWriter.EndWrite(obj);
			}

			/// <summary>
			/// Resets the state, the depth and _nsDefinitions, then makes the root type's namespace
			/// the default one. A processing instruction is emitted only when the root type's
			/// RootModelMetadata has a non-empty Version, and Name is added only when it is set
			/// too.
			/// </summary>
			public void WriteStartDocument(DataObject rootObject)
			{
				_state = State.StartDocument;

				// Actual value set in WriteXmlStartElement.
				_nsDefinitions = -1;
				_depth = 0;

				DataType rootObjectType = rootObject.GetDataType();
				_nsTable.DefaultAssemblyName = rootObjectType.AssemblyName;
				_nsTable.DefaultNamespace = rootObjectType.Namespace;
				_nsTable.DefaultXmlNamespace = NamespaceTable.GetXmlNamespace(rootObjectType.Namespace, rootObjectType.AssemblyName);

				RootModelMetadata rootModelMetadata = rootObject.GetDataType().GetMetadata<RootModelMetadata>();
				if (rootModelMetadata != null && !string.IsNullOrEmpty(rootModelMetadata.Version))
				{
					_output.Append("<?Synetors.Models");
					if (!string.IsNullOrEmpty(rootModelMetadata.Version))
						_output.Append(" version=\"").Append(rootModelMetadata.Version).Append('"');

					if (!string.IsNullOrEmpty(rootModelMetadata.Name))
						_output.Append(" name=\"").Append(rootModelMetadata.Name).Append('"');

					_output.Append("?>");
				}
			}

			void IDisposable.Dispose()
			{
			}

			#region IDataSerializationContext implementation

			/// <summary>
			/// Serializers call back here for prefixes. Any namespace added this way gets declared
			/// by WriteEndDocument like the others.
			/// </summary>
			string IDataSerializationContext.GetPrefix(DataType type)
			{
				return _nsTable.GetPrefix(type);
			}

			/// <summary>
			/// Splits at the first colon. "s:Circle" looks up prefix "s" and name "Circle", and an
			/// unknown prefix yields null. A name with no colon, or one ending in a colon, is
			/// looked up whole in the default XML namespace.
			/// </summary>
			DataType IDataSerializationContext.GetType(string typeName)
			{
				// Assume the format is "prefix:TypeName".

				int index = typeName.IndexOf(':');
				if (index != -1 && index < typeName.Length - 1)
				{
					return _nsTable.GetType(
						typeName.Substring(0, index),
						typeName.Substring(index + 1),
						true);
				}

				return DataTypeCatalog.GetDataType(_nsTable.DefaultXmlNamespace, typeName, true, true);
			}

			#endregion

			#region Private methods

			/// <summary>
			/// Examples: " a" and "a " need preserve, and so does "a  b" (two whitespace characters
			/// in a row). "a b" and the empty string do not.
			/// </summary>
			private static bool CheckNeedXmlSpacePreserve(string value)
			{
				bool preserveSpaces = false;

				// Leading or trailing whitespace, or two whitespace chars in a row, are lost
				// when reading unless xml:space="preserve" is set.

				if (value.Length > 0)
				{
					// leading whitespace = bad
					// ending whitespace = bad
					// whitespace > 2 chars in a row = bad

					if (char.IsWhiteSpace(value[0]))
						preserveSpaces = true;
					else if (char.IsWhiteSpace(value[value.Length - 1]))
						preserveSpaces = true;
					else
					{
						bool wasWhitespace = false;
						for (int i = 0; i < value.Length; i++)
						{
							if (char.IsWhiteSpace(value[i]))
							{
								if (wasWhitespace)
								{
									preserveSpaces = true;
									break;
								}

								wasWhitespace = true;
							}
							else
								wasWhitespace = false;
						}
					}
				}

				return preserveSpaces;
			}

			/// <summary>
			/// Returns the same string when it holds neither ',' nor '\'. Otherwise it copies the
			/// text up to the first such character and then prefixes each one with a backslash. For
			/// example "a,b\c" becomes "a\,b\\c". The pooled builder is reset before use and
			/// released after.
			/// </summary>
			private static string Escape(string value)
			{
				int lastOffset = -1;
				for (int i = 0; i < value.Length; i++)
				{
					char character = value[i];
					if (character == ',' || character == '\\')
					{
						lastOffset = i;
						break;
					}
				}

				if (lastOffset == -1)
					return value;

				// Escape any commas or backslashes by prepending them with a backslash char.
				StringBuilder escapedValue = DataPool.Get<StringBuilder>();
				escapedValue.Length = 0;
				escapedValue.Append(value, 0, lastOffset);
				for (int i = lastOffset; i < value.Length; i++)
				{
					char character = value[i];
					if (character == ',' || character == '\\')
					{
						if (lastOffset < i)
							escapedValue.Append(value, lastOffset, i - lastOffset);

						escapedValue.Append('\\');
						escapedValue.Append(character);
						lastOffset = i + 1;
					}
				}

				if (lastOffset < escapedValue.Length)
					escapedValue.Append(value, lastOffset, value.Length - lastOffset);

				string result = escapedValue.ToString();
				DataPool.Release<StringBuilder>(escapedValue);
				return result;
			}

			private static DataProperty GetContentProperty(SerializationMetadata metadata, DataObject obj)
			{
				// A type without SerializationMetadata, or with an empty Content name, has no
				// content property.
				if (metadata != null && !string.IsNullOrEmpty(metadata.Content))
					return obj.GetDataType().GetProperty(metadata.Content, true, true);

				return null;
			}

			/// <summary>
			/// Only properties declared as Object are refined. An unset binding value (HasValue
			/// false) stays Object, and a binding wrapper is unwrapped first. A DataObject gives
			/// its own data type, any other non-null value is looked up by its CLR type, and null
			/// stays Object.
			/// </summary>
			private static DataType GetPropertyValueType(DataProperty property, object value)
			{
				DataType type = property.Type;
				if (type == DataBuiltInTypes.Object)
				{
					DataBindingSerializedValue serializedValue = value as DataBindingSerializedValue;
					if (serializedValue != null)
					{
						if (!serializedValue.HasValue)
							return type;

						value = serializedValue.Value;
					}

					DataObject objValue = value as DataObject;
					if (objValue != null)
						type = objValue.GetDataType();
					else if (value != null)
						type = DataTypeCatalog.GetDataType(value.GetType());
				}

				return type;
			}

			/// <summary>
			/// Attributes take values the format can express as strings: serializable values, null,
			/// NoValue, and collections whose items all serialize to strings. In XAML a DataObject
			/// never goes in an attribute, neither as the value nor as an item of an Object-typed
			/// list.
			/// </summary>
			private bool CanBeSerializedInAttribute(DataProperty property, object value, string bindingExpression)
			{
				DataType valueType = GetPropertyValueType(property, value);
				DataObject valueObject = value as DataObject;

				// XAML doesn't allow setting objects as attribute values
				if (_settings.Format == DataXmlFormat.Xaml && valueObject != null)
					return false;

				// Some properties are strings or types that can be converted to strings.
				if (valueType.Serializer != null || value == null || value == DataBindingSerializedValue.NoValue)
					return true;

				if (valueType.IsCollection)
				{
					IDataCollection valueCollection = value as IDataCollection;

					// An empty list doesn't need separate tags.
					if (!string.IsNullOrEmpty(bindingExpression) &&
						valueCollection != null && valueCollection.Count == 0 && valueObject.CountExtensionProperty(IgnoreExtensionProperty) == 0)
					{
						return true;
					}

					// For Object-typed items, each runtime type is checked once while it repeats
					// in a row. Null items are skipped, so a list of only nulls passes.
					if (property.Type.ItemType == DataBuiltInTypes.Object)
					{
						Type currentType = null;
						for (int i = 0; i < valueCollection.Count; i++)
						{
							object item = ((IList)valueCollection)[i];
							if (item == null)
								continue;

							Type itemType = item.GetType();
							if (itemType == currentType)
								continue;

							currentType = itemType;
							DataType dataType = DataTypeCatalog.GetDataType(itemType);
							if (dataType.Serializer == null || (_settings.Format == DataXmlFormat.Xaml && item is DataObject))
							{
								// When there is at least one item that doesn't have a serializer, none of
								// the items will be serialized in an attribute.
								return false;
							}
						}

						return true;
					}
					else if (property.Type.ItemType.Serializer != null && valueObject.CountExtensionProperty(IgnoreExtensionProperty) == 0)
					{
						// A list of an serializable type doesn't need separate tags by itself. However,
						// the list object might have extension properties (such as Id) that need persistence.
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Decides whether one property can be written as the element's own text or child,
			/// without a property element tag. A null contentProperty on return switches this off.
			/// contentValueProperty can be a nested object's property when the content value's type
			/// has SerializationMetadata of its own.
			/// </summary>
			private void GetContentValue(
				DataObject obj,
				DataPropertyValueCollection values,
				SerializationMetadata metadata,
				out DataProperty contentProperty,
				out DataProperty contentValueProperty,
				out object contentValue,
				out string contentStringValue,
				out bool contentPreserveSpaces)
			{
				contentValueProperty = null;
				contentValue = null;
				contentStringValue = null;
				contentPreserveSpaces = false;

				// Find and check the Content property.
				contentProperty = GetContentProperty(metadata, obj);
				if (contentProperty == null || !contentProperty.IsPersistent)
				{
					contentProperty = null;
					return;
				}

				// Text content would otherwise share the element with property elements. The
				// optimization is therefore kept only if every other value fits in an attribute.
				if (contentProperty.Type.Serializer != null)
				{
					// Check the properties that are only serialized in attributes.
					for (int i = 0; i < values.Count; i++)
					{
						object valueToUse = values[i].Value;
						string bindingExpression = ExtractBindingExpression(ref valueToUse);
						if (values[i].Property != null && values[i].Property != contentProperty)
						{
							if (!CanBeSerializedInAttribute(values[i].Property, valueToUse, bindingExpression))
							{
								// Turn off the Content optimization so the error about the property not
								// being serializable is generated later.
								contentProperty = null;
								return;
							}
						}
					}
				}

				// Once the content entry is found the method returns. Not finding it means the
				// value was default or removed.
				for (int i = 0; i < values.Count; i++)
				{
					if (values[i].Property == contentProperty)
					{
						object valueToUse = values[i].Value;
						string bindingExpression = ExtractBindingExpression(ref valueToUse);
						if (valueToUse == null)
						{
							contentProperty = null; // Needs the property tag for null
							return;
						}

						if (bindingExpression != null)
						{
							contentProperty = null; // Needs the property tag for bindings
							return;
						}

						// Only collection values are checked here for extension properties that
						// need their own tag.
						if (contentProperty.Type.IsCollection)
						{
							DataObject collection = valueToUse as DataObject;
							if (collection != null)
							{
								// Make sure the collection Id is generated so that contained objects don't get wrongly bound to the collection.
								if (_settings.GenerateId)
									DataId.GenerateUuid(collection);

								// Collections with persistent extension properties (such as Uuid) can't be represented by their Content.
								if (collection.CountExtensionProperty(IgnoreExtensionProperty) > 0)
								{
									contentProperty = null; // Needs the property tag for extension properties
									return;
								}
							}
						}

						DataPropertyValue value = values[i];
						SerializationMetadata newMetadata = contentProperty.Type.GetMetadata<SerializationMetadata>();
						// No metadata on the content type means the content is the value itself,
						// not a nested object's content.
						if (newMetadata == null)
						{
							contentValueProperty = contentProperty;
							contentValue = value.Value;

							// Check if the value type is a data type (must use Content property tag).
							DataType valueType = contentProperty.Type;
							if (valueType.Serializer != null)
							{
								// For Object-typed content, a string value switches the
								// optimization off. Any other value keeps it, with no precomputed
								// text, so WritePropertyValue decides how to write it.
								if (valueType == DataBuiltInTypes.Object)
								{
									if (contentValue is string)
										contentProperty = null;

									return;
								}

								// The text is escaped the way WriteAttributeValue escapes
								// attributes. In XmlSerializer format "#x" becomes "##x", and in
								// XAML "{x}" becomes "{}{x}".
								contentStringValue = Serialize(valueType, values[i].Value);
								// The reader reads content text like an attribute value, so a leading marker is escaped the same way.
								if (contentStringValue.Length > 0 && ((_format == DataXmlFormat.XmlSerializer && contentStringValue[0] == '#') || (_format == DataXmlFormat.Xaml && contentStringValue[0] == '{')))
									contentStringValue = (_format == DataXmlFormat.Xaml ? "{}" : "#") + contentStringValue;
								contentPreserveSpaces = CheckNeedXmlSpacePreserve(contentStringValue);
							}
						}
						else
						{
							DataObject valueObject = (DataObject)value.Value;

							// Make sure the object Id is generated before counting its extension properties.
							if (_settings.GenerateId)
								DataId.GenerateUuid(valueObject);

							if (valueObject.CountExtensionProperty(IgnoreExtensionProperty) > 0)
							{
								contentProperty = null; // Needs the property tag for extension properties
								return;
							}

							// This pooled writer is released below. The nested values are needed
							// only for the recursive check.
							DataPropertyValueCollection contentValues = GetObjectValues(valueObject, out DataPropertyValueCollectionWriter contentValuesWriter);

							// Don't check the persistence of the nested Content properties because it's obtained from the types.
							GetContentValue(valueObject, contentValues, newMetadata,
								out DataProperty contentProperty2, out contentValueProperty,
								out contentValue, out contentStringValue, out contentPreserveSpaces);

							// Accepted only when the nested object's own content property holds
							// the value directly. A chain deeper than one nested object returns a
							// different or null property, which also switches the optimization
							// off.
							if (contentProperty2 == null || contentProperty2 != contentValueProperty)
								contentProperty = null; // Needs the property tag for content in different object

							// Recycle the writer.
							contentValuesWriter.Clear();
							DataPool.Release<DataPropertyValueCollectionWriter>(contentValuesWriter);
						}

						return;
					}
				}

				// Don't write an empty Content property tag.
				contentProperty = null;
			}

			/// <summary>
			/// Returns true for extension properties that need not be persisted. Non-empty
			/// collections and content objects count only the properties this predicate rejects.
			/// </summary>
			private bool IgnoreExtensionProperty(DataProperty property)
			{
				// The object Id is not persisted unless the settings include it.
				if (!_settings.IncludeId && property == DataId.UuidExtensionProperty)
					return true;

				// Not persistent or unknown extension property (not loaded DLL).
				if (!property.IsPersistent)
					return true;

				return false;
			}

			/// <summary>
			/// In XmlSerializer format a normal property is written as "Width", an extension owned
			/// by a type assignable from ownerDataType as "_Width", and any other as
			/// "p:Owner.Width". In other formats a property found on the object's type gives
			/// "Width" in attributes and "p:Shape.Width" in elements, using the object's type name.
			/// </summary>
			private string GetPropertyReference(bool attribute, DataProperty property, DataType ownerDataType, DataType objectDataType)
			{
				if (_format == DataXmlFormat.XmlSerializer)
				{
					// Extension properties owned by object's type must be prefixed by underscore "_".
					if (!property.IsExtension)
						return property.Name;

					if (ownerDataType != null && property.OwnerDataType.IsAssignableFrom(ownerDataType))
						return "_" + property.Name;

					// Extension properties owned by a different type are completely qualified.
					return GetQualifiedPropertyName(property);
				}
				else
				{
					// If the property is owned by the current type (might be inherited too), the declaring type prefix and name isn't required on elements.

					if (!property.IsExtension && (property.OwnerDataType == objectDataType || objectDataType.GetProperty(property.Name) == property))
					{
						if (attribute)
							return property.Name;

						string prefix = _nsTable.GetPrefix(objectDataType);
						if (!string.IsNullOrEmpty(prefix))
							return prefix + ":" + objectDataType.Name + "." + property.Name;

						return objectDataType.Name + "." + property.Name;
					}
				}

				return GetQualifiedPropertyName(property);
			}

			/// <summary>
			/// Qualifies the name with the declaring type and its prefix. The prefix lookup may add
			/// a namespace that will need declaring.
			/// </summary>
			private string GetQualifiedPropertyName(DataProperty property)
			{
				DataType ownerType = property.OwnerDataType;
				string prefix = _nsTable.GetPrefix(ownerType);
				if (!string.IsNullOrEmpty(prefix))
					return prefix + ":" + ownerType.Name + "." + property.Name;

				return ownerType.Name + "." + property.Name;
			}

			/// <summary>
			/// The default namespace is handled at i = -1, then every entry that declares its
			/// prefix, in the order prefixes were first used. insertionPoint advances after each
			/// declaration so they stay in order.
			/// </summary>
			private void InsertNamespaceDeclarations()
			{
				if (_nsDefinitions == -1)
					return;

				int insertionPoint = _nsDefinitions;
				bool firstXmlns = true;
				for (int i = -1; i < _nsTable.Count; i++)
				{
					string xmlnsText = null;
					if (i == -1)
					{
						// Declare the default namespace.
						if (!string.IsNullOrEmpty(_nsTable.DefaultXmlNamespace))
							xmlnsText = " xmlns=\"" + _nsTable.DefaultXmlNamespace + "\"";
					}
					else
					{
						PrefixData prefixData = _nsTable[i];
						if (prefixData.DeclarePrefix)
						{
							string prefix;
							// Continuation lines are indented by _nsDefinitions + 1 spaces. When
							// the root tag starts the output, this lines them up with the first
							// xmlns.
							if (_settings.Indented && !firstXmlns)
								prefix = Environment.NewLine + new string(' ', _nsDefinitions + 1);
							else
								prefix = " ";

							xmlnsText = prefix + "xmlns:" + prefixData.Prefix + "=\"" + prefixData.XmlNamespace + "\"";
						}
					}

					if (xmlnsText != null)
					{
						_output.Insert(insertionPoint, xmlnsText);
						insertionPoint += xmlnsText.Length;
						if (firstXmlns)
						{
							if (_settings.Indented)
							{
								// Separate the first attribute from the namespace declaration.
								bool newLine = true;
								// No newline is added when the tag ends right there ("<Root>",
								// "<Root/>" or "<Root />"). insertionPoint is not advanced past
								// this newline, so later declarations go before it, and it ends up
								// separating all declarations from the first attribute.
								if (_output[insertionPoint] == '>' || _output[insertionPoint] == '/' ||
									(insertionPoint + 1 < _output.Length && (_output[insertionPoint + 1] == '>' || _output[insertionPoint + 1] == '/')))
								{
									newLine = false;
								}

								if (newLine)
									_output.Insert(insertionPoint, Environment.NewLine + new string(' ', _nsDefinitions));
							}

							firstXmlns = false;
						}
					}
				}
			}

			/// <summary>
			/// Inserts a Uid attribute into an earlier start tag. For example, a 12-character Uid
			/// at source 10 records (10,12). A later one at source 5 is placed at 5, bumps the
			/// first entry to (10,24) and adds (5,12). Source 20 then maps to output 44.
			/// </summary>
			private void InsertObjectId(int offset, string id)
			{
				int shiftedOffset = offset;

				// Adapt the offset to account for the Uid attributes already inserted before the target insertion point.
				int deltaLast = 0;

				if (_offsetShifts != null)
				{
					// Reverse search (earlier insertions can't be affected by later insertions).
					for (int i = _offsetShifts.Count - 1; i >= 0; i--)
					{
						// The last shift at or before the target offset already includes every
						// earlier insertion, because deltas are cumulative.
						if (offset >= _offsetShifts[i].SourceOffset)
						{
							deltaLast = _offsetShifts[i].Delta;
							shiftedOffset += deltaLast;
							break;
						}
					}
				}

				string idAttribute = GetWriterAttribute("Uid", id);
				_output.Insert(shiftedOffset, idAttribute);

				if (_offsetShifts == null)
					_offsetShifts = new List<OffsetShift>();

				// Re-adapt the offset of the existing inserts that are affected by this new insert.
				int backIndex = _offsetShifts.Count;
				while (backIndex > 0)
				{
					OffsetShift shift = _offsetShifts[backIndex - 1];
					// Entries at or after the new insertion point now sit further right by the
					// inserted length. Entries before it are unaffected.
					if (shift.SourceOffset < offset)
						break;

					_offsetShifts[backIndex - 1] = new OffsetShift(shift.SourceOffset, shift.Delta + idAttribute.Length);
					backIndex--;
				}

				_offsetShifts.Insert(backIndex, new OffsetShift(offset, idAttribute.Length + deltaLast));
				_offsetShiftSum += idAttribute.Length;
			}

			/// <summary>
			/// Builds the attribute with a leading space, prefixed with the format's prefix when
			/// that is not empty.
			/// </summary>
			private string GetWriterAttribute(string name, string value)
			{
				string writerPrefix = _nsTable.GetPrefix(_format);
				if (string.IsNullOrEmpty(writerPrefix))
					return " " + name + "=\"" + value + "\"";

				return " " + writerPrefix + ":" + name + "=\"" + value + "\"";
			}

			private void LoadObjectElementName()
			{
				string writerPrefix = _nsTable.GetPrefix(_format);
				_objectElementName = string.IsNullOrEmpty(writerPrefix) ? "Object" : writerPrefix + ":Object";
			}

			/// <summary>
			/// The checks run in order: collections and NoValue are always written in full. A
			/// custom writer's choice or an earlier full write forces a reference, then the
			/// settings callback is asked, and finally the external documents.
			/// </summary>
			private bool ShouldWriteObjectAsReference(DataObject obj)
			{
				// 'NoValue' is never written as a reference.
				// collection objects are never written as a reference.
				if ((obj is IDataCollection || obj == DataBindingSerializedValue.NoValue))
					return false;

				if ((_settings.CustomWriter != null && _settings.CustomWriter.ShouldWriteAsReference(obj)) ||
					_writtenObjects.ContainsKey(obj))
				{
					return true;
				}

				// Check whether the object should be written as a reference (in the settings function).
				if (_settings.WriteAsReference != null && _settings.WriteAsReference(obj))
					return true;

				if (_settings.ExternalDocuments != null)
				{
					for (int i = 0; i < _settings.ExternalDocuments.Length; i++)
					{
						if (_settings.ExternalDocuments[i].Contains(obj))
							return true;
					}
				}

				return false;
			}

			private void WriteArray(Array array, DataType ownerDataType, DataProperty property)
			{
				foreach (object item in array)
					WriteItem(item, ownerDataType, property);
			}

			/// <summary>
			/// A null string value throws. Other nulls become "#null", or "{x:Null}" with the XAML
			/// prefix, which adds that namespace to the table. NoValue, or a collection of items
			/// without a serializer, writes no literal, so only a binding expression can appear.
			/// </summary>
			private void WriteAttributeValue(
				DataProperty property,
				object value,
				DataType ownerDataType,
				DataType objDataType,
				string bindingExpression)
			{
				string propertyReference = GetPropertyReference(true, property, ownerDataType, objDataType);
				DataType valueType = GetPropertyValueType(property, value);

				string valueString;
				if (value == null)
				{
					if (valueType == DataBuiltInTypes.String)
					{
						throw new ArgumentException(
							SR.NullValueFoundStringPropertiesCannotBeNull(property.Name, property.OwnerDataType.FullName));
					}

					if (_format == DataXmlFormat.XmlSerializer)
						valueString = "#null";
					else
					{
						string xamlPrefix = _nsTable.GetPrefix("http://schemas.microsoft.com/winfx/2006/xaml");
						valueString = "{" + xamlPrefix + ":Null}";
					}
				}
				else if (value == DataBindingSerializedValue.NoValue || (valueType.IsCollection && valueType.ItemType.Serializer == null))
					valueString = null;
				else
				{
					valueString = valueType.IsCollection ? Serialize((IDataCollection)value, valueType.ItemType) : Serialize(valueType, value);
					if (valueString.Length > 0)
					{
						// A leading marker is doubled or escaped so the reader does not take it as
						// special syntax: "#a" becomes "##a" and "{a}" becomes "{}{a}".
						if (_format == DataXmlFormat.XmlSerializer && valueString[0] == '#')
							valueString = "#" + valueString;
						else if (_format == DataXmlFormat.Xaml && valueString[0] == '{')
							valueString = "{}" + valueString;
					}
				}

				WriteXmlAttributeValue(propertyReference, valueString, bindingExpression);
			}

			/// <summary>
			/// Must run while the object's start tag is still open. Each entry it handles,
			/// including non-persistent ones, is reset so the later passes skip it. offset is where
			/// a Uid attribute will be placed.
			/// </summary>
			private void WriteAttributes(DataPropertyValueCollection values, DataType ownerDataType, DataType objDataType, DataProperty contentProperty, int offset)
			{
				// Serialize the property values as attributes and remove their entries from the list.
				for (int i = 0; i < values.Count; i++)
				{
					DataPropertyValue propertyValue = values[i];
					if (!propertyValue.Property.IsPersistent)
						values.Reset(i);
					else if (propertyValue.Property != contentProperty)
					{
						object valueToUse = propertyValue.Value;
						string bindingExpression = ExtractBindingExpression(ref valueToUse);
						DataObject valueObject = valueToUse as DataObject;
						if (valueObject != null && ShouldWriteObjectAsReference(valueObject))
						{
							string actualName = GetPropertyReference(true, propertyValue.Property, ownerDataType, objDataType);
							WriteObjectReference(actualName, null, valueObject, bindingExpression);
							values.Reset(i);
						}
						else if (CanBeSerializedInAttribute(propertyValue.Property, valueToUse, bindingExpression))
						{
							// When ids are included, the Uuid is placed through InsertObjectId
							// rather than appended. A later reference to the object then finds its
							// shift bookkeeping consistent.
							if (propertyValue.Property == DataId.UuidExtensionProperty)
							{
								// The Uuid property is not written as a regular attribute; when ids are included,
								// the Uid attribute is inserted in the offset of the object to preserve the references.
								if (_settings.IncludeId)
									InsertObjectId(offset, propertyValue.Value.ToString());
							}
							else
								WriteAttributeValue(propertyValue.Property, valueToUse, ownerDataType, objDataType, bindingExpression);
							
							values.Reset(i);
						}
					}
				}
			}

			/// <summary>
			/// Only unwraps when bindings are written (ModelsXml format with a bindings
			/// serializer). The value is replaced in place by the wrapped value, and the expression
			/// is returned.
			/// </summary>
			private string ExtractBindingExpression(ref object value)
			{
				if (WriteBindings())
				{
					DataBindingSerializedValue serializedValue = value as DataBindingSerializedValue;
					if (serializedValue != null)
					{
						value = serializedValue.Value;
						return serializedValue.BindingExpression;
					}
				}

				return null;
			}

			/// <summary>
			/// Handles the entries left after WriteAttributes. Each becomes a property element, or
			/// a reference element for repeated objects.
			/// </summary>
			private void WriteChildElements(DataPropertyValueCollection values, DataType ownerDataType, DataType objDataType, DataProperty contentProperty)
			{
				// Serialize the remaining property values as child elements.
				for (int i = 0; i < values.Count; i++)
				{
					DataProperty property = values[i].Property;
					if (property != null && property.IsPersistent && property != contentProperty)
					{
						object value = values[i].Value;
						DataType datatype = GetPropertyValueType(property, value);
						string bindingExpression = ExtractBindingExpression(ref value);
						DataObject dataObject = value as DataObject;

						// Empty collections are written with the default value.
						if (datatype.IsCollection && property.DefaultValue == null)
						{
							IDataCollection collection = dataObject as IDataCollection;
							if (collection != null && collection.Count == 0 && dataObject.CountExtensionProperty(IgnoreExtensionProperty) == 0)
							{
								// Don't serialize empty collections without extension properties to write.
								continue;
							}
						}

						if ((dataObject != null && ShouldWriteObjectAsReference(dataObject)))
							WritePropertyInElementAsRef(property, dataObject, ownerDataType, objDataType, bindingExpression);
						else
							WritePropertyInElement(property, value, ownerDataType, objDataType, bindingExpression);
					}
				}
			}

			private void WriteCollection(IDataCollection collection, DataType ownerDataType, DataProperty property)
			{
				for (int i = 0; i < collection.Count; i++)
				{
					object item = ((IList)collection)[i];
					WriteItem(item, ownerDataType, property);
				}
			}

			private void WriteContent(DataProperty contentValueProperty, object contentValue, string contentStringValue, bool contentPreserveSpaces, DataType objDataType)
			{
				WritePropertyValue(contentValueProperty, contentValue, objDataType, true, contentStringValue, contentPreserveSpaces);
			}

			private void WriteEndObject(string elementName)
			{
				WriteXmlEndElement(elementName);
			}

			/// <summary>
			/// Four spaces per nesting level, and only when the settings ask for indentation.
			/// </summary>
			private void WriteIndentation()
			{
				if (_settings.Indented)
				{
					for (int i = 0; i < _depth; i++)
						_output.Append("    ");
				}
			}

			/// <summary>
			/// A DataObject becomes a full element. null throws, naming the property when there is
			/// one. Any other value needs a data type with a serializer and is written as a typed
			/// element holding its text.
			/// </summary>
			private void WriteItem(object item, DataType ownerDataType, DataProperty property)
			{
				DataObject valueObject = item as DataObject;
				if (valueObject != null)
				{
					WriteObject(valueObject, ownerDataType, writeTags: true);
					return;
				}

				if (item == null)
				{
					if (property == null)
						throw new DataException(string.Format(CultureInfo.InvariantCulture, SR.CollectionWithNullValuesNotSupported));

					throw new DataException(SR.CollectionWithNullValuesNotSupportedInProperty(property.Name));
				}

				DataType itemType = DataTypeCatalog.GetDataType(item.GetType(), false);
				if (itemType == null || itemType.Serializer == null)
				{
					throw new DataException(SR.NonDataObjectsMustProvideASerializer(
						item.GetType().FullName, typeof(DataObject).Name));
				}

				WriteObjectWithSerializer(item, itemType);
			}

			/// <summary>
			/// Returns "$" plus a number that is stable per object. newId is true only on an
			/// object's first reference in this document.
			/// </summary>
			private string GetLocalId(DataObject obj, out bool newId)
			{
				if (_localReferences == null)
					_localReferences = new Dictionary<DataObject, int>();

				string str;
				if (_localReferences.TryGetValue(obj, out int id))
				{
					newId = false;
					str = id.ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					newId = true;
					_lastReferenceId++;
					str = _lastReferenceId.ToString(CultureInfo.InvariantCulture);
					_localReferences[obj] = _lastReferenceId;
				}

				return '$' + str;
			}

			/// <summary>
			/// Writes a reference in one of three forms: an attribute ("#id" in XmlSerializer
			/// format, otherwise "{Reference id}"), a property element with a Ref attribute, or an
			/// Object element with Ref. With local ids, a XAML attribute reads "{Reference $1}".
			/// </summary>
			private void WriteObjectReference(string attributeName, string propertyElement, DataObject obj, string bindingExpression)
			{
				bool newId;
				string id;
				if (_settings.IncludeId)
					id = DataId.GenerateUuid(obj, out newId).ToString();
				else
					id = GetLocalId(obj, out newId);

				// Insert the Uid attribute into the already written object the first time it's referenced.
				if (newId && _writtenObjects.TryGetValue(obj, out WrittenObjectData writtenObjectData))
					InsertObjectId(writtenObjectData.Offset, id);

				if (attributeName != null)
				{
					string refValue;
					if (_format == DataXmlFormat.XmlSerializer)
						refValue = "#" + id;
					else
						refValue = "{Reference " + id + "}";

					WriteXmlAttributeValue(attributeName, refValue, bindingExpression);
				}
				else if (propertyElement != null)
				{
					WriteXmlStartElement(propertyElement, bindingExpression);
					string writerPrefix = _nsTable.GetPrefix(_format);
					if (!string.IsNullOrEmpty(writerPrefix))
						WriteXmlAttributeValue(writerPrefix + ":Ref", id, null);
					else
						WriteXmlAttributeValue("Ref", id, null);

					WriteXmlEndElement(propertyElement);
				}
				else
				{
					if (_objectElementName == null)
						LoadObjectElementName();

					WriteXmlStartElement(_objectElementName, bindingExpression);
					WriteXmlAttributeValue("Ref", id, null);
					WriteXmlEndElement(_objectElementName);
				}

				IDataReferenceListener listener = _settings.ReferenceListener;
				if (listener != null)
					listener.OnReferenceWritten(obj);
			}

			/// <summary>
			/// The xml:space attribute must be written while the start tag is still open, before
			/// the text closes it.
			/// </summary>
			private void WriteObjectWithSerializer(object obj, DataType type)
			{
				string objectElementName = WriteStartObject(type);
				string str = Serialize(type, obj);
				bool preserveSpaces = CheckNeedXmlSpacePreserve(str);
				if (preserveSpaces)
					WriteXmlSpacePreserve();

				WriteXmlElementValue(str, preserveSpaces);
				WriteEndObject(objectElementName);
			}

			private void WritePropertyInElement(DataProperty property, object value, DataType ownerDataType, DataType objDataType, string bindingExpression)
			{
				string elementName = GetPropertyReference(false, property, ownerDataType, objDataType);
				WriteXmlStartElement(elementName, bindingExpression);
				WritePropertyValue(property, value, objDataType, false, null, false);
				WriteXmlEndElement(elementName);
			}

			private void WritePropertyInElementAsRef(DataProperty property, DataObject obj, DataType ownerDataType, DataType objDataType, string bindingExpression)
			{
				string elementName = GetPropertyReference(false, property, ownerDataType, objDataType);
				WriteObjectReference(null, elementName, obj, bindingExpression);
			}

			/// <summary>
			/// Arrays are written item by item. Non-objects, or content with precomputed text,
			/// become element text. Objects are written recursively, and whether they get their own
			/// type tag depends on the format and the value type.
			/// </summary>
			private void WritePropertyValue(DataProperty property, object value, DataType objDataType, bool isContent, string contentStringValue, bool contentPreserveSpaces)
			{
				DataType type = GetPropertyValueType(property, value);

				if (type.IsArray)
				{
					WriteArray((Array)value, objDataType, property);
					return;
				}

				DataObject dataObject = value as DataObject;

				if (dataObject == null || contentStringValue != null)
				{
					string str;
					if (contentStringValue == null)
					{
						// Convert simple types to a string (can't have extensions or child properties).
						if (type.Serializer == null)
							throw new DataException(SR.NonDataObjectsMustProvideASerializer(type.FullName, typeof(DataObject).Name));

						str = Serialize(type, value);
					}
					else
						str = contentStringValue;

					bool preserveSpaces;
					if (!isContent)
					{
						// xml:space preserve must be written in the same element, not a parent or child.
						preserveSpaces = CheckNeedXmlSpacePreserve(str);
						// Written while the property element's start tag is still open, since the
						// attribute must be on the element that holds the text.
						if (preserveSpaces)
							WriteXmlSpacePreserve();
					}
					else
						preserveSpaces = contentPreserveSpaces;

					WriteXmlElementValue(str, preserveSpaces);
					return;
				}

				// For XmlSerializer, try to comply with the supported class structure, that allows inner objects only for properties of unspecialized types.
				bool writeTags = true;
				// In XmlSerializer format, only an object whose type exactly matches the declared
				// type is written without tags. Collections are not exempt here, because the else
				// branch is not reached.
				if (!isContent && _format == DataXmlFormat.XmlSerializer)
				{
					if (dataObject.GetDataType() == property.Type)
						writeTags = false;
				}
				else if (type.IsCollection)
				{
					// Write the collection objects without a tag.
					writeTags = false;
				}

				WriteObject(dataObject, objDataType, writeTags);
			}

			/// <summary>
			/// The order matters. Content is decided first, because it changes what may go in
			/// attributes. Attributes and xml:space are written while the start tag is open, then
			/// child elements, then the content. The pooled values writer is released last, once
			/// nothing reads its values.
			/// </summary>
			private void WritePropertyValues(DataObject obj, DataType ownerDataType, int offset)
			{
				DataType objDataType = obj.GetDataType();
				SerializationMetadata metadata = objDataType.GetMetadata<SerializationMetadata>();

				// This returns the non-default values.
				DataPropertyValueCollection values = GetObjectValues(obj, out DataPropertyValueCollectionWriter valuesWriter);

				// The data type must specify SerializationMetadata for a property to be serialized as element value.

				DataProperty contentProperty;
				DataProperty contentValueProperty;
				object contentValue;
				string contentStringValue;
				bool contentPreserveSpaces;
				GetContentValue(obj, values, metadata, out contentProperty, out contentValueProperty, out contentValue, out contentStringValue, out contentPreserveSpaces);

				// Output the property value attributes.
				WriteAttributes(values, ownerDataType, objDataType, contentProperty, offset);

				// Set xml:space=preserve for element content that needs its spacing kept.
				if (contentPreserveSpaces)
					WriteXmlSpacePreserve();

				// Output any remaining property values, using separate XML elements.
				WriteChildElements(values, ownerDataType, objDataType, contentProperty);

				if (contentProperty != null)
				{
					// Output the content.
					WriteContent(contentValueProperty, contentValue, contentStringValue, contentPreserveSpaces, objDataType);
				}

				// Recycle the writer.
				valuesWriter.Clear();
				DataPool.Release<DataPropertyValueCollectionWriter>(valuesWriter);
			}

			/// <summary>
			/// The returned values belong to the pooled writer. The caller must Clear and Release
			/// it once done with them. After default values are dropped, the custom writer and the
			/// bindings serializer may adjust the list before it is sorted.
			/// </summary>
			private DataPropertyValueCollection GetObjectValues(DataObject obj, out DataPropertyValueCollectionWriter valuesWriter)
			{
				valuesWriter = DataPool.Get<DataPropertyValueCollectionWriter>();

				valuesWriter.Prepare(_settings.Format == DataXmlFormat.Xaml && _settings.GenerateId);

				// Get the property values of the object and drop the default ones.
				DataSerializer.Write(valuesWriter, obj);

				valuesWriter.RemoveDefaultValues();

				if (_settings.CustomWriter != null)
					_settings.CustomWriter.PrepareValuesToWrite(obj, valuesWriter.Values);

				DataPropertyValueCollection values = valuesWriter.Values;

				if (WriteBindings())
					_settings.BindingsSerializer.LoadBindingsToWrite(obj, values);

				// Order extension properties after non-extension properties.
				values.Sort(PersistenceComparer.Instance);

				return values;
			}

			/// <summary>
			/// Generic types also get a TypeArguments attribute listing each argument type with its
			/// prefix.
			/// </summary>
			private string WriteStartObject(DataType type)
			{
				string prefix = _nsTable.GetPrefix(type);
				string elementName = string.IsNullOrEmpty(prefix) ? type.Name : prefix + ":" + type.Name;
				WriteXmlStartElement(elementName, null);

				if (type.TypeArguments.Length > 0)
					WriteXmlTypeArgumentsAttribute(type.TypeArguments);

				return elementName;
			}

			/// <summary>
			/// With bindings enabled, an empty literal followed by a binding gets "{}" (XAML) or
			/// "#empty" (XmlSerializer), so "" with binding "Path" in XAML gives "{}{Path}". A
			/// literal ending in '}' without a binding gets "{}" appended, so "a}" is written
			/// "a}{}".
			/// </summary>
			private void WriteXmlAttributeValue(string name, string value, string bindingExpression)
			{
				_output.Append(" ");
				_output.Append(name);
				_output.Append("=\"");

				if (!WriteBindings())
					XmlUtility.XmlEncodeAttribute(value, _output);
				else
				{
					// Encode the non-binding expression.
					if (value != null)
						XmlUtility.XmlEncodeAttribute(value, _output);

					// Encode the binding expression and add the braces.
					if (bindingExpression != null)
					{
						if (value != null && value.Length == 0)
						{
							// Empty string without escaping is null for bindings - need to add a non-empty space
							if (_format == DataXmlFormat.Xaml)
								_output.Append("{}");
							else if (_format == DataXmlFormat.XmlSerializer)
								_output.Append("#empty");
						}

						_output.Append('{');
						XmlUtility.XmlEncodeAttributeNoBraces(bindingExpression, _output);
						_output.Append('}');
					}
					else
					{
						if (!string.IsNullOrEmpty(value) && value[value.Length - 1] == '}')
						{
							// An empty escape '{}' must be appended after the '}' to distinguish a not binding value
							// from a binding expression when deserializing.
							_output.Append("{}");
						}
					}
				}

				_output.Append("\"");
			}

			/// <summary>
			/// When the start tag is still open it is closed, and the state becomes
			/// ContentOnlyValue so the end tag follows on the same line. With preserve, trailing
			/// whitespace such as indentation or newlines is trimmed from the output first, so none
			/// is kept in the value.
			/// </summary>
			private void WriteXmlElementValue(string value, bool preserveSpaces)
			{
				if (_state == State.StartElement)
				{
					_output.Append(">");
					_state = State.ContentOnlyValue;
				}
				else if (!preserveSpaces)
					WriteIndentation();

				if (preserveSpaces)
				{
					while (_output.Length > 0)
					{
						if (!char.IsWhiteSpace(_output[_output.Length - 1]))
							break;

						_output.Length -= 1;
					}
				}

				XmlUtility.XmlEncodeElement(value, _output);

				if (_state != State.ContentOnlyValue && _settings.Indented && !preserveSpaces)
					_output.AppendLine();
			}

			/// <summary>
			/// Depth is lowered first, so the end tag is indented to match its start tag. An
			/// element with nothing written inside is closed with " /&gt;".
			/// </summary>
			private void WriteXmlEndElement(string name)
			{
				_depth--;

				if (_state == State.StartElement)
				{
					_output.Append(" />");
					if (_settings.Indented)
						_output.AppendLine();
				}
				else
				{
					if (_state != State.ContentOnlyValue)
						WriteIndentation();

					_output.Append("</");
					_output.Append(name);
					_output.Append(">");
					if (_settings.Indented)
						_output.AppendLine();
				}

				_state = State.Content;
			}

			private void WriteXmlSpacePreserve()
			{
				WriteXmlAttributeValue("xml:space", "preserve", null);
			}

			/// <summary>
			/// A pending parent start tag is closed before the new one. The first start tag written
			/// records where the xmlns declarations go. A binding expression becomes a Bind
			/// attribute with the format's prefix.
			/// </summary>
			private void WriteXmlStartElement(string name, string bindingExpression)
			{
				if (_state == State.StartElement)
				{
					_output.Append(">");
					if (_settings.Indented)
						_output.AppendLine();
				}

				WriteIndentation();
				_output.Append('<');
				_output.Append(name);
				_state = State.StartElement;

				_depth++;

				// The first element is the root. The namespace declarations are inserted after its name.
				if (_nsDefinitions == -1)
					_nsDefinitions = _output.Length;

				if (bindingExpression != null)
				{
					string prefix = _nsTable.GetPrefix(_format);
					WriteXmlAttributeValue(prefix + ":Bind", bindingExpression, null);
				}
			}

			/// <summary>
			/// Builds the list of type arguments, each with its prefix, for example "p:A,q:B". The
			/// prefix lookups may add namespaces to declare.
			/// </summary>
			private void WriteXmlTypeArgumentsAttribute(DataType[] typeArguments)
			{
				StringBuilder arguments = DataPool.Get<StringBuilder>();
				arguments.Length = 0;
				for (int i = 0; i < typeArguments.Length; i++)
				{
					DataType argument = typeArguments[i];
					if (i != 0)
						arguments.Append(",");

					string prefix = _nsTable.GetPrefix(argument);
					if (!string.IsNullOrEmpty(prefix))
					{
						arguments.Append(prefix);
						arguments.Append(':');
					}

					arguments.Append(argument.Name);
				}

				string value = arguments.ToString();
				DataPool.Release<StringBuilder>(arguments);

				string writerPrefix = _nsTable.GetPrefix(_format);
				WriteXmlAttributeValue(writerPrefix + ":TypeArguments", value, null);
			}

			private bool WriteBindings()
			{
				return _settings.BindingsSerializer != null && _settings.Format == DataXmlFormat.ModelsXml;
			}

			/// <summary>
			/// An Object-typed value uses the serializer of its runtime type when the catalog knows
			/// that type and it has one. Otherwise the declared type's serializer is used. This
			/// writer is passed as context, so serializers can resolve prefixes and types.
			/// </summary>
			private string Serialize(DataType type, object value)
			{
				// The declared type can be Object, so use the serializer of the value's actual type when there is one.
				if (type == DataBuiltInTypes.Object)
				{
					bool allowProxies = false;
					bool throwOnFailure = false;
					DataType finalType = DataTypeCatalog.GetDataType(value.GetType(), allowProxies, throwOnFailure);
					if (finalType != null)
					{
						if (finalType.Serializer != null)
							return finalType.Serializer.ObjectToString(finalType, value, this);
					}
				}

				return type.Serializer.ObjectToString(type, value, this);
			}

			/// <summary>
			/// A null or empty collection gives the empty string. Items are joined with commas
			/// after escaping, so the items "a,b" and "c" give "a\,b,c".
			/// </summary>
			private string Serialize(IDataCollection collection, DataType itemType)
			{
				if (collection == null || collection.Count == 0)
					return string.Empty;

				StringBuilder items = DataPool.Get<StringBuilder>();
				items.Length = 0;
				for (int i = 0; i < collection.Count; i++)
				{
					if (i != 0)
						items.Append(',');

					// The items are comma-separated, with commas and backslashes in the items escaped.
					items.Append(Escape(Serialize(itemType, ((IList)collection)[i])));
				}

				string value = items.ToString();
				DataPool.Release<StringBuilder>(items);
				return value;
			}

			#endregion
		}
	}
}
