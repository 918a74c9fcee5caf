using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace PelviTo
{
    /// <summary>
    /// Sign-in to the drive: opens the sign-in service's authorize page for the drive scope and
    /// ends when the service sends the browser to the redirect URL. OK only with a session that
    /// holds an access token; a denial or closing the window gives Cancel.
    /// </summary>
    public class SDSignIn : Form
    {
        private WebBrowser Browser;

        public LiveConnectSession Session { get; private set; }

        public SDSignIn()
        {
            Browser = new WebBrowser();
            Browser.Dock = DockStyle.Fill;
            Browser.Navigating += new WebBrowserNavigatingEventHandler(Browser_Navigating);
            Browser.Navigated += new WebBrowserNavigatedEventHandler(Browser_Navigated);
            Controls.Add(Browser);
            ClientSize = new Size(480, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "サインイン";
            Shown += new EventHandler(SDSignIn_Shown);
        }

        private string AuthorizeUri()
        {
            string uri = SDLib.pathAppend(SDSettings.AuthorizeUrl, "client_id", SDSettings.ClientId);
            uri = SDLib.pathAppend(uri, "scope", SDSettings.Scope);
            uri = SDLib.pathAppend(uri, "response_type", "token");
            return SDLib.pathAppend(uri, "redirect_uri", SDSettings.RedirectUrl);
        }

        /// <summary>
        /// Asks the authorize page first without following redirects: a service that answers at
        /// once (an earlier consent) redirects straight to the redirect URL. Anything else is
        /// shown in the browser for the user to sign in.
        /// </summary>
        private void SDSignIn_Shown(object sender, EventArgs e)
        {
            Uri uri = new Uri(AuthorizeUri());
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
                req.AllowAutoRedirect = false;
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    string location = res.Headers["Location"];
                    if (location != null && Finish(new Uri(uri, location)))
                        return;
                }
            }
            catch (WebException)
            {
            }
            Browser.Navigate(uri);
        }

        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (Finish(e.Url))
                e.Cancel = true;
        }

        private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            Finish(e.Url);
        }

        /// <summary>
        /// False when url is not the redirect URL. Otherwise reads the reply (token in the
        /// fragment, error in the query) and closes the dialog.
        /// </summary>
        private bool Finish(Uri url)
        {
            if (url.GetLeftPart(UriPartial.Path) != new Uri(SDSettings.RedirectUrl).GetLeftPart(UriPartial.Path))
                return false;

            string reply = url.Fragment.Length > 1 ? url.Fragment.Substring(1) : url.Query;
            Dictionary<string, string> param = reply.Contains("=") ? Param.Parse(reply) : new Dictionary<string, string>();
            string token;
            if (param.TryGetValue("access_token", out token) && token != "")
            {
                string value;
                Session = new LiveConnectSession();
                Session.AccessToken = token;
                Session.TokenType = param.TryGetValue("token_type", out value) ? value : null;
                Session.Expires = DateTimeOffset.Now.AddSeconds(param.TryGetValue("expires_in", out value) ? int.Parse(value) : 0);
                Session.Scopes = param.TryGetValue("scope", out value) ? value.Split(' ') : new string[0];
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
            return true;
        }
    }
}
