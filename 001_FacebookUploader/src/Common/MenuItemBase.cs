namespace FacebookUploader.Common
{
    /// <summary>
    /// 公開設定メニューの項目
    /// </summary>
    public class MenuItemBase
    {
        public string Name { get; set; }

        // コンボボックスには Name を表示する
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 公開範囲の項目
    /// </summary>
    public class PrivacyMenuItem : MenuItemBase
    {
        public PrivacySetting PrivacySetting { get; set; }
    }

    /// <summary>
    /// 友達リストの項目
    /// </summary>
    public class FriendListMenuItem : MenuItemBase
    {
        public string ID { get; set; }
    }

    /// <summary>
    /// Graph API の privacy.value の値
    /// </summary>
    public enum PrivacySetting
    {
        EVERYONE,
        ALL_FRIENDS,
        SELF,
        CUSTOM
    }
}
