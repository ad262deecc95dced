/*
 * Groups the relative endpoint paths as string constants by feature: homes, sub-accounts, gateways
 * and the remote link, EMQ regions, the app version, cloud backup, and the Alexa device and scene
 * lists.
 */
namespace Shared
{
    /// <summary>
    /// Paths of the home/gateway API, appended to MainPage.RequestHttpsHostZigbee (or to the
    /// master account's base URL). The same strings key IMessageCommon's error texts.
    /// </summary>
    public static class API
    {
        //家庭
        public const string GetHomePager = "/App/GetHomePager";
        public const string AddHome = "/App/AddHome";
        /// <summary>
        /// The request body is AddHomeAndBindMacObj. The reply data, EditHomeMacORes, carries the
        /// new HomeId, or the Account that owns the gateway when it is already bound.
        /// </summary>
        public const string AddHomeAndBindMac = "/App/AddHomeAndBindMac";
        public const string EditHome = "/App/EditHome";
        public const string EditHomeMac = "/App/EditHomeMac";
        public const string DelHome = "/App/DelHome";
        /// <summary>
        /// Returns a MemberAdministratorResult: the token and base URL that later requests on a
        /// home shared by another account are sent with.
        /// </summary>
        public const string GetSharedHomeApiControl = "/App/GetSharedHomeApiControl";

        //子账号
        public const string GetSubAccountByDistributedMark = "/ZigbeeUsers/GetSubAccountByDistributedMark";
        public const string BindSubAccount = "/ZigbeeUsers/BindSubAccount";
        public const string DeletedSubAccount = "/ZigbeeUsers/DeletedSubAccount";

        //网关与远程
        public const string GetSingleHomeGatewayPagger = "/App/GetSingleHomeGatewayPagger";
        /// <summary>
        /// The reply names the home's bus gateway by subnet, device and MAC; 0/0 means none is
        /// bound.
        /// </summary>
        public const string GetBusRemoteSwitchInfo = "/App/GetBusRemoteSwitchInfo";
        public const string GetConnMqttInfo = "/App/GetConnMqttInfo";
        public const string ShareMemberConnMqttInfo = "/App/ShareMemberConnMqttInfo";

        //EMQ 服务器区域
        public const string GetAllRegionEmqServerList = "/ZigbeeUsers/GetAllRegionEmqServerList";
        public const string ConfirmSelectEmqRegion = "/ZigbeeUsers/ConfirmSelectEmqRegion";

        //版本
        public const string AppVersionTesting = "/App/AppVersionTesting";

        //备份
        public const string GetHomeDataBackupPagger = "/App/GetHomeDataBackupPagger";
        /// <summary>
        /// Backups run in order: this call creates a named backup and returns its BackupClassId,
        /// which the upload, list and download calls below then take.
        /// </summary>
        public const string AddHomeAppGatewayName = "/App/AddHomeAppGatewayName";
        public const string DelHomeAppGatewayName = "/App/DelHomeAppGatewayName";
        public const string UploadHomeAppGatewaySubFiles = "/App/UploadHomeAppGatewaySubFiles";
        /// <summary>
        /// Sends one file per call, with its raw bytes as the body, unlike the Base64 JSON list of
        /// the call above.
        /// </summary>
        public const string UploadHomeAppGatewaySingleSubFile = "/App/UploadHomeAppGatewaySingleSubFile";
        public const string GetHomeDataBackupUploadListPagger = "/App/GetHomeDataBackupUploadListPagger";
        public const string DownloadSomeDataBackup = "/App/DownloadSomeDataBackup";

        //Alexa (base http://EmqDomainOrIp)
        public const string GetDeviceList = "/App/GetDeviceList";
        public const string AddDevice = "/App/AddDevice";
        public const string EditDevice = "/App/EditDevice";
        public const string DeleteDevice = "/App/DeleteDevice";
        public const string GetSceneList = "/App/GetSceneList";
        public const string AddScene = "/App/AddScene";
        public const string EditScene = "/App/EditScene";
        public const string DeleteScene = "/App/DeleteScene";
    }
}
