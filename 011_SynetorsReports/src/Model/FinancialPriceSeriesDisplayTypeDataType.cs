using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the FinancialPriceSeriesDisplayType enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class FinancialPriceSeriesDisplayTypeDataType
 {
  public static readonly DataEnumType Instance;
  static FinancialPriceSeriesDisplayTypeDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "FinancialPriceSeriesDisplayType", typeof(FinancialPriceSeriesDisplayType), t => FinancialPriceSeriesDisplayType.Candlestick, false);
   Instance.Values.Capacity = 2;
   Instance.Values.Add(new DataEnumValue("Candlestick", (int)FinancialPriceSeriesDisplayType.Candlestick));
   Instance.Values.Add(new DataEnumValue("OHLC", (int)FinancialPriceSeriesDisplayType.OHLC));
  }
 } // class FinancialPriceSeriesDisplayTypeDataType

} // namespace Synetors.Reports
