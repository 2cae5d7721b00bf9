namespace Synetors.Reports
{
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Gives an enumeration member the short text it is written and read as (Unit: "pt", "cm"...).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName)
        {
            this.DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
    }

    internal static class DisplayNameExtensions
    {
        /// <summary>
        /// The display name of the unit. Aliases share a value, so the member that carries the
        /// attribute is looked for among all the members of that value.
        /// </summary>
        public static string GetStringValue(this Unit unit)
        {
            return typeof(Unit).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => (Unit)f.GetValue(null) == unit)
                .SelectMany(f => f.GetCustomAttributes(typeof(DisplayNameAttribute), false).Cast<DisplayNameAttribute>())
                .Select(a => a.DisplayName)
                .FirstOrDefault() ?? unit.ToString();
        }
    }
}
