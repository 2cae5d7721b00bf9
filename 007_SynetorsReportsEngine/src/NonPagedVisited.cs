
/*
 * Drives a visitor through non-paged content. A section's enter and leave calls wrap a visit of
 * each of its items, and a table's enter and leave calls wrap a visit of each of its records.
 * Every other item kind keeps VisitedBase's behaviour.
 */
namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;
    internal class NonPagedVisited : VisitedBase
    {
        internal NonPagedVisited( IReportItemVisitor visitor )
            : base( visitor )
        {

        }

		#region virtual overrides

		public override void Accept( Section section )
		{
			DataContract.NotNull( section, "section" );

			( ( IVisitor<Section> ) this.Visitor ).VisitEnter( section );
			foreach ( var ri in section.Items )
				base.Accept( ri );
			( ( IVisitor<Section> ) this.Visitor ).VisitLeave( section );
		}

		public override void Accept( Table table )
		{
			DataContract.NotNull( table, "table" );

			( ( IVisitor<Table> ) this.Visitor ).VisitEnter( table );

			foreach ( TableRecord tr in table.Records )
			{
				this.Accept( tr );
			}
			( ( IVisitor<Table> ) this.Visitor ).VisitLeave( table );
		}

		#endregion
	}
}
