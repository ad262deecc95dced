/*
 * Models a door lock as a Common device whose public fields carry its battery level, lock numbers,
 * per-user fingerprint, password and card records, temporary passwords, state and alarm history,
 * and scene links. The two methods keep one password per subnet and device ID in UserConfig's
 * RemoteDoorLockPasswordList: AddDoorLockPassword writes and saves it, and GetDoorLockPassword
 * reads it back. The small classes after DoorLock are the entries held in the lock's lists.
 */
using System;
using System.Collections.Generic;
using Shared.IO;

namespace Shared
{
    [Serializable]
    public class DoorLock : Common
    {
        public byte PhysicsLoopID;
        public bool isDoorLockConverter;
        public byte Power;//电量
        public int DoorLockNum;//门锁选择号的种类数(开启锁时发此消息的编号)
        public byte DoorLockUserID;
        public byte LockNum;//锁号
        /// <summary>
        /// The three credential lists start empty, and each entry's ID field starts at -1.
        /// </summary>
        public List<DoorLockFingerprintInfo> fingerprintList = new List<DoorLockFingerprintInfo>();//门锁的指纹。
        public List<DoorLockPasswrodInfo> passwordList = new List<DoorLockPasswrodInfo>();//这是门锁的密码
        public List<DoorLockProximityCardInfo> proximityCarList = new List<DoorLockProximityCardInfo>();//这个是门锁的ID卡
        public string Enable;
        public string Times;
        public string VailidTimeH;
        public string VailidTimeL;
        public int VailidTime;
        public string tempPasswordRemark;//门锁密码的备注
        public int tempPasswordID;//临时密码的序列号ID
        /// <summary>
        /// Each element is one temporary-password record kept as raw bytes; nothing in this class
        /// parses them.
        /// </summary>
        public List<byte[]> tempPasswordList = new List<byte[]>();//这个是门锁临时密码的数据

        public string tempPasswordText1;
        public string tempPasswordText2;
        public string tempPasswordText3;
        public string tempPasswordText4;
        public string tempPasswordText5;
        public string tempPasswordText6;
        public string dynamicTempPassword;
        public string tempPasswordImage = "DoorLockPic/door_lock_ headshot.png";

        //以下是门锁的状态记录
        public List<DoorLockStateAndAlarmInfo> stateAndAlarmList = new List<DoorLockStateAndAlarmInfo>();
        /// <summary>
        /// These lists are readonly only in their reference: items can still be added or removed,
        /// but the list object cannot be replaced.
        /// </summary>
        public readonly List<string> DateSearchList = new List<string>();
        public readonly List<string> UserearchList = new List<string>();
        public readonly List<string> NoticeSearchList = new List<string>();
        public readonly List<string> AlarmSearchList = new List<string>();

        //门锁场景
        public List<DoorLockSceneTargets> doorLockSceneTargetsList = new List<DoorLockSceneTargets>();
        //保存每个门锁场景里包含设备的场景名，以用来区分是否已编辑的门锁场景
        public readonly List<string> doorLockSceneEditedScenePath = new List<string>();
        //添加一个检测是否时门锁的场景里添加的设备集合序号，以用来区分是否已编辑的门锁场景
        public readonly List<byte> doorLockSceneTargetsSerialNum = new List<byte>();
        //是否该门锁有添加门锁状态关联到的场景列表，如果没有，那么删除后自动删除关联列表
        public Dictionary<string, bool> HaveSceneTargets = new Dictionary<string, bool>();
        public Dictionary<string, string> DictionaryList = new Dictionary<string, string>();
        public Dictionary<string, Scene> DictionaryOldList = new Dictionary<string, Scene>();

        public string doorLockSceneRemark;
        public int doorLockSceneTargetsMethod;
        public int doorLockSceneTargetsUserID;
        public byte doorLockSceneTargetsControlType;
        public byte doorLockSceneTargetSunbetID;
        public byte doorLockSceneTargetDeviceID;
        public byte doorLockSceneTargetLoopID;
        public byte doorLockSceneTargetsParameter1;
        public byte doorLockSceneTargetParameter2;
        public byte doorLockSceneParameter3;

