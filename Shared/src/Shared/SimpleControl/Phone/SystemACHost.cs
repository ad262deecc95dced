/*
 * Builds a phone page for one air-conditioner loop: a header whose name can be edited and written
 * back to the device, and a panel of buttons for temperature, power, mode and fan speed.
 * ShowACHost must be called after construction to add any controls, and the back button needs the
 * parent to be a PageLayout. Control handlers change a shared byte buffer or a local temperature,
 * copy the value onto the HVAC object and send it through ACMethod.ControlAC. A background read of
 * the AC state replaces that buffer and refreshes the icons on the main thread; with no reply, an
 * alert is shown and a zeroed buffer is used.
 */
using System;
using System.Threading.Tasks;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 系统的空调 信息页面
    /// </summary>
    public class SystemACHost : FrameLayout
    {
        /// <summary>
        /// 设备通用类
        /// </summary>
        public EquipmentPublicClass epc;

        /// <summary>
        /// AC helper that sends control commands and maps state bytes to the temperature text and
        /// the mode and fan icons; every AC handler below goes through it.
        /// </summary>
        public ACMethod acM;

        /// <summary>
        /// Only creates the helpers; the page stays empty until ShowACHost adds its controls.
        /// </summary>
        public SystemACHost()
        {
            epc = new EquipmentPublicClass();
            acM = new ACMethod();
        }
        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="acHost"></param>
        /// <param name="deviceBase"></param>
        public void ShowACHost(HVAC acHost, Common deviceBase)
        {

            #region 名称 信息
            // 显示名称
            RowLayout SytemName = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            // Header row at the top, 100 units tall; the AC panel below is placed at Y 100 so it
            // starts under this row.
            AddChidren(SytemName);
            // 返回按钮
            Button backBtn = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.LeftCenter
            };
            backBtn.MouseUpEventHandler += (sender, e) =>
            {
                // Stepping PageIndex down by one shows the previous page of the enclosing
                // PageLayout.
                var pl = Parent as PageLayout;
                pl.PageIndex = pl.PageIndex - 1;
            };
            SytemName.AddChidren(backBtn);
            // 设备名称
            EditText textButton = new EditText
            {
                X = Application.GetRealWidth(30) + backBtn.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = acHost.Name,
                Gravity = Gravity.LeftCenter,
                TextAlignment = TextAlignment.TopLeft,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextSize = 15,
                TextColor = SkinStyle.Current.TextColor1
            };
            SytemName.AddChidren(textButton);
            // 编辑按钮
            Button editor = new Button
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.LeftCenter
            };
            SytemName.AddChidren(editor);
            // editor.IsSelected doubles as the mode flag: a click while unselected enters edit
            // mode (else branch), a click while selected saves the name.
            editor.MouseUpEventHandler += (sender, e) =>
            {
                if (editor.IsSelected)// 保存
                {
                    MainPage.Loading.Start();
                    // Leaves edit mode before the network round trip, so the text box is read-only
                    // while the write runs.
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    // The in-memory name changes at once, even if the device write below fails; it
                    // is set again on success just before being saved to file.
                    acHost.Name = textButton.Text.Trim();
                    // 重新下发设备名称
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    // Device reads and writes run off the UI thread; alerts, file saving and
                    // hiding the loading indicator are marshalled back with RunOnMainThread.
                    Task.Run(() =>
                    {
                        // Reads the current loop record first, so the later write sends the same
                        // record back with only the name field changed; the request payload is
                        // BigClass, MinClass, LoopID.
                        byte[] mybyte = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, acHost.SubnetID, acHost.DeviceID, new byte[] { acHost.BigClass, acHost.MinClass, acHost.LoopID });
                        // A null reply means the device did not answer: show the not-online alert
                        // and hide the loading indicator started when saving began.
                        if (mybyte == null)
                        {
                            Application.RunOnMainThread(() => { new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show(); MainPage.Loading.Hide(); });
                            return;
                        }
                        // Fixed 20-byte name field: a 6-byte name fills bytes 0 to 5 and leaves 14
                        // zeros; a 25-byte name keeps only its first 20 bytes.
                        byte[] nameBytes = new byte[20];
                        Array.Copy(remakeBytes, 0, nameBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);

                        // The length condition always gives 20, so reply bytes 3 to 22 are
                        // overwritten with the name field and bytes 0 to 2 stay as read.
                        Array.Copy(nameBytes, 0, mybyte, 3, 20 < nameBytes.Length ? 20 : nameBytes.Length);
                        // A non-null reply to the set command counts as success; the name is then
                        // persisted with the loop ID as the file key.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, acHost.SubnetID, acHost.DeviceID, mybyte) != null)
                            Application.RunOnMainThread(() =>
                                                        {
                                                            acHost.Name = textButton.Text.Trim();
                                                            Shared.IO.FileUtils.SaveEquipmentMessage(acHost, acHost.LoopID.ToString());
                                                            MainPage.Loading.Hide();
                                                        });
                        else
                            Application.RunOnMainThread(() => { new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show(); MainPage.Loading.Hide(); });

                    });
                }
                else// 编辑
                {
                    // Enters edit mode: the text box becomes editable and both controls show as
                    // selected.
                    textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
                }
            };
            #endregion

            #region 空调信息

            // byte数组 
            byte[] acHostBytes = new byte[13];

            // 设置温度
            FrameLayout acTemperature = new FrameLayout
            {
                Height = Application.GetRealHeight(700),
                Width = LayoutParams.MatchParent,
                Y = Application.GetRealHeight(100)
            };
            // acHostBytes starts as 13 zeros and is read by index: 8 power, 9 mode, 10 fan speed.
            // The handlers capture the variable, not the array, so once the background read
            // replaces it they all work on the device reply.
            this.AddChidren(acTemperature);

            // Disabled, so it serves only as the label showing the set temperature.
            Button btnSetTemperature = new Button
            {
                Width = Application.GetRealHeight(450),
                Height = Application.GetRealHeight(45),
                X = backBtn.Right,
                Y = Application.GetRealHeight(60),
                TextID = R.MyInternationalizationString.SetTemperature,
                TextAlignment = TextAlignment.TopLeft,
                TextColor = SkinStyle.Current.TextColor1,
                Enable = false
            };
            acTemperature.AddChidren(btnSetTemperature);
            // Local set temperature shared by the +/- handlers; it is 16 until the device reply
            // overwrites it, and the handlers keep it within 16 to 30.
            byte temperature = 16;
            // The resource text carries a "--" placeholder that is replaced by the number, e.g. 16
            // gives the text with "16" in its place.
            btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", temperature.ToString());
            // 温度减
            Button btnReduceTemperature = new Button
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = Application.GetRealWidth(80),
                Y = btnSetTemperature.Bottom + Application.GetRealHeight(60),
                UnSelectedImagePath = "AC/AC-.png",
                SelectedImagePath = "AC/AC-Selected.png"
            };
            acTemperature.AddChidren(btnReduceTemperature);
            btnReduceTemperature.MouseDownEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = true;
            };
            btnReduceTemperature.MouseUpEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = false;
                // Lower bound 16, and no change while the mode byte equals 2. Example: 17 becomes
                // 16 and is sent; at 16 a press does nothing. The pre-decrement updates the value
                // before the text and SetTemperature use it.
                if (temperature > 16 && acHostBytes[9] != 2)
                {
                    btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", (--temperature).ToString());
                    acHost.SetTemperature = temperature;
                    acM.ControlAC(acHost, false);
                }
            };
            // 开关
            Button btnSwitchAC = new Button
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = Application.GetRealWidth(273),
                Y = btnReduceTemperature.Y,
                UnSelectedImagePath = "AC/ACClose.png",
                SelectedImagePath = "AC/ACCloseSelected.png"
            };
            acTemperature.AddChidren(btnSwitchAC);
            btnSwitchAC.MouseUpEventHandler += (sender, e) =>
            {
                // acHostBytes is briefly null after a failed read, until the main thread puts in
                // the zeroed buffer; a press in that window is ignored.
                if (acHostBytes == null)
                {
                    return;
                }
                // Toggle: 0 becomes 1 (on, selected image); any other value becomes 0 (off).
                if (acHostBytes[8] == 0)
                {
                    acHostBytes[8] = 1;
                    btnSwitchAC.IsSelected = true;
                }
                else
                {
                    acHostBytes[8] = 0;
                    btnSwitchAC.IsSelected = false;
                }
                // The new power byte is copied onto the HVAC object before ControlAC sends it.
                acHost.Power = acHostBytes[8];
                acM.ControlAC(acHost, false);
            };
            // 温度加
            Button btnAddTemperature = new Button
            {
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                X = Application.GetRealWidth(466),
                Y = btnReduceTemperature.Y,
                UnSelectedImagePath = "AC/AC+.png",
                SelectedImagePath = "AC/AC+Selected.png"
            };
            acTemperature.AddChidren(btnAddTemperature);
            btnAddTemperature.MouseDownEventHandler += (sender, e) =>
            {
                btnAddTemperature.IsSelected = true;
            };
            btnAddTemperature.MouseUpEventHandler += (sender, e) =>
            {
                btnAddTemperature.IsSelected = false;
                btnReduceTemperature.IsSelected = false;
                // Upper bound 30, again blocked while the mode byte equals 2. Example: 29 becomes
                // 30 and is sent; at 30 a press does nothing. The reduce button's highlight is
                // cleared here too.
                if (temperature < 30 && acHostBytes[9] != 2)
                {
                    btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", (++temperature).ToString());
                    acHost.SetTemperature = temperature;
                    acM.ControlAC(acHost, false);
                }
            };

            // 设置模式
            FrameLayout setAcMode = new FrameLayout
            {
                Height = Application.GetRealHeight(97),
                Width = LayoutParams.MatchParent,
                Y = btnReduceTemperature.Bottom + Application.GetRealHeight(30)
            };
            acTemperature.AddChidren(setAcMode);
            // 向左模式

            Button btnACModeLeft = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnReduceTemperature.X - Application.GetRealWidth(17),
                Gravity = Gravity.LeftCenter,
                UnSelectedImagePath = "AC/ACLeft.png",
                SelectedImagePath = "AC/ACLeft.png"
            };
            setAcMode.AddChidren(btnACModeLeft);
            // 模式图标           
            Button btnModeIcon = new Button
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(110),
                Gravity = Gravity.Center,
                UnSelectedImagePath = "AC/ACRefrigeration.png",
                Enable = false
            };
            setAcMode.AddChidren(btnModeIcon);
            // 向右模式

            Button btnACModeRight = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnAddTemperature.X - Application.GetRealWidth(17),
                Gravity = Gravity.LeftCenter,
                UnSelectedImagePath = "AC/ACRight.png",
                SelectedImagePath = "AC/ACRightSelected.png"
            };
            setAcMode.AddChidren(btnACModeRight);
            btnACModeRight.MouseDownEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = true;
            };
            btnACModeRight.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = false;
                // Cycles the mode forward through 0 to 4: 4 increments to 5, which wraps to 0. The
                // icon then follows the new mode.
                if (++acHostBytes[9] > 4)
                {
                    acHostBytes[9] = 0;
                }
                acHost.SetMode = acHostBytes[9];
                acM.ControlAC(acHost, false);
                acM.UpdataACHostModeIcon(acHostBytes[9], btnModeIcon, null);
                // Rebuilds the temperature text with the unchanged temperature after the mode
                // changes.
                btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", temperature.ToString());
            };

            btnACModeLeft.MouseDownEventHandler += (sender, e) =>
                        {
                            btnACModeLeft.IsSelected = true;
                        };
            btnACModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeLeft.IsSelected = false;
                try
                {
                    // Decrementing a byte at 0 under checked throws OverflowException, so the wrap
                    // from 0 to 4 happens in the catch; 3 simply becomes 2.
                    if (checked(--acHostBytes[9]) < 0)
                    {
                        acHostBytes[9] = 4;
                    }
                }
                catch
                {
                    acHostBytes[9] = 4;
                }
                acHost.SetMode = acHostBytes[9];
                acM.ControlAC(acHost, false);
                acM.UpdataACHostModeIcon(acHostBytes[9], btnModeIcon, null);
                btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", temperature.ToString());
            };

            // 设置风速
            FrameLayout setAcWind = new FrameLayout
            {
                Height = Application.GetRealHeight(97),
                Width = LayoutParams.MatchParent,
                Y = setAcMode.Bottom + Application.GetRealHeight(35)
            };
            acTemperature.AddChidren(setAcWind);
            // 向左风速

            Button btnACWindLeft = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnReduceTemperature.X - Application.GetRealWidth(17),
                Gravity = Gravity.LeftCenter,
                UnSelectedImagePath = "AC/ACLeft.png",
                SelectedImagePath = "AC/ACLeft.png"
            };
            setAcWind.AddChidren(btnACWindLeft);
            // 风速图标           

            Button btnWindIcon = new Button
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(110),
                Gravity = Gravity.Center,
                UnSelectedImagePath = "AC/ACAuto.png",
                Enable = false
            };
            setAcWind.AddChidren(btnWindIcon);
            // 向右风速

            Button btnACWindRight = new Button
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnAddTemperature.X - Application.GetRealWidth(17),
                Gravity = Gravity.LeftCenter,
                UnSelectedImagePath = "AC/ACRight.png",
                SelectedImagePath = "AC/ACRightSelected.png"
            };
            setAcWind.AddChidren(btnACWindRight);
            btnACWindLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnACWindLeft.IsSelected = true;
            };
            btnACWindLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnACWindLeft.IsSelected = false;
                try
                {
                    // Same wrap for the fan speed: checked decrement of 0 throws and the catch
                    // sets 3; 2 becomes 1.
                    if (checked(--acHostBytes[10]) < 0)
                    {
                        acHostBytes[10] = 3;
                    }
                }
                catch
                {
                    acHostBytes[10] = 3;
                }
                acHost.SetFanSpeed = acHostBytes[10];
                acM.ControlAC(acHost, false);
                acM.UpdataACHostWindIcon(acHostBytes[10], btnWindIcon, null);
            };

            btnACWindRight.MouseDownEventHandler += (sender, e) =>
            {
                btnACWindRight.IsSelected = true;
            };
            btnACWindRight.MouseUpEventHandler += (sender, e) =>
            {
                btnACWindRight.IsSelected = false;
                // Cycles the fan speed forward through 0 to 3: 3 increments to 4, which wraps to
                // 0.
                if (++acHostBytes[10] > 3)
                {
                    acHostBytes[10] = 0;
                }
                acHost.SetFanSpeed = acHostBytes[10];
                acM.ControlAC(acHost, false);
                acM.UpdataACHostWindIcon(acHostBytes[10], btnWindIcon, null);
            };

            // 线程
            Task.Run(() =>
            {
                // Reads the AC state for this loop (payload LoopID); the reply replaces the shared
                // buffer, or null is stored if the device does not answer.
                acHostBytes = Control.ControlBytesSendHasReturn(Command.ReadACMode, acHost.SubnetID, acHost.DeviceID, new byte[] { acHost.LoopID });
                if (acHostBytes == null)
                {
                    // Shows the not-online alert and installs a fresh zeroed 13-byte buffer, so
                    // the handlers keep working from default values.
                    Application.RunOnMainThread(() =>
                                        {
                                            epc.AlertNotOnline();
                                            acHostBytes = new byte[13];
                                        });
                }
                else
                {
                    Application.RunOnMainThread(() =>
                        {
                            // SetACTemperatureText derives the temperature from the reply and
                            // returns it; storing it here makes later +/- presses start from the
                            // device's value.
                            temperature = acM.SetACTemperatureText(acHostBytes, btnSetTemperature);
                            btnSetTemperature.Text = Language.StringByID(R.MyInternationalizationString.SetTemperature).Replace("--", temperature.ToString());
                            // Only a power byte of exactly 1 shows the switch as on.
                            if (acHostBytes[8] == 1)
                            {
                                btnSwitchAC.IsSelected = true;
                            }
                            else
                            {
                                btnSwitchAC.IsSelected = false;
                            }
                            acM.UpdataACHostModeIcon(acHostBytes[9], btnModeIcon, null);
                            acM.UpdataACHostWindIcon(acHostBytes[10], btnWindIcon, null);
                        });
                }

            });
            #endregion
        }
    }
}
