/*
 * Builds a reminder settings page for a door lock and, in the background, runs a two-step
 * handshake with that lock. The constructor only sets the background and starts the handshake; the
 * widgets appear only once ShowSetTempPassword is called. In the handshake, 8 bytes of the first
 * reply are encrypted with a key made from the lock's PhysicsLoopID and sent back, and an offline
 * alert is shown if the second reply is missing. ShowSetTempPassword lays out a title bar, a
 * header row with a global toggle and five reminder rows, each followed by a hidden panel.
 * NoticeHandler opens or closes that panel and gives it two options that exclude each other.
 */
namespace Shared.SimpleControl.Phone
{
    using System;
    using System.Threading.Tasks;
    using global::Shared;

    public class DoorLockRemindSetting : FrameLayout
    {
        private DoorLock doorLock;

        public DoorLockRemindSetting(DoorLock door_lock)
        {
            this.doorLock = door_lock;

            // The background colour is set here; the constructor builds no child views.
            this.BackgroundColor = SkinStyle.Current.MainColor;

            // Runs on a worker task, so the constructor returns before any reply from the lock
            // arrives.
            readStatus(door_lock);

        }

        /// <summary>
        /// Static, so it works only on the lock passed in and touches no state of the page.
        /// </summary>
        private static void readStatus(DoorLock door_lock)
        {
            // Runs the blocking send-and-wait calls off the UI thread.
            var task = Task.Run(() =>
            {
                //开始读取锁的状态
                var recvBytesArrary1 = Control.ControlBytesSendHasReturn(Command.CreatConnection, door_lock.SubnetID, door_lock.DeviceID, new byte[] { 0x01, });

                // A null reply means the lock did not answer the connection request; the task then
                // ends without showing anything.
                if (recvBytesArrary1 != null)
                {
                    // Takes reply bytes 1 through 8, skipping byte 0, so the reply must be at
                    // least 9 bytes long or Array.Copy throws.
                    byte[] data1 = new byte[8];
                    Array.Copy(recvBytesArrary1, 1, data1, 0, 8);
                    // The key combines two fixed bytes with this lock's PhysicsLoopID, so each
                    // loop gets a different key.
                    byte[] key = new byte[] { 0x1f, 0x52, door_lock.PhysicsLoopID, };
                    byte[] data2 = Security.Encryption(data1, key);

                    //第二次发送密码校验隔离

                    var recvBytesArrary2 = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected, door_lock.SubnetID, door_lock.DeviceID, data2);

                    // A null second reply means the lock did not answer the encrypted check, which
                    // is reported to the user as the device being offline.
                    if (recvBytesArrary2 == null)
                    {
                        // The alert is a UI object, so it is created on the main thread rather
                        // than on the worker task.
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        });

                    }
                    else
                    {
                        byte[] data3 = Security.Encryption(data1, recvBytesArrary2);

                        var door_lock_recv_content = data3[2];
                    }
                }
            });
        }

        /// <summary>
        /// Builds every widget in this page, so call it only once per instance.
        /// </summary>
        public void ShowSetTempPassword()
        {
            // The title bar sits 36 design units down and is 90 tall; later heights subtract these
            // same two numbers.
            FrameLayout setDoorsTempPasswordFrameLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            this.AddChidren(setDoorsTempPasswordFrameLayout);

            Button rightBack = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.RemindSetting,
                TextSize = 19f,
                TextColor = SkinStyle.Current.TextColor1,
            };
            setDoorsTempPasswordFrameLayout.AddChidren(rightBack);

            // A fixed X of 486 places the logo near the right of the title bar.
            Button backLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left | Gravity.CenterVertical,
            };
            setDoorsTempPasswordFrameLayout.AddChidren(backLogo);

            Button setDoorsTempPasswordBackBtn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical,
            };
            setDoorsTempPasswordFrameLayout.AddChidren(setDoorsTempPasswordBackBtn);

            // Going back removes this whole page from its parent; nothing is saved first.
            setDoorsTempPasswordBackBtn.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };

            // Fills the rest of the screen below the title bar: DesignHeight minus the 36 offset
            // and the 90 bar.
            FrameLayout pageBelowFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90),
                Y = setDoorsTempPasswordFrameLayout.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            this.AddChidren(pageBelowFrameLayout);

            // A 100-tall header row at the top of the lower area that holds the global toggle.
            FrameLayout saveFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.TitileView,
            };
            pageBelowFrameLayout.AddChidren(saveFrameLayout);

            Button setTempPassword = new Button()
            {
                Width = Application.GetRealWidth(300),
                X = Application.GetRealWidth(40),
                TextID = R.MyInternationalizationString.AllNoticeRemind,
                TextAlignment = TextAlignment.Left,

            };
            saveFrameLayout.AddChidren(setTempPassword);

            Button globalSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(53),
                Gravity = Gravity.Left | Gravity.CenterVertical,
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png",
                X = setTempPassword.Right + Application.GetRealWidth(200),
            };
            saveFrameLayout.AddChidren(globalSwitch);

            // The toggle only flips its own image between SwitchClose and SwitchOpen; the reminder
            // rows do not read it.
            globalSwitch.MouseUpEventHandler += (sender, e) =>
            {
                globalSwitch.IsSelected = !globalSwitch.IsSelected;
            };

            // Takes its height from what is left after the 36 offset, the 90 title bar, the 100
            // header row and a further 98, and starts right under the header row.
            VerticalScrolViewLayout setDoorsTempPasswordScrollView = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 100 - 98),
                Y = saveFrameLayout.Bottom,
            };
            pageBelowFrameLayout.AddChidren(setDoorsTempPasswordScrollView);

            // Adds five pairs to the scroll view, each a 110-tall row followed by its own
            // collapsible panel, so a panel opens directly beneath its row.
            for (int i = 0; i < 5; i++)
            {
                // The loop index is stored in Tag so the tap handler can read which row was hit.
                FrameLayout item = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                    Tag = i,
                };
                setDoorsTempPasswordScrollView.AddChidren(item);

                Button setDoorsTempPasswordBackLogo = new Button()
                {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                };
                item.AddChidren(setDoorsTempPasswordBackLogo);

                Button itemName = new Button()
                {
                    X = setDoorsTempPasswordBackLogo.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(110),
                    TextAlignment = TextAlignment.Left,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                item.AddChidren(itemName);

                // Maps row index 0 to 4 to its label; the default case cannot be reached because i
                // stays in that range.
                switch (i)
                {
                    case 0:
                        itemName.TextID = R.MyInternationalizationString.OpenOrshutDoorsRemind;
                        break;
                    case 1:
                        itemName.TextID = R.MyInternationalizationString.LowVoltageAlarm;
                        break;

                    case 2:
                        itemName.TextID = R.MyInternationalizationString.TamperResistantAlarm;
                        break;

                    case 3:
                        itemName.TextID = R.MyInternationalizationString.DoorUncloseRemind;
                        break;

                    case 4:
                        itemName.TextID = R.MyInternationalizationString.ErrorAlarm;
                        break;

                    default:
                        break;
                }

                // Starts 20 units past the label and is 150 wide, so it ends about 170 units past
                // the label.
                Button itemNoticeBtn = new Button()
                {
                    X = itemName.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(150),
                    Height = Application.GetRealHeight(110), 
                    TextID = R.MyInternationalizationString.NotificationRemind,
                    TextAlignment = TextAlignment.Right,
                    Tag = i,
                };
                item.AddChidren(itemNoticeBtn);

                // Sits 205 units past the label, just right of the 170-unit end of the
                // notification text.
                Button itemNoticeMore = new Button()
                {
                    Width = Application.GetRealWidth(54),
                    Height = Application.GetRealHeight(54),
                    X = itemName.Right + Application.GetRealWidth(155 + 50),
                    UnSelectedImagePath = "Item/Down.png",
                    SelectedImagePath = "Item/DownSelected.png",
                    Tag = i,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                };
                // The arrow's selected state is the open or closed state of this row's panel.
                var btnRight = itemNoticeMore;
                item.AddChidren(btnRight);

                // A 1-pixel divider along the row's bottom edge; its height is not scaled.
                Button line = new Button()
                {
                    Y = item.Height - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.LineColor,
                };

                item.AddChidren(line);

                // Starts at height 0, which hides the panel until its row is tapped.
                FrameLayout itemNoticeFrameLayout = new FrameLayout()
                {
                    Height = Application.GetRealHeight(0),
                };
                setDoorsTempPasswordScrollView.AddChidren(itemNoticeFrameLayout);

                // Each pass through the loop declares its own btnRight and itemNoticeFrameLayout,
                // so each row's handler toggles only that row's arrow and panel.
                EventHandler<MouseEventArgs> act = (sender, e) =>
                {
                    // Flips the arrow whichever of the four views was tapped, so the arrow alone
                    // holds the open state.
                    btnRight.IsSelected = !btnRight.IsSelected;

                    var open = btnRight.IsSelected;

                    int index = Convert.ToInt32(((View)sender).Tag);

                    NoticeHandler(open, itemNoticeFrameLayout, index);

                };

                // Attaching the handler to the arrow, dot, row and label lets a tap almost
                // anywhere on the row toggle it.
                btnRight.MouseUpEventHandler += act;
                setDoorsTempPasswordBackLogo.MouseUpEventHandler += act;
                item.MouseUpEventHandler += act;
                itemName.MouseUpEventHandler += act;

            }
        }

        /// <summary>
        /// openItem sets the panel height to 120 when true and 0 when false; the option buttons are
        /// added to the panel on every call.
        /// </summary>
        private void NoticeHandler(bool openItem, FrameLayout itemNoticeFrameLayout, int index)
        {
            if (openItem)
            {
                itemNoticeFrameLayout.Height = Application.GetRealHeight(120);
            }
            else
            {
                itemNoticeFrameLayout.Height = Application.GetRealHeight(0);
            }

            // Left option, 320 wide, with its selected background taken from newDeviceBG.
            Button noticeText = new Button()
            {
                Width = Application.GetRealWidth(320),
                BackgroundColor = SkinStyle.Current.ViewColor,
                SelectedBackgroundColor = SkinStyle.Current.newDeviceBG,
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.NotificationRemindByPhone,
            };
            itemNoticeFrameLayout.AddChidren(noticeText);

            // A 1-unit vertical divider placed right after the first option; the second option
            // starts at its Right.
            Button line = new Button()
            {
                Width = 1,
                X = noticeText.Right,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            itemNoticeFrameLayout.AddChidren(line);

            Button noticeText2 = new Button()
            {
                Width = Application.GetRealWidth(320),
                BackgroundColor = SkinStyle.Current.ViewColor,
                SelectedBackgroundColor = SkinStyle.Current.newDeviceBG,
                X = line.Right,
                TextAlignment = TextAlignment.Center,
                TextID = R.MyInternationalizationString.NeverRemind,
            };
            itemNoticeFrameLayout.AddChidren(noticeText2);

            // Its Y comes from the panel height set above, so that height has to be assigned
            // before this divider is made.
            Button dongXianLine = new Button()
            {
                Height = 1,
                Y = itemNoticeFrameLayout.Height - 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            itemNoticeFrameLayout.AddChidren(dongXianLine);

            // The two handlers select one option and clear the other, so only one option is
            // highlighted at a time.
            EventHandler<MouseEventArgs> selectRemindByPhone = (sender1, e1) =>
            {
                noticeText.IsSelected = true;
                noticeText2.IsSelected = false;
            };

            EventHandler<MouseEventArgs> selectNeverRemind = (sender1, e1) =>
            {
                noticeText2.IsSelected = true;
                noticeText.IsSelected = false;
            };


            noticeText.MouseUpEventHandler += selectRemindByPhone;
            noticeText2.MouseUpEventHandler += selectNeverRemind;

            // Calls the handler directly so that phone notification is preselected each time the
            // panel is built; the handler ignores both arguments, so passing null for the event
            // args is harmless.
            selectRemindByPhone(noticeText, null);

        }
    }
}
