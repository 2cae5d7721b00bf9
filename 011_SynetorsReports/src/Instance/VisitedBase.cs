/*
 * Walks a tree of report instance items and reports each one to an IReportItemVisitor.
 * Accept(ReportItem) looks up the item's exact runtime type in a table built by the constructor
 * and calls the matching typed Accept. Each typed Accept calls VisitEnter, walks the item's
 * children if it has any, then calls VisitLeave, so a container's leave call comes after all of
 * its children's calls. Labels, images, lines and charts have no children here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Reports.Instance;
namespace Synetors.Reports.Instance
{
    internal class VisitedBase : IVisited
    {
        /// <summary>
        /// Lookup is by exact type, so an item whose type is not one of the ten registered is
        /// skipped without any visitor call, even a subclass of a registered type.
        /// </summary>
        public void Accept(ReportItem reportItem)
        {
            DataContract.NotNull(reportItem, "reportItem");
            Action<ReportItem> action;
            if (this._specificAccepts.TryGetValue(reportItem.GetType(), out action))
            {
                action(reportItem);
            }
        }
        public virtual void Accept(Fragment fragment)
        {
            DataContract.NotNull(fragment, "fragment");
            Visitor.VisitEnter(fragment);
            // Fragment items are typed as ReportItem, so each one goes through the table lookup.
            foreach (var item in fragment.Items) { this.Accept(item); }
            Visitor.VisitLeave(fragment);
        }
        public virtual void Accept(Page page)
        {
            DataContract.NotNull(page, "page");
            Visitor.VisitEnter(page);
            foreach (var section in page.Sections) { this.Accept(section); }
            Visitor.VisitLeave(page);
        }
        public virtual void Accept(Section section)
        {
            DataContract.NotNull(section, "section");
            Visitor.VisitEnter(section);
            // Children are visited in ascending ZIndex, and OrderBy is stable, so items with equal
            // ZIndex keep their collection order: ZIndex values 2, 0, 2 visit the second item,
            // then the first, then the third.
            foreach (var item in section.Items.OrderBy(x => x.ZIndex)) { this.Accept(item); }
            Visitor.VisitLeave(section);
        }
        public virtual void Accept(Label label)
        {
            DataContract.NotNull(label, "label");
            Visitor.VisitEnter(label);
            Visitor.VisitLeave(label);
        }
        public virtual void Accept(Table table)
        {
            DataContract.NotNull(table, "table");
            Visitor.VisitEnter(table);
            foreach (var record in table.Records) { this.Accept(record); }
            Visitor.VisitLeave(table);
        }
        public virtual void Accept(TableRecord tableRecord)
        {
            DataContract.NotNull(tableRecord, "tableRecord");
            Visitor.VisitEnter(tableRecord);
            foreach (var item in tableRecord.Fields) { this.Accept(item); }
            Visitor.VisitLeave(tableRecord);
        }
        public virtual void Accept(TableRecordField tableRecordField)
        {
            DataContract.NotNull(tableRecordField, "tableRecordField");
            Visitor.VisitEnter(tableRecordField);
            // A field wraps one item, visited between the field's enter and leave calls.
            this.Accept(tableRecordField.Item);
            Visitor.VisitLeave(tableRecordField);
        }
        public virtual void Accept(Image image)
        {
            DataContract.NotNull(image, "image");
            Visitor.VisitEnter(image);
            Visitor.VisitLeave(image);
        }
        public virtual void Accept(HorizontalLine horizontalLine)
        {
            DataContract.NotNull(horizontalLine, "horizontalLine");
            Visitor.VisitEnter(horizontalLine);
            Visitor.VisitLeave(horizontalLine);
        }
        public void Accept(Chart chart)
        {
            DataContract.NotNull(chart, "chart");
            Visitor.VisitEnter(chart);
            Visitor.VisitLeave(chart);
        }
        internal VisitedBase(IReportItemVisitor visitor)
        {
            DataContract.NotNull(visitor, "visitor");
            this.Visitor = visitor;
            // Each entry casts back to the concrete type and calls the typed overload on this
            // instance; every overload except the Chart one is virtual, so a subclass override of
            // those is what runs.
            this._specificAccepts = new Dictionary<Type, Action<ReportItem>>();
            this._specificAccepts[typeof(Fragment)] = fragment => this.Accept((Fragment)fragment);
            this._specificAccepts[typeof(Page)] = page => this.Accept((Page)page);
            this._specificAccepts[typeof(Section)] = section => this.Accept((Section)section);
            this._specificAccepts[typeof(Label)] = label => this.Accept((Label)label);
            this._specificAccepts[typeof(Table)] = table => this.Accept((Table)table);
            this._specificAccepts[typeof(TableRecord)] = tableRecord => this.Accept((TableRecord)tableRecord);
            this._specificAccepts[typeof(TableRecordField)] = tableRecordField => this.Accept((TableRecordField)tableRecordField);
            this._specificAccepts[typeof(Image)] = image => this.Accept((Image)image);
            this._specificAccepts[typeof(HorizontalLine)] = horizontalLine => this.Accept((HorizontalLine)horizontalLine);
            this._specificAccepts[typeof(Chart)] = chart => this.Accept((Chart)chart);
        }
        /// <summary>
        /// Shared with derived classes; set once in the constructor and never null.
        /// </summary>
        protected readonly IReportItemVisitor Visitor;
        private readonly IDictionary<Type, Action<ReportItem>> _specificAccepts;
    } // class VisitedBase
} // namespace Synetors.Reports.Instance
