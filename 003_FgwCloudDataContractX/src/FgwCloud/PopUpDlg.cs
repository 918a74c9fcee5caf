/*
 * Shows a web notice in a fixed-size, always-on-top dialog. The constructor scales every control
 * from 96-DPI base sizes through GetRatedValue. Init resets the check box, sets its visibility and
 * starts WebView2 navigation. ret follows the check box and is read back through getCheck after
 * the dialog closes. Links that try to open a new window go to the system shell when they are http
 * or https.
 */
using System;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using System.Drawing;
using System.IO;
using System.Diagnostics;

namespace FgwCloud
{
    public partial class PopUpDlg : Form
    {
        public bool ret { set; get; }
        public PopUpDlg()
        {
            InitializeComponent();


            // These sizes replace the ones set in InitializeComponent, so layout changes belong
            // here, not only in the designer.
            this.ClientSize = new System.Drawing.Size(this.GetRatedValue(764  ), this.GetRatedValue(568 ));
            this.webView21.Size = new System.Drawing.Size(this.GetRatedValue(764), this.GetRatedValue(512));

            this.checkBox1.Location = new System.Drawing.Point(this.GetRatedValue(20), this.GetRatedValue(532));
            this.checkBox1.Size = new System.Drawing.Size(this.GetRatedValue(168), this.GetRatedValue(20));

            this.button1.Location = new System.Drawing.Point(this.GetRatedValue(592), this.GetRatedValue(519));
            this.button1.Size = new System.Drawing.Size(this.GetRatedValue(164), this.GetRatedValue(40));
        }

        // 150%で呼び出しの場合、引数1の値とは違う値が返ってくること(たとえば、800なら1200。240なら360)
        public int GetRatedValue(int value)
        {
            // The DPI comes from the Graphics of a newly created Form. At 144 DPI the rate is 1.5,
            // so 764 becomes 1146; the cast truncates, so 21 becomes 31.
            float dpi = new Form().CreateGraphics().DpiX;
            float rate = dpi / 96f;
            int ret = (int)(value * rate);
            return ret;
        }

        /// <summary>
        /// ret is reset to true and the box is checked on every call, so a reused dialog starts
        /// from the same state.
        /// </summary>
        public void Init( string strURL, bool bDispChk = true)
        {
            ret = true;
            checkBox1.Checked = true;
            if (bDispChk == true)
            {
                this.checkBox1.Visible = true;
            }
            else
            {
                this.checkBox1.Visible = false;
            }
            // InitializeAsync is async void, so this call returns, and the dialog is centred,
            // before navigation has completed.
            InitializeAsync(strURL);
            
            this.CenterToScreen();
        }

       
        async void InitializeAsync(string strURL)
        {
            // When the core already exists, it only navigates, which keeps the NewWindowRequested
            // handler from being attached twice.
            if (webView21.CoreWebView2 != null)
            {
                webView21.CoreWebView2.Navigate(strURL);
                return;
            }
            CoreWebView2Environment webView2Environment = 
                await CoreWebView2Environment.CreateAsync(null, Path.GetTempPath());

            //--------------------------------
            // キャッシュディレクトリをTempにする
            //--------------------------------
            System.Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", Path.GetTempPath());
            //--------------------------------

            await webView21.EnsureCoreWebView2Async(webView2Environment);

            webView21.CoreWebView2.Navigate(strURL);

            // Attached only once, on the first initialisation.
            webView21.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
        }


        public bool getCheck()
        {
            return ret;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            ret = checkBox1.Checked;
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Setting Handled stops WebView2 from opening its own window, so a non-http(s) or
            // invalid URI simply goes nowhere.
            e.Handled = true;
            Uri uri;
            if (Uri.TryCreate(e.Uri, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
        }
    }
}
