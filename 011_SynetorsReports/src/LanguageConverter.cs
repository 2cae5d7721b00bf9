/*
 * Type converter that turns a Language into text: it offers conversion to string, and ConvertTo
 * returns the Language's DisplayValue, leaving every other value to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using Synetors.Reports;
namespace Synetors.Reports
{
 internal sealed class LanguageConverter : TypeConverter
 {
  public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
  {
   if (typeof(string) == destinationType)
    return true;
   else
    return base.CanConvertTo(context, destinationType);
  }
  public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
  {
   if (value is Language)
    return ((Language)value).DisplayValue;
   else
    return base.ConvertTo(context, culture, value, destinationType);
  }
 }
}
