/*
 * Shows the app version and, if the device reports a connection, adds a CookieWebView loading
 * Const.BaseURL to CustomLayout; otherwise shows an error message. Back presses go to the web
 * view's history rather than leaving the page.
 */
using System;

using Plugin.Connectivity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FentaRel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewActivity : PageBase
    {
        /// <summary>
        /// Null when offline at construction or when the parameterless constructor ran;
        /// OnBackButtonPressed checks for that.
        /// </summary>
        CookieWebView gCustomWV;
        ILoginManager gLoginManager;
        INativeHelper gNativeHelper;

        public WebViewActivity()
        {
            InitializeComponent();
        }

        public WebViewActivity(ILoginManager pLoginManager, INativeHelper pNativeHelper)
        {
            InitializeComponent();
            gLoginManager = pLoginManager;
            gNativeHelper = pNativeHelper;
            VersionNo.Text = "Version: " + gNativeHelper.GetAppVersionName();
            if (CrossConnectivity.Current.IsConnected)
            {
                gCustomWV = new CookieWebView(pLoginManager, pNativeHelper, this);
                CustomLayout.Children.Remove(gCustomWV);
                CustomLayout.Spacing = 0;
                CustomLayout.Padding = 0;

                CustomLayout.Children.Add(gCustomWV);
                gCustomWV.VerticalOptions = LayoutOptions.FillAndExpand;

                gCustomWV.Source = Const.BaseURL;
            }
            else
            {
                General.ShowErrorMsgAsync(gNativeHelper,this);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            gCustomWV?.GoBack();
            // True consumes the press, so the default back navigation does not run, even without a
            // web view.
            return true;
        }
    }
}
