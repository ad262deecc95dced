/*
 * Builds the phone screen that lists every fresh-air unit in each room with a non-empty name,
 * covering both FreshAir and FreshAirThirdParty devices, one row per unit with mode, wind,
 * temperature and an on/off switch. ShowAllRoomFreshAir lays out the title bar, the all-on/all-off
 * bar and the scrolling list, and the two row builders fill that list. Each row's Tag holds its
 * device object, and each updatable button carries a string Tag. UpdateStatus and UpdateJMStatus
 * are static entry points for incoming status: they recount the units that are on for the device
 * overview, then on the main thread find the row whose Tag is the same device instance and refresh
 * its buttons. readAllStatus polls stale units on a background thread, while commands go out
 * through FreshAirBLL or JMFreshAirBLL.Current, and the static curView ties the static paths to
 * the list on screen.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserFresAirList : FrameLayout
    {
        /// <summary>
        /// The list currently shown, set by the constructor and cleared by the back button; while
        /// it is null the static update methods leave the UI alone.
        /// </summary>
        static UserFresAirList curView;
        /// <summary>
        /// Holds one RowLayout per fresh-air unit, created in ShowAllRoomFreshAir; the update
        /// methods search its children by Tag.
        /// </summary>
        VerticalScrolViewLayout equipmentListScrolView;
        /// <summary>
        /// Sends commands and maps mode and wind values to icons for FreshAir units; third-party
        /// units use JMFreshAirBLL.Current instead.
        /// </summary>
        FreshAirBLL bll = null;
        /// <summary>
        /// The background reader started by readAllStatus; kept static so a new call can abort the
        /// previous one, and cleared by that thread itself when it ends.
        /// </summary>
        static Thread thread = null;
        public UserFresAirList()
        {
            // Makes this instance the target of the static status updates; creating another list
            // redirects updates to the newest one.
            curView = this;
            bll = new FreshAirBLL();

        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public static void UpdateStatus(FreshAir receFreshAir)
        {
            // The count covers all units in every named room, not only the one that reported, so
            // the overview number stays correct; for example two FreshAir units on and one
            // third-party unit on give 3.
            int onCount = 0;
            foreach (var room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                foreach (var item in room.DeviceList)
                {
                    if (item.Type == DeviceType.FreshAir)
                    {
                        // Only the value 1 counts as on in this total, while the row switch treats
                        // any non-zero status as on.
                        if ((item as FreshAir).SwitchStatus == 1)
                        {
                            onCount++;
                        }
                    }
                    else if (item.Type == DeviceType.FreshAirThirdParty)
                    {
                        if ((item as FreshAirThirdParty).SwitchStatus == 1)
                        {
                            onCount++;
                        }
                    }
                }
            }
            // The total is published on the caller's thread before any UI work is queued.
            UserDeviceView.UpdataDeviceCountNumber(onCount, MyInternationalizationString.FreshAir);
            // Row buttons are view objects, so the search and the edits run through
            // RunOnMainThread.
            Application.RunOnMainThread(() =>
            {
                onCount = 0;
                // Once the back button has cleared curView, status messages still refresh the
                // count above but no longer touch the closed list.
                if (curView == null)
                {
                    return;
                }
                for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; i++)
                {
                    // The exact type check skips non-row children and would also skip any subclass
                    // of RowLayout.
                    if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
                    {
                        RowLayout layout = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
                        // Tag is an object, so this compares references: a row updates only when
                        // the status object is the very instance AddFreshAirRowView stored in
                        // row.Tag, not an equal copy.
                        if (layout.Tag == receFreshAir)
                        {
                            for (int j = 0; j < layout.ChildrenCount; j++)
                            {
                                if (layout.GetChildren(j).GetType() == typeof(Button))
                                {
                                    Button button = (Button)layout.GetChildren(j);
                                    if (button.Tag != null)
                                    {
                                        // These tag strings must match the ones set in
                                        // AddFreshAirRowView and AddJMFreshAirRowView; renaming
                                        // one there leaves that button unrefreshed.
                                        if (button.Tag.ToString() == "Switch")
                                        {
                                            // Status 0 shows the switch off and any other value
                                            // shows it on, so 2 also selects it.
                                            if (receFreshAir.SwitchStatus == 0)
                                            {
                                                button.IsSelected = false;
                                            }
                                            else
                                            {
                                                button.IsSelected = true;
                                            }
                                        }
                                        else if (button.Tag.ToString() == "Temperature")
                                        {
                                            // The temperature label is built empty and gets its
                                            // text only here, e.g. InTemp 24 shows "24°".
                                            button.Text = receFreshAir.InTemp.ToString() + "°";
                                        }
                                        else if (button.Tag.ToString() == "Mode")
                                        {
                                            // The icon is looked up through the open list's
                                            // FreshAirBLL; curView is known to be non-null here
                                            // from the check above.
                                            button.UnSelectedImagePath = curView.bll.GetModeIcon(receFreshAir.SetPattern);
                                        }
                                        else if (button.Tag.ToString() == "Wind")
                                        {
                                            button.UnSelectedImagePath = curView.bll.GetWindIcon(receFreshAir.WindSpeed);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });



        }


        /// <summary>
        /// Same flow as UpdateStatus, applied to rows that hold a FreshAirThirdParty device.
        /// </summary>
        public static void UpdateJMStatus(FreshAirThirdParty receFreshAir)
        {
            // Both device types are counted here too, so either update method publishes the same
            // combined total.
            int onCount = 0;
            foreach (var room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                foreach (var item in room.DeviceList)
                {
                    if (item.Type == DeviceType.FreshAir)
                    {
                        if ((item as FreshAir).SwitchStatus == 1)
                        {
                            onCount++;
                        }
                    }
                    else if (item.Type == DeviceType.FreshAirThirdParty)
                    {
                        if ((item as FreshAirThirdParty).SwitchStatus == 1)
                        {
                            onCount++;
                        }
                    }
                }
            }
            UserDeviceView.UpdataDeviceCountNumber(onCount, MyInternationalizationString.FreshAir);
            Application.RunOnMainThread(() =>
            {
                onCount = 0;
                if (curView == null)
                {
                    return;
                }
                for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; i++)
                {
                    if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
                    {
                        RowLayout layout = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
                        // Reference match against the FreshAirThirdParty instance stored by
                        // AddJMFreshAirRowView.
                        if (layout.Tag == receFreshAir)
                        {
                            for (int j = 0; j < layout.ChildrenCount; j++)
                            {
                                if (layout.GetChildren(j).GetType() == typeof(Button))
                                {
                                    Button button = (Button)layout.GetChildren(j);
                                    if (button.Tag != null)
                                    {
                                        if (button.Tag.ToString() == "Switch")
                                        {
                                            if (receFreshAir.SwitchStatus == 0)
                                            {
                                                button.IsSelected = false;
                                            }
                                            else
                                            {
                                                button.IsSelected = true;
                                            }
                                        }
                                        else if (button.Tag.ToString() == "Temperature")
                                        {
                                            button.Text = receFreshAir.InTemp.ToString() + "°";
                                        }
                                        else if (button.Tag.ToString() == "Mode")
                                        {
                                            // The third-party model supplies SetMode and
                                            // SetWindSpeed where FreshAir rows use SetPattern and
                                            // WindSpeed, and the icons come from
                                            // JMFreshAirBLL.Current.
                                            button.UnSelectedImagePath = JMFreshAirBLL.Current.GetModeIcon(receFreshAir.SetMode);
                                        }
                                        else if (button.Tag.ToString() == "Wind")
                                        {
                                            button.UnSelectedImagePath = JMFreshAirBLL.Current.GetWindIcon(receFreshAir.SetWindSpeed);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });



        }


        /// <summary>
        /// 显示所有房间新风机
        /// </summary>
        public void ShowAllRoomFreshAir()
        {
            // Vertical layout: a 36-unit offset, then the 90-high title bar, the 110-high
            // all-on/off bar directly below it, and the list filling the rest.
            FrameLayout titleFrame = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor

            };
            this.AddChidren(titleFrame);
            Button titleLabel = new Button()
            {
                TextAlignment = TextAlignment.CENTER,
                TextID = MyInternationalizationString.FreshAir,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            titleFrame.AddChidren(titleLabel);

            Button btnLogoIcon = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            titleFrame.AddChidren(btnLogoIcon);

            Button btnBack = new Button() { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png" };
            titleFrame.AddChidren(btnBack);
            // Going back steps the parent PageLayout one page down and clears curView so static
            // updates stop writing into this list.
            btnBack.MouseUpEventHandler += (sender, e) => {
                PageLayout upLayout = Parent as PageLayout;
                upLayout.PageIndex--;
                curView = null;
            };
            FrameLayout allFrame = new FrameLayout()
            {
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = titleFrame.Bottom,
            };
            this.AddChidren(allFrame);


            // Each bar button is 320 wide, and the 1-wide line placed at the ON button's right
            // edge divides the two.
            Button btnAllON = new Button()
            {
                Width = Application.GetRealWidth(320),
                TextSize = 16,
                TextID = MyInternationalizationString.ALLON,
                TextColor = SkinStyle.Current.TextColor1
            };
            allFrame.AddChidren(btnAllON);

            Button btnAllOff = new Button()
            {
                Width = Application.GetRealWidth(320),
                X = btnAllON.Right,
                TextSize = 16,
                TextID = MyInternationalizationString.ALLOFF,
                TextColor = SkinStyle.Current.TextColor1
            };
            Button line = new Button()
            {
                Width = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnAllON.Right
            };
            allFrame.AddChidren(line);

            // The tapped button is highlighted and the other reset before the user answers, so
            // cancelling keeps the highlight.
            btnAllON.MouseUpEventHandler += delegate
            {
                btnAllON.TextColor = SkinStyle.Current.SelectedColor;
                btnAllOff.TextColor = SkinStyle.Current.TextColor1;
                var str = Language.StringByID(MyInternationalizationString.TurnOnAll);
                // The localized prompt carries a {0} placeholder that is filled with the localized
                // fresh-air name.
                str = str.Replace("{0}", Language.StringByID(MyInternationalizationString.FreshAir));
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), str, Language.StringByID(MyInternationalizationString.Cancel),
                    Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                // The handler is attached after Show, and only a true result sends the switch-on
                // command to every unit.
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        controlAllFreshAir(1);
                    }
                };
            };
            allFrame.AddChidren(btnAllOff);

            // Mirrors the ON handler, but a confirmed result switches every unit off with status
            // 0.
            btnAllOff.MouseUpEventHandler += delegate
            {
                btnAllON.TextColor = SkinStyle.Current.TextColor1;
                btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
                var str = Language.StringByID(MyInternationalizationString.TurnOffAll);
                str = str.Replace("{0}", Language.StringByID(MyInternationalizationString.FreshAir));
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), str, Language.StringByID(MyInternationalizationString.Cancel),
                    Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        controlAllFreshAir(0);
                    }
                };
            };


            equipmentListScrolView = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 110),
                Y = allFrame.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(equipmentListScrolView);


            // Rows follow the order of Room.Lists and then each room's device list; rooms with an
            // empty name are left out, matching the count in the update methods.
            foreach (var room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                foreach (var item in room.DeviceList.FindAll((obj) => obj.Type == DeviceType.FreshAir || obj.Type == DeviceType.FreshAirThirdParty))
                {
                    if (item.Type == DeviceType.FreshAirThirdParty) //金盟新风机
                    {
                        FreshAirThirdParty jmNewPanel = item as FreshAirThirdParty;
                        // Third-party rows are built separately because their model, icon lookup
                        // and detail page differ.
                        AddJMFreshAirRowView(jmNewPanel, room);
                    }
                    else
                    {
                        FreshAir freshAir = item as FreshAir;
                        AddFreshAirRowView(freshAir, room);
                    }
                }
            }
        }

        /// <summary>
        /// 控制所有新风机
        /// </summary>
        private void controlAllFreshAir(byte mSwitchStatus)
        {
            // Walks the same rooms and device types as the list, so every listed unit receives the
            // command.
            foreach (var room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                List<Common> lists = room.DeviceList.FindAll((obj) => obj.Type == DeviceType.FreshAir || obj.Type == DeviceType.FreshAirThirdParty);
                foreach (var item in lists)
                {
                    if (item.Type == DeviceType.FreshAirThirdParty) //金盟新风机
                    {
                        FreshAirThirdParty jmNewPanel = item as FreshAirThirdParty;
                        // The new state is written into the model before the call that sends it;
                        // row switch buttons are not changed here and only follow through
                        // UpdateStatus or UpdateJMStatus.
                        jmNewPanel.SwitchStatus = mSwitchStatus;
                        JMFreshAirBLL.Current.ControlFreshAir(jmNewPanel);
                    }
                    else
                    {
                        FreshAir freshAir = item as FreshAir;
                        freshAir.SwitchStatus = mSwitchStatus;
                        bll.ControlFreshAir(freshAir);
                    }
                }



            }

        }

        /// <summary>
        /// 读全部状态
        /// </summary>
        public static void readAllStatus(bool isRead = false)
        {
            // With isRead true, every unit's LastUpdateTime is reset to DateTime.MinValue, so the
            // staleness filter below selects all of them at once.
            if (isRead)
            {
                foreach (var room in Room.Lists)
                {
                    // Unlike the other loops, this one and the reader thread do not skip rooms
                    // with empty names.
                    if (room == null)
                    {
                        continue;
                    }
                    foreach (var item in room.DeviceList.FindAll((obj) => obj.Type == DeviceType.FreshAir || obj.Type == DeviceType.FreshAirThirdParty))
                    {
                        item.LastUpdateTime = DateTime.MinValue;
                    }
                }
            }
            // A new call replaces any running reader; Abort throws PlatformNotSupportedException
            // on .NET Core and later, which is swallowed, so there the old thread keeps running
            // beside the new one.
            if (thread != null)
            {
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            thread = new Thread(() =>
            {
                try
                {
                    List<string> strings = new List<string>();
                    foreach (var room in Room.Lists)
                    {
                        // A unit is read only when LastUpdateTime plus Common.Time minutes is not
                        // later than now; e.g. with Common.Time 5, a unit updated 3 minutes ago is
                        // skipped and one updated 6 minutes ago is read.
                        List<Common> lists = room.DeviceList.FindAll((obj) => obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && (obj.Type == DeviceType.FreshAir || obj.Type == DeviceType.FreshAirThirdParty));

                        //读所有新风机
                        foreach (var item in lists)
                        {

                            string key = item.Type.ToString() + "_" + item.SubnetID + "_" + item.DeviceID +
                                "_" + item.LoopID;
                            if (strings.Contains(key))
                            {
                                continue;
                            }

                            // Each read waits half a second first, so four stale units take at
                            // least two seconds to poll, spacing the requests out.
                            System.Threading.Thread.Sleep(500);


                            // The read command is chosen by device type, with the LoopID as the
                            // single data byte and SendCount.Three passed for every request.
                            if (item.Type == DeviceType.FreshAirThirdParty)
                            {

                                Control.ControlBytesSend(Command.JMFreshAirRead, item.SubnetID, item.DeviceID, new byte[] { item.LoopID }, SendCount.Three);
                            }
                            else
                            {
                                Control.ControlBytesSend(Command.FreshAirRead, item.SubnetID, item.DeviceID, new byte[] { item.LoopID }, SendCount.Three);
                            }
                        }




                    }




                }
                catch
                {

                }
                finally
                {
                    // Clears the static field only if it still refers to this thread, so a newer
                    // reader started in the meantime is not lost.
                    Interlocked.CompareExchange(ref thread, null, Thread.CurrentThread);
                }
            });
            // readAllStatus returns at once and the reads happen on the new thread.
            thread.Start();
        }


        /// <summary>
        /// 添加一行新风机View
        /// </summary>
        private void AddFreshAirRowView(FreshAir fa, Room room)
        {
            // A tap on the row, its name, mode, wind or temperature builds a new detail page for
            // this unit, adds it to UserMiddle.DevicePageView and jumps to page 2.
            EventHandler<MouseEventArgs> openAction = (button, mouseEventArgs) =>
            {
                UserFreshAirPage userTriggerPage = new UserFreshAirPage(fa, room);
                UserMiddle.DevicePageView.AddChidren(userTriggerPage);
                userTriggerPage.ShowRoomFreshAir();
                UserMiddle.DevicePageView.PageIndex = 2;
            };
            RowLayout row = new RowLayout() { Height = Application.GetRealHeight(140) };
            // The device object in Tag is how UpdateStatus later finds this row.
            row.Tag = fa;
            equipmentListScrolView.AddChidren(row);
            row.MouseUpEventHandler += openAction;

            // A 5-high band at y 135 inside the 140-high row draws the separator along its bottom.
            Button btn_line = new Button()
            {
                Y = Application.GetRealHeight(135),
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.MainColor
            };
            row.AddChidren(btn_line);

            // Shows "room - unit" at the top left of the row.
            Button btn_Name = new Button()
            {
                X = Application.GetRealWidth(30),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.LEFT_CENTER,
                Text = room.Name + " - " + fa.Name,
                TextColor = SkinStyle.Current.TextColor1
            };
            row.AddChidren(btn_Name);
            btn_Name.MouseUpEventHandler += openAction;





            // The string Tags on mode, wind, temperature and switch are the keys UpdateStatus
            // matches when it refreshes this row.
            Button btn_Mode = new Button()
            {
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = bll.GetModeIcon(fa.SetPattern),
                Tag = "Mode"
            };
            row.AddChidren(btn_Mode);
            btn_Mode.MouseUpEventHandler += openAction;

            // Placed 20 units to the right of the mode icon, with the same size.
            Button btn_Wind = new Button()
            {
                X = btn_Mode.Right + Application.GetRealWidth(20),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = bll.GetWindIcon(fa.WindSpeed),
                Tag = "Wind"
            };
            row.AddChidren(btn_Wind);
            btn_Wind.MouseUpEventHandler += openAction;



            // Built without text; the first status update through UpdateStatus fills in the
            // temperature.
            Button btnTemperatureLabel = new Button()
            {
                Width = Application.GetRealWidth(310),
                X = Application.GetRealWidth(280),
                Y = Application.GetRealHeight(20),
                TextSize = 26,
                TextAlignment = TextAlignment.CENTER,
                Tag = "Temperature",
                TextColor = SkinStyle.Current.TextColor1
            };
            row.AddChidren(btnTemperatureLabel);
            btnTemperatureLabel.MouseUpEventHandler += openAction;

            // The switch gets its own handler instead of openAction.
            Button tempSiwtch = new Button
            {
                Width = Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(53),
                X = Application.GetRealWidth(530),
                Y = Application.GetRealHeight(67),
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png",
                Tag = "Switch"
            };
            row.AddChidren(tempSiwtch);
            tempSiwtch.MouseUpEventHandler += (sender, e) =>
            {
                // The button state is flipped first and the status derived from it, so on becomes
                // 1 and off becomes 0 before the command is sent.
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                fa.SwitchStatus = tempSiwtch.IsSelected ? (byte)1 : (byte)0;
                bll.ControlFreshAir(fa);
            };

            // Initial state: any non-zero status shows the switch on.
            if (0 < fa.SwitchStatus)
            {
                tempSiwtch.IsSelected = true;
            }
        }


        /// <summary>
        /// 添加一行第三方新风机View
        /// </summary>
        private void AddJMFreshAirRowView(FreshAirThirdParty freshAirThirdParty, Room room)
        {
            // Third-party detail pages receive the room's background image rather than the room
            // itself, and are opened with ShowPage.
            EventHandler<MouseEventArgs> openAction = (button, mouseEventArgs) =>
            {
                JMFreshAirPage userTriggerPage = new JMFreshAirPage(freshAirThirdParty, room.BackGroundImage);
                UserMiddle.DevicePageView.AddChidren(userTriggerPage);
                userTriggerPage.ShowPage();
                UserMiddle.DevicePageView.PageIndex = 2;
            };
            RowLayout row = new RowLayout() { Height = Application.GetRealHeight(140) };
            // UpdateJMStatus matches this Tag by reference.
            row.Tag = freshAirThirdParty;
            equipmentListScrolView.AddChidren(row);
            row.MouseUpEventHandler += openAction;

            Button btn_line = new Button()
            {
                Y = Application.GetRealHeight(135),
                Height = Application.GetRealHeight(5),
                BackgroundColor = SkinStyle.Current.MainColor,
                SelectedBackgroundColor = SkinStyle.Current.MainColor
            };
            row.AddChidren(btn_line);

            Button btn_Name = new Button()
            {
                X = Application.GetRealWidth(30),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.LEFT_CENTER,
                Text = room.Name + " - " + freshAirThirdParty.Name,
                TextColor = SkinStyle.Current.TextColor1
            };
            row.AddChidren(btn_Name);
            btn_Name.MouseUpEventHandler += openAction;





            // Icons come from JMFreshAirBLL.Current using SetMode and SetWindSpeed, and the Tag
            // strings match the ones UpdateJMStatus looks for.
            Button btn_Mode = new Button()
            {
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = JMFreshAirBLL.Current.GetModeIcon(freshAirThirdParty.SetMode),
                Tag = "Mode"
            };
            row.AddChidren(btn_Mode);
            btn_Mode.MouseUpEventHandler += openAction;

            Button btn_Wind = new Button()
            {
                X = btn_Mode.Right + Application.GetRealWidth(20),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = JMFreshAirBLL.Current.GetWindIcon(freshAirThirdParty.SetWindSpeed),
                Tag = "Wind"
            };
            row.AddChidren(btn_Wind);
            btn_Wind.MouseUpEventHandler += openAction;



            // As in the FreshAir row, the temperature text is filled only by UpdateJMStatus.
            Button btnTemperatureLabel = new Button()
            {
                Width = Application.GetRealWidth(310),
                X = Application.GetRealWidth(280),
                Y = Application.GetRealHeight(20),
                TextSize = 26,
                TextAlignment = TextAlignment.CENTER,
                Tag = "Temperature",
                TextColor = SkinStyle.Current.TextColor1
            };
            row.AddChidren(btnTemperatureLabel);
            btnTemperatureLabel.MouseUpEventHandler += openAction;

            Button tempSiwtch = new Button
            {
                Width = Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(53),
                X = Application.GetRealWidth(530),
                Y = Application.GetRealHeight(67),
                UnSelectedImagePath = "Item/SwitchClose.png",
                SelectedImagePath = "Item/SwitchOpen.png",
                Tag = "Switch"
            };
            row.AddChidren(tempSiwtch);
            tempSiwtch.MouseUpEventHandler += (sender, e) =>
            {
                // Same toggle as the FreshAir row, but the command goes through
                // JMFreshAirBLL.Current.
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                freshAirThirdParty.SwitchStatus = tempSiwtch.IsSelected ? (byte)1 : (byte)0;
                JMFreshAirBLL.Current.ControlFreshAir(freshAirThirdParty);


            };

            // Any non-zero status starts the switch selected.
            if (0 < freshAirThirdParty.SwitchStatus)
            {
                tempSiwtch.IsSelected = true;
            }
        }
    }
}
