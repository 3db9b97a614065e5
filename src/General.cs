/*
 * Static helpers with process-wide state: the UserID and Password properties, an alert that closes
 * the app, locale selection and cookie reset.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using I18NPortable;
using System.Net;

namespace FentaRel
{
    public class General
    {
        public static string UserID
        {
            get;
            set;
        }

        public static string Password
        {
            get;
            set;
        }

        public static async void ShowErrorMsgAsync(INativeHelper pNativeHelper, PageBase pPageBase)
        {
            // The alert is moved to the main thread; CloseApp runs only after the user dismisses
            // it.
            await Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await pPageBase.DisplayAlert(Const.LocalizationWarning.Translate(), Const.LocalizationNotInternetAccess.Translate(), Const.LocalizationOk.Translate());
					pNativeHelper.CloseApp();
				});
			});
        }

        public static PortableLanguage GetCurrentLanguage(INativeHelper pNativeHelper)
        {
            var CI = pNativeHelper.GetLocale();
            var languages = I18N.Current.Languages;

            // Set First Language to Default - Norwegian
            var fallBackLocale = languages.Where(x => x.Locale == Const.DefaultLanguage).First();
            // Example: a device locale of "de" with no "de" resources falls back to "nb"; "nb"
            // itself matches directly.
            var realLanguage   = languages.Where(x => x.Locale == CI.TwoLetterISOLanguageName).DefaultIfEmpty(fallBackLocale).First();

            return realLanguage;
        }

        public static void CleanUserCookies(LoginHelper pLoginHelper)
        {
            // Replaces rather than clears the container, so handlers built later start empty;
            // DoLogin picks up whichever container is current when it is called.
            pLoginHelper.UserCookieContainer = new CookieContainer();

        }

        public static void SetValues(string pUserID, string pPassword)
        {
            UserID          = pUserID;
            Password        = pPassword;
        }
    }
}