        //布防开关的状态
        public int doorLockAlarmRemindType;
        public bool ShowMessageFormulaBar;

        /// <summary>
        /// Sets the lock's device type and display text ID each time a lock is created.
        /// </summary>
        public DoorLock()
        {
            Type = DeviceType.DoorLock;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.DoorLock;
        }

        /// <summary>
        /// 保存门锁的密码
        /// </summary>
        /// <param name="value"></param>
        public void AddDoorLockPassword(string value)
        {
            // The key uses only SubnetID and DeviceID, so subnet 1 and device 20 give "1_20", and
            // locks that share those IDs share one stored password whatever their LockNum or
            // LoopID.
            var key = SubnetID + "_" + DeviceID;
            // Removing first lets the following Add replace an earlier value for the same key
            // instead of clashing with it.
            UserConfig.Instance.RemoteDoorLockPasswordList.Remove(key);
            UserConfig.Instance.RemoteDoorLockPasswordList.Add(key, value);
            UserConfig.Instance.SaveUserConfig();
        }

        /// <summary>
        /// 门锁密码数据
        /// </summary>
        /// <returns></returns>
        public string GetDoorLockPassword()
        {
            // Returns null when nothing was saved for this key, because TryGetValue leaves the out
            // value at its default on a miss, so callers must handle null.
            string value = null;
            var key = SubnetID + "_" + DeviceID;
            UserConfig.Instance.RemoteDoorLockPasswordList.TryGetValue(key, out value);
            return value;
        }
    }

    /// <summary>
    /// 这个是门锁每个密码的实体类
    /// </summary>
    [Serializable]
    public class DoorLockPasswrodInfo
    {
        public string passwordRemark;//这是门锁密码的备注
        public string passwordImage = "";//这是密码所对应的头像
        /// <summary>
        /// -1 is the starting value until a real user password ID is assigned.
        /// </summary>
        public int userPasswordID = -1;//这是门锁密码的ID
    }

    /// <summary>
    /// 这个是门锁每个指纹的实体类
    /// </summary>
    [Serializable]
    public class DoorLockFingerprintInfo
    {
        public string fingerprintRemark;//门锁指纹模块的备注
        public string fingerprintImage = "";//门锁指纹模块的头像
        public int userFingerprintID = -1;//门锁指纹模块的ID
        /// <summary>
        /// Scene targets linked to this fingerprint; the contents can change but the list object is
        /// fixed.
        /// </summary>
        public readonly List<string> sceneFingerprintTargetList = new List<string>();
    }

    /// <summary>
    /// 这个是门锁ID模块的实体类
    /// </summary>
    [Serializable]
    public class DoorLockProximityCardInfo
    {
        public string proximityCardRemark;//门锁的ID
        public string proximityCardImage = "";//门锁ID模块的头像
        public int proximityCardID = -1;
    }

    /// <summary>
    /// 这个是门锁状态的实体类
    /// </summary>
    [Serializable]
    public class DoorLockStateAndAlarmInfo
    {
        public byte DoorLockType;     //类型编号（门锁类型）
        public int UserID;     //用户编号
        /// <summary>
        /// Falls back to "UnKnown" when no remark is set.
        /// </summary>
        public string Remark = "UnKnown"; //备注
        /// <summary>
        /// Date and time parts are separate strings, so sorting or comparing records means
        /// combining them first.
        /// </summary>
        public string DoorLockYear;     //年
        public string DoorLockMonth;   //月
        public string DoorLockDay;    //日
        public string DoorLockHour;   //时
        public string DoorLockMinute;  //分
        public string DoorLockSec;     //秒
    }

    /// <summary>
    /// One action in a door-lock scene; several fields here are int, so values such as
    /// TargetSunbetID are not held to 0–255 as the byte fields are.
    /// </summary>
    [Serializable]
    public class DoorLockSceneTargets
    {
        public byte LoopID;
        public byte Type;
        public byte SceneMethod;
        public byte UserID;
        public int TargetSerialNum;
        public int ControlType;
        public int TargetSunbetID;
        public int TargetDeviceID;
        public int TargetLoopID;
        public int Parameter1;
        public int Parameter2;
        public int Parameter3;
    }
}
