// Stand-in for Silverlight's System.Windows.Browser.HtmlPage. No browser hosts the code here; the
// class gives its namespace and assembly a type, as the data type catalog asks for them, and a
// Window whose Eval writes the script it is given to standard error, where no page runs it.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
