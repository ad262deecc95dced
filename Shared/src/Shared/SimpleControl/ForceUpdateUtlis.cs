/*
 * Handles app version checks, push sign-out and setting up a remote gateway through one shared
 * instance that is created lazily. CheckIfNeedForceUpdate posts the login token on a worker thread
 * and deserializes the reply into ForceUpdateInfo. It then passes that reply to
 * ShowForceUpdateDialog on the main thread, which builds a dialog whose buttons depend on
 * UpdateType. CheckAndBuildGateway also runs on a worker thread: it scans local Equipment_ files
 * for a gateway whose MAC matches UserConfig.GatewayMAC. Only when none matches does it fetch the
 * bound bus gateway from the server and save it as a OnePortBus device.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using SharedMethod;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl
{

    public class ForceUpdateUtlis
    {
        /// <summary>
        /// Backing field for Current; stays null until Current is first read.
        /// </summary>
        static ForceUpdateUtlis m_Current;
        public static ForceUpdateUtlis Current
        {
            get
            {
                // Created on first access and returned unchanged on every later access.
                if (m_Current == null)
                {
                    m_Current = new ForceUpdateUtlis();
                }
                return m_Current;
            }
        }

        /// <summary>
        /// 退出登录，注销推送注册ID.
        /// </summary>
        public void SignOut()
        {
            // The push registration ID sent to the server is the tokenID held in UserConfig,
            // wrapped in a RegIDObj.
            var json = JsonConvert.SerializeObject(new RegIDObj() { RegID = UserConfig.Instance.tokenID });
            Utlis.WriteLine("SignOut :" + json);
            var res=MainPage.RequestHttps("SignOut", json, true, false, "");
            // StateCode is upper-cased, so any casing of SUCCESS counts; either outcome is only
            // logged and no local state changes.
            if (res.StateCode.ToUpper() == "SUCCESS")
            {
                Utlis.WriteLine("SignOut SUCCESS");
            }
            else
            {
                Utlis.WriteLine("SignOut fail");
            }
        }


        /// <summary>
        /// UpdateType 0 shows nothing, 1 is an optional update the user can skip for one version, 2
        /// is a forced update, and any other value gets a dialog with only a Close button.
        /// </summary>
        public void ShowForceUpdateDialog(ForceUpdateInfo mForceUpdateInfo)
        {
            if (mForceUpdateInfo.UpdateType == 0)  //不需要更新.
            {
                return;
            }
            else if (mForceUpdateInfo.UpdateType == 1 && UserConfig.Instance.IgnoreUpdateVersion == mForceUpdateInfo.NewVersion)
            {//普通更新又刚好设置了忽略此版本.
                // Skipping applies only to optional updates; a forced update (type 2) is shown
                // even when its version equals IgnoreUpdateVersion.
                return;
            }


            Dialog updateDialog = new Dialog();

            // The 500x500 scaled frame is split vertically: title from 0 to 80, content from 80 to
            // 420 (height 340), buttons from 420 to 500 (height 80), so the three regions tile it
            // exactly.
            FrameLayout topLayout = new FrameLayout()
            {
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(500),
                BackgroundColor = 0xFF000000,
                Radius = (uint)Application.GetRealWidth(10),
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,

            };
            updateDialog.AddChidren(topLayout);

            #region 标题区域
            Button titleArea = new Button()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = 0,
                TextAlignment = TextAlignment.Center,
                TextID =MyInternationalizationString.Tip,
                TextColor = 0xFFFFFFFF,
            };

            topLayout.AddChidren(titleArea);
            #endregion

            #region 内容区域.
            FrameLayout contentArea = new FrameLayout()
            {
                Y = Application.GetRealHeight(80),
                Height = Application.GetRealHeight(340),
                BackgroundColor = 0xFFFFFFFF
            };
            topLayout.AddChidren(contentArea);

            Button notice = new Button()
            {
                Gravity = Gravity.CenterHorizontal | Gravity.Top,
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor,
                IsMoreLines = true,
            };
            contentArea.AddChidren(notice);
            #endregion

            #region 操作区域.
            FrameLayout operationArea = new FrameLayout()
            {
                Y = Application.GetRealHeight(420),
                Height = Application.GetRealHeight(80),
                BackgroundColor = 0xFFFFFFFF
            };
            topLayout.AddChidren(operationArea);
            #endregion

            #region 设置操作显示和行为.

            // Reason text and download URL are chosen together: the Chinese language setting uses
            // ReasonStr and AndroidUrl, and any other language uses the _En variants of both.
            string url = mForceUpdateInfo.AndroidUrl;
            if (Language.CurrentLanguage == "Chinese")
            {
                notice.Text = mForceUpdateInfo.ReasonStr;
            }
            else
            {
                notice.Text = mForceUpdateInfo.ReasonStr_En;
                url = mForceUpdateInfo.AndroidUrl_En;
            }
            if (mForceUpdateInfo.UpdateType == 1)
            {
                Button ignore = new Button()
                {
                    Width = Application.GetRealWidth(249),
                    TextID = MyInternationalizationString.Ignore,
                    TextAlignment = TextAlignment.Center,
                    TextColor = 0xFFFFFFFF,
                    BackgroundColor = 0xFF000000
                };
                operationArea.AddChidren(ignore);
                ignore.MouseUpEventHandler += (sender2, e2) =>
                {
                    // Storing NewVersion and saving it is what makes the early return at the top
                    // of this method suppress this same optional update next time; a different
                    // version string shows the dialog again.
                    UserConfig.Instance.IgnoreUpdateVersion = mForceUpdateInfo.NewVersion;
                    UserConfig.Instance.SaveUserConfig();
                    updateDialog.Close();
                };

                // Ignore is 249 wide and Update starts at ignore.Right + 1 with width 250, so 249
                // + 1 + 250 fills the 500-wide row with a one-unit gap.
                Button update = new Button()
                {
                    X = ignore.Right + 1,
                    Width = Application.GetRealWidth(250),
                    TextID = MyInternationalizationString.Update,
                    TextAlignment = TextAlignment.Center,
                    TextColor = 0xFFFFFFFF,
                    BackgroundColor = 0xFF000000
                };
                operationArea.AddChidren(update);
                update.MouseUpEventHandler += (sender2, e2) =>
                {
                    // The dialog is closed before the link is opened; an exception while opening
                    // it is only logged.
                    updateDialog.Close();
                    try
                    {
                        SharedMethod.SharedMethod.OpenUrl(url);
                    }
                    catch
                    {
                        Utlis.WriteLine("open url error");
                    }
                    //跳转到下载地址.
                };
            }
            else if (mForceUpdateInfo.UpdateType == 2)
            {
                Button update = new Button()
                {
                    Width = Application.GetRealWidth(500),
                    TextID  = MyInternationalizationString.OK,
                    TextAlignment = TextAlignment.Center,
                    TextColor = 0xFFFFFFFF,
                    BackgroundColor = 0xFF000000
                };
                operationArea.AddChidren(update);
                // Unlike the optional case, this handler does not close the dialog, and no other
                // button is added, so the prompt stays on screen after the link opens.
                update.MouseUpEventHandler += (sender2, e2) =>
                {
                    try
                    {
                        SharedMethod.SharedMethod.OpenUrl(url);
                    }
                    catch
                    {
                        Utlis.WriteLine("open url error");
                    }

                    //跳转到下载地址.
                };

            }
            else //不可能的地方.
            {
                Button update = new Button()
                {
                    Width = Application.GetRealWidth(500),
                    TextID = MyInternationalizationString.Close,
                    TextAlignment = TextAlignment.Center,
                    TextColor = 0xFFFFFFFF,
                    BackgroundColor = 0xFF000000
                };
                operationArea.AddChidren(update);
                // For an unrecognized UpdateType the dialog only offers Close and opens no link.
                update.MouseUpEventHandler += (sender2, e2) =>
                {
                    updateDialog.Close();
                };
            }

            #endregion

            updateDialog.Show();
        }
        /// <summary>
        /// 获取App更新信息，需要更新时在主线程弹出更新框.
        /// </summary>
        public void CheckIfNeedForceUpdate()
        {
            // Runs on a worker thread; any exception, including a null or unparsable reply, is
            // swallowed without logging, so a failed check simply shows nothing.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {

                    // DeviceType 1 identifies the caller as a phone, per the comment on
                    // ForceUpdateObj.
                    var json = JsonConvert.SerializeObject(new ForceUpdateObj()
                    {
                        LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                        DeviceType = 1
                    });
                    var res = MainPage.RequestHttpsNew(API.AppVersionTesting, json, "", 10, "POST");
                    if (res.StateCode.ToUpper() == "SUCCESS")
                    {
                        var responsedata = res.ResponseData;
                        // ResponseData is turned back into text and deserialized, so the reply
                        // body must match the ForceUpdateInfo field names.
                        ForceUpdateInfo mForceUpdateInfo = JsonConvert.DeserializeObject<ForceUpdateInfo>(responsedata.ToString());
                        if (mForceUpdateInfo != null)
                        {
                            //在主线程弹出强制更新框。
                            Application.RunOnMainThread(() =>
                            {
                                // Posted to the main thread because ShowForceUpdateDialog creates
                                // UI controls; that method still decides whether anything appears.
                                ShowForceUpdateDialog(mForceUpdateInfo);
                            });
                        }
                    }
                    else
                    {
                        Utlis.WriteLine("请求失败");
                    }
                }
                catch (Exception)
                {

                }
            });
        }


        /// <summary>
        /// 本地没有当前网关时，从服务器获取远程网关信息并保存为网关设备.
        /// </summary>
        public void CheckAndBuildGateway()
        {
            // Runs on a worker thread and only logs exception messages; nothing is returned or
            // reported to the caller.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    //本地包含的网关设备文件.
                    var origin = FileUtils.ReadFiles(true);
                    // Keeps file names of the form Equipment_<type>_..., where the segment after
                    // the first underscore is the name of OnePortBus, RCU, SuperWireless or
                    // OnePortWirelessFR; a name starting with Equipment_ always splits into at
                    // least two parts, so index 1 exists.
                    var hasMacs = origin.FindAll((obj) =>
                    {
                        if (obj.StartsWith("Equipment_"))
                        {
                            if ((obj.Split(new char[] { '_' })[1]).ToString() == DeviceType.OnePortBus.ToString() ||
                          (obj.Split(new char[] { '_' })[1]).ToString() == DeviceType.RCU.ToString() || (obj.Split(new char[] { '_' })[1]).ToString() == DeviceType.SuperWireless.ToString()
                          || (obj.Split(new char[] { '_' })[1]).ToString() == DeviceType.OnePortWirelessFR.ToString())
                            {
                                return true;
                            }


                        }
                        return false;
                    });
                    bool HasGateway = false;
                    //检查是否已有该网关.
                    foreach (var item in hasMacs)
                    {
                        GatewayBase mGatewayBase = JsonConvert.DeserializeObject<GatewayBase>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(item)));
                        // MACs are compared after normalizing: the stored one loses dots and
                        // colons, the configured GatewayMAC loses dots, and both are upper-cased,
                        // e.g. stored aa.bb:cc and configured aa.bb.cc both become AABBCC.
                        if (mGatewayBase != null && mGatewayBase.MAC.Replace(".", "").Replace(":", "").ToUpper() == UserConfig.Instance.GatewayMAC.Replace(".", "").ToUpper())
                        {
                            //检查到到已有该mac的网关设备.
                            HasGateway = true;
                        }
                    }

                    //本地不存在该网关mac的情况下，需要发起绑定设备网关的情况下进行.
                    if (!HasGateway)
                    {
                        //发起创建网关请求.
                        BaseAccountCtrlObj mBaseAccountCtrlObj = new BaseAccountCtrlObj();

                        // By default the request uses the current user's token and current home ID
                        // against the Zigbee host; when IsOtherAccountCtrl is set, both host and
                        // token are replaced with the master account's.
                        mBaseAccountCtrlObj.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                        mBaseAccountCtrlObj.HomeId = UserConfig.Instance.CurrentRegion.Id;
                        var hostBaseUrl = MainPage.RequestHttpsHostZigbee;
                        //为跨账号控制请求拼接主账号的token
                        if (mBaseAccountCtrlObj.IsOtherAccountCtrl)
                        {
                            hostBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                            mBaseAccountCtrlObj.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                        }
                        var json = JsonConvert.SerializeObject(mBaseAccountCtrlObj);
                        var res = MainPage.RequestHttpsNew(API.GetBusRemoteSwitchInfo, json, hostBaseUrl, 10, "POST");
                        if (res.StateCode.ToUpper() == "SUCCESS")
                        {
                            var responseData = res.ResponseData;
                            //地址是无效地址的情况下，不做处理.
                            GetBusRemoteSwitchInfoRes mBindGateWay = JsonConvert.DeserializeObject<GetBusRemoteSwitchInfoRes>(responseData.ToString());
                            // SubnetID and DeviceID both 0 is treated as no bound gateway, and the
                            // method ends without saving anything.
                            if (mBindGateWay.SubnetID == 0 && mBindGateWay.DeviceID == 0)
                            {
                                return;
                            }
                            string mac = mBindGateWay.Mac.Replace(".", "");
                            // Only a MAC that is 16 characters long once dots are removed is
                            // saved; any other length is ignored without logging.
                            if (mac.Length == 16)
                            {
                                // The gateway is saved as a OnePortBus at the returned subnet and
                                // device IDs, with the service IP and port 9999 as its remote
                                // endpoint; a success tip is then shown and the remote link check
                                // is rerun with the current internet status.
                                var mMacStr = Utlis.DelMacString(mac);
                                //保存新的配置.
                                FileUtils.SaveEquipmentMessage(new OnePortBus()
                                {
                                    SubnetID = (byte)mBindGateWay.SubnetID,
                                    DeviceID = (byte)mBindGateWay.DeviceID,
                                    MAC = mMacStr,
                                    Remote_IP1 = MainPage.SeviceIP,
                                    Remote_IP1_Prot = "9999",
                                    Name = "OnePortBus",
                                    obj1 = 1
                                }, "");
                                MainPage.AddTip(Language.StringByID(MyInternationalizationString.ConfigurationSucceeded), 3000);
                                EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Utlis.WriteLine(e.Message);
                }
            });
        }
    }

    [Serializable]
    public class ForceUpdateObj : BaseRequestObj
    {
        //设备类型 1,手机，2PC
        public int DeviceType;
    }
    /// <summary>
    /// Deserialized from the version-check reply; ShowForceUpdateDialog reads UpdateType as 0 for
    /// no prompt, 1 for optional and skippable, 2 for forced.
    /// </summary>
    public class ForceUpdateInfo
    {
        public bool IsNeedForceUpdate;
        public string ReasonStr;
        public string ReasonStr_En;
        public string IosUrl;
        public string AndroidUrl;
        public string AndroidUrl_En;
        public int UpdateType;
        /// <summary>
        /// Compared by exact string equality with UserConfig.IgnoreUpdateVersion to decide whether
        /// an optional update is skipped.
        /// </summary>
        public string NewVersion;
    }
}
