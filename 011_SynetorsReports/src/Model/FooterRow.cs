using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A table footer row.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class FooterRow : TabularRow
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "FooterRow"
   , DataTypeKind.Regular
   , typeof(FooterRow)
   , typeof(TabularRow)
   , null
   , t => new FooterRow()
   , null
   , null);
  public FooterRow()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  public override RowType Type
  {
   get { return RowType.Footer; }
  }
 } // class FooterRow

} // namespace Synetors.Reports
