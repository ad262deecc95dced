using Shared;
namespace ON
{
    /// <summary>
    /// Request body for fetching MQTT connection info. String fields start as empty strings and the
    /// gateway type starts at 0, so none is null unless set.
    /// </summary>
    public class GetConnMqttInfoObj : BaseRequestObj
    {
        /// <summary>
        /// 手机平台 1为Android ， 2为IOS
        /// </summary>
        public string PlatformStr = "";
        /// <summary>
        /// 用在强制切换emq服务器时用到
        /// </summary>
        public string PublishPayloadJsonStr = "";
        /// <summary>
        /// AppCommand Mac，用于断点续传。
        /// </summary>
        public string Mac = "";
        //网关类型，1是Busgateway（断点续传时如果是EmqOpenSource类型，直接弹出获取Token失败）
        public int RenvetoGatewayGatewayType = 0;
    }
}
