using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fggetinfo.cgi REST(application/json)リクエストデータ
    /// 取得統計情報
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGGetUseInfo
    {
        /// <summary>
        /// 種別
        /// - document / ユーザー文書
        /// - addresslist / 住所録一覧
        /// </summary>
		[DataMemberAttribute()]
        public string type { get; set; }

        /// <summary>
        /// 取得する数
        /// </summary>
		[DataMemberAttribute()]
        public string number { get; set; }

        /// <summary>
        /// プラットフォーム
        /// </summary>
		[DataMemberAttribute()]
        public string platform { get; set; }

        /// <summary>
        /// バージョン
        /// </summary>
		[DataMemberAttribute()]
        public int productversion { get; set; }
    }

    /// <summary>
    /// FGCRequestDataFGGetUseInfo REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGGetUseInfo
    {
        /// <summary>
        /// 応答結果配列
        /// </summary>
		[DataMemberAttribute()]
        public FGCSubDataResponseGetUseInfo[] result { get; set; }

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

    /// <summary>
    /// FGCResponseDataFGGetUseInfo リスト要素
    /// </summary>
    [DataContractAttribute()]
    public class FGCSubDataResponseGetUseInfo
    {
        /// <summary>
        /// 順位
        /// </summary>
		[DataMemberAttribute()]
        public int rank { get; set; }

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string filename { get; set; }
    }
}
