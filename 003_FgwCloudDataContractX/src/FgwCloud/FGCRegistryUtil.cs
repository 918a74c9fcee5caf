/*
 * Reads and writes values of the program's registry settings, each stored under a fixed product
 * path plus "<version>.0\\<key name>". Reads can target the current user or the local machine and
 * fall back to a caller default when the key or value is missing. Writes always go to the current
 * user and create the key if needed. Paths are built the same way in every method, so a value
 * written by a Set method is read back by the matching Get with bHKLM false.
 */
using Microsoft.Win32;

namespace FgwCloud
{
    /// <summary>
    /// レジストリに関するユーティリティ関数の集合
    /// </summary>
    public static class FGCRegistryUtil
    {
        /// <summary>
        /// 整数型のレジストリ情報を取得する
        /// </summary>
        /// <param name="strKeyName">キーの名前</param>
        /// <param name="strValueName">値の名前</param>
        /// <param name="nVesion">筆ぐるめのバージョン</param>
        /// <param name="bHKLM">パスがHKLMかどうか</param>
        /// <param name="nDefault">取得できなかった場合のデフォルト値</param>
        /// <returns>レジストリの情報。失敗した場合はnDefault</returns>
        public static int GetRegValueInt(string strKeyName, string strValueName, int nVesion, bool bHKLM, int nDefault)
        {
            string path = null;
            RegistryKey key = null;
            if (bHKLM)
            {
                // On a 64-bit OS the machine-wide path names the Wow6432Node subtree; with version
                // 25 the path ends in "\\25.0\\" plus strKeyName.
                if (System.Environment.Is64BitOperatingSystem)
                {
                    path = "SOFTWARE\\Wow6432Node\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }
                else
                {
                    path = "SOFTWARE\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }

                // Opened read-only; a missing key gives null rather than an exception.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
            }
            else
            {
                path = "Software\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, false);
            }

            // デフォルト値使用
            if(key == null)
            {
                return nDefault;
            }
            // 値なし
            if(key.GetValue(strValueName) == null)
            {
                key.Close();
                return nDefault;
            }
            // The unboxing cast works only for a DWORD value; a value of another registry type
            // throws InvalidCastException. The value is read twice, once for the null check above
            // and once here.
            int ret = (int)key.GetValue(strValueName);
            key.Close();
            return ret;
        }

        /// <summary>
        /// 整数型のレジストリ情報をセットする
        /// </summary>
        /// <param name="strKeyName">キーの名前</param>
        /// <param name="strValName">値の名前</param>
        /// <param name="nVesion">筆ぐるめのバージョン</param>
        /// <param name="nValue">値</param>
        public static void SetRegValueInt(string strKeyName, string strValName, int nVesion, int nValue)
        {
            string path = "Software\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;

            // CreateSubKey opens the key or creates the whole path, and SetValue with an int
            // stores a DWORD, the type GetRegValueInt expects.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
            key.SetValue(strValName, nValue);
            key.Close();
        }

        /// <summary>
        /// 文字列型のレジストリ情報を取得する
        /// </summary>
        /// <param name="strKeyName">キーの名前</param>
        /// <param name="strValueName">値の名前</param>
        /// <param name="nVesion">筆ぐるめのバージョン</param>
        /// <param name="bHKLM">パスがHKLMかどうか</param>
        /// <param name="strDefault">取得できなかった場合のデフォルト値</param>
        /// <returns>レジストリの情報。失敗した場合はstrDefault</returns>
        public static string GetRegValueString(string strKeyName, string strValueName, int nVesion, bool bHKLM, string strDefault)
        {
            string path = null;
            RegistryKey key = null;
            if (bHKLM)
            {
                if (System.Environment.Is64BitOperatingSystem)
                {
                    path = "SOFTWARE\\Wow6432Node\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }
                else
                {
                    path = "SOFTWARE\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }

                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
            }
            else
            {
                path = "Software\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, false);
            }

            // キーなし
            if (key == null)
            {
                return strDefault;
            }

            // A value stored with a non-string type makes this cast throw; a missing value yields
            // null and so the default.
            string ret = (string)key.GetValue(strValueName);
            key.Close();
            // 値なし
            if (ret == null)
            {
                return strDefault;
            }
            return ret;
        }

        /// <summary>
        /// 文字列型のレジストリ情報をセットする
        /// </summary>
        /// <param name="strKeyName">キーの名前</param>
        /// <param name="strValName">値の名前</param>
        /// <param name="nVesion">筆ぐるめのバージョン</param>
        /// <param name="strValue">値</param>
        public static void SetRegValueString(string strKeyName, string strValName, int nVesion, string strValue)
        {
            string path = "Software\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;

            RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
            // A string is stored as REG_SZ, which GetRegValueString reads back.
            key.SetValue(strValName, strValue);
            key.Close();
        }

        /// <summary>
        /// Returns the names of the key's direct subkeys, or null rather than an empty array when
        /// the key does not exist, so callers must check for null.
        /// </summary>
        public static string[] GetRegSubKey(string strKeyName, int nVesion, bool bHKLM)
        {
            string path = null;
            RegistryKey key = null;
            if (bHKLM)
            {
                if (System.Environment.Is64BitOperatingSystem)
                {
                    path = "SOFTWARE\\Wow6432Node\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }
                else
                {
                    path = "SOFTWARE\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                }

                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
            }
            else
            {
                path = "Software\\Calderen\\筆ぐるめ\\" + nVesion.ToString() + ".0\\" + strKeyName;
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, false);
            }
            string[] retKeys = null;
            // デフォルト値は必要ない
            if(key != null)
            {
                
                retKeys = key.GetSubKeyNames();
                key.Close();
            }
            return retKeys;
        }
    }
}
