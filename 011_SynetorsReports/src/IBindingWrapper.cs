/*
 * Wraps one bound property of a report item. It exposes the binding expression, converter, display
 * value, default value and property name. It can remove the binding, convert a string for a
 * culture, or set a fixed value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Synetors.Reports
{
	internal interface IBindingWrapper
	{
		string DataBinding
		{
			get;
			set;
		}

		TypeConverter Converter
		{
			get;
			set;
		}

		ReportItem Item
		{
			get;
		}

		string DisplayValue
        {
            get;
        }

        object DefaultPropertyValue
        {
            get;
        }

        string PropertyName
        {
            get;
        }

		void RemoveBinding( );

		object ConvertFromString( ITypeDescriptorContext context, CultureInfo cultureInfo, string value );

		/// <summary>
		/// Returns a bool, so callers learn whether the fixed value was set.
		/// </summary>
		bool SetFixedValue( object value );
	}
}
