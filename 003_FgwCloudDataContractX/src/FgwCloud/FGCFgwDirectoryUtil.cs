/*
 * Resolves the folders the program keeps its data in. Each path is built from one of two
 * documents-folder roots held in static fields, a fixed Downloads or System subfolder and the
 * version number, and a folder is created on disk when it is missing. One method takes a path that
 * begins with a %TOKEN%, maps the token to a root and appends whatever follows the first
 * backslash. The other maps a numeric folder ID to a path and creates it only for IDs that allow
 * it and only when the caller asks. Both read the same static root fields, which are set once when
 * the class is first used.
 */
using System;
using System.IO;

namespace FgwCloud
{
    /// <summary>
    /// みんなの筆ぐるめのディレクトリに関するユーティリティ関数の集合
    /// </summary>
    public static partial class FGCFgwDirectoryUtil
    {
        /// <summary>
        /// みんなの筆ぐるめのディレクトリ情報を含んだパスからフォルダの絶対パスを取得する
        /// </summary>
        /// <param name="strEnvironmentInPath">取得したいパス</param>
        /// <param name="nVersion">みんなの筆ぐるめのバージョン</param>
        /// <returns>オブジェクトのパス</returns>
        public static string GetFgwSpecialFolderFromEnvironmentInPath(string strEnvironmentInPath, int nVersion)
        {
            // Cuts out the %...% token. The second Substring argument is a length, so this yields
            // the whole token when the input starts with '%'. For "%SYSTEM_ICONS%\\Sub", IndexOf
            // gives 0 and LastIndexOf gives 13, so the 14 characters "%SYSTEM_ICONS%" are taken.
            // An input with no '%' makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            string head = strEnvironmentInPath.Substring(strEnvironmentInPath.IndexOf("%"), strEnvironmentInPath.LastIndexOf("%") + 1);
            // Stays empty when the token matches none of the cases below, so the result is then
            // just the part after the first backslash, or an empty string.
            string pathresult = "";

            // Each token picks one folder. The non-download SYSTEM_* tokens sit under the common
            // root's System\\<version>\\FgwData. The download tokens and the content store sit
            // under the user root's Downloads\\<version>. The two USER_CLOUD* tokens sit under the
            // user root with no version. With version 25, %SYSTEM_LAYOUTS% becomes
            // FGWCOMMON\\System\\25\\FgwData\\SLayout.
            switch (head)
            {
                case "%SYSTEM_LAYOUTS%":
                    pathresult = FGWCOMMON+"\\"+FGWDIRECTORYNAME_SYSTEM+"\\"+nVersion.ToString()+ "\\FgwData\\SLayout";
                    break;
                case "%USER_CLOUDLAYOUTS%":
                    // nVersion is not used here, so every version shares this folder, as it does
                    // for the address book folder below.
                    pathresult = FGWUSER + "\\ULayout";
                    break;
                case "%SYSTEM_CONTENTSTORE%":
                    pathresult = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\"+nVersion.ToString() + "\\Thumbnail";
                    break;
                case "%SYSTEM_DOWNLOADLAYOUTS%":
                    // The three download tokens resolve to the same folder; items under it are
                    // told apart only by the subpath the caller appends.
                    pathresult = FGWUSER+"\\"+FGWDIRECTORYNAME_DOWNLOADS+"\\" + nVersion.ToString();
                    break;
                case "%SYSTEM_BACKGROUNDS%":
                    pathresult = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SBackgr";
                    break;
                case "%SYSTEM_DOWNLOADBACKGROUNDS%":
                    pathresult = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                    break;
                case "%SYSTEM_ILLUSTS%":
                    pathresult = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SIllust";
                    break;
                case "%SYSTEM_DOWNLOADILLUSTS%":
                    pathresult = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                    break;
                case "%SYSTEM_ICONS%":
                    pathresult = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\Icon";
                    break;
                case "%USER_CLOUDADDRESSBOOKS%":
                    pathresult = FGWUSER + "\\Database";
                    break;
                case "%SYSTEM_BASE%":
                    // This is the parent of the Icon, SLayout, SBackgr and SIllust folders built
                    // by the other System cases.
                    pathresult = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData";
                    break;

            }
            // フォルダ指定部分はあるか
            if (strEnvironmentInPath.IndexOf("\\") != -1)
            {
                // Everything after the first backslash is appended, with any further leading
                // backslashes trimmed so Path.Combine does not see a rooted second part and drop
                // the base. For example, "%USER_CLOUDADDRESSBOOKS%\\\\Book1" appends "Book1" to
                // FGWUSER\\Database.
                pathresult = Path.Combine(pathresult, strEnvironmentInPath.Substring(strEnvironmentInPath.IndexOf("\\")+1).TrimStart(new char[] { '\\' }));
            }
            // 存在しなければ作成
            if (!Directory.Exists(pathresult))
            {
                // The folder is created as a side effect of every call, so even a plain lookup
                // leaves the directory on disk.
                FGCDirectoryIOUtil.CreateDirectory(pathresult);
            }
            return pathresult;
        }
        /// <summary>
        /// Common root: a fixed subfolder of the all-users public Documents folder, evaluated once
        /// at type initialization and shared by both methods.
        /// </summary>
        public readonly static string FGWCOMMON = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\みんなの筆ぐるめ";
        /// <summary>
        /// Per-user root: a fixed subfolder of the current user's Documents folder
        /// (SpecialFolder.Personal), also evaluated once.
        /// </summary>
        public readonly static string FGWUSER = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\筆ぐるめ";

