using System;

namespace Shared
{
	/// <summary>
	/// 智能干节点
	/// </summary>
    [Serializable]
    public class DryContact : Common
	{
		public byte Mode;
		/// <summary>
		/// 被驱动设备 功能编号 回路模式 智能干结点 (0-255) 0 表示不使用 1 内部调度 2 摇控 / 电话驱动
		/// </summary>
		public byte FunctionID;
		/// <summary>
		/// 驱动设备 目标子网编号 智能干结点 (0-255)
		/// </summary>
		public byte GoalSunbetID;
		/// <summary>
		///  驱动设备 目标设备 ID 智能干结点 (0-255)
		/// </summary>
		public byte GoalDeviceID;
		/// <summary>
		/// 智能干节点场景里参数1
		/// </summary>
		public byte Parameter1;
		/// <summary>
		/// 智能干节点场景里参数2
		/// </summary>
		public byte Parameter2;
		/// <summary>
		/// 智能干节点场景里参数3
		/// </summary>
		public byte Parameter3;
		/// <summary>
		/// 智能干节点场景里参数4
		/// </summary>
		public byte Parameter4;
        public byte Status;


        /// <summary>
        /// Subclasses such as ButtonPanel run this first and then set their own Type, so theirs is
        /// the value kept.
        /// </summary>
        public DryContact()
        {
            Type = DeviceType.DryContact;
        }
        
    }
}
