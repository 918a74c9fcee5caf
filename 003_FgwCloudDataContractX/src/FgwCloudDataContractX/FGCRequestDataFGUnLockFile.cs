using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgunlockfile.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGUnLockFile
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
        /// 強制ロック解除フラグ
        /// - 0 / 他ユーザーによるロックの解除しません(ロックされたファイルの解除はロックチェック以外失敗します)
        /// - 1 / 他ユーザーによるロックを強制的に解除します
        /// </summary>
        [DataMemberAttribute()]
        public int forcibly { get; set; }

    }
}
