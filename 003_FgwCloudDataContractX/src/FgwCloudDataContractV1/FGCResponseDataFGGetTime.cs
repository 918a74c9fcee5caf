using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// FGCRequestDataFGGetTime REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGGetTime
    {
        /// <summary>
        /// 実行日
        /// </summary>
		[DataMemberAttribute()]
        public string day { get; set; }

        /// <summary>
        /// 実行時刻
        /// </summary>
		[DataMemberAttribute()]
        public string Time { get; set; }

        /// <summary>
        /// 処理状態
        /// </summary>
		[DataMemberAttribute()]
        public int Status { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
		[DataMemberAttribute()]
        public string Message { get; set; }
    }
}
