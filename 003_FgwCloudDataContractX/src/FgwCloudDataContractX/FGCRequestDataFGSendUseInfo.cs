using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgsendinfo.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGSendUseInfo
    {
        /// <summary>
        /// クライアントPC上のファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string filename { get; set; }

        /// <summary>
        /// 使用者固有コード
        /// </summary>
		[DataMemberAttribute()]
        public string uniquecode { get; set; }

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

        /// <summary>
        /// エディション
        /// </summary>
		[DataMemberAttribute()]
        public int edition { get; set; }

        /// <summary>
        /// 出力形式
        /// - 0:変更指示ファイル(JSON形式)
        /// - 1:変更指示ファイル(CSV形式)
        /// - 2:変更指示ファイル(ZIP形式)
        /// - 3:作成データ
        /// - 4:住所印刷データ
        /// - 5:スキャナー取込住所印刷データ
        /// - 6:詳細分析用変更指示ファイル(JSON形式)
        /// - 7:詳細分析用変更指示ファイル(CSV形式)
        /// - 8:詳細分析用変更指示ファイル(ZIP形式)
        /// </summary>
		[DataMemberAttribute()]
        public int outputtype { get; set; }

        /// <summary>
        /// シート数
        /// </summary>
		[DataMemberAttribute()]
        public int sheetcount { get; set; }

        /// <summary>
        /// クライアント日
        /// </summary>
		[DataMemberAttribute()]
        public string day { get; set; }

        /// <summary>
        /// クライアント時刻
        /// </summary>
		[DataMemberAttribute()]
        public string time { get; set; }

        /// <summary>
        /// クライアントデバイス名
        /// </summary>
		[DataMemberAttribute()]
        public string devicename { get; set; }

        /// <summary>
        /// 予備
        /// </summary>
		[DataMemberAttribute()]
        public string extendeddata { get; set; }
    }
}
