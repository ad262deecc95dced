using System.Collections.Generic;

namespace ON
{
    #region MQTT参数
    /// <summary>
    /// Connection parameters returned for one account. No field is initialised, so each one,
    /// including AccountAllGateways, stays null until it is filled.
    /// </summary>
    public class MqttInfo
    {
        //EMQ 服务器 地址:端口
        public string connEmqDomainPort;
        //EMQ 连接ID
        public string connEmqClientId;
        //EMQ 连接账号
        public string connEmqUserName;
        //EMQ 连接密码
        public string connEmqPwd;
        //账号下所有设备参数列表，mqtt订阅的主题主要用到这些参数
        public List<RemoteMACInfo> AccountAllGateways;
    }

    #endregion


    #region MQTT 命令执行超时，重新获取MQTT信息---

    /// <summary>
    /// One gateway under the account. isValid holds the text "0" or "1", not a boolean, so compare
    /// it as a string.
    /// </summary>
    public class RemoteMACInfo
    {
        //完整的MAC地址，大写显示，表示账户下的一个网关
        public string mac;
        //MAC对应的设备备注
        public string macMark;
        //0 无效 ， 1 有效
        public string isValid;
        //aes key
        public string aesKey;
        //老的BUSPRO协议写1, 新的BUSPRO写0.连上这种设备后，控制指令推送转发到emq的/C/主题，其他的写/C/+/AppCommand/请求
        public bool isNewBusproGateway;
        //分组名，与设备绑定，可筛选备注
        public string groupName;
        //工程名，工程下的分组在页面上平铺显示
        public string projectName;
        //所属账号名
        public string userName;
        //emq clientid
        public string clientId;
        //mac md5字符串，1－9小写字母+数字
        public string md5_mac_string;
        //网关的Token，该Token就emq openApi里的登录密码，所以需要保存下来作为全局变量。不用返回
        public string LoginAccessToken;
    }

    #endregion
}
