using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the AxisLabelsLocation enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class AxisLabelsLocationDataType
 {
  public static readonly DataEnumType Instance;
  static AxisLabelsLocationDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "AxisLabelsLocation", typeof(AxisLabelsLocation), t => AxisLabelsLocation.OutsideTop, false);
   Instance.Values.Capacity = 8;
   Instance.Values.Add(new DataEnumValue("OutsideTop", (int)AxisLabelsLocation.OutsideTop));
   Instance.Values.Add(new DataEnumValue("OutsideBottom", (int)AxisLabelsLocation.OutsideBottom));
   Instance.Values.Add(new DataEnumValue("OutsideLeft", (int)AxisLabelsLocation.OutsideLeft));
   Instance.Values.Add(new DataEnumValue("OutsideRight", (int)AxisLabelsLocation.OutsideRight));
   Instance.Values.Add(new DataEnumValue("InsideTop", (int)AxisLabelsLocation.InsideTop));
   Instance.Values.Add(new DataEnumValue("InsideBottom", (int)AxisLabelsLocation.InsideBottom));
   Instance.Values.Add(new DataEnumValue("InsideLeft", (int)AxisLabelsLocation.InsideLeft));
   Instance.Values.Add(new DataEnumValue("InsideRight", (int)AxisLabelsLocation.InsideRight));
  }
 } // class AxisLabelsLocationDataType

} // namespace Synetors.Reports
