// Stand-ins for Silverlight's CompositionHost and CompositionInitializer: the host initialises one
// application-wide container from its catalogs, and SatisfyImports composes a part against it.
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.Hosting;

namespace System.ComponentModel.Composition.Hosting
{
    public static class CompositionHost
    {
        internal static CompositionContainer Container;

        public static void Initialize(params ComposablePartCatalog[] catalogs)
        {
            if (Container != null)
                throw new InvalidOperationException("The composition host is already initialized.");
            Container = new CompositionContainer(new AggregateCatalog(catalogs));
        }
    }
}

namespace System.ComponentModel.Composition
{
    public static class CompositionInitializer
    {
        public static void SatisfyImports(object part)
        {
            if (CompositionHost.Container == null)
                throw new InvalidOperationException("The composition host is not initialized.");
            CompositionHost.Container.SatisfyImportsOnce(part);
        }
    }
}
