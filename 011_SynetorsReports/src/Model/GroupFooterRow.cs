using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The footer row of a table group.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class GroupFooterRow : TabularRow
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "GroupFooterRow"
   , DataTypeKind.Regular
   , typeof(GroupFooterRow)
   , typeof(TabularRow)
   , null
   , t => new GroupFooterRow()
   , null
   , null);
  public GroupFooterRow()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  public override RowType Type
  {
   get { return RowType.GroupFooter; }
  }
 } // class GroupFooterRow

} // namespace Synetors.Reports
