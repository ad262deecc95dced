/*
 * OnePortWirelessFR variant that only changes its device type to SuperWireless.
 */
using System;
namespace Shared
{
    [Serializable]
    public class SuperWireless : OnePortWirelessFR
    {
        public SuperWireless()
        {
            Type = DeviceType.SuperWireless;
        }
    }
}
