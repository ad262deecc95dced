using System;

namespace Shared
{
    /// <summary>
    /// Wireless one-port gateway. It has the same fields as OnePortBus plus the wireless settings.
    /// </summary>
    [Serializable]
    public class OnePortWirelessFR : Common
    {
        public byte RometoMode;//1:设置为路由模式，2：设置为服务器模式
        public bool DHCP;//1：表示启动DHCP服务端 0:表示保持网络配置 （改成bool型，页面展示好控制）
        public byte EncryptionFlag;//是否开启密码保护 1：开启 0：不开启
        public string IPAddress = string.Empty;//(DHCP为1时保持0.0.0.0) 输入的192.168.x.x （非192.168.1.x）
        public string RouteIPAddress = string.Empty;//路由器地址 xxx.xxx.xxx.xxx
        public string IPMAC = string.Empty;//ETH前6个字节:xxx.xxx.xxx.xxx
        public string SubnetMask = string.Empty;//255.255.255.0
        public string Password = string.Empty;//45个字节的密码文本
        /// <summary>
        /// Unlike the other strings here, WirelessPassword has no initializer, so it starts as
        /// null.
        /// </summary>
        public string WirelessPassword;
        public byte WirelessBand;
        public byte WirelessChannel;
        #region 远程服务器配置信息
        /// <summary>
        /// 远程组名
        /// </summary>
        public string Remote_GroupName = string.Empty;

        /// <summary>
        /// 远程工程名
        /// </summary>
        public string Remote_ProjectName = string.Empty;

        /// <summary>
        /// 远程用户名名
        /// </summary>
        public string Remote_UserName = string.Empty;

        /// <summary>
        /// 远程用户密码
        /// </summary>
        public string Remote_Password = string.Empty;

        /// <summary>
        /// 远程IP地址1
        /// </summary>
        public string Remote_IP1 = string.Empty;

        /// <summary>
        /// 远程IP1端口
        /// </summary>
        public string Remote_IP1_Prot = string.Empty;

        /// <summary>
        /// 远程IP地址2
        /// </summary>
        public string Remote_IP2 = string.Empty;

        /// <summary>
        /// 远程IP2端口
        /// </summary>
        public string Remote_IP2_Prot = string.Empty;
        #endregion

        /// <summary>
        /// This calls the Common constructor first, and only then sets the device type.
        /// </summary>
        public OnePortWirelessFR() : base()
        {
            Type = DeviceType.OnePortWirelessFR;
        }
    }
}
