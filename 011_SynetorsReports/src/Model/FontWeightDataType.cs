using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the FontWeight enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class FontWeightDataType
 {
  public static readonly DataEnumType Instance;
  static FontWeightDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "FontWeight", typeof(FontWeight), t => FontWeight.Normal, false);
   Instance.Values.Capacity = 2;
   Instance.Values.Add(new DataEnumValue("Normal", (int)FontWeight.Normal));
   Instance.Values.Add(new DataEnumValue("Bold", (int)FontWeight.Bold));
  }
 } // class FontWeightDataType

} // namespace Synetors.Reports
