using System.Runtime.Serialization;

namespace FgwCloudConverterDataContract
{
    /// <summary>
    /// 変換指示ファイル(編集データ)
    /// 変換指示ファイル(Json)管理用
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdData
    {
        /// <summary>
        /// アドレス情報更新指定ファイル ファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string UpdateAddressInfoFileName { get; set; }

        /// <summary>
        /// アドレス情報追加情報
        /// </summary>
		[DataMemberAttribute()]
        public FGCCloudCvtCmdAddRecord[] AddRecord { get; set; }

        /// <summary>
        /// アドレス情報更新情報
        /// </summary>
		[DataMemberAttribute()]
        public FGCCloudCvtCmdUpdateRecord[] UpdateRecord { get; set; }

        /// <summary>
        /// アドレス情報削除情報
        /// </summary>
		[DataMemberAttribute()]
        public FGCCloudCvtCmdDeleteRecord[] DeleteRecord { get; set; }

    }

    /// <summary>
    /// アドレス情報追加情報
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdAddRecord
    {
        /// <summary>
        /// アドレス情報記録ファイル
        /// </summary>
        [DataMemberAttribute()]
        public string RecordFileName { get; set; }

    }

    /// <summary>
    /// アドレス情報更新情報
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdUpdateRecord
    {
        /// <summary>
        /// アドレス情報記録ファイル
        /// </summary>
        [DataMemberAttribute()]
        public string RecordFileName { get; set; }

    }

    /// <summary>
    /// アドレス情報削除情報
    /// </summary>
    [DataContractAttribute()]
    public class FGCCloudCvtCmdDeleteRecord
    {
        /// <summary>
        /// 12桁ID
        /// </summary>
        [DataMemberAttribute()]
        public int ID { get; set; }

    }
}
