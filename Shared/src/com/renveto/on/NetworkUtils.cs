/*
 * Reports the device's connection type as a small integer using Xamarin.Essentials connectivity.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Web;
using Xamarin.Essentials;

namespace com.renveto.on
{
    public class NetworkUtils
    {

        public NetworkUtils()
        {
        }

        /// <summary>判断网络类型
        /// 无法访问互联网时返回0，移动网络返回1，WiFi或其他情况返回2</summary>
        public static int CheckConnectedMode()
        {
            try
            {
                var networks = Connectivity.ConnectionProfiles;
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return 0;
                }
                // Wi-Fi is checked before cellular, so a device with both reports 2. Profiles that
                // are neither, and any exception, also give 2.
                if (networks.Contains(ConnectionProfile.WiFi))
                {
                    return 2;
                }
                if (networks.Contains(ConnectionProfile.Cellular))
                {
                    return 1;
                }
                return 2;

            }
            catch
            {
                return 2;
            }
        }
    }
}
