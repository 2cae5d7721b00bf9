using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Exports an item renderer for the report items of one type on the given platforms
    /// (<see cref="IItemRendererMetadata"/>).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal sealed class ItemRendererAttribute : ExportAttribute, IItemRendererMetadata
    {
        public ItemRendererAttribute()
            : base(typeof(IReportItemRenderer))
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Cannot use other collection types when using this for attributes")]
        public string[] Platform { get; set; }

        public Type ReportItemType { get; set; }
    }
}
