using System;
using System.Collections.Generic;
using Synetors.Documents.Reports.Report.Text.Atoms;

namespace Synetors.Documents.Reports.Report
{
    /// <summary>
    /// Walks a report's tree in document order: Process when it reaches an element, Exit when it
    /// has been through the element's content. Every member does nothing until overridden.
    /// </summary>
    internal abstract class Visitor
    {
        public virtual void Process(Section.Section section) { }

        public virtual void Exit(Section.Section section) { }

        public virtual void Process(Site site) { }

        public virtual void Exit(Site site) { }

        public virtual void Process(Group group) { }

        public virtual void Exit(Group group) { }

        public virtual void Process(Grid.Grid grid) { }

        public virtual void Exit(Grid.Grid grid) { }

        public virtual void Process(Grid.GridCell cell) { }

        public virtual void Exit(Grid.GridCell cell) { }

        public virtual void Process(Text.Text text) { }

        public virtual void Exit(Text.Text text) { }

        public virtual void Process(Picture picture) { }

        public virtual void Exit(Picture picture) { }

        public virtual void Process(Rule rule) { }

        public virtual void Exit(Rule rule) { }
    }

    /// <summary>
    /// The document's properties.
    /// </summary>
    public interface IInfo
    {
        string Title { get; set; }

        string Subject { get; set; }

        string Author { get; set; }

        string Manager { get; set; }

        string Company { get; set; }

        string Creator { get; set; }

        string Copyright { get; set; }

        string Category { get; set; }

        string Keywords { get; set; }

        string Comments { get; set; }

        DateTime Created { get; set; }

        DateTime Modified { get; set; }
    }

    internal class Info : IInfo
    {
        public Info()
        {
            this.Created = this.Modified = DateTime.Now;
        }

        public string Title { get; set; }

        public string Subject { get; set; }

        public string Author { get; set; }

        public string Manager { get; set; }

        public string Company { get; set; }

        public string Creator { get; set; }

        public string Copyright { get; set; }

        public string Category { get; set; }

        public string Keywords { get; set; }

        public string Comments { get; set; }

        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }
    }
}

namespace Synetors.Documents.Reports.Report.Text.Atoms
{
    /// <summary>
    /// The kind of a piece of a text's content.
    /// </summary>
    internal enum AtomType
    {
        Char
    }

    /// <summary>
    /// A piece of a text's content.
    /// </summary>
    internal abstract class Atom
    {
        public abstract AtomType Type { get; }
    }

    /// <summary>
    /// One character of a text.
    /// </summary>
    internal class Char : Atom
    {
        public Char(char value)
        {
            this.Value = value;
        }

        public char Value { get; private set; }

        public override AtomType Type
        {
            get { return AtomType.Char; }
        }
    }
}
