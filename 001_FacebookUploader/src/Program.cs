/*
 * Runs the main form, built from the first four command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace FacebookUploader
{
    static class Program
    {
        /// <summary>
        /// エントリポイント: レイアウト名 画像タイプ 画像ファイルパス アクセストークン
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Fewer than four arguments throws before any window opens.
            Application.Run(new MainForm(args[0], args[1], args[2], args[3]));
        }
    }
}
