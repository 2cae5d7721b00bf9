using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the DockEdge enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class DockEdgeDataType
 {
  public static readonly DataEnumType Instance;
  static DockEdgeDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "DockEdge", typeof(DockEdge), t => DockEdge.OutsideLeft, false);
   Instance.Values.Capacity = 9;
   Instance.Values.Add(new DataEnumValue("OutsideLeft", (int)DockEdge.OutsideLeft));
   Instance.Values.Add(new DataEnumValue("OutsideBottom", (int)DockEdge.OutsideBottom));
   Instance.Values.Add(new DataEnumValue("OutsideRight", (int)DockEdge.OutsideRight));
   Instance.Values.Add(new DataEnumValue("OutsideTop", (int)DockEdge.OutsideTop));
   Instance.Values.Add(new DataEnumValue("InsideLeft", (int)DockEdge.InsideLeft));
   Instance.Values.Add(new DataEnumValue("InsideBottom", (int)DockEdge.InsideBottom));
   Instance.Values.Add(new DataEnumValue("InsideRight", (int)DockEdge.InsideRight));
   Instance.Values.Add(new DataEnumValue("InsideTop", (int)DockEdge.InsideTop));
   Instance.Values.Add(new DataEnumValue("Central", (int)DockEdge.Central));
  }
 } // class DockEdgeDataType

} // namespace Synetors.Reports
