using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgdelfile.cgi 削除ファイルリストパラメータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCSubDataRequestFileDEL
    {
        /// <summary>
        /// 識別子
        /// - ファイルリストのファイル種別が"target_export_data"、ファイル種別リストの縮小文書間隔設定項目値が”カスタム文書(cv1, cv2)”でcv1を選択の場合　id
        /// - 上記以外の場合　0
        /// </summary>
		[DataMemberAttribute()]
        public int index { get; set; }

        /// <summary>
        /// ファイル種別
        /// - cvt_user_document / 【Winアドオン】ユーザー文書ファイル
        /// - cvt_user_docbackup / 【Winアドオン】ユーザー文書バック
        /// - target_user_docbackup / 【Winアドオン】スキャナー取込ユーザー文書ファイル
        /// - target_user_docbackup / 【Winアドオン】スキャナー取込ユーザー文書バック
        /// - cvt_settings / 【Winアドオン】設定
        /// - cvt_output_data / 【Winアドオン】住所印刷データ
        /// - cvt_output_backup / 【Winアドオン】住所印刷データバック
        /// - target_output_data / 【Winアドオン】スキャナー取込住所印刷データ
        /// - target_output_data / 【Winアドオン】スキャナー取込住所印刷データバック
        /// - target_edited / 【Winアドオン】編集済住所ファイル
        /// - cvt_address_data / 【WEBサイト】変換指示ファイル(編集データ)
        /// - cvt_output_data / 【WEBサイト】変換ファイル
        /// - cvt_export_data / 【WEBサイト】抜粋指示ファイル
        /// - target_export_data / 【WEBサイト】抜粋アドレスファイル
		/// </summary>
		[DataMemberAttribute()]
        public string filetype { get; set; }

        /// <summary>
        /// ファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string filename { get; set; }

    }
}
