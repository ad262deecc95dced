/*
 * Builds two phone screens for one fan loop described by a FanModule. Taps become SetSingleLight
 * commands carrying the loop ID and a level from 0 to 8, and each change saves the module through
 * IO.FileUtils.SaveEquipmentMessage under its loop ID. SystemFan is a settings page: the user can
 * rename the loop, which is written to the device on a background task by reading the loop info,
 * patching the name in and sending it back, and can step the wind speed. UserFan is the room page:
 * a ring of eight speed buttons, a central switch and a bottom switch, plus a static curView
 * pointer that lets UpdataFanView repaint the open page. Both pages go back by lowering the
 * PageIndex of their parent PageLayout.
 */
using System;
using System.Text;
using static Shared.Control;
using static Shared.Application;
using System.Threading.Tasks;


namespace Shared.SimpleControl.Phone
{
    public class SystemFan : FrameLayout
    {
        public SystemFan()
        {

        }

        /// <summary>
        /// Builds the whole settings page as new children of this layout: a 100-high title bar with
        /// back, name field and edit button, and a speed panel below it with minus and plus buttons
        /// around the current value.
        /// </summary>
        public void SystemFanShow(FanModule fanModule, Common fanDevice)
        {
            RowLayout layout = new RowLayout() { Height = GetRealHeight(100), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
            AddChidren(layout);
            Button btnBack = new Button() { X = GetRealWidth(0), Height = GetRealHeight(90), Width = GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png", Gravity = Gravity.CenterVertical };
            btnBack.MouseUpEventHandler += (_sender, _e) =>
            {
                // The cast needs this page to be a direct child of a PageLayout; any other parent
                // throws InvalidCastException. Lowering PageIndex by one shows the previous page.
                PageLayout parent = (PageLayout)this.Parent;
                parent.PageIndex -= 1;
            };
            layout.AddChidren(btnBack);


            // The name field starts disabled and becomes editable only after the first press of
            // the edit button.
            EditText textButton = new EditText()
            {
                X = GetRealWidth(20) + btnBack.Right,
                Height = GetRealHeight(50),
                Width = GetRealWidth(400),
                Text = fanModule.Name,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.CenterLeft,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            layout.AddChidren(textButton);

            var editor = new Button()
            {
                X = GetRealWidth(520),
                Height = GetRealHeight(90),
                Width = GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.CenterVertical,
            };
            layout.AddChidren(editor);
            // The edit button is a two-state toggle whose IsSelected tells which state is active:
            // the first press enables editing, and the second press saves the name.
            editor.MouseUpEventHandler += (_sender, _e) =>
            {
                if (editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    // Edit mode ends before anything is sent, so the text cannot change while the
                    // background request runs.
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    // The name is trimmed and encoded as GB2312 on the UI thread, so the bytes
                    // sent are fixed at the moment of the press.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());

                    // The two device requests block, so they run off the UI thread. Every UI
                    // change inside goes through RunOnMainThread, and each of the three outcomes
                    // hides the loading indicator started above.
                    Task.Run(() =>
                    {
                        // Reads the loop's current info record so its other fields can be sent
                        // back unchanged. The loop is identified by big class, minor class and
                        // loop ID.
                        byte[] temp = ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, fanModule.SubnetID, fanModule.DeviceID, new byte[]
                        {
                            fanModule.BigClass, fanModule.MinClass, fanModule.LoopID
                        });
                        // A null reply means the device did not answer: an offline alert is shown
                        // and the name is left untouched.
                        if (temp == null)
                        {
                            RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }

                        // The name field is a fixed 20 bytes. Longer names are cut at 20 bytes and
                        // shorter ones are padded with zero bytes; a 6-byte name becomes those 6
                        // bytes followed by 14 zeros.
                        byte[] realBytes = new byte[20];
                        Array.Copy(remakeBytes, 0, realBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // These 20 bytes overwrite temp from index 3 onward, and bytes 0 to 2 stay
                        // as read. realBytes is always 20 long, so the count is always 20.
                        Array.Copy(realBytes, 0, temp, 3, 20 < realBytes.Length ? 20 : realBytes.Length);

                        // Sends the patched record back; a non-null reply counts as the device
                        // accepting the new name.
                        byte[] reponse = ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, fanModule.SubnetID, fanModule.DeviceID, temp);

                        if (reponse != null)
                        {
                            RunOnMainThread(() =>
                            {
                                // The local name and the saved file change only after the device
                                // has replied, so the stored name follows what the device
                                // accepted.
                                fanModule.Name = textButton.Text.Trim();
                                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
                                MainPage.Loading.Hide();
                            });
                        }
                        else
                        {
                            RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
                else
                {
                    // First press: select both controls and enable the field so the user can type
                    // the new name.
                    textButton.IsSelected = editor.IsSelected = true;
                    textButton.Enable = true;
                }
            };

            // The speed panel sits directly under the 100-high title bar.
            FrameLayout speedView = new FrameLayout() { Y = GetRealHeight(100), Height = GetRealHeight(700), Width = LayoutParams.MatchParent };
            AddChidren(speedView);

            Button btnText = new Button()
            {
                Width = GetRealWidth(310),
                Height = GetRealHeight(80),
                X = GetRealWidth(30),
                TextAlignment = TextAlignment.CenterLeft,
                Y = GetRealHeight(60),
                TextID = R.MyInternationalizationString.WindSpeed
            };
            speedView.AddChidren(btnText);

            Button btnWindSpeedReduce = new Button()
            {
                Width = GetRealWidth(80),
                Height = GetRealHeight(78),
                X = GetRealWidth(135),
                Y = btnText.Bottom,
                UnSelectedImagePath = "Fan/Fan-.png",
                SelectedImagePath = "Fan/Fan-On.png",
            };
            speedView.AddChidren(btnWindSpeedReduce);

            Button btnWindSpeedText = new Button()
            {
                Width = GetRealWidth(225),
                Height = GetRealHeight(78),
                X = btnWindSpeedReduce.Right,
                Y = btnWindSpeedReduce.Y,
                BackgroundColor = SkinStyle.Current.ViewColor,
                Text = fanModule.WindSpeed.ToString(),
                TextSize = 12,
            };
            speedView.AddChidren(btnWindSpeedText);
            Button btnWindSpeedAdd = new Button()
            {
                Width = GetRealWidth(80),
                Height = GetRealHeight(78),
                X = btnWindSpeedText.Right,
                Y = btnWindSpeedReduce.Y,
                UnSelectedImagePath = "Fan/Fan+.png",
                SelectedImagePath = "Fan/Fan+On.png",
            };
            speedView.AddChidren(btnWindSpeedAdd);

            // The step happens on MouseDown, and MouseUp only clears the pressed highlight. Speed
            // is held in 0 to 8, so at 8 a press only highlights. For example, 7 becomes 8 and
            // sends {LoopID, 8}.
            btnWindSpeedAdd.MouseDownEventHandler += (_sender, _e) =>
            {
                btnWindSpeedAdd.IsSelected = true;
                if (fanModule.WindSpeed < 8)
                {
                    fanModule.WindSpeed++;
                    // No reply is awaited because the callback is null. The label and the saved
                    // file change at once, whether or not the device answers.
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.WindSpeed
                    }, SendCount.Three, null);

                    btnWindSpeedText.Text = fanModule.WindSpeed.ToString();
                    IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
                }
            };
            btnWindSpeedAdd.MouseUpEventHandler += (_sender, _e) =>
            {
                btnWindSpeedAdd.IsSelected = false;
            };
            // Mirrors the plus button, stopping at 0; 1 becomes 0 and sends {LoopID, 0}. Switch is
            // not changed here, only WindSpeed.
            btnWindSpeedReduce.MouseDownEventHandler += (_sender, _e) =>
            {
                btnWindSpeedReduce.IsSelected = true;
                if (fanModule.WindSpeed > 0)
                {
                    fanModule.WindSpeed--;
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.WindSpeed
                    }, SendCount.Three, null);

                    btnWindSpeedText.Text = fanModule.WindSpeed.ToString();
                    IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
                }
            };
            btnWindSpeedReduce.MouseUpEventHandler += (_sender, _e) =>
            {
                btnWindSpeedReduce.IsSelected = false;
            };
        }
    }

    /// <summary>
    /// Room control page for one fan loop. It keeps two values on FanModule: Switch is the level
    /// last sent, with 0 meaning off, and WindSpeed is the last level chosen, which switching back
    /// on restores.
    /// </summary>
    public class UserFan : FrameLayout
    {
        /// <summary>
        /// The most recently constructed UserFan, cleared by its back button. UpdataFanView uses it
        /// to find the page that is open, so only one page is tracked at a time.
        /// </summary>
        public static UserFan curView;

        /// <summary>
        /// Set by ShowRoomFan and read by its handlers and by UpdataFanView.
        /// </summary>
        FrameLayout speedView;
        Button btnBottomSwitch;
        Button btnSwitch;

        FanModule fanModule;

        /// <summary>
        /// The page registers itself as curView at construction, before ShowRoomFan has created the
        /// controls that UpdataFanView touches.
        /// </summary>
        public UserFan(FanModule fan)
        {
            curView = this;
            fanModule = fan;
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Builds the header, the speed ring and both switches, then asks the device for its
        /// current levels. It must run before updates through UpdataFanView reach this page,
        /// because they use the fields it assigns.
        /// </summary>
        public void ShowRoomFan()
        {
            FrameLayout layout = new FrameLayout()
            {
                Y = GetRealHeight(36),
                Height = GetRealHeight(90),
            };
            AddChidren(layout);

            Button txtName = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = fanModule.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            layout.AddChidren(txtName);

            Button btnTitle = new Button()
            {
                Width = GetRealWidth(154),
                Height = GetRealHeight(90),
                X = GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            layout.AddChidren(btnTitle);

            Button btnBack = new Button()
            {
                Height = GetRealHeight(100),
                Width = GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            layout.AddChidren(btnBack);
            // Clearing curView when leaving stops UpdataFanView from repainting a page that is no
            // longer shown.
            btnBack.MouseUpEventHandler += (_sender, _e) =>
            {
                PageLayout parent = (PageLayout)this.Parent;
                parent.PageIndex -= 1;
                curView = null;
            };

            // OutView fills the rest of the design height below the header.
            FrameLayout OutView = new FrameLayout()
            {
                Y = layout.Bottom,
                Height = GetRealHeight(DesignHeight) - layout.Bottom,
                BackgroundImagePath = "Fan/FanSpeedBackground.png"
            };
            AddChidren(OutView);

            // speedView's background image Fan/SpeedN.png, with N from 0 to 8, is what shows the
            // current level. The switches and speed buttons sit on top of it.
            speedView = new FrameLayout()
            {
                X = GetRealWidth(70),
                Y = GetRealHeight(100),
                Width = GetMinRealAverage(500),
                Height = GetMinRealAverage(500),
                BackgroundImagePath = "Fan/Speed0.png"
            };
            OutView.AddChidren(speedView);

            // The speed buttons have no image or text and act as tap areas over the ring drawn in
            // the background. Going clockwise from the top right, the levels are 1 to 7 on
            // btnFanSpeed2 through btnFanSpeed8, and level 8 is btnFanSpeed1 at the top left.
            Button btnFanSpeed1 = new Button()
            {
                X = GetRealWidth(100),
                Y = GetRealHeight(20),
                Width = GetRealWidth(140),
                Height = GetRealHeight(90),
                Radius = 5,
            };
            speedView.AddChidren(btnFanSpeed1);

            // btnBottomSwitch and btnSwitch are assigned later in this method. That is not a
            // problem because the handler can only run after ShowRoomFan returns. Each speed
            // handler turns both switches on, sets both values, sends the level, swaps the image
            // and saves.
            btnFanSpeed1.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                // Top-left button, level 8, the highest. The image becomes Fan/Speed8.png.
                fanModule.WindSpeed = fanModule.Switch = 8;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 8
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed2 = new Button()
            {
                X = btnFanSpeed1.Right + GetRealWidth(20),
                Y = btnFanSpeed1.Y,
                Width = GetRealWidth(140),
                Height = GetRealHeight(90),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed2);

            // Top-right button, level 1, where the clockwise ring starts.
            btnFanSpeed2.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 1;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 1
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };


            Button btnFanSpeed3 = new Button()
            {
                X = GetRealWidth(380),
                Y = GetRealHeight(130),
                Width = GetRealWidth(105),
                Height = GetRealHeight(105),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed3);

            // Upper-right button, level 2.
            btnFanSpeed3.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 2;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 2
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed4 = new Button()
            {
                X = GetRealWidth(380),
                Y = btnFanSpeed3.Bottom + GetRealHeight(20),
                Width = GetRealWidth(105),
                Height = GetRealHeight(105),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed4);

            // Lower-right button, level 3.
            btnFanSpeed4.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 3;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 3
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed5 = new Button()
            {
                X = btnFanSpeed2.X,
                Y = btnFanSpeed4.Bottom + GetRealHeight(20),
                Width = GetRealWidth(140),
                Height = GetRealHeight(90),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed5);

            // Bottom-right button, level 4. The image path here uses WindSpeed, which holds the
            // same value as Switch at this point.
            btnFanSpeed5.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 4;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 4
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.WindSpeed + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed6 = new Button()
            {
                X = btnFanSpeed1.X,
                Y = btnFanSpeed5.Y,
                Width = GetRealWidth(140),
                Height = GetRealHeight(90),
                Radius = 5,
                IsSelected = fanModule.Switch == 5
            };
            speedView.AddChidren(btnFanSpeed6);
            // Bottom-left button, level 5.
            btnFanSpeed6.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 5;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 5
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed7 = new Button()
            {
                X = GetRealWidth(20),
                Y = btnFanSpeed4.Y,
                Width = GetRealWidth(105),
                Height = GetRealHeight(105),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed7);

            // Lower-left button, level 6.
            btnFanSpeed7.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 6;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 6
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            Button btnFanSpeed8 = new Button()
            {
                X = GetRealWidth(20),
                Y = btnFanSpeed3.Y,
                Width = GetRealWidth(105),
                Height = GetRealHeight(105),
                Radius = 5
            };
            speedView.AddChidren(btnFanSpeed8);

            // Upper-left button, level 7, next to level 8 at the top.
            btnFanSpeed8.MouseDownEventHandler += (_sender, _e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                fanModule.WindSpeed = fanModule.Switch = 7;
                Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                    fanModule.LoopID, 7
                }, SendCount.Three, null);
                speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            // The central switch shows on whenever Switch is not zero, so any stored level from 1
            // to 8 opens the page in the on state.
            btnSwitch = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Width = GetMinRealAverage(260),
                Height = GetMinRealAverage(260),
                SelectedImagePath = "Fan/FanIconSwitchOn.png",
                UnSelectedImagePath = "Fan/FanIconSwitch.png",
                IsSelected = fanModule.Switch != 0
            };
            speedView.AddChidren(btnSwitch);

            // The bottom switch duplicates the central one, and each of their handlers sets both
            // so they never disagree.
            btnBottomSwitch = new Button()
            {
                X = GetRealWidth(212),
                Y = speedView.Bottom + GetRealHeight(250),
                Width = GetRealWidth(215),
                Height = GetRealHeight(95),
                SelectedImagePath = "Fan/FanSwitchOn.png",
                UnSelectedImagePath = "Fan/FanSwitch.png",
                IsSelected = fanModule.Switch != 0
            };
            AddChidren(btnBottomSwitch);

            // Turning off sends 0 and leaves WindSpeed alone, so the next turn-on restores it. For
            // example, at level 3, off sends {LoopID, 0} and shows Speed0.png; on later sends
            // {LoopID, 3} and shows Speed3.png.
            btnSwitch.MouseDownEventHandler += (_sender, _e) =>
            {
                if (btnSwitch.IsSelected)
                {
                    btnBottomSwitch.IsSelected = btnSwitch.IsSelected = false;
                    fanModule.Switch = 0;
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.Switch
                    }, SendCount.Three, null);
                    speedView.BackgroundImagePath = "Fan/Speed0.png";
                }
                else
                {
                    btnSwitch.IsSelected = btnBottomSwitch.IsSelected = true;
                    // If WindSpeed is 0, for example after the settings page lowered it to 0,
                    // turning on uses level 1. This way switching on never sends 0.
                    if (fanModule.WindSpeed == 0)
                    {
                        fanModule.WindSpeed = 1;
                    }
                    fanModule.Switch = fanModule.WindSpeed;
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.WindSpeed
                    }, SendCount.Three, null);
                    speedView.BackgroundImagePath = "Fan/Speed" + fanModule.WindSpeed + ".png";
                }
                // The module is saved in both branches, so the file keeps the new Switch value
                // either way.
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };
            // Same toggle logic as the central switch, so either button gives the same result.
            btnBottomSwitch.MouseDownEventHandler += (_sender, _e) =>
            {
                if (btnBottomSwitch.IsSelected)
                {
                    btnBottomSwitch.IsSelected = btnSwitch.IsSelected = false;
                    fanModule.Switch = 0;
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.Switch
                    }, SendCount.Three, null);
                    speedView.BackgroundImagePath = "Fan/Speed0.png";
                }
                else
                {
                    btnBottomSwitch.IsSelected = btnSwitch.IsSelected = true;
                    if (fanModule.WindSpeed == 0)
                    {
                        fanModule.WindSpeed = 1;
                    }
                    fanModule.Switch = fanModule.WindSpeed;
                    Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[]{
                        fanModule.LoopID, fanModule.WindSpeed
                    }, SendCount.Three, null);
                    speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
                }
                IO.FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
            };

            // Requests all loop levels from the device with an empty payload and no callback.
            // Until an update arrives, the background reflects the stored Switch value set on the
            // next line.
            ControlBytesSend(Command.ReadLightEquipmentAllLoopBrightness, fanModule.SubnetID, fanModule.DeviceID, new byte[0], SendCount.Three, null);
            speedView.BackgroundImagePath = "Fan/Speed" + fanModule.Switch + ".png";
        }

        /// <summary>
        /// May be called from any thread, since all work is moved to the main thread. updataFlag is
        /// matched against the open module's CommonLoopID. Only the switches and image change;
        /// FanModule and the saved file are not updated.
        /// </summary>
        public static void UpdataFanView(string updataFlag, byte windSpeed)
        {
            RunOnMainThread(() =>
                {
                    if (curView == null)
                    {
                        //没有打开
                        return;
                    }

                    if (curView.fanModule.CommonLoopID != updataFlag)
                    {
                        //不是这个回路
                        return;
                    }
                    // Zero means off, and any other value turns both switches on and picks its
                    // image. For example, windSpeed 5 shows Fan/Speed5.png.
                    if (windSpeed == 0)
                    {
                        curView.btnBottomSwitch.IsSelected = false;
                        curView.btnSwitch.IsSelected = false;
                        curView.speedView.BackgroundImagePath = "Fan/Speed0.png";
                    }
                    else
                    {
                        curView.btnBottomSwitch.IsSelected = true;
                        curView.btnSwitch.IsSelected = true;

                        curView.speedView.BackgroundImagePath = "Fan/Speed" + windSpeed + ".png";
                    }
                }
            );
        }
    }
}
