/*
 * Converts whole files to and from Base64 text by reading a file into one byte array and writing a
 * byte array back out. FileEncode reads with FileRead and then encodes. DecodeFile decodes and
 * then writes with FileWrite, replacing any existing file.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace FgwCloud
{
    public static class FGCToBase64Util
    {
        /// <summary>
        /// ファイルからバイトデータを読み込む
        /// </summary>
        /// <param name="strFilePath">読み込み先のファイルパス</param>
        /// <returns>読み込んだバイトデータ配列</returns>
        public static byte[] FileRead(string strFilePath)
        {
            // ファイルを開く
            FileStream fs = new FileStream(strFilePath, FileMode.OpenOrCreate, FileAccess.Read);
            // バイト配列に読み込む
            byte[] bs = new byte[fs.Length];
            // A single Read fills an array sized from the stream length, so the whole file is held
            // in memory at once.
            fs.Read(bs, 0, bs.Length);

            fs.Close();
            return bs;
        }
        /// <summary>
        /// バイトの配列をファイルに書き込む
        /// </summary>
        /// <param name="strFilePath">書き込むファイルパス</param>
        /// <param name="bs">書き込む配列</param>
        public static void FileWrite(string strFilePath, byte[] bs)
        {
            // ファイル書き込み　削除して書き直す
            FileStream fs = new FileStream(strFilePath, FileMode.Create, FileAccess.Write);
            // FileMode.Create truncates an existing file, so the result is exactly bs with no old
            // trailing bytes.
            fs.Write(bs, 0, bs.Length);
            fs.Close();
        }
        /// <summary>
        /// ファイルをBase64エンコード文字列に変換する
        /// </summary>
        /// <param name="strFilePath">エンコード対象のファイルパス</param>
        /// <returns>エンコードしたBase64文字列</returns>
        public static string FileEncode(string strFilePath)
        {
            return Convert.ToBase64String(FileRead(strFilePath));
        }
        /// <summary>
        /// Base64エンコードされた文字列を指定したファイルパスにデコードする
        /// </summary>
        /// <param name="strBase64String">Decode対象のBass64文字列</param>
        /// <param name="strFilePath">書き込むファイルのパス</param>
        public static void DecodeFile(string strBase64String, string strFilePath)
        {
            // Invalid Base64 throws FormatException before the file is opened, so an existing file
            // is left untouched in that case.
            FileWrite(strFilePath, Convert.FromBase64String(strBase64String));
        }
    }
}
