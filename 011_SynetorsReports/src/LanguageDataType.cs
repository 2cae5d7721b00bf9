/*
 * Data-model primitive type for Language that round-trips through strings: parsing wraps a
 * non-null string in a new Language, and formatting returns Value rather than the DisplayValue
 * that LanguageConverter shows.
 */
using Synetors.Models.Data;
namespace Synetors.Reports
{
 internal sealed class LanguageDataType : DataPrimitiveType<Language>
 {
  #region Construction

  internal static readonly LanguageDataType Instance = new LanguageDataType();

  internal LanguageDataType() {}
  internal LanguageDataType(Language defaultLanguage) : base(defaultLanguage)
  {
  }

  #endregion // Construction
  #region Methods

  protected override Language ValueFromString(string str)
  {
   DataContract.NotNull(str, "str");
   return new Language(str);
  }

  protected override string ValueToString(Language value)
  {
   return value.Value;
  }

  #endregion // Methods
 }
}
