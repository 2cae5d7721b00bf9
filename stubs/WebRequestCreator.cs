// Stand-in for Silverlight's System.Net.Browser.WebRequestCreator, which chose between the
// browser's HTTP stack and the plug-in's own (ClientHttp) for a URI prefix. The desktop has one
// HTTP stack: ClientHttp creates the default web request of the URI's scheme.
namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        private sealed class HttpCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(uri);
            }
        }

        public static IWebRequestCreate ClientHttp { get; } = new HttpCreator();
    }
}
