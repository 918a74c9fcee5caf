using System.Runtime.Serialization;

namespace FgwCloudConverterDataContract
{
    /// <summary>
    /// 抜粋指示ファイル
    /// 抜粋対象アドレス情報指示ファイル(Json)管理用
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdExportData
    {
        /// <summary>
        /// 抜粋対象アドレス情報 ファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string ExportAddressInfo { get; set; }

        /// <summary>
        /// 抜粋対象アドレス情報
        /// </summary>
		[DataMemberAttribute()]
        public FGCCloudCvtCmdExportRecord[] ExportRecord { get; set; }
    }

    /// <summary>
    /// 抜粋対象アドレス情報
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdExportRecord
    {
        /// <summary>
        /// 抜粋対象アドレス12桁ID
        /// </summary>
        [DataMemberAttribute()]
        public int ID { get; set; }
    }
}
