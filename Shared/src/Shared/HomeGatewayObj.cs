using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// GetSingleHomeGatewayPagger request: { ReqDto: { LoginAccessToken, HomeId, PageSetting } }.
    /// IsOtherAccountCtrl as in BaseAccountCtrlObj.
    /// </summary>
    [Serializable]
    public class GetSingleHomeGatewayPaggerObj
    {
        public SingleHomeGatewayPaggerReq ReqDto = new SingleHomeGatewayPaggerReq();
        public bool IsOtherAccountCtrl = UserConfig.IsAdministrator;
    }

    [Serializable]
    public class SingleHomeGatewayPaggerReq : BaseRequestObj
    {
        public string HomeId;
        public PageSettingObj PageSetting = new PageSettingObj();
    }

    [Serializable]
    public class GetGatewayResult
    {
        public List<GatewayRes> PageData = new List<GatewayRes>();
    }

    /// <summary>
    /// A gateway of the home: MacMark names its MQTT topics, AesKey encrypts the payloads when
    /// ExtensionPara (new bus gateway) is set.
    /// </summary>
    [Serializable]
    public class GatewayRes
    {
        public string GatewayUniqueId;
        public string MacMark;
        public string AesKey;
        public bool MqttOnlineStatus;
        public bool ExtensionPara;
    }

    /// <summary>
    /// GetBusRemoteSwitchInfo reply: the bus gateway bound to the home (0/0 = none).
    /// </summary>
    [Serializable]
    public class GetBusRemoteSwitchInfoRes
    {
        public int SubnetID;
        public int DeviceID;
        public string Mac;
    }

    /// <summary>
    /// Tells the cloud the remote password of gateway MAC (no dots, upper case).
    /// </summary>
    [Serializable]
    public class UpdateRemoteSwitchPasswordObj
    {
        public string Token;
        public string MAC;
        public string Password;
    }

    #region EMQ 服务器区域
    [Serializable]
    public class EmqServerInfoRes
    {
        public string Id;
        public string Name;
        public string EmqDomainOrIp;
        public bool IsCurrentSelect;
    }

    [Serializable]
    public class ConfirmSelectEmqRegionRequestObj : BaseRequestObj
    {
        public string EmqServerId;
    }
    #endregion
}
