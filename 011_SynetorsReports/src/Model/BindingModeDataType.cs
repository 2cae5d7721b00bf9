using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the BindingMode enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class BindingModeDataType
 {
  public static readonly DataEnumType Instance;
  static BindingModeDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "BindingMode", typeof(BindingMode), t => BindingMode.OnlyOnce, false);
   Instance.Values.Capacity = 2;
   Instance.Values.Add(new DataEnumValue("OnlyOnce", (int)BindingMode.OnlyOnce));
   Instance.Values.Add(new DataEnumValue("OneWay", (int)BindingMode.OneWay));
  }
 } // class BindingModeDataType

} // namespace Synetors.Reports
