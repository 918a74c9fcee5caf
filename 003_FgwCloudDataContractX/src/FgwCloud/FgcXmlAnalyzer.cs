/*
 * Turns cloud list models for address books, stores, installers, groups, layouts, images and
 * records into UTF-16 INI-style text files, and compares local, server and baseline lists to
 * decide what to upload, download, delete or leave alone. The converters walk each list by its
 * order field, so lines come out in order sequence while the Item keys keep the list position; the
 * group converter can first merge a held group list into the current one, changing it in place.
 * The three-way compare methods key entries by file name or record id and test sync-start or
 * update times against a baseline list. When both sides changed, they ask the user through a
 * message box at most once per call for each kind of question, and they return null on cancel. The
 * two-way compare methods check only presence and update time, and the remaining helpers look up,
 * add, replace or remove entries and build file-name lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;

namespace FgwCloud
{
    /// <summary>
    /// Has no fields, so nothing carries over between calls; the conflict and interruption choices
    /// live only in locals of a single compare call, while several methods change the model lists
    /// passed to them in place.
    /// </summary>
    public static class FgcXmlAnalyzer
    {
        /// <summary>
        /// Results of IsConflictMode and IsInterruptionMode: 1 keeps the server entry and 2 keeps
        /// the local one; the compare methods branch on these two values, and IsConflictMode adds
        /// -1 for cancel.
        /// </summary>
        public const int CONFLICTMODE_SERVER = 1;
        public const int CONFLICTMODE_LOCAL = 2;

        /// <summary>
        /// Passed to IsConflictMode only to pick the word for the kind of data named in the dialog;
        /// any other value gives a generic word.
        /// </summary>
        public const int CONFLICT_LAYOUT = 1;
        public const int CONFLICT_ADDRESS = 2;
        public const int CONFLICT_RECORD = 3;

        /// <summary>
        /// Numbered like the CONFLICTMODE pair, 1 for server and 2 for local.
        /// </summary>
        public const int INTERRUPTIONMODE_SERVER = 1;
        public const int INTERRUPTIONMODE_LOCAL = 2;

        /// <summary>
        /// Folder kinds stored in FgcGroupInfo.nGroupType by the three group lookup methods: system
        /// maps to CONTENTS, cloud to CLOUD and ranking to RANKING; store lookups give STORE,
        /// installer lookups give DOWNLOADCONTENTS, and an unmapped type stays OTHER (99).
        /// </summary>
        public const int GROUPTYPE_CONTENTS = 1;
        public const int GROUPTYPE_CLOUD = 2;
        public const int GROUPTYPE_RANKING = 3;
        public const int GROUPTYPE_STORE = 4;
        public const int GROUPTYPE_DOWNLOADCONTENTS = 5;
        public const int GROUPTYPE_OTHER = 99;

        //*****************************
        //古いバージョンのcsvに変換
        //*****************************
        public static void ConvertOldVersionAddressFileList(OutputFileCollect.Model.AddressList fgAddrList, string strTargetFileName, int nTargetVersion)
        {
            // Writes the address list as one [FgcAddressFileList] section with a Count key and one
            // ItemN key per address, after removing any existing target file; the writer below
            // also opens with append false, so the file starts empty in either case.
            if (File.Exists(strTargetFileName))
                FGCFileIOUtil.Delete(strTargetFileName);

            int nVersion = nTargetVersion;

            // The encoding named Unicode is UTF-16 little-endian, and StreamWriter writes its
            // byte-order mark first, so whatever reads this file must accept UTF-16 text.
            Encoding sjisEnc = Encoding.GetEncoding("Unicode");

            StreamWriter sw = (new StreamWriter(strTargetFileName, false, sjisEnc));

            sw.WriteLine("[FgcAddressFileList]");
            // Count is the full list size, written before any item; it matches the number of Item
            // lines once the ordering loop finishes, which requires every order to be zero or
            // greater.
            sw.WriteLine("Count=" + fgAddrList.Address.Count.ToString());

            // order is the value being searched for and loopcount the number of items written so
            // far; each pass over the list raises order by one until every item is out, so a gap
            // costs one empty pass. Example: orders 0 and 3 take four passes, two of which write
            // nothing.
            int order = 0;
            int loopcount = 0;

            while (fgAddrList.Address.Count > loopcount)
            {
                // The key number comes from the list index i and not from the output position:
                // items at indexes 0, 1, 2 with orders 2, 0, 1 are written as Item2, Item3, Item1
                // in that sequence, so each key still names its source entry.
                for (int i = 0; i < fgAddrList.Address.Count; i++)
                {
                    if (fgAddrList.Address[i].order == order)
                    {
                        // Both dates must match the pattern exactly, with a colon before the three
                        // millisecond digits; ParseExact throws FormatException otherwise and the
                        // method stops. The null provider means the current culture is used.
                        var dt1 = DateTime.ParseExact(fgAddrList.Address[i].createDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        var dt2 = DateTime.ParseExact(fgAddrList.Address[i].updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        if (nTargetVersion < 0)
                            nVersion = fgAddrList.Address[i].createVersion;

                        // Each line holds the quoted name, the quoted file name, an empty quoted
                        // field, the icon, the record count, the create and update times
                        // reformatted to yyyy/MM/dd HH:mm:ss with milliseconds dropped, and the
                        // version padded to four parts; field text is inserted without any
                        // escaping.
                        sw.WriteLine("Item" + (i + 1).ToString() + "=\"" + fgAddrList.Address[i].name + "\",\"" + fgAddrList.Address[i].fileName + "\",\"\"," + fgAddrList.Address[i].icon.ToString() + ","
                                   + fgAddrList.Address[i].recordCount.ToString() + ",\"" + dt1.ToString("yyyy/MM/dd HH:mm:ss") + "\",\"" + dt2.ToString("yyyy/MM/dd HH:mm:ss") + "\"" + ",\"" + nVersion.ToString() + ".0" + ".0" + ".0\"");

                        loopcount++;
                    }
                }
                order++;
            }

            // Closing flushes any text still buffered and releases the file.
            sw.Close();
        }

        /// <summary>
        /// Writes a store's URL list file and, beside it, an index file named FgwStdL.idx in a
        /// per-store folder under strSystemLytDirectory; both are filled in order sequence in the
        /// same pass, and only the first StoreListAttribute entry supplies the store id.
        /// </summary>
        public static void ConvertOldVersionStoreList(OutputFileCollect.Model.StoreList fgStoreList, string strTargetFileName, string strSystemLytDirectory)
        {
            if (File.Exists(strTargetFileName))
                FGCFileIOUtil.Delete(strTargetFileName);

            // The folder is the layout directory plus \Content and the store id, so store id 12
            // gives a Content12 folder; it is created when missing because the second writer opens
            // a file inside it.
            string strStoreSystemDirectory = strSystemLytDirectory + "\\Content" + fgStoreList.StoreListAttribute[0].storeId;
            if (Directory.Exists(strStoreSystemDirectory) == false)
                FGCDirectoryIOUtil.CreateDirectory(strStoreSystemDirectory);

            Encoding unicodeEnc = Encoding.GetEncoding("Unicode");

            StreamWriter swCntUrlList = (new StreamWriter(strTargetFileName, false, unicodeEnc));
            // Both writers stay open together and each store gets one line in both, so the nth
            // line of the index file belongs to the nth item written to the URL list.
            StreamWriter swStdLInfo = (new StreamWriter(strStoreSystemDirectory + "\\FgwStdL.idx", false, unicodeEnc));

            // The section name embeds the store id, so store id 12 gives [FgcContent12UrlList].
            swCntUrlList.WriteLine("[FgcContent" + fgStoreList.StoreListAttribute[0].storeId + "UrlList]");
            swCntUrlList.WriteLine("Count=" + fgStoreList.Store.Count.ToString());

            int order = 0;
            int loopcount = 0;
            // Same order-driven scan as the address converter: orders must be zero or greater for
            // the loop to end, keys use the list index plus one, and items sharing an order come
            // out in list order within one pass.
            while (fgStoreList.Store.Count > loopcount)
            {
                for (int i = 0; i < fgStoreList.Store.Count; i++)
                {
                    if (fgStoreList.Store[i].order == order)
                    {
                        // The line holds the quoted name, link URL and thumbnail name, written
                        // exactly as stored.
                        swCntUrlList.WriteLine("Item" + (i + 1).ToString() + "=\"" + fgStoreList.Store[i].name + "\",\"" + fgStoreList.Store[i].linkURL + "\",\"" + fgStoreList.Store[i].thumbnailFileName + "\"");

                        string strStdLIdx = fgStoreList.Store[i].thumbnailFileName;
                        // A thumbnail given as a web address starting with http: or https: keeps
                        // only its last path segment through Path.GetFileName, so the index lists
                        // a local file name; other values are written unchanged. The test is
                        // case-sensitive, so an upper-case scheme is left whole.
                        if (strStdLIdx.IndexOf("http:") == 0 || strStdLIdx.IndexOf("https:") == 0)
                            strStdLIdx = System.IO.Path.GetFileName(strStdLIdx);
                        // Each index line starts with a fixed 0 field followed by the file name.
                        swStdLInfo.WriteLine("0," + strStdLIdx);

                        loopcount++;
                    }
                }
                order++;
            }
            swCntUrlList.Close();
            swStdLInfo.Close();
        }

        /// <summary>
        /// Rewrites a download list file for layouts, backgrounds or illustrations while keeping
        /// the count each item had in the previous file; the list type picks the section name, and
        /// the old file's items are read into memory before the file is deleted.
        /// </summary>
        public static void ConvertOldVersionDownloadFileList(OutputFileCollect.Model.InstallerList fgInstList, string strTargetFileName)
        {
            string strFormatName = "";
            // Any type other than the three shown leaves the section name empty, so the old file
            // is read under an empty section and the new one is written under an empty [] header.
            switch (fgInstList.InstallerListAttribute[0].type)
            {
                case "layout":
                    strFormatName = "FgcDownLoadLayoutFileList";
                    break;

                case "background":
                    strFormatName = "FgcDownLoadBackgrFileList";
                    break;

                case "illust":
                    strFormatName = "FgcDownLoadIllustFileList";
                    break;
            }

            List<string> strListItem = new List<string>();

            // The old ItemN values are read first and the file deleted afterwards, because the new
            // contents go to the same path and the old counts are still needed for the match
            // below.
            if (File.Exists(strTargetFileName))
            {
                // Count defaults to 0 when the key is absent, so a file without this section
                // yields no carried-over items.
                uint cnt = FGCIniFileUtil.GetProfileInt(strFormatName, "Count", strTargetFileName, 0);

                for (int i = 0; i < cnt; i++)
                {
                    string key = "Item" + (i + 1).ToString();
                    strListItem.Add(FGCIniFileUtil.GetProfileString(strFormatName, key, strTargetFileName, ""));
                }
                FGCFileIOUtil.Delete(strTargetFileName);
            }

            Encoding unicodeEnc = Encoding.GetEncoding("Unicode");

            // Opened with append false, so the new file holds only the rebuilt section.
            StreamWriter sw = (new StreamWriter(strTargetFileName, false, unicodeEnc));
            sw.WriteLine("[" + strFormatName + "]");
            sw.WriteLine("Count=" + fgInstList.Installer.Count.ToString());

            int order = 0;
            int loopcount = 0;
            while (fgInstList.Installer.Count > loopcount)
            {
                for (int i = 0; i < fgInstList.Installer.Count; i++)
                {
                    if (fgInstList.Installer[i].order == order)
                    {
                        // Builds the fixed part of the value, namely quoted name, quoted file
                        // name, an empty quoted field and quoted thumbnail name; the same string
                        // is the match key against the old entries.
                        string strValue = "\"" + fgInstList.Installer[i].name + "\",\"" + fgInstList.Installer[i].fileName + "\",\"\",\"" + fgInstList.Installer[i].thumbnailFileName + "\"";

                        //カウントを取得
                        int nCount = 0;
                        // An old entry matches when it contains this exact text as a
                        // case-sensitive substring, and the first match wins; a change in the
                        // name, file name or thumbnail makes the count start again from 0.
                        foreach (string item in strListItem)
                        {
                            if (item.IndexOf(strValue) != -1)
                            {
                                // The count is pulled from the old line through the INI helpers
                                // using INI_CNTFORMAT and 204; int.Parse throws if the extracted
                                // text is not a plain integer.
                                nCount = int.Parse(FGCIniFileUtil.GetValueFromFormat(FGCIniFileUtil.GetCsvValue(item),
                                                                                        FGCIniFileUtil.INI_CNTFORMAT,
                                                                                        204));
                                break;
                            }
                        }
                        // The count becomes a fifth, unquoted field: a matched old count of 3
                        // appends ,3 and an unmatched item appends ,0.
                        strValue = strValue + "," + nCount.ToString();

                        sw.WriteLine("Item" + (i + 1).ToString() + "=" + strValue);

                        loopcount++;
                    }
                }
                order++;
            }
            sw.Close();
        }

        /// <summary>
        /// Writes a group attribute section for either system folders (bSystem true) or user
        /// folders (bSystem false); when fgGrpHoldList is given, its groups and subgroups are first
        /// merged into fgGrpList in place, shifting orders, raising ids of inserted entries and
        /// adding to groupCount, so the caller's list is changed.
        /// </summary>
        public static void ConvertOldVersionGroupList(OutputFileCollect.Model.GroupList fgGrpList, string strTargetFileName, bool bSystem, string strDrive, OutputFileCollect.Model.GroupList fgGrpHoldList = null)
        {
            if (File.Exists(strTargetFileName))
                FGCFileIOUtil.Delete(strTargetFileName);

            Encoding unicodeEnc = Encoding.GetEncoding("Unicode");

            StreamWriter sw = (new StreamWriter(strTargetFileName, false, unicodeEnc));

            // nBoard is set again for every group and subgroup from its own type: type system
            // gives 6 and every other type gives 0.
            int nBoard = 0;

            //引数のグループリストが空ではない場合（存在した場合のみ処理）
            if (fgGrpHoldList != null && fgGrpHoldList.Group != null)
            {
                //********************
                //フォルダの追加分処理
                //********************
                int nAdd = 0;

                //ユーザーコンテンツが更新されていた場合のみ対応
                fgGrpList.Group.Sort(delegate (OutputFileCollect.Model.Group a, OutputFileCollect.Model.Group b)
                {
                    // Sorts by order ascending so the backward scans below meet the highest orders
                    // first; the held list is sorted too, so its groups are merged from the
                    // highest order down.
                    return a.order - b.order;
                });
                fgGrpHoldList.Group.Sort(delegate (OutputFileCollect.Model.Group a, OutputFileCollect.Model.Group b)
                {
                    return a.order - b.order;
                });

                // Merges held groups from the highest order to the lowest. For each held group,
                // every current group at the same or a higher order is checked: a match on order,
                // name and path merges the subgroups, a same-order mismatch shifts the current
                // group up and appends the held one, and a higher order just shifts up by one.
                // Example: current A0, B1, C2 and held X1 make C3, then B2 with X appended at
                // order 1, ending A0, X1, B2, C3.
                for (int nHoldGrpListCnt = fgGrpHoldList.Group.Count - 1; nHoldGrpListCnt >= 0; nHoldGrpListCnt--)
                {
                    // Set once the held group has been matched or inserted during the scan; if it
                    // is still false afterwards, no current group sat at its order, so it is
                    // appended at the end keeping its own order.
                    bool bInsertFlg = false;    //その階層での存在確認フラグ

                    // The start index is fixed when this loop begins, so groups appended during
                    // the scan are not visited now, though later held groups do compare against
                    // them.
                    for (int nGrpListCnt = fgGrpList.Group.Count - 1; nGrpListCnt >= 0; nGrpListCnt--)
                    {
                        //端末のグループ階層以下が走査対象
                        if (fgGrpList.Group[nGrpListCnt].order >= fgGrpHoldList.Group[nHoldGrpListCnt].order)
                        {
                            //hitした場合、孫以下を検査するためにorderを除いて名称とパスで確認する
                            if (fgGrpList.Group[nGrpListCnt].order == fgGrpHoldList.Group[nHoldGrpListCnt].order
                                && fgGrpList.Group[nGrpListCnt].name.Equals(fgGrpHoldList.Group[nHoldGrpListCnt].name)
                                && fgGrpList.Group[nGrpListCnt].path.Equals(fgGrpHoldList.Group[nHoldGrpListCnt].path))
                            {
                                // Subgroups of the matched pair are sorted the same way so the
                                // nested scan can apply the same shift-and-insert rule one level
                                // down.
                                fgGrpList.Group[nGrpListCnt].SubGroup.Sort(delegate (OutputFileCollect.Model.Group a, OutputFileCollect.Model.Group b)
                                {
                                    return a.order - b.order;
                                });

                                fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup.Sort(delegate (OutputFileCollect.Model.Group a, OutputFileCollect.Model.Group b)
                                {
                                    return a.order - b.order;
                                });

                                //孫階層以下を検査
                                for (int nHoldSubGrpListCnt = fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup.Count - 1; nHoldSubGrpListCnt >= 0; nHoldSubGrpListCnt--)
                                {
                                    // Plays the role of bInsertFlg for one held subgroup inside
                                    // the matched parent.
                                    bool bSubInsFlg = false;    //その階層での存在確認フラグ

                                    // Only current subgroups at or above the held subgroup's order
                                    // are examined; lower ones keep their positions.
                                    for (int nSubGrpListCnt = fgGrpList.Group[nGrpListCnt].SubGroup.Count - 1; nSubGrpListCnt >= 0; nSubGrpListCnt--)
                                    {
                                        //端末のグループ階層以下が走査対象
                                        if (fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].order >= fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].order)
                                        {
                                            //Hitした場合、存在するので何もしない
                                            if (fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].order == fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].order
                                                && fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].name.Equals(fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].name)
                                                && fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].path.Equals(fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].path))
                                            {
                                                // A match on order, name and path means the subgroup
                                                // already exists, so nothing is added for it.
                                                bSubInsFlg = true;
                                            }
                                            //オーダーが同じでhitしなかった場合は、
                                            //空きフォルダにした場合にorderの数を変更してしまうので、1ずらしてその位置を開ける
                                            else if (fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].order == fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].order)
                                            {
                                                // Raising the current subgroup's order by one frees
                                                // the slot, and the held subgroup keeps that order
                                                // when it is appended.
                                                fgGrpList.Group[nGrpListCnt].SubGroup[nSubGrpListCnt].order++;

                                                //addする場合にupdate直下に差し込まれるので、下フォルダに分かるようにidに1000を足して渡す
                                                fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].id = fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].id + 1000;
                                                // The held subgroup's id is raised by 1000 before it
                                                // is appended to the current parent, so id 5 becomes
                                                // 1005, and the insert adds one to nAdd.
                                                fgGrpList.Group[nGrpListCnt].SubGroup.Add(fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt]);

                                                nAdd++;
                                                bSubInsFlg = true;
                                            }
                                            else
                                            {
                                                nAdd++;
                                            }
                                        }
                                    }
                                    //他でHitしてなかった場合、存在しないので追加
                                    if (!bSubInsFlg)
                                    {
                                        //addする場合にupdate直下に差し込まれるので、下フォルダに分かるようにidに1000を足して渡す
                                        fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].id = fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt].id + 1000;
                                        // No current subgroup at its order matched, so the held
                                        // subgroup is appended with its id raised by 1000 and nAdd
                                        // grows by one.
                                        fgGrpList.Group[nGrpListCnt].SubGroup.Add(fgGrpHoldList.Group[nHoldGrpListCnt].SubGroup[nHoldSubGrpListCnt]);

                                        nAdd++;
                                    }
                                }
                                // The matched parent counts as present, so it is not appended
                                // again after the scan.
                                bInsertFlg = true;
                            }
                            //Name、Pathが一致しない場合は、前荷設定では空きフォルダの可能性をチェックする
                            else if (fgGrpList.Group[nGrpListCnt].order == fgGrpHoldList.Group[nHoldGrpListCnt].order)
                            {
                                // Same order but a different name or path: the current group moves
                                // up one order and the held group is appended with its id raised
                                // by 1000 to take the freed order.
                                fgGrpList.Group[nGrpListCnt].order++;

                                //addする場合にupdate直下に差し込まれるので、下フォルダに分かるようにidに1000を足して渡す
                                fgGrpHoldList.Group[nHoldGrpListCnt].id = fgGrpHoldList.Group[nHoldGrpListCnt].id + 1000;
                                fgGrpList.Group.Add(fgGrpHoldList.Group[nHoldGrpListCnt]);

                                nAdd++;
                                bInsertFlg = true;

                                continue;
                            }
                            //Name、Pathが一致せず、さらにHit率もなかった場合 orderを1足しておく（次の挿入位置をずらす）
                            else
                            {
                                // A current group above the held order moves up by one, leaving
                                // room below it for the held group.
                                fgGrpList.Group[nGrpListCnt].order++;
                            }
                        }
                    }
                    //他でHitしてなかった場合、存在しないので追加
                    if (!bInsertFlg)
                    {
                        //addする場合にupdate直下に差し込まれるので、下フォルダに分かるようにidに1000を足して渡す
                        fgGrpHoldList.Group[nHoldGrpListCnt].id = fgGrpHoldList.Group[nHoldGrpListCnt].id + 1000;
                        // Appended held groups keep their own order; their ids rise by 1000 as on
                        // the other insert paths, and each insert adds one to nAdd.
                        fgGrpList.Group.Add(fgGrpHoldList.Group[nHoldGrpListCnt]);

                        nAdd++;
                    }
                }
                //最後に何フォルダ増やしたか記入
                fgGrpList.GroupListAttribute[0].groupCount = fgGrpList.GroupListAttribute[0].groupCount + nAdd;
            }

            //次に常備のコンテンツリストから吐き出して上書き
            switch (fgGrpList.GroupListAttribute[0].type)
            {
                // Only the three sort types get a section header; any other type gives a file that
                // begins with the Count line.
                case "slayout":     sw.WriteLine("[GroupAttributesLayout]"); break;
                case "sbackground": sw.WriteLine("[GroupAttributesBackgr]"); break;
                case "sillust":     sw.WriteLine("[GroupAttributesIllust]"); break;
            }

            // Lines are buffered so that Count can be written before them with the number actually
            // kept, which is smaller than groupCount whenever the type filters skip entries.
            List<string> strListGroupHold = new List<string>();

            int loopcount = 0;
            int subloopcount = 0;
            int order = 0;

            // i ends as the highest top-level order, or 0 for an empty list; the loop below stops
            // once order passes it, so it ends even when groupCount is larger than the number of
            // lines the filters let through.
            int i = 0;

            //グループリストの中で一番大きいorderを取得
            foreach (OutputFileCollect.Model.Group group in fgGrpList.Group)
            {
                if (i < group.order)
                {
                    i = group.order;
                }
            }

            // Visits top-level orders 0, 1, 2 and on; loopcount counts written lines for groups
            // and subgroups together, so the loop also stops once that count reaches groupCount.
            while (fgGrpList.GroupListAttribute[0].groupCount > loopcount)
            {
                if (order > i)
                    break;

                for (int grpcnt = 0; grpcnt < fgGrpList.Group.Count; grpcnt++)
                {
                    // Every group at the current order is handled in list order, and each is
                    // followed at once by its own subgroups, so subgroup lines sit right after
                    // their parent's slot even when the parent line itself is filtered out.
                    if (fgGrpList.Group[grpcnt].order == order)
                    {
                        string strIconData = "";

                        // Icons starting with %SYSTEM_ICONS% are wrapped in double quotes; every
                        // other icon value goes into the line bare.
                        if (fgGrpList.Group[grpcnt].icon.IndexOf("%SYSTEM_ICONS%") == 0)
                        {
                            strIconData = "\"" + fgGrpList.Group[grpcnt].icon + "\"";
                            strIconData.Replace("\\", "\\\\");
                        }
                        else
                        {
                            strIconData = fgGrpList.Group[grpcnt].icon;
                        }

                        switch (fgGrpList.Group[grpcnt].type)
                        {
                            case "user":
                            case "my":
                            case "common":
                            case "favorite":
                            case "cloud":
                            case "installer":
                            case "store":
                            case "ranking":
                            case "search":
                                nBoard = 0;
                                break;

                            case "system":
                                nBoard = 6;
                                break;

                            default:
                                nBoard = 0;
                                break;
                        }

                        // System output keeps top-level groups of types common, system, installer,
                        // store, ranking and search, and user output keeps user, my, favorite and
                        // cloud; a group of any other type is never written at top level, though
                        // its subgroups still can be.
                        if (bSystem)
                        {
                            if (fgGrpList.Group[grpcnt].type == "common" || fgGrpList.Group[grpcnt].type == "system"
                                || fgGrpList.Group[grpcnt].type == "installer" || fgGrpList.Group[grpcnt].type == "store"
                                || fgGrpList.Group[grpcnt].type == "ranking" || fgGrpList.Group[grpcnt].type == "search")
                            {
                                // Line form is GroupN="name","path",icon,1,"","drive",,"board",
                                // with each backslash in the path doubled; N is loopcount plus
                                // one, so keys run 1, 2, 3 over written lines only. The empty
                                // quoted fifth field marks a top-level entry, while subgroups put
                                // their parent's path there.
                                strListGroupHold.Add("Group" + (loopcount + 1).ToString() + "=\"" + fgGrpList.Group[grpcnt].name + "\",\"" + fgGrpList.Group[grpcnt].path.Replace("\\", "\\\\")
                                                    + "\"," + strIconData + ",1,\"\",\"" + strDrive + "\",,\"" + nBoard.ToString() + "\"");
                                loopcount++;
                            }
                        }
                        else
                        {
                            if (fgGrpList.Group[grpcnt].type == "user" || fgGrpList.Group[grpcnt].type == "my"
                                || fgGrpList.Group[grpcnt].type == "favorite" || fgGrpList.Group[grpcnt].type == "cloud")
                            {
                                strListGroupHold.Add("Group" + (loopcount + 1).ToString() + "=\"" + fgGrpList.Group[grpcnt].name + "\",\"" + fgGrpList.Group[grpcnt].path.Replace("\\", "\\\\")
                                                    + "\"," + strIconData + ",1,\"\",\"" + strDrive + "\",,\"" + nBoard.ToString() + "\"");
                                loopcount++;
                            }
                        }

                        // The same order-driven scan one level down: subOrder counts up from 0,
                        // n2loop counts subgroups reached, and the loop ends when every subgroup
                        // has been reached, which requires subgroup orders to be zero or greater.
                        int subOrder = 0;
                        int n2loop = 0;
                        while (true)
                        {
                            if (fgGrpList.Group[grpcnt].SubGroup.Count <= n2loop)
                                break;

                            for (int subgrpcnt = 0; subgrpcnt < fgGrpList.Group[grpcnt].SubGroup.Count; subgrpcnt++)
                            {
                                if (fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].order == subOrder)
                                {
                                    string strSubIconData = "";
                                    if (fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].icon.IndexOf("%SYSTEM_ICONS%") == 0)
                                    {
                                        strSubIconData = "\"" + fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].icon + "\"";
                                        strIconData.Replace("\\", "\\\\");
                                    }
                                    else
                                    {
                                        strSubIconData = fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].icon;
                                    }

                                    switch (fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].type)
                                    {
                                        case "user":
                                        case "my":
                                        case "common":
                                        case "favorite":
                                        case "cloud":
                                        case "installer":
                                        case "store":
                                        case "ranking":
                                        case "search":
                                            nBoard = 0;     //マイカテゴリ以下はとりあえず未だに00として処理しているので制限を付けない
                                            break;

                                        case "system":
                                            nBoard = 6;
                                            break;

                                        default:
                                            nBoard = 0;
                                            break;
                                    }

                                    // The subgroup filter tests the parent's type, not the
                                    // subgroup's: system output takes subgroups of any parent
                                    // except user and cloud, and user output takes only those of
                                    // user and cloud parents.
                                    if (bSystem)
                                    {
                                        if (fgGrpList.Group[grpcnt].type != "user" && fgGrpList.Group[grpcnt].type != "cloud")
                                        {
                                            // The fifth field holds the parent's path with doubled
                                            // backslashes, tying the line to its parent; top-level
                                            // lines leave it empty.
                                            strListGroupHold.Add("Group" + (loopcount + 1).ToString() + "=\"" + fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].name + "\",\"" + fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].path.Replace("\\", "\\\\")
                                                               + "\"," + strSubIconData + ",1,\"" + fgGrpList.Group[grpcnt].path.Replace("\\", "\\\\") + "\",\"" + strDrive + "\",,\"" + nBoard.ToString() + "\"");
                                            loopcount++;
                                        }
                                    }
                                    else
                                    {
                                        if (fgGrpList.Group[grpcnt].type == "user" || fgGrpList.Group[grpcnt].type == "cloud")
                                        {
                                            strListGroupHold.Add("Group" + (loopcount + 1).ToString() + "=\"" + fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].name + "\",\"" + fgGrpList.Group[grpcnt].SubGroup[subgrpcnt].path.Replace("\\", "\\\\")
                                                               + "\"," + strSubIconData + ",1,\"" + fgGrpList.Group[grpcnt].path.Replace("\\", "\\\\") + "\",\"" + strDrive + "\",,\"" + nBoard.ToString() + "\"");
                                            loopcount++;
                                        }
                                    }

                                    // Counted for every subgroup at this order whether written or
                                    // filtered out, because the loop ends on subgroups reached,
                                    // not on lines written.
                                    n2loop++;
                                }
                            }
                            subOrder++;
                            subloopcount = subloopcount + n2loop;
                        }
                        subloopcount++;
                    }
                }
                order++;
            }

            // Count is the number of buffered lines and comes before them in the file.
            sw.WriteLine("Count=" + strListGroupHold.Count());

            foreach (string item in strListGroupHold)
            {
                sw.WriteLine(item);
            }

            sw.Close();
        }

        //*****************************
        //コンテンツリストにインデックスファイルを作成
        //*****************************
        public static void CreateSLayoutIndexFile(OutputFileCollect.Model.SLayoutList list, string strTargetFileName)
        {
            // Writes one line per layout, 0 followed by a comma and the file name, in order
            // sequence; an existing target first has its attributes reset to Normal, which clears
            // read-only before the delete.
            if (File.Exists(strTargetFileName))
            {
                File.SetAttributes(strTargetFileName, FileAttributes.Normal);
                FGCFileIOUtil.Delete(strTargetFileName);
            }

            Encoding unicodeEnc = Encoding.GetEncoding("Unicode");

            StreamWriter sw = (new StreamWriter(strTargetFileName, false, unicodeEnc));
            // For each position i from 0 to Count-1, the first entry whose order equals i is
            // written; orders outside that range are dropped and duplicates keep only the first.
            // Example: three entries with orders 0, 2 and 5 give two lines, for 0 and 2.
            for (int i = 0; i < list.SLayout.Count; i++)
            {
                foreach(OutputFileCollect.Model.SLayout m in list.SLayout)
                {
                    if (m.order == i)
                    {
                        string strInfo = "0" + "," + m.fileName;
                        sw.WriteLine(strInfo);

                        break;
                    }
                }
            }

            sw.Close();
        }

        /// <summary>
        /// Same rules as CreateSLayoutIndexFile for the image list: one line per order from 0 to
        /// Count-1, first match only.
        /// </summary>
        public static void CreateSImageIndexFile(OutputFileCollect.Model.SImageList list, string strTargetFileName)
        {
            if (File.Exists(strTargetFileName))
            {
                File.SetAttributes(strTargetFileName, FileAttributes.Normal);
                FGCFileIOUtil.Delete(strTargetFileName);
            }

            Encoding unicodeEnc = Encoding.GetEncoding("Unicode");

            StreamWriter sw = (new StreamWriter(strTargetFileName, true, unicodeEnc));
            for (int i = 0; i < list.SImage.Count; i++)
            {
                foreach (OutputFileCollect.Model.SImage m in list.SImage)
                {
                    if (m.order == i)
                    {
                        string strInfo = "0" + "," + m.fileName;
                        sw.WriteLine(strInfo);

                        break;
                    }
                }
            }

            sw.Close();
        }

        //*****************************
        //クラウドで使用するXMLの取得、置き換え等の関数
        //*****************************
        //ローカルの住所録ファイルがリストの更新日時以降のものかを調べる
        public static bool IsLocalAddressNew(OutputFileCollect.Model.AddressList fgAddrList, string strTargetFileName, DateTime dtLocalUpdate)
        {
            // Returns true only when the target file exists, a list entry has the same file name
            // and dtLocalUpdate is at or after that entry's updateDate; a missing file or no
            // matching entry gives false.
            bool bRet = false;

            if (File.Exists(strTargetFileName) == false)
                return bRet;

            for (int i = 0; i < fgAddrList.Address.Count; i++)
            {
                // The stored file name is compared with the name part of the target path using
                // ordinal, case-sensitive equality, so a case difference counts as no entry.
                if (fgAddrList.Address[i].fileName == Path.GetFileName(strTargetFileName))
                {
                    var dt = DateTime.ParseExact(fgAddrList.Address[i].updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                    // The first matching entry decides: with a list time of 10:00, a local time of
                    // 10:05 gives true and 09:59 gives false.
                    if (dtLocalUpdate >= dt)
                    {
                        bRet = true;
                        break;
                    }
                    else
                    {
                        bRet = false;
                        break;
                    }
                }
            }

            return bRet;
        }

        //指定のグループリストに対応するアイコンファイルを生成したリストを返す
        public static List<string> GetDownLoadIconNameLists(OutputFileCollect.Model.GroupList fgGrpList, string strTargetDirectory)
        {
            // Collects full paths under strTargetDirectory for icon files that do not exist there
            // yet, checking each top-level group's subgroups before the group itself; only icon
            // names containing .ico are considered.
            List<string> lstRslt = new List<string>();

            string strPath = "";

            foreach (OutputFileCollect.Model.Group group in fgGrpList.Group)
            {
                foreach (OutputFileCollect.Model.Group subGroup in group.SubGroup)
                {
                    if (subGroup.icon.IndexOf(".ico") == -1)
                        break;

                    // The path is the directory, a backslash and the icon name; missing icons are
                    // returned as full paths, whereas the store variant returns bare file names.
                    strPath = strTargetDirectory + "\\" + subGroup.icon;

                    if (File.Exists(strPath) == false)
                        lstRslt.Add(strPath);
                }

                if (group.icon.IndexOf(".ico") == -1)
                    break;

                strPath = strTargetDirectory + "\\" + group.icon;

                if (File.Exists(strPath) == false)
                    lstRslt.Add(strPath);
            }

            return lstRslt;
        }

        //指定のストアリストに対応するサムネイルファイルのうち、存在しないもののリストを返す
        public static List<string> GetDownLoadStoreFileNameLists(OutputFileCollect.Model.StoreList fgList, string strStoreId, string strTargetDirectory)
        {
            List<string> lstRslt = new List<string>();

            string strPath = "";

            foreach (OutputFileCollect.Model.Store store in fgList.Store)
            {
                // A case-sensitive prefix test, so only lower-case scheme prefixes are treated as
                // web addresses.
                if (store.thumbnailFileName.IndexOf("http://") != 0 && store.thumbnailFileName.IndexOf("https://") != 0)
                {
                    strPath = strTargetDirectory + "\\" + store.thumbnailFileName;

                    if (File.Exists(strPath) == false)
                        lstRslt.Add(Path.GetFileName(strPath));
                }
            }

            return lstRslt;
        }

        /// <summary>
        /// Three-way comparison of address lists keyed by fileName, using serverSyncStartDate from
        /// the local, server and baseline (fgDefaultList) entries. Returns instruction lists naming
        /// files to upload, download, delete locally, delete on the server or leave, and rebuilds
        /// fgResult's address list with the entry kept for each file. Returns null when the user
        /// cancels a conflict dialog, leaving fgResult part-filled.
        /// </summary>
        public static FgcUserDataInstruction CompareAddressFileList(OutputFileCollect.Model.AddressList fgLoacalList, OutputFileCollect.Model.AddressList fgServerList, OutputFileCollect.Model.AddressList fgDefaultList, ref FGCXmlAddressListReader fgResult)
        {
            FgcUserDataInstruction fgInst = new FgcUserDataInstruction();
            int nConflictMode = 0;      //operateの競合した場合の対応方法(ユーザーに選択を仰ぐ)
            int nInterruptionMode = 0;  //updateの中断時の対応方法(ユーザーに選択を仰ぐ)

            // fgResult is cleared first and refilled only with entries kept by the decisions
            // below; files deleted on either side are left out of it.
            fgResult.ofcmAddressList.Address.Clear();

            //ローカルと比較
            bool bExistsFlg = false;
            foreach (OutputFileCollect.Model.Address item in fgLoacalList.Address)
            {
                bExistsFlg = false;

                //最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                var lcSyncStart = DateTime.ParseExact(item.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                // Server entries are matched by exact, case-sensitive fileName.
                foreach (OutputFileCollect.Model.Address itemSv in fgServerList.Address)
                {
                    if (item.fileName == itemSv.fileName)
                    {
                        bExistsFlg = true;

                        //サーバーにあるアドレスの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                        var svSyncStart = DateTime.ParseExact(itemSv.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        //比較の結果、変更が同じであれば、何もしない
                        if (lcSyncStart == svSyncStart)
                        {
                            // The same sync start on both sides means no change: nothing to do,
                            // and the local entry is kept in the result.
                            fgResult.ofcmAddressList.Address.Add(item);
                            fgInst.strDoNothing.Add(item.fileName);
                            break;
                        }
                        else
                        {
                            bool isExist = false;

                            // The baseline list holds each file's state at the last completed
                            // sync; which branch follows depends on which side has moved away from
                            // it.
                            foreach (OutputFileCollect.Model.Address fgdefault in fgDefaultList.Address)
                            {
                                isExist = false;
                                if (fgdefault.fileName == item.fileName)
                                {
                                    isExist = true;

                                    //比較元のアドレスの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                                    var defSyncStart = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                                    //デフォルトファイルのアップデート日時が前回の更新時と同じ場合
                                    if (lcSyncStart > svSyncStart)
                                    {
                                        // Local is newer and the server still equals the baseline,
                                        // so only the local side changed and it is uploaded.
                                        // Example: baseline 10:00, server 10:00, local 11:00 gives
                                        // an upload; with the server at 10:30 both sides changed
                                        // and the conflict choice decides.
                                        if (svSyncStart == defSyncStart)   //前回の更新時点と同じ
                                        {
                                            fgInst.strLocalFileUpload.Add(item.fileName);
                                            fgResult.ofcmAddressList.Address.Add(item);
                                            break;
                                        }
                                        else
                                        {
                                            // Both sides changed; the user is asked only if no
                                            // choice has been made earlier in this call, and that
                                            // choice is reused for every later conflict of the
                                            // same call.
                                            nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                            if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                return null;
                                            else if (nConflictMode == CONFLICTMODE_SERVER)
                                            {
                                                fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                fgResult.ofcmAddressList.Address.Add(itemSv);
                                                break;
                                            }
                                            else if (nConflictMode == CONFLICTMODE_LOCAL)
                                            {
                                                fgInst.strLocalFileUpload.Add(item.fileName);
                                                fgResult.ofcmAddressList.Address.Add(item);
                                                break;
                                            }
                                            else
                                                return null;
                                        }
                                    }
                                    else
                                    {
                                        // The baseline counts as interrupted when its
                                        // serverSyncFinishDate is later than its
                                        // serverSyncStartDate; then a local side still equal to
                                        // the baseline takes the server copy, and anything else
                                        // goes to the conflict choice.
                                        var defUpdate = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                                        if (DateTime.ParseExact(fgdefault.serverSyncFinishDate, "yyyy-MM-dd HH:mm:ss:fff", null) > defUpdate)  //更新が中断された場合
                                        {
                                            if (lcSyncStart == defSyncStart)   //前回の更新時点と同じ
                                            {
                                                fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                fgResult.ofcmAddressList.Address.Add(itemSv);
                                                break;
                                            }
                                            else
                                            {
                                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                    return null;
                                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                                {
                                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                                    fgResult.ofcmAddressList.Address.Add(item);
                                                    break;
                                                }
                                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                                {
                                                    fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                    fgResult.ofcmAddressList.Address.Add(itemSv);
                                                    break;
                                                }
                                                else
                                                    return null;
                                            }
                                        }
                                        else
                                        {
                                            // Not interrupted and local older than the server: if
                                            // the server still equals the baseline, the
                                            // interruption dialog chooses between uploading local
                                            // and downloading server, and its answer is reused for
                                            // the rest of the call.
                                            if (svSyncStart == defSyncStart)   //前回の更新時点と同じ
                                            {
                                                //サーバープリーのサーバー反映前の中断情報が残っていた場合は中断処理の確認
                                                //（終了した時点で完全に更新終了したものとして扱うので）
                                                nInterruptionMode = IsInterruptionMode(nInterruptionMode);

                                                // Only the two CONFLICTMODE values are handled, and
                                                // IsInterruptionMode returns one of them when first
                                                // asked; the break after the switch ends the
                                                // baseline scan.
                                                switch (nInterruptionMode) //更新の中断状態によって処理を切り分け
                                                {
                                                    case CONFLICTMODE_LOCAL:
                                                        fgInst.strLocalFileUpload.Add(item.fileName);
                                                        fgResult.ofcmAddressList.Address.Add(item);
                                                        break;

                                                    case CONFLICTMODE_SERVER:
                                                        fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                        fgResult.ofcmAddressList.Address.Add(itemSv);
                                                        break;
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                    return null;
                                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                                {
                                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                                    fgResult.ofcmAddressList.Address.Add(item);
                                                    break;
                                                }
                                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                                {
                                                    fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                    fgResult.ofcmAddressList.Address.Add(itemSv);
                                                    break;
                                                }
                                                else
                                                    return null;
                                            }
                                        }
                                    }
                                }
                            }
                            // With no baseline entry the last sync state is unknown, so any
                            // difference between local and server goes to the conflict choice;
                            // continue moves on to the next server entry.
                            if (!isExist)  //デフォルトに存在しなかったファイルだった場合、リストには登録してるが前回処理した時刻は不明のため、常に競合する
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                    fgResult.ofcmAddressList.Address.Add(item);
                                    continue;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strServerFileDownload.Add(itemSv.fileName);
                                    fgResult.ofcmAddressList.Address.Add(itemSv);
                                    continue;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                }
                //サーバーにないファイルがローカルにあった場合 サーバー側で削除されていた場合
                if (!bExistsFlg)
                {
                    // Local file absent on the server: if the baseline has it and the local copy
                    // is unchanged since, the server side removed it and the local copy is deleted
                    // too; a local change is a conflict where choosing local re-uploads and
                    // choosing server deletes locally.
                    bool isExist = false;

                    foreach (OutputFileCollect.Model.Address fgdefault in fgDefaultList.Address)
                    {
                        isExist = false;
                        if (fgdefault.fileName == item.fileName)
                        {
                            isExist = true;

                            //デフォルトから更新されていない場合(変更が無ければ削除処理)
                            var defaultUpdate = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                            // The baseline's serverSyncStartDate is compared with the local
                            // serverSyncStartDate here. Every other branch compares sync start
                            // times.
                            if (defaultUpdate == lcSyncStart)
                            {
                                fgInst.strLocalFileDelete.Add(item.fileName);
                                break;
                            }
                            else //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                    fgResult.ofcmAddressList.Address.Add(item);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strLocalFileDelete.Add(item.fileName);
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    // Absent from both the server and the baseline: treated as a new local file
                    // and uploaded.
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えアップロード
                    {
                        fgInst.strLocalFileUpload.Add(item.fileName);
                        fgResult.ofcmAddressList.Address.Add(item);
                    }
                }
            }

            //サーバーと比較
            foreach (OutputFileCollect.Model.Address item in fgServerList.Address)
            {
                //サーバーにあるアドレスの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                var svSyncStart = DateTime.ParseExact(item.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                // This second pass covers only server files with no local entry of the same name;
                // files on both sides were settled in the first pass.
                bExistsFlg = false;
                //ローカルにないファイルがサーバーにあった場合 ローカルで削除されていた場合
                foreach (OutputFileCollect.Model.Address itemLc in fgLoacalList.Address)
                {
                    bExistsFlg = false;
                    if (item.fileName == itemLc.fileName)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)
                {
                    bool isExist = false;
                    foreach (OutputFileCollect.Model.Address fgdefault in fgDefaultList.Address)
                    {
                        isExist = false;
                        if (fgdefault.fileName == item.fileName)
                        {
                            isExist = true;

                            //比較元のアドレスの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                            var defSyncStart = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                            //デフォルトから更新されてない場合(変更が無ければ削除処理)
                            if (svSyncStart == defSyncStart)
                            {
                                // Server unchanged since the baseline while the local copy is
                                // gone: the local side removed it, so the server copy is deleted
                                // too.
                                fgInst.strServerFileDelete.Add(item.fileName);
                                break;
                            }
                            else  //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_ADDRESS);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    // Choosing local here keeps the local deletion and deletes on
                                    // the server; choosing server brings the file back by
                                    // download.
                                    fgInst.strServerFileDelete.Add(item.fileName);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strServerFileDownload.Add(item.fileName);
                                    fgResult.ofcmAddressList.Address.Add(item);
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    // Neither the local list nor the baseline knows the file, so it is new on the
                    // server and is downloaded.
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えダウンロード
                    {
                        fgInst.strServerFileDownload.Add(item.fileName);
                        fgResult.ofcmAddressList.Address.Add(item);
                    }
                }
            }

            // Reaching this point means every conflict got an answer; the instruction lists may
            // all be empty when nothing changed.
            return fgInst;
        }

        /// <summary>
        /// Applies the same three-way rules as CompareAddressFileList to layouts, keyed by fileName
        /// with serverSyncStartDate, but without the interruption branch.
        /// </summary>
        public static FgcUserDataInstruction CompareLayoutFileList(OutputFileCollect.Model.LayoutList fgLoacalList, OutputFileCollect.Model.LayoutList fgServerList, OutputFileCollect.Model.LayoutList fgDefaultList, ref FGCXmlLayoutListReader fgResult)
        {
            FgcUserDataInstruction fgInst = new FgcUserDataInstruction();
            int nConflictMode = 0;      //operateの競合した場合の対応方法(ユーザーに選択を仰ぐ)

            // Cleared so the result holds only the entries chosen in this call; on a null return
            // it is part-filled.
            fgResult.ofcmLayoutList.Layout.Clear();

            bool bExistsFlg = false;

            //ローカルと比較
            foreach (OutputFileCollect.Model.Layout item in fgLoacalList.Layout)
            {
                bExistsFlg = false;

                //最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                var lcSyncStart = DateTime.ParseExact(item.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                foreach (OutputFileCollect.Model.Layout itemSv in fgServerList.Layout)
                {
                    if (item.fileName == itemSv.fileName)
                    {
                        bExistsFlg = true;

                        //サーバーにあるレイアウトの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                        var svSyncStart = DateTime.ParseExact(itemSv.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        //比較の結果、変更が同じであれば、何もしない
                        if (lcSyncStart == svSyncStart)
                        {
                            fgResult.ofcmLayoutList.Layout.Add(item);
                            fgInst.strDoNothing.Add(item.fileName);
                            break;
                        }
                        else
                        {
                            bool isExist = false;

                            foreach (OutputFileCollect.Model.Layout fgdefault in fgDefaultList.Layout)
                            {
                                isExist = false;
                                if (fgdefault.fileName == item.fileName)
                                {
                                    isExist = true;

                                    //比較元のレイアウトの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                                    var defSyncStart = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                                    //デフォルトファイルのアップデート日時が前回の更新時と同じ場合
                                    if (lcSyncStart > svSyncStart)
                                    {
                                        if (svSyncStart == defSyncStart)   //前回の更新時点と同じ
                                        {
                                            fgInst.strLocalFileUpload.Add(item.fileName);
                                            fgResult.ofcmLayoutList.Layout.Add(item);
                                            break;
                                        }
                                        else
                                        {
                                            nConflictMode = IsConflictMode(nConflictMode, CONFLICT_LAYOUT);
                                            if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                return null;
                                            else if (nConflictMode == CONFLICTMODE_SERVER)
                                            {
                                                fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                fgResult.ofcmLayoutList.Layout.Add(itemSv);
                                                break;
                                            }
                                            else if (nConflictMode == CONFLICTMODE_LOCAL)
                                            {
                                                fgInst.strLocalFileUpload.Add(item.fileName);
                                                fgResult.ofcmLayoutList.Layout.Add(item);
                                                break;
                                            }
                                            else
                                                return null;
                                        }
                                    }
                                    else
                                    {
                                        // The server is newer; if local still equals the baseline,
                                        // only the server changed and its copy is downloaded.
                                        // Example: baseline 10:00, local 10:00, server 10:30 gives
                                        // a download.
                                        if (lcSyncStart == defSyncStart)   //前回の更新時点と同じ
                                        {
                                            fgInst.strServerFileDownload.Add(itemSv.fileName);
                                            fgResult.ofcmLayoutList.Layout.Add(itemSv);
                                            break;
                                        }
                                        else
                                        {
                                            nConflictMode = IsConflictMode(nConflictMode, CONFLICT_LAYOUT);
                                            if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                return null;
                                            else if (nConflictMode == CONFLICTMODE_LOCAL)
                                            {
                                                fgInst.strLocalFileUpload.Add(item.fileName);
                                                fgResult.ofcmLayoutList.Layout.Add(item);
                                                break;
                                            }
                                            else if (nConflictMode == CONFLICTMODE_SERVER)
                                            {
                                                fgInst.strServerFileDownload.Add(itemSv.fileName);
                                                fgResult.ofcmLayoutList.Layout.Add(itemSv);
                                                break;
                                            }
                                            else
                                                return null;
                                        }
                                    }
                                }
                            }
                            // Without a baseline entry the last sync point is unknown, so a
                            // differing layout always goes to the conflict choice.
                            if (!isExist)  //デフォルトに存在しなかったファイルだった場合、リストには登録してるが前回処理した時刻は不明のため、常に競合する
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_LAYOUT);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                    fgResult.ofcmLayoutList.Layout.Add(item);
                                    continue;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strServerFileDownload.Add(itemSv.fileName);
                                    fgResult.ofcmLayoutList.Layout.Add(itemSv);
                                    continue;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                }
                //サーバーにないファイルがローカルにあった場合 サーバー側で削除されていた場合
                if (!bExistsFlg)
                {
                    bool isExist = false;

                    foreach (OutputFileCollect.Model.Layout fgdefault in fgDefaultList.Layout)
                    {
                        isExist = false;
                        if (fgdefault.fileName == item.fileName)
                        {
                            isExist = true;

                            //比較元のレイアウトの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                            var defSyncStart = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                            //デフォルトから更新されていない場合(変更が無ければ削除処理)
                            if (defSyncStart == lcSyncStart)
                            {
                                // The layout is missing on the server and the local copy is
                                // unchanged since the baseline, so it is deleted locally to follow
                                // the server.
                                fgInst.strLocalFileDelete.Add(item.fileName);
                                break;
                            }
                            else //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_LAYOUT);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.fileName);
                                    fgResult.ofcmLayoutList.Layout.Add(item);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strLocalFileDelete.Add(item.fileName);
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えアップロード
                    {
                        fgInst.strLocalFileUpload.Add(item.fileName);
                        fgResult.ofcmLayoutList.Layout.Add(item);
                    }
                }
            }
            //サーバーと比較
            foreach (OutputFileCollect.Model.Layout item in fgServerList.Layout)
            {
                //サーバーにあるレイアウトの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                var svSyncStart = DateTime.ParseExact(item.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                bExistsFlg = false;
                //ローカルに存在しないファイルがサーバーにあった場合 ローカルで削除されていた場合
                foreach (OutputFileCollect.Model.Layout itemLc in fgLoacalList.Layout)
                {
                    bExistsFlg = false;
                    if (item.fileName == itemLc.fileName)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)
                {
                    bool isExist = false;
                    foreach (OutputFileCollect.Model.Layout fgdefault in fgDefaultList.Layout)
                    {
                        isExist = false;
                        if (fgdefault.fileName == item.fileName)
                        {
                            isExist = true;

                            //比較元のレイアウトの最終サーバー反映情報(このクラウドツールがサーバーに反映して正常終了した時の日時)
                            var defSyncStart = DateTime.ParseExact(fgdefault.serverSyncStartDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                            //デフォルトから更新されてない場合(変更が無ければ削除処理)
                            if (svSyncStart == defSyncStart)
                            {
                                fgInst.strServerFileDelete.Add(item.fileName);
                                break;
                            }
                            else  //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_LAYOUT);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strServerFileDelete.Add(item.fileName);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strServerFileDownload.Add(item.fileName);
                                    fgResult.ofcmLayoutList.Layout.Add(item);
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えダウンロード
                    {
                        fgInst.strServerFileDownload.Add(item.fileName);
                        fgResult.ofcmLayoutList.Layout.Add(item);
                    }
                }
            }
            return fgInst;
        }

        /// <summary>
        /// Three-way comparison of address records keyed by recordId that uses updateDate instead
        /// of sync times. Upload entries carry the record id as text, while download and delete
        /// entries carry recordFileName; records found only on the server go to
        /// strServerFileNewDownload instead of strServerFileDownload.
        /// </summary>
        public static FgcUserDataInstruction CompareRecordList(OutputFileCollect.Model.RecordList fgLoacalList, OutputFileCollect.Model.RecordList fgServerList, OutputFileCollect.Model.RecordList fgDefaultList, ref FGCXmlRecordListReader fgResult)
        {
            FgcUserDataInstruction fgInst = new FgcUserDataInstruction();
            int nConflictMode = 0;      //operateの競合した場合の対応方法(ユーザーに選択を仰ぐ)

            fgResult.ofcmRecordList.Record.Clear();

            bool bExistsFlg = false;

            //ローカルと比較
            foreach (OutputFileCollect.Model.Record item in fgLoacalList.Record)
            {
                bExistsFlg = false;

                // newDate is the local record's update time; it is compared with the server record
                // of the same id, and the baseline record with that id shows which side changed.
                var newDate = DateTime.ParseExact(item.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                foreach (OutputFileCollect.Model.Record itemSv in fgServerList.Record)
                {
                    // Records are matched by numeric recordId.
                    if (item.recordId == itemSv.recordId)
                    {
                        bExistsFlg = true;

                        //ローカルのNewDateはインポートした住所録の時刻
                        var oldDate = DateTime.ParseExact(itemSv.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        //比較の結果、変更が同じであれば、何もしない
                        if (newDate == oldDate)
                        {
                            // Equal update times: the local record is kept and its file name
                            // listed as unchanged.
                            fgResult.ofcmRecordList.Record.Add(item);
                            fgInst.strDoNothing.Add(item.recordFileName);
                            break;
                        }
                        else
                        {
                            bool isExist = false;

                            foreach (OutputFileCollect.Model.Record fgdefault in fgDefaultList.Record)
                            {
                                isExist = false;
                                if (fgdefault.recordId == item.recordId)
                                {
                                    isExist = true;

                                    var defDate = DateTime.ParseExact(fgdefault.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                                    //デフォルトファイルのアップデート日時が前回の更新時と同じ場合
                                    if (newDate > oldDate)
                                    {
                                        if (oldDate == defDate)   //前回の更新時点と同じ
                                        {
                                            // Only the local record changed since the baseline, so
                                            // it is uploaded under its id; id 42 adds the text 42.
                                            fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                                            fgResult.ofcmRecordList.Record.Add(item);
                                            break;
                                        }
                                        else
                                        {
                                            nConflictMode = IsConflictMode(nConflictMode, CONFLICT_RECORD);
                                            if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                return null;
                                            else if (nConflictMode == CONFLICTMODE_SERVER)
                                            {
                                                // Conflict settled for the server: the server
                                                // record's file name is queued for download and the
                                                // server entry kept.
                                                fgInst.strServerFileDownload.Add(itemSv.recordFileName);
                                                fgResult.ofcmRecordList.Record.Add(itemSv);
                                                break;
                                            }
                                            else if (nConflictMode == CONFLICTMODE_LOCAL)
                                            {
                                                fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                                                fgResult.ofcmRecordList.Record.Add(item);
                                                break;
                                            }
                                            else
                                                return null;
                                        }
                                    }
                                    else
                                    {
                                        if (newDate == defDate)   //前回の更新時点と同じ
                                        {
                                            fgInst.strServerFileDownload.Add(itemSv.recordFileName);
                                            fgResult.ofcmRecordList.Record.Add(itemSv);
                                            break;
                                        }
                                        else
                                        {
                                            nConflictMode = IsConflictMode(nConflictMode, CONFLICT_RECORD);
                                            if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                                return null;
                                            else if (nConflictMode == CONFLICTMODE_LOCAL)
                                            {
                                                fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                                                fgResult.ofcmRecordList.Record.Add(item);
                                                break;
                                            }
                                            else if (nConflictMode == CONFLICTMODE_SERVER)
                                            {
                                                fgInst.strServerFileDownload.Add(itemSv.recordFileName);
                                                fgResult.ofcmRecordList.Record.Add(itemSv);
                                                break;
                                            }
                                            else
                                                return null;
                                        }
                                    }
                                }
                            }
                            if (!isExist)  //デフォルトに存在しなかったファイルだった場合、リストには登録してるが前回処理した時刻は不明のため、常に競合する
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_RECORD);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                                    fgResult.ofcmRecordList.Record.Add(item);
                                    continue;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strServerFileDownload.Add(itemSv.recordFileName);
                                    fgResult.ofcmRecordList.Record.Add(itemSv);
                                    continue;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                }
                //サーバーにないファイルがローカルにあった場合 サーバー側で削除されていた場合
                if (!bExistsFlg)
                {
                    bool isExist = false;

                    foreach (OutputFileCollect.Model.Record fgdefault in fgDefaultList.Record)
                    {
                        isExist = false;
                        if (fgdefault.recordId == item.recordId)
                        {
                            isExist = true;

                            //デフォルトから更新されていない場合(変更が無ければ削除処理)
                            if (DateTime.ParseExact(fgdefault.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null) == newDate)
                            {
                                fgInst.strLocalFileDelete.Add(item.recordId.ToString());
                                break;
                            }
                            else //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_RECORD);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                                    fgResult.ofcmRecordList.Record.Add(item);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    fgInst.strLocalFileDelete.Add(item.recordId.ToString());
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えアップロード
                    {
                        fgInst.strLocalFileUpload.Add(item.recordId.ToString());
                        fgResult.ofcmRecordList.Record.Add(item);
                    }
                }
            }
            //サーバーと比較
            foreach (OutputFileCollect.Model.Record item in fgServerList.Record)
            {
                var newDate = DateTime.ParseExact(item.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                bExistsFlg = false;
                //ローカルに存在しないファイルがサーバーにあった場合 ローカルで削除されていた場合
                foreach (OutputFileCollect.Model.Record itemLc in fgLoacalList.Record)
                {
                    bExistsFlg = false;
                    if (item.recordId == itemLc.recordId)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)
                {
                    bool isExist = false;
                    foreach (OutputFileCollect.Model.Record fgdefault in fgDefaultList.Record)
                    {
                        isExist = false;
                        if (fgdefault.recordId == item.recordId)
                        {
                            isExist = true;

                            var defDate = DateTime.ParseExact(fgdefault.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                            //デフォルトから更新されてない場合(変更が無ければ削除処理)
                            if (defDate == newDate)
                            {
                                // The server record is unchanged since the baseline but gone
                                // locally, so its file is deleted on the server.
                                fgInst.strServerFileDelete.Add(item.recordFileName);
                                break;
                            }
                            else  //変更がある場合は競合状態の確認
                            {
                                nConflictMode = IsConflictMode(nConflictMode, CONFLICT_RECORD);
                                if (nConflictMode < 0) //operate時の競合処理が未処理の場合
                                    return null;
                                else if (nConflictMode == CONFLICTMODE_LOCAL)
                                {
                                    fgInst.strServerFileDelete.Add(item.recordFileName);
                                    break;
                                }
                                else if (nConflictMode == CONFLICTMODE_SERVER)
                                {
                                    // Server-only records that are kept are queued in
                                    // strServerFileNewDownload, apart from updates to records
                                    // present on both sides.
                                    fgInst.strServerFileNewDownload.Add(item.recordFileName);
                                    fgResult.ofcmRecordList.Record.Add(item);
                                    break;
                                }
                                else
                                    return null;
                            }
                        }
                    }
                    if (!isExist)  //デフォルトに存在しなかったファイルだった場合、追加されたものと考えダウンロード
                    {
                        fgInst.strServerFileNewDownload.Add(item.recordFileName);
                        fgResult.ofcmRecordList.Record.Add(item);
                    }
                }
            }
            return fgInst;
        }

        /// <summary>
        /// Two-way comparison of layout content lists keyed by fileName: a server file missing
        /// locally or with a later updateDate is downloaded, other matches are left alone, and
        /// local files absent on the server are deleted; there is no baseline and no dialog.
        /// </summary>
        public static FgcContentsInstruction CompareSLayoutFileList(OutputFileCollect.Model.SLayoutList fgLocalList, OutputFileCollect.Model.SLayoutList fgServerList)
        {
            FgcContentsInstruction fgInst = new FgcContentsInstruction();

            bool bExistsFlg = false;
            foreach (OutputFileCollect.Model.SLayout item in fgServerList.SLayout)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.SLayout itemLc in fgLocalList.SLayout)
                {
                    if (itemLc.fileName == item.fileName)
                    {
                        //updateDateが新しかったらダウンロード対象に加える
                        var dt1 = DateTime.ParseExact(itemLc.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        var dt2 = DateTime.ParseExact(item.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        // Only a strictly later server time downloads. Example: local 10:00 with
                        // server 10:05 downloads, while server 09:55 or 10:00 does nothing.
                        if (dt1 < dt2)
                            fgInst.lstDownload.Add(item.fileName);
                        else
                            fgInst.lstDoNothing.Add(item.fileName);

                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)  //ローカルに存在しなかったファイルだった場合、ファイルがないのでダウンロード対象に加える
                    fgInst.lstDownload.Add(item.fileName);
            }

            bExistsFlg = false;
            foreach (OutputFileCollect.Model.SLayout item in fgLocalList.SLayout)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.SLayout itemSv in fgServerList.SLayout)
                {
                    if (item.fileName == itemSv.fileName)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                // Local entries with no server entry of the same name are listed for deletion.
                if (!bExistsFlg)  //サーバーに存在しないファイルだった場合
                    fgInst.lstDelete.Add(item.fileName);
            }
            return fgInst;
        }

        /// <summary>
        /// Applies the two-way rules of CompareSLayoutFileList to the image content lists.
        /// </summary>
        public static FgcContentsInstruction CompareSImageFileList(OutputFileCollect.Model.SImageList fgLocalList, OutputFileCollect.Model.SImageList fgServerList)
        {
            FgcContentsInstruction fgInst = new FgcContentsInstruction();

            bool bExistsFlg = false;
            foreach (OutputFileCollect.Model.SImage item in fgServerList.SImage)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.SImage itemLc in fgLocalList.SImage)
                {
                    if (itemLc.fileName == item.fileName)
                    {
                        //updateDateが新しかったらダウンロード対象に加える
                        var dt1 = DateTime.ParseExact(itemLc.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        var dt2 = DateTime.ParseExact(item.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        if (dt1 < dt2)
                            fgInst.lstDownload.Add(item.fileName);
                        else
                            fgInst.lstDoNothing.Add(item.fileName);

                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)  //ローカルに存在しなかったファイルだった場合、ファイルがないのでダウンロード対象に加える
                    fgInst.lstDownload.Add(item.fileName);
            }

            bExistsFlg = false;
            foreach (OutputFileCollect.Model.SImage item in fgLocalList.SImage)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.SImage itemSv in fgServerList.SImage)
                {
                    if (item.fileName == itemSv.fileName)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)  //サーバーに存在しないファイルだった場合
                    fgInst.lstDelete.Add(item.fileName);
            }
            return fgInst;
        }

        /// <summary>
        /// Applies the same two-way rules to installer lists, but every file decision also adds the
        /// item's thumbnail name to the matching thumbnail list, so each file list stays
        /// index-aligned with its thumbnail list.
        /// </summary>
        public static FgcContentsInstruction CompareInstallerFileList(OutputFileCollect.Model.InstallerList fgLocalList, OutputFileCollect.Model.InstallerList fgServerList)
        {
            FgcContentsInstruction fgInst = new FgcContentsInstruction();

            bool bExistsFlg = false;
            foreach (OutputFileCollect.Model.Installer item in fgServerList.Installer)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.Installer itemLc in fgLocalList.Installer)
                {
                    if (itemLc.fileName == item.fileName)
                    {
                        //updateDateが新しかったらダウンロード対象に加える
                        var dt1 = DateTime.ParseExact(itemLc.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        var dt2 = DateTime.ParseExact(item.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

                        if (dt1 < dt2)
                        {
                            fgInst.lstDownload.Add(item.fileName);
                            fgInst.lstDownloadThumb.Add(item.thumbnailFileName);
                        }
                        else
                        {
                            fgInst.lstDoNothing.Add(item.fileName);
                            fgInst.lstDoNothingThumb.Add(item.thumbnailFileName);
                        }

                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)  //ローカルに存在しなかったファイルだった場合、ファイルがないのでダウンロード対象に加える
                {
                    fgInst.lstDownload.Add(item.fileName);
                    fgInst.lstDownloadThumb.Add(item.thumbnailFileName);
                }
            }

            bExistsFlg = false;
            foreach (OutputFileCollect.Model.Installer item in fgLocalList.Installer)
            {
                bExistsFlg = false;

                foreach (OutputFileCollect.Model.Installer itemSv in fgServerList.Installer)
                {
                    if (item.fileName == itemSv.fileName)
                    {
                        bExistsFlg = true;
                        break;
                    }
                }
                if (!bExistsFlg)  //サーバーに存在しないファイルだった場合
                {
                    fgInst.lstDelete.Add(item.fileName);
                    // Delete pairs keep the same alignment: the nth deleted file and the nth
                    // deleted thumbnail come from the same entry.
                    fgInst.lstDeleteThumb.Add(item.thumbnailFileName);
                }
            }
            return fgInst;
        }

        //コンフリクトモードの判定、未選択の場合はダイアログを出して判定する
        //戻り値：-1    中断
        //        1     サーバーの方を採用
        //        2     ローカルの方を採用
        private static int IsConflictMode(int nConflictMode, int ntype)
        {
            // A nonzero mode is returned unchanged, so the dialog appears only at the first
            // conflict of a compare call; callers store the result back into their local mode.
            int nRslt = nConflictMode;

            if (nConflictMode == 0)
            {
                string strType = "";

                switch (ntype)
                {
                    case CONFLICT_LAYOUT:
                        strType = "レイアウト";
                        break;
                    case CONFLICT_ADDRESS:
                        strType = "住所録";
                        break;
                    case CONFLICT_RECORD:
                        strType = "宛て名";
                        break;
                    default:
                        strType = "データ";
                        break;
                }

                // The Yes/No/Cancel dialog asks whether to apply this PC's operation, with No
                // applying the other PC's and Cancel stopping; Button2, which is No, is the
                // default, so pressing Enter keeps the server side.
                DialogResult dlgRslt = MessageBox.Show("他のPCから同じ" + strType + "への操作が行われています。\r\n"
                                  + "このPCからの操作を適用しますか？\r\n\r\n"
                                  + "他のPCからの操作を適用する場合は「いいえ」を押してください。\r\n"
                                  + "操作を中止する場合は「キャンセル」を押してください。",
                                  "筆ぐるめクラウドツール",
                                  MessageBoxButtons.YesNoCancel,
                                  MessageBoxIcon.Exclamation,
                                  MessageBoxDefaultButton.Button2);
                // Yes maps to CONFLICTMODE_LOCAL (2), No to CONFLICTMODE_SERVER (1) and Cancel to
                // -1, which the callers turn into a null result.
                if (dlgRslt == DialogResult.Yes)
                    nRslt = CONFLICTMODE_LOCAL;
                else if (dlgRslt == DialogResult.No)
                    nRslt = CONFLICTMODE_SERVER;
                else if (dlgRslt == DialogResult.Cancel)
                    return -1;
            }
            return nRslt;
        }

        //中断モードの判定、未選択の場合はダイアログを出して判定する
        //いいえは存在しない（必ずどちらか処理が行われるので、cancel押下される可能性もない）
        //戻り値：1     サーバーの方を採用
        //        2     ローカルの方を採用
        private static int IsInterruptionMode(int nInterruptionMode)
        {
            // A nonzero mode is returned unchanged; otherwise a Yes/No dialog maps Yes to
            // CONFLICTMODE_LOCAL and any other answer to CONFLICTMODE_SERVER, so a first call
            // never returns 0.
            int nRslt = nInterruptionMode;

            if (nInterruptionMode == 0)
            {
                // Button2, which is No, is the default, so pressing Enter takes the server copy.
                if (MessageBox.Show("更新が中断されたファイルがあります。\r\n"
                                  + "中断されたファイルの変更を適用しますか？",
                                  "筆ぐるめクラウドツール",
                                  MessageBoxButtons.YesNo,
                                  MessageBoxIcon.Exclamation,
                                  MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    nRslt = CONFLICTMODE_LOCAL;
                else
                    nRslt = CONFLICTMODE_SERVER;
            }

            return nRslt;
        }

        //レコードリストの全宛先ファイル名と、基になる住所録の宛先ファイル名をリストにして返す
        public static List<string> GetAllRecordFile(OutputFileCollect.Model.RecordList fgList, string strRecordFileExt)
        {
            // Returns each record's file name in list order, then one more name built from the
            // base address file, so base family.dat with extension .r appends family.r; it reads
            // the first RecordListAttribute entry, which must therefore exist.
            List<string> lstRslt = new List<string>();

            foreach (OutputFileCollect.Model.Record item in fgList.Record)
            {
                lstRslt.Add(item.recordFileName);
            }

            lstRslt.Add(Path.GetFileNameWithoutExtension(fgList.RecordListAttribute[0].baseAddrFileName) + strRecordFileExt);

            return lstRslt;
        }
        /// <summary>
        /// Every address file name in list order, duplicates included.
        /// </summary>
        public static List<string> GetAllAddressFile(OutputFileCollect.Model.AddressList fgList)
        {
            List<string> lstRslt = new List<string>();

            foreach (OutputFileCollect.Model.Address item in fgList.Address)
            {
                lstRslt.Add(item.fileName);
            }

            return lstRslt;
        }
        /// <summary>
        /// Every layout file name in list order, duplicates included.
        /// </summary>
        public static List<string> GetAllLayoutFile(OutputFileCollect.Model.LayoutList fgList)
        {
            List<string> lstRslt = new List<string>();

            foreach (OutputFileCollect.Model.Layout item in fgList.Layout)
            {
                lstRslt.Add(item.fileName);
            }

            return lstRslt;
        }
        /// <summary>
        /// Every layout content file name in list order.
        /// </summary>
        public static List<string> GetAllSLayoutFile(OutputFileCollect.Model.SLayoutList fgList)
        {
            List<string> lstRslt = new List<string>();

            foreach (OutputFileCollect.Model.SLayout item in fgList.SLayout)
            {
                lstRslt.Add(item.fileName);
            }

            return lstRslt;
        }
        /// <summary>
        /// Every image content file name in list order.
        /// </summary>
        public static List<string> GetAllSImageFile(OutputFileCollect.Model.SImageList fgList)
        {
            List<string> lstRslt = new List<string>();

            foreach (OutputFileCollect.Model.SImage item in fgList.SImage)
            {
                lstRslt.Add(item.fileName);
            }

            return lstRslt;
        }

        //引数のGrouplistに対し指定パスの親であるGroupListを検索して、ファイル名とActivePodで使用するフォルダ種別を返す
        //見つからなかった場合はfalseを返す
        public static bool GetGroupTypeAndFileListName(string strGroupPath, OutputFileCollect.Model.GroupList fgList, ref FgcGroupInfo fgResult)
        {
            // Finds the first group whose path equals strGroupPath exactly, two levels deep,
            // checking each top-level group's subgroups before the group itself. On a match it
            // fills fgResult with the group's fileListName, path and folder kind; with no match it
            // returns false and leaves fgResult untouched.
            int nGroupType = GROUPTYPE_OTHER;

            bool bExists = false;

            //本来再帰処理で回した方が安定はするが、制限時間的に難しいので強行．．．
            OutputFileCollect.Model.Group fgWkGroup = new OutputFileCollect.Model.Group();

            foreach (OutputFileCollect.Model.Group group in fgList.Group)
            {
                if (group.SubGroup.Count > 0)
                {
                    foreach (OutputFileCollect.Model.Group subGroup in group.SubGroup)
                    {
                        if (subGroup.path == strGroupPath)
                        {
                            fgWkGroup = subGroup;
                            bExists = true;
                            break;
                        }
                    }

                    if (bExists)
                        break;
                }

                //親に居たら処理終了
                if (group.path == strGroupPath)
                {
                    fgWkGroup = group;
                    bExists = true;
                    break;
                }
            }
            if (!bExists)
                return false;

            // system, cloud and ranking map to their GROUPTYPE values; every other type, store and
            // installer included, stays GROUPTYPE_OTHER.
            switch (fgWkGroup.type)
            {
                case "system":      nGroupType = GROUPTYPE_CONTENTS; break;
                case "cloud":       nGroupType = GROUPTYPE_CLOUD;    break;
                case "ranking":     nGroupType = GROUPTYPE_RANKING;  break;
                default:                                             break;
            }

            //ファイル名の取得
            fgResult.strFileListName = fgWkGroup.fileListName;
            fgResult.strGroupPath = fgWkGroup.path;
            fgResult.nGroupType = nGroupType;

            return true;
        }

        //引数のGrouplistに対し指定パスの親であるGroupListを検索して、ファイル名とActivePodで使用するフォルダ種別を返す
        //見つからなかった場合はfalseを返す
        public static bool GetStoreGroupTypeAndFileListName(string strStoreId, OutputFileCollect.Model.GroupList fgList, ref FgcGroupInfo fgResult)
        {
            // Finds the first store-type group, two levels deep with subgroups checked before
            // their parent, whose path contains strStoreId anywhere as a case-sensitive substring,
            // and reports it as GROUPTYPE_STORE.
            int nGroupType = GROUPTYPE_OTHER;

            bool bExists = false;

            //本来再帰処理で回した方が安定はするが、制限時間的に難しいので強行．．．
            OutputFileCollect.Model.Group fgWkGroup = new OutputFileCollect.Model.Group();

            foreach (OutputFileCollect.Model.Group group in fgList.Group)
            {
                if (group.SubGroup.Count > 0)
                {
                    foreach (OutputFileCollect.Model.Group subGroup in group.SubGroup)
                    {
                        if (subGroup.type == "store" && subGroup.path.IndexOf(strStoreId) != -1)
                        {
                            fgWkGroup = subGroup;
                            nGroupType = GROUPTYPE_STORE;
                            bExists = true;
                            break;
                        }
                        if (bExists)
                            break;
                    }
                }

                //親に居たら処理終了
                if (group.type == "store" && group.path.IndexOf(strStoreId) != -1)
                {
                    fgWkGroup = group;
                    nGroupType = GROUPTYPE_STORE;
                    bExists = true;
                    break;
                }
            }
            // fgResult is written only on success.
            if (!bExists)
                return false;

            //ファイル名の取得
            fgResult.strFileListName = fgWkGroup.fileListName;
            fgResult.strGroupPath = fgWkGroup.path;
            fgResult.nGroupType = nGroupType;

            return true;
        }

        //Groupがダウンロードパスの場合に、ファイル名とActivePodで使用するフォルダ種別を返す
        //ダウンロードパスの場合は、戻り値がtrueになる
        //それ以外はfalseを返す
        public static bool GetContentsDownloadGroupTypeAndFileListName(OutputFileCollect.Model.GroupList fgList, ref FgcGroupInfo fgResult)
        {
            // Finds the first installer-type group, two levels deep with subgroups checked first,
            // and reports it as GROUPTYPE_DOWNLOADCONTENTS; returns false without touching
            // fgResult when there is none.
            int nGroupType = GROUPTYPE_OTHER;

            bool bExists = false;

            //本来再帰処理で回した方が安定はするが、制限時間的に難しいので強行．．．
            OutputFileCollect.Model.Group fgWkGroup = new OutputFileCollect.Model.Group();

            foreach (OutputFileCollect.Model.Group group in fgList.Group)
            {
                if (group.SubGroup.Count > 0)
                {
                    foreach (OutputFileCollect.Model.Group subGroup in group.SubGroup)
                    {
                        if (subGroup.type == "installer")
                        {
                            fgWkGroup = subGroup;
                            bExists = true;
                            break;
                        }
                        if (bExists)
                            break;
                    }
                }

                //親に居たら処理終了
                if (group.type == "installer")
                {
                    fgWkGroup = group;
                    bExists = true;
                    break;
                }
            }
            if (!bExists)
                return false;
            
            nGroupType = GROUPTYPE_DOWNLOADCONTENTS;
            fgResult.strFileListName = fgWkGroup.fileListName;
            fgResult.strGroupPath = fgWkGroup.path;
            fgResult.nGroupType = nGroupType;

            return true;
        }

        //住所録リストから、対象住所録ファイルの持つ対象の宛先情報ファイル名を返す
        public static string GetRecordFileNameFromAddrFileName(OutputFileCollect.Model.AddressList fgList, string strFileName)
        {
            // Returns the recordListName of the first address whose fileName equals strFileName
            // ignoring case through ToLower, or an empty string when none matches.
            string strRslt = "";

            foreach (OutputFileCollect.Model.Address item in fgList.Address)
            {
                if (item.fileName.ToLower() == strFileName.ToLower())
                {
                    strRslt = item.recordListName;
                    break;
                }
            }
            return strRslt;
        }

        /// <summary>
        /// Adds or replaces a layout by fileName in the reader's list, or removes it when bDelete
        /// is true. Replacing touches every matching entry, and with no match the item is appended,
        /// so the add path always returns true.
        /// </summary>
        public static bool UpdateLayoutFileList(OutputFileCollect.Model.Layout item, ref FGCXmlLayoutListReader list, bool bDelete = false)
        {
            bool bRslt = false;

            if (bDelete == false)
            {
                for (int i = 0; i < list.ofcmLayoutList.Layout.Count; i++)
                {
                    if (list.ofcmLayoutList.Layout[i].fileName == item.fileName)
                    {
                        list.ofcmLayoutList.Layout[i] = item;
                        bRslt = true;
                    }
                }
                if (bRslt == false)
                {
                    list.ofcmLayoutList.Layout.Add(item);
                    bRslt = true;
                }
            }
            else
            {
                // Delete path: entries with a matching fileName are removed, and false comes back
                // when none matched.
                for (int i = 0; i < list.ofcmLayoutList.Layout.Count; i++)
                {
                    if (list.ofcmLayoutList.Layout[i].fileName == item.fileName)
                    {
                        list.ofcmLayoutList.Layout.RemoveAt(i);
                        bRslt = true;
                    }
                }
            }

            return bRslt;
        }

        /// <summary>
        /// Adds, replaces or removes an address by fileName, as UpdateLayoutFileList does for
        /// layouts, but stops at the first match so only one entry is touched. Deleting a name that
        /// is not listed returns false, and adding always returns true.
        /// </summary>
        public static bool UpdateAddressFileList(OutputFileCollect.Model.Address item, ref FGCXmlAddressListReader list, bool bDelete = false)
        {
            bool bRslt = false;

            for (int i = 0; i < list.ofcmAddressList.Address.Count; i++)
            {
                if (list.ofcmAddressList.Address[i].fileName == item.fileName)
                {
                    if (!bDelete)
                    {
                        list.ofcmAddressList.Address[i] = item;
                        bRslt = true;
                        break;
                    }
                    else
                    {
                        list.ofcmAddressList.Address.RemoveAt(i);
                        bRslt = true;
                        break;
                    }
                }
            }
            // A miss appends the item only when not deleting.
            if (bRslt == false && !bDelete)
            {
                list.ofcmAddressList.Address.Add(item);
                bRslt = true;
            }

            return bRslt;
        }

        /// <summary>
        /// Rebuilds the record list from database sync rows: the list is cleared, then each row
        /// gives one Record with its ID, create and update times, and a file name derived from the
        /// base address file. The list's first RecordListAttribute entry must be set beforehand,
        /// because its baseAddrFileName supplies every name.
        /// </summary>
        public static void UpdateRecordFileList(FgwDBDataContractSqlite.FGCCloudCvtSyncData dataArray, ref FGCXmlRecordListReader list, string strRecordFileExt)
        {
            list.ofcmRecordList.Record.Clear();

            foreach (FgwDBDataContractSqlite.FGCCloudCvtSyncRecUpdateDate item in dataArray.RecUpdateDate)
            {
                OutputFileCollect.Model.Record fgRecord = new OutputFileCollect.Model.Record();

                fgRecord.recordId = item.ID;
                // Times arrive as yyyyMMddHHmmss and are rewritten to yyyy-MM-dd HH:mm:ss:fff, the
                // pattern the compare methods parse, with milliseconds always 000; a value in any
                // other shape throws FormatException.
                fgRecord.createDate = DateTime.ParseExact(item.RecCreateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");
                fgRecord.updateDate = DateTime.ParseExact(item.RecLastUpdateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");
                // Record 0 is named after the base file alone, and the others add an underscore
                // and the ID padded to five digits. Example: base family.dat, extension .r and ID
                // 42 give family_00042.r, while ID 0 gives family.r; IDs above 99999 print more
                // digits.
                if (fgRecord.recordId == 0)
                    fgRecord.recordFileName = Path.GetFileNameWithoutExtension(list.ofcmRecordList.RecordListAttribute[0].baseAddrFileName) + strRecordFileExt;
                else
                    fgRecord.recordFileName = Path.GetFileNameWithoutExtension(list.ofcmRecordList.RecordListAttribute[0].baseAddrFileName) + "_" + string.Format("{0:D5}", item.ID) + strRecordFileExt;
                list.ofcmRecordList.Record.Add(fgRecord);
            }
        }

        //レイアウトファイルの情報を返す
        public static OutputFileCollect.Model.Layout GetLayoutFromFileName(OutputFileCollect.Model.LayoutList list, string strFileName, int nTargetVersion)
        {
            // Returns the existing layout whose fileName matches ignoring case; otherwise it
            // returns a new Layout with id and order one above the largest seen, platform windows,
            // the given createVersion and an empty fileName. Example: ids 3 and 7 with orders 0
            // and 4 give id 8 and order 5, and an empty list gives id 1 and order 1.
            int nMaxId = 0;
            int nMaxOrder = 0;

            foreach (OutputFileCollect.Model.Layout item in list.Layout)
            {
                //idやorderの最大値を取得
                if (item.id > nMaxId)
                    nMaxId = item.id;
                if (item.order > nMaxOrder)
                    nMaxOrder = item.order;

                if (item.fileName.ToLower() == strFileName.ToLower())
                {
                    return item;
                }
            }

            // The new object is not added to the list here, and its empty fileName is what sets it
            // apart from a found entry.
            OutputFileCollect.Model.Layout dammy = new OutputFileCollect.Model.Layout();
            dammy.id = nMaxId + 1;
            dammy.order = nMaxOrder + 1;
            dammy.createPlatform = "windows";
            dammy.createVersion = nTargetVersion;
            dammy.fileName = "";
            return dammy;
        }

        //存在チェック
        public static bool LayoutExists(OutputFileCollect.Model.LayoutList list, string strFileName)
        {
            // Matches on the name without its extension, ignoring case, so card.a and CARD.b count
            // as the same layout.
            bool bRslt = false;

            foreach (OutputFileCollect.Model.Layout item in list.Layout)
            {
                if (Path.GetFileNameWithoutExtension(item.fileName).ToLower() == Path.GetFileNameWithoutExtension(strFileName).ToLower())
                {
                    bRslt = true;
                    break;
                }
            }
            return bRslt;
        }

        //アドレスファイルの情報を返す
        public static OutputFileCollect.Model.Address GetAddressFromFileName(OutputFileCollect.Model.AddressList list, string strFileName, int nTargetVersion)
        {
            // Looks up and falls back like GetLayoutFromFileName, for addresses: the existing
            // entry by case-insensitive fileName, or a new Address with the next id and order,
            // platform windows, the given createVersion and an empty fileName.
            int nMaxId = 0;
            int nMaxOrder = 0;

            foreach (OutputFileCollect.Model.Address item in list.Address)
            {
                //idやorderの最大値を取得
                if (item.id > nMaxId)
                    nMaxId = item.id;
                if (item.order > nMaxOrder)
                    nMaxOrder = item.order;

                if (item.fileName.ToLower() == strFileName.ToLower())
                {
                    return item;
                }
            }

            OutputFileCollect.Model.Address dammy = new OutputFileCollect.Model.Address();
            dammy.id = nMaxId + 1;
            dammy.order = nMaxOrder + 1;
            dammy.createPlatform = "windows";
            dammy.createVersion = nTargetVersion;
            dammy.fileName = "";
            return dammy;
        }

        //存在チェック
        public static bool AddressExists(OutputFileCollect.Model.AddressList list, string strFileName)
        {
            // Uses the same extension-less, case-insensitive match as LayoutExists over the
            // address list.
            bool bRslt = false;

            foreach (OutputFileCollect.Model.Address item in list.Address)
            {
                if (Path.GetFileNameWithoutExtension(item.fileName).ToLower() == Path.GetFileNameWithoutExtension(strFileName).ToLower())
                {
                    bRslt = true;
                    break;
                }
            }
            return bRslt;
        }
    }
}
