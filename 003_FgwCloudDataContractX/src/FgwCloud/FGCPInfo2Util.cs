/*
 * Adds and removes a fixed-size encrypted header at the front of a file. CreatePInfo2 makes a
 * random 16-character value. SetPInfo2 encrypts a value with FGCStringUtil.Encode under the
 * supplied pass text and prepends a tag, a four-digit length and the Base64 text. CutPInfo2 strips
 * the first 56 bytes, writes the rest back or to another path, and returns the header decrypted
 * with FGCStringUtil.Decode. Both file methods work through .tmp copies next to the file and then
 * copy the result over the target.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace FgwCloud
{
    /// <summary>
    /// 筆ぐるめの做成日情報を解析するクラス
    /// </summary>
    public static class FGCPInfo2Util
    {

        // 版部情報0001タグ
        private const int headsize0001 = 56;        //  ヘッダサイズ
        /// <summary>
        /// Length of the value CreatePInfo2 makes. A 16-character value encrypts to 32 bytes,
        /// because PKCS7 adds a full 16-byte block, and that is 44 Base64 characters. The header is
        /// then 8 tag + 4 length + 44 = 56 bytes, the size CutPInfo2 cuts; values of other lengths
        /// give headers that do not match it.
        /// </summary>
        private const int psize0001 = 16;			//  part数

        /// <summary>
        /// strPathで指定した版部ファイルから、版部情報部分を切ってstrOutputPathに作成する
        /// 成功した場合、切り出し前の作成日文字列を返す
        /// </summary>
        /// <param name="strPath">切り出したい版部情報付き版部ファイルのパス</param>
        /// <param name="strP1and3">切り出し前の版部情報の前後の定型文</param>
        /// <param name="bOldVer">trueの場合はに筆ぐるめ18のタグ、falseの場合はみんなの筆ぐるめのタグを使用して解析する</param>
        /// <param name="strOutputPath">出力先のパス</param>
        /// <returns>成功した場合は切り出し前の版部情報の値。失敗した場合はnull</returns>
        public static string CutPInfo2(string strPath, string strP1and3, bool bOldVer = true, string strOutputPath = "")
        {
            // 切り取って元と置き換えて返す
            string strDecodedHead;
            // 切り取った後の長さ取得
            string strCutedHeadlength;
            // Work files next to the source. Any left from an earlier run are deleted first
            // because the cut output is opened with OpenOrCreate, which would keep stale bytes
            // past the new length.
            string strTmpFile = strPath + ".tmp";
            string strTmpFile2 = strPath + ".tmp2";

            // 上書きされると困るので消しておく
            if (File.Exists(strTmpFile))
            {
                FGCFileIOUtil.Delete(strTmpFile);
            }
            if (File.Exists(strTmpFile2))
            {
                FGCFileIOUtil.Delete(strTmpFile2);
            }

            // 一時ファイルにもフルコピー
            FGCFileIOUtil.Copy(strPath, strTmpFile2, true);

            // Reads from the copy, not the original, so the original can be deleted and replaced
            // below.
            FileStream fss = new FileStream(strTmpFile2, FileMode.Open, FileAccess.Read);    // 切り取る元のファイル
            FileStream fscut = new FileStream(strTmpFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);    // 切り取った後のファイル置き場

            byte[] bsHead = new byte[headsize0001];
            // Holds everything after the 56-byte header; a file shorter than 56 bytes gives a
            // negative size and throws here.
            byte[] bscutted = new byte[fss.Length - headsize0001];

            fss.Read(bsHead, 0, bsHead.Length);            // ヘッダ部取得
            // The header decoded as UTF-8 text; despite the variable name this holds the whole
            // header, tag and length included.
            strCutedHeadlength = Encoding.GetEncoding("UTF-8").GetString(bsHead);

            fss.Seek(headsize0001, SeekOrigin.Begin);
            fss.Read(bscutted, 0, bscutted.Length);

            fscut.Write(bscutted, 0, bscutted.Length);

            fss.Dispose();
            fscut.Dispose();
            fss.Close();
            fscut.Close();

            // ヘッダ部分の削除と解体
            if (bOldVer)
            {
                //  0000の部分を解析してPartにする
                int headlen = int.Parse(strCutedHeadlength.Substring("FGJA0001".Length, 4));
                // The four digits after the eight-character tag give the payload length, e.g.
                // "0044" for a 16-character value, and the payload starts at offset 12. Both tags
                // are eight characters, so bOldVer does not change the offsets, and the tag text
                // itself is not compared. A non-numeric length field makes int.Parse throw.
                strDecodedHead = strCutedHeadlength.Substring("FGJA00010000".Length, headlen);
            }
            else
            {
                //  0000の部分を解析してPartにする
                int headlen = int.Parse(strCutedHeadlength.Substring("FGCF0001".Length, 4));
                strDecodedHead = strCutedHeadlength.Substring("FGCF00010000".Length, headlen);
            }

            // 切り取ったファイルをコピー
            if (strOutputPath.Length > 0)
            {
                // With an output path the source file keeps its header; without one the source is
                // replaced by the cut content.
                FGCFileIOUtil.Copy(strTmpFile, strOutputPath, true);
            }
            else
            {
                FGCFileIOUtil.Delete(strPath);  //  もとのファイルを削除
                FGCFileIOUtil.Copy(strTmpFile, strPath, true);
            }

            // 一時ファイルを削除する
            FGCFileIOUtil.Delete(strTmpFile);
            FGCFileIOUtil.Delete(strTmpFile2);
            // Returns null when Decode cannot decrypt with strP1and3, after Decode has shown an
            // error dialog.
            return FGCStringUtil.Decode(strDecodedHead, strP1and3);
        }

        /// <summary>
        /// 版部情報を作成する
        /// </summary>
        /// <returns>作成した版部情報文字列</returns>
        public static string CreatePInfo2()
        {
            string ret = "";
            using (RandomNumberGenerator r = RandomNumberGenerator.Create())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < psize0001; i++)
                {
                    r.GetBytes(buf);
                    // Each character comes from 4 random bytes read as an unsigned integer, taken
                    // modulo the 62-character alphabet length. For example, a value of 75 gives
                    // index 13, which is 'D'.
                    ret += "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"[(int)(BitConverter.ToUInt32(buf, 0) % (uint)"0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".Length)];
                }
            }
            return ret;
        }

        /// <summary>
        /// 指定ファイルに先頭から版部情報を書き込む
        /// </summary>
        /// <param name="strPath">作成日情報を書き込むファイル</param>
        /// <param name="strP2">版部情報</param>
        /// <param name="strP1and3">版部情報の前後の定型文送</param>
        /// <param name="bOldVer">trueの場合は筆ぐるめ18のタグ、falseの場合はみんなの筆ぐるめのタグで解析する</param>
        /// <returns></returns>
        public static bool SetPInfo2(string strPath, string strP2, string strP1and3, bool bOldVer = true)
        {
            // A missing file returns false; other failures below throw instead.
            if (!File.Exists(strPath))
            {
                return false;
            }

            // 暗号化して文字列に変換
            string strEncodedData = FGCStringUtil.Encode(strP2, strP1and3);
            string strinsert = "";
            if (bOldVer)
            {
                // ヘッダに必要な情報を付けて文字列完成
                strinsert = string.Format("FGJA0001{0:D4}{1}", strEncodedData.Length, strEncodedData);
            }
            else
            {
                // ヘッダに必要な情報を付けて文字列完成
                strinsert = string.Format("FGCF0001{0:D4}{1}", strEncodedData.Length, strEncodedData);
            }

            // 一時ファイルに文字列を足してコピー
            string strTmpPath = strPath + ".tmp";
            if (File.Exists(strTmpPath))
            {
                FGCFileIOUtil.Delete(strTmpPath);
            }

            FileStream fs = new FileStream(strTmpPath, FileMode.OpenOrCreate, FileAccess.Write);   // 書き込み
            FileStream fss = new FileStream(strPath, FileMode.Open, FileAccess.Read);             // 読み込み

            byte[] bs = new byte[strinsert.Length];
            byte[] bsSource = new byte[fss.Length];
            // The header is all ASCII, so its UTF-8 byte count equals its character count.
            bs = Encoding.GetEncoding("UTF-8").GetBytes(strinsert);
            fss.Read(bsSource, 0, bsSource.Length);

            // ヘッダをつけて書き込み
            fs.Write(bs, 0, bs.Length);
            // The original bytes follow the header unchanged, so calling this on a file that
            // already has a header puts a second one in front of it.
            fs.Write(bsSource, 0, bsSource.Length);

            fss.Close();
            fs.Close();

            // 一時ファイルから元のファイルに上書きして成功
            FGCFileIOUtil.Copy(strTmpPath, strPath, true);
            FGCFileIOUtil.Delete(strTmpPath);
            return true;
        }

    }
}
