/*
 * Turns a command-line argument array into a filled FGCParamInfo and a mode code, then runs that
 * mode through FGCProcessV2, or through FGCManager for version 1.0 requests. The constructor makes
 * two passes. First, each argument is matched against key prefixes to fill the value fields of
 * fgcInfo. Second, all arguments are joined without separators and searched in a fixed priority
 * order to pick nApi and strFileType. Run takes the debug flag from FGCProductInfoUtilV2, may call
 * FGCApiGetTimeAndCompare when online, then calls one mode method and returns its integer result.
 * RunOfMaintenance_Subscription is a narrower entry for decode and subscription modes only, with
 * no online step, and both entries read the fgcInfo that the constructor filled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FgwCloud;

namespace FgwCloud
{
    //コマンドラインを解析して各モードの処理を実行するクラス
    public class FGCManagerV2
    {
        //デバッグオプション
        private bool bDebug = false;
        /// <summary>
        /// Set when /NOALERT appears anywhere in the joined command line; when true, Run skips the
        /// online check and the time comparison, so nRet stays 0 and the chosen mode runs directly.
        /// </summary>
        private bool bNoalert = false;
        //モード未指定
        private const int API_NONE = 17;
        //処理を行わないモード
        private const int API_NO_PROCESS = 999;
        // "FGCParamInfo" クラスのオブジェクト
        public FGCParamInfo fgcInfo = new FGCParamInfo();
        /// <summary>
        /// コマンドラインを解析
        /// </summary>
        public FGCManagerV2(string[] strCmds)
        {
            // Collects every argument joined with no separator, so {"/DL","/ADDR","/FNAME:a.csv"}
            // becomes "/DL/ADDR/FNAME:a.csv"; mode detection below searches this string, so a flag
            // counts wherever it appears, in any argument.
            string exeCmdLine = "";
            // Default mode; it stays when no mode branch below matches, or when a matched branch
            // lacks its sub-flag, such as /UP without /ADDR or /LYT, or /V: with a version other
            // than "1.0".
            fgcInfo.nApi = API_NONE;
            // Each key is found with IndexOf anywhere in the argument, and only the first key
            // matched in this else-if order is used for that argument; a repeated key overwrites
            // the earlier value.
            foreach (string str in strCmds)
            {
                // The raw argument is appended before any key test, so arguments that match no key
                // still take part in mode detection.
                exeCmdLine += str;
                //認証トークン
                if (str.IndexOf("/TOKEN:") != -1)
                {
                    // The value is everything after the first colon, since Substring(i+1,
                    // Length-i-1) is the rest of the string: for "/TOKEN:abc", i is 6 and the
                    // result is "abc"; any later colons stay in the value.
                    fgcInfo.strToken = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //共有メモリ名
                else if (str.IndexOf("/MEM:") != -1)
                {
                    // Only the shared memory name has surrounding double quotes trimmed; other
                    // values keep any quotes they were given.
                    fgcInfo.strShmName = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1).Trim('"');
                }
                //共有メモリミューテックス名
                else if (str.IndexOf("/MUTEX:") != -1)
                {
                    // Same first-colon split as the other keys; the mutex name is kept exactly as
                    // given.
                    fgcInfo.strShmMutexName = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //ユーザID
                else if (str.IndexOf("/ID:") != -1)
                {
                    // Fills strId, which /VALUE: also writes, so whichever of the two comes later
                    // in the arguments wins.
                    fgcInfo.strId = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //ユーザパスワード
                else if (str.IndexOf("/PW:") != -1)
                {
                    fgcInfo.strPw = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //ファイル名
                else if (str.IndexOf("/FNAME:") != -1)
                {
                    // /FNAME: sets strFileName directly, and /FILE: also writes strFileName, so
                    // the later of the two in the arguments decides the name.
                    fgcInfo.strFileName = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //ファイルのフルパス
                else if (str.IndexOf("/FILE:") != -1)
                {
                    // Splitting on the first colon keeps a drive letter intact:
                    // "/FILE:C:\data\a.csv" gives strFilePath "C:\data\a.csv".
                    fgcInfo.strFilePath = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                    // The name is the text after the last backslash, "a.csv" in that example; with
                    // no backslash, LastIndexOf returns -1 and the whole path becomes the name.
                    fgcInfo.strFileName = fgcInfo.strFilePath.Substring(fgcInfo.strFilePath.LastIndexOf('\\') + 1);
                }
                else if (str.IndexOf("/DIR:") != -1)
                {
                    // The folder is stored as given; the bulk address download and the store
                    // download show it as the destination in their debug text.
                    fgcInfo.strDirectory = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //グループ情報
                else if (str.IndexOf("/GROUP:") != -1)
                {
                    // Stored for the content-group open mode, which shows it in its debug summary.
                    fgcInfo.strGroupInfo = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //コンテンツストアID
                else if (str.IndexOf("/STORE:") != -1)
                {
                    // The full text, prefix included, is kept in strStoreId, and the number is
                    // derived from it on the next line.
                    fgcInfo.strStoreId = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                    // Every "ContentStore" is removed and the rest is parsed:
                    // "/STORE:ContentStore12" gives strStoreId "ContentStore12" and nStoreId 12.
                    // int.Parse throws FormatException if what remains is not a plain integer, and
                    // that exception leaves the constructor.
                    fgcInfo.nStoreId = int.Parse(fgcInfo.strStoreId.Replace("ContentStore", ""));
                }
                else if (str.IndexOf("/COUNT:") != -1)
                {
                    // Parsed the same way: "/COUNT:3" gives nPrintCount 3, and a non-numeric value
                    // throws FormatException out of the constructor.
                    fgcInfo.nPrintCount = int.Parse(str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1));
                }
                //API実行バージョン
                else if (str.IndexOf("/V:") != -1)
                {
                    // The mode selection below acts only on the exact text "1.0"; the string is
                    // kept so Run can test it again.
                    fgcInfo.strApiVersion = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //文字列
                else if (str.IndexOf("/VALUE:") != -1)
                {
                    // Writes strId, the field that the decode and encode modes show as their
                    // target string in debug output.
                    fgcInfo.strId = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //アドレスパスワード
                else if (str.IndexOf("/ADDRPW:") != -1)
                {
                    // Split on the first colon like the other keys, and cleaned on the next line.
                    fgcInfo.strAddrPass = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                    // Every space is removed, inner ones included: "/ADDRPW:ab cd" gives "abcd".
                    fgcInfo.strAddrPass = fgcInfo.strAddrPass.Replace(" ", "");
                }
                //メールアドレス
                else if (str.IndexOf("/EMAIL:") != -1)
                {
                    // Stored for the net print mode, which shows it in its debug summary.
                    fgcInfo.strEmail = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                //シリアル番号
                else if (str.IndexOf("/SERIAL:") != -1)
                {
                    // Stored for the subscription check modes, which show it in their debug
                    // summaries.
                    fgcInfo.strSerial = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
                else if (str.IndexOf("/URL:") != -1)
                {
                    // Only the first colon splits the argument, so a value that contains its own
                    // colon, such as a scheme-prefixed address, keeps it.
                    fgcInfo.strURL = str.Substring(str.IndexOf(':') + 1, str.Length - str.IndexOf(':') - 1);
                }
            }
            //モード設定
            if (exeCmdLine.IndexOf("/AUTH") != -1)
            {
                // Mode flags are tested in a fixed priority: /AUTH, /INIT, /UP, /DL, /DEL, /PRINT,
                // /OPEN, /V:, /DECODE, /ENCODE, /CLEAR, /NETPRINT, /SUBSCRIPTIONINFO,
                // /REGISTSTATUS, /POPUPURL. The first one found wins, so a line with both /AUTH
                // and /DL selects authentication.
                fgcInfo.nApi = FGCParamInfo.API_AUTH;
            }
            else if (exeCmdLine.IndexOf("/INIT") != -1)
            {
                // The test is a substring match on the joined line, so any argument containing
                // /ADDR, including an /ADDRPW: key, picks the address branch here and in the /UP,
                // /DL and /DEL branches.
                if (exeCmdLine.IndexOf("/ADDR") == -1)
                {
                    fgcInfo.nApi = FGCParamInfo.API_INIT;
                }
                else
                {
                    fgcInfo.nApi = FGCParamInfo.API_ADDR_INIT;
                }
            }
            else if (exeCmdLine.IndexOf("/UP") != -1)
            {
                //クラウド住所録へのアップロード
                if (exeCmdLine.IndexOf("/ADDR") != -1)
                {
                    // The upload modes set strFileType together with nApi, and both travel in
                    // fgcInfo to the mode method.
                    fgcInfo.nApi = FGCParamInfo.API_ADDR_UPLOAD;
                    fgcInfo.strFileType = "address";
                }
                else if (exeCmdLine.IndexOf("/LYT") != -1)
                {
                    fgcInfo.nApi = FGCParamInfo.API_LYT_UPLOAD;
                    fgcInfo.strFileType = "layout";
                }
            }
            else if (exeCmdLine.IndexOf("/DL") != -1)
            {
                if (exeCmdLine.IndexOf("/ADDR") != -1)
                {
                    fgcInfo.strFileType = "address";
                    // The presence of /FNAME: selects the single-file download; without it the
                    // bulk variant is chosen, and its debug output shows strDirectory as the
                    // destination. /FILE: does not count here, even though it also sets
                    // strFileName.
                    if (exeCmdLine.IndexOf("/FNAME:") != -1)
                    {
                        fgcInfo.nApi = FGCParamInfo.API_ADDR_DL;
                    }
                    else
                    {
                        fgcInfo.nApi = FGCParamInfo.API_ADDR_DLS;
                    }
                }
                else if (exeCmdLine.IndexOf("/LYT") != -1)
                {
                    fgcInfo.strFileType = "layout";
                    // Layout download takes no sub-flags; /FLT and /THUMB only change the result
                    // under /STORE:, /LAYT, /BKGR and /IMG.
                    fgcInfo.nApi = FGCParamInfo.API_LYT_DL;
                }
                else if (exeCmdLine.IndexOf("/STORE:") != -1)
                {
                    // nApi is set before the sub-flags are read: /FLT keeps API_STORE_DL and adds
                    // type "list", /THUMB replaces it with API_NO_PROCESS, and with neither flag
                    // strFileType keeps whatever value it held before.
                    fgcInfo.nApi = FGCParamInfo.API_STORE_DL;
                    if (exeCmdLine.IndexOf("/FLT") != -1)
                    {
                        fgcInfo.strFileType = "list";
                    }
                    else if (exeCmdLine.IndexOf("/THUMB") != -1)
                    {
                        // The /THUMB form ends as a mode with no work, and Run only shows debug
                        // text for it.
                        fgcInfo.nApi = API_NO_PROCESS;
                    }
                }
                else if (exeCmdLine.IndexOf("/LAYT") != -1)
                {
                    // /LAYT, /BKGR and /IMG share one pattern: /FLT gives a "...list" type with
                    // API_DLC_GROUPUPDATE, /THUMB gives API_NO_PROCESS, and otherwise the plain
                    // type is paired with API_DLC_DL. The content kind is tested in the order
                    // /ADDR, /LYT, /STORE:, /LAYT, /BKGR, /IMG.
                    if (exeCmdLine.IndexOf("/FLT") != -1)
                    {
                        fgcInfo.strFileType = "dlclayoutlist";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_GROUPUPDATE;
                    }
                    else if (exeCmdLine.IndexOf("/THUMB") != -1)
                    {
                        fgcInfo.nApi = API_NO_PROCESS;
                    }
                    else
                    {
                        fgcInfo.strFileType = "dlclayout";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_DL;
                    }
                }
                else if (exeCmdLine.IndexOf("/BKGR") != -1)
                {
                    if (exeCmdLine.IndexOf("/FLT") != -1)
                    {
                        fgcInfo.strFileType = "dlcbackgroundlist";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_GROUPUPDATE;
                    }
                    else if (exeCmdLine.IndexOf("/THUMB") != -1)
                    {
                        fgcInfo.nApi = API_NO_PROCESS;
                    }
                    else
                    {
                        fgcInfo.strFileType = "dlcbackground";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_DL;
                    }
                }
                else if (exeCmdLine.IndexOf("/IMG") != -1)
                {
                    if (exeCmdLine.IndexOf("/FLT") != -1)
                    {
                        fgcInfo.strFileType = "dlcillustlist";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_GROUPUPDATE;
                    }
                    else if (exeCmdLine.IndexOf("/THUMB") != -1)
                    {
                        fgcInfo.nApi = API_NO_PROCESS;
                    }
                    else
                    {
                        fgcInfo.strFileType = "dlcillust";
                        fgcInfo.nApi = FGCParamInfo.API_DLC_DL;
                    }
                }
            }
            else if (exeCmdLine.IndexOf("/DEL") != -1)
            {
                //ファイル削除
                if (exeCmdLine.IndexOf("/ADDR") != -1)
                {
                    // Delete, like upload, needs /ADDR or /LYT; without either, nApi stays
                    // API_NONE.
                    fgcInfo.nApi = FGCParamInfo.API_ADDR_DELETE;
                    fgcInfo.strFileType = "address";
                }
                else if (exeCmdLine.IndexOf("/LYT") != -1)
                {
                    fgcInfo.nApi = FGCParamInfo.API_LYT_DELETE;
                    fgcInfo.strFileType = "layout";
                }
            }
            else if (exeCmdLine.IndexOf("/PRINT") != -1)
            {
                //印刷情報送信
                fgcInfo.nApi = FGCParamInfo.API_PRINT;
            }
            else if (exeCmdLine.IndexOf("/OPEN") != -1)
            {
                //コンテンツグループオープン
                fgcInfo.nApi = FGCParamInfo.API_GROUP_OPEN;
            }
            else if (exeCmdLine.IndexOf("/V:") != -1)
            {
                // Only "1.0" sets a mode; any other version leaves nApi at API_NONE.
                switch (fgcInfo.strApiVersion)
                {
                    case "1.0":
                        fgcInfo.nApi = FGCParamInfo.API_EXEC_V1;
                        // Array.Clone makes a new array holding the same string references, so
                        // later changes to the caller's array elements do not reach
                        // strBaseCmdLine, which Run passes to FGCManager.
                        fgcInfo.strBaseCmdLine = (string[])strCmds.Clone();
                        break;
                }
            }
            else if (exeCmdLine.IndexOf("/DECODE") != -1)
            {
                //文字列デコード
                fgcInfo.nApi = FGCParamInfo.API_DECODE;
            }
            else if (exeCmdLine.IndexOf("/ENCODE") != -1)
            {
                //文字列エンコード
                fgcInfo.nApi = FGCParamInfo.API_ENCODE;
            }
            else if (exeCmdLine.IndexOf("/CLEAR") != -1)
            {
                //キャッシュクリア
                fgcInfo.nApi = FGCParamInfo.API_CLEAR;
            }
            else if (exeCmdLine.IndexOf("/NETPRINT") != -1)
            {
                //ネットプリント
                if (exeCmdLine.IndexOf("/SERVICETYPE:NETPRINT") != -1)
                {
                    // This mode also needs the exact text /SERVICETYPE:NETPRINT somewhere in the
                    // line; that key is not parsed into a field, so it matters only here.
                    fgcInfo.nApi = FGCParamInfo.API_NET_PRINT;
                }
            }
            else if (exeCmdLine.IndexOf("/SUBSCRIPTIONINFO") != -1)
            {
                //サブスクリプション有効／無効チェック
                fgcInfo.nApi = FGCParamInfo.API_CHECK_SUBSCRIPTION;
            }
            else if (exeCmdLine.IndexOf("/REGISTSTATUS") != -1)
            {
                //ユーザー登録状態確認
                fgcInfo.nApi = FGCParamInfo.API_CHECK_USER_REGIST_STATUS;
            }
            else if (exeCmdLine.IndexOf("/POPUPURL") != -1)
            {
                // /NOCHK decides which popup variant is shown; Run turns the two codes into the
                // second argument of PopUpDlg.Init, false or true.
                if (exeCmdLine.IndexOf("/NOCHK") != -1)
                {
                    //選択チェックボックスなしのポップアップ画面
                    fgcInfo.nApi = FGCParamInfo.API_POPUPURL_NOCHK;
                }
                else
                {
                    //選択チェックボックスありのポップアップ画面
                    fgcInfo.nApi = FGCParamInfo.API_POPUPURL;
                }
            }

            //デバッグオプション
            if (exeCmdLine.IndexOf("/DEBUG") != -1)
            {
                // Checked on the joined line outside the mode chain, so /DEBUG and /NOALERT
                // combine with any mode.
                bDebug = true;
            }

            //アラート非表示オプション
            if (exeCmdLine.IndexOf("/NOALERT") != -1)
            {
                bNoalert = true;
            }

            // Kept so that Run can show the whole joined line in DebugDlg.
            fgcInfo.strExeCmdLine = exeCmdLine;
        }
        /// <summary>
        /// 各種モード処理実行
        /// </summary>
        /// <returns>各モードの処理結果</returns>
        public int Run()
        {
            //デバッグモード判定
            if (FGCProductInfoUtilV2.ISDEBUG == 1)
            {
                // bDebug is decided here by FGCProductInfoUtilV2.ISDEBUG alone, replacing any
                // value the constructor set from /DEBUG, before FGCProcessV2 is created with it.
                bDebug = true;
            }
            else
            {
                bDebug = false;
            }
            // "FGCProcess" クラスのオブジェクト
            FGCProcessV2 fgcProcess = new FGCProcessV2(ref bDebug);
            //オフラインチェック
            int nRet = 0;
            // The online step runs only when /NOALERT was absent and IsOnLine(false) returns true;
            // when offline, or with /NOALERT, nRet stays 0 and the mode goes ahead.
            if (bNoalert == false)
            {
                if (fgcProcess.IsOnLine(false) == true)
                {
                    // There are three outcomes by mode: the listed modes skip the time comparison,
                    // API_INIT and API_STORE_DL call it with true, and every other mode,
                    // API_NO_PROCESS and API_EXEC_V1 included, calls it with no argument.
                    switch (fgcInfo.nApi)
                    {
                        case FGCParamInfo.API_AUTH:         //認証
                        case FGCParamInfo.API_PRINT:         //印刷
                        case FGCParamInfo.API_GROUP_OPEN:    //コンテンツグループ起動
                        case FGCParamInfo.API_DECODE:        //文字列デコード
                        case API_NONE:                       //なし
                        case FGCParamInfo.API_CLEAR:         //キャッシュクリア
                        case FGCParamInfo.API_CHECK_SUBSCRIPTION:   //サブスクリプション有効／無効チェック
                        case FGCParamInfo.API_ENCODE:        //文字列エンコード
                        case FGCParamInfo.API_CHECK_USER_REGIST_STATUS:   //ユーザー登録状態確認
                        case FGCParamInfo.API_POPUPURL:   //ポップアップ(選択チェックボックスあり)
                        case FGCParamInfo.API_POPUPURL_NOCHK:   //ポップアップ(選択チェックボックスなし)
                        case FGCParamInfo.API_NET_PRINT:     //ネットプリント
                            break;

                        case FGCParamInfo.API_INIT:         //起動時初期化処理
                        case FGCParamInfo.API_STORE_DL:     //コンテンツストアダウンロード
                            nRet = fgcProcess.FGCApiGetTimeAndCompare(true);
                            break;

                        default:
                            nRet = fgcProcess.FGCApiGetTimeAndCompare();
                            break;
                    }
                }
            }
            // A non-zero result from the time comparison is returned unchanged, and the mode
            // itself does not run.
            if (nRet != 0)
            {
                return nRet;
            }
            //デバッグ情報
            string strDebugInfo = "";
            if (bDebug)
            {
                // In debug mode, a modal DebugDlg first shows the joined command line, and
                // dispatch waits until it is closed.
                DebugDlg dlg = new DebugDlg(fgcInfo.strExeCmdLine);
                dlg.ShowDialog();
            }
            // Each case builds a MessageBox summary when bDebug is set, then calls one
            // FGCProcessV2 mode method with fgcInfo by ref; that method's int return becomes the
            // result of Run.
            switch (fgcInfo.nApi)
            {
                case FGCParamInfo.API_AUTH:         //認証
                    if (bDebug)
                    {
                        strDebugInfo += "モード：認証\r\n";
                        strDebugInfo += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
                        strDebugInfo += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
                        strDebugInfo += "ID：" + fgcInfo.strId + "\r\n";
                        strDebugInfo += "PW：" + fgcInfo.strPw + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Passing by ref lets the mode method write back into the fgcInfo that this
                    // object holds, so later reads of fgcInfo see its changes.
                    nRet = fgcProcess.FGCModeAuth(ref fgcInfo);
                    break;

                case FGCParamInfo.API_INIT:         //起動時初期化処理
                    if (bDebug)
                    {
                        strDebugInfo += "モード：起動時初期化処理\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeInit(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ADDR_INIT:    //クラウド住所録初期化処理
                    if (bDebug)
                    {
                        strDebugInfo += "モード：クラウド住所録初期化処理\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeAddrInit(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ADDR_DL:      //住所録ファイルダウンロード(単一)
                    if (bDebug)
                    {
                        strDebugInfo += "モード：住所録ファイルのダウンロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        strDebugInfo += "住所録パスワード：" + fgcInfo.strAddrPass + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Reached only when /FNAME: was on the line; the debug text also shows the
                    // address password after its spaces were removed.
                    nRet = fgcProcess.FGCModeAddrDownload(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ADDR_DLS:     //住所録ファイル一括ダウンロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：住所録ファイルの一括ダウンロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "保存先：" + fgcInfo.strDirectory + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // The bulk download takes strDirectory rather than a file name, as its debug
                    // summary shows.
                    nRet = fgcProcess.FGCModeAddrDownloads(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ADDR_UPLOAD:  //住所録ファイルアップロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：住所録ファイルのアップロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        strDebugInfo += "住所録パスワード：" + fgcInfo.strAddrPass + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeAddrUpload(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ADDR_DELETE:  //住所録ファイル削除
                    if (bDebug)
                    {
                        strDebugInfo += "モード：住所録ファイルの削除\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeAddrDelete(ref fgcInfo);
                    break;


                case FGCParamInfo.API_LYT_DL:       //レイアウトファイルダウンロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：レイアウトファイルのダウンロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeLytDownload(ref fgcInfo);
                    break;

                case FGCParamInfo.API_LYT_UPLOAD:   //レイアウトファイルアップロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：レイアウトファイルのアップロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }

                    nRet = fgcProcess.FGCModeLytUpload(ref fgcInfo);
                    break;

                case FGCParamInfo.API_LYT_DELETE:   //レイアウトファイル削除
                    if (bDebug)
                    {
                        strDebugInfo += "モード：レイアウトファイルの削除\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeLytDelete(ref fgcInfo);
                    break;


                case FGCParamInfo.API_PRINT:        //印刷情報送信
                    if (bDebug)
                    {
                        strDebugInfo += "モード：印刷情報送信\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "印刷枚数：" + fgcInfo.nPrintCount + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModePrintInfoSend(ref fgcInfo);
                    break;

                case FGCParamInfo.API_STORE_DL:     //コンテンツ購入サイト用ファイルダウンロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：コンテンツ購入サイト用ファイルのダウンロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "保存先：" + fgcInfo.strDirectory + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Reached for /DL with /STORE: and no /THUMB; strFileType is "list" with /FLT
                    // and otherwise keeps its earlier value.
                    nRet = fgcProcess.FGCModeStoreDownload(ref fgcInfo);
                    break;

                case FGCParamInfo.API_GROUP_OPEN:   //コンテンツグループのオープン
                    if (bDebug)
                    {
                        strDebugInfo += "モード：コンテンツグループオープン\r\n";
                        strDebugInfo += "グループ情報：" + fgcInfo.strGroupInfo + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeContentsGroupOpen(ref fgcInfo);
                    break;

                case FGCParamInfo.API_DLC_DL:      //ダウンロードコンテンツファイルダウンロード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：ダウンロードコンテンツのダウンロード\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Receives strFileType "dlclayout", "dlcbackground" or "dlcillust", as the
                    // constructor chose from /LAYT, /BKGR or /IMG.
                    nRet = fgcProcess.FGCModeContentsDownload(ref fgcInfo);
                    break;


                case FGCParamInfo.API_DLC_GROUPUPDATE:     //ダウンロードコンテンツグループ更新
                    if (bDebug)
                    {
                        strDebugInfo += "モード：ダウンロードコンテンツのグループ更新\r\n";
                        strDebugInfo += "種別：" + fgcInfo.strFileType + "\r\n";
                        strDebugInfo += "対象ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "認証トークン：" + fgcInfo.strToken + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Receives the matching list type, "dlclayoutlist", "dlcbackgroundlist" or
                    // "dlcillustlist", chosen when /FLT was present.
                    nRet = fgcProcess.FGCModeContentsDownloadGroupUpdate(ref fgcInfo);
                    break;

                case API_NO_PROCESS:      //処理を行わない
                    if (bDebug)
                    {
                        strDebugInfo += "モード：なし\r\n";
                        strDebugInfo += "種別：処理を行わない \r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // No mode method runs, so Run returns the nRet left by the time comparison
                    // step, which is 0 here because any non-zero value already returned.
                    break;

                // The nested test repeats the constructor's version check; FGCManager is built
                // from the cloned original arguments, so it parses the full list itself, and its
                // Run result is returned.
                case FGCParamInfo.API_EXEC_V1:      //V1.0の各種処理実行
                    switch (fgcInfo.strApiVersion)
                    {
                        case "1.0":
                            FGCManager fgcManager = new FGCManager(fgcInfo.strBaseCmdLine);
                            nRet = fgcManager.Run();
                            break;
                    }
                    break;

                case FGCParamInfo.API_DECODE:       //文字列デコードモード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：文字列デコードモード\r\n";
                        strDebugInfo += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
                        strDebugInfo += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
                        strDebugInfo += "対象文字列：" + fgcInfo.strId + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // The string to decode is strId, filled by /VALUE: or /ID:.
                    nRet = fgcProcess.FGCModeDecode(ref fgcInfo);
                    break;

                case FGCParamInfo.API_ENCODE:       //文字列エンコードモード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：文字列エンコードモード\r\n";
                        strDebugInfo += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
                        strDebugInfo += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
                        strDebugInfo += "対象文字列：" + fgcInfo.strId + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeEncode(ref fgcInfo);
                    break;

                case API_NONE:      //なし
                    if (bDebug)
                    {
                        strDebugInfo += "モード：なし\r\n";
                        strDebugInfo += "種別：何もしない\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Explicitly returns 0 for a command line that named no recognised mode.
                    nRet = 0;
                    break;

                // This is the only mode call here that takes no fgcInfo argument.
                case FGCParamInfo.API_CLEAR:        //キャッシュクリア
                    if (bDebug)
                    {
                        strDebugInfo += "モード：キャッシュクリア\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    //クリア処理実行(キャッシュ／更新ファイルフラグ)
                    nRet = fgcProcess.FGCModeClear();
                    break;
                    
                case FGCParamInfo.API_NET_PRINT:        //ネットプリント
                    if (bDebug)
                    { 
                        strDebugInfo += "モード：ネットプリント\r\n";
                        strDebugInfo += "ファイル名：" + fgcInfo.strFileName + "\r\n";
                        strDebugInfo += "ファイルフルパス：" + fgcInfo.strFilePath + "\r\n";
                        strDebugInfo += "メールアドレス：" + fgcInfo.strEmail + "\r\n";
                        strDebugInfo += "ユーザー識別子：" + fgcInfo.strUserIdentifer + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    // Reached only when both /NETPRINT and /SERVICETYPE:NETPRINT were present.
                    nRet = fgcProcess.FGCModeNetPrint(ref fgcInfo);
                    break;

                case FGCParamInfo.API_CHECK_SUBSCRIPTION:  //サブスクリプション有効／無効チェック
                    if (bDebug)
                    {
                        strDebugInfo += "モード：サブスクリプション有効／無効チェック\r\n";
                        strDebugInfo += "シリアル：" + fgcInfo.strSerial + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeSubscriptionInfo(ref fgcInfo);
                    break;

                case FGCParamInfo.API_CHECK_USER_REGIST_STATUS:     //ユーザー登録状態確認ツール
                    if (bDebug)
                    {
                        strDebugInfo += "モード：ユーザー登録状態確認\r\n";
                        strDebugInfo += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
                        strDebugInfo += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
                        strDebugInfo += "ID：" + fgcInfo.strId + "\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = fgcProcess.FGCModeCheckRegistStatus(ref fgcInfo);
                    break;

                case FGCParamInfo.API_POPUPURL:         //ポップアップ(選択チェックボックスあり)    
                case FGCParamInfo.API_POPUPURL_NOCHK:   //ポップアップ(選択チェックボックスなし)
                    if (bDebug)
                    {
                        strDebugInfo += "モード：ポップアップ表示\r\n";
                        strDebugInfo += "URL：" + fgcInfo.strURL + "\r\n";
                    }
                    //ダイアログ表示
                    PopUpDlg popUpDlg = new PopUpDlg();
                    // The NOCHK code passes false to Init, and the checkbox variant passes true.
                    switch (fgcInfo.nApi)
                    {
                        case FGCParamInfo.API_POPUPURL_NOCHK:   //ポップアップ(選択チェックボックスなし)
                            popUpDlg.Init(fgcInfo.strURL, false);
                            break;
                        default:    //ポップアップ(選択チェックボックスあり)
                            popUpDlg.Init(fgcInfo.strURL, true);
                            break;
                    }
                    try
                    {
                        // ShowDialog blocks until the popup closes. A true getCheck gives 0, false
                        // gives 1, and an exception while showing or reading the dialog gives 99;
                        // Init runs outside the try, so an exception there leaves Run.
                        popUpDlg.ShowDialog();
                        if (popUpDlg.getCheck() == true)
                        {
                            nRet = 0;
                        }
                        else
                        {
                            nRet = 1;
                        }
                    }
                    catch
                    {
                        nRet = 99;
                    }
                    break;

                // Every mode the constructor assigns has a case above, so this branch only catches
                // other nApi values, and it reports FGCConst.MP_OK.
                default:
                    if (bDebug)
                    {
                        strDebugInfo += "モード：なし\r\n";
                        strDebugInfo += "種別：不正なパラメーター\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    nRet = FGCConst.MP_OK;
                    break;
            }
            // The result is the mode method's return value, a popup code, or the time comparison
            // code when that step failed.
            return nRet;
        }

        /// <summary>
        /// 定期起動時の処理実行
        /// </summary>
        /// <returns></returns>
        public int RunOfMaintenance_Subscription()
        {
            // Starts at MP_OK, so any mode not handled below returns this value unchanged.
            int nRet = FGCConst.MP_OK;
            //デバッグモード判定
            if (FGCProductInfoUtilV2.ISDEBUG == 1)
            {
                // The same ISDEBUG rule as in Run; no /NOALERT test, online check or DebugDlg
                // happens on this path.
                bDebug = true;
            }
            else
            {
                bDebug = false;
            }
            // "FGCProcess" クラスのオブジェクト
            FGCProcessV2 fgcProcess = new FGCProcessV2(ref bDebug);
            //デバッグ情報
            string strDebugInfo = "";
            // Only API_DECODE and API_CHECK_SUBSCRIPTION do any work here; every other mode,
            // including those Run handles, falls to default.
            switch (fgcInfo.nApi)
            {
                case FGCParamInfo.API_DECODE:        //文字列デコード
                    if (bDebug)
                    {
                        strDebugInfo += "モード：文字列デコードモード（メンテナンス）\r\n";
                        strDebugInfo += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
                        strDebugInfo += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
                        strDebugInfo += "対象文字列：" + fgcInfo.strId + "\r\n";

                        MessageBox.Show(strDebugInfo);
                    }

                    //文字列デコード
                    nRet = fgcProcess.FGCModeDecode(ref fgcInfo);
                    break;
                // The subscription check calls FGCModeSubscriptionOfMaintenance here, where Run
                // calls FGCModeSubscriptionInfo for the same mode.
                case FGCParamInfo.API_CHECK_SUBSCRIPTION:  //サブスクリプション有効／無効チェック
                    if (bDebug)
                    {
                        strDebugInfo += "モード：サブスクリプション有効／無効チェック（メンテナンス）\r\n";
                        strDebugInfo += "シリアル：" + fgcInfo.strSerial + "\r\n";

                        MessageBox.Show(strDebugInfo);
                    }

                    //サブスクリプション有効／無効チェック（メンテナンス）
                    nRet = fgcProcess.FGCModeSubscriptionOfMaintenance(ref fgcInfo);
                    break;
                default:
                    if (bDebug)
                    {
                        strDebugInfo += "モード：なし\r\n";
                        strDebugInfo += "種別：不正なパラメーター\r\n";
                        MessageBox.Show(strDebugInfo);
                    }
                    break;
            }
            // Returns the called method's result, or MP_OK when the mode was not one of the two
            // handled here.
            return nRet;
        }
    }
}
