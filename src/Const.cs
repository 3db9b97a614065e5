/*
 * Holds the app-wide settings as static strings: localization keys, the server address and login
 * path, preference key names and theme colors as hex strings for Color.FromHex. They are mutable
 * fields rather than constants.
 */
using System;

namespace FentaRel
{
    public static class Const
    {
        /// <summary>
        /// Keys looked up with Translate(), not display text; LocalizationTitle below is used as-is
        /// for navigation titles.
        /// </summary>
        public static string LocalizationVerifying     = "Verifying";
        public static string LocalizationWarning       = "Warning";
        public static string LocalizationNotInternetAccess = "NotInternetAccess";
        public static string LocalizationOk = "OK";
        public static string LocalizationLoginFailed   = "LoginFailed";
        public static string LocalizationTitle         = "FentaRel";

        public static string BaseURL = "https://portal.example/";
        /// <summary>
        /// Posted relative to BaseURL; %2f is the URL-encoded "/".
        /// </summary>
        public static string LoginPartURL = "/login?ReturnUrl=%2f";
        /// <summary>
        /// Must match a locale in I18N.Current.Languages, or First() in GetCurrentLanguage throws.
        /// </summary>
        public static string DefaultLanguage           = "nb";

        public static string PrefUserId   = "UserID";
        public static string PrefPassword = "Password";
        public static string PrefName     = "FentaRel";
        public static string PrefSessionId = "AppframeWebSession";
        public static string PrefAuthId = "AppframeWebAuth";

        public static string AndroidHockeyAppID = "YOUR_ANDROID_HOCKEYAPP_ID";
        public static string IOSHockeyAppID = "YOUR_IOS_HOCKEYAPP_ID";

        public static string ThemeColor = "#fff";
        public static string MainColor = "#f8981d";

        public static TimeSpan IOSAlertDelay { get; set; }
    }
}
