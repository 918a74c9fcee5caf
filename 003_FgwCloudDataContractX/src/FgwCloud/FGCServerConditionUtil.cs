/*
 * Checks a status file on a web server before the tool uses its service. The file is downloaded to
 * the temp folder and read as UTF-16LE lines; a "ServerCondition:" line with value 0 means
 * running. Any other value, or no such line, returns false and can show the file's "Message:" text
 * in a dialog. A WebException during download counts as running, and the temp file is deleted in
 * every case.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FgwCloud
{
    /// <summary>
	/// サーバ状態を取得するユーティリティクラス
	/// </summary>
	public static class FGCServerConditionUtil
    {
        /// <summary>
        /// サーバが本番中かどうかを調べる
        /// </summary>
        /// <param name="bShow">trueの場合サーバにつながらない理由をメッセージボックスに表示する</param>
        /// <returns>true:サーバへ接続可能,false:サーバに接続不能</returns>
        public static bool IsServerRunning(bool bShow)
        {
            string strURL = "http://info.cloudservice.example/fgcloud/fgccondition.fgcinfo";

            string tempPath = Path.GetTempPath() + "fgccondition.fgcinfo";
            try
            {
                //WebClientオブジェクトを使用して、指定されたURIのリソースを取得する
                var webClient = new WebClient();
                // ファイルを指定パスにダウンロードする
                webClient.DownloadFile(strURL, tempPath);
                webClient.Dispose();
                // ダウンロードしたファイル確認
                int nServerCondition = -1;
                string strMessage = "";
                StreamReader sr = new StreamReader(tempPath, System.Text.Encoding.GetEncoding("UTF-16LE"));
                while (sr.EndOfStream == false)
                {
                    string readStr = sr.ReadLine();
                    if (readStr.IndexOf("ServerCondition:") != -1)
                    {
                        // A non-numeric value after the prefix throws FormatException, which is
                        // not caught here and leaves the method after the finally block runs.
                        nServerCondition = int.Parse(readStr.Substring("ServerCondition:".Length));
                    }
                    else if (readStr.IndexOf("Message:") != -1)
                    {
                        // A line break is added after each Japanese full stop so the dialog shows
                        // one sentence per line.
                        strMessage = readStr.Substring("Message:".Length).Replace("。", "。\r\n");
                    }
                }
                sr.Close();

                // -1 remains when the file has no condition line, so that case also returns false.
                if (nServerCondition != 0)
                {
                    if (bShow)
                    {
                        MessageBox.Show(strMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    return false;
                }
            }
            catch (WebException)
            {
                // 「リモート名を解決できません」と出るので、特に何もしない
            }
            finally
            {
                if (File.Exists(tempPath))
                {
                    FGCFileIOUtil.Delete(tempPath);
                }
            }
            // Reached after a 0 condition or a WebException, so an unreachable server is treated
            // as running.
            return true;
        }
    }
}
