using System;
using System.Windows.Forms;

namespace PelviTo
{
    static class Program
    {
        /// <summary>
        /// PelviTo.exe /U &lt;file&gt; [/T] uploads the file (/T: as Base64 text);
        /// PelviTo.exe /D &lt;directory&gt; restores a file into the directory.
        /// The exit code is the screen's Result; 2 for any other command line.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length >= 2 && args[0] == "/U")
            {
                SDUploader frm = new SDUploader(args[1], args.Length > 2 ? args[2] : "");
                Application.Run(frm);
                return frm.Result;
            }
            if (args.Length == 2 && args[0] == "/D" && args[1] != "")
            {
                SDDownloader frm = new SDDownloader(args[1]);
                Application.Run(frm);
                return frm.Result;
            }
            return 2;
        }
    }
}
