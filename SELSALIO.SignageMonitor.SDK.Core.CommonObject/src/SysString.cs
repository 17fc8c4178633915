/*
 * Collects fixed string tokens in one static class: session and upgrade command names, connection
 * type labels, status and condition words, file transfer and cloning actions, and a registry key.
 * As public const strings they are copied into calling assemblies at compile time. Ordinary string
 * equality is case-sensitive, so values compared against them must match in both spelling and
 * case.
 */
#region Using Directives

#endregion
namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject {
    public static class SysString {
        public const string NET_START_SESSION = "NetworkStartSession";



        public const string NET_STOP_SESSION = "NetworkStopSession";



        public const string NET_SW_UPGRADE = "NetworkSWUpgrade";



        public const string NET_RECOVERY_SESSION_TYPE = "NetRecovery";



        public const string NET_REGISTER_SESSION_TYPE = "NetRegister";



        public const string CONNECTION_TYPE_SERIAL = "Serial";



        public const string CONNECTION_TYPE_NETWORK = "Network";



        /// <summary>
        /// STATUS_OK and TRUE hold the same text, as do STATUS_NG and FALSE. Both pairs match what
        /// bool.ToString() returns, so a value that equals one member of a pair also equals the
        /// other.
        /// </summary>
        public const string STATUS_OK = "True";



        public const string STATUS_NG = "False";



        public const string TRUE = "True";



        public const string FALSE = "False";



        /// <summary>
        /// These status tokens are lower camel case, unlike the capitalised True and False above.
        /// </summary>
        public const string STATUS_UPDATE = "update";



        public const string STATUS_DOWNLOAD_COMPLETE = "downloadComplete";



        public const string STATUS_FILE_DOWNLOAD = "fileDownload";



        public const string STATUS_UPDATE_PROGRESS = "updateProgress";



        public const string CONDITION_COMPLETE = "completed";



        public const string CONDITION_FAILED = "failed";



        public const string CONDITION_MICOM_UPDATE = "needMicomUpdate";



        public const string UPGRADE_START_UPDATE = "startUpdate";



        public const string TRANSFER_GET_FILE = "getFile";



        public const string TRANSFER_SEND_FILE = "sendFile";



        public const string DATA_CLONING_APPLY = "applyCloning";



        public const string DATA_CLONING_CREATE = "createCloning";



        public const string FILE_TRANSFER_CC_ACK = "cc";



        public const string REGISTRY_EXCEL_KEY = "Excel.Application";
    }
}
