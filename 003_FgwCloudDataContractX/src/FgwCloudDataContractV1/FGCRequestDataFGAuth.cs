using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// fgauth.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGAuth
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
		[DataMemberAttribute()]
        public string Mail { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
		[DataMemberAttribute()]
        public string Passeord { get; set; }

		/// <summary>
		/// プラットフォーム
		/// </summary>
		[DataMemberAttribute()]
		public string Platform { get; set; }

		/// <summary>
		/// プログラムバージョン
		/// </summary>
		[DataMemberAttribute()]
		public int ProductVersion { get; set; }

		/// <summary>
		/// エディション
		/// </summary>
		[DataMemberAttribute()]
		public int Edition { get; set; }
	}
}
