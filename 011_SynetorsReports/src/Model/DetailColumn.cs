using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A table column.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class DetailColumn : TabularColumn
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DetailColumn"
   , DataTypeKind.Regular
   , typeof(DetailColumn)
   , typeof(TabularColumn)
   , null
   , t => new DetailColumn()
   , null
   , null);
  public DetailColumn()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }
 } // class DetailColumn

} // namespace Synetors.Reports
