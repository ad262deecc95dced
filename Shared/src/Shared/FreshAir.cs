using System;
using Shared.SimpleControl;
using Shared.IO;

namespace Shared
{
    [Serializable]
    public class FreshAir : Common
    {
		/// <summary>
        /// 开关状态 1 开 0 关
        /// </summary>
        public byte SwitchStatus;
		/// <summary>
		/// 风速 1中风 2强风
		/// </summary>
		public byte WindSpeed;
		/// <summary>
		///设定模式 0手动 1自动(读开启新风前3个字节需为 63 63 63)
        /// </summary>
        public byte SetPattern;
		/// <summary>
		/// 开新风使能场景 (1开启/2关闭)
		/// </summary>
		public byte EnableValue1;
		/// <summary>
		/// 关闭新风使能场景 1关闭
		/// (如果启用此功能，两个参数都需要设置，如果只开启其中一个参数，则读取的时候为0)
		/// </summary>
		public byte EnableValue2;
		/// <summary>
        /// 室内温度 
        /// </summary>
        public float InTemp;
		/// <summary>
        /// 室外温度 
		/// </summary>
        public float OutTemp;
		/// <summary>
        /// 室内湿度 
		/// </summary>
        public float Humidity;
		/// <summary>
        /// PM2.5 
		/// </summary>
        public float PM25;
		/// <summary>
        /// TVOC 
		/// </summary>
        public float TVOC;
		/// <summary>
        /// CO2 
		/// </summary>
        public float CO2;

        public FreshAir()
        {
            Type = DeviceType.FreshAir;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.FreshAir;
        }

        /// <summary>
        /// 修改新风模块的备注名称
        /// </summary>
        /// <param name="remake"></param>
        /// <returns></returns>
        public bool EditRemark(string remake)
        {
            // Renames the unit on the device, then saves it locally. Returns false if either the
            // read or the write gets no reply. Name changes only after the write is answered.
            bool MissionComplete = false;
            byte[] bytes = CommonPage.MyEncodingGB2312.GetBytes(remake);
            // Reads the current loop record first, so every other field is sent back unchanged and
            // only the name bytes differ.
            var readInfoReturn = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, SubnetID, DeviceID, new byte[] { BigClass, MinClass, LoopID });
            if (readInfoReturn != null)
            {
                // Fixed 20-byte name field. Shorter names are padded with zeros, which clears any
                // longer old name. Longer names are cut to the first 20 bytes, e.g. a 25-byte
                // GB2312 name keeps bytes 0 to 19.
                var temp = new byte[20];
                Array.Copy(bytes, 0, temp, 0, bytes.Length < 20 ? bytes.Length : 20);
                // The name occupies bytes 3 to 22 of the record, so the reply must hold at least
                // 23 bytes or Array.Copy throws.
                Array.Copy(temp, 0, readInfoReturn, 3, 20 < temp.Length ? 20 : temp.Length);
                if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, SubnetID, DeviceID, readInfoReturn) != null)
                {
                    Name = remake;
                    FileUtils.SaveEquipmentMessage(this, LoopID.ToString());
                    MissionComplete = true;
                }
            }
            return MissionComplete;
        }
    }
}
