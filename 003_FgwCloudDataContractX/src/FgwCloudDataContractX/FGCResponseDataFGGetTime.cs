using System.Runtime.Serialization;

namespace FgwCloudDataContractX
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
        public string time { get; set; }

		/// <summary>
		/// 時分秒 (99:99:99 + タイムゾーン補正)
		/// </summary>
		[DataMemberAttribute()]
		public string detailtime { get; set; }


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
