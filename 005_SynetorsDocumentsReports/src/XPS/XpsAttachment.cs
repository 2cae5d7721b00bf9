/*
 * Holds a file to embed with the document: its name, an optional MIME type and a content stream.
 * AttachmentCollection is a plain list of them. Name and content are required, while the MIME type
 * may be null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Synetors.Documents.Reports.XPS
{
    internal class Attachment
    {
        #region Private Members

        private string _name;
        private string _mimeType;
        private Stream _content;

        #endregion // Private Members

        public Attachment(string name, string mimeType, Stream content)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            if (content == null)
                throw new ArgumentNullException("content");

            _name = name;
            _mimeType = mimeType;
            // The stream is kept as given, not copied, so later changes to its position or state
            // show through Content.
            _content = content;
        }

        public Stream Content
        {
            get { return _content; }
        }

        public string MimeType
        {
            get { return _mimeType; }
        }

        public string Name
        {
            get { return _name; }
        }
    }

    internal class AttachmentCollection : List<Attachment>
    {
    }
}
