using System;

namespace Shared
{
    /// <summary>
    /// Room controller. It holds network and remote-server settings, but no local password field.
    /// </summary>
    [Serializable]
    public class RCU : Common
    {
        /// <summary>
        /// 1:启动DHCP服务 0:保持网络配置
        /// </summary>
        public bool DHCP;
        /// <summary>
        /// 1:设置为路由模式 2:设置为服务器模式
        /// </summary>
        public byte RometoMode;
        /// <summary>
        /// This is a flag for the network link that is kept with the device.
        /// </summary>
        public bool LinkNetworkLine;
        /// <summary>
        /// DHCP为1时保持0.0.0.0，输入的192.168.x.x（非192.168.1.x）
        /// </summary>
        public string IPAddress = string.Empty;
        /// <summary>
        /// 路由器地址 xxx.xxx.xxx.xxx
        /// </summary>
        public string RouteIPAddress = string.Empty;
        /// <summary>
        /// ETH前6个字节:xxx.xxx.xxx.xxx
        /// </summary>
        public string IPMAC = string.Empty;
        /// <summary>
        /// 255.255.255.0
        /// </summary>
        public string SubnetMask = string.Empty;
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
        public RCU()
        {
            Type = DeviceType.RCU;
        }
    }
}
