using System.Runtime.Serialization;

namespace FgwDBDataContractSqlite
{
    /// <summary>
    /// トークン文書に含まれる配置設定情報(JSON/ｸﾗｳﾄﾞ住所印刷)管理情報
    /// </summary>
    [DataContract]
    public class FGCCloudCvtAddressLayoutInfo
    {
        /// <summary>
        /// 配置設定情報ファイル名
        ///   アドレス変換先更新の場合、設定されている必要がある
        /// </summary>
        [DataMember]
        public string LayoutFile { get; set; }

        /// <summary>
        /// フォント名(受取人郵便番号)
        /// </summary>
        [DataMember]
        public string FontRecZip { get; set; }

        /// <summary>
        /// フォント名(受取人住所)
        /// </summary>
        [DataMember]
        public string FontRecAddress { get; set; }

        /// <summary>
        /// フォント名(受取人会社名)
        /// </summary>
        [DataMember]
        public string FontRecCompany { get; set; }

        /// <summary>
        /// フォント名(受取人氏名)
        /// </summary>
        [DataMember]
        public string FontRecName { get; set; }

        /// <summary>
        /// フォント名(差出人郵便番号)
        /// </summary>
        [DataMember]
        public string FontSndZip { get; set; }

        /// <summary>
        /// フォント名(差出人住所)
        /// </summary>
        [DataMember]
        public string FontSndAddress { get; set; }

        /// <summary>
        /// フォント名(差出人会社名)
        /// </summary>
        [DataMember]
        public string FontSndCompany { get; set; }

        /// <summary>
        /// フォント名(差出人氏名)
        /// </summary>
        [DataMember]
        public string FontSndName { get; set; }

        /// <summary>
        /// フォント名(差出人その他)
        /// </summary>
        [DataMember]
        public string FontSndOther { get; set; }

        /// <summary>
        /// フォント名(スタンプ)
        /// </summary>
        [DataMember]
        public string FontStamp { get; set; }

        /// <summary>
        /// サイズ(受取人郵便番号)
        /// </summary>
        [DataMember]
        public int SizeRecZip { get; set; }

        /// <summary>
        /// サイズ(受取人住所)
        /// </summary>
        [DataMember]
        public int SizeRecAddress { get; set; }

        /// <summary>
        /// サイズ(受取人会社名)
        /// </summary>
        [DataMember]
        public int SizeRecCompany { get; set; }

        /// <summary>
        /// サイズ(受取人氏名)
        /// </summary>
        [DataMember]
        public int SizeRecName { get; set; }

        /// <summary>
        /// サイズ(差出人郵便番号)
        /// </summary>
        [DataMember]
        public int SizeSndZip { get; set; }

        /// <summary>
        /// サイズ(差出人住所)
        /// </summary>
        [DataMember]
        public int SizeSndAddress { get; set; }

        /// <summary>
        /// サイズ(差出人会社名)
        /// </summary>
        [DataMember]
        public int SizeSndCompany { get; set; }

        /// <summary>
        /// サイズ(差出人氏名)
        /// </summary>
        [DataMember]
        public int SizeSndName { get; set; }

        /// <summary>
        /// サイズ(差出人その他)
        /// </summary>
        [DataMember]
        public int SizeSndOther { get; set; }

        /// <summary>
        /// サイズ(スタンプ)
        /// </summary>
        [DataMember]
        public int SizeStamp { get; set; }

        /// <summary>
        /// 太さ(受取人郵便番号)
        /// </summary>
        [DataMember]
        public int AttributeRecZip { get; set; }

        /// <summary>
        /// 太さ(受取人住所)
        /// </summary>
        [DataMember]
        public int AttributeRecAddress { get; set; }

        /// <summary>
        /// 太さ(受取人会社名)
        /// </summary>
        [DataMember]
        public int AttributeRecCompany { get; set; }

        /// <summary>
        /// 太さ(受取人氏名)
        /// </summary>
        [DataMember]
        public int AttributeRecName { get; set; }

        /// <summary>
        /// 太さ(差出人郵便番号)
        /// </summary>
        [DataMember]
        public int AttributeSndZip { get; set; }

        /// <summary>
        /// 太さ(差出人住所)
        /// </summary>
        [DataMember]
        public int AttributeSndAddress { get; set; }

        /// <summary>
        /// 太さ(差出人会社名)
        /// </summary>
        [DataMember]
        public int AttributeSndCompany { get; set; }

        /// <summary>
        /// 太さ(差出人氏名)
        /// </summary>
        [DataMember]
        public int AttributeSndName { get; set; }

        /// <summary>
        /// 太さ(差出人その他)
        /// </summary>
        [DataMember]
        public int AttributeSndOther { get; set; }

