/*
 * Runs external converter programs to move address-book data between an address book file and its
 * record files, and brings downloaded cloud content into local folders. Every converter call first
 * runs FgwAddrSysInfoChecker.exe with /PASSCHK, then loops on FgwCloudConverter.exe until the
 * expected output file appears, the conversion fails, or the user cancels. When the checker
 * reports a password, the loop asks for it and keeps it in the shared strAddrP field. The sync
 * methods compare a freshly downloaded list with a saved one, fetch changed files in batches of
 * pdtContainer.ASYNC_LIMIT through AsyncDownloadFile, and drop any name IsPathInDirectory rejects.
 * CloudAddressDownload ties the parts together: it downloads the record list and the records into
 * a temporary folder, builds or updates the book with J2FCreateFile or J2FUpdateFile, and only
 * then saves the compared list as the new local baseline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;

namespace FgcManagerX
{
    public partial class FGCProcess
    {
        /// <summary>
        /// Applies added, updated and deleted records from strTargetDirectory to strTargetFGAFile.
        /// The converter writes its result into strTargetDirectory under the book's file name, and
        /// that copy then replaces the original. Returns false on cancel, on failure, or on any
        /// exception, after showing a message box; returns true only when the replacement finished.
        /// </summary>
        public bool J2FUpdateFile(List<string> listAdd, List<string> listUpd, List<string> listDel, string strTargetDirectory, string strTargetFGAFile)
        {
            // Converter output path: the book's file name inside the working directory. For
            // example, "D:\w" with "C:\books\a.fga" gives "D:\w\a.fga".
            string strDest = strTargetDirectory + @"\" + Path.GetFileName(strTargetFGAFile);
            // Both helper programs are started from the folder holding the running executable.
            string strFgcCloudConverterDir = Path.GetDirectoryName(Application.ExecutablePath);
            string arguments;
            try
            {
                //パラメータファイルを作成し、Updateコマンドのパラメータに与える
                //パラメータはJSON形式
                string strCmdFileName = strTargetDirectory + @"\" + @"cmd.json";
                // UTF8Encoding(false) writes no byte-order mark into cmd.json.
                Encoding utf8n = new UTF8Encoding(false);
                DataContractJsonSerializer jsonSer = new DataContractJsonSerializer(typeof(FgwCloudConverterDataContract.FGCCloudCvtCmdData));
                FgwCloudConverterDataContract.FGCCloudCvtCmdData jsonCmdData = new FgwCloudConverterDataContract.FGCCloudCvtCmdData();
                List<FgwCloudConverterDataContract.FGCCloudCvtCmdAddRecord> lstCmdAddRec = new List<FgwCloudConverterDataContract.FGCCloudCvtCmdAddRecord>();
                List<FgwCloudConverterDataContract.FGCCloudCvtCmdUpdateRecord> lstCmdUpdRec = new List<FgwCloudConverterDataContract.FGCCloudCvtCmdUpdateRecord>();
                List<FgwCloudConverterDataContract.FGCCloudCvtCmdDeleteRecord> lstCmdDelRec = new List<FgwCloudConverterDataContract.FGCCloudCvtCmdDeleteRecord>();

                // Stays empty unless an added or updated entry has the same base name as the book;
                // that entry then names the address-info file instead of becoming a record.
                jsonCmdData.UpdateAddressInfoFileName = "";
                foreach (string strAddLocal in listAdd)
                {
                    FgwCloudConverterDataContract.FGCCloudCvtCmdAddRecord jsonAddrec = new FgwCloudConverterDataContract.FGCCloudCvtCmdAddRecord();
                    // Only base names are compared, because both sides get the same local record
                    // extension. So "a.srv" in listAdd matches the book "a.fga", and the
                    // working-directory file "a" + local extension becomes
                    // UpdateAddressInfoFileName.
                    if ((Path.GetFileNameWithoutExtension(strAddLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL) == (Path.GetFileNameWithoutExtension(strTargetFGAFile) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL))
                    {
                        jsonCmdData.UpdateAddressInfoFileName = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strAddLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;
                        continue;
                    }
                    else
                    {
                        // Each entry is renamed to the local record extension inside the working
                        // directory, whatever extension it came with.
                        jsonAddrec.RecordFileName = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strAddLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;

                        lstCmdAddRec.Add(jsonAddrec);
                    }
                }
                // Same split as the add loop: an entry matching the book's base name sets
                // UpdateAddressInfoFileName, and every other entry becomes an update record.
                foreach (string strUpdLocal in listUpd)
                {
                    FgwCloudConverterDataContract.FGCCloudCvtCmdUpdateRecord jsonUpdrec = new FgwCloudConverterDataContract.FGCCloudCvtCmdUpdateRecord();
                    if ((Path.GetFileNameWithoutExtension(strUpdLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL) == (Path.GetFileNameWithoutExtension(strTargetFGAFile) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL))
                    {
                        jsonCmdData.UpdateAddressInfoFileName = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strUpdLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;
                        continue;
                    }
                    else
                    {
                        jsonUpdrec.RecordFileName = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strUpdLocal) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;

                        lstCmdUpdRec.Add(jsonUpdrec);
                    }
                }
                foreach (string strDelLocal in listDel)
                {
                    FgwCloudConverterDataContract.FGCCloudCvtCmdDeleteRecord jsonDelrec = new FgwCloudConverterDataContract.FGCCloudCvtCmdDeleteRecord();
                    // Delete entries must be decimal integer IDs. A non-numeric entry throws, the
                    // catch below shows the message and returns false, and no converter runs.
                    jsonDelrec.ID = Int32.Parse(strDelLocal);

                    lstCmdDelRec.Add(jsonDelrec);
                }
                jsonCmdData.AddRecord = lstCmdAddRec.ToArray();
                jsonCmdData.UpdateRecord = lstCmdUpdRec.ToArray();
                jsonCmdData.DeleteRecord = lstCmdDelRec.ToArray();

                // The JSON is written to the writer's underlying stream. Close then flushes and
                // releases the file before the converter reads it.
                StreamWriter writer = new StreamWriter(strCmdFileName, false, utf8n);
                jsonSer.WriteObject(writer.BaseStream, jsonCmdData);
                writer.Close();
 
                string dir = Directory.GetCurrentDirectory();
                // The checker runs once per call, against the original book, with the product
                // version as its last argument. Its exit code decides every later password branch
                // in the loop.
                string arg = "/PASSCHK " + "\"" + strTargetFGAFile + "\" " + pdtContainer.PRODUCT_VERSION_FGW.ToString();
                System.Diagnostics.Process procfgwchk = System.Diagnostics.Process.Start(strFgcCloudConverterDir + @"\" + "FgwAddrSysInfoChecker.exe", arg);
                procfgwchk.WaitForExit();
                arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMD + " " + "\"" + strTargetFGAFile + "\" " + "\"" + strCmdFileName + "\" " + "\"" + strDest + "\"";
                // Each pass rebuilds the base arguments, so a retry never carries the previous
                // pass's password argument.
                while (true)
                {
                    arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMD + " " + "\"" + strTargetFGAFile + "\" " + "\"" + strCmdFileName + "\" " + "\"" + strDest + "\"";
                    // Any nonzero checker exit code, negative ones included, is taken here to mean
                    // the book has a password.
                    if (procfgwchk.ExitCode != 0)
                    {
                        // strAddrP is a field, so a password accepted by an earlier call is reused
                        // here without asking again.
                        if(strAddrP.Length == 0)
                        {
                            FgwCloud.PasswordEditDlg dlg = new FgwCloud.PasswordEditDlg("この住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」にはパスワードが設定されています。" + Environment.NewLine + "操作を続行するにはパスワードを入力してください。");
                            dlg.StartPosition = FormStartPosition.CenterScreen;

                            // Cancelling the dialog ends the whole update with false. cmd.json and
                            // the working files are left in place.
                            if (DialogResult.OK != dlg.ShowDialog())
                            {
                                return false;
                            }
                            // The password is right-padded with spaces to 16 characters. For
                            // example, "abc" becomes "abc" followed by 13 spaces.
                            strAddrP = "                ";
                            strAddrP = dlg.strPass + strAddrP.Substring(dlg.strPass.Length);
                        }
                        else
                        {
                            string strDmy = "                ";
                            // Pads a remembered password the same way. An already padded
                            // 16-character value gets Substring(16), which is empty, so it stays
                            // as it is.
                            strAddrP = strAddrP + strDmy.Substring(strAddrP.Length);
                        }
                        // Quoted as one argument, so the padding spaces and any quotes or
                        // backslashes in the password reach the converter unsplit.
                        arguments = arguments + " " + QuoteArgument(strAddrP);
                    }
                    Process procconv = Process.Start(strFgcCloudConverterDir + @"\" + "FgwCloudConverter.exe", arguments);
                    procconv.WaitForExit();
                    // Success is judged only by the output file existing, not by the converter's
                    // exit code.
                    if (true == File.Exists(strDest))
                    {
                        break;
                    }
                    // With no password involved, a missing output is a conversion failure, and
                    // retrying would not help, so the method stops.
                    if(procfgwchk.ExitCode == 0)
                    {
                        MessageBox.Show("住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」の変換に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    // With a password involved, a missing output is treated as a wrong password.
                    // Clearing strAddrP makes the next pass show the dialog again.
                    MessageBox.Show("パスワードが間違っています。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    strAddrP = "";
                }

                // Replaces the book with the converter's output. Attributes are reset to Normal
                // first, so a read-only flag on the old book does not block the delete.
                if (true == File.Exists(strDest))
                {
                    if (true == File.Exists(strTargetFGAFile))
                    {
                        File.SetAttributes(strTargetFGAFile, FileAttributes.Normal);
                        FgwCloud.FGCFileIOUtil.Delete(strTargetFGAFile);

                    }
                    FgwCloud.FGCFileIOUtil.Copy(strDest, strTargetFGAFile, false);
                    FgwCloud.FGCFileIOUtil.Delete(strDest);
                }

                // cmd.json is removed only on this path; the early returns leave it behind.
                if (File.Exists(strCmdFileName))
                {
                    FgwCloud.FGCFileIOUtil.Delete(strCmdFileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the book into strTargetDirectory and has the converter export its address info
        /// there. Returns null only when the user cancels the password dialog. Otherwise it returns
        /// the expected output path whether or not that file was produced, so callers must check
        /// the file exists. The temporary copy lives in strTargetDirectory, and the finally block
        /// deletes it.
        /// </summary>
        public string F2JExportAddressInfo(string strTargetFGAFile, string strTargetDirectory)
        {
            // Expected export result: the book's base name plus the local record extension, inside
            // strTargetDirectory.
            string strDest = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strTargetFGAFile) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;
            string strFgcCloudConverterDir = Path.GetDirectoryName(Application.ExecutablePath);
            string strTempFGAFile = Path.Combine(strTargetDirectory, Path.GetFileName(strTargetFGAFile));
            try
            {
                // The converter works on a copy, never on the original. The copy is made without
                // overwrite, so it throws if a file with that name already sits in
                // strTargetDirectory.
                FgwCloud.FGCFileIOUtil.Copy(strTargetFGAFile, strTempFGAFile, false);
                
                //パラメータファイルを作成し、ExportAddressInfoのパラメータに与える
                //パラメータはJSON形式
                string strCmdFileName = strTargetDirectory + @"\" + @"cmd.json";
                Encoding utf8n = new UTF8Encoding(false);
                DataContractJsonSerializer jsonSer = new DataContractJsonSerializer(typeof(FgwCloudConverterDataContract.FGCCloudCvtCmdExportData));
                FgwCloudConverterDataContract.FGCCloudCvtCmdExportData jsonCmdData = new FgwCloudConverterDataContract.FGCCloudCvtCmdExportData();
                List<FgwCloudConverterDataContract.FGCCloudCvtCmdExportRecord> lstCmdExpRec = new List<FgwCloudConverterDataContract.FGCCloudCvtCmdExportRecord>();
                // One record with default values is placed in ExportRecord. Together with
                // ExportAddressInfo = "true", this is the whole export command.
                FgwCloudConverterDataContract.FGCCloudCvtCmdExportRecord jsonExprec = new FgwCloudConverterDataContract.FGCCloudCvtCmdExportRecord();

                lstCmdExpRec.Add(jsonExprec);
 
                jsonCmdData.ExportAddressInfo = "true";

                jsonCmdData.ExportRecord = lstCmdExpRec.ToArray();

                StreamWriter writer = new StreamWriter(strCmdFileName, false, utf8n);
                jsonSer.WriteObject(writer.BaseStream, jsonCmdData);
                writer.Close();

                // The checker runs against the temporary copy, the same file the converter will
                // read.
                string arg = "/PASSCHK " + "\"" + strTempFGAFile + "\" " + pdtContainer.PRODUCT_VERSION_FGW.ToString();
                System.Diagnostics.Process procfgwchk = System.Diagnostics.Process.Start(strFgcCloudConverterDir + @"\" + "FgwAddrSysInfoChecker.exe", arg);
                procfgwchk.WaitForExit();
                string arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT + " " + "\"" + strTempFGAFile + "\" " + "\"" + strCmdFileName + "\" " + "\"" + strTargetDirectory + "\"";


                while (true)
                {
                     arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT + " " + "\"" + strTempFGAFile + "\" " + "\"" + strCmdFileName + "\" " + "\"" + strTargetDirectory + "\"";
                    // Unlike J2FUpdateFile, only a positive checker exit code counts as a password
                    // here. Zero and negative codes take the no-password path.
                    if (procfgwchk.ExitCode > 0)
                    {
                        if (strAddrP.Length == 0)
                        {
                            FgwCloud.PasswordEditDlg dlg = new FgwCloud.PasswordEditDlg("この住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」にはパスワードが設定されています。" + Environment.NewLine + "操作を続行するにはパスワードを入力してください。");
                            dlg.StartPosition = FormStartPosition.CenterScreen;

                            if (DialogResult.OK != dlg.ShowDialog())
                            {
                                // Cancel is reported as null, which callers can tell apart from
                                // the path returned on the other outcomes.
                                return null;
                            }
                            strAddrP = "                ";
                            // Same 16-character space padding as in J2FUpdateFile. The padded
                            // value stays in strAddrP for later calls.
                            strAddrP = dlg.strPass + strAddrP.Substring(dlg.strPass.Length);
                        }
                        else
                        {
                            string strDmy = "                ";
                            strAddrP = strAddrP + strDmy.Substring(strAddrP.Length);
                        }
                        arguments = arguments + " " + QuoteArgument(strAddrP);
                    }
                    Process procconv = Process.Start(strFgcCloudConverterDir + @"\" + "FgwCloudConverter.exe", arguments);
                    procconv.WaitForExit();
                    // As in the update path, only the presence of the expected file ends the loop
                    // successfully.
                    if (true == File.Exists(strDest))
                    {
                        break;
                    }
                    // No password involved, so the failure is shown and the still-missing path is
                    // returned.
                    if (procfgwchk.ExitCode <= 0)
                    {
                        MessageBox.Show("住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」の変換に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return strDest;
                    }
                    MessageBox.Show("パスワードが間違っています。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // A wrong password clears the cached value, so the next pass asks again.
                    strAddrP = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Exceptions are shown in a message box, and the path is still returned. The
                // finally block below removes the temporary copy in every case.
                return strDest;
            }
            finally
            {
                if (File.Exists(strTempFGAFile))
                {
                    FgwCloud.FGCFileIOUtil.Delete(strTempFGAFile);
                }
            }
            return strDest;
        }

        /// <summary>
        /// Runs the converter's sync command on a copy of the book, producing "&lt;base
        /// name&gt;_RecInfo.json" in strTargetDirectory. For example, "a.fga" gives
        /// "a_RecInfo.json". Returns "" on cancel; otherwise it returns that path whether or not
        /// the file exists. Exceptions go to lstResMessages instead of a message box, while failure
        /// and wrong-password notices are still shown.
        /// </summary>
        public string F2JExportRecordUpdateDate(string strTargetFGAFile, string strTargetDirectory)
        {
            string strDest = strTargetDirectory + @"\" + Path.GetFileNameWithoutExtension(strTargetFGAFile) + "_RecInfo.json";
            string strFgcCloudConverterDir = Path.GetDirectoryName(Application.ExecutablePath);
            string strTempFGAFile = Path.Combine(strTargetDirectory, Path.GetFileName(strTargetFGAFile));
            try
            {
                // The UTF-8 encoding built on the next line is not used by the rest of this
                // method.
                FgwCloud.FGCFileIOUtil.Copy(strTargetFGAFile, strTempFGAFile, false);
                Encoding utf8n = new UTF8Encoding(false);

                string arg = "/PASSCHK " + "\"" + strTempFGAFile + "\" " + pdtContainer.PRODUCT_VERSION_FGW.ToString();
                System.Diagnostics.Process procfgwchk = System.Diagnostics.Process.Start(strFgcCloudConverterDir + @"\" + "FgwAddrSysInfoChecker.exe", arg);
                procfgwchk.WaitForExit();
                // The sync command takes only the source and the destination, with no command
                // file.
                string arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_SYNC + " " + "\"" + strTempFGAFile + "\" " + "\"" + strDest + "\"";

                while (true)
                {
                    arguments = pdtContainer.FGWCLOUDCONVERTER_COMMAND_SYNC + " " + "\"" + strTempFGAFile + "\" " + "\"" + strDest + "\"";
                    // Only a positive checker exit code leads to the password prompt, as in
                    // F2JExportAddressInfo.
                    if (procfgwchk.ExitCode > 0)
                    {
                        if (strAddrP.Length == 0)
                        {
                            FgwCloud.PasswordEditDlg dlg = new FgwCloud.PasswordEditDlg("この住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」にはパスワードが設定されています。\r\n操作を続行するにはパスワードを入力してください。");
                            dlg.StartPosition = FormStartPosition.CenterScreen;

                            if (DialogResult.OK != dlg.ShowDialog())
                            {
                                // Cancel returns an empty string here, not null as in
                                // F2JExportAddressInfo.
                                return "";
                            }
                            strAddrP = "                ";
                            strAddrP = dlg.strPass + strAddrP.Substring(dlg.strPass.Length);
                        }
                        else
                        {
                            string strDmy = "                ";
                            strAddrP = strAddrP + strDmy.Substring(strAddrP.Length);
                        }

                        arguments = arguments + " " + QuoteArgument(strAddrP);
                    }
                    Process procconv = Process.Start(strFgcCloudConverterDir + @"\" + "FgwCloudConverter.exe", arguments);
                    procconv.WaitForExit();
                    // The loop ends once the _RecInfo.json file exists.
                    if (true == File.Exists(strDest))
                    {
                        break;
                    }
                    if (procfgwchk.ExitCode <= 0)
                    {
                        MessageBox.Show("住所録ファイル「" + Path.GetFileName(strTargetFGAFile) + "」の変換に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return strDest;
                    }
                    MessageBox.Show("パスワードが間違っています。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    strAddrP = "";
                }
            }
            catch (Exception ex)
            {
                // The message is collected for the caller instead of being shown. The finally
                // block still deletes the temporary copy.
                lstResMessages.Add(ex.Message);
                return strDest;
            }
            finally
            {
                if (File.Exists(strTempFGAFile))
                {
                    FgwCloud.FGCFileIOUtil.Delete(strTempFGAFile);
                }
            }
            return strDest;
        }

        /// <summary>
        /// Downloads the server's record list and the record files it calls for, then builds or
        /// updates the cloud address book from them. Returns 0 on success or when there is nothing
        /// to do. It passes through the nonzero codes from FGCApiDownloadFileList and
        /// AsyncDownloadFile, and returns 102 when the book conversion fails or an exception
        /// occurs. The local record list is rewritten only after a successful conversion, so the
        /// baseline for the next comparison moves forward only when the book really changed.
        /// </summary>
        public int CloudAddressDownload(FgwCloud.FGCXmlAddressListReader list, string strFgaFileName, string strToken, string strCloudAddressDirectory, string strTempDirectory)
        {
            int iRet = 0;
            FgwCloud.FGCParamInfo info = new FgwCloud.FGCParamInfo();
            try
            {
                string strLocalAdressFileName = GetAddressRecordListName(list, strFgaFileName, false);
                // The saved local record list lives in special folder 17 for the product version.
                // It is the baseline the next download compares against.
                string strLocalAdressFilePath = FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder(17, pdtContainer.PRODUCT_VERSION_FGW, true) + @"\" + strLocalAdressFileName;
                string strCloudAdressFilePath = strCloudAddressDirectory + @"\" + strFgaFileName;
                // The folder is created if missing, so the final writeFile has somewhere to write.
                if (!Directory.Exists(FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder(17, pdtContainer.PRODUCT_VERSION_FGW, true)))
                {
                    FgwCloud.FGCDirectoryIOUtil.CreateDirectory(FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder(17, pdtContainer.PRODUCT_VERSION_FGW, true));
                }
                // The server list goes to TEMPDIR, not to the record temp folder. Both cleanup
                // blocks delete it by info.strFilePath.
                info.strDirectory = TEMPDIR;
                info.strToken = strToken;
                info.strFileType = "recordlist";
                info.strFileName = strLocalAdressFileName;
                info.strFilePath = TEMPDIR + strLocalAdressFileName;

                iRet = FGCApiDownloadFileList(ref info);
                if (iRet != 0)
                {
                    return iRet;
                }
                // The same downloaded file is read twice. localRecordList is the comparison input,
                // and outRecordList is changed through ref by CompareRecordList and later saved as
                // the new baseline.
                FgwCloud.FGCXmlRecordListReader localRecordList = new FgwCloud.FGCXmlRecordListReader();
                localRecordList.readFile(info.strFilePath);
                FgwCloud.FGCXmlRecordListReader outRecordList = new FgwCloud.FGCXmlRecordListReader();
                outRecordList.readFile(info.strFilePath);

                FgwCloud.FgcUserDataInstruction instruct = new FgwCloud.FgcUserDataInstruction();
                // The earlier local list describes the local book, so it is used only while that
                // book exists; without the book every record is downloaded.
                if (File.Exists(strLocalAdressFilePath) && File.Exists(strCloudAdressFilePath))
                {
                    FgwCloud.FGCXmlRecordListReader beforeLocalRecordList = new FgwCloud.FGCXmlRecordListReader();
                    beforeLocalRecordList.readFile(strLocalAdressFilePath);

                    // Compares the saved list with the server list. The saved list is passed both
                    // as the first and as the third argument.
                    instruct = FgwCloud.FgcXmlAnalyzer.CompareRecordList(beforeLocalRecordList.ofcmRecordList, localRecordList.ofcmRecordList, beforeLocalRecordList.ofcmRecordList, ref outRecordList);
                    if (instruct == null)
                    {
                        // A null result ends the method with iRet, which is 0 here, so nothing is
                        // downloaded or converted.
                        return iRet;
                    }
                    // The book's own address-info record, named by the first list attribute's base
                    // file name with the server extension, is always queued for download in the
                    // update case.
                    instruct.strServerFileDownload.Add(Path.GetFileNameWithoutExtension(beforeLocalRecordList.ofcmRecordList.RecordListAttribute[0].baseAddrFileName) + pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER);
                }
                else
                {
                    //New file
                    instruct.strServerFileNewDownload = FgwCloud.FgcXmlAnalyzer.GetAllRecordFile(localRecordList.ofcmRecordList, pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER);
                    // Deleting a stale book makes the later existence check choose J2FCreateFile,
                    // which rebuilds the book from every downloaded record.
                    if (File.Exists(strCloudAdressFilePath))
                    {
                        FgwCloud.FGCFileIOUtil.Delete(strCloudAdressFilePath);
                    }
                }

                // Nothing to fetch ends with 0. The local list is not rewritten, and the finally
                // block deletes the downloaded list.
                if (instruct.strServerFileDownload.Count == 0 && instruct.strServerFileNewDownload.Count == 0)
                {
                    return 0;
                }
                List<FgwCloud.FGCParamInfo> listParamForDL = new List<FgwCloud.FGCParamInfo>();
                foreach (string strFile in instruct.strServerFileDownload)
                {
                    // Names that are empty, rooted, or would resolve outside strTempDirectory are
                    // skipped, not downloaded.
                    if (!IsPathInDirectory(strTempDirectory, strFile))
                    {
                        continue;
                    }
                    FgwCloud.FGCParamInfo para = new FgwCloud.FGCParamInfo();
                    para.strToken = strToken;
                    para.strFileType = "record";
                    para.strDirectory = strTempDirectory;
                    para.strFileName = strFile;
                    para.strFilePath = strTempDirectory + @"\" + strFile;
                    listParamForDL.Add(para);

                    // Downloads are sent in batches of ASYNC_LIMIT, and the remainder is flushed
                    // after the loop. A failed batch ends the download.
                    if (listParamForDL.Count == pdtContainer.ASYNC_LIMIT)
                    {
                        iRet = AsyncDownloadFile(listParamForDL.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
                        if (iRet != 0)
                        {
                            return iRet;
                        }
                        // Emptying the list after each flush lets the next batch start fresh. For
                        // example, with ASYNC_LIMIT 10 and 23 files, two batches of 10 go inside
                        // the loop and the last 3 go after it.
                        listParamForDL.RemoveRange(0, listParamForDL.Count);
                    }
                }
                if (listParamForDL.Count > 0)
                {
                    iRet = AsyncDownloadFile(listParamForDL.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
                    if (iRet != 0)
                    {
                        return iRet;
                    }
                    listParamForDL.RemoveRange(0, listParamForDL.Count);
                }

                // New downloads reuse the already emptied batch list, with the same batching and
                // stop-on-failure rule.
                foreach (string strFile in instruct.strServerFileNewDownload)
                {
                    if (!IsPathInDirectory(strTempDirectory, strFile))
                    {
                        continue;
                    }
                    FgwCloud.FGCParamInfo para = new FgwCloud.FGCParamInfo();
                    para.strToken = strToken;
                    para.strFileType = "record";
                    para.strDirectory = strTempDirectory;
                    para.strFileName = strFile;
                    para.strFilePath = strTempDirectory + @"\" + strFile;
                    listParamForDL.Add(para);

                    if (listParamForDL.Count == pdtContainer.ASYNC_LIMIT)
                    {
                        iRet = AsyncDownloadFile(listParamForDL.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
                        if (iRet != 0)
                        {
                            return iRet;
                        }
                        listParamForDL.RemoveRange(0, listParamForDL.Count);
                    }
                }
                if (listParamForDL.Count > 0)
                {
                    iRet = AsyncDownloadFile(listParamForDL.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
                    if (iRet != 0)
                    {
                        return iRet;
                    }
                    listParamForDL.RemoveRange(0, listParamForDL.Count);
                }

                Boolean bResult = false;
                // Corrects the address-info file in the temp folder against the compared list
                // before conversion. Its name is the cloud book's base name with the local
                // extension.
                CorrectAddressInfo(Path.Combine(strTempDirectory, Path.GetFileNameWithoutExtension(strCloudAdressFilePath) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL), outRecordList);
                if (!File.Exists(strCloudAdressFilePath))
                {
                    // No book yet, either first download or deleted above, so it is built from the
                    // temp folder's records.
                    bResult = J2FCreateFile(strTempDirectory, strCloudAdressFilePath);
                }
                else
                {
                    // New downloads become added records and changed downloads become updated
                    // records. The local-delete list must hold integer IDs, as J2FUpdateFile
                    // parses each with Int32.Parse.
                    bResult = J2FUpdateFile(instruct.strServerFileNewDownload, instruct.strServerFileDownload, instruct.strLocalFileDelete, strTempDirectory, strCloudAdressFilePath);
                }

                // The temp folder is cleared before the result is checked, so the files are
                // removed on failure too. The finally block repeats this for the early-return
                // paths.
                if (Directory.Exists(strTempDirectory))
                {
                    foreach (string info2 in Directory.GetFiles(strTempDirectory))
                    {
                        File.SetAttributes(info2, FileAttributes.Normal);
                        FgwCloud.FGCFileIOUtil.Delete(info2);
                    }
                    FgwCloud.FGCDirectoryIOUtil.Delete(strTempDirectory, true);
                }
                if (bResult == false)
                {
                    // 102 is the same code the catch block returns for exceptions.
                    return 102;
                }

                if (File.Exists(strLocalAdressFilePath))
                {
                    File.SetAttributes(strLocalAdressFilePath, FileAttributes.Normal);
                    FgwCloud.FGCFileIOUtil.Delete(strLocalAdressFilePath);
                }
                // outRecordList, not the raw server list, becomes the saved baseline for the next
                // call.
                outRecordList.writeFile(strLocalAdressFilePath);

                if (File.Exists(info.strFilePath))
                {
                    File.SetAttributes(info.strFilePath, FileAttributes.Normal);
                    FgwCloud.FGCFileIOUtil.Delete(info.strFilePath);
                }
            }
            catch (Exception ex)
            {
                lstResMessages.Add(ex.Message);
                return 102;
            }
            finally
            {
                // Runs on every exit, including the early returns after failed downloads, so
                // neither TEMPDIR's list file nor the record temp folder is left behind.
                if (File.Exists(info.strFilePath))
                {
                    File.SetAttributes(info.strFilePath, FileAttributes.Normal);
                    FgwCloud.FGCFileIOUtil.Delete(info.strFilePath);
                }
                if (Directory.Exists(strTempDirectory))
                {
                    foreach (string info2 in Directory.GetFiles(strTempDirectory))
                    {
                        File.SetAttributes(info2, FileAttributes.Normal);
                        FgwCloud.FGCFileIOUtil.Delete(info2);
                    }
                    FgwCloud.FGCDirectoryIOUtil.Delete(strTempDirectory, true);
                }
            }

            return iRet;
        }

        /// <summary>
        /// Refreshes the ranked layout folder from a usage-info response. Nothing happens unless
        /// the folder exists and at least one listed file is missing from it. In that case every
        /// other file in the folder is deleted, FgwStdL.idx is rewritten in rank order, and all
        /// listed files are downloaded again as "slayout". Returns 0, the first failing batch code,
        /// or 102 on an exception.
        /// </summary>
        public int SyncRankingGroup(FgwCloudDataContractX.FGCResponseDataFGGetUseInfo response, FgwCloud.FGCParamInfo fgcInfo)
        {
            int iRet = 0;
            List<FgwCloud.FGCParamInfo> lstParameters = new List<FgwCloud.FGCParamInfo>();
            Boolean bAdd = false;
            // A missing folder leaves bAdd false, so the method returns 0 without creating or
            // downloading anything.
            if (Directory.Exists(fgcInfo.strDirectory))
            {
                foreach (FgwCloudDataContractX.FGCSubDataResponseGetUseInfo data in response.result)
                {
                    // The scan stops at the first missing file. If every listed file is present,
                    // nothing is rewritten, even if the ranks changed.
                    if(File.Exists(fgcInfo.strDirectory + @"\" + data.filename))
                    {
                        continue;
                    }
                    bAdd = true;
                    break;
                }
            }

            try
            {
                if (bAdd)
                {
                    // "Unicode" is UTF-16 little-endian, so FgwStdL.idx is written in that
                    // encoding.
                    Encoding enc = Encoding.GetEncoding("Unicode");
                    StreamWriter sw = new StreamWriter(fgcInfo.strDirectory + "\\FgwStdL.idx", false, enc);

                    // The index file is skipped by name because the writer above already holds it
                    // open. Every other file in the folder is removed.
                    foreach (string s in Directory.GetFiles(fgcInfo.strDirectory))
                    {
                        if (Path.GetFileName(s) != "FgwStdL.idx")
                        {
                            File.SetAttributes(s, FileAttributes.Normal);
                            FgwCloud.FGCFileIOUtil.Delete(s);
                        }
                    }
                    // Ranks 1 through N are written in order, where N is the result count. Each
                    // rank takes the first entry carrying it. For example, entries {a: rank 2, b:
                    // rank 1} give the lines "0,b" then "0,a". Entries with a rank outside 1..N,
                    // and second entries with a repeated rank, get no line.
                    for (int i = 1; i < response.result.Length+1; i++)
                    {
                        foreach (FgwCloudDataContractX.FGCSubDataResponseGetUseInfo data in response.result)
                        {
                            if (data.rank == i)
                            {
                                sw.WriteLine("0" + "," + data.filename);
                                break;
                            }
                        }
                    }
                    sw.Close();

                    //ダウンロード
                    foreach (FgwCloudDataContractX.FGCSubDataResponseGetUseInfo data in response.result)
                    {
                        // Every listed file is fetched, not only the missing ones, because the
                        // folder was just emptied.
                        if (!IsPathInDirectory(fgcInfo.strDirectory, data.filename))
                        {
                            continue;
                        }
                        FgwCloud.FGCParamInfo info = new FgwCloud.FGCParamInfo();
                        info.strToken = fgcInfo.strToken;
                        info.strFileType = "slayout";
                        info.strDirectory = fgcInfo.strDirectory;
                        info.strFileName = data.filename;
                        info.strFilePath = info.strDirectory + @"\" + data.filename;
                        lstParameters.Add(info);

                        if (lstParameters.Count == pdtContainer.ASYNC_LIMIT)
                        {
                            iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                            // The batch list is cleared before the result is checked. A failed
                            // batch returns at once, and the remaining files are not requested.
                            lstParameters.Clear();
                            if (iRet != 0)
                            {
                                return iRet;
                            }
                        }
                    }

                    if (lstParameters.Count > 0)
                    {
                        iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                        lstParameters.Clear();
                        if (iRet != 0)
                        {
                            return iRet;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                lstResMessages.Add(ex.Message);
                return 102;
            }

            return iRet;
        }

        /// <summary>
        /// Syncs one shared-content folder (layouts, backgrounds or illustrations) with the server
        /// list described by infoList. The value passed in strFileListName is replaced by the index
        /// name for the chosen type, and only the token is read from fgcInfo. Returns 0, the first
        /// nonzero download code, or 102 on an exception, with its message added to lstResMessages.
        /// </summary>
        public int SyncSystemContentsGroup(FgwCloud.FGCParamInfo infoList, string strFileListName, string strTargetDirectory, string strLocalFileList, ref FgwCloud.FGCParamInfo fgcInfo)
        {
            int iRet = 0;
            List<FgwCloud.FGCParamInfo> lstParameters = new List<FgwCloud.FGCParamInfo>();
            try
            {
                string strType;
                FgwCloud.FgcContentsInstruction inst = new FgwCloud.FgcContentsInstruction();
                // The installed list file, under the registry "Path" value plus FgwData\FileList,
                // is the comparison baseline when no local list exists yet.
                string strPackageName = FgwCloud.FGCRegistryUtil.GetRegValueString("", "Path", pdtContainer.PRODUCT_VERSION_FGW, true, "") + @"FgwData\FileList\" + infoList.strFileName;

                //共通夢設計図一覧情報取得
                if (infoList.strFileType == "slayoutlist")
                {
                    FgwCloud.FGCXmlSLayoutListReader sLayoutReader = new FgwCloud.FGCXmlSLayoutListReader();
                    // "slayoutlist" selects the layout branch. Every other type goes to the image
                    // branch below.
                    infoList.strFileType = "slayoutlist";
                    strFileListName = "FgwStdL.idx";
                    strType = "slayout";

                    bool bLocalSLayoutList = System.IO.File.Exists(strLocalFileList);
                    if (bLocalSLayoutList)
                    {
                        FgwCloud.FGCXmlSLayoutListReader localSLayoutList = new FgwCloud.FGCXmlSLayoutListReader();
                        localSLayoutList.readFile(strLocalFileList);
                        // The local list's update time becomes dtSyncTime for the list request. It
                        // must match "yyyy-MM-dd HH:mm:ss:fff", with a colon before the
                        // milliseconds; otherwise ParseExact throws and the method returns 102.
                        infoList.dtSyncTime = System.DateTime.ParseExact(localSLayoutList.ofcmSLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                    }
                    iRet = FGCApiDownloadFileList(ref infoList);
                    if (iRet != 0)
                    {
                        return iRet;
                    }
                    FgwCloud.FGCXmlSLayoutListReader tmpSLayoutList = new FgwCloud.FGCXmlSLayoutListReader();
                    // When the download left no file at infoList.strFilePath, the local list
                    // stands in as the new list.
                    if (System.IO.File.Exists(infoList.strFilePath))
                    {
                        tmpSLayoutList.readFile(infoList.strFilePath);
                    }
                    else
                    {
                        tmpSLayoutList.readFile(strLocalFileList);
                    }

                    // Baseline order: the local list, then the installed list, then the downloaded
                    // list itself.
                    if (bLocalSLayoutList)
                    {
                        sLayoutReader.readFile(strLocalFileList);
                    }
                    else
                    {
                        if (System.IO.File.Exists(strPackageName))
                        {
                            sLayoutReader.readFile(strPackageName);
                        }
                        else
                        {
                            sLayoutReader.readFile(infoList.strFilePath);
                        }
                    }
                    inst = FgwCloud.FgcXmlAnalyzer.CompareSLayoutFileList(sLayoutReader.ofcmSLayoutList, tmpSLayoutList.ofcmSLayoutList);
                    if (inst == null)
                    {
                        // A null comparison result returns 0 before the index is written or any
                        // file is touched.
                        return iRet;
                    }
                    // The index is written from the new list before the files are deleted or
                    // downloaded.
                    FgwCloud.FgcXmlAnalyzer.CreateSLayoutIndexFile(tmpSLayoutList.ofcmSLayoutList, strTargetDirectory + @"\" + strFileListName);
                }
                //共通背景一覧情報取得
                //共通イラスト一覧情報取得
                else
                {
                    if ("sbackgroundlist" == infoList.strFileType)
                    {
                        // "sbackgroundlist" maps to FgwStdB.idx and "sbackground" downloads.
                        infoList.strFileType = "sbackgroundlist";
                        strFileListName = "FgwStdB.idx";
                        strType = "sbackground";

                    }
                    else
                    {
                        // Any type other than "slayoutlist" or "sbackgroundlist" is treated as
                        // illustrations, and infoList.strFileType is rewritten to "sillustlist".
                        infoList.strFileType = "sillustlist";
                        strFileListName = "FgwStdI.idx";
                        strType = "sillust";
                    }

                    bool bLocalSImageList = System.IO.File.Exists(strLocalFileList);
                    if (bLocalSImageList)
                    {
                        FgwCloud.FGCXmlSImageListReader localSImageList = new FgwCloud.FGCXmlSImageListReader();
                        localSImageList.readFile(strLocalFileList);
                        // Same timestamp format and failure rule as in the layout branch.
                        infoList.dtSyncTime = System.DateTime.ParseExact(localSImageList.ofcmSImageList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                    }
                    iRet = FGCApiDownloadFileList(ref infoList);
                    if (iRet != 0)
                    {
                        return iRet;
                    }

                    FgwCloud.FGCXmlSImageListReader tmpSImageList = new FgwCloud.FGCXmlSImageListReader();
                    FgwCloud.FGCXmlSImageListReader tmpCloudSImageList = new FgwCloud.FGCXmlSImageListReader();
                    if (System.IO.File.Exists(infoList.strFilePath))
                    {
                        tmpSImageList.readFile(infoList.strFilePath);
                    }
                    else
                    {
                        tmpSImageList.readFile(strLocalFileList);
                    }
                    if (bLocalSImageList)
                    {
                        tmpCloudSImageList.readFile(strLocalFileList);
                    }
                    else
                    {
                        if (System.IO.File.Exists(strPackageName))
                        {
                            tmpCloudSImageList.readFile(strPackageName);
                        }
                        else
                        {
                            tmpCloudSImageList.readFile(infoList.strFilePath);
                        }
                    }

                    // Baseline first, new list second, the same argument order as
                    // CompareSLayoutFileList above.
                    inst = FgwCloud.FgcXmlAnalyzer.CompareSImageFileList(tmpCloudSImageList.ofcmSImageList, tmpSImageList.ofcmSImageList);
                    if (inst == null)
                    {
                        return iRet;
                    }
                    FgwCloud.FgcXmlAnalyzer.CreateSImageIndexFile(tmpSImageList.ofcmSImageList, strTargetDirectory + @"\" + strFileListName);
                }

                //削除
                foreach (string strLocal in inst.lstDelete)
                {
                    // Names escaping strTargetDirectory are skipped, so a delete never reaches
                    // outside it.
                    if (!IsPathInDirectory(strTargetDirectory, strLocal))
                    {
                        continue;
                    }
                    string strFilePath = strTargetDirectory + @"\" + strLocal;
                    if (File.Exists(strFilePath))
                    {
                        File.SetAttributes(strFilePath, FileAttributes.Normal);
                        FgwCloud.FGCFileIOUtil.Delete(strFilePath);
                        // The companion file, named by appending ".fgt" to the full name, is
                        // removed only when the main file existed. For example, "x.png" also
                        // removes "x.png.fgt".
                        strFilePath += ".fgt";
                        if (File.Exists(strFilePath))
                        {
                            File.SetAttributes(strFilePath, FileAttributes.Normal);
                            FgwCloud.FGCFileIOUtil.Delete(strFilePath);
                        }
                    }
                }

                //ダウンロード
                foreach (string strFile in inst.lstDownload)
                {
                    if (!IsPathInDirectory(strTargetDirectory, strFile))
                    {
                        continue;
                    }
                    FgwCloud.FGCParamInfo info = new FgwCloud.FGCParamInfo();
                    info.strToken = fgcInfo.strToken;
                    info.strFileType = strType;
                    info.strDirectory = strTargetDirectory;
                    info.strFileName = strFile;
                    info.strFilePath = strTargetDirectory + @"\" + strFile;
                    lstParameters.Add(info);

                    if (lstParameters.Count == pdtContainer.ASYNC_LIMIT)
                    {
                        iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                        // The batch list is emptied before the result is checked, and a failed
                        // batch ends the sync. The last downloaded list is then not saved, so its
                        // entries are compared again on the next call.
                        lstParameters.RemoveRange(0, lstParameters.Count);
                        if (iRet != 0)
                        {
                            return iRet;
                        }
                    }
                }

                if (lstParameters.Count > 0)
                {
                    iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                    lstParameters.RemoveRange(0, lstParameters.Count);
                    if (iRet != 0)
                    {
                        return iRet;
                    }
                }

                //何もしない
                foreach (string strFile in inst.lstDoNothing)
                {
                    // Entries the comparison left unchanged are still fetched when their file is
                    // missing locally, which restores deleted content.
                    if (IsPathInDirectory(strTargetDirectory, strFile) && !File.Exists(strTargetDirectory + @"\" + strFile))
                    {
                        FgwCloud.FGCParamInfo info = new FgwCloud.FGCParamInfo();
                        info.strToken = fgcInfo.strToken;
                        info.strFileType = strType;
                        info.strDirectory = strTargetDirectory;
                        info.strFileName = strFile;
                        info.strFilePath = strTargetDirectory + @"\" + strFile;
                        lstParameters.Add(info);

                        if (lstParameters.Count == pdtContainer.ASYNC_LIMIT)
                        {
                            iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                            lstParameters.RemoveRange(0, lstParameters.Count);
                            if (iRet != 0)
                            {
                                return iRet;
                            }
                        }
                    }
                }

                if (lstParameters.Count > 0)
                {
                    iRet = AsyncDownloadFile(lstParameters.ToArray(), DOWNLOADMODE_BINARYFILE);
                    lstParameters.RemoveRange(0, lstParameters.Count);
                    if (iRet != 0)
                    {
                        return iRet;
                    }
                }


                // Promoting the downloaded list to the local list gives the next call its baseline
                // and dtSyncTime. This happens only when a list was actually downloaded.
                if (File.Exists(infoList.strFilePath))
                {
                    if (File.Exists(strLocalFileList))
                    {
                        FgwCloud.FGCFileIOUtil.Delete(strLocalFileList);
                    }
                    FgwCloud.FGCFileIOUtil.Copy(infoList.strFilePath, strLocalFileList, false);
                    FgwCloud.FGCFileIOUtil.Delete(infoList.strFilePath);
                }
            }
            catch (Exception ex)
            {
                lstResMessages.Add(ex.Message);
                return 102;
            }
            return iRet;
        }

        //ファイル名がディレクトリ内に収まるか確認する
        private static bool IsPathInDirectory(string strDirectory, string strFileName)
        {
            // Empty or absolute names are rejected before any path is built.
            if (string.IsNullOrEmpty(strFileName) || Path.IsPathRooted(strFileName))
            {
                return false;
            }
            // The trailing separator keeps a sibling such as "C:\T2" from passing as inside
            // "C:\T". With "C:\T", "a\b.dat" resolves to "C:\T\a\b.dat" and passes, while
            // "..\x.dat" resolves to "C:\x.dat" and fails.
            string strBase = Path.GetFullPath(strDirectory + @"\");
            string strFull = Path.GetFullPath(strDirectory + @"\" + strFileName);
            // Case is ignored, matching Windows file names.
            return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
        }

        //コマンドライン引数として安全に引用符で囲む
        private static string QuoteArgument(string strArg)
        {
            // Follows the usual Windows command-line parsing rules. Backslashes are counted and
            // written out only when the next character is known.
            StringBuilder sb = new StringBuilder("\"");
            int iBackslash = 0;
            foreach (char c in strArg)
            {
                if (c == '\\')
                {
                    iBackslash++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before a quote are doubled, and one more escapes the quote
                    // itself. For example, a\"b becomes a\\\"b inside the quotes.
                    sb.Append('\\', iBackslash * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    // Backslashes not followed by a quote are copied as they are.
                    sb.Append('\\', iBackslash);
                    sb.Append(c);
                }
                iBackslash = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped. For example,
            // c:\ becomes "c:\\".
            sb.Append('\\', iBackslash * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
