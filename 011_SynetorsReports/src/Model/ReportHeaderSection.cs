using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The section printed once at the start of the report.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ReportHeaderSection : ReportSection
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ReportHeaderSection"
   , DataTypeKind.Regular
   , typeof(ReportHeaderSection)
   , typeof(ReportSection)
   , null
   , t => new ReportHeaderSection()
   , null
   , null);
  public ReportHeaderSection()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }
 } // class ReportHeaderSection

} // namespace Synetors.Reports
