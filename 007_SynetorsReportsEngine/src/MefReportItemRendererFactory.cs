using System;
using System.ComponentModel.Composition;
using System.Linq;
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Hands out the item renderers of one rendering format, as the composition host finds them once
    /// the exporter has satisfied its imports: the renderer made for the item's own type, else for
    /// its nearest base type, else none.
    /// </summary>
    internal sealed class MefReportItemRendererFactory : IReportItemRendererFactory, IDisposable
    {
        private readonly string _platform;

        public MefReportItemRendererFactory(string platform)
        {
            _platform = platform;
        }

        [ImportMany]
        internal Lazy<IReportItemRenderer, IItemRendererMetadata>[] Renderers { get; set; }

        public IReportItemRenderer GetRenderer(IRenderableElement item)
        {
            for (Type type = item.GetType(); type != null && this.Renderers != null; type = type.BaseType)
            {
                var renderer = this.Renderers.FirstOrDefault(r => r.Metadata.ReportItemType == type && r.Metadata.Platform.Contains(_platform));
                if (renderer != null)
                {
                    return renderer.Value;
                }
            }

            return null;
        }

        public void Dispose()
        {
            this.Renderers = null;
        }
    }
}