        /// <summary>
        /// 太さ(スタンプ)
        /// </summary>
        [DataMember]
        public int AttributeStamp { get; set; }

        /// <summary>
        /// 色(受取人郵便番号)
        /// </summary>
        [DataMember]
        public int ColorRecZip { get; set; }

        /// <summary>
        /// 色(受取人住所)
        /// </summary>
        [DataMember]
        public int ColorRecAddress { get; set; }

        /// <summary>
        /// 色(受取人会社名)
        /// </summary>
        [DataMember]
        public int ColorRecCompany { get; set; }

        /// <summary>
        /// 色(受取人氏名)
        /// </summary>
        [DataMember]
        public int ColorRecName { get; set; }

        /// <summary>
        /// 色(差出人郵便番号)
        /// </summary>
        [DataMember]
        public int ColorSndZip { get; set; }

        /// <summary>
        /// 色(差出人住所)
        /// </summary>
        [DataMember]
        public int ColorSndAddress { get; set; }

        /// <summary>
        /// 色(差出人会社名)
        /// </summary>
        [DataMember]
        public int ColorSndCompany { get; set; }

        /// <summary>
        /// 色(差出人氏名)
        /// </summary>
        [DataMember]
        public int ColorSndName { get; set; }

        /// <summary>
        /// 色(差出人その他)
        /// </summary>
        [DataMember]
        public int ColorSndOther { get; set; }

        /// <summary>
        /// 色(スタンプ)
        /// </summary>
        [DataMember]
        public int ColorStamp { get; set; }

        /// <summary>
        /// 背景色(受取人郵便番号)
        /// </summary>
        [DataMember]
        public int BkColorRecZip { get; set; }

        /// <summary>
        /// 背景色(受取人住所)
        /// </summary>
        [DataMember]
        public int BkColorRecAddress { get; set; }

        /// <summary>
        /// 背景色(受取人会社名)
        /// </summary>
        [DataMember]
        public int BkColorRecCompany { get; set; }

        /// <summary>
        /// 背景色(受取人氏名)
        /// </summary>
        [DataMember]
        public int BkColorRecName { get; set; }

        /// <summary>
        /// 背景色(差出人郵便番号)
        /// </summary>
        [DataMember]
        public int BkColorSndZip { get; set; }

        /// <summary>
        /// 背景色(差出人住所)
        /// </summary>
        [DataMember]
        public int BkColorSndAddress { get; set; }

        /// <summary>
        /// 背景色(差出人会社名)
        /// </summary>
        [DataMember]
        public int BkColorSndCompany { get; set; }

        /// <summary>
        /// 背景色(差出人氏名)
        /// </summary>
        [DataMember]
        public int BkColorSndName { get; set; }

        /// <summary>
        /// 背景色(差出人その他)
        /// </summary>
        [DataMember]
        public int BkColorSndOther { get; set; }

        /// <summary>
        /// 背景色(スタンプ)
        /// </summary>
        [DataMember]
        public int BkColorStamp { get; set; }

        /// <summary>
        /// フォント名(受取人訳称)
        /// </summary>
        [DataMember]
        public string FontRecYaku { get; set; }

        /// <summary>
        /// サイズ(受取人訳称)
        /// </summary>
        [DataMember]
        public int SizeRecYaku { get; set; }

        /// <summary>
        /// 太さ(受取人訳称)
        /// </summary>
        [DataMember]
        public int AttributeRecYaku { get; set; }

        /// <summary>
        /// 色(受取人訳称)
        /// </summary>
        [DataMember]
        public int ColorRecYaku { get; set; }

        /// <summary>
        /// 背景色(受取人訳称)
        /// </summary>
        [DataMember]
        public int BkColorRecYaku { get; set; }

        /// <summary>
        /// フォント名(差出人訳称)
        /// </summary>
        [DataMember]
        public string FontSndYaku { get; set; }

        /// <summary>
        /// サイズ(差出人訳称)
        /// </summary>
        [DataMember]
        public int SizeSndYaku { get; set; }

        /// <summary>
        /// 太さ(差出人訳称)
        /// </summary>
        [DataMember]
        public int AttributeSndYaku { get; set; }

        /// <summary>
        /// 色(差出人訳称)
        /// </summary>
        [DataMember]
        public int ColorSndYaku { get; set; }

        /// <summary>
        /// 背景色(差出人訳称)
        /// </summary>
        [DataMember]
        public int BkColorSndYaku { get; set; }

        /// <summary>
        /// フォント名(文末文言設定項目12)
        /// </summary>
        [DataMember]
        public string FontSetting12 { get; set; }
    }
}
