namespace Shared
{
    /// <summary>
    /// 网关抽象类
    /// </summary>
    public class GatewayBase : Common
    {
        /// <summary>
        /// Network and remote-server settings that gateways share. Every string field starts empty
        /// rather than null.
        /// </summary>
        public bool DHCP;
        /// <summary>
        /// 路由器IP
        /// </summary>
        public string RouteIPAddress = string.Empty;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public string SubnetMask = string.Empty;
        /// <summary>
        /// IP地址
        /// </summary>
        public string IPAddress = string.Empty;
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
    }
}
