/*
 * Universal device model holding target and action type bytes, a text size, the command bytes to
 * send, an operation code starting at 57372 and ON/OFF labels.
 */
using System;
using System.Collections.Generic;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;
namespace Shared
{
	/// <summary>
	/// 万能插座的共通属性
	/// </summary>
    [Serializable]
    public class UniversalDevice : Common
    {
        public byte TargetType;
        public byte ActionType;
        public float CustomTextSize;
        /// <summary>
        /// 指令数据
        /// </summary>
        public List<byte> SendBytes = new List<byte>(12);
        /// <summary>
        /// 用来标识执行何种操作
        /// </summary>
        public int UniversalType = 57372;
        /// <summary>
        /// ON的文本
        /// </summary>
        public string ON_Text = Language.StringByID(R.MyInternationalizationString.ON);//ON
        /// <summary>
        /// OFF的文本
        /// </summary>
        public string OFF_Text = Language.StringByID(R.MyInternationalizationString.OFF);//OFF

        public UniversalDevice()
        {
            Type = DeviceType.UniversalDevice;
            DeviceTextID = R.MyInternationalizationString.UniversalDevice;
        }
    }
}
