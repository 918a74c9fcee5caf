/*
 * Carries one set of product settings as public mutable fields with no logic, so any code holding
 * an instance can overwrite them.
 */
using Interop;

namespace FgwCloud
{
    #region FGCProductInfoContainer

    /// <summary>
    /// FGC製品情報コンテナ
    /// </summary>
    public class FGCProductInfoContainer
    {
        /// <summary>
        /// Integer fields have no initializers and read as 0 until assigned.
        /// </summary>
        public int    PRODUCT_VERSION_FGW;
        public int    PRODUCT_EDITION_FGW;
        public int      TIMESPAN;
        public int      TIMEOUT;
        public int      ISENCRYPTION;
        public int      ISDEBUG;
        public int      ASYNC_LIMIT;
        public int      FGCLOUD_UPLOADLIMIT_ADDRESS;
        public int      FGCLOUD_UPLOADLIMIT_LAYOUT;

        /// <summary>
        /// Every string starts as empty rather than null, so reading an unset field gives "" unless
        /// it was later set to null explicitly.
        /// </summary>
        public string   SERVERADDRESS = "";
        public string   SERVERADDRESS_NETPRINT = "";
        public string   KEY = "";
        public string   IV = "";
        public string   APIVERSION = "";
        public string   FGCLOUD_RECORDFILE_EXT_SERVER = "";
        public string   FGCLOUD_RECORDFILE_EXT_LOCAL = "";
        public string   FGCLOUD_LAYOUTFILE_EXT_SERVER = "";
        public string   FGCLOUD_LAYOUTFILE_EXT_LOCAL = "";
        public string   FGWCLOUDCONVERTER_COMMAND_CMD = "";
        public string   FGWCLOUDCONVERTER_COMMAND_CMDEXPT = "";
        public string   FGWCLOUDCONVERTER_COMMAND_SYNC = "";
        public string   FGWCLOUDCONVERTER_COMMAND_J2F = "";
        public string   FGW_AUTOCONTENTSUPDATE_REGVALUENAME = "";
        public string   FGWUSER_ADDRESSFILE_DIRECTORYNAME = "";
        public string   FGWUSER_LAYOUTFILE_DIRECTORYNAME = "";
    }
    #endregion
}
