using System.Collections.Generic;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Documents.Reports.Report.Text;

namespace Synetors.Documents.Reports.Report
{
    /// <summary>
    /// A box placed at a point of its container: its sites are placed absolutely, at their own x and y.
    /// </summary>
    public interface ISite
    {
        Width Width { get; set; }

        Height Height { get; set; }

        Background Background { get; set; }

        Borders Borders { get; }

        /// <summary>
        /// Space around the site's box: the box starts Left and Top from the site's point.
        /// </summary>
        Paddings Paddings { get; }

        ISite AddSite(float x, float y);

        IGrid AddGrid(float x, float y);

        IGroup AddGroup(float x, float y);

        IImage AddImage(Graphics.Image image, float x, float y);

        IRule AddRule(float x, float y);
    }

    /// <summary>
    /// A box whose texts and rules stand one under another, placed as a block by its alignment.
    /// </summary>
    public interface IGroup
    {
        Width Width { get; set; }

        Height Height { get; set; }

        Background Background { get; set; }

        Borders Borders { get; }

        ContentAlignment Alignment { get; }

        IText AddText();

        IRule AddRule();
    }

    /// <summary>
    /// A picture; with KeepRatio it is fitted into its box with its own proportions, centred.
    /// </summary>
    public interface IImage
    {
        Width Width { get; set; }

        Height Height { get; set; }

        bool KeepRatio { get; set; }
    }

    /// <summary>
    /// A horizontal line across the room its container leaves.
    /// </summary>
    public interface IRule
    {
        Graphics.Pen Pen { get; set; }
    }

    /// <summary>
    /// The part every element has: where it lies in its container, its size, fill and borders.
    /// </summary>
    internal abstract class Element
    {
        private Width _width = AutoWidth.Instance;
        private Height _height = AutoHeight.Instance;
        private readonly Borders _borders = new Borders();

        internal float X { get; set; }

        internal float Y { get; set; }

        public Width Width
        {
            get { return this._width; }
            set { this._width = value ?? AutoWidth.Instance; }
        }

        public Height Height
        {
            get { return this._height; }
            set { this._height = value ?? AutoHeight.Instance; }
        }

        public Background Background { get; set; }

        public Borders Borders
        {
            get { return this._borders; }
        }

        /// <summary>
        /// Takes the visitor through the element and its content.
        /// </summary>
        public abstract void Process(Visitor visitor);
    }

    internal class Site : Element, ISite
    {
        private readonly Paddings _paddings = new Paddings();
        private readonly List<Element> _elements = new List<Element>();

        public Paddings Paddings
        {
            get { return this._paddings; }
        }

        internal List<Element> Elements
        {
            get { return this._elements; }
        }

        public ISite AddSite(float x, float y)
        {
            return this.Add(new Site(), x, y);
        }

        public IGrid AddGrid(float x, float y)
        {
            return this.Add(new Grid.Grid(), x, y);
        }

        public IGroup AddGroup(float x, float y)
        {
            return this.Add(new Group(), x, y);
        }

        public IImage AddImage(Graphics.Image image, float x, float y)
        {
            return this.Add(new Picture(image), x, y);
        }

        public IRule AddRule(float x, float y)
        {
            return this.Add(new Rule(), x, y);
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Element element in this._elements)
            {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }

        private T Add<T>(T element, float x, float y) where T : Element
        {
            element.X = x;
            element.Y = y;
            this._elements.Add(element);
            return element;
        }
    }

    internal class Group : Element, IGroup
    {
        private readonly ContentAlignment _alignment = new ContentAlignment();
        private readonly List<Element> _elements = new List<Element>();

        public ContentAlignment Alignment
        {
            get { return this._alignment; }
        }

        internal List<Element> Elements
        {
            get { return this._elements; }
        }

        public IText AddText()
        {
            Text.Text text = new Text.Text();
            this._elements.Add(text);
            return text;
        }

        public IRule AddRule()
        {
            Rule rule = new Rule();
            this._elements.Add(rule);
            return rule;
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Element element in this._elements)
            {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
    }

    internal class Picture : Element, IImage
    {
        internal Picture(Graphics.Image image)
        {
            this.Image = image;
        }

        internal Graphics.Image Image { get; private set; }

        public bool KeepRatio { get; set; }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }

    internal class Rule : Element, IRule
    {
        public Graphics.Pen Pen { get; set; }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
