using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the FontStyle enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class FontStyleDataType
 {
  public static readonly DataEnumType Instance;
  static FontStyleDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "FontStyle", typeof(FontStyle), t => FontStyle.Normal, false);
   Instance.Values.Capacity = 2;
   Instance.Values.Add(new DataEnumValue("Normal", (int)FontStyle.Normal));
   Instance.Values.Add(new DataEnumValue("Italic", (int)FontStyle.Italic));
  }
 } // class FontStyleDataType

} // namespace Synetors.Reports
