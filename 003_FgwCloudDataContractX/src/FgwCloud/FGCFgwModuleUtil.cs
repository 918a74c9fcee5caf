/*
 * Reads installation facts about the host application. The subscription state comes from a native
 * export, and the version numbers come from the file version info of the executable, whose path is
 * read from the registry.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace FgwCloud
{
    public static class FGCFgwModuleUtil
    {
        /// <summary>
        /// GoFgwSubscription
        /// </summary>
        /// <returns></returns>
        [DllImport("FgwUserRegister.dll", EntryPoint = "GoFgwIsSubscription", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GoFgwIsSubscription();

        /// <summary>
        /// ユーザー登録状態チェック
        /// </summary>
        /// <returns></returns>
        public static bool IsSubscription()
        {
            // Stays false if the native call throws, for example when the DLL or its entry point
            // cannot be loaded.
            bool isSubscription = false;

            try
            {
                // Any exception is swallowed, so callers cannot tell a failed call from a plain
                // false.
                isSubscription = FGCFgwModuleUtil.GoFgwIsSubscription();

            }
            catch (Exception)
            {
            }

            return isSubscription;

        }
        /// <summary>
        /// 筆グルメのバージョンを取得する
        /// </summary>
        /// <param name="nVersion"></param>
        /// <param name="nMejor"></param> インストールされていない場合は-1を返す
        /// <param name="nMinor"></param> インストールされていない場合は-1を返す
        public static void GetModuleVersion(int nVersion, ref int nMejor, ref int nMinor)
        {
            //筆グルメのインストールパス
            String module_path = FGCRegistryUtil.GetRegValueString("", "Path", nVersion, true, "") + FGCRegistryUtil.GetRegValueString("", "ExeFileName", nVersion, true, "");

            // バージョンを取得
            if (System.IO.File.Exists(module_path) != true)
            {
                // The path is the registry values Path and ExeFileName joined together; if they
                // are missing, both default to "", the file is not found, and both outputs become
                // -1.
                nMejor = -1;
                nMinor = -1;
                return;
            }

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(module_path);
            // The major number comes from the file version.
            nMejor = info.FileMajorPart;
            nMinor = info.ProductBuildPart;
            return;
        }
    }
}
