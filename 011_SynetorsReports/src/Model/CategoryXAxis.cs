using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The category axis along the bottom of a chart.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class CategoryXAxis : Axis
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "CategoryXAxis"
   , DataTypeKind.Regular
   , typeof(CategoryXAxis)
   , typeof(Axis)
   , null
   , t => new CategoryXAxis()
   , null
   , null);
  public CategoryXAxis()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }
 } // class CategoryXAxis

} // namespace Synetors.Reports
