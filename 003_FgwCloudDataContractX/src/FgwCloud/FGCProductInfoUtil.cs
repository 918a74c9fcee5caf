/*
 * Reads and writes the product's per-version settings in the Windows registry and exposes them as
 * constants and static fields. GetRegValueInt and GetRegValueString build a key path from a
 * prefix, the product name, the version as "23.0" and a subkey. When the key or value is absent,
 * they return the caller's default. The static readonly fields run these readers once, in
 * declaration order, the first time the class is used, so a running process does not see later
 * registry edits. GetEdition prefers the machine-wide value over the per-user one, and
 * SetRegValueInt writes only under the current user.
 */
using System;
using System.Windows.Forms;

namespace FgwCloud
{
    public static class FGCProductInfoUtil
    {
        //---------------------------------------------------
        // 予約語
        //---------------------------------------------------
        public const int PRODUCT_VERSION_FGW = 23;
        public const string KEYWORD = "YOUR_KEYWORD_HERE";
        public const string PRODUCT_NAME_FGW = "筆ぐるめ";
        public const string PRODUCT_NAME_FGW_ENGLISH = "Fgw";
        public const string PRODUCT_NAME_FGWCLOUD = "筆ぐるめクラウドツール";
        public const string PRODUCT_NAME_FGWCLOUD_ENGLISH = "FgwCloud";

        public const string REGKEY_FGW_HKLM_32 = "SOFTWARE\\Calderen\\";
        /// <summary>
        /// GetRegValueInt and GetRegValueString pick this prefix when
        /// Environment.Is64BitOperatingSystem is true. Wow6432Node is the 32-bit view of HKLM on a
        /// 64-bit system.
        /// </summary>
        public const string REGKEY_FGW_HKLM_64 = "SOFTWARE\\Wow6432Node\\Calderen\\";
        public const string REGKEY_FGW_HKCU= "Software\\Calderen\\";

        /// <summary>
        /// Evaluates to "Fgw" + "23" + "FgwCloud", giving "Fgw23FgwCloud". The int constant is
        /// turned into text with ToString before concatenation.
        /// </summary>
        public static readonly string PRODUCT_NAME_RESOURCE = PRODUCT_NAME_FGW_ENGLISH + FGCProductInfoUtil.PRODUCT_VERSION_FGW.ToString() + PRODUCT_NAME_FGWCLOUD_ENGLISH;

        // FGC サーバアドレス
        public static readonly string SERVERADDRESS = FGCStringUtil.Decode(GetRegValueString("Environment", "FgcServerURL", true, "sMWRQdSUicbYWJ/5A1QpbO3ntglCaTvMnSFg2br5IT7mCSQDaUlxe761m/6c+Mnw"),
            FGCProductInfoUtil.KEYWORD);

        // API バージョン
        public static readonly string APIVERSION = GetRegValueString("Environment", "FgcApiVersion", true, "v1.0");

        // ファイル名変更情報
        public static readonly string THUMBNAILZIP_FILENAME_LAYOUT = GetRegValueString("Environment", "FgcThumbnailZipFileNameLayout", true, "Fgw23LayoutThumbnails.zip");
        /// <summary>
        /// Each file-name field is read once from the HKLM "Environment" subkey during type
        /// initialization. A missing value falls back to the literal default given here.
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_BACKGROUND = GetRegValueString("Environment", "FgcThumbnailZipFileNameBackGround", true, "Fgw23BackGroundThumbnails.zip");
        public static readonly string THUMBNAILZIP_FILENAME_ILLUST = GetRegValueString("Environment", "FgcThumbnailZipFileNameIllust", true, "Fgw23IllustThumbnails.zip");
        public static readonly string THUMBNAILZIP_FILENAME_STORE1 = GetRegValueString("Environment", "FgcThumbnailZipFileNameStore1", true, "Fgw23IllustThumbnails.zip");

        // FGC サービスパック（再リリース） 対策
        public static readonly int TIMESPAN = GetRegValueInt("Environment", "FgcTimeSpanPermissible", true, 300);

