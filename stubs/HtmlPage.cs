// Stand-in for Silverlight's System.Windows.Browser.HtmlPage. No browser hosts the code here; the
// class gives its namespace and assembly a type, as the data type catalog asks for them, a
// Window whose Eval writes the script it is given to standard error, where no page runs it, and
// its BrowserInformation describes the process that hosts the code in place of a browser.
using System.Diagnostics;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();

        public static BrowserInformation BrowserInformation
        {
            get { return new BrowserInformation(); }
        }
    }

    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }

    /// <summary>
    /// The host in place of the browser: the process's name, the runtime's version and the
    /// operating system's platform. A process keeps no cookies.
    /// </summary>
    public sealed class BrowserInformation
    {
        internal BrowserInformation()
        {
        }

        public string Name
        {
            get { return Type.GetType("Mono.Runtime") != null ? "Mono" : ".NET Framework"; }
        }

        public string ProductName
        {
            get { return Process.GetCurrentProcess().ProcessName; }
        }

        public string ProductVersion
        {
            get { return Environment.Version.ToString(); }
        }

        public string Platform
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        public bool CookiesEnabled
        {
            get { return false; }
        }
    }
}
