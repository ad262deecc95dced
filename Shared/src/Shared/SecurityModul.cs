/*
 * Security module device with an area number, an area type defaulting to 6, a list of its
 * dry-contact sensors and a list of history strings; each sensor is a ScurityDryContact carrying
 * enable, type, status, area and bypass bytes.
 */
using System;
using System.Collections.Generic;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;
namespace Shared
{
	/// <summary>
	/// 安全窗口范围编号。1～16对应第1～16个区域范围，255表示看不到安防的按 钮
	/// </summary>
	[Serializable]
    public class SecurityModul : Common
    {
		public byte AreaNumber;
        public byte AreaType = 6;
        public List<ScurityDryContact> SensorList = new List<ScurityDryContact>();
        public List<string> HistoricalRecords = new List<string>();

        public SecurityModul()
        {
            Type = DeviceType.SecurityModule;
            DeviceTextID = R.MyInternationalizationString.Security;
        }
	}

    /// <summary>
    /// 这个安防模块里存储的干节点
    /// </summary>
    [Serializable]
    public class ScurityDryContact : Common
    {
        public byte Enable;     //是否启用
        public byte SensorType;     //执行类型
        public byte Status;     //执行类
        public byte AreaNumber;     //区域编号
        public byte ByPass = 1;
        public byte IndexOfScurity = 1;     //安防区域顺序排序,这个属性是临时添加，为了记录安防区域干节点里的顺序

        public ScurityDryContact()
        {
            // Reuses the dry-contact device type rather than a type of its own.
            Type = DeviceType.DryContact;
        }
    }
}
