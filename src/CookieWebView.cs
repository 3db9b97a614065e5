/*
 * A WebView subclass that only keeps, in public fields, the login manager, native helper and page
 * given to its constructor.
 */
using Xamarin.Forms;

namespace FentaRel
{
    public class CookieWebView : WebView
    {
        public ILoginManager     gLoginManager;
        public INativeHelper     gNativeHelper;
        public PageBase          gPageBase;

        public CookieWebView(ILoginManager pLoginManager, INativeHelper pNativeHelper, PageBase pPageBase)
        {
            gLoginManager = pLoginManager;
            gNativeHelper = pNativeHelper;
            gPageBase     = pPageBase;
        }
    }
}
