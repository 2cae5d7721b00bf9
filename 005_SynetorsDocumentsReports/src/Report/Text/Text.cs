using System.Collections.Generic;
using System.Text;

namespace Synetors.Documents.Reports.Report.Text
{
    /// <summary>
    /// Text wrapped at word breaks within its box less its paddings, each line placed by the
    /// horizontal alignment and the lines together by the vertical one; what does not fit is cut.
    /// </summary>
    public interface IText
    {
        Width Width { get; set; }

        Height Height { get; set; }

        Background Background { get; set; }

        Paddings Paddings { get; }

        TextStyle Style { get; }

        ContentAlignment Alignment { get; }

        void AddContent(string content);
    }

    /// <summary>
    /// Font and brush of a text; without them the text is drawn in DejaVu Sans 10 pt, black.
    /// </summary>
    public class TextStyle
    {
        public Graphics.Font Font { get; set; }

        public Graphics.Brush Brush { get; set; }
    }

    internal class Text : Element, IText
    {
        private readonly Paddings _paddings = new Paddings();
        private readonly TextStyle _style = new TextStyle();
        private readonly ContentAlignment _alignment = new ContentAlignment();
        private readonly StringBuilder _content = new StringBuilder();

        public Paddings Paddings
        {
            get { return this._paddings; }
        }

        public TextStyle Style
        {
            get { return this._style; }
        }

        public ContentAlignment Alignment
        {
            get { return this._alignment; }
        }

        internal string Content
        {
            get { return this._content.ToString(); }
        }

        /// <summary>
        /// The content, a character each.
        /// </summary>
        internal IEnumerable<Atoms.Atom> Atoms
        {
            get
            {
                for (int i = 0; i < this._content.Length; i++)
                {
                    yield return new Atoms.Char(this._content[i]);
                }
            }
        }

        public void AddContent(string content)
        {
            this._content.Append(content);
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
