using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The section printed once at the end of the report.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ReportFooterSection : ReportSection
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ReportFooterSection"
   , DataTypeKind.Regular
   , typeof(ReportFooterSection)
   , typeof(ReportSection)
   , null
   , t => new ReportFooterSection()
   , null
   , null);
  public ReportFooterSection()
  {
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }
 } // class ReportFooterSection

} // namespace Synetors.Reports
