/*
 * Holds the app's per-user settings as a lazily loaded singleton that is read from and written
 * back to a local JSON file. It also defines the plain data shapes the rest of the app serializes:
 * account records, cloud request bodies, timers, sensor history rows, and LongXi and YIPanel
 * device models. UserConfig.Instance loads the file, or builds defaults, on first access.
 * SaveUserConfig writes the current object back, and RefreshUserConfig makes the next Instance
 * access reload from that file. Setting CurrentRegion resets gateway-related state and, for shared
 * homes, starts a background request for a master-account token. YIPanel keeps a static list
 * filled from stored panel files the first time the type is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Threading.Tasks;

using System.Linq;

using Newtonsoft.Json.Linq;
using Shared;
using Shared.Securitys;
using Shared.SimpleControl.Phone;
using Shared.IO;
using Xamarin.Essentials;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using ZXing.Client.Result;
using Java.Interop;

namespace Shared
{
    /// <summary>
    /// Settings object that Json.NET round-trips through the file named by configFile; its public
    /// fields and properties are what gets persisted.
    /// </summary>
    [Serializable]
    public class UserConfig
    {
        /// <summary>
        /// Backing field for Instance; null until the first successful load and set back to null by
        /// RefreshUserConfig so the next access rereads the file.
        /// </summary>
        static UserConfig instance;
        /// <summary>
        /// 首页是否显示情景方案
        /// </summary>
        public bool SceneOfGloba = false;
        /// <summary>
        /// 当前网关是否隐藏无可见控制器件的房间进行场景的关联，默认显示无可见控制器件的房间
        /// </summary>
        public bool HideInvalidRoomScene = false;
        /// <summary>
        /// Full list of device categories the app knows; the Instance getter rebuilds it on every
        /// load, so any value stored in the file is replaced.
        /// </summary>
        public List<int> DeviceTypes;
        public int SkinCode = 0;
        public UpdateVersionType UpdateVersionType;
        /// <summary>
        /// Starts at 2 when no stored value exists; the meaning of the number is defined by the
        /// code that reads it.
        /// </summary>
        public int internetStatus = 2;
        public string IgnoreUpdateVersion = string.Empty;
        /// <summary>
        /// Loop keys for dimmers whose dimming is switched off; YiPanelLightDimming.DimmingFunction
        /// is false for any CommonLoopID listed here.
        /// </summary>
        public List<string> UnEnableDimmingLight = new List<string>();
        /// <summary>
        /// Loop keys of switch loops treated as sockets; YiPanelLightSwitch.IsSocket checks its
        /// "Subnet_Device_Loop" key against this list.
        /// </summary>
        public List<string> SocketList = new List<string>();
        public string tokenID = string.Empty;
        public string phoneName = string.Empty;
        public string RemoteModeFile = string.Empty;
        public bool ShowRoomLightList = true;
        public bool ShowRoomCurtainList = true;
        public bool ShowFunctionBackground = true;
        /// <summary>
        /// Name of the file the settings are read from and saved to; static, so it is not written
        /// into the JSON.
        /// </summary>
        public static string configFile = "UserConfig";
        /// <summary>
        /// Taken from the first gateway in SetNowHomeGateways and cleared whenever CurrentRegion is
        /// assigned outside deserialization.
        /// </summary>
        public string MacMark = "";

        /// <summary>
        /// Categories hidden from the UI; filled with 18 defaults only when no usable saved
        /// settings exist, otherwise taken as stored.
        /// </summary>
        public List<int> HideDeviceTypes = new List<int>();
        public Dictionary<string, int> SkinVision = new Dictionary<string, int>();
        public Dictionary<string, int> DowlaodSkinVision = new Dictionary<string, int>();
        public string ArmPW = "00000000";
        public bool ShowAlternativeScene = true;
        public Dictionary<string, string> RemoteDoorLockPasswordList = new Dictionary<string, string>();
        public string CountryCode = "CN";
        public string SetLanguage = "";
        /// <summary>
        /// Starts at DateTime.MinValue until some other part of the app assigns a time.
        /// </summary>
        public DateTime TipUpdataVersion = DateTime.MinValue;
        public UserConfig()
        {

        }
        /// <summary>
        /// Lazily loads the singleton: reads configFile, decodes it as UTF-8, deserializes it, and
        /// falls back to a fresh object with default hidden categories when the result is null. If
        /// reading or parsing throws, the message is logged and instance can stay null, so the
        /// getter returns null and the next access tries again.
        /// </summary>
        public static UserConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        var flieByte = FileUtils.ReadFile(UserConfig.configFile);
                        var json = CommonPage.MyEncodingUTF8.GetString(flieByte);
                        UserConfig deserializeObject = null;

                        if (json != null)
                        {
                            deserializeObject = JsonConvert.DeserializeObject<UserConfig>(json);
                        }

                        // Defaults for a first run: of the 22 entries in DeviceTypes, the 18 added
                        // below are hidden, leaving AC, Lights, Curtain and Scenes visible.
                        if (deserializeObject == null)
                        {
                            instance = new UserConfig();
                            instance.HideDeviceTypes.Add(MyInternationalizationString.FoolHeat);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Monitor);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Security);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.TV);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Music);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.ElectricalControl);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Fan);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.DoorLock);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.UniversalDevice);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Environmental);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.FreshAir);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.VideoIntercom);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Thermostat);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.ACZalnetor);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Sensor);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.granite);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.SuperWireless);
                            instance.HideDeviceTypes.Add(MyInternationalizationString.Sonos);
                        }
                        else
                        {
                            instance = deserializeObject;
                        }


                        // Runs after both branches, so every load ends with the same 22-entry
                        // category list whatever the file held.
                        instance.DeviceTypes = new List<int>() {  MyInternationalizationString.AC,MyInternationalizationString.Lights,
                    MyInternationalizationString.Curtain,MyInternationalizationString.Scenes,MyInternationalizationString.SuperWireless,MyInternationalizationString.Sonos, MyInternationalizationString.FoolHeat,MyInternationalizationString.Monitor,MyInternationalizationString.Security,
                    MyInternationalizationString.TV,MyInternationalizationString.Music,MyInternationalizationString.ElectricalControl,MyInternationalizationString.Fan,MyInternationalizationString.DoorLock
                    ,MyInternationalizationString.UniversalDevice,MyInternationalizationString.Environmental,MyInternationalizationString.FreshAir,MyInternationalizationString.VideoIntercom
                    ,MyInternationalizationString.Thermostat,MyInternationalizationString.ACZalnetor,MyInternationalizationString.Sensor,MyInternationalizationString.granite};
                    }
                    catch (Exception e)
                    {
                        Utlis.WriteLine("catch::" + e.Message.ToString());
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Serializes the whole object with Json.NET and encodes the text as UTF-8, the same
        /// encoding the Instance getter uses to read it back.
        /// </summary>
        byte[] GetUserConfigBytes()
        {
            return CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Clears the singleton first, then saves this object, so the next Instance access rebuilds
        /// from the file just written, including a fresh DeviceTypes list.
        /// </summary>
        public void RefreshUserConfig()
        {
            instance = null;
            this.SaveUserConfig();
        }
        /// <summary>
        /// Overwrites configFile with the current state; there is no merge with what is already on
        /// disk.
        /// </summary>
        public void SaveUserConfig()
        {
            FileUtils.WriteFileByBytes(configFile, GetUserConfigBytes());
        }
        /// <summary>
        /// Maps SkinCode to a skin folder name: 1 gives "Phone2", while 0 and any other value give
        /// "Phone".
        /// </summary>
        public string CurrentSkinName
        {
            get
            {
                var temp = "Phone";
                if (SkinCode == 0)
                {
                    temp = "Phone";
                }
                else if (SkinCode == 1)
                {
                    temp = "Phone2";
                }
                return temp;
            }
        }
        public bool IsSetHomePageSensor = false;
        /// <summary>Per-module settings of the plan and other setting pages (UserRoom), keyed by FileFolderPath\FileName.</summary>
        public Dictionary<string, DeviceSettingInfo> DeviceSetting = new Dictionary<string, DeviceSettingInfo>();
        public class DeviceSettingInfo { public bool Visible; }
        /// <summary>
        /// Home-page sensor slots, each holding the bus address, a name and the last value shown.
        /// </summary>
        public HomePageSensor temp = new HomePageSensor(), pm25 = new HomePageSensor(), humidity = new HomePageSensor(), co2 = new HomePageSensor(), tvoc = new HomePageSensor(), formaldehyde = new HomePageSensor();
        RegionInfoRes currentRegion = new RegionInfoRes();
        /// <summary>
        /// Set only while Json.NET is populating this object, through the two callbacks below, so
        /// the CurrentRegion setter can tell a load from a user change.
        /// </summary>
        [NonSerialized]
        bool isDeserializing;
        [System.Runtime.Serialization.OnDeserializing]
        void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context) { isDeserializing = true; }
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context) { isDeserializing = false; }
        public List<RegionInfoRes> HomeLists = new List<RegionInfoRes>();
        public List<string> RometoUserInfoKeys = new List<string>();
        /// <summary>
        /// Getter never returns null: it creates an empty RegionInfoRes if needed, so callers can
        /// read HomeGateways without a null check on the region.
        /// </summary>
        public RegionInfoRes CurrentRegion
        {
            get
            {
                if (currentRegion == null)
                {
                    currentRegion = new RegionInfoRes();
                }
                return currentRegion;
            }
            set
            {
                currentRegion = value;
                // During deserialization the stored region is assigned without side effects;
                // otherwise loading the file would start a token request and reset the socket
                // state.
                if (isDeserializing) return;
                // Runs before the resets below and uses the region just assigned, so a switch to a
                // shared home starts its token fetch at once.
                this.CheckIfNeedGetMasterAccountToken();
                this.MacMark = "";
                // Switching homes drops the local encryption flag and the curtain count, so
                // neither carries over from the previous region.
                BusSocket.IsLocalEncrypt = false;
                UserDeviceView.CurtainCount = 0;
            }
        }

        /// <summary>
        /// True only when the current region has at least one gateway entry; an empty or null list
        /// gives false.
        /// </summary>
        public bool CheckHomeGateways()
        {
            if (CurrentRegion != null && CurrentRegion.HomeGateways != null && CurrentRegion.HomeGateways.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否不为空（增加需要判断的值）
        /// </summary>
        /// <returns></returns>
        public bool CheckHomeGatewaysNotEmpty()
        {
            // Adds a check that the first gateway's id is not null or empty; reads the field
            // directly because CheckHomeGateways has already made sure currentRegion exists.
            if (CheckHomeGateways() && !string.IsNullOrEmpty(currentRegion.HomeGateways[0].GatewayUniqueId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the first gateway counts. The getter returns its id in upper case, or "" when there
        /// is none; the setter stores the value as given, without changing its case.
        /// </summary>
        public string GatewayMAC
        {
            get
            {
                if (CheckHomeGatewaysNotEmpty())
                {
                    return currentRegion.HomeGateways[0].GatewayUniqueId.ToUpper();
                }

                return "";
            }
            set
            {
                if (CheckHomeGateways())
                {
                    currentRegion.HomeGateways[0].GatewayUniqueId = value;
                }
                else
                {
                    // With no gateway list, the setter creates a one-element list holding the new
                    // id, replacing any empty list.
                    if (currentRegion != null)
                    {
                        HomeGateways homeGateways = new HomeGateways() { GatewayUniqueId = value };
                        List<HomeGateways> item = new List<HomeGateways>();
                        item.Add(homeGateways);
                        currentRegion.HomeGateways = item;
                    }
                }
            }
        }

        public string CurScene = string.Empty;
        public string LocalEncryptKey = string.Empty;//本地AES加密密钥（新)
        /// <summary>
        /// 设置本地密钥
        /// </summary>
        /// <param name="KEY"></param>
        public void SetLocalEncryptKey(string KEY)
        {
            try
            {
                var temp = new byte[16];
                var keyTemp = System.Text.Encoding.ASCII.GetBytes(KEY);
                Array.Copy(keyTemp, 0, temp, 0, 16 < keyTemp.Length ? 16 : keyTemp.Length);//复制数组
                LocalEncryptKey = System.Text.Encoding.ASCII.GetString(temp);
            }
            catch { }
        }

        public bool EncryptedPasswordCorrect = true;//验证加密密钥正确（如果修改了密钥UDP应该重新连接）


        /// <summary>
        /// Returns the current region's IsOthreShare flag, or false when the singleton could not be
        /// loaded.
        /// </summary>
        public static bool IsAdministrator
        {
            get
            {
                if (UserConfig.Instance == null || UserConfig.Instance.CurrentRegion == null)
                {
                    return false;
                }
                return UserConfig.Instance.CurrentRegion.IsOthreShare;
            }
        }

        /// <summary>
        /// Replaces the region's gateway list with one entry per returned gateway, in order,
        /// keeping only their unique ids, and takes MacMark from the first entry. A null or empty
        /// list leaves everything unchanged. MacMark is written to the singleton rather than to
        /// this object, and exceptions are swallowed.
        /// </summary>
        public void SetNowHomeGateways(List<GatewayRes> mGatewayDataList)
        {
            try
            {
                if (currentRegion != null && mGatewayDataList != null && mGatewayDataList.Count > 0)
                {
                    List<HomeGateways> item = new List<HomeGateways>();

                    foreach (var Gateway in mGatewayDataList)
                    {
                        HomeGateways homeGateways = new HomeGateways();
                        homeGateways.GatewayUniqueId = Gateway.GatewayUniqueId;
                        item.Add(homeGateways);
                    }

                    currentRegion.HomeGateways = item;
                    UserConfig.Instance.MacMark = mGatewayDataList[0].MacMark;
                }
            }
            catch { }
        }


        public string MasterAccountToken = "";
        public string MasterAccountRequestBaseUrl = "";
        /// <summary>
        /// For shared homes only, fetches a master-account request token and base URL on a
        /// background task and stores them on the singleton. bGetting stops a new fetch while one
        /// is running, and is cleared in finally whether or not the request succeeds. Failures are
        /// silent and leave the previous token in place.
        /// </summary>
        public void CheckIfNeedGetMasterAccountToken()
        {
            if (this.bGetting) return;
            if (this.CurrentRegion != null && this.CurrentRegion.IsOthreShare)
            {
                Task.Run(() =>
                {
                    try
                    {
                        this.bGetting = true;
                        var json = JsonConvert.SerializeObject(new GetSharedHomeApiControlObj()
                        {
                            LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                            MainAccountId = this.CurrentRegion.MainUserDistributedMark,
                            SharedHid = this.CurrentRegion.Id
                        });
                        ResponsePackNew responsePackNew = MainPage.RequestHttpsNew(API.GetSharedHomeApiControl, json);
                        // The state code is compared case-insensitively, so "success" also counts;
                        // any other code leaves the token and URL untouched.
                        if (responsePackNew.StateCode.ToUpper() == "SUCCESS")
                        {
                            var res = JsonConvert.DeserializeObject<MemberAdministratorResult>(responsePackNew.ResponseData.ToString());
                            if (res != null)
                            {
                                UserConfig.Instance.MasterAccountToken = res.RequestToken;
                                UserConfig.Instance.MasterAccountRequestBaseUrl = res.RequestBaseUrl;
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.bGetting = false;
                    }
                });
            }
        }

        private bool bGetting = false;

    }

    /// <summary>
    /// Plain holder for one home-page sensor: its bus address (subnet, device, loop), a display
    /// name and the last value.
    /// </summary>
    public class HomePageSensor
    {
        public byte SubnetID;
        public byte DeviceID;
        public byte LoopID;
        public string Name;
        public double values;
    }

    /// <summary>
    /// LongXi air-conditioner module that groups seven sub-units, each stored in its own file whose
    /// path is kept in LongXiDevicePaths.
    /// </summary>
    [Serializable]
    public class LongXiModule : AC
    {

        public LongXiModule()
        {
            Type = DeviceType.LongXiAC;
            DeviceTextID = MyInternationalizationString.AC;
        }

        /// <summary>
        /// One path per sub-unit; index i corresponds to LongXiDeviceType i + 1 in LongXiACs.
        /// </summary>
        public string[] LongXiDevicePaths = new string[7];

        /// <summary>
        /// Each access rereads all seven files and returns a new array, so changes made to a
        /// returned element are not kept unless saved elsewhere. When a file yields null, a blank
        /// unit is created whose LongXiDeviceType is its index plus one; for example, a missing
        /// file at index 4 gives type 5.
        /// </summary>
        public LongXiAC[] LongXiACs
        {
            get
            {
                var ac = new LongXiAC[7];

                var type0 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[0])));
                if (type0 == null)
                {
                    type0 = new LongXiAC()
                    {
                        LongXiDeviceType = 1
                    };
                }

                var type1 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[1])));
                if (type1 == null)
                {
                    type1 = new LongXiAC()
                    {
                        LongXiDeviceType = 2
                    };
                }

                var type2 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[2])));
                if (type2 == null)
                {
                    type2 = new LongXiAC()
                    {
                        LongXiDeviceType = 3
                    };
                }

                var type3 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[3])));
                if (type3 == null)
                {
                    type3 = new LongXiAC()
                    {
                        LongXiDeviceType = 4
                    };
                }

                var type4 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[4])));
                if (type4 == null)
                {
                    type4 = new LongXiAC()
                    {
                        LongXiDeviceType = 5
                    };
                }

                var type5 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[5])));
                if (type5 == null)
                {
                    type5 = new LongXiAC()
                    {
                        LongXiDeviceType = 6
                    };
                }

                var type6 = JsonConvert.DeserializeObject<LongXiAC>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(LongXiDevicePaths[6])));
                if (type6 == null)
                {
                    type6 = new LongXiAC()
                    {
                        LongXiDeviceType = 7
                    };
                }

                ac[0] = type0;
                ac[1] = type1;
                ac[2] = type2;
                ac[3] = type3;
                ac[4] = type4;
                ac[5] = type5;
                ac[6] = type6;

                return ac;
            }
        }
    }

    /// <summary>
    /// One LongXi sub-unit with extra readings (wave, heating, antifreeze, outdoor temperature,
    /// humidity, TVOC, PM2.5) on top of the AC state it inherits.
    /// </summary>
    [Serializable]
    public class LongXiAC : AC
    {
        public int LongXiDeviceType;

        public byte Wave;
        public byte ElectricHeating;
        public byte Antifreeze;
        public byte OutTemp;
        public byte Humidity;
        public int TVOC;
        public int PM25;


        public LongXiAC()
        {
            Type = DeviceType.LongXiAC;
            DeviceTextID = MyInternationalizationString.AC;
        }

        /// <summary>
        /// SetMode 0 gives the "cooling" label; every other mode is shown as "auto".
        /// </summary>
        public string modeText
        {
            get
            {
                if (SetMode == 0)
                {
                    return "制冷";
                }

                return "自动";
            }
        }

        /// <summary>
        /// SetFanSpeed 3 gives the low-fan label and 2 the medium one; any other value, including 0
        /// and 1, shows high.
        /// </summary>
        public string windText
        {
            get
            {
                if (SetFanSpeed == 3)
                {
                    return "低风";
                }
                else if (SetFanSpeed == 2)
                {
                    return "中风";
                }

                return "高风";
            }
        }
    }

    /// <summary>
    /// Saved account list. accountFile is private, so Json.NET does not write it, and the list is
    /// saved as UTF-8 JSON under that name.
    /// </summary>
    [Serializable]
    public class AccountListDB
    {
        string accountFile = "AccountListDB";
        public List<string> account = new List<string>();
        public Dictionary<string, AccountInfo> AccountInfo = new Dictionary<string, AccountInfo>();

        public void SaveAccountListDB()
        {
            FileUtils.WriteFileByBytes(accountFile, GetAccountListDBBytes());
        }

        byte[] GetAccountListDBBytes()
        {
            return CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(this));
        }
    }

    [Serializable]
    public class AccountInfo
    {
        /// <summary>
        /// Holds only the encrypted form of the password; the Password property encrypts on set and
        /// decrypts on get with EncryptionService.
        /// </summary>
        string aesPassword = "";
        public string Password
        {
            get
            {
                return EncryptionService.AesDecryptTopic(aesPassword, "YOUR_AES_KEY_16B");
            }
            set
            {
                aesPassword = EncryptionService.AesEncryptTopic(value, "YOUR_AES_KEY_16B");
            }
        }
        /// <summary>
        /// Account data kept with the password: the user's profile and the list of regions (homes)
        /// last known for the account.
        /// </summary>
        public UserInfo UserInfo = new UserInfo();
        public List<RegionInfoRes> RegionList = new List<RegionInfoRes>();
    }

    #region 用户调用ON接口
    /// <summary>
    /// Request body naming a gateway MAC and region id. Like the other request classes below, its
    /// public field names become the JSON keys when serialized with Json.NET.
    /// </summary>
    [Serializable]
    public class GatewayByRegionListToONObj
    {
        public string MAC;
        public string RegionID;
    }

    [Serializable]
    public class DelGatewayByMacObj
    {
        public string MAC;

    }
    //
    //摘要:
    //     登录
    [Serializable]
    public class LoginObj
    {


        /// <summary>
        /// Account, password and company code sent together for login.
        /// </summary>
        public string Account;

        public string Password;

        public int Company;
    }
    //是否存在的账户
    [Serializable]
    public class IsExistingAccountObj
    {
        //
        //摘要:
        //     邮箱
        public string Account;


    }
    //
    //摘要:
    //     注册
    [Serializable]
    public class SignInObj
    {


        /// <summary>
        /// Registration fields; Language is sent with the account and password.
        /// </summary>
        public string Account;

        public string Password;

        public string Language;

        public int Company;
    }

    //
    //摘要:
    //     手机号注册
    [Serializable]
    public class SignPhoneObj
    {
        /// <summary>
        /// Phone registration sends only the number and company code.
        /// </summary>
        public string Phone;

        public int Company;
    }


    //验证短信验证码
    [Serializable]
    public class ValidateSmsCodeObj
    {
        //
        //摘要:
        //     手机号
        public string Phone;
        //
        //摘要:
        //     验证码
        public string Code;
    }

    //
    //摘要:
    //     邮箱忘记密码
    [Serializable]
    public class ForgetPasswordObj
    {


        /// <summary>
        /// Forgotten-password request identified by account and company code.
        /// </summary>
        public string Account;

        public int Company;
    }

    [Serializable]
    public class ForgetPasswordActionObj
    {
        /// <summary>
        /// Account and the new password to set.
        /// </summary>
        public string Account;

        public string Password;
    }

    //
    //摘要:
    //     更改密码
    [Serializable]
    public class UpdatePasswordObj
    {


        /// <summary>
        /// Password change sends the old and the new password together.
        /// </summary>
        public string OldPassword;

        public string Password;
    }
    //
    //摘要:
    //     修改个人信息-不包括密码
    [Serializable]
    public class UpdateUserInformationObj
    {
        //
        //摘要:
        //     国
        public string Country;
        //
        //摘要:
        //     省
        public string City;

        /// <summary>
        /// Company is text here, while the login and registration bodies send it as an int.
        /// </summary>
        public string Company;
        //
        //摘要:
        //     联系方式（电话）
        public string Contact;

    }
    //绑定手机
    //POST API/Account/BindPhone
    [Serializable]
    public class BindPhoneObj
    {
        /// <summary>
        /// Phone number to bind to the account.
        /// </summary>
        public string Phone;


    }

    //语言
    [Serializable]
    public class UpdateUserLanguageObj
    {
        /// <summary>
        /// 简体中文   ChineseSimplified
        ///繁体中文   ChineseTraditional
        ///英文   English
        ///阿拉伯语   Arabic
        ///马来文   Malay
        /// </summary>
        public string Language;
    }
    #endregion
    #region 用户调用ON接口分享

    //
    //摘要:
    //     获取子账户列表
    [Serializable]
    public class GetSubAccountListObj
    {

    }

    //
    //摘要:
    //     添加子用户
    [Serializable]
    public class SignSubAccountObj
    {


        /// <summary>
        /// Sub-account creation fields; Remark is free text shown with the sub-account.
        /// </summary>
        public string Email;

        public string Password;

        public string Remark;
    }

    //
    //摘要:
    //     编辑子用户
    [Serializable]
    public class EditSubAccountObj
    {

        /// <summary>
        /// Id selects the sub-account to edit; the other fields carry the new values.
        /// </summary>
        public int Id;


        public string Email;

        public string Password;

        public string Remark;
    }
    //
    //摘要:
    //     删除子用户
    [Serializable]
    public class RemoveSubAccountObj
    {


        /// <summary>
        /// Sub-accounts are removed by email rather than by Id.
        /// </summary>
        public string Email;
    }

    [Serializable]
    public class DisableDebugObj
    {
        //
        //摘要:
        //     注册的用户名
        public string Account;
    }
    //
    //摘要:
    //     启用调试账户.
    [Serializable]
    public class EnableDebugObj
    {
        //
        //摘要:
        //     注册的用户名
        public string Account;
    }
    #endregion
    #region 用户调用ON接口消息通知

    //添加消息通知
    //POST API/Message/AddMessage

    [Serializable]
    public class AddMessageObj
    {
        //
        //摘要:
        //     SubnetID
        public int SubnetID;
        //
        //摘要:
        //     DeviceID
        public int DeviceID;

        /// <summary>
        /// Loop or switch number on the device the message is tied to.
        /// </summary>
        public int SwitchNum;
        //
        //摘要:
        //     消息模式
        public int MessageMode;

        /// <summary>
        /// Byte array; Json.NET writes byte arrays as base64 strings.
        /// </summary>
        public byte[] AlarmEmail;

        public string DetailMessage;

        /// <summary>
        /// 网关MAC
        /// </summary>
        public string MAC;
    }

    //编辑消息通知
    //POST API/Message/EduitMessage

    [Serializable]
    public class EduitMessageObj
    {
        //
        //摘要:
        //     ID
        public int Id;
        //
        //摘要:
        //     SubnetID
        public int SubnetID;
        //
        //摘要:
        //     DeviceID
        public int DeviceID;

        /// <summary>
        /// Same shape as AddMessageObj, plus the Id of the message to change.
        /// </summary>
        public int SwitchNum;
        //
        //摘要:
        //     消息模式
        public int MessageMode;

        public byte[] AlarmEmail;

        public string DetailMessage;

        public string MAC;
    }

    //获取消息通知列表
    //POST API/Message/MessageListFromUser


    [Serializable]
    public class MessageListFromUserObj
    {

    }

    #endregion
    #region 向ON中添加房间及网关
    //云端添加网关提交json

    [Serializable]
    public class AddHomeAndGatewayByONObj
    {

        /// <summary>
        /// Region and gateway MAC sent together to add a home and its gateway.
        /// </summary>
        public string Region;

        public string MAC;
    }

    //云端获取家庭列表接口提交json
    [Serializable]
    public class HomeListObj
    {
    }





    //编辑MAC提交json

    [Serializable]
    public class EditMACByONObj
    {

        /// <summary>
        /// Id picks the record whose MAC is replaced.
        /// </summary>
        public string MAC;

        public int Id;

    }

    //编辑MAC提交json

    [Serializable]
    public class EditMACByHomeId
    {

        /// <summary>
        /// Same change as EditMACByONObj, but the record is chosen by region id instead of a
        /// numeric Id.
        /// </summary>
        public string MAC;

        public string RegionID;

    }

    //删除家庭提交json

    [Serializable]
    public class DeleteHomeObj
    {

        /// <summary>
        /// Id of the home to delete, sent as text.
        /// </summary>
        public string Id;
    }

    //断电保存,上传当前所有设备的数据
    [Serializable]
    public class UploadDevicesObjGateway
    {
        /// <summary>
        /// Gateway identity and credentials sent with a device upload.
        /// </summary>
        public string MAC;
        public string Password;
        public string UserName;
        public string ProjectName;
        public string RegionID;
    }


    //断电保存,上传当前所有设备的数据
    [Serializable]
    public class UploadDevicesObj
    {
        //实际业务填写字段
        public string DeviceName;
        /// <summary>
        /// One device row of the upload: name, type, bus address, and the gateway and region it
        /// belongs to.
        /// </summary>
        public string DeviceType;
        public int SubnetID;
        public int DeviceID;
        public int LoopID;
        public string MAC;
        public string RegionID;
    }




    //网关列表上传json

    [Serializable]
    public class GatewayListObj
    {

    }

    //网关MAC修改json

    [Serializable]
    public class GatewayMACObj
    {

        /// <summary>
        /// Base for GatewayObj, which inherits MAC and Id from here.
        /// </summary>
        public string MAC;
        public int Id;
    }

    //网关提交json

    [Serializable]
    public class GatewayObj : GatewayMACObj
    {
        /// <summary>
        /// 账号密码生成的用户名密码字符串
        /// </summary>
        public string Password;

        /// <summary>
        /// 网关的用户账号密码
        /// </summary>
        public string ProjectName;

        /// <summary>
        /// Gateway login name; sent with Password and ProjectName.
        /// </summary>
        public string UserName;

        /// <summary>
        /// 房间Id
        /// </summary>
        public string Region;


    }



    //网关列表提交json
    [Serializable]
    public class GatewayByRegionListObj
    {
        /// <summary>
        /// 房间Id
        /// </summary>
        public string RegionID;
    }


    //云端获取网关所有设备

    [Serializable]
    public class DeviceListObj
    {

    }



    /// <summary>
    /// Gateway to delete, selected by numeric Id.
    /// </summary>
    [Serializable]
    public class DelGatewayObj
    {

        public int Id;
    }



    [Serializable]
    public class EditGatewayMACByONObj
    {

        /// <summary>
        /// Id is text here, while DelGatewayObj and GatewayMACObj use an int.
        /// </summary>
        public string Id;

        public string MAC;

    }

    #endregion
    #region APP上传云端备份
    [Serializable]
    public class AddFolderObj
    {
        /// <summary>
        /// Folder name and the parent level it is created under.
        /// </summary>
        public string LevelID;
        public string Name;
    }
    [Serializable]
    public class GetUserFolderObj
    {
        /// <summary>
        /// Level whose folders are requested; sent as text, while the backup list and upload bodies
        /// use an int level.
        /// </summary>
        public string LevelID;
    }
    [Serializable]
    public class UserBackupListObj
    {
        /// <summary>
        /// Level whose backups are listed.
        /// </summary>
        public int LevelID;
    }
    [Serializable]
    public class BackupDetailObj
    {
        /// <summary>
        /// Id of the backup whose details are requested.
        /// </summary>
        public int Id;
    }

    [Serializable]
    public class AddUserBackupObj
    {
        public string Name;
        /// <summary>
        /// Backup content; Json.NET sends the byte array as a base64 string.
        /// </summary>
        public byte[] DetailByte;
        public int LevelID;
    }
    [Serializable]
    public class DeleteFolderDataObj
    {
        /// <summary>
        /// Id of the folder or backup entry to delete.
        /// </summary>
        public int Id;
    }
    #endregion
    #region 温湿度传感器相关
    [Serializable]
    public class GetSensorPushHistory
    {
    }

    public class SensorPushHistory
    {
        /// <summary>
        /// 前往查询的网关Mac
        /// </summary>
        public string MAC { get; set; }
        /// <summary>
        /// Bus address of the sensor loop whose history is queried.
        /// </summary>
        public int SubnetID { get; set; }
        public int DeviceID { get; set; }
        public int LoopID { get; set; }
        public int LargeType { get; set; }
        public int SmallType { get; set; }
        /// <summary>
        /// Month and query type that bound the history request.
        /// </summary>
        public int NowMonth { get; set; }
        public QueryType QueryType { get; set; }
        /// <summary>
        /// Local UTC offset in whole hours from the "%z" format: "+8" gives 8 and "-5" gives -5; a
        /// +5:30 zone gives 5 because minutes are dropped. Any failure gives 0.
        /// </summary>
        public int LocalTimeZone
        {
            get
            {
                try
                {
                    var timezone = DateTime.Now;
                    return Convert.ToInt32(timezone.ToString("%z"));
                }
                catch
                {
                    return 0;
                }

            }
        }
    }

    /// <summary>
    /// One history point: the measured value and its UTC timestamp.
    /// </summary>
    public class SensorPushHistoryRes
    {
        public float TargetValue { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
    #endregion
    /// <summary>
    /// Stored timer entry; ControlDeviceData holds the devices to control as a JSON string.
    /// </summary>
    [Serializable]
    public class Timer
    {
        /// <summary>
        /// Identifier of this timer, kept as a string.
        /// </summary>
        public string Guid { get; set; }
        /// <summary>
        /// 名字
        /// </summary>
        public string TimerName { get; set; }

        /// <summary>
        /// 房间id
        /// </summary>
        public string RegionID { get; set; }

        /// <summary>
        /// 执行时间
        /// </summary>
        public string ExecutionTime { get; set; }

        /// <summary>
        /// 周期参数
        /// </summary>
        public string Periodicity { get; set; }

        /// <summary>
        /// 是否启动
        /// </summary>
        public bool IsStart { get; set; }

        /// <summary>
        /// 定时器的类型  整点触发和获取系统唤醒
        /// </summary>
        public TimerType TimerType { get; set; }
        /// <summary>
        /// 控制设备的数据，json化后的
        /// </summary>
        public string ControlDeviceData { get; set; }

        /// <summary>
        /// 定时器关联的房间名字，仅用来在列表界面展示
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 时区
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// 定时器重复参数，（显示界面显示用）
        /// </summary>
        public string ShowPeriodicity { get { return Periodicity + TimeZone.ToString(); } }
    }

    /// <summary>
    /// Target of a timer or command: a device path, bus address, command code and optional raw
    /// bytes to send.
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 设备简洁路径
        /// </summary>
        public string DevicePath { get; set; }
        /// <summary>
        /// 设备类型 1、灯光 2、窗帘 3、空调 5、地暖 
        /// </summary>
        public int DeviceType { get; set; }
        /// <summary>
        /// 子网id
        /// </summary>
        public byte SubnetID { get; set; }
        /// <summary>
        /// 设备id
        /// </summary>
        public byte DeviceID { get; set; }
        /// <summary>
        /// 回路id
        /// </summary>
        public byte LoopID { get; set; }
        /// <summary>
        /// 具体命令
        /// </summary>
        public int Command { get; set; }
        /// <summary>
        /// 自定义命令的发送内容
        /// </summary>
        public byte[] SendBytes { get; set; }
    }

    #region YIPanel

    /// <summary>
    /// Stored YI panel: its bus address, name, and the devices, scenes and device-type entries read
    /// from it.
    /// </summary>
    [Serializable]
    public class YIPanel
    {
        public YIPanel()
        {
        }

        public byte SubnetID;
        public byte DeviceID;
        /// <summary>
        /// Shared list of all panels, filled once from storage by the static constructor.
        /// </summary>
        public static List<YIPanel> yIPaneList;

        /// <summary>
        /// Runs before first use of YIPanel, so the list is never null; an exception thrown by
        /// ReadPanel here surfaces as a TypeInitializationException.
        /// </summary>
        static YIPanel()
        {
            yIPaneList = new List<YIPanel>();
            ReadPanel();
        }
        public static YIPanel Current { get; set; }

        /// <summary>
        /// Loads panels only while the list is empty, so repeated calls do not add duplicates. A
        /// file is used when its name starts with "Equipment_YIPanel_" and splits into exactly four
        /// parts on '_', such as "Equipment_YIPanel_1_20". Only Name, SubnetID and DeviceID are
        /// read from each file; the device and scene lists start empty.
        /// </summary>
        public static void ReadPanel()
        {
            if (yIPaneList.Count == 0)
            {
                var files = FileUtils.ReadFiles(true);
                foreach (var name in files.FindAll((obj) =>
                {
                    var temp = obj.Split('_');
                    return obj.StartsWith("Equipment_YIPanel_") && temp.Length == 4;
                }))
                {
                    var content = System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(name));
                    if (content != null)
                    {
                        JObject jo = JObject.Parse(content);
                        if (jo != null)
                        {

                            var panel = new YIPanel()
                            {
                                Name = jo["Name"]?.ToString(),
                                SubnetID = jo.Value<byte>("SubnetID"),
                                DeviceID = jo.Value<byte>("DeviceID"),
                            };
                            yIPaneList.Add(panel);
                        }
                    }

                }
            }
        }

        public string Name = "";
        /// <summary>
        /// Every panel reports ModuleType.YIPanel.
        /// </summary>
        public ModuleType Type = ModuleType.YIPanel;

        public List<YiPanelCommon> yIPaneDeviceList = new List<YiPanelCommon>();

        public List<YiPanelScene> yIPanelSceneList = new List<YiPanelScene>();

        /// <summary>
        /// Device category entries read from the panel, each a large type, subtype and loop count.
        /// </summary>
        public List<DeviceIfon> DeviceTypeList = new List<DeviceIfon>();  // YiPanelDevice 的设备大类型和小类型
    }

    /// <summary>
    /// One device category entry of a panel: large type, subtype and loop count.
    /// </summary>
    [Serializable]
    public class DeviceIfon
    {
        public byte largeclass; // 大类型

        public byte subclass;  // 子类型

        public byte channelnumber;  // 回路数
    }

    /// <summary>
    /// AC state reported through a YI panel, with temperatures per mode and the mode and fan speed
    /// currently set.
    /// </summary>
    [Serializable]
    public class YiPanelAC : YiPanelCommon
    {
        /// <summary>
        /// 温度进位方案
        /// </summary>
        public byte TemperatureMode;
        /// <summary>
        /// 指示温度
        /// </summary>
        public byte IndoorTemperature;
        /// <summary>
        /// 制冷设置温度
        /// </summary>
        public byte CoolTemperature;
        /// <summary>
        /// 制热设置温度
        /// </summary>
        public byte HeatTemperature;
        /// <summary>
        /// 自动设置温度
        /// </summary>
        public byte AutoTemperature;

        /// <summary>
        /// Stored beside the per-mode set temperatures.
        /// </summary>
        public byte ChuShiTemperature;
        /// <summary>
        /// 当前模式和当前风速
        /// </summary>
        public byte RealModeAndFanSpeed;

        public byte Power;


        public byte SetMode;
        /// <summary>
        /// 设置风速
        /// </summary>
        public byte SetFanSpeed;
        /// <summary>
        /// 0无闪烁 1灭 2亮
        /// </summary>
        public byte ShaoFanMode;
        /// <summary>
        /// 设置温度
        /// </summary>
        public byte SetTemperature = 25;


        /// <summary>
        /// Default image paths for the fan and mode icons.
        /// </summary>
        public string Windpicture = "AC/ACAuto.png";

        public string Modepicture = "AC/ACRefrigeration.png";
    }

    /// <summary>
    /// ShareBus 空调的对象模型
    /// </summary>
    public class PanelAC : AC
    {
        public byte PropertyValue;//设备状态

        public byte large;//大类型

        public byte sub;//小类型

        public byte channelnumber;//回路号

        public byte typevalue;//类型码
    }


    /// <summary>
    /// YiPanelDevice 的设备模型
    /// </summary>
    public class YiPanelCommon : Common
    {
        public byte PropertyValue;//设备状态

        public byte large;//大类型

        public byte sub;//小类型

        public byte channelnumber;//回路号

        public byte typevalue;//类型码

    }

    /// <summary>
    /// Curtain driven through a YI panel; its constructor sets the curtain device type and text id.
    /// </summary>
    [Serializable]
    public class YiPanelCurtainModel : YiPanelCommon
    {
        public YiPanelCurtainModel()
        {
            Type = DeviceType.CurtainModel;
            DeviceTextID = MyInternationalizationString.Curtain;
        }

        /// <summary>
        /// Current open or closed state reported for the curtain.
        /// </summary>
        public CurtainStatus Status;
        //窗帘开合时间，开100%时间控制器窗帘全开，开0%时间控制器窗帘全关
        public int RunTime;

    }


    /// <summary>
    /// Roller blind driven through a YI panel; the existing comments give the ranges of its
    /// progress, motor direction and speed fields.
    /// </summary>
    [Serializable]
    public class YiPanelCurtainRoller : YiPanelCommon
    {
        public YiPanelCurtainRoller()
        {
            Type = DeviceType.CurtainRoller;
            DeviceTextID = MyInternationalizationString.Curtain;
        }

        /// <summary>
        /// 卷帘开合状态
        /// </summary>
        public CurtainStatus Status;
        /// <summary>
        /// 卷帘窗帘开合百分比 0%-100%（0-255）
        /// </summary>
        public byte CurtainProress;
        /// <summary>
        /// 电机转向、0 停止、1－127  正向（加百分比）；128－255 反向（减百分比）
        /// </summary>
        public byte MotorRotation;
        /// <summary>
        /// 速度 0.5微米/秒（0－100）
        /// </summary>
        public double Speed;
    }

    /// <summary>
    /// Floor-heating controller driven through a YI panel; its constructor sets the floor-heating
    /// type and text id.
    /// </summary>
    [Serializable]
    public class YiPanelFoolHeat : YiPanelCommon
    {

        /// <summary>
        /// 工作模式
        /// </summary>
        public byte WorkingMode;
        /// <summary>
        /// 温度来源和显示类型
        /// </summary>
        public byte TemperatureTypeValue;
        /// <summary>
        /// 温度控制器 显示摄氏度/华氏度
        /// </summary>
        public byte TemperatureType;
        /// <summary>
        /// 平日温度
        /// </summary>
        public byte NormalTemperature;
        /// <summary>
        /// 白天温度
        /// </summary>
        public byte DayTemperature;
        /// <summary>
        /// 夜间温度
        /// </summary>
        public byte NightTemperature;
        /// <summary>
        /// 外出温度
        /// </summary>
        public byte AwayTemperature;
        /// <summary>
        /// Timer byte of the controller; its meaning is set by the code that reads it.
        /// </summary>
        public byte Timer;
        /// <summary>
        /// 工作状态，开启关闭温控器；蓝色图片对应被开启，白色关闭
        /// </summary>
        public byte Status;
        /// <summary>
        /// 开关PWD密码标志
        /// </summary>
        public byte PWDStatus;
        /// <summary>
        /// 温度控制器的开关PWD密码
        /// </summary>
        public byte PWDValue;
        /// <summary>
        /// 浇水控制标志
        /// </summary>
        public byte WateringFlag;
        /// <summary>
        /// Watering duration that goes with WateringFlag.
        /// </summary>
        public byte WateringTime;
        /// <summary>
        /// 比例，积分参数
        /// </summary>
        public byte PIDSpeed;
        /// <summary>
        /// 室内温度
        /// </summary>
        public byte IndoorTemperature;
        /// <summary>
        /// 地面温度
        /// </summary>
        public byte FloorTemperature;

        /// <summary>
        /// Starts at 5 until a value is reported.
        /// </summary>
        public byte WorkingTemperature  = 5;

        public YiPanelFoolHeat()
        {
            Type = DeviceType.FoolHeat;
            DeviceTextID = MyInternationalizationString.FoolHeat;
        }
    }
    /// <summary>
    /// HVAC unit that reuses every YiPanelAC field and changes only the device type.
    /// </summary>
    [Serializable]
    public class YiPanelHVAC : YiPanelAC
    {
        public YiPanelHVAC()
        {
            Type = DeviceType.HVAC;
            DeviceTextID = MyInternationalizationString.AC;
        }
    }

    [Serializable]
    public class YiPanelLightDimming : YiPanelCommon
    {
        public YiPanelLightDimming()
        {
            Type = DeviceType.LightDimming;
            DeviceTextID = MyInternationalizationString.Lights;
        }


        /// <summary>
        /// Dimming is on unless this loop's CommonLoopID appears in
        /// UserConfig.UnEnableDimmingLight; every read goes through the singleton, so it reflects
        /// the current settings.
        /// </summary>
        public bool DimmingFunction
        {
            get
            {
                return !UserConfig.Instance.UnEnableDimmingLight.Contains(CommonLoopID);
            }
        }

        /// <summary>
        /// 当前亮度
        /// </summary>
        public byte CurrentBrightness;
        /// <summary>
        /// 高延时时间
        /// </summary>
        public byte DelayTimeHeight;
        /// <summary>
        /// 低延时时间
        /// </summary>

        public byte DelayTimeLow;

        /// <summary>
        /// 最小亮度
        /// </summary>
        public byte Minimum;
        /// <summary>
        /// 最大亮度
        /// </summary>
        public byte MaxLevel;
        /// <summary>
        /// 自定义延时时间开
        /// </summary>
        public byte CustomDelayTimeOpen;
        /// <summary>
        /// 自定义延时时间关
        /// </summary>
        public byte CustomDelayTimeClose;
        /// <summary>
        /// 上一次开回路的亮度
        /// </summary>
        public byte LastOpenBrightness = 100;
    }

    [Serializable]
    public class YiPanelLightSwitch : YiPanelCommon
    {

        public YiPanelLightSwitch()
        {
            Type = DeviceType.LightSwitch;
            DeviceTextID = MyInternationalizationString.ElectricalControl;
        }

        /// <summary>
        /// 当前亮度
        /// </summary>
        public byte CurrentBrightness;
        /// <summary>
        /// 高延时时间
        /// </summary>
        public byte DelayTimeHeight;
        /// <summary>
        /// 低延时时间
        /// </summary>

        public byte DelayTimeLow;

        /// <summary>
        /// Read through the singleton on each access, so adding or removing the key in SocketList
        /// changes the result at once.
        /// </summary>
        public bool IsSocket { get { return UserConfig.Instance.SocketList.Contains(CommonLoopID); } }

        /// <summary>
        /// Builds the key used in SocketList and UnEnableDimmingLight: subnet 1, device 20, loop 3
        /// give "1_20_3".
        /// </summary>
        public string CommonLoopID => SubnetID.ToString() + "_" + DeviceID.ToString() + "_" + LoopID.ToString();

    }


    #endregion

}
