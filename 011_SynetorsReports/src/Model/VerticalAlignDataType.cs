using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the VerticalAlign enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class VerticalAlignDataType
 {
  public static readonly DataEnumType Instance;
  static VerticalAlignDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "VerticalAlign", typeof(VerticalAlign), t => VerticalAlign.Top, false);
   Instance.Values.Capacity = 3;
   Instance.Values.Add(new DataEnumValue("Top", (int)VerticalAlign.Top));
   Instance.Values.Add(new DataEnumValue("Middle", (int)VerticalAlign.Middle));
   Instance.Values.Add(new DataEnumValue("Bottom", (int)VerticalAlign.Bottom));
  }
 } // class VerticalAlignDataType

} // namespace Synetors.Reports
