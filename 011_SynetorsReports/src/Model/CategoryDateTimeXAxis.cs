using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The category axis of dates along the bottom of a chart.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class CategoryDateTimeXAxis : Axis
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "CategoryDateTimeXAxis"
   , DataTypeKind.Regular
   , typeof(CategoryDateTimeXAxis)
   , typeof(Axis)
   , null
   , t => new CategoryDateTimeXAxis()
   , null
   , null);
  public CategoryDateTimeXAxis()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }
 } // class CategoryDateTimeXAxis

} // namespace Synetors.Reports
