// Stand-in for Silverlight's System.Windows.Browser.HtmlPage. No browser hosts the code here; the
// class only gives its namespace and assembly a type, as the data type catalog asks for them.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
    }
}
