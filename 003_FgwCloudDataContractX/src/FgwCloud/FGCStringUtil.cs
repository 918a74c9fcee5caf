/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, returning Base64 text,
 * and splits a raw command line into slash options. Encode and Decode derive key and IV from a
 * pass string through GenerateKey. The same pass therefore always yields the same key and IV, and
 * the same input gives the same output. Encode2 and Decode2 use the UTF-8 bytes of the given key
 * and IV strings directly. Both decoders show an error dialog and return null when decryption
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FgwCloud
{

    /// <summary>
    /// 文字列に関するユーティリティ関数の集合
    /// </summary>
    public static class FGCStringUtil
    {
        /// <summary>
        /// 文字列をAESで暗号化する
        /// </summary>
        /// <param name="str">暗号化対象文字列</param>
        /// <param name="pass">パスワード文字列(8～1000文字)</param>
        /// <returns></returns>
        public static string Encode(string str, string pass)
        {
            //AES暗号化サービスプロバイダ
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            //共有鍵の作成
            byte[] key, iv;
            // The provider's default sizes are a 256-bit key and a 128-bit block, so 32 key bytes
            // and 16 IV bytes are derived.
            GenerateKey(pass, aes.KeySize, out key, aes.BlockSize, out iv);
            aes.Key = key;
            aes.IV = iv;

            byte[] encBytes = Encoding.UTF8.GetBytes(str);
            ICryptoTransform encryptor = aes.CreateEncryptor();
            byte[] resultBytes = encryptor.TransformFinalBlock(encBytes, 0, encBytes.Length);
            encryptor.Dispose();

            // A UTF-8 input of n bytes becomes 16*(n/16+1) bytes, e.g. 20 bytes give 32, which
            // Base64 turns into 44 characters.
            return Convert.ToBase64String(resultBytes);
        }
        /// <summary>
        /// 暗号化された文字列を復号する
        /// </summary>
        /// <param name="str">暗号化された文字列</param>
        /// <param name="pass">暗号化時に使用したパスワード文字列</param>
        /// <returns>復号された文字列</returns>
        public static string Decode(string str, string pass)
        {
            string ret = null;
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            byte[] key, iv;
            GenerateKey(pass, aes.KeySize,out key, aes.BlockSize,out iv);
            aes.Key = key;
            aes.IV = iv;
            // Invalid Base64 throws FormatException here, outside the try, so it never reaches the
            // dialog. A wrong pass is caught only when it breaks the padding check.
            byte[] strBytes = Convert.FromBase64String(str);
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                try
                {
                    byte[] resultBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
                    decryptor.Dispose();

                    ret = Encoding.UTF8.GetString(resultBytes);
                }
                catch (CryptographicException)
                {
                    // Shows a dialog and leaves ret null, so callers get null back.
                    MessageBox.Show("復号に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return ret;
        }
        /// <summary>
        /// パスワードをハッシュ化する
        /// </summary>
        /// <param name="password">暗号化時に使用したパスワード文字列</param>
        /// <param name="keySize">キーのサイズ</param>
        /// <param name="key">パスワードを元に生成したキー</param>
        /// <param name="blockSize">IVのサイズ</param>
        /// <param name="iv">パスワードを元に生成したIV</param>
        private static void GenerateKey(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            //16桁をASCIIコード配列に変換
            var salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
            //自動でソルトは生成させない
            var rfc = new Rfc2898DeriveBytes(password, salt);
            // PBKDF2 over the pass and a fixed salt with 1000 iterations. Key and IV are
            // consecutive outputs of the same stream: first keySize/8 bytes, then blockSize/8
            // bytes, e.g. 32 then 16.
            rfc.IterationCount = 1000;
            //共有する鍵

            key = rfc.GetBytes(keySize / 8);
            //共有するIV（初期化ベクトル）
            iv = rfc.GetBytes(blockSize / 8);
        }

        /// <summary>
        /// 文字列をAESで暗号化する
        /// </summary>
        /// <param name="str">暗号化対象文字列</param>
        /// <param name="pass">キー文字列(32文字固定)</param>
        /// <param name="iv">IV文字列(16文字固定)</param>
        /// <returns></returns>
        public static string Encode2(string str, string pass, string iv)
        {
            //AES暗号化サービスプロバイダ
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // The key string's UTF-8 bytes must number 16, 24 or 32 and the IV's exactly 16, or
            // the setter throws CryptographicException; 32 ASCII characters give a 256-bit key.
            aes.Key = Encoding.UTF8.GetBytes(pass);
            aes.IV = Encoding.UTF8.GetBytes(iv);

            byte[] encBytes = Encoding.UTF8.GetBytes(str);
            ICryptoTransform encryptor = aes.CreateEncryptor();
            byte[] resultBytes = encryptor.TransformFinalBlock(encBytes, 0, encBytes.Length);
            encryptor.Dispose();

            return Convert.ToBase64String(resultBytes);
        }

        /// <summary>
        /// 暗号化された文字列をAESで復号する
        /// </summary>
        /// <param name="str">暗号化された文字列</param>
        /// <param name="pass">暗号化時に使用したキー文字列(32文字固定)</param>
        /// <param name="iv">暗号化時に使用したIV文字列(16文字固定)</param>
        /// <returns>復号された文字列</returns>
        public static string Decode2(string str, string pass, string iv)
        {
            string ret = null;
            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(pass);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            // As in Decode, bad Base64 throws here rather than showing the dialog.
            byte[] strBytes = Convert.FromBase64String(str);
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                try
                {
                    byte[] resultBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
                    decryptor.Dispose();

                    ret = Encoding.UTF8.GetString(resultBytes);
                }
                catch (CryptographicException)
                {
                    MessageBox.Show("復号に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return ret;
        }


        /// <summary>
        /// コマンドライン引数をそのままの文字列から解析して、文字列の配列にして返す
        /// </summary>
        /// <param name="strArgs">コマンドライン引数をそのままの文字列</param>
        /// <returns>コマンドライン引数の文字列配列</returns>
        public static string[] CommandLineArgsToStrings(string strArgs)
        {
            // An option starts at '/' and ends at the next space. If a quote comes before that
            // space, the option instead ends at the first space after the closing quote, and the
            // quotes are removed. Trace of /f:"a b" /v: the first token spans indexes 0-7 and
            // becomes /f:a b, and the second has no space so runs to the end, giving ["/f:a b",
            // "/v"].
            List<string> argsStrings = new List<string>();
            // "/t"がすべて終わるまで処理する
            int slashIndex = 0;
            int spaceIndex = 0;
            while (true)
            {
                // "/t"を探す
                slashIndex = strArgs.IndexOf('/', spaceIndex);
                // Searching from the previous token's end skips any text without a leading '/'. A
                // '/' inside such text starts a new token, so /a b/c yields /a and /c.
                if (slashIndex < 0)
                {
                    break;
                }
                // "/t"の文字列の終わりのインデックスを取得(スペース)
                // しかし、"/t"の次の文字列が"/t"の場合もあるので、確認する必要あり
                spaceIndex = strArgs.IndexOf(' ', slashIndex);
                // 引用符で囲まれた値はスペースを含むことがあるので、閉じ引用符の後のスペースを探す
                int quoteIndex = strArgs.IndexOf('"', slashIndex);
                // The quote must come before the first space. In /f "a b" the space comes first,
                // so the token is just /f and the quoted text is skipped.
                if (quoteIndex >= 0 && (spaceIndex < 0 || quoteIndex < spaceIndex))
                {
                    int closeQuoteIndex = strArgs.IndexOf('"', quoteIndex + 1);
                    // With no closing quote the token ends at the first space, as if there were no
                    // quote.
                    if (closeQuoteIndex >= 0)
                    {
                        spaceIndex = strArgs.IndexOf(' ', closeQuoteIndex);
                    }
                }
                if (slashIndex >= 0 && spaceIndex < 0)
                {
                    // The last token runs to the end of the string; the next search then starts at
                    // Length and finds nothing.
                    spaceIndex = strArgs.Length;
                }
                if (slashIndex < 0 || spaceIndex < 0)
                {
                    break;
                }
                argsStrings.Add(strArgs.Substring(slashIndex, spaceIndex - slashIndex).Replace("\"", ""));
            }
            return argsStrings.ToArray();
        }
    }
}
