using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A table row repeated for each data row.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class DetailRow : TabularRow
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DetailRow"
   , DataTypeKind.Regular
   , typeof(DetailRow)
   , typeof(TabularRow)
   , null
   , t => new DetailRow()
   , null
   , null);
  public DetailRow()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  public override RowType Type
  {
   get { return RowType.Detail; }
  }
 } // class DetailRow

} // namespace Synetors.Reports
