/*
 * Posts the user name and password as a password-grant form to the login path, asking for JSON.
 * Cookies go into UserCookieContainer and are kept there for later calls. The request runs on a
 * worker task. The callback then runs on the synchronization context of the caller, so DoLogin
 * must be called from a thread that has one, such as the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using I18NPortable;
using System.Net.Http.Headers;


namespace FentaRel
{
	public class LoginHelper
	{
		public void DoLogin(string pUsername, string pPassword, Action<JsonResults> pCallBack)
		{
			var vJson = new JsonResults();

			// Reusing the current container sends cookies from earlier logins and collects new
			// ones in the same object.
			var vHandler = new HttpClientHandler
			{
				CookieContainer = UserCookieContainer
			};

			var vClient = new HttpClient(handler: vHandler)
			{
				BaseAddress = new Uri(Const.BaseURL)
			};

			vClient.DefaultRequestHeaders.Accept.Clear();
			vClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			var vFormContent = new FormUrlEncodedContent(new[] 
			{
				new KeyValuePair<string, string>("grant_type", "password"),
				new KeyValuePair<string, string>("username", pUsername),
				new KeyValuePair<string, string>("password", pPassword),
			});

			Task.Run(async () =>
			{
				// The status code is not checked, so an error response's body is still parsed.
				var vPost = await vClient.PostAsync(Const.LoginPartURL, vFormContent);
				var vResult = await vPost.Content.ReadAsStringAsync();

				UserCookieContainer = vHandler.CookieContainer;

				// A body of "null" makes vJson null, so the callback can get null even without an
				// exception.
				vJson = JsonConvert.DeserializeObject<JsonResults>(vResult);
			}).ContinueWith((task) =>
			{
				vClient.Dispose();
				// A request that fails, or an answer that isn't JSON, is shown as missing internet access.
				pCallBack.Invoke(task.Exception == null ? vJson : null);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public CookieContainer UserCookieContainer = new CookieContainer();
	}
}
