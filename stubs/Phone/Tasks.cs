// Stand-in for Microsoft.Phone.Tasks WebBrowserTask, MarketplaceDetailTask and MarketplaceContentType (the
// phone OS's launchers, not available here). Show writes the target to standard output and opens nothing.
namespace Microsoft.Phone.Tasks
{
    using System;

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("Web browser: " + URL);
        }
    }

    public enum MarketplaceContentType
    {
        Applications
    }

    public sealed class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Console.WriteLine("Marketplace detail page: this game (" + ContentType + ")");
        }
    }
}
