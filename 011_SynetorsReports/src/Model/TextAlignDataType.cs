using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the TextAlign enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class TextAlignDataType
 {
  public static readonly DataEnumType Instance;
  static TextAlignDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "TextAlign", typeof(TextAlign), t => TextAlign.Left, false);
   Instance.Values.Capacity = 3;
   Instance.Values.Add(new DataEnumValue("Left", (int)TextAlign.Left));
   Instance.Values.Add(new DataEnumValue("Center", (int)TextAlign.Center));
   Instance.Values.Add(new DataEnumValue("Right", (int)TextAlign.Right));
  }
 } // class TextAlignDataType

} // namespace Synetors.Reports
