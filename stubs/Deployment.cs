// Stand-in for Silverlight's System.Windows.Deployment. No UI thread runs here: each thread that
// asks gets a deployment of its own, whose Dispatcher is that thread's, so CheckAccess holds and
// work meant for the UI thread runs at once on the caller's.
namespace System.Windows
{
    public class Deployment : DependencyObject
    {
        [ThreadStatic]
        private static Deployment current;

        public static Deployment Current
        {
            get { return current ?? (current = new Deployment()); }
        }
    }
}
