using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Gives the chart controls (and the report viewer's controls, whose styles the dictionary
    /// merges) the default templates of themes/generic.xaml. WPF finds that
    /// dictionary only through an assembly-level ThemeInfo attribute, and an attribute of a
    /// PresentationFramework type makes every read of the assembly's attributes fail on Mono, so
    /// the controls take their template from the dictionary themselves. It is set as a current
    /// value: a style that sets the Template replaces it.
    /// </summary>
    internal static class GenericTheme
    {
        private static ResourceDictionary _dictionary;

        internal static void ApplyDefaultTemplate(Control control)
        {
            if (_dictionary == null)
                _dictionary = (ResourceDictionary)Application.LoadComponent(new Uri("/Synetors;component/themes/generic.xaml", UriKind.Relative));

            // A control without a style of its own takes that of the nearest base class, as it
            // would through its inherited DefaultStyleKey.
            Style style = null;
            for (var type = control.GetType(); style == null && type != typeof(Control); type = type.BaseType)
                style = _dictionary[type] as Style;
            var template = style == null ? null : style.Setters.OfType<Setter>().FirstOrDefault(s => s.Property == Control.TemplateProperty);
            if (template != null)
                control.SetCurrentValue(Control.TemplateProperty, template.Value);
        }
    }
}
