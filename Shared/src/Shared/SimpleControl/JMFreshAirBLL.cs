/*
 * Provides display lookups and control sending for a third-party fresh-air unit through one lazily
 * created shared instance. Fan-speed codes 0 to 3 map to the same images and text IDs as
 * FreshAirBLL. Mode codes and energy-saving codes 1 and 2 have their own tables, and unmapped
 * codes fall back to a default. Both send methods pass the caller's prepared SendBytes unchanged
 * under the JMFreshAirControl command: one returns nothing, and the other returns the reply bytes.
 * Beyond the singleton field, the class keeps no state.
 */
using Shared.SimpleControl.R;
namespace Shared.SimpleControl
{
	/// <summary>
	/// 新风业务
	/// </summary>
	public class JMFreshAirBLL
	{
		/// <summary>
		/// Backing field for Current, which stays null until Current is first read.
		/// </summary>
		private static JMFreshAirBLL m_Current;

		public static JMFreshAirBLL Current
		{
			get
			{
				// The instance is created on first access and reused afterwards. The class has no
				// other fields, so every instance behaves the same.
				if (m_Current == null)
				{
					m_Current = new JMFreshAirBLL();
				}
				return m_Current;
			}
		}
        /// <summary>
        /// 获取风扇状态对应的图标
        /// </summary>
        public string GetWindIcon(byte iconCode)
        {
            // Speed codes above 3 return this empty path.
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
            // Speed codes outside 0 to 3 return this starting value unchanged.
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
            // Only codes 1 and 2 are mapped here, so code 0 and codes above 2 return this starting
            // value.
            int textID = 1000000;
            switch (iconCode)
            {
                case 0x01://智能
                    textID = MyInternationalizationString.Ventila;
                    break;
                case 0x02://加湿
                    textID = MyInternationalizationString.Humidification;
                    break;
            }
            return textID;
        }

        /// <summary>
        /// 获取新风状态对应的图标
        /// </summary>
        public string GetModeIcon(byte iconCode)
        {
            // Unlike the text lookup, the icon defaults to the ventilation image, so code 0 or any
            // unknown code still shows the same icon as code 1.
            string icoString = "FreshAir/FAVentila.png";
            switch (iconCode)
            {
                case 0x01://智能
                    icoString = "FreshAir/FAVentila.png";
                    break;
                case 0x02://加湿
                    icoString = "FreshAir/FAHumidification.png";
                    break;
            }
            return icoString;
        }

        /// <summary>
        /// 新风 节能模式文字提示
        /// </summary>
        /// <param name="iconCode">Icon code.</param>
        public int GetEnergySavingModeTextID(byte iconCode)
        {
            // Only codes 1 and 2 are mapped, and any other code returns the starting value.
            int textID = 1000000;
            switch (iconCode)
            {
                case 0x01://舒适模式
                    // The comfort label reuses the text ID named SensorReferenceTempTipLevel1.
                    textID = MyInternationalizationString.SensorReferenceTempTipLevel1;//"舒适"
                    break;
                case 0x02://节能模式
                    textID = MyInternationalizationString.EnergySaving;//"节能"
                    break;
            }
            return textID;
        }
        /// <summary>
		/// 新风 节能模式图标
		/// </summary>
		/// <param name="iconCode">Icon code.</param>
		public string GetEnergySavingModeIcon(byte iconCode)
        {
            // The default is the comfort image, so code 0 shows the comfort icon even though the
            // matching text lookup returns its starting value.
            string icoString = "FreshAir/FAComfortable.png";
            switch (iconCode)
            {
                case 0x01://舒适模式
                    icoString = "FreshAir/FAComfortable.png";
                    break;
                case 0x02://节能模式
                    icoString = "FreshAir/FAEnergySaving.png";
                    break;
            }
            return icoString;
        }
        /// <summary>
        /// 控制新风
        /// </summary>
        /// <param name="freshAir">FreshAir.</param>
        public void ControlFreshAir(FreshAirThirdParty freshAir)
        {
            // SendBytes goes out exactly as the caller built it. Unlike
            // FreshAirBLL.ControlFreshAir, no loop or status bytes are added here, so the caller
            // must fill the whole payload.
            Control.ControlBytesSend(Command.JMFreshAirControl, freshAir.SubnetID, freshAir.DeviceID, freshAir.SendBytes, SendCount.Three);
        }

        /// <summary>
        /// 控制新风
        /// </summary>
        /// <param name="freshAir">FreshAir.</param>
        public byte[] ControlFreshAirHasReturn(FreshAirThirdParty freshAir)
        {
          // Uses the same command and payload as ControlFreshAir, but passes no SendCount and
          // returns whatever ControlBytesSendHasReturn gives back.
          return  Control.ControlBytesSendHasReturn(Command.JMFreshAirControl, freshAir.SubnetID, freshAir.DeviceID, freshAir.SendBytes);
        }
    }
}
