/*
 * Emits XML for XPS markup into a memory stream through thin wrappers over an XML writer. Writer
 * uses an XmlTextWriter indented with tabs, while WriterSilverlight overrides every virtual member
 * to use an XmlWriter built from settings with no declaration or byte order mark, and splits
 * prefixed names into prefix and local name. Callers start the document, nest StartElement and
 * EndElement pairs with attributes written right after each start, then end the document and
 * flush. Stream hands back the underlying buffer.
 */
namespace Synetors.Documents.Reports.XPS
{
	using System;
	using System.IO;
	using System.Xml;



	internal class Writer
	{
		/// <summary>
		/// Protected so WriterSilverlight can set it; that class chains to the parameterless
		/// constructor and never sets the base _writer.
		/// </summary>
		protected MemoryStream _stream;
		private XmlTextWriter _writer;
		
		
		
		/// <summary>
		/// Leaves both fields null, so it only works for a subclass that overrides every member
		/// touching _writer.
		/// </summary>
		public Writer() {}


		public Writer(MemoryStream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			_stream = stream;
			// Encoding.UTF8 writes a byte order mark at the start of the stream.
			_writer = new XmlTextWriter(_stream, System.Text.Encoding.UTF8);
			
			_writer.Formatting = Formatting.Indented;
			_writer.IndentChar = '\t';
			_writer.Indentation = 1;
			_writer.QuoteChar = '\"';
		}


		public MemoryStream Stream
		{
			get
			{
				return _stream;
			}
		}


		public virtual void EndDocument()
		{
			_writer.WriteEndDocument();
		}

			
		public virtual void EndElement()
		{
			_writer.WriteEndElement();
		}
		
		
		public virtual void Flush()
		{
			_writer.Flush();
		}


		public virtual void SetAttribute(string name, string value)
		{
			// Null or empty values write no attribute at all, so optional attributes can be passed
			// without checks.
			if (!string.IsNullOrEmpty(value))
				_writer.WriteAttributeString(name, value);
		}

		
		public virtual void SetAttribute(string name, int value)
		{
			_writer.WriteAttributeString(name, value.ToString());
		}
		

		public virtual void SetAttribute(string name, float value)
		{
			_writer.WriteAttributeString(name, Utils.Converter.ToString(value, 3));
		}


		public virtual void SetAttribute(string name, Graphics.Matrix value)
		{
			if (value != null)
				_writer.WriteAttributeString(name, Utils.Converter.ToString(value));
		}


		public virtual void StartDocument()
		{
			_writer.WriteStartDocument();
		}
		
		
		public virtual void StartElement(string name)
		{
			_writer.WriteStartElement(name);
		}


		public virtual void StartElementWithNamespace(string name, string nmspace)
		{
			_writer.WriteStartElement(name, nmspace);
		}
		

		public virtual void WriteComment(string value)
		{
			if (value != null)
				_writer.WriteComment(value);
		}


		public virtual void WriteContent(string value)
		{
			if (value != null)
				_writer.WriteString(value);
		}


		public virtual void WriteContent(DateTime value)
		{
			// ToUniversalTime treats Local and Unspecified kinds as local time, so a local 14:30
			// in a UTC+2 zone is written as T12:30:00Z.
			_writer.WriteString(value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
		}
	}
	
	
	
	internal class WriterSilverlight : Writer
	{
		/// <summary>
		/// Hides the base _writer, which stays null here; every override writes through this one.
		/// </summary>
		private System.Xml.XmlWriter _writer;
		
		
		public WriterSilverlight(System.IO.MemoryStream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			_stream = stream;
			var settings = new System.Xml.XmlWriterSettings();
			// No byte order mark: XpsPage.FixContent cuts its wrapper elements at fixed offsets.
			settings.Encoding = new System.Text.UTF8Encoding(false);
			settings.Indent = true;
			settings.IndentChars = "\t";
			// Lines end in CR LF on every platform: XpsPage.FixContent counts the page footer's bytes.
			settings.NewLineChars = "\r\n";
			settings.OmitXmlDeclaration = true;
			// Drops namespace declarations that repeat one already in scope on an ancestor.
			settings.NamespaceHandling = System.Xml.NamespaceHandling.OmitDuplicates;
			_writer = System.Xml.XmlWriter.Create(_stream, settings);

		}


		public override void SetAttribute(string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
                // A name like x:Key is split into prefix x and local name Key; the null namespace
                // makes the writer resolve x from declarations already in scope.
                if (name.Contains(":"))
                {
                    string[] nameParts = name.Split(':');
                    string prefix = nameParts[0];
                    string localName = nameParts[1];
                    SetAttribute(prefix, localName, value);
                }
                else
                {
                    _writer.WriteAttributeString(name, value);
                }
			}
		}

		public void SetAttribute(string prefix, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
				_writer.WriteAttributeString(prefix, name, null, value);
		}


		public override void StartElementWithNamespace(string name, string xmlNamespace)
		{
			if (name.Contains(":"))
			{
				var props = name.Split(':');
				var prefix = props[0];
				var localName = props[1];
				_writer.WriteStartElement(prefix, localName, xmlNamespace);
			}
			else
			{
				_writer.WriteStartElement(null, name, xmlNamespace);
			}
		}


		public override void StartElement(string name)
		{
			if (name.Contains(":"))
			{
				var props = name.Split(':');
				var prefix = props[0];
				var localName = props[1];
				_writer.WriteStartElement(prefix, localName, null);
			}
			else
			{
				_writer.WriteStartElement(name, null);
			}
		}


		public override void SetAttribute(string name, int value)
		{
			_writer.WriteAttributeString(name, value.ToString());
		}


		public override void SetAttribute(string name, float value)
		{
			_writer.WriteAttributeString(name, Utils.Converter.ToString(value, 3));
		}


		public override void SetAttribute(string name, Graphics.Matrix value)
		{
			if (value != null)
				_writer.WriteAttributeString(name, Utils.Converter.ToString(value));
		}


		public override void EndElement()
		{
			_writer.WriteEndElement();
		}


		public override void Flush()
		{
			_writer.Flush();
		}


		/// <summary>
		/// Writes nothing, so the stream begins with the first element; OmitXmlDeclaration likewise
		/// keeps any declaration out.
		/// </summary>
		public override void StartDocument()
		{
		}


		public override void EndDocument()
		{
			// WriteEndDocument closes any elements still open.
			_writer.WriteEndDocument();
		}

		
		public override void WriteContent(string value)
		{
			if (value != null)
				_writer.WriteString(value);
		}


		public override void WriteContent(DateTime value)
		{
			_writer.WriteString(value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
		}


		public override void WriteComment(string value)
		{
			if (value != null)
				_writer.WriteComment(value);
		}
	}
}
