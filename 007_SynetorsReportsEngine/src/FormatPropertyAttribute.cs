using System;

namespace Synetors.Reports
{
    /// <summary>
    /// Marks a property of a report item whose bound value is formatted with the format string that
    /// another property of the item holds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class FormatPropertyAttribute : Attribute
    {
        public FormatPropertyAttribute(string formatPropertyName)
        {
            this.FormatPropertyName = formatPropertyName;
        }

        public string FormatPropertyName { get; private set; }
    }
}