        /// <summary>
        /// Subfolder names placed between a root and the version number, e.g.
        /// FGWUSER\\Downloads\\25.
        /// </summary>
        public readonly static string FGWDIRECTORYNAME_DOWNLOADS = "Downloads";
        public readonly static string FGWDIRECTORYNAME_SYSTEM = "System";

        /// <summary>
        /// バージョンに紐付いた特殊条件のフォルダ取得
        /// 消す前に確認してください！！
        /// </summary>
        /// <param name="nDirectoryID">取得したいフォルダのID</param>
        /// <param name="nVersion">みんなの筆ぐるめのバージョン</param>
        /// <param name="bCreate">Falseの場合フォルダが存在しなければスキップ True→存在しなければ作成</param>
        /// <returns>自分で使うならfullPathに入れて</returns>
        public static string GetFgwSpecialFolder(int nDirectoryID, int nVersion , bool bCreate = true)
        {
            // Stays empty for an unknown ID, and that empty string is what the caller gets back.
            string full_path = string.Empty; //  フルパス
            // Cleared for IDs whose folders are never created here (13, 15 and unknown IDs);
            // bCreate cannot override it.
            bool path_trg = true;            //  作るときTrue 作らないときはFalse

            ///
            // NOTE : バージョンごとで条件が違うので絶対にそろえないこと
            // ゆとり力ぐるめより前 ゆとり力ぐるめ～登録ツール4 登録ツール5以降 で決められている
            ///
            if(nVersion== 30)
            {
                // IDs 0-2 live under the common Downloads\\<version> folder and 10-12 under common
                // System\\<version>. IDs 13 and 15 live under the machine-wide and per-user
                // application-data folders, and 14, 16 and 17 under the user Downloads\\<version>
                // folder. IDs 3-9 fall to default. Example: version 30 with ID 17 gives
                // FGWUSER\\Downloads\\30\\RecordList.
                switch (nDirectoryID)
                {
                    case 0:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 1:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\GroupInfoList";
                        break;
                    case 2:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 10:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString();
                        break;
                    case 11:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\Icon";
                        break;
                    case 12:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SLayout";
                        break;
                    case 13:
                        // Machine-wide application-data path, returned without being created
                        // whatever bCreate says.
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 14:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 15:
                        // Per-user application-data path, likewise returned without being created.
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 16:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 17:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\RecordList";
                        break;
                    default:
                        path_trg = false;
                        break;
                }
            }
            else if(nVersion == 24 || nVersion == 25)
            {
                // Same IDs and path templates as the version 30 branch; the only difference in the
                // result is the version number written into the path.
                switch (nDirectoryID)
                {
                    case 0:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 1:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\GroupInfoList";
                        break;
                    case 2:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 10:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString();
                        break;
                    case 11:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\Icon";
                        break;
                    case 12:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SLayout";
                        break;
                    case 13:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 14:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 15:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 16:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 17:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\RecordList";
                        break;
                    default:
                        path_trg = false;
                        break;
                }
            }
            else if(nVersion == 23)
            {
                // Version 23 has its own branch with the same ID table, kept apart from 24/25 and
                // 30.
                switch (nDirectoryID)
                {
                    case 0:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 1:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\GroupInfoList";
                        break;
                    case 2:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 10:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString();
                        break;
                    case 11:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\Icon";
                        break;
                    case 12:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SLayout";
                        break;
                    case 13:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 14:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 15:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 16:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 17:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\RecordList";
                        break;
                    default:
                        path_trg = false;
                        break;
                }
            }
            else
            {
                //  ゆとり力ぐるめより以前
                switch (nDirectoryID)
                {
                    // Any other version number, including 0 or a negative one, lands here and is
                    // written into the path as given. For example, version 18 with ID 0 gives
                    // FGWCOMMON\\Downloads\\18.
                    case 0:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 1:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\GroupInfoList";
                        break;
                    case 2:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 10:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString();
                        break;
                    case 11:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\Icon";
                        break;
                    case 12:
                        full_path = FGWCOMMON + "\\" + FGWDIRECTORYNAME_SYSTEM + "\\" + nVersion.ToString() + "\\FgwData\\SLayout";
                        break;
                    case 13:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 14:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\FileList";
                        break;
                    case 15:
                        full_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calderen\\Fgw\\" + nVersion.ToString();
                        path_trg = false;
                        break;
                    case 16:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString();
                        break;
                    case 17:
                        full_path = FGWUSER + "\\" + FGWDIRECTORYNAME_DOWNLOADS + "\\" + nVersion.ToString() + "\\RecordList";
                        break;
                    default:
                        // An unknown ID returns an empty string and nothing is created.
                        path_trg = false;
                        break;
                }
            }
            // Creation needs both flags. With bCreate false the path is returned even when the
            // folder does not exist, and IDs 13, 15 and unknown IDs are never created.
            if (path_trg == true && bCreate == true)
            {
                if (!System.IO.Directory.Exists(full_path))
                {
                    FGCDirectoryIOUtil.CreateDirectory(full_path);
                }
            }

            return full_path;
        }
    }
}
