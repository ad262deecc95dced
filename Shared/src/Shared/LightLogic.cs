using System;
using System.Linq;

namespace Shared
{
    /// <summary>
    /// Logic-controlled light. Its R, G, B and W status fields start at 254.
    /// </summary>
    [Serializable]
    public class LightLogic : Common
    {
        public LightLogic() 
        {
            Type = DeviceType.LightLogic;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Lights;
        }
        /// <summary>
        /// 开启场景前亮度
        /// </summary>
        public byte LastOpenBrightness;
        /// <summary>
        /// 当前亮度
        /// </summary>
        public byte CurrentBrightness;
        /// <summary>
        /// 客户指定的开灯延时
        /// </summary>
        public byte CustomDelayTimeOpen;
        /// <summary>
        /// 客户指定的关灯延时
        /// </summary>
        public byte CustomDelayTimeClose;
        /// <summary>
        /// 单灯延时-高位
        /// </summary>
        public byte DelayTimeHeigh;
        /// <summary>
        /// 单灯延时-低位
        /// </summary>
        public byte DelayTimeLow;
        /// <summary>
        /// 灯光色温高灯开关状态
        /// </summary>
        public byte CTHStatus;
        /// <summary>
        /// 灯光色温低灯开关状态
        /// </summary>
        public byte CTLStatus;
        /// <summary>
        /// 灯光色温高灯开关状态
        /// </summary>
        public byte RStatus = 254;
        /// <summary>
        /// 灯光色温低灯开关状态
        /// </summary>
        public byte GStatus = 254;
        /// <summary>
        /// 灯光色温高灯开关状态
        /// </summary>
        public byte BStatus = 254;
        /// <summary>
        /// 灯光色温低灯开关状态
        /// </summary>
        public byte WStatus = 254;
        /// <summary>
        /// The check uses LightDimmingID rather than CommonLoopID, so entries in the list must use
        /// the SubnetID_DeviceID_LoopID form.
        /// </summary>
        public bool DimmingFunction
        {
            get
            {
                return !UserConfig.Instance.UnEnableDimmingLight.Contains(LightDimmingID);
            }
        }
        /// <summary>
        /// The key is built as subnet, device and loop joined by underscores. For example, 1, 20
        /// and 3 give "1_20_3".
        /// </summary>
        public string LightDimmingID
        {
            get
            {
                return SubnetID + "_" + DeviceID + "_" + LoopID;
            }
        }
    }
}
