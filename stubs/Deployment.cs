// Stand-in for Silverlight's System.Windows.Deployment. No UI thread runs here: each thread that
// asks gets a deployment of its own, whose Dispatcher is that thread's, so CheckAccess holds and
// work meant for the UI thread runs at once on the caller's. Its Parts are the assemblies loaded in
// the application domain.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    public class Deployment : DependencyObject
    {
        [ThreadStatic]
        private static Deployment current;

        public static Deployment Current
        {
            get
            {
                // Mono's DispatcherObject finds its Dispatcher by thread, and a thread has none
                // until one is asked for; WPF's creates it in the constructor.
                _ = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                return current ?? (current = new Deployment());
            }
        }

        /// <summary>
        /// One part for each assembly loaded now, named by its file name as in a package manifest.
        /// </summary>
        public IEnumerable<AssemblyPart> Parts
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .Select(a => new AssemblyPart { Source = a.GetName().Name + ".dll", Assembly = a }).ToArray();
            }
        }
    }
}
