using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The header row of a table group.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class GroupHeaderRow : TabularRow
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "GroupHeaderRow"
   , DataTypeKind.Regular
   , typeof(GroupHeaderRow)
   , typeof(TabularRow)
   , null
   , t => new GroupHeaderRow()
   , null
   , null);
  public GroupHeaderRow()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  public override RowType Type
  {
   get { return RowType.GroupHeader; }
  }
 } // class GroupHeaderRow

} // namespace Synetors.Reports
