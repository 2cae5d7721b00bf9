/*
 * Implements IReportItemVisitor with empty enter and leave methods for each report item type, so a
 * derived visitor overrides only the callbacks it needs and the rest do nothing. VisitedBase calls
 * each pair around one item, with the leave call after that item's children.
 */
using Synetors.Reports.Instance;
namespace Synetors.Reports.Instance
{
 internal class ReportItemVisitorBase : IReportItemVisitor
 {
  /// <summary>
  /// Only stored here; nothing in this class reads it.
  /// </summary>
  public IReportItemVisitorCancelationProvider CancelationProvider { get; set; }
  public virtual void VisitEnter(Fragment fragment) { }
  public virtual void VisitLeave(Fragment fragment) { }
  public virtual void VisitEnter(Page page) { }
  public virtual void VisitLeave(Page page) { }
  public virtual void VisitEnter(Section section) { }
  public virtual void VisitLeave(Section section) { }
  public virtual void VisitEnter(Label label) { }
  public virtual void VisitLeave(Label label) { }
  public virtual void VisitEnter(Table table) { }
  public virtual void VisitLeave(Table table) { }
  public virtual void VisitEnter(TableRecord tableRecord) { }
  public virtual void VisitLeave(TableRecord tableRecord) { }
  public virtual void VisitEnter(TableRecordField tableRecordField) { }
  public virtual void VisitLeave(TableRecordField tableRecordField) { }
  public virtual void VisitEnter(Image image) { }
  public virtual void VisitLeave(Image image) { }
  public virtual void VisitEnter(HorizontalLine horizontalLine) { }
  public virtual void VisitLeave(HorizontalLine horizontalLine) { }
  public virtual void VisitEnter(Chart chart) { }
  public virtual void VisitLeave(Chart chart) { }
  /// <summary>
  /// Enter and leave calls that carry no item, empty like the rest.
  /// </summary>
  public virtual void VisitEnter() { }
  public virtual void VisitLeave() { }
 } // class ReportItemVisitorBase

} // namespace Synetors.Reports.Instance
