/*
 * Base for report visitors in which every typed VisitEnter and VisitLeave is empty and virtual, so
 * a subclass overrides only the item types it needs. The parameterless VisitEnter starts a full
 * walk by wrapping this visitor in a VisitedBase and accepting the stored Report. That walk calls
 * back into the typed overloads in document order.
 */
namespace Synetors.Reports
{
	internal abstract class ReportVisitorBase : IReportItemVisitor
	{
		// *** Properties ***

		protected Report Report { get; set; }

		internal ReportVisitorBase(Report report)
		{
			// A null report is rejected here, at construction, rather than when a walk begins.
			DataContract.NotNull(report, "report");

			this.Report = report;
		}

		// *** Methods ***

		#region IVisitor<Report> Members

		public virtual void VisitEnter(Report report)
		{
		}

		public virtual void VisitLeave(Report report)
		{
		}

		#endregion

		#region IVisitor<Section> Members

		public virtual void VisitEnter(Section section)
		{
		}

		public virtual void VisitLeave(Section section)
		{
		}

		#endregion

		#region IVisitor<Tabular> Members

		public virtual void VisitEnter(Tabular tabular)
		{
		}

		public virtual void VisitLeave(Tabular tabular)
		{
		}

		#endregion

		#region IVisitor<Label>

		public virtual void VisitEnter(Label label)
		{
		}

		public virtual void VisitLeave(Label label)
		{
		}

		#endregion

		#region IVisitor<HorizontalLine>

		public virtual void VisitEnter(HorizontalLine horizontalLine)
		{
		}

		public virtual void VisitLeave(HorizontalLine horizontalLine)
		{
		}

		#endregion

		#region IVisitor<Chart>

		public virtual void VisitEnter(Chart chart)
		{
		}

		public virtual void VisitLeave(Chart chart)
		{
		}

		#endregion

		#region IVisitor<Image>

		public virtual void VisitEnter(Image image)
		{
		}

		public virtual void VisitLeave(Image image)
		{
		}

		#endregion

		public virtual void VisitEnter()
		{
			VisitedBase visited = new VisitedBase(this);
			visited.Accept(this.Report);
		}

		public virtual void VisitLeave()
		{
		}
	}
}
