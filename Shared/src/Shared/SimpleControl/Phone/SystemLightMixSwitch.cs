/*
 * Builds the settings page for one mixed switch loop. The header row renames the loop through a
 * loop-info read, the name written into bytes 3 to 22 of the reply, and a SetDeviceLoopInfo write;
 * the model changes only on a non-null reply. The body has a test button that turns the loop fully
 * on or off. It also has a checkbox that marks the loop as an electrical socket in the user config
 * and switches its device type. Name edits run on a worker task and show alerts on the main
 * thread, and the test button's send also runs on a worker task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Shared.SimpleControl.R;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class SystemLightMixSwitch : FrameLayout
    {
        /// <summary>
        /// Adds the header and body as children; the view must sit directly inside a PageLayout,
        /// because the back button lowers that parent's PageIndex by one.
        /// </summary>
        public void SystemLightSwitchShow(LightMixSwitch lightSwitch,Common common)
        {
            RowLayout _rowlayt = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(_rowlayt);

            Button _button1 = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };

            _button1.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout parent = Parent as PageLayout;
                parent.PageIndex--;
            };

            _rowlayt.AddChidren(_button1);

            // Name field; the editor button selects it for editing and commits the typed text on
            // the next press.
            EditText _button2 = new EditText
            {
                X = Application.GetRealWidth(30) + _button1.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = lightSwitch.Name,
                Gravity = Gravity.Left,
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox
            };

            _rowlayt.AddChidren(_button2);

            Button _editor = new Button
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left
            };
            _rowlayt.AddChidren(_editor);
            _editor.MouseUpEventHandler += (sender, e) =>
            {
                // Second press commits: edit mode ends before the name is encoded, and the same
                // trimmed text is used both for the bytes sent and for the model update.
                if (_editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    _editor.IsSelected = _button2.IsSelected 
                    = _button2.Enable =  false;
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(_button2.Text.Trim());
                    Task.Run(() =>
                            {
                                // The read asks for the big class, a fixed 0x01 and LoopID; its
                                // reply is reused as the write payload, so the other loop fields
                                // go back unchanged.
                                byte[] localResult = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightSwitch.SubnetID,
                                                 lightSwitch.DeviceID, new byte[] { lightSwitch.BigClass, 0x01, lightSwitch.LoopID });
                                if (localResult == null)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip),  Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),  Language.StringByID(MyInternationalizationString.Close)).Show();
                                        MainPage.Loading.Hide();
                                    });
                                    
                                }
                                else
                                {
                                    // The name is cut or zero-padded to 20 bytes and placed at
                                    // offsets 3 to 22 of the reply, e.g. an 8-byte name fills 3 to
                                    // 10 and zeroes 11 to 22.
                                    byte[] remake20Names = new byte[20];
                                    Array.Copy(remakeBytes, 0, remake20Names, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                                    Array.Copy(remake20Names, 0, localResult, 3, 20 < remake20Names.Length ? 20 : remake20Names.Length);
                                    // A non-null reply means success; only then does the model
                                    // take the new name and get saved under its LoopID.
                                    if (null != Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo,
                                                             lightSwitch.SubnetID, lightSwitch.DeviceID, localResult))
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            lightSwitch.Name = _button2.Text.Trim();
                                            FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
                                            MainPage.Loading.Hide();
                                        });
                                        
                                    }
                                    else
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip),  Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline),  Language.StringByID(MyInternationalizationString.Close)).Show();
                                            MainPage.Loading.Hide();
                                        });
                                    }
                                }

                            });
                }
                else
                {
                    // First press: selects both controls and enables typing so the next press
                    // commits.
                    _button2.IsSelected = _editor.IsSelected = true;
                    _button2.Enable = true;
                }
            };

            FrameLayout _flayt = new FrameLayout
            {
                Y = Application.GetRealHeight(100),
                Height = Application.GetRealHeight(798),
                Width = LayoutParams.MatchParent
            };
            AddChidren(_flayt);

            Button _button5 = new Button
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                X = _button1.Right,
                Y = Application.GetRealHeight(40),
                Text = Language.StringByID(MyInternationalizationString.Test) + " :" ,
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(_button5);
            Button btnSwitch = new Button
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.CENTER,
                X = _button5.Right,
                Y = _button5.Y,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent
            };
            // Only a stored brightness of exactly 100 shows ON; every other level shows OFF.
            if (lightSwitch.CurrentBrightness == 100)
            {
                btnSwitch.IsSelected = true;
                btnSwitch.TextID = MyInternationalizationString.ON;
            }
            else
            {
                btnSwitch.IsSelected = false;
                btnSwitch.TextID = MyInternationalizationString.OFF;
            }
            _flayt.AddChidren(btnSwitch);
            // Flips the level between 0 and 100 and updates the model and UI at once. It then
            // sends SetSingleLight and saves the file on a worker task, so the display changes
            // whether or not the device answers.
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                if (btnSwitch.IsSelected)
                {
                    lightSwitch.CurrentBrightness = 0;
                    btnSwitch.TextID = MyInternationalizationString.OFF;
                    btnSwitch.IsSelected = false;
                }
                else
                {
                    lightSwitch.CurrentBrightness = 100;
                    btnSwitch.TextID = MyInternationalizationString.ON;
                    btnSwitch.IsSelected = true;
                }
                Task.Run(() =>
                        {
                            // Payload is PhysicsLoopID, the level and the delay high and low
                            // bytes, sent with SendCount.Zero where the dimming page passes
                            // SendCount.Three.
                            Control.ControlBytesSend(Command.SetSingleLight, lightSwitch.SubnetID, lightSwitch.DeviceID,
                                         new[] {lightSwitch.PhysicsLoopID, lightSwitch.CurrentBrightness, lightSwitch.DelayTimeHeight, lightSwitch.DelayTimeLow}, SendCount.Zero, null);
                            FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
                        });
                
            };
            Button switchSocket = new Button
            {
                X = _button1.Right,
                Y = btnSwitch.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = MyInternationalizationString.ElectricalControl,
                TextAlignment = TextAlignment.LEFT,
                TextColor = SkinStyle.Current.TextColor1
            };
            _flayt.AddChidren(switchSocket);

            Button btnSocket = new Button
            {
                X = switchSocket.Right,
                Y = switchSocket.Y,
                Width = Application.GetRealWidth(60),
                Height = Application.GetRealHeight(59),
                SelectedImagePath = "Light/CheckOn.png",
                UnSelectedImagePath = "Light/Check.png",
            };
            _flayt.AddChidren(btnSocket);
                
            // The checkbox starts from IsSocket; its handler keeps SocketList and Type in step.
            btnSocket.IsSelected = lightSwitch.IsSocket;

            // Checking adds CommonLoopID to SocketList and sets the type to LightSwitchSocket.
            // Unchecking sets the type back to LightSwitch only when the id was in the list. Both
            // the user config and the equipment file are saved on every press.
            btnSocket.MouseUpEventHandler += (sender, e) =>
            {
                btnSocket.IsSelected = !btnSocket.IsSelected;
                if (!btnSocket.IsSelected)
                {
                    if (UserConfig.Instance.SocketList.Contains(lightSwitch.CommonLoopID))
                    {
                        UserConfig.Instance.SocketList.Remove(lightSwitch.CommonLoopID);
                        lightSwitch.Type = DeviceType.LightSwitch;
                    }
                }
                else
                {
                    UserConfig.Instance.SocketList.Add(lightSwitch.CommonLoopID);
                    lightSwitch.Type = DeviceType.LightSwitchSocket;
                }
                UserConfig.Instance.SaveUserConfig();
                FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
            };
        }
    }
}
