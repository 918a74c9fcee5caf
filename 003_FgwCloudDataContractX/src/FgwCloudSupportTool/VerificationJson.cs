/*
 * Holds the package tree that FgcSupportTool.CreateVerificationPackage fills and writes it to disk
 * as JSON, using one DataContractJsonSerializer built for FGCVerificationPackages.
 */
using System.Runtime.Serialization.Json;
using System.IO;
using System.Windows.Forms;
using FgwCloud;
using FgwCloudSupportToolDataContract;
using System.Diagnostics.Eventing.Reader;

namespace FgwCloudSupportTool
{
    /// <summary>
    /// 検証情報ファイル作成クラス
    /// </summary>
    public class VerificationJson
    {
        private DataContractJsonSerializer si = new DataContractJsonSerializer(typeof(FGCVerificationPackages));
        public FGCVerificationPackages pkgs = new FGCVerificationPackages();

        public VerificationJson()
        {

        }

        /// <summary>
        /// ファイル作成処理
        /// </summary>
        public void WriteFile(string strTargetFileName)
        {
            try
            {
                //同名のファイルが存在した場合の削除処理からの処理
                if (File.Exists(strTargetFileName))
                {
                    // Attributes are reset first so that a read-only file can still be deleted
                    // before the new one is created.
                    File.SetAttributes(strTargetFileName, FileAttributes.Normal);
                    FGCFileIOUtil.Delete(strTargetFileName);
                }

                    //ファイル作成
                    FileStream fs = new FileStream(strTargetFileName, FileMode.Create);


                    // If serialization throws after the file was created, the file is closed but
                    // left in place, and the catch below reports the failure.
                    try
                    {
                        //シリアライズ
                        si.WriteObject(fs, pkgs);
                    }
                    finally
                    {
                        //ファイルクローズ
                        fs.Close();
                    }
                }
            catch
            {
                // Every failure ends in this message box; nothing is rethrown or returned, so
                // callers cannot tell whether the file was written.
                MessageBox.Show("ファイルの作成に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

    }
}
