/*
 * Platform services used by the shared code; App implements these itself and forwards each call to
 * the instance given to App.Init.
 */
using Xamarin.Forms;
using System.Globalization;

namespace FentaRel
{
    public interface INativeHelper
    {
        void                    CloseApp();
        CultureInfo             GetLocale();
        void                    ShowToast(string pMsg);
        void                    InitHockeyApp();
        void                    Logout();
        bool                    IsCookiesExpired();
        string                  GetAppVersionName();
    }
}
