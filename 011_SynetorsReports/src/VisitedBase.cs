/*
 * Drives a depth-first walk over a report tree, calling the visitor's VisitEnter before an item's
 * children and VisitLeave after them. A Report visits its Sections, a Section visits its Children,
 * and a Tabular visits its Cells. Labels, images, lines and charts have no children. Items reached
 * through Accept(ReportItem) are routed by their exact runtime type through a dictionary built in
 * the constructor. The visitor must implement IVisitor<T> for each type it receives, because each
 * call casts the visitor to that interface.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports
{
    internal class VisitedBase : IVisited
    {
        // *** Fields ***

        protected readonly IReportItemVisitor Visitor;
        //
        private readonly IDictionary<Type, Action<ReportItem>> _specificAccepts;

        // *** Constructor ***

        internal VisitedBase(IReportItemVisitor visitor)
        {
            DataContract.NotNull(visitor, "visitor");

            // Shared by every Accept overload; each casts it to the matching IVisitor<T>, so a
            // visitor lacking one of those interfaces throws InvalidCastException when that item
            // type is reached.
            this.Visitor = visitor;

            // Initialize the dictionary of specific accepts
            this._specificAccepts = new Dictionary<Type, Action<ReportItem>>
            {
                { typeof(Report), (report) => this.Accept((Report)report) },
                { typeof(Section), (section) => this.Accept((Section)section) },
                { typeof(Label), (label) => this.Accept((Label)label) },
                { typeof(Table), (table) => this.Accept((Table)table) },
                { typeof (Image), (image) => this.Accept((Image)image) },
                { typeof (HorizontalLine), (horizontalLine) => this.Accept((HorizontalLine)horizontalLine)},
                { typeof(Chart), (chart) => this.Accept((Chart)chart) }
            };
        }

        // *** Methods ***

        #region IVisited Members

        public virtual void Accept(ReportItem reportItem)
        {
            DataContract.NotNull(reportItem, "reportItem");

            // Determine the actual report item type
            Type reportItemType = reportItem.GetType();

            // Process it
            Action<ReportItem> specificAccept;
            // The lookup uses the exact type from GetType, so a subclass of a registered type, or
            // any unregistered type, matches nothing and is skipped silently together with its
            // children. The dictionary lambdas cast to the concrete type, so overload resolution
            // picks the typed Accept instead of calling back into this method.
            if (this._specificAccepts.TryGetValue(reportItemType, out specificAccept))
                specificAccept(reportItem);
        }

        #endregion

        public virtual void Accept(Report report)
        {
            DataContract.NotNull(report, "report");

            // Notify that we start visiting the report
            ((IVisitor<Report>)this.Visitor).VisitEnter(report);

            // Sections are taken in collection order, and each one is entered and left before the
            // report's own VisitLeave.
            foreach (Section section in report.Sections)
            {
                this.Accept(section);
            }

            // Notify that we are done visiting the report
            ((IVisitor<Report>)this.Visitor).VisitLeave(report);
        }

        public virtual void Accept(Section section)
        {
            DataContract.NotNull(section, "section");

            // Notify that we start visiting the section
            ((IVisitor<Section>)this.Visitor).VisitEnter(section);

            // Each child arrives typed as ReportItem, so it goes through Accept(ReportItem), where
            // the dictionary selects the typed overload; this lets a section hold any registered
            // item kind, including further tables.
            foreach (ReportItem item in section.Children)
            {
                this.Accept(item);
            }

            // Notify that we are done visiting the section
            ((IVisitor<Section>)this.Visitor).VisitLeave(section);
        }

        /// <summary>
        /// An item without children: enter and leave are called back to back with nothing visited
        /// between them.
        /// </summary>
        public virtual void Accept(Label label)
        {
            DataContract.NotNull(label, "label");

            // Notify that we start visiting the label
            ((IVisitor<Label>)this.Visitor).VisitEnter(label);

            // Notify that we are done visiting the label
            ((IVisitor<Label>)this.Visitor).VisitLeave(label);
        }

        public virtual void Accept(Tabular tabular)
        {
            DataContract.NotNull(tabular, "tabular");

            // Notify that we start visiting the table
            ((IVisitor<Tabular>)this.Visitor).VisitEnter(tabular);

            // Cells are dispatched the same way as section children, so a cell of an unregistered
            // type is skipped.
            foreach (ReportItem item in tabular.Cells)
            {
                this.Accept(item);
            }

            // Notify that we are done visiting the table
            ((IVisitor<Tabular>)this.Visitor).VisitLeave(tabular);
        }

        public virtual void Accept(Image image)
        {
            DataContract.NotNull(image, "image");

            ((IVisitor<Image>)this.Visitor).VisitEnter(image);

            ((IVisitor<Image>)this.Visitor).VisitLeave(image);
        }

        public virtual void Accept(HorizontalLine horizontalLine)
        {
            DataContract.NotNull(horizontalLine, "horizontalLine");

            ((IVisitor<HorizontalLine>)this.Visitor).VisitEnter(horizontalLine);

            ((IVisitor<HorizontalLine>)this.Visitor).VisitLeave(horizontalLine);
        }

        public virtual void Accept(Chart chart)
        {
            DataContract.NotNull(chart, "chart");

            ((IVisitor<Chart>)this.Visitor).VisitEnter(chart);

            ((IVisitor<Chart>)this.Visitor).VisitLeave(chart);
        }
    }
}
