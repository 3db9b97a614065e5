/*
 * A login page that prefills the user name from the shared General.UserID and sends the typed
 * credentials to a login helper with OnLoginRequestDone as its callback. Login first checks
 * connectivity, then stores the name and shows a "verifying" toast before the request goes out.
 * The callback opens the main page on success and otherwise shows a localized alert, while Cancel
 * closes the app.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using I18NPortable;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace FentaRel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginActivity : PageBase
    {
        INativeHelper gNativeHelper;
        ILoginManager gLoginManager;

        /// <summary>
        /// Leaves both collaborators unset and attaches no button handlers, so Login and Cancel do
        /// nothing on a page built this way.
        /// </summary>
        public LoginActivity()
        {
            InitializeComponent();
        }

        public LoginActivity(ILoginManager pLoginManager, INativeHelper pNativeHelper)
        {
            InitializeComponent();

            gLoginManager = pLoginManager;
            gNativeHelper = pNativeHelper;

            SetEntryValues();

            CancelBtn.Clicked += OnCancel;
            LoginBtn.Clicked += OnLogin;
        }

        private void SetEntryValues()
        {
            if (General.UserID != null) UserNameEntry.Text = General.UserID;
        }

        void OnLogin(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Stored before the request, so a later SetEntryValues prefills this name even if
                // the login fails.
                General.UserID = UserNameEntry.Text;

                gNativeHelper.ShowToast(Const.LocalizationVerifying.Translate());
                gLoginManager.GetLoginHelper().DoLogin(UserNameEntry.Text, PasswordEntry.Text, OnLoginRequestDone);
            }
            else
            {
                General.ShowErrorMsgAsync(gNativeHelper, this);
            }
        }

        void OnLoginRequestDone(JsonResults pResults)
        {
            if (pResults != null)
            {
                // Success needs the flag set and no Error, so Success true with an Error still
                // counts as a failed login.
                if ((pResults.Success) && (pResults.Error == null))
                {
                    gLoginManager.ShowMainPage();
                }
                else
                {
                    DisplayAlert(
                        Const.LocalizationWarning.Translate(),
                        Const.LocalizationLoginFailed.Translate(),
                        Const.LocalizationOk.Translate());
                }
            }
            else
            {
                // A null result is reported as no internet access rather than as a failed login.
                DisplayAlert(
                        Const.LocalizationWarning.Translate(),
                        Const.LocalizationNotInternetAccess.Translate(),
                        Const.LocalizationOk.Translate());
            }
        }

        void OnCancel(object sender, EventArgs e)
        {
            gNativeHelper.CloseApp();
        }
    }
}
