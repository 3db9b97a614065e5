/*
 * Hosts the app's shared start-up and page switching, and forwards every platform call to a static
 * helper that the platform code hands to Init. The constructor sets up localization first, then
 * creates the one LoginHelper that pages reach through GetLoginHelper. InitMain shows the main web
 * page when the cookies are still valid and the login page otherwise. Each forwarding method
 * checks NativeHelper for null. With no helper, it returns a default (null version, current
 * culture, expired cookies) or does nothing.
 */
using I18NPortable;
using Xamarin.Forms;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using System.Reflection;

namespace FentaRel
{
	public class App : Application , ILoginManager , INativeHelper
	{
		/// <summary>
		/// Created once per App, so its cookie container is shared by every page that asks for it.
		/// </summary>
		private LoginHelper gLoginHelper;

		/// <summary>
		/// Static, so it stays null until Init runs; a helper given after the App is built is not
		/// seen by the locale choice made in the constructor.
		/// </summary>
		static public INativeHelper NativeHelper { get; private set; }

		public static void Init(INativeHelper pNativeHelper)
		{
			NativeHelper           = pNativeHelper;
		}

		private void InitLocalization()
		{
			var typeInfo = this.GetType().GetTypeInfo();
			I18N.Current
				.SetFallbackLocale(Const.DefaultLanguage)
				  .Init(typeInfo.Assembly); // this enables usage of .Net Resources

			// Passing this routes GetLocale through App, which falls back to
			// CultureInfo.CurrentCulture when Init has not been called.
			var realLanguage = General.GetCurrentLanguage(this);

			I18N.Current.Language = realLanguage;
		}

		public App()
		{
			InitLocalization();
			gLoginHelper        = new LoginHelper();
		}

		public void InitMain()
		{
			ShowMainPage();
		}

		//***************************************INativeHelper*****************************************
		public void ShowMainPage()
		{
			// Without a native helper this is always true, so the login page is shown.
			if (IsCookiesExpired())
			{
				ShowLoginPage();
			}
			else
			{
				var webViewPage = new WebViewActivity(this, this);
				var navPage = new NavigationPage(webViewPage);

				navPage.BarBackgroundColor = Color.FromHex(Const.ThemeColor);
				navPage.BarTextColor       = Color.FromHex(Const.MainColor);
				navPage.BackgroundColor    = Color.FromHex(Const.ThemeColor);
				navPage.Title              = Const.LocalizationTitle;

				// Replacing MainPage drops the whole previous navigation stack.
				MainPage = navPage;
			}
		}

		public string GetAppVersionName()
		{
			string ret = null;
			if (NativeHelper != null)
			{
				ret = NativeHelper.GetAppVersionName();
			}

			return ret;
		}

		public void ShowLoginPage()
		{
			var loginPage = new LoginActivity(this, this);
			var navPage = new NavigationPage(loginPage);
			navPage.BarBackgroundColor = Color.FromHex(Const.ThemeColor);
			navPage.BarTextColor       = Color.FromHex(Const.MainColor);
			navPage.BackgroundColor    = Color.FromHex(Const.ThemeColor);
			navPage.Title              = Const.LocalizationTitle;

			MainPage = navPage;
		}

		public bool IsCookiesExpired()
		{
			var ret = true;
			if (NativeHelper != null)
			{
				ret = NativeHelper.IsCookiesExpired();
			}

			return ret;
		}

		public void Logout()
		{
			// Without a helper nothing happens, not even the switch to the login page.
			if (NativeHelper != null)
			{
				NativeHelper.Logout();
				ShowLoginPage();
			}
		}

		public void CloseApp()
		{
			if (NativeHelper != null)
			{
				NativeHelper.CloseApp();
			}
		}

		public CultureInfo GetLocale()
		{
			CultureInfo ret = CultureInfo.CurrentCulture;
			if (NativeHelper != null)
			{
				ret = NativeHelper.GetLocale();
			}
			return ret;
		}

		public void ShowToast(string pMsg)
		{
			if (NativeHelper != null)
			{
				NativeHelper.ShowToast(pMsg);
			}
		}

		public void InitHockeyApp()
		{
			if (NativeHelper != null)
			{
				NativeHelper.InitHockeyApp();
			}
		}

		public LoginHelper GetLoginHelper()
		{
			return gLoginHelper;
		}
		//***************************************Application*****************************************
		protected override void OnStart()
		{
			// The only lifecycle hook that does work; the crash-reporting start only happens if
			// Init supplied a helper.
			InitHockeyApp();
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}
	}
}
