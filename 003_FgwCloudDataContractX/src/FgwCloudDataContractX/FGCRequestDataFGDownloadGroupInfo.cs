using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGDownloadGroupInfo REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGDownloadGroupInfo
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// Winドライバー指定ﾌｧｲﾙ
        /// - out_printer
        /// - out_printer_ticketx
        /// 住所録ﾃﾞｰﾀ指定ﾌｧｲﾙ
        /// - out_addressbook
        /// - out_ext_dialupitemv4
        /// - out_ext_webdataex
        /// - out_ext_ldaprule
        /// </summary>
		[DataMemberAttribute()]
        public string filetype { get; set; }

        /// <summary>
        /// 処理実行日
        /// - FGCRequestDataFGGetTimeAPIで得られたclientday（タイムゾーン補正後の端末日付)を指定する必要がある
        /// </summary>
		[DataMemberAttribute()]
        public string syncday { get; set; }

        /// <summary>
        /// 処理実行時刻
        /// - FGCRequestDataFGGetTimeAPIで得られたdetailtime（タイムゾーン補正後の端末時刻）を指定する必要がある
        /// </summary>
		[DataMemberAttribute()]
        public string synctime { get; set; }

    }
}
