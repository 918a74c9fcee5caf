/*
 * Gets the display name of an FGL layout file by calling a native export that writes the name into
 * a buffer supplied by the caller.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FgwCloud
{
    /// <summary>
    /// FGLファイルユーティリティクラス
    /// </summary>
    public static class FGCFglFileUtil
    {
        /// <summary>
        /// CharSet.Unicode marshals the path as UTF-16 and lets the native side write wide
        /// characters into the StringBuilder.
        /// </summary>
        [DllImport("FgwFglInfoUtil.dll", EntryPoint = "GetLayoutDispName", CharSet = CharSet.Unicode)]
        static private extern void GetLayoutDispName(string lpFglFileName, StringBuilder lpResult, uint nSize);

        /// <summary>
        /// FGLファイルの表示名を取得
        /// </summary>
        /// <param name="strLayoutFilePath">[in] FGLファイルの絶対パス</param>
        /// <returns>FGLファイルの表示名</returns>
        public static string GetFglFileDispName(string strLayoutFilePath)
        {
            StringBuilder builder = new StringBuilder(1024);
            // The buffer's capacity (1024) is passed as nSize so the native call knows how much
            // room it has.
            GetLayoutDispName(strLayoutFilePath, builder, Convert.ToUInt32(builder.Capacity));

            // If the native side writes nothing, this returns an empty string.
            return builder.ToString();
        }
    }
}
