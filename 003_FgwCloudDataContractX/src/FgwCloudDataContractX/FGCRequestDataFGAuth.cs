using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgauth.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGAuth
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
		[DataMemberAttribute()]
        public string mail { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
		[DataMemberAttribute()]
        public string password { get; set; }

		/// <summary>
		/// プラットフォーム
		/// </summary>
		[DataMemberAttribute()]
		public string platform { get; set; }

		/// <summary>
		/// プログラムバージョン
		/// </summary>
		[DataMemberAttribute()]
		public int productversion { get; set; }

		/// <summary>
		/// エディション
		/// </summary>
		[DataMemberAttribute()]
		public int edition { get; set; }
	}
}
