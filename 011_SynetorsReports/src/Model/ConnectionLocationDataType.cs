using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the ConnectionLocation enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class ConnectionLocationDataType
 {
  public static readonly DataEnumType Instance;
  static ConnectionLocationDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "ConnectionLocation", typeof(ConnectionLocation), t => ConnectionLocation.None, false);
   Instance.Values.Capacity = 3;
   Instance.Values.Add(new DataEnumValue("None", (int)ConnectionLocation.None));
   Instance.Values.Add(new DataEnumValue("AppSettings", (int)ConnectionLocation.AppSettings));
   Instance.Values.Add(new DataEnumValue("Server", (int)ConnectionLocation.Server));
  }
 } // class ConnectionLocationDataType

} // namespace Synetors.Reports
