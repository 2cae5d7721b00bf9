/*
 * Keeps one shared MEF CompositionContainer for the assembly in the static Container property.
 * TryGetOrCreateContainer installs a container from a factory only when none is set and reports
 * whether one already existed. Initialize relies on it and throws if a container was already
 * installed, while the catalog overload also disposes what it built when that happens.
 */
namespace Synetors.Reports
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Diagnostics.CodeAnalysis;

    internal static class InternalCompositionHost
    {
        #region Internal members
        internal static CompositionContainer Container { get; set; }

        internal static void Initialize(CompositionContainer container)
        {
            DataContract.NotNull(container, "container");
            CompositionContainer globalContainer;
            // The factory just returns the argument; true means another container was already
            // installed and this one was not stored.
            var containerAlreadyExists = TryGetOrCreateContainer(() => container, out globalContainer);
            if (containerAlreadyExists)
            {
                throw new InvalidOperationException(SR.GlobalContainerAlreadyInitializedErrorMsg);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "aggregate catalog lives as much as the application does")]
        internal static CompositionContainer Initialize(params ComposablePartCatalog[] catalogs)
        {
            var aggregateCatalog = new AggregateCatalog(catalogs);
            var container = new CompositionContainer(aggregateCatalog);

            try
            {
                Initialize(container);
            }
            catch
            {
                container.Dispose();
                // Clearing first detaches the caller's catalogs, so disposing the aggregate does
                // not dispose them as well.
                aggregateCatalog.Catalogs.Clear();
                aggregateCatalog.Dispose();
                throw;
            }
            return container;
        }

        internal static bool TryGetOrCreateContainer(Func<CompositionContainer> createContainer, out CompositionContainer globalContainer)
        {
            var result = true;
            // Double-checked: the factory runs outside the lock, and only a thread that still
            // finds Container null inside the lock stores its result; a thread that loses gets the
            // winner's container back and true.
            if (Container == null)
            {
                var newContainer = createContainer();
                lock (ContainerLock)
                {
                    if (Container == null)
                    {
                        // The barrier comes before publishing, so writes made while the container
                        // was built are visible before the reference is.
                        System.Threading.Thread.MemoryBarrier();
                        Container = newContainer; 
                        result = false;
                    }
                }
            }
            globalContainer = Container;
            return result;
        }
        #endregion

        private static readonly object ContainerLock = new object();
    }
}