        //---------------------------------------------------

        public static int GetVersion()
        {
            return PRODUCT_VERSION_FGW;
        }

        /// <summary>
        /// Returns the edition code from HKLM, then from HKCU, or -1 when neither hive stores one.
        /// </summary>
        public static int GetEdition()
        {
            int nE = GetRegValueInt("Setup", "EditionCode", true, -1);
            if (nE == -1)
            {
                // The HKCU lookup runs only when HKLM gave -1, so an explicitly stored -1 in HKLM
                // is treated the same as a missing value.
                nE = GetRegValueInt("Setup", "EditionCode", false, -1);
            }

            return nE;
        }

        //---------------------------------------------------
        // 指定値をレジストリから調べる
        //---------------------------------------------------
        public static int GetRegValueInt(string strKeyName, string strValueName, bool bHKLM, int nDefault)
        {
            string strKey = null;
            Microsoft.Win32.RegistryKey regkey = null;

            // Example: bHKLM true on a 64-bit OS with strKeyName "Setup" opens the Wow6432Node
            // prefix + product name + "\23.0\Setup". With bHKLM false, the same tail goes under
            // the HKCU prefix.
            if (bHKLM)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    strKey = REGKEY_FGW_HKLM_64 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                }
                else
                {
                    strKey = REGKEY_FGW_HKLM_32 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                }
                // OpenSubKey opens the key read-only and returns null for a missing path instead
                // of throwing, which the null check below relies on.
                regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strKey);
            }
            else
            {
                strKey = REGKEY_FGW_HKCU + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strKey);

            }

            if (regkey == null)
                return nDefault;

            // A key that exists without the value also yields nDefault. The key is closed before
            // returning on this path and on the success path.
            if (regkey.GetValue(strValueName) == null)
            {
                regkey.Close();
                return nDefault;
            }

            // The unboxing cast needs a REG_DWORD. A string or QWORD value stored under this name
            // makes it throw InvalidCastException.
            int iRtn = (int)regkey.GetValue(strValueName);
            regkey.Close();
            return iRtn;
        }

        //---------------------------------------------------
        // 指定値をレジストリに格納する
        //---------------------------------------------------
        public static void SetRegValueInt(string strKeyName, string strValName, int nValue)
        {
            // Writes always go to HKCU, with the same path shape the readers build for bHKLM
            // false, so GetRegValueInt(strKeyName, strValName, false, ...) reads this value back.
            string strFullName = REGKEY_FGW_HKCU + PRODUCT_NAME_FGW + "\\" + FGCProductInfoUtil.GetVersion().ToString() + ".0" + "\\" + strKeyName;
            // CreateSubKey creates every missing key along the path and returns it opened for
            // writing.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strFullName);
            // An int argument is stored as REG_DWORD, which matches the (int) cast in
            // GetRegValueInt.
            regKey.SetValue(strValName, nValue);
            regKey.Close();
        }

        //---------------------------------------------------
        // 指定値をレジストリから調べる
        //---------------------------------------------------
        public static string GetRegValueString(string strKeyName, string strValueName, bool bHKLM, String strDefault)
        {
            string strKey = null;
            Microsoft.Win32.RegistryKey regkey = null;

            if (bHKLM)
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    strKey = REGKEY_FGW_HKLM_64 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                }
                else
                {
                    strKey = REGKEY_FGW_HKLM_32 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                }
                regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strKey);
            }
            else
            {
                strKey = REGKEY_FGW_HKCU + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0" + "\\" + strKeyName;
                regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strKey);

            }

            if (regkey == null)
                return strDefault;

            // A missing value gives null and so the default below. A non-string value such as a
            // DWORD makes this cast throw InvalidCastException.
            string strRtn = (string)regkey.GetValue(strValueName);
            regkey.Close();

            if (strRtn == null)
                return strDefault;

            return strRtn;
        }

    }
}
