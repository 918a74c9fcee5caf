using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgdlfilelist.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGUpdateFileList
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// -cvt_address_data / 【FGWクラウド】変換指示ファイル(編集データ)
        /// -cvt_export_data / 【FGWクラウド】抜粋指示ファイル
        /// </summary>
		[DataMemberAttribute()]
        public string listtype { get; set; }

        /// <summary>
        /// 対象ファイルリストデータ
        /// base64化された状態で設定される
        /// </summary>
		[DataMemberAttribute()]
        public string filedata { get; set; }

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
