using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Exports a document as the rendering surface of the given platforms; its metadata
    /// (<see cref="IRenderingSurfaceMetadata"/>) names the report visitor that drives it.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal sealed class RenderingSurfaceAttribute : ExportAttribute, IRenderingSurfaceMetadata
    {
        public RenderingSurfaceAttribute()
            : base(typeof(IDocument))
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Cannot use other collection types when using this for attributes")]
        public string[] Platform { get; set; }

        public Type ReportVisitor { get; set; }
    }
}
