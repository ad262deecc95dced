/*
 * Builds the settings and control page for one dimmable light loop from the loop info that the
 * device returns. The method shows a loading indicator and queries the device on a background
 * task. If a reply arrives, it adds the controls on the UI thread: a header with back, name and
 * edit controls, the output-limit form, a dimming checkbox, an on/off switch and a brightness
 * slider. If no reply arrives, it shows an offline alert and adds no controls. The handlers share
 * the captured model and the first reply buffer. Rename and limit changes read the loop info
 * again, patch it, write it with SetDeviceLoopInfo and save the model locally only when the device
 * answers. The switch and the slider send SetSingleLight with the level and the two delay bytes.
 */
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Shared.SimpleControl.R;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 系统灯光调光
    /// </summary>
    public class SystemLightDimming : FrameLayout
    {
        #region 方法
        /// <summary>
        /// 初始化调光设备视图
        /// </summary>
        /// <param name="lightDimming">调光设备模型</param>
        /// <param name="common">设备基础类型</param>
        public void SystemLightDimmingShow(LightDimming lightDimming, Common common)
        {
            // The loading indicator started here is hidden by the outer finally block on every
            // exit from the background task, including the no-reply path and any exception.
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            //判断调光设备类型
            if (common.Type == DeviceType.LightDALI)
            {
                lightDimming = lightDimming as LightDALI;
            }
            // The device query and every later request run inside Task.Run. Each change to
            // controls goes back through Application.RunOnMainThread.
            Task.Run(() =>
            {
                // Any exception from the query or from scheduling the UI work is caught and
                // dropped. The finally block still hides the loading indicator.
                try
                {
                    //发送查询调光回路信息指令
                    byte[] lightDimmingBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                    //判断对象是否为空
                    if (lightDimmingBytes == null)
                    {
                        //如果为LightDALI
                        if (common.Type == DeviceType.LightDALI)
                        {
                            lightDimmingBytes = new byte[38];
                        }
                        else
                        {
                            lightDimmingBytes = new byte[26];
                        }
                        lightDimmingBytes[0] = lightDimming.BigClass;
                        lightDimmingBytes[1] = lightDimming.MinClass;
                        lightDimmingBytes[2] = lightDimming.LoopID;
                        // On no reply, only this alert is shown. The page stays without controls
                        // because all of them are created in the else branch below.
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                    }
                    else
                    {
                        //线程操作
                        Application.RunOnMainThread(() =>
                        {
                            //主面板
                            RowLayout rowLayoutMain = new RowLayout();
                            // The header row is 100 scaled units tall. The content area below it
                            // starts at the same 100 units.
                            rowLayoutMain.Height = Application.GetRealHeight(100);
                            rowLayoutMain.BackgroundColor = SkinStyle.Current.MainColor;
                            this.AddChidren(rowLayoutMain);
                            //返回按钮
                            Button back = new Button();
                            back.X = Application.GetRealWidth(0);
                            back.Height = Application.GetRealHeight(90);
                            back.Width = Application.GetRealWidth(85);
                            back.UnSelectedImagePath = "Item/Back.png";
                            back.SelectedImagePath = "Item/BackSelected.png";
                            back.Gravity = Gravity.CenterVertical;
                            // The back handler casts Parent to PageLayout and steps its PageIndex
                            // back by one, so this view has to be hosted directly in a PageLayout.
                            back.MouseUpEventHandler += (sender, e) =>
                            {
                                (this.Parent as PageLayout).PageIndex--;
                            };
                            rowLayoutMain.AddChidren(back);
                            //设备名
                            EditText textButton = new EditText();
                            textButton.X = Application.GetRealWidth(30) + back.Right;
                            textButton.Height = Application.GetRealHeight(50);
                            textButton.Width = Application.GetRealWidth(400);
                            // The name field starts with the name stored in the model and stays
                            // disabled until the edit button turns editing on.
                            textButton.Text = lightDimming.Name;
                            textButton.TextAlignment = TextAlignment.CenterLeft;
                            textButton.Gravity = Gravity.CenterVertical;
                            textButton.BackgroundColor = SkinStyle.Current.Transparent;
                            textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
                            textButton.Enable = false;
                            textButton.TextColor = SkinStyle.Current.TextColor1;
                            rowLayoutMain.AddChidren(textButton);
                            //编辑按钮
                            Button editor = new Button();
                            editor.X = Application.GetRealWidth(520);
                            editor.Height = Application.GetRealHeight(90);
                            editor.Width = Application.GetRealWidth(70);
                            editor.UnSelectedImagePath = "Item/Editor.png";
                            editor.SelectedImagePath = "Item/EditorSelected.png";
                            editor.Gravity = Gravity.CenterVertical;
                            rowLayoutMain.AddChidren(editor);
                            // The edit button works as a two-tap toggle. The first tap, made while
                            // it is unselected, enables and selects the name field. The next tap
                            // locks the field and sends the new name to the device.
                            editor.MouseUpEventHandler += (sender, e) =>
                            {
                                if (editor.IsSelected)
                                {
                                    MainPage.Loading.Start();
                                    //获取新的设备名字并替换
                                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                                    // The chained assignment sets all three flags to false at
                                    // once, which locks the field before the background send
                                    // begins.
                                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                                    Task.Run(() =>
                                    {
                                        // The loop info is read again so the write below sends
                                        // back every other field exactly as the device holds it
                                        // now, with only the name bytes replaced.
                                        byte[] sendBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                                        // If this read gets no reply, the rename stops here. The
                                        // field stays locked with the typed text, and the model
                                        // keeps its old name.
                                        if (sendBytes == null)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                MainPage.Loading.Hide();
                                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                            });
                                            return;
                                        }
                                        // The name is fitted into a zero-filled 20-byte block. A
                                        // 6-byte name fills bytes 0–5 and leaves 14 zeros, while a
                                        // 25-byte name is cut to its first 20 bytes.
                                        var name = new byte[20];
                                        Array.Copy(remakeBytes, 0, name, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                                        // The block goes into bytes 3–22 of the reply, after the
                                        // three address bytes and just before the minimum and
                                        // maximum bytes at 23 and 24. The length expression always
                                        // evaluates to 20.
                                        Array.Copy(name, 0, sendBytes, 3, name.Length < 20 ? 20 : name.Length);
                                        // A non-null reply to SetDeviceLoopInfo counts as success.
                                        // Only then is the new name copied into the model.
                                        var resendBytes = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, sendBytes);
                                        if (resendBytes != null)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                // The name is read again from the text field on the
                                                // UI thread, trimmed the same way as the bytes that
                                                // were sent.
                                                lightDimming.Name = textButton.Text.Trim();
                                                // The model is saved locally under its loop number,
                                                // which keeps the local copy in line with what the
                                                // device accepted.
                                                FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                                                MainPage.Loading.Hide();
                                            });
                                        }
                                        else
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                MainPage.Loading.Hide();
                                            });
                                        }
                                    });
                                }
                                else
                                {
                                    editor.IsSelected = textButton.IsSelected = textButton.Enable = true;
                                }
                            };
                            //主面板
                            FrameLayout mainsView = new FrameLayout();
                            // The content area sits under the 100-unit header and is 700 scaled
                            // units tall. It holds the limit form and the dimming controls.
                            mainsView.Y = Application.GetRealHeight(100);
                            mainsView.Height = Application.GetRealHeight(700);
                            this.AddChidren(mainsView);
                            //最大输出
                            Button bntMaxout = new Button();
                            bntMaxout.Width = Application.GetRealHeight(150);
                            bntMaxout.Height = Application.GetRealHeight(45);
                            bntMaxout.X = back.Right;
                            bntMaxout.Y = Application.GetRealHeight(60);
                            bntMaxout.TextID = MyInternationalizationString.MaximumOutput;
                            bntMaxout.TextAlignment = TextAlignment.CenterLeft;
                            bntMaxout.Enable = false;
                            bntMaxout.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(bntMaxout);
                            EditText etMaxout = new EditText();
                            etMaxout.X = bntMaxout.Right;
                            etMaxout.Y = bntMaxout.Y;
                            etMaxout.Width = Application.GetRealWidth(300);
                            etMaxout.Height = bntMaxout.Height;
                            // The maximum and minimum fields show the model's stored MaxLevel and
                            // Minimum as plain integers for editing.
                            etMaxout.Text = lightDimming.MaxLevel.ToString();
                            etMaxout.TextAlignment = TextAlignment.CenterLeft;
                            etMaxout.BorderColor = SkinStyle.Current.BorderColor;
                            etMaxout.BorderWidth = 1;
                            etMaxout.Radius = 5;
                            etMaxout.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(etMaxout);
                            //最小输出
                            Button bntMinout = new Button();
                            bntMinout.Width = Application.GetRealHeight(150);
                            bntMinout.Height = Application.GetRealHeight(45);
                            bntMinout.X = back.Right;
                            bntMinout.Y = bntMaxout.Bottom + Application.GetRealHeight(20);
                            bntMinout.TextID = MyInternationalizationString.MinimumOutput;
                            bntMinout.TextAlignment = TextAlignment.CenterLeft;
                            bntMinout.Enable = false;
                            bntMinout.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(bntMinout);
                            EditText etMinout = new EditText();
                            etMinout.X = bntMinout.Right;
                            etMinout.Y = bntMinout.Y;
                            etMinout.Width = Application.GetRealWidth(300);
                            etMinout.Height = bntMaxout.Height;
                            etMinout.Text = lightDimming.Minimum.ToString();
                            etMinout.TextAlignment = TextAlignment.CenterLeft;
                            etMinout.BorderColor = SkinStyle.Current.BorderColor;
                            etMinout.BorderWidth = 1;
                            etMinout.Radius = 5;
                            etMinout.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(etMinout);
                            //延时时间
                            Button btnTime = new Button();
                            btnTime.X = back.Right;
                            btnTime.Y = etMinout.Bottom + Application.GetRealHeight(20);
                            btnTime.Width = Application.GetRealWidth(200);
                            btnTime.Height = bntMaxout.Height;
                            btnTime.TextID = MyInternationalizationString.DelayTime;
                            btnTime.TextAlignment = TextAlignment.CenterLeft;
                            btnTime.TextColor = SkinStyle.Current.TextColor1;
                            //时间文本
                            EditText btnTimeTip = new EditText();
                            btnTimeTip.X = btnTime.Right + Application.GetRealWidth(10);
                            btnTimeTip.Y = etMinout.Bottom + Application.GetRealHeight(20);
                            btnTimeTip.Width = Application.GetRealWidth(240);
                            btnTimeTip.Height = btnTime.Height;
                            btnTimeTip.TextAlignment = TextAlignment.CenterLeft;
                            // The delay is a 16-bit value split into a high byte and a low byte,
                            // so a high byte of 1 and a low byte of 44 show as 1 × 256 + 44 = 300.
                            // The same two bytes go out with every SetSingleLight command below.
                            btnTimeTip.Text = " " + (lightDimming.DelayTimeHeight * 256 + lightDimming.DelayTimeLow).ToString();
                            btnTimeTip.BackgroundColor = SkinStyle.Current.SubtitleView;
                            btnTimeTip.TextColor = SkinStyle.Current.TextColor1;
                            //保存
                            Button btnSave = new Button();
                            btnSave.Width = Application.GetRealWidth(150);
                            btnSave.Height = Application.GetRealHeight(50);
                            // The save button is centred across the screen: its left edge is half
                            // of the screen width minus its own 150-unit width.
                            btnSave.X = (Application.CurrentWidth - Application.GetRealWidth(150)) / 2;
                            btnSave.Y = etMinout.Bottom + Application.GetRealHeight(20);
                            btnSave.BackgroundColor = SkinStyle.Current.ButtonColor;
                            btnSave.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                            btnSave.BorderWidth = 1;
                            btnSave.Radius = 5;
                            btnSave.BorderColor = SkinStyle.Current.Transparent;
                            btnSave.TextID = MyInternationalizationString.SAVE;
                            btnSave.TextAlignment = TextAlignment.Center;
                            btnSave.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(btnSave);
                            btnSave.MouseUpEventHandler += (sender, e) =>
                            {
                                // Both values start at 0. If a field does not parse, its model
                                // value stays unchanged and its raw value enters the range check
                                // below as 0.
                                int maxout = 0;
                                int minout = 0;
                                //最大输出
                                if (int.TryParse(etMaxout.Text.Trim(), out maxout))
                                {
                                    // The byte cast keeps only the low 8 bits. For example, 300
                                    // becomes 44 and -1 becomes 255, so the check below also tests
                                    // the typed value.
                                    lightDimming.MaxLevel = (byte)maxout;
                                }
                                //最小输出
                                if (int.TryParse(etMinout.Text.Trim(), out minout))
                                {
                                    // The minimum is narrowed to a byte in the same way as the
                                    // maximum.
                                    lightDimming.Minimum = (byte)minout;
                                }
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        // The check rejects a maximum below the minimum, and
                                        // rejects any value outside 0–100 either as typed or after
                                        // the byte cast. For example, a maximum of 80 with a
                                        // minimum of 90 fails on the first test and shows the
                                        // alert. The model already holds the parsed values at this
                                        // point.
                                        if (lightDimming.MaxLevel < lightDimming.Minimum || lightDimming.MaxLevel > 100 || lightDimming.MaxLevel < 0 || lightDimming.Minimum > 100 || lightDimming.Minimum < 0 || maxout > 100 || maxout < 0 || minout > 100 || minout < 0)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                            });
                                            return;
                                        }
                                        // The loop info is read again so fields changed since the
                                        // page opened, such as the name, are not overwritten.
                                        var reData = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.BigClass, lightDimming.MinClass, lightDimming.LoopID });
                                        // If the new read gets no reply, the buffer from when the
                                        // page opened is patched and sent instead.
                                        if (reData != null)
                                        {
                                            lightDimmingBytes = reData;
                                        }
                                        // Byte 23 of the loop info holds the minimum output and
                                        // byte 24 holds the maximum, directly after the 20 name
                                        // bytes.
                                        lightDimmingBytes[23] = lightDimming.Minimum;
                                        lightDimmingBytes[24] = lightDimming.MaxLevel;
                                    }
                                    catch
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });
                                    }
                                    // The write goes out whenever the range check did not return,
                                    // with the latest minimum and maximum.
                                    byte[] feedbackInformation = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightDimming.SubnetID, lightDimming.DeviceID, lightDimmingBytes);
                                    // A null reply shows the modify-failed alert and leaves the
                                    // local file unchanged. Any reply saves the model and reports
                                    // success.
                                    if (feedbackInformation == null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ModifythefailurePleasechecktheequipmentisonline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });
                                    }
                                    else
                                    {
                                        FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });
                                    }
                                });
                            };
                            //调光功能
                            Button btnDimmingFunction = new Button();
                            btnDimmingFunction.X = back.Right;
                            // The dimming row sits 100 scaled units below the save button. The
                            // checkbox and the switch share that row's Y.
                            btnDimmingFunction.Y = btnSave.Bottom + Application.GetRealHeight(20 * 5);
                            btnDimmingFunction.Width = Application.GetRealWidth(130);
                            btnDimmingFunction.Height = Application.GetRealHeight(60);
                            btnDimmingFunction.TextID = MyInternationalizationString.DimmingFunction;
                            btnDimmingFunction.TextAlignment = TextAlignment.CenterLeft;
                            btnDimmingFunction.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(btnDimmingFunction);

                            Button btnDimming = new Button();
                            btnDimming.X = btnDimmingFunction.Right;
                            btnDimming.Y = btnSave.Bottom + Application.GetRealHeight(20 * 5);
                            btnDimming.Width = Application.GetRealWidth(60);
                            btnDimming.Height = Application.GetRealHeight(59);
                            btnDimming.SelectedImagePath = "Light/CheckOn.png";
                            btnDimming.UnSelectedImagePath = "Light/Check.png";
                            mainsView.AddChidren(btnDimming);
                            // The checkbox starts from the model's DimmingFunction flag, and that
                            // flag decides whether the slider row is visible when the page opens.
                            btnDimming.IsSelected = lightDimming.DimmingFunction;

                            //开关
                            Button btnSwitch = new Button();
                            btnSwitch.Y = btnDimming.Y;
                            btnSwitch.X = btnDimming.Right + Application.GetRealWidth(70);
                            btnSwitch.Width = Application.GetRealWidth(200);
                            btnSwitch.Height = Application.GetRealHeight(60);
                            btnSwitch.BackgroundColor = SkinStyle.Current.ButtonColor;
                            btnSwitch.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                            btnSwitch.BorderWidth = 1;
                            btnSwitch.Radius = 5;
                            btnSwitch.BorderColor = SkinStyle.Current.Transparent;
                            btnSwitch.TextID = MyInternationalizationString.ON;
                            btnSwitch.TextColor = SkinStyle.Current.TextColor1;
                            mainsView.AddChidren(btnSwitch);

                            //调光区域
                            FrameLayout MianSeekBarView = new FrameLayout();
                            MianSeekBarView.Width = Application.GetRealWidth(640);
                            MianSeekBarView.Height = Application.GetRealHeight(80);
                            MianSeekBarView.Y = btnDimming.Bottom + Application.GetRealHeight(20);
                            mainsView.AddChidren(MianSeekBarView);

                            //最小亮度
                            Button darkButton = new Button();
                            darkButton.Width = Application.GetRealWidth(100);
                            darkButton.Height = Application.GetRealHeight(80);
                            darkButton.Text = "0%";
                            darkButton.TextAlignment = TextAlignment.CenterRight;
                            MianSeekBarView.AddChidren(darkButton);

                            //起始位置
                            FrameLayout mianLight = new FrameLayout();
                            mianLight.Width = Application.GetRealWidth(440);
                            mianLight.Height = Application.GetRealHeight(80);
                            mianLight.X = darkButton.Right;
                            MianSeekBarView.AddChidren(mianLight);

                            //起始的位置
                            HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar();
                            horizontalSeekBar.ThumbColor = SkinStyle.Current.ThumbColor;
                            mianLight.AddChidren(horizontalSeekBar);

                            //亮度
                            Button btnMaxBrightness = new Button();
                            btnMaxBrightness.Width = Application.GetRealWidth(100);
                            btnMaxBrightness.Height = Application.GetRealHeight(80);
                            btnMaxBrightness.X = mianLight.Right + Application.GetRealWidth(10);
                            // The percentage label starts from the stored brightness. The switch
                            // and the slider handlers update it later.
                            btnMaxBrightness.Text = lightDimming.CurrentBrightness.ToString() + "%";
                            btnMaxBrightness.TextAlignment = TextAlignment.CenterLeft;
                            btnMaxBrightness.TextColor = SkinStyle.Current.TextColor1;
                            MianSeekBarView.AddChidren(btnMaxBrightness);

                            //判断灯的打开程度
                            byte switchLighting = 0;
                            // At open, any level above 0 shows the switch as selected and ON, and
                            // a level of 0 shows it as unselected and OFF. The handler works out
                            // its own target level, so the initial switchLighting value is not
                            // used for sending.
                            if (lightDimming.CurrentBrightness > 0)
                            {
                                btnSwitch.TextID = MyInternationalizationString.ON;
                                switchLighting = 0;
                                btnSwitch.IsSelected = true;
                            }
                            else
                            {
                                btnSwitch.TextID = MyInternationalizationString.OFF;
                                switchLighting = 100;
                                btnSwitch.IsSelected = false;
                            }
                            // Each tap switches between 0 and 100 based on the current level. For
                            // example, a level of 45 sends 0 and shows OFF and 0%, and the next
                            // tap, now seeing 0, sends 100 and shows ON.
                            btnSwitch.MouseUpEventHandler += (sender, e) =>
                            {
                                if (lightDimming.CurrentBrightness > 0)
                                {
                                    switchLighting = 0;
                                    btnMaxBrightness.Text = switchLighting.ToString() + "%";
                                    btnSwitch.TextID = MyInternationalizationString.OFF;
                                }
                                else
                                {
                                    switchLighting = 100;
                                    btnSwitch.TextID = MyInternationalizationString.ON;
                                    btnMaxBrightness.Text = switchLighting.ToString() + "%";
                                }
                                // The SetSingleLight payload is the loop number, the target level,
                                // then the delay high and low bytes, sent with SendCount.Three.
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, switchLighting, lightDimming.DelayTimeHeight, lightDimming.DelayTimeLow }, SendCount.Three, null);
                                // The new level is stored in the model and saved, so the next tap
                                // decides its direction from this value.
                                lightDimming.CurrentBrightness = switchLighting;
                                FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                                // The selected state is flipped rather than set from the level,
                                // and the slider is moved to 0 or 100 to match the command just
                                // sent.
                                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                                horizontalSeekBar.Progress = switchLighting;
                            };

                            //改变亮度
                            horizontalSeekBar.MouseUpEventHandler += (sender, e) =>
                            {
                                Control.ControlBytesSend(Command.SetSingleLight, lightDimming.SubnetID, lightDimming.DeviceID, new byte[] { lightDimming.LoopID, (byte)horizontalSeekBar.Progress, lightDimming.DelayTimeHeight, lightDimming.DelayTimeLow }, SendCount.Three, null);
                                // CurrentBrightness follows the slider without being saved, so
                                // the switch toggle acts on the level now set.
                                lightDimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
                                // The switch follows the slider: a level of 0 shows it unselected
                                // and OFF, and any other level shows it selected and ON. Here the
                                // label is set through Text instead of TextID.
                                if (horizontalSeekBar.Progress == 0)
                                {
                                    btnSwitch.IsSelected = false;
                                    btnSwitch.Text = Language.StringByID(MyInternationalizationString.OFF);
                                }
                                else
                                {
                                    btnSwitch.IsSelected = true;
                                    btnSwitch.Text = Language.StringByID(MyInternationalizationString.ON);
                                }
                                btnMaxBrightness.Text = horizontalSeekBar.Progress.ToString() + "%";
                            };

                            // The checkbox keeps UserConfig's UnEnableDimmingLight list, keyed by
                            // CommonLoopID, in step with its state. Checking removes the loop if
                            // it is listed, and unchecking adds it.
                            btnDimming.MouseUpEventHandler += (sender, e) =>
                            {
                                btnDimming.IsSelected = !btnDimming.IsSelected;
                                //加入取消调光
                                if (btnDimming.IsSelected)
                                {
                                    if (UserConfig.Instance.UnEnableDimmingLight.Contains(lightDimming.CommonLoopID))
                                    {
                                        UserConfig.Instance.UnEnableDimmingLight.Remove(lightDimming.CommonLoopID);
                                    }
                                }
                                else
                                {
                                    UserConfig.Instance.UnEnableDimmingLight.Add(lightDimming.CommonLoopID);
                                }
                                // The user config and the equipment file are both saved on every
                                // toggle, before the slider row is shown or hidden.
                                UserConfig.Instance.SaveUserConfig();
                                FileUtils.SaveEquipmentMessage(lightDimming, lightDimming.LoopID.ToString());
                                //判断是否显示调光界面
                                if (btnDimming.IsSelected)
                                {
                                    // The slider row is hidden by setting its height to 0 and
                                    // shown again by restoring the 80-unit height, so it keeps its
                                    // position in the layout.
                                    MianSeekBarView.Height = Application.GetRealHeight(80);
                                }
                                else
                                {
                                    MianSeekBarView.Height = Application.GetRealHeight(0);
                                }
                            };

                            // When dimming is off at open, the slider row starts collapsed, in the
                            // same way the checkbox handler hides it.
                            if (!btnDimming.IsSelected)
                            {
                                MianSeekBarView.Height = 0;
                            }
                        });
                    }
                }
                catch
                { }
                finally
                {
                    //隐藏加载界面
                    Application.RunOnMainThread(() =>
                    {
                        // This hides only the indicator started at the top of the method. The
                        // rename flow starts and hides its own indicator.
                        MainPage.Loading.Hide();
                    });
                }
            });
        }
        #endregion 方法
    }
}
