using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGLockFile REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGLockFile
    {
        /// <summary>
        /// 取得できた場合　GMT+98:98:98　現在のロック日時
        /// 取得できなかった場合　空文字
        /// FGCRequestDataFGGetTimeAPIで得られたclientday（タイムゾーン補正後の端末日付)を使用すればよい
        /// </summary>
		[DataMemberAttribute()]
        public string lockedday { get; set; }

        /// <summary>
        /// 取得できた場合　GMT+98:98:98　現在のロック時刻
        /// 取得できなかった場合　空文字
        /// FGCRequestDataFGGetTimeAPIで得られたdetailtime（タイムゾーン補正後の端末時刻）を使用すればよい
        /// </summary>
		[DataMemberAttribute()]
        public string lockedtime { get; set; }

        /// <summary>
        /// ロック時間（分）
        /// </summary>
		[DataMemberAttribute()]
        public int timeout { get; set; }

        /// <summary>
        /// 処理状態
        /// </summary>
		[DataMemberAttribute()]
        public int status { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
		[DataMemberAttribute()]
        public string message { get; set; }
    }
}
