/*
 * Builds a light-control page for a lamp loop: it reads the loop's stored colour and brightness
 * from the device, then offers a colour wheel, a brightness slider, an on/off button and a name
 * editor. SystemLightLogicShow does the blocking read on a worker task and builds every view on
 * the main thread once a reply, or a zeroed fallback, is in hand. The picker, slider and switch
 * all edit one shared byte buffer and send the whole of it with Command.SetLogicLoopColor, so
 * every send carries the current colour and brightness together. A shared timestamp spaces those
 * sends out. Renaming reads the loop's info record, writes the new name into it, sends it back,
 * and only then updates and saves the local lightLogic.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Shared.SimpleControl.R;
using Shared.IO;

//系统自带灯控
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A page meant to be hosted in a PageLayout; the back button steps that layout's PageIndex
    /// down by one.
    /// </summary>
    public class SystemLightLogic : FrameLayout
    {
        /// <summary>
        /// Fills this layout with the control page for the given loop; the common argument is not
        /// read here.
        /// </summary>
        public void SystemLightLogicShow(LightLogic lightLogic, Common common)
        {

            // The device read blocks until a reply or failure, so it runs off the UI thread; only
            // loading and view work is posted back to the main thread.
            Task.Run(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                });
                // Asks the device for the loop's colour state; byte 1 of the reply is used below
                // as brightness in percent and bytes 6 to 8 as red, green and blue.
                byte[] lightLigicBytes = Control.ControlBytesSendHasReturn(Command.ReadLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, new byte[] { lightLogic.LoopID });
                // With no reply, a zeroed 11-byte buffer keeps the indexing below in range, so the
                // slider starts at 0 and the switch colour is opaque black, 0xff000000.
                if (lightLigicBytes == null)
                    lightLigicBytes = new byte[11];
                Application.RunOnMainThread(() =>
                {
                    // Hides the loader started above before the views are built on the same
                    // main-thread pass.
                    MainPage.Loading.Hide();
                    RowLayout top = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    this.AddChidren(top);
                    Button backButton = new Button()
                    {
                        X = Application.GetRealWidth(0),
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(85),
                        UnSelectedImagePath = "Item/Back.png",
                        SelectedImagePath = "Item/BackSelected.png",
                        Gravity = Gravity.Left | Gravity.CenterVertical,
                    };
                    backButton.MouseUpEventHandler += (sender, e) =>
                    {
                        // Expects the page's parent to be a PageLayout; going back means showing
                        // the previous page index.
                        PageLayout pageLayout = this.Parent as PageLayout;
                        pageLayout.PageIndex--;
                    };
                    top.AddChidren(backButton);
                    // Shows the loop name read-only until the editor button turns on editing.
                    EditText textButton = new EditText()
                    {
                        X = Application.GetRealWidth(30) + backButton.Right,
                        Height = Application.GetRealHeight(50),
                        Width = Application.GetRealWidth(400),
                        Text = lightLogic.Name,
                        TextAlignment = TextAlignment.GRAVITY,
                        Gravity = Gravity.Left | Gravity.CenterVertical,
                        BackgroundColor = SkinStyle.Current.Transparent,
                        SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                        Enable = false,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    top.AddChidren(textButton);
                    Button editor = new Button()
                    {
                        X = Application.GetRealWidth(520),
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(70),
                        UnSelectedImagePath = "Item/Editor.png",
                        SelectedImagePath = "Item/EditorSelected.png",
                        Gravity = Gravity.Left | Gravity.CenterVertical,
                    };
                    top.AddChidren(editor);
                    // The editor button toggles: the first press unlocks the name field, the
                    // second saves it.
                    editor.MouseUpEventHandler += (sender, e) =>
                    {
                        //编辑
                        if (!editor.IsSelected)
                        {
                            textButton.IsSelected = editor.IsSelected = true;
                            textButton.Enable = true;
                            return;
                        }

                        //保存
                        MainPage.Loading.Start();
                        // The name is encoded as GB2312 on the UI thread, before the field is
                        // locked again.
                        byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                        // The UI leaves edit mode at once, whether or not the later save succeeds.
                        editor.IsSelected = textButton.Enable = textButton.IsSelected = false;

                        Task.Run(() =>
                        {
                            // Reads the loop's current info record so that its other bytes are
                            // sent back unchanged and only the name bytes change.
                            byte[] _deviceLoopInfo = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightLogic.SubnetID, lightLogic.DeviceID, new byte[] { lightLogic.BigClass, lightLogic.MinClass, lightLogic.LoopID });
                            // No reply means the device is treated as offline; nothing is written
                            // and the local name stays as it was.
                            if (_deviceLoopInfo == null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    MainPage.Loading.Hide();
                                });
                                return;
                            }
                            // The name field is exactly 20 bytes: longer names are cut and shorter
                            // ones zero-padded, so a 6-byte name becomes 6 bytes followed by 14
                            // zeros.
                            byte[] _32Bytes = new byte[20];
                            Array.Copy(remakeBytes, 0, _32Bytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                            // The padded name overwrites bytes 3 to 22 of the info record read
                            // above.
                            Array.Copy(_32Bytes, 0, _deviceLoopInfo, 3, 20 < _32Bytes.Length ? 20 : _32Bytes.Length);
                            // A non-null reply to the write counts as success.
                            if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightLogic.SubnetID, lightLogic.DeviceID, _deviceLoopInfo) != null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    // The local name changes only after the device accepts it,
                                    // then the object is saved under its loop ID string.
                                    lightLogic.Name = textButton.Text.Trim();
                                    FileUtils.SaveEquipmentMessage(lightLogic, lightLogic.LoopID.ToString());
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

                    };
                    // Area below the 100-high header that holds the picker, slider and switch.
                    FrameLayout middle = new FrameLayout()
                    {
                        Y = Application.GetRealHeight(100),
                        Height = Application.GetRealHeight(800),
                    };
                    this.AddChidren(middle);

                    ColorPicker colorPicker = new ColorPicker()
                    {
                        X = Application.GetRealWidth(100),
                        Y = Application.GetRealHeight(30),
                        Width = Application.GetMinRealAverage(440),
                        Height = Application.GetMinRealAverage(440),
                        ColorImagePath = "Item/PickerColorWheel.png",
                    };
                    middle.AddChidren(colorPicker);
                    // Starting at DateTime.MinValue makes the first change from any control send
                    // at once.
                    DateTime colorChangeTime = DateTime.MinValue;

                    // Packs the stored RGB bytes into an opaque ARGB value, e.g. 255, 128, 0 gives
                    // 0xff000000 + 255*65536 + 128*256 = 0xffff8000.
                    uint aRGB = (uint)(0xff000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                    HorizontalSeekBar seekBarLighting = new HorizontalSeekBar()
                    {
                        X = Application.GetRealWidth(55),
                        Y = colorPicker.Bottom + Application.GetRealHeight(50),
                        Width = Application.GetRealWidth(460),
                        Height = Application.GetRealHeight(50),
                        Progress = lightLigicBytes[1],
                        Max = 100,
                        ThumbColor = SkinStyle.Current.ThumbColor,
                    };
                    middle.AddChidren(seekBarLighting);

                    Button btnLightingText = new Button()
                    {
                        X = seekBarLighting.Right + Application.GetRealWidth(5),
                        Y = seekBarLighting.Y,
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(50),
                        Text = lightLigicBytes[1].ToString() + "%",
                    };
                    middle.AddChidren(btnLightingText);

                    Button btnColorSwitch = new Button()
                    {
                        X = Application.GetRealWidth(250),
                        Y = btnLightingText.Bottom + Application.GetRealHeight(50),
                        Width = Application.GetMinRealAverage(140),
                        Height = Application.GetMinRealAverage(60),
                        Radius = (uint)Application.GetMinRealAverage(10),
                        BackgroundColor = aRGB,
                        TextColor = SkinStyle.Current.TextColor1,
                        TextID = MyInternationalizationString.OnOrOff,
                    };
                    middle.AddChidren(btnColorSwitch);

                    colorPicker.ColorChaged += (sender, e) =>
                    {
                        // colorChangeTime is shared by the picker, the slider and the switch, so
                        // any event within 50 ms of the last send from any of them is sent later
                        // by the trailing send instead of at once.
                        if ((DateTime.Now - colorChangeTime).TotalMilliseconds <= 50)
                        {
                            // In the quick branch the buffer, switch colour and lightLogic still
                            // update at once; only the device send goes to ControlBytesSendLater
                            // with 50.
                            lightLigicBytes[6] = e[0];
                            lightLigicBytes[7] = e[1];
                            lightLigicBytes[8] = e[2];
                            btnColorSwitch.BackgroundColor = (uint)(0xff000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                            lightLogic.RStatus = e[0];
                            lightLogic.GStatus = e[1];
                            lightLogic.BStatus = e[2];
                            Control.ControlBytesSendLater(Command.SetLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, lightLigicBytes, 50);
                        }
                        else
                        {
                            lightLigicBytes[6] = e[0];
                            lightLigicBytes[7] = e[1];
                            lightLigicBytes[8] = e[2];
                            // The immediate branch sends first and then stamps the time, so later
                            // events within 50 ms take the deferred path.
                            Control.ControlBytesSend(Command.SetLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, lightLigicBytes);
                            colorChangeTime = DateTime.Now;

                            btnColorSwitch.BackgroundColor = (uint)(0xff000000 + lightLigicBytes[6] * 256 * 256 + lightLigicBytes[7] * 256 + lightLigicBytes[8]);
                            lightLogic.RStatus = e[0];
                            lightLogic.GStatus = e[1];
                            lightLogic.BStatus = e[2];
                        }
                    };
                    seekBarLighting.ProgressChanged += (sender, percent) =>
                    {
                        if ((DateTime.Now - colorChangeTime).TotalMilliseconds <= 50)
                        {
                            // Within the 50 ms window a repeated value is dropped, so slider
                            // events that leave the byte unchanged queue no deferred send.
                            if ((byte)percent != lightLigicBytes[1])
                            {
                                lightLigicBytes[1] = (byte)percent;
                                btnLightingText.Text = percent.ToString() + "%";
                                // Remembers the last brightness the user set so the switch can
                                // restore it when turning back on.
                                lightLogic.LastOpenBrightness = (byte)percent;
                                Control.ControlBytesSendLater(Command.SetLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, lightLigicBytes, 50);
                            }
                        }
                        else
                        {
                            // Unlike the deferred branch, this one sends even when the value has
                            // not changed.
                            lightLigicBytes[1] = (byte)percent;
                            Control.ControlBytesSend(Command.SetLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, lightLigicBytes);
                            colorChangeTime = DateTime.Now;

                            btnLightingText.Text = percent.ToString() + "%";
                            lightLogic.LastOpenBrightness = (byte)percent;
                        }
                    };
                    btnColorSwitch.MouseUpEventHandler += (sender, e) =>
                    {

                        // Presses within 100 ms of any send by the picker, slider or switch are
                        // ignored, which also stops double taps from toggling twice.
                        if ((DateTime.Now - colorChangeTime).TotalMilliseconds > 100)
                        {
                            // Toggles brightness: any value above 0 becomes 0; 0 becomes
                            // LastOpenBrightness, or 100 if that is 0. For example, 0 with
                            // LastOpenBrightness 40 gives 40.
                            lightLigicBytes[1] = (byte)(lightLigicBytes[1] > 0 ? 0 : (lightLogic.LastOpenBrightness == 0 ? 100 : lightLogic.LastOpenBrightness));
                            Control.ControlBytesSend(Command.SetLogicLoopColor, lightLogic.SubnetID, lightLogic.DeviceID, lightLigicBytes);
                            colorChangeTime = DateTime.Now;
                            // Setting the slider here may raise ProgressChanged; since
                            // colorChangeTime was just stamped, that handler takes its 50 ms
                            // branch and skips resending the equal value.
                            seekBarLighting.Progress = lightLigicBytes[1];
                            btnLightingText.Text = lightLigicBytes[1].ToString() + "%";
                        }
                    };
                });
            });
        }
    }
}
