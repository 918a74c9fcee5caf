using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fglockfile.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGLockFile
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// - cvt_address_data / 【FGWクラウド】変換指示ファイル(編集データ)
        /// - target_export_data / 【FGWクラウド】抜粋指示ファイル
        /// </summary>
        [DataMemberAttribute()]
        public string filetype { get; set; }

        /// <summary>
        /// 対象ファイルファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string filename { get; set; }

        /// <summary>
        /// 操作日
        /// - FGCRequestDataFGGetTimeAPIで得られたclientday（タイムゾーン補正後の端末日付)を指定する必要がある
        /// </summary>
		[DataMemberAttribute()]
        public string lockday { get; set; }

        /// <summary>
        /// 操作時刻
        /// - FGCRequestDataFGGetTimeAPIで得られたdetailtime（タイムゾーン補正後の端末時刻）を指定する必要がある
        /// </summary>
		[DataMemberAttribute()]
        public string locktime { get; set; }

    }
}
