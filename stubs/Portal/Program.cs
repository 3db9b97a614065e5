// Stand-in for the web portal behind Const.BaseURL, which can't be had here: a small HTTP server on
// the loopback address of its first argument (such as http://127.0.0.1:5080/); the users it accepts
// follow as user:password arguments. POST /login signs a user in with the app's two cookies; any
// other path is a page for the signed-in user, or 401 without a valid AppframeWebAuth cookie.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Portal
{
    public static class Program
    {
        public static void Main(string[] pArgs)
        {
            var vUsers = pArgs.Skip(1).Select(vArg => vArg.Split(new[] { ':' }, 2)).ToDictionary(vPair => vPair[0], vPair => vPair[1]);
            var vSignedIn = new Dictionary<string, string>();
            var vListener = new HttpListener();
            vListener.Prefixes.Add(pArgs[0]);
            vListener.Start();
            Console.WriteLine($"Portal listening on {pArgs[0]}");
            while (true)
            {
                var vContext = vListener.GetContext();
                var vResponse = vContext.Response;
                var vBody = "";
                if (vContext.Request.HttpMethod == "POST" && vContext.Request.Url.AbsolutePath == "/login")
                {
                    var vForm = HttpUtility.ParseQueryString(new StreamReader(vContext.Request.InputStream).ReadToEnd());
                    var vUser = vForm["username"] ?? "";
                    string vPassword;
                    vResponse.ContentType = "application/json";
                    if (vUser != "" && vUsers.TryGetValue(vUser, out vPassword) && vPassword != "" && vPassword == vForm["password"])
                    {
                        var vAuth = Guid.NewGuid().ToString("N");
                        vSignedIn[vAuth] = vUser;
                        vResponse.Cookies.Add(new Cookie("AppframeWebSession", Guid.NewGuid().ToString("N"), "/"));
                        vResponse.Cookies.Add(new Cookie("AppframeWebAuth", vAuth, "/") { Expires = DateTime.UtcNow.AddHours(8) });
                        vBody = "{\"Success\":true}";
                    }
                    else
                    {
                        vBody = "{\"Success\":false,\"Error\":\"Wrong user name or password\"}";
                    }
                }
                else
                {
                    var vCookie = vContext.Request.Cookies["AppframeWebAuth"];
                    string vUser;
                    vResponse.ContentType = "text/html";
                    if (vCookie != null && vSignedIn.TryGetValue(vCookie.Value, out vUser))
                    {
                        vBody = $"<html><body><h1>Portal</h1><p>Signed in as {vUser}</p><p>Page {vContext.Request.Url.AbsolutePath}</p></body></html>";
                    }
                    else
                    {
                        vResponse.StatusCode = 401;
                        vBody = "<html><body><p>Please log in to the portal.</p></body></html>";
                    }
                }
                var vBytes = Encoding.UTF8.GetBytes(vBody);
                vResponse.OutputStream.Write(vBytes, 0, vBytes.Length);
                vResponse.Close();
            }
        }
    }
}
