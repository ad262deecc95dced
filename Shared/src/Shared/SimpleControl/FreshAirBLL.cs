/*
 * Maps one-byte fresh-air status codes to image paths and language text IDs for display, and sends
 * a control command built from a FreshAir object's fields. Each of the four lookup methods handles
 * codes 0 to 3 in a switch, and any other code falls through and returns the starting value. The
 * lookups keep no state, so they can be called in any order. ControlFreshAir is the only member
 * here that goes to Control.
 */
using Shared.SimpleControl.R;


namespace Shared.SimpleControl
{
	/// <summary>
	/// 新风业务
	/// </summary>
	public class FreshAirBLL
	{
		public FreshAirBLL()
		{
		}

        /// <summary>
        /// 获取风扇状态对应的图标
        /// </summary>
        public string GetWindIcon(byte iconCode)
        {
            // Codes above 3 match no case, so callers get this empty string rather than null.
            string icoString ="";
            switch (iconCode)
            {
                case 0x00://自动
                    icoString = "AC/ACAuto.png";
                    break;
                case 0x01://低速
                    icoString = "AC/ACLowWind.png";
                    break;
                case 0x02://中速
                    icoString = "AC/ACStroke.png";
                    break;
                case 0x03://高速
                    icoString = "AC/ACHighWind.png";
                    break;
            }
            return icoString;
        }

        /// <summary>
        /// 获取风扇状态对应文字ID
        /// </summary>
        public int GetWindTextID(byte iconCode)
        {
            // Codes above 3 leave this starting value unchanged, and it is returned as is.
            int textID= 1000000;
            switch (iconCode)
            {
                case 0x00://自动
                    textID = MyInternationalizationString.Auto;
                    break;
                case 0x01://低速
                    textID = MyInternationalizationString.Low;
                    break;
                case 0x02://中速
                    textID = MyInternationalizationString.Stroke;
                    break;
                case 0x03://高速
                    textID = MyInternationalizationString.High;
                    break;
            }
            return textID;
        }

        /// <summary>
        /// 获取新风运行模式状态对应文字ID
        /// </summary>
        public int GetModeTextID(byte iconCode)
        {
            // As with the wind lookup, any mode code outside 0 to 3 returns this starting value.
            int textID = 1000000;
            switch (iconCode)
            {
                case 0x00://智能
                    textID = MyInternationalizationString.Smart;
                    break;
                case 0x01://手动
                    textID = MyInternationalizationString.Manual;
                    break;
                case 0x02://内循环
                    textID = MyInternationalizationString.InternalCirculation;
                    break;
                case 0x03://恒温
                    textID = MyInternationalizationString.ConstantTemp;
                    break;
            }
            return textID;
        }

        /// <summary>
        /// 获取新风状态对应的图标
        /// </summary>
        public string GetModeIcon(byte iconCode)
        {
            // An unmatched mode code returns an empty path, the same as GetWindIcon does.
            string icoString = "";
            switch (iconCode)
            {
                case 0x00://智能
                    icoString = "FreshAir/FASmart.png";
                    break;
                case 0x01://手动
                    icoString = "FreshAir/FAManual.png";
                    break;
                case 0x02://内循环
                    icoString = "FreshAir/FAInternalCirculation.png";
                    break;
                case 0x03://恒温
                    icoString = "FreshAir/FAConstantTemp.png";
                    break;
            }
            return icoString;
        }

        /// <summary>
        /// 控制新风
        /// </summary>
        /// <param name="freshAir">FreshAir.</param>
        public void ControlFreshAir(FreshAir freshAir)
        {
            // The payload is positional: LoopID, SwitchStatus, WindSpeed, SetPattern. For example,
            // loop 1 with switch 1, speed 2 and pattern 3 gives {1, 1, 2, 3}, so reordering these
            // fields changes what the device reads.
            Control.ControlBytesSend(Command.FreshAirControl, freshAir.SubnetID, freshAir.DeviceID, new byte[] { freshAir.LoopID, freshAir.SwitchStatus, freshAir.WindSpeed, freshAir.SetPattern }, SendCount.Three);
        }
	}
}
