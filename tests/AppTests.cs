/*
 * Runs the whole app end to end. One portal server, started once for the class, serves the tests.
 * Each test starts a phone on its own thread, with a pipe as its standard input and a StringWriter
 * as its standard output. A test types the phone's commands into the pipe, waits with Expect for
 * printed text in order, and checks Xamarin.Forms state such as the current page directly.
 * Disposing a run closes the pipe, so the phone's input ends and it closes itself, and its thread
 * must then finish within ten seconds.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using FentaRel;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms', I18N's and the console's state is global: one phone at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FentaRel.Tests
{
    /// <summary>
    /// Each test starts the phone as its start command does and types and taps as a user does.
    /// </summary>
    public class AppTests
    {
        private static readonly string gPortal = StartPortal();

        private static string StartPortal()
        {
            var vUrl = FreeUrl();
            // The portal's loop never returns, so it runs on a background thread; anna's password
            // is apple and ben's is pear.
            new Thread(() => Portal.Program.Main(new[] { vUrl, "anna:apple", "ben:pear" })) { IsBackground = true }.Start();
            return vUrl;
        }

        private static string FreeUrl()
        {
            // Port 0 makes the system choose a free port, and stopping the listener at once leaves
            // nothing answering there, so the address serves either for the portal or, used as it
            // is, as a server that never answers.
            var vListener = new TcpListener(IPAddress.Loopback, 0);
            vListener.Start();
            var vPort = ((IPEndPoint)vListener.LocalEndpoint).Port;
            vListener.Stop();
            return $"http://127.0.0.1:{vPort}/";
        }

        /// <summary>
        /// The phone running on its own thread, with a pipe for its input and its printed output.
        /// </summary>
        private class PhoneRun : IDisposable
        {
            private readonly AnonymousPipeServerStream gPipe = new AnonymousPipeServerStream(PipeDirection.Out);
            private readonly StreamWriter gInput;
            private readonly StringWriter gOutput = new StringWriter();
            private readonly Thread gThread;
            private int gSeen;

            public PhoneRun(string pUrl, string pCulture = "en-US")
            {
                // AutoFlush sends each typed line to the phone at once instead of holding it in
                // the writer's buffer.
                gInput = new StreamWriter(gPipe) { AutoFlush = true };
                // This is set before the thread starts, since the phone takes Console.In once,
                // when it begins to run.
                Console.SetIn(new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, gPipe.ClientSafePipeHandle)));
                Console.SetOut(gOutput);
                gThread = new Thread(() =>
                {
                    // CurrentUICulture is per thread, so it is set on the phone's own thread,
                    // where the phone's GetLocale reads it.
                    CultureInfo.CurrentUICulture = new CultureInfo(pCulture);
                    Phone.Program.Main(new[] { pUrl });
                }) { IsBackground = true };
                gThread.Start();
            }

            public void Type(string pLine)
            {
                gInput.WriteLine(pLine);
            }

            /// <summary>
            /// Waits until the phone prints pText after what was seen before.
            /// </summary>
            public void Expect(string pText)
            {
                // 200 tries 50 ms apart give about ten seconds before the test fails.
                for (var vTry = 0; vTry < 200; vTry++)
                {
                    string vOutput;
                    // Console.Out is the synchronized writer that Console.SetOut wrapped around
                    // gOutput, so holding its lock keeps the phone from writing during the copy.
                    lock (Console.Out)
                    {
                        vOutput = gOutput.ToString();
                    }
                    // Searching from gSeen makes the texts match in order: if "Page /" ended at
                    // 120, the next Expect looks only from 120 on, so an earlier print can't
                    // satisfy it.
                    var vAt = vOutput.IndexOf(pText, gSeen, StringComparison.Ordinal);
                    if (vAt >= 0)
                    {
                        gSeen = vAt + pText.Length;
                        return;
                    }
                    Thread.Sleep(50);
                }
                Assert.Fail($"The phone never printed \"{pText}\" after:\n{gOutput.ToString().Substring(gSeen)}");
            }

            public bool Closes()
            {
                return gThread.Join(10000);
            }

            public void Dispose()
            {
                gPipe.Dispose();
                Assert.True(Closes());
            }
        }

        private static Page CurrentPage()
        {
            return ((NavigationPage)Application.Current.MainPage).CurrentPage;
        }

        private static void LogIn(PhoneRun pPhone, string pUser, string pPassword)
        {
            // Controls are numbered as ShowPage prints them: entry 1 is the user name, entry 2 the
            // password, button 3 Cancel and button 4 the login, and the toast shows that the tap
            // was taken.
            pPhone.Type("1 " + pUser);
            pPhone.Type("2 " + pPassword);
            pPhone.Type("4");
            pPhone.Expect("(toast) Verifying");
        }

        /// <summary>
        /// German stands for a phone language without its own texts, which gets the Norwegian ones.
        /// </summary>
        [Theory]
        [InlineData("en-US", "1. [Username: ")]
        [InlineData("nb-NO", "1. [Brukernavn: ")]
        [InlineData("de-DE", "1. [Brukernavn: ")]
        public void StartShowsTheLoginPageInThePhonesLanguageElseNorwegian(string pCulture, string pFirstEntry)
        {
            using (var vPhone = new PhoneRun(gPortal, pCulture))
            {
                vPhone.Expect(pFirstEntry);
                vPhone.Expect("crash reports");
                var vNavigation = (NavigationPage)Application.Current.MainPage;
                Assert.IsType<LoginActivity>(vNavigation.CurrentPage);
                Assert.Equal(Color.FromHex(Const.ThemeColor), vNavigation.BarBackgroundColor);
                Assert.Equal(Color.FromHex(Const.MainColor), vNavigation.BarTextColor);
            }
        }

        [Fact]
        public void CancelClosesTheApp()
        {
            // This run is not disposed: the tap itself must end it, which Closes checks.
            var vPhone = new PhoneRun(gPortal);
            vPhone.Expect("3. (Cancel)");
            vPhone.Type("3");
            Assert.True(vPhone.Closes());
        }

        [Fact]
        public void LoginWithNoPortalAnsweringWarnsOfNoInternetAccess()
        {
            // A free address serves as the portal, so the login request finds nothing listening.
            using (var vPhone = new PhoneRun(FreeUrl()))
            {
                LogIn(vPhone, "anna", "apple");
                vPhone.Expect("<!> Warning: No Internet access [OK]");
                Assert.IsType<LoginActivity>(CurrentPage());
            }
        }

        [Fact]
        public void LoginShowsThePortalForEachUser()
        {
            foreach (var vUser in new[] { "anna:apple", "ben:pear" })
            {
                using (var vPhone = new PhoneRun(gPortal))
                {
                    LogIn(vPhone, vUser.Split(':')[0], vUser.Split(':')[1]);
                    vPhone.Expect("=== FentaRel [Version: 1.0.0.0]");
                    // gPortal ends in a slash, so the first page is the portal's root, whose text,
                    // with tags removed, reads as expected here.
                    vPhone.Expect($"<web> {gPortal} 200: Portal Signed in as {vUser.Split(':')[0]} Page /");
                    Assert.IsType<WebViewActivity>(CurrentPage());
                }
            }
        }

        [Fact]
        public void WrongOrEmptyPasswordFailsAndKeepsTheUserName()
        {
            using (var vPhone = new PhoneRun(gPortal))
            {
                LogIn(vPhone, "anna", "pear");
                vPhone.Expect("<!> Warning: Login failed [OK]");
                LogIn(vPhone, "anna", "");
                vPhone.Expect("<!> Warning: Login failed [OK]");
                Assert.Equal("anna", CurrentPage().FindByName<Entry>("UserNameEntry").Text);
            }
        }

        [Fact]
        public void BackGoesBackInTheWebViewAndStaysOnThePortalPage()
        {
            using (var vPhone = new PhoneRun(gPortal))
            {
                LogIn(vPhone, "anna", "apple");
                vPhone.Expect("Page /");
                vPhone.Type("open news");
                vPhone.Expect($"<web> {gPortal}news 200: Portal Signed in as anna Page /news");
                vPhone.Type("back");
                vPhone.Expect($"<web> {gPortal} 200: Portal Signed in as anna Page /");
                // With the web view back at its first page, a second back must neither close the
                // app nor leave the portal page, so the next open is still followed.
                vPhone.Type("back");
                vPhone.Type("open news");
                vPhone.Expect("Page /news");
                Assert.IsType<WebViewActivity>(CurrentPage());
            }
        }

        [Fact]
        public void LogoutDropsTheCookiesAndShowsTheLoginPageWithTheLastUser()
        {
            using (var vPhone = new PhoneRun(gPortal))
            {
                LogIn(vPhone, "ben", "pear");
                vPhone.Expect("Signed in as ben");
                vPhone.Type("logout");
                vPhone.Expect("1. [Username: ben]");
                var vCookies = ((App)Application.Current).GetLoginHelper().UserCookieContainer;
                using (var vClient = new HttpClient(new HttpClientHandler { CookieContainer = vCookies }))
                {
                    // After logout the app's own cookie container no longer signs the user in, so
                    // the portal answers 401.
                    Assert.Equal(HttpStatusCode.Unauthorized, vClient.GetAsync(gPortal).Result.StatusCode);
                }
                LogIn(vPhone, "ben", "pear");
                vPhone.Expect("Signed in as ben");
            }
        }

        [Fact]
        public void APageThatDoesNotAnswerWarnsAndClosesTheApp()
        {
            var vPhone = new PhoneRun(gPortal);
            LogIn(vPhone, "anna", "apple");
            vPhone.Expect("Page /");
            // An absolute link replaces the portal's address; nothing answers there, so the page
            // load fails, warns and closes the app.
            vPhone.Type("open " + FreeUrl());
            vPhone.Expect("<!> Warning: No Internet access [OK]");
            Assert.True(vPhone.Closes());
        }
    }
}
