/*
 * Builds a settings page for five door lock alarms, where each row's switch shows a state read
 * from the lock and, once the user confirms, writes that alarm's scene record back to the lock.
 * Construct the page with a lock, then call DoorLockAlarmSceneShow to build the views; each row
 * starts its own background readStatus query and wires its tap handlers. Turning an alarm on sends
 * a 12-byte SetDoorLockSceneObj frame with 0x58 at index 5. When the lock answers with 0xF8,
 * NoticePushServer reads the stored gateway file, takes its MAC and posts a JSON push registration
 * through requestWeb. Turning an alarm off sends the same frame with 0x00 at index 5 and does not
 * contact the push service.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A page with a header bar and a scrolling list of alarm rows; the header's back button
    /// removes the page from its parent.
    /// </summary>
    public class DoorLockAlarmScene : FrameLayout
    {
        /// <summary>
        /// Supplies SubnetID, DeviceID and PhysicsLoopID to every read and write frame, and
        /// SubnetID and DeviceID to the push message.
        /// </summary>
        private DoorLock doorLock;
        /// <summary>
        /// Holds the divider line of the most recently built row, because each pass of the row loop
        /// assigns a new one.
        /// </summary>
        private Button btn;

        /// <summary>
        /// Only stores the lock and sets the background; no child views exist until
        /// DoorLockAlarmSceneShow runs.
        /// </summary>
        public DoorLockAlarmScene(DoorLock doorLock)
        {
            this.doorLock = doorLock;
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Builds the header and then five rows, each with a status dot, a tappable name, an on/off
        /// switch and a bottom divider; each row reads its state asynchronously, so switches start
        /// off and update when the replies arrive.
        /// </summary>
        public void DoorLockAlarmSceneShow()
        {
            FrameLayout topFrameLayout = new FrameLayout();
            topFrameLayout.Height = Application.GetRealHeight(130);
            topFrameLayout.BackgroundColor = SkinStyle.Current.MainColor;
            AddChidren(topFrameLayout);

            Button label1 = new Button();
            label1.TextAlignment = TextAlignment.Center;
            label1.TextID = R.MyInternationalizationString.SceneAlarmSetting;
            label1.TextSize = 19;
            label1.Y = Application.GetRealHeight(10);
            label1.TextColor = SkinStyle.Current.TextColor1;
            topFrameLayout.AddChidren(label1);

            Button btnBack = new Button();
            btnBack.Height = Application.GetRealHeight(90);
            btnBack.Width = Application.GetRealWidth(85);
            btnBack.UnSelectedImagePath = "Item/Back.png";
            btnBack.SelectedImagePath = "Item/BackSelected.png";
            btnBack.Y = Application.GetRealHeight(30);
            topFrameLayout.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) => { RemoveFromParent(); };

            VerticalScrolViewLayout mainFrameLayout = new VerticalScrolViewLayout();
            // The list takes the rest of the design height below the header and is scaled to real
            // pixels like every other size here.
            mainFrameLayout.Height = Application.GetRealHeight(Application.DesignHeight - 126);
            mainFrameLayout.Y = topFrameLayout.Bottom;
            mainFrameLayout.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(mainFrameLayout);
            
            // The row index i picks the label, the AlarmType sent as byte 2 and the value alarmID
            // + 210 sent as byte 8.
            for (int i = 0; i < 5; i++)
            {
                FrameLayout frameLayout = new FrameLayout();
                frameLayout.Height = Application.GetRealHeight(110);
                mainFrameLayout.AddChidren(frameLayout);
                Button btnType = new Button();
                // Both sides use GetRealHeight, so the dot keeps equal width and height whatever
                // the screen's aspect ratio.
                btnType.Width = Application.GetRealHeight(13);
                btnType.Height = Application.GetRealHeight(13);
                btnType.X = Application.GetRealWidth(40);
                btnType.UnSelectedImagePath = "Item/Point.png";
                btnType.SelectedImagePath = "Item/PointSelected.png";
                btnType.Gravity = Gravity.CenterVertical;
                frameLayout.AddChidren(btnType);
                Button Label2 = new Button();
                Label2.X = btnType.Right + Application.GetRealWidth(20);
                Label2.Width = Application.GetRealWidth(300);
                Label2.Height = Application.GetRealHeight(110);
                Label2.TextAlignment = TextAlignment.Left;
                Label2.TextColor = SkinStyle.Current.TextColor1;
                frameLayout.AddChidren(Label2);
                Button btnSwitch = new Button();
                btnSwitch.X = Label2.Right + Application.GetRealWidth(145);
                btnSwitch.Gravity = Gravity.CenterVertical;//垂直居中
                // GetMinRealAverage sizes both sides of the switch image with the same scaling
                // rule so its proportions are kept.
                btnSwitch.Width = Application.GetMinRealAverage(90);
                btnSwitch.Height = Application.GetMinRealAverage(53);
                btnSwitch.UnSelectedImagePath = "Item/SwitchClose.png";
                btnSwitch.SelectedImagePath = "Item/SwitchOpen.png";
                frameLayout.AddChidren(btnSwitch);
                btn = new Button();
                // A one-unit line laid on the bottom edge of the 110-high row acts as the
                // separator.
                btn.Y = frameLayout.Height - 1;
                btn.Height = 1;
                btn.BackgroundColor = SkinStyle.Current.LineColor;
                frameLayout.AddChidren(btn);

                // The same string IDs are reused in the switch below to build alarmMessage, so the
                // pop-up label and the pushed text match.
                if (i == 0)
                {
                    Label2.TextID = R.MyInternationalizationString.DoorUncloseAlarm;
                }
                else if (i == 1)
                {
                    Label2.TextID = R.MyInternationalizationString.LowVoltageAlarm;
                }
                else if (i == 2)
                {
                    Label2.TextID = R.MyInternationalizationString.ErrorAlarm;
                }
                else if (i == 3)
                {
                    Label2.TextID = R.MyInternationalizationString.KeyUnlockAlarm;
                }
                else if (i == 4)
                {
                    Label2.TextID = R.MyInternationalizationString.TamperResistantAlarm;
                }
                // sceneType is sent as byte 2 of both the read and the write frames, truncated to
                // a byte; alarmMessage is used only as the push message's DetailMessage.
                int sceneType = 0;
                string alarmMessage = null;
                switch (i)
                {
                    case 0:
                        sceneType = (int)AlarmType.DOOR_OPEN_ALARM;
                        alarmMessage = Language.StringByID(R.MyInternationalizationString.DoorUncloseAlarm);
                        break;
                    case 1:
                        sceneType = (int)AlarmType.LOW_VOLATE_ALARM;
                        alarmMessage = Language.StringByID(R.MyInternationalizationString.LowVoltageAlarm);
                        break;
                    case 2:
                        sceneType = (int)AlarmType.PIN_INCORRECT_ALARM;
                        alarmMessage = Language.StringByID(R.MyInternationalizationString.ErrorAlarm);
                        break;
                    case 3:
                        sceneType = (int)AlarmType.KEY_UNLOCK_ALARM;
                        alarmMessage = Language.StringByID(R.MyInternationalizationString.KeyUnlockAlarm);
                        break;
                    case 4:
                        sceneType = (int)AlarmType.VIBRATION_ALARM;
                        alarmMessage = Language.StringByID(R.MyInternationalizationString.TamperResistantAlarm);
                        break;
                }
                // A C# for loop shares one variable i across iterations, so lambdas that captured
                // i directly would all see 5 once the loop ends; this copy gives each row's
                // closures their own index.
                int alarmID = i;
                // The callback runs on a worker thread, so the switch is changed only inside
                // RunOnMainThread; a failed read leaves the switch off.
                readStatus((bool obj) => {
                    Application.RunOnMainThread(() =>
                    {
                        if (obj)
                        {
                            btnSwitch.IsSelected = true;
                        }
                        else
                        {
                            btnSwitch.IsSelected = false;
                        }
                    });
                }, sceneType);
                EventHandler<MouseEventArgs> mouseUp = (object sender, MouseEventArgs e) =>
                {
                    // The switch flips before the dialog appears, and choosing Cancel flips it
                    // back to the state it showed before the tap.
                    btnSwitch.IsSelected = !btnSwitch.IsSelected;
                    // After the flip, IsSelected true means the user asked to turn the alarm on.
                    if (btnSwitch.IsSelected)
                    {
                        // The alert's result decides the action: true sends the frame on a worker,
                        // false restores the switch.
                        Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.SureToOpenAlarmNotice), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                        alert.ResultEventHandler += (sender1, e1) =>
                        {
                            if (e1)
                            {
                                // The send blocks waiting for the lock's reply, so it runs on the
                                // thread pool to keep the UI responsive.
                                System.Threading.Tasks.Task.Run(() =>
                                {
                                    // The frame layout lines up with the reply indices readStatus
                                    // checks: index 5 carries 0x58, index 6 the lock's own subnet
                                    // and index 7 device 0, which is exactly the shape readStatus
                                    // reports as on. Index 8 is alarmID + 210, so the third row (i
                                    // = 2) sends 212.
                                    byte[] bytes = new byte[12];
                                    bytes[0] = doorLock.PhysicsLoopID;
                                    bytes[1] = 0x02;
                                    bytes[2] = (byte)sceneType;
                                    bytes[3] = 0x00;
                                    bytes[4] = 0x00;
                                    bytes[5] = 0x58;
                                    bytes[6] = doorLock.SubnetID;
                                    bytes[7] = 0x00;
                                    bytes[8] = (byte)(alarmID + 210);
                                    bytes[9] = 0x00;
                                    bytes[10] = 0x00;
                                    bytes[11] = 0x00;
                                    byte[] temp = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, bytes);
                                    // A null reply is reported as the device being offline, and
                                    // the method returns without sending a push registration.
                                    if (temp == null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                                        });
                                        return;
                                    }
                                    // Only 0xF8 in the first reply byte counts as accepted; any
                                    // other value shows the failure tip and turns the switch off.
                                    if (temp[0] == 0xF8)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.OpenDoorLockNotificationsSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 1 }.Show(btnSwitch);
                                        });
                                        // NoticePushServer is async void, so this worker does not
                                        // wait for it; its own tips report the push outcome
                                        // separately from the tip just shown.
                                        NoticePushServer(alarmMessage, alarmID, btnSwitch);
                                        return;
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.OpenDoorLockNotificationsUnSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                                        });
                                        // Reverts the optimistic flip after the lock rejects the
                                        // change; this is marshalled to the UI thread.
                                        Application.RunOnMainThread(() => { btnSwitch.IsSelected = false; });
                                    }
                                    
                                });

                            }
                            else
                            {
                                btnSwitch.IsSelected = false;
                            }
                        };
                        alert.Show ();
                    }
                    else
                    {
                        // Closing mirrors opening: confirm sends a frame on a worker, and any
                        // other result puts the switch back on.
                        Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.SureToCloseAlarmNotice), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                        alert.ResultEventHandler += (sender1, e1) =>
                        {
                            if (e1)
                            {
                                System.Threading.Tasks.Task.Run(() =>
                                {
                                    byte[] bytes = new byte[12];
                                    bytes[0] = doorLock.PhysicsLoopID;
                                    bytes[1] = 0x02;
                                    bytes[2] = (byte)sceneType;
                                    bytes[3] = 0x00;
                                    bytes[4] = 0x00;
                                    // This byte is the only difference from the open frame; with
                                    // 0x00 here, a later readStatus sees a control type other than
                                    // 0x58 and reports the alarm off.
                                    bytes[5] = 0x00;
                                    bytes[6] = doorLock.SubnetID;
                                    bytes[7] = 0x00;
                                    bytes[8] = (byte)(alarmID + 210);
                                    bytes[9] = 0x00;
                                    bytes[10] = 0x00;
                                    bytes[11] = 0x00;
                                    byte[] temp = Control.ControlBytesSendHasReturn(Command.SetDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, bytes);
                                    if (temp == null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                                        });
                                        return;
                                    }
                                    // A successful close shows a tip only; the push service is not
                                    // told when an alarm is turned off.
                                    if (temp[0] == 0xF8)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.CloseDoorLockNotificationsSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                                        });
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.CloseDoorLockNotificationsUnSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                                        });
                                        // Reverts to on after a rejected close; like the open
                                        // path, it is marshalled to the UI thread.
                                        Application.RunOnMainThread(() => { btnSwitch.IsSelected = true; });
                                    }
                                });

                            }
                            else
                            {
                                btnSwitch.IsSelected = true;
                            }
                        };
                        alert.Show();
                    }
                };
                // The handler is attached only after readStatus has been started, so a tap can
                // arrive before the lock's reply has set the real state.
                btnSwitch.MouseUpEventHandler += mouseUp;
                // The row's name opens the scene this alarm runs (DoorLockAlarmSceneTargets counts the
                // alarms from 1, after the hijack alarm).
                Label2.MouseUpEventHandler += (sender, e) =>
                {
                    // Opens the scene target page for this alarm with index alarmID + 1, so the
                    // first row (i = 0) opens page 1. It is added to DevicePageView, shown, and
                    // then selected as the last child so it becomes the visible page.
                    var doorLockAlarmSceneTargets = new DoorLockAlarmSceneTargets(doorLock, alarmID + 1);
                    UserMiddle.DevicePageView.AddChidren(doorLockAlarmSceneTargets);
                    doorLockAlarmSceneTargets.DoorLockAlarmSceneShow(alarmID + 1);
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                };
            }
        }
        /// <summary>
        /// Sends a 5-byte ReadDoorLockSceneObj request of loop ID, 0x02, the alarm type and two
        /// zeros, and reports the result through action on the worker thread, so callers must
        /// marshal any UI change themselves. Example: a reply whose index 5 is 0x58, index 6 equals
        /// the lock's subnet and index 7 is 0 gives true.
        /// </summary>
        public void readStatus(Action<bool> action,int type)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                byte[] temp = Control.ControlBytesSendHasReturn(Command.ReadDoorLockSceneObj, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 0x02, (byte)type, 0x00, 0x00 });
                if (temp == null)
                {
                    action(false);
                    return;
                }
                // The reply must hold at least nine bytes, because indices 4 to 8 are read. Only
                // the subnet and device fields of this object, plus controlType, take part in the
                // on/off test.
                DoorLockSceneTargets doorLockTargt = new DoorLockSceneTargets();
                doorLockTargt.TargetSerialNum = temp[4];
                doorLockTargt.ControlType = temp[5];
                doorLockTargt.TargetSunbetID = temp[6];
                doorLockTargt.TargetDeviceID = temp[7];
                doorLockTargt.TargetLoopID = temp[8];
                byte controlType = temp[5];
                if (doorLockTargt.TargetSunbetID == doorLock.SubnetID && doorLockTargt.TargetDeviceID == 0 && controlType == (byte)0x58)
                {
                    action(true);
                }
                else
                {
                    action(false);
                }
            });
        }

        /// <summary>
        /// Posts the UTF-8 JSON body to the base address configured under
        /// DoorLockAlarmScene.PushApi (or its default) with AddPushMessage appended, and returns
        /// the response body as text. The header is removed before it is added so the request
        /// carries a single Content-Type value. Any exception WebClient throws reaches the caller,
        /// where NoticePushServer's catch handles it.
        /// </summary>
        private String requestWeb(String data)
        {
            WebClient webClient = new WebClient();
            webClient.Headers.Remove("Content-Type");
            webClient.Headers.Add("Content-Type", "application/json");
            byte[] response = webClient.UploadData(AppSettings.Get("DoorLockAlarmScene.PushApi", "https://developer.push-service.example/api/") + "AddPushMessage", "POST", Encoding.UTF8.GetBytes(data));
            if (response == null)
            {
                return null;
            }
            String result = Encoding.UTF8.GetString(response);
            return result;
        }
        /// <summary>
        /// Returns null for a null entity; otherwise Json.NET serializes it with default settings.
        /// </summary>
        public static String messageJson(PushMessageEntity pushMessage)
        {
            if (pushMessage == null)
            {
                return null;
            }
            else
            {
                return JsonConvert.SerializeObject(pushMessage);
            }
        }
        /// <summary>
        /// Registers the alarm with the push service for the gateway recorded in RemoteModeFile.
        /// All work runs inside Task.Run: gateway problems are stored in message1 and shown after
        /// the await, while push results are shown from inside the task.
        /// </summary>
        public async void NoticePushServer(string message, int alarmID, Button btnSwitch)
        {
            string message1 = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                byte[] data = FileUtils.ReadFile(UserConfig.Instance.RemoteModeFile);
                // The file bytes are decoded with the shared CommonPage encoding before the null
                // check and the JSON parse.
                string str = CommonPage.MyEncodingUTF8.GetString(data);
                if (str == null)
                {
                    message1 = Language.StringByID(R.MyInternationalizationString.NoGateway);
                    return;
                }
                // The file name must contain at least one underscore: "a_b" splits into two parts
                // and passes, while "ab" gives one part and reports no gateway.
                if (UserConfig.Instance.RemoteModeFile.Split('_').Length < 2)
                {
                    message1 = Language.StringByID(R.MyInternationalizationString.NoGateway);
                    return;
                }
                // The text is parsed twice, first as Common to read Type and then as the concrete
                // gateway type that carries the MAC; any type other than the two handled here
                // counts as no gateway.
                Common common = JsonConvert.DeserializeObject<Common>(str);
                if (common == null)
                {
                    message1 = Language.StringByID(R.MyInternationalizationString.NoGateway);
                    return;
                }
                String mac = null;
                if (common.Type == DeviceType.OnePortWirelessFR)
                {
                    OnePortWirelessFR wifiDevice = JsonConvert.DeserializeObject<OnePortWirelessFR>(str);
                    // Dots are stripped from the MAC, so "AA.BB.CC" becomes "AABBCC".
                    mac = wifiDevice.MAC.Replace(".", "");
                }
                else if (common.Type == DeviceType.OnePortBus)
                {
                    OnePortBus onePortBus = JsonConvert.DeserializeObject<OnePortBus>(str);
                    mac = onePortBus.MAC.Replace(".", "");
                }
                else
                {
                    message1 = Language.StringByID(R.MyInternationalizationString.NoGateway);
                    return;
                }
                PushMessageEntity pushMessageEntity = new PushMessageEntity();
                pushMessageEntity.Mac = mac;
                pushMessageEntity.SubnetID = doorLock.SubnetID;
                pushMessageEntity.DeviceID = doorLock.DeviceID;
                // SwitchNum is the same alarmID + 210 value written at byte 8 of the scene frame,
                // so the fifth row (i = 4) sends 214 in both places.
                pushMessageEntity.SwitchNum = alarmID + 210;
                pushMessageEntity.MessageMode = 1;
                // AlarmEmail is sent as a one-byte array holding 0x02.
                pushMessageEntity.AlarmEmail = new byte[] { 0x02 };
                pushMessageEntity.DetailMessage = message;
                String jsonStr = messageJson(pushMessageEntity);
                // The try covers both the request and the parse of the reply: a thrown exception
                // or a StateCode other than "SUCCESS" both show the unsuccessful tip.
                try
                {
                    PushMessageResult pushResult = JsonConvert.DeserializeObject<PushMessageResult>(requestWeb(jsonStr));
                    if (pushResult.StateCode == "SUCCESS")
                    {
                        Application.RunOnMainThread(() =>
                        {
                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.SynchronousNotificationsSuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                        });
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.SynchronousNotificationsUnsuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                        });
                    }

                }
                catch (Exception)
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.SynchronousNotificationsUnsuccessfully), Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                    });
                }
            });
            // This runs after the await. message1 is set only by the gateway checks, so push
            // success or failure never produces a second tip here.
            if (message1 != null)
            {
                Application.RunOnMainThread(() =>
                {
                    new Tip { MaxWidth = 150, Text = message1, Direction = AMPopTipDirection.Down, CloseTime = 2 }.Show(btnSwitch);
                });
            }
        }
    }
}
