// The desktop has no Silverlight plug-in to create the application from its package: this entry
// point creates App and runs it.
using System;

namespace XamWebGridCustomGrouping
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new App().Run();
        }
    }
}
