// Stand-in for the phone and the app's platform project (Android, iOS), which can't run here: it
// starts FentaRel.App as the platform project does, runs its main thread, prints the screen as text
// and takes the user's input a line at a time from standard input:
//   N text   types text into entry N      N        taps button N
//   back     the phone's back button      open URL follows a link in the web view
//   logout   the user's logout in the web view
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FentaRel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Program : INativeHelper
    {
        private readonly MainThread gMainThread = new MainThread();
        private App gApp;
        private List<VisualElement> gControls = new List<VisualElement>();
        private WebViewRenderer gWebView;

        /// <summary>
        /// pArgs[0] is the portal's address, such as http://127.0.0.1:5080/.
        /// </summary>
        public static void Main(string[] pArgs)
        {
            new Program().Run(pArgs);
        }

        private void Run(string[] pArgs)
        {
            if (pArgs.Length > 0)
            {
                Const.BaseURL = pArgs[0];
            }
            SynchronizationContext.SetSynchronizationContext(gMainThread);
            Device.PlatformServices = new PlatformServices(gMainThread);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);

            App.Init(this);
            gApp = new App();
            gApp.PropertyChanged += OnAppPropertyChanged;
            gApp.InitMain();
            gApp.SendStart();

            var vInput = Console.In;
            new Thread(() =>
            {
                string vLine;
                while ((vLine = vInput.ReadLine()) != null)
                {
                    var vTyped = vLine;
                    gMainThread.Post(vState => OnInput(vTyped), null);
                }
                gMainThread.Post(vState => CloseApp(), null);
            }) { IsBackground = true }.Start();

            gMainThread.Run();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        private void OnAppPropertyChanged(object pSender, PropertyChangedEventArgs pArgs)
        {
            if (pArgs.PropertyName == nameof(Application.MainPage))
            {
                ShowPage(((NavigationPage)gApp.MainPage).CurrentPage);
            }
        }

        /// <summary>
        /// Prints the page as a renderer draws it: its title and toolbar, then its entries and
        /// buttons numbered in page order; its web view, if any, loads.
        /// </summary>
        private void ShowPage(Page pPage)
        {
            pPage.IsPlatformEnabled = true;
            Console.WriteLine($"=== {pPage.Title} " + string.Join(" ", pPage.ToolbarItems.Select(vItem => $"[{vItem.Text}]")));
            var vElements = Descendants(pPage).ToList();
            gControls = vElements.Where(vElement => vElement is Entry || vElement is Button).Cast<VisualElement>().ToList();
            for (var vIndex = 0; vIndex < gControls.Count; vIndex++)
            {
                var vEntry = gControls[vIndex] as Entry;
                var vText = vEntry == null ? $"({((Button)gControls[vIndex]).Text})"
                    : $"[{vEntry.Placeholder}: {(vEntry.IsPassword ? new string('*', vEntry.Text?.Length ?? 0) : vEntry.Text)}]";
                Console.WriteLine($"{vIndex + 1}. {vText}");
            }
            var vWebView = vElements.OfType<CookieWebView>().FirstOrDefault();
            gWebView = vWebView == null ? null : new WebViewRenderer(vWebView);
        }

        private static IEnumerable<Element> Descendants(Element pElement)
        {
            return ((IElementController)pElement).LogicalChildren.SelectMany(vChild => new[] { vChild }.Concat(Descendants(vChild)));
        }

        private void OnAlert(Page pPage, AlertArguments pArgs)
        {
            Console.WriteLine($"<!> {pArgs.Title}: {pArgs.Message} [{pArgs.Cancel}]");
            // Answers each alert at once as if its cancel button were tapped, whereas a phone
            // shows a dialog that completes only when the user taps it.
            pArgs.SetResult(false);
        }

        private void OnInput(string pLine)
        {
            var vWords = pLine.Trim().Split(new[] { ' ' }, 2);
            int vNumber;
            if (vWords[0] == "back")
            {
                // As on Android, a back press that the app leaves unhandled closes it.
                if (!gApp.MainPage.SendBackButtonPressed())
                {
                    CloseApp();
                }
            }
            else if (vWords[0] == "open" && gWebView != null && vWords.Length > 1)
            {
                gWebView.Open(vWords[1]);
            }
            else if (vWords[0] == "logout" && gWebView != null)
            {
                gWebView.gView.gNativeHelper.Logout();
            }
            else if (int.TryParse(vWords[0], out vNumber) && vNumber >= 1 && vNumber <= gControls.Count)
            {
                var vEntry = gControls[vNumber - 1] as Entry;
                if (vEntry != null)
                {
                    vEntry.Text = vWords.Length > 1 ? vWords[1] : "";
                }
                else
                {
                    ((Button)gControls[vNumber - 1]).SendClicked();
                }
            }
            else
            {
                Console.WriteLine("? " + pLine);
            }
        }

        //***************************************INativeHelper*****************************************
        public void CloseApp()
        {
            gMainThread.Stop();
        }

        public CultureInfo GetLocale()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void ShowToast(string pMsg)
        {
            Console.WriteLine($"(toast) {pMsg}");
        }

        public void InitHockeyApp()
        {
            Console.WriteLine("(crash reports: a plain stand-in, reports go nowhere)");
        }

        public void Logout()
        {
            General.CleanUserCookies(gApp.GetLoginHelper());
        }

        public bool IsCookiesExpired()
        {
            var vCookie = gApp.GetLoginHelper().UserCookieContainer.GetCookies(new Uri(Const.BaseURL))[Const.PrefAuthId];
            return vCookie == null || vCookie.Expired;
        }

        public string GetAppVersionName()
        {
            return typeof(App).Assembly.GetName().Version.ToString();
        }
    }

    /// <summary>
    /// The phone's web view, as a platform renderer shows a CookieWebView.
    /// </summary>
    internal class WebViewRenderer
    {
        public readonly CookieWebView gView;
        private readonly List<Uri> gHistory = new List<Uri>();

        public WebViewRenderer(CookieWebView pView)
        {
            gView = pView;
            gView.GoBackRequested += (vSender, vArgs) =>
            {
                if (gHistory.Count > 1)
                {
                    gHistory.RemoveAt(gHistory.Count - 1);
                    Load(gHistory.Last());
                }
            };
            Open(((UrlWebViewSource)gView.Source).Url);
        }

        /// <summary>
        /// Follows a link, absolute or relative to the page shown.
        /// </summary>
        public void Open(string pUrl)
        {
            gHistory.Add(gHistory.Count == 0 ? new Uri(pUrl) : new Uri(gHistory.Last(), pUrl));
            Load(gHistory.Last());
        }

        /// <summary>
        /// Unlike a platform web view, which runs the page's scripts and draws it, this fetches the
        /// page with the user's cookie container and prints only its status and its text with tags
        /// removed.
        /// </summary>
        private async void Load(Uri pUri)
        {
            ((IWebViewController)gView).CanGoBack = gHistory.Count > 1;
            var vHandler = new HttpClientHandler { CookieContainer = gView.gLoginManager.GetLoginHelper().UserCookieContainer };
            try
            {
                using (var vClient = new HttpClient(vHandler))
                using (var vAnswer = await vClient.GetAsync(pUri))
                {
                    var vText = Regex.Replace(await vAnswer.Content.ReadAsStringAsync(), "<[^>]*>", " ");
                    Console.WriteLine($"<web> {pUri} {(int)vAnswer.StatusCode}: {Regex.Replace(vText, @"\s+", " ").Trim()}");
                }
            }
            catch (HttpRequestException)
            {
                General.ShowErrorMsgAsync(gView.gNativeHelper, gView.gPageBase);
            }
        }
    }

    /// <summary>
    /// The phone's main thread: runs what is posted to it until the app closes.
    /// </summary>
    internal class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> gQueue = new BlockingCollection<Action>();
        private bool gRunning = true;

        public override void Post(SendOrPostCallback pCallback, object pState)
        {
            gQueue.Add(() => pCallback(pState));
        }

        public void Run()
        {
            while (gRunning)
            {
                gQueue.Take()();
            }
        }

        public void Stop()
        {
            gRunning = false;
        }
    }

    /// <summary>
    /// Xamarin.Forms' platform services, as far as the app uses them.
    /// </summary>
    internal class PlatformServices : IPlatformServices
    {
        private readonly MainThread gMainThread;

        public PlatformServices(MainThread pMainThread)
        {
            gMainThread = pMainThread;
        }

        public bool IsInvokeRequired => SynchronizationContext.Current != gMainThread;
        public string RuntimePlatform => "Phone";
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action pAction) => gMainThread.Post(vState => pAction(), null);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Every named font size is 14 and every native size is empty here, whereas a platform
        /// measures these for its own screen.
        /// </summary>
        public double GetNamedSize(NamedSize pSize, Type pTargetElementType, bool pUseOldSizes) => 14;
        public Color GetNamedColor(string pName) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement pView, double pWidthConstraint, double pHeightConstraint) => new SizeRequest();
        /// <summary>
        /// Timers, hashes, streams, storage, opening links and quitting throw here, whereas a
        /// platform's services provide them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string pInput) => throw new NotSupportedException();
        public string GetMD5Hash(string pInput) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri pUri, CancellationToken pToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri pUri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan pInterval, Func<bool> pCallback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    internal class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
