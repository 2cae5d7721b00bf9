using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the CalendarType enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class CalendarTypeDataType
 {
  public static readonly DataEnumType Instance;
  static CalendarTypeDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "CalendarType", typeof(CalendarType), t => CalendarType.Default, false);
   Instance.Values.Capacity = 12;
   Instance.Values.Add(new DataEnumValue("Default", (int)CalendarType.Default));
   Instance.Values.Add(new DataEnumValue("Gregorian", (int)CalendarType.Gregorian));
   Instance.Values.Add(new DataEnumValue("GregorianArabic", (int)CalendarType.GregorianArabic));
   Instance.Values.Add(new DataEnumValue("GregorianMiddleEastFrench", (int)CalendarType.GregorianMiddleEastFrench));
   Instance.Values.Add(new DataEnumValue("GregorianTransliteratedEnglish", (int)CalendarType.GregorianTransliteratedEnglish));
   Instance.Values.Add(new DataEnumValue("GregorianTransliteratedFrench", (int)CalendarType.GregorianTransliteratedFrench));
   Instance.Values.Add(new DataEnumValue("GregorianUsEnglish", (int)CalendarType.GregorianUsEnglish));
   Instance.Values.Add(new DataEnumValue("Hebrew", (int)CalendarType.Hebrew));
   Instance.Values.Add(new DataEnumValue("Hijri", (int)CalendarType.Hijri));
   Instance.Values.Add(new DataEnumValue("Japanese", (int)CalendarType.Japanese));
   Instance.Values.Add(new DataEnumValue("Korean", (int)CalendarType.Korean));
   Instance.Values.Add(new DataEnumValue("ThaiBuddist", (int)CalendarType.ThaiBuddist));
  }
 } // class CalendarTypeDataType

} // namespace Synetors.Reports
