/*
 * Keeps one shared list of server messages, persisted as JSON in the "RemoteInfoMsgList" file. The
 * static constructor loads that file into Current, falling back to an empty instance when parsing
 * yields null or throws a JsonException. ReadMsgList fetches the list on a background thread and
 * replaces Current's messages only when the count or the last timestamp differs. After replacing
 * them it saves, then on the main thread either raises an alert or opens the warning list page.
 * Del, CleanAll and Save all persist through Save, which always serializes Current rather than the
 * instance it is called on.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using R = Shared.SimpleControl.R;

namespace Shared
{
    [Serializable]
    public class RemoteInfo
    {
        /// <summary>
        /// Kept in the order received from the server; ReadMsgList compares the last entry's
        /// MsgTime to detect changes.
        /// </summary>
        public List<RemoteInfoMsg> RemoteInfoList = new List<RemoteInfoMsg>();

        /// <summary>
        /// Runs once before Current is first used, so Current is non-null afterwards.
        /// </summary>
        static RemoteInfo()
        {
            try
            {
                Current = JsonConvert.DeserializeObject<RemoteInfo>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile("RemoteInfoMsgList")));
            }
            catch (JsonException)
            {
                // Malformed stored JSON is treated the same as having no stored messages.
                Current = null;
            }
            if (Current == null)
            {
                Current = new RemoteInfo();
            }
        }

        /// <summary>
        /// needTip picks between an alert with Close and Read buttons and opening the warning list
        /// straight away. Without a logged-in user nothing happens. The request runs off the
        /// calling thread, so the method returns before any result arrives.
        /// </summary>
        public void ReadMsgList(bool needTip)
        {
            if (MainPage.LoginUser == null)
            {
                return;
            }
            var t = new Thread(() =>
            {
                try
                {
                    // The request body carries only the token from UserConfig.
                    var bodyData = JsonConvert.SerializeObject(new { tokenID = UserConfig.Instance.tokenID });
                    var response = MainPage.RequestHttps("GetMsgList", bodyData, true, false, "");
                    // Any other state code leaves the stored list untouched and shows nothing.
                    if (response.StateCode == "SUCCESS")
                    {
                        //网络服务器到达
                        //解析 RemoteInfo
                        List<RemoteInfoMsg> list = JsonConvert.DeserializeObject<List<RemoteInfoMsg>>(response.ResponseData.ToString());
                        // An empty or null server list never clears the stored messages.
                        if (list == null || list.Count == 0)
                        {
                            //没东西
                            return;
                        }
                        // Only the count and the last MsgTime are compared. For example, 5 stored
                        // messages ending at 10:00 against 5 from the server ending at 10:00
                        // return here with no save and no alert.
                        if (list.Count == Current.RemoteInfoList.Count && list[list.Count - 1].MsgTime == Current.RemoteInfoList[Current.RemoteInfoList.Count - 1].MsgTime)
                        {
                            //比较最后一条看看
                            return;
                        }
                        // The existing list object is cleared and refilled rather than replaced,
                        // so anything holding Current.RemoteInfoList sees the new entries; each
                        // message is copied field by field.
                        Current.RemoteInfoList.Clear();
                        foreach (var item in list)
                        {
                            Current.RemoteInfoList.Add(new RemoteInfoMsg { MsgID = item.MsgID, Msg = item.Msg, MsgTime = item.MsgTime, MsgType = item.MsgType });
                        }
                        // The file is written before any UI is touched.
                        Current.Save();
                        if (list.Count > 0)
                        {
                            // Alert and page views are created on the main thread, since this code
                            // runs on the background thread.
                            Application.RunOnMainThread(() =>
                            {
                                string alertMsg = Language.StringByID(R.MyInternationalizationString.NewMessageReceived);
                                if (needTip)
                                {
                                    Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), alertMsg, Language.StringByID(R.MyInternationalizationString.Close), Language.StringByID(R.MyInternationalizationString.Read));
                                    alert.Show();
                                    alert.ResultEventHandler += delegate (Alert sender, bool e)
                                    {
                                        // Navigation happens only when the alert reports true and
                                        // the device is not a pad.
                                        if (e && !Application.IsPad)
                                        {
                                            // Opens the settings view, adds a fresh WarningList
                                            // page and switches PageIndex to 1 to display it.
                                            SimpleControl.Phone.UserMiddle.ShowSettingView();
                                            var WarningList = new SimpleControl.Phone.WarningList();
                                            SimpleControl.Phone.UserMiddle.SettingPageView.AddChidren(WarningList);
                                            WarningList.ShowWarningListPage();
                                            SimpleControl.Phone.UserMiddle.SettingPageView.PageIndex = 1;
                                        }
                                    };
                                }
                                else
                                {
                                    // Without a tip, phones jump to the warning list directly;
                                    // pads get no visible reaction.
                                    if (!Application.IsPad)
                                    {
                                        SimpleControl.Phone.UserMiddle.ShowSettingView();
                                        var WarningList = new SimpleControl.Phone.WarningList();
                                        SimpleControl.Phone.UserMiddle.SettingPageView.AddChidren(WarningList);
                                        WarningList.ShowWarningListPage();
                                        SimpleControl.Phone.UserMiddle.SettingPageView.PageIndex = 1;
                                    }
                                }
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    Utlis.WriteLine(e.Message);
                    // The error text is shown in an alert only for one specific account; all other
                    // users get just the log line.
                    if (MainPage.LoginUser.AccountString == "tester@mail.example")
                    {
                        Application.RunOnMainThread(() =>
                        {
                            Alert alert = new Alert("", e.Message, "Close");
                            alert.Show();
                        });
                    }
                }
            })
            {
                // A background thread does not keep the process alive on exit.
                IsBackground = true
            };
            t.Start();
        }

        /// <summary>
        /// Assigned only in the static constructor.
        /// </summary>
        public static RemoteInfo Current { get; private set; }

        /// <summary>
        /// Removes from this instance's list, but Save writes Current, so the change persists only
        /// when called on Current.
        /// </summary>
        public void Del(RemoteInfoMsg msg)
        {
            RemoteInfoList.Remove(msg);
            Save();
        }
        /// <summary>
        /// Clears Current's list whatever instance it is called on, then persists the now-empty
        /// list.
        /// </summary>
        public void CleanAll()
        {
            Current.RemoteInfoList.Clear();
            Save();
        }

        /// <summary>
        /// Overwrites the whole file with Current serialized as UTF-8 JSON.
        /// </summary>
        public void Save()
        {
            var bytes = CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(Current));
            FileUtils.WriteFileByBytes("RemoteInfoMsgList", bytes);
        }
    }
}
