using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the TextDecoration enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class TextDecorationDataType
 {
  public static readonly DataEnumType Instance;
  static TextDecorationDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "TextDecoration", typeof(TextDecoration), t => TextDecoration.None, false);
   Instance.Values.Capacity = 2;
   Instance.Values.Add(new DataEnumValue("None", (int)TextDecoration.None));
   Instance.Values.Add(new DataEnumValue("Underline", (int)TextDecoration.Underline));
  }
 } // class TextDecorationDataType

} // namespace Synetors.Reports
