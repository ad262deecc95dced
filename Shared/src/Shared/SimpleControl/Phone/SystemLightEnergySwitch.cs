/*
 * Builds the settings page for one light energy switch: a top bar with back, editable name and
 * edit/save buttons, and a body with an on/off test button and an electrical control label.
 * Renaming reads the device's loop info, writes the new name into that reply and sends it back,
 * and only after both replies arrive stores the name locally. The on/off button flips
 * CurrentBrightness between 0 and 100, sends it as a single-light command and saves the switch.
 * Device calls run on Task.Run, and every UI change from them goes back through
 * Application.RunOnMainThread.
 */
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl.R;
using Newtonsoft.Json;
using Shared.IO;
using str = Shared.SimpleControl.R.MyInternationalizationString;

namespace Shared.SimpleControl.Phone
{
    public class SystemLightEnergySwitch: FrameLayout 
    {

        public void SystemLightEnergySwitchShow(LightEnergySwitch lightSwitch, Common common)
        {


            RowLayout tabLayout = new RowLayout()
            {

                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(tabLayout);



            Button buttonBack = new Button()
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = MyGravity.CenterVertical,
            };
            // Goes back one page, so this view must be added straight into a PageLayout; any other
            // parent leaves pageLayout null here.
            buttonBack.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                PageLayout pageLayout = Parent as PageLayout;
                pageLayout.PageIndex -= 1;
            };
            tabLayout.AddChidren(buttonBack);


            var textButton = new EditText()
            {
                X = Application.GetRealWidth(30) + buttonBack.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = lightSwitch.Name,
                Gravity = MyGravity.CenterVertical,
                TextAlignment = TextAlignment.Start,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox
            };
            tabLayout.AddChidren(textButton);

            var editor = new Button()
            {
                X = Application.GetRealWidth(520),

                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = MyGravity.CenterVertical,
            };
            tabLayout.AddChidren(editor);

            // The button works as a two-state toggle: the first tap unlocks the name field, and
            // the second tap locks it again and starts the save.
            editor.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                if (editor.IsSelected)
                {

                    MainPage.Loading.Start();

                    // Locks the field before the background work starts, so the name cannot change
                    // while it is being sent.
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    // The text is encoded here on the UI thread, before Task.Run, with the
                    // encoding held in CommonPage.MyEncodingGB2312.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    Task.Run(() =>
                    {
                        // A null reply is handled as an offline device. No name is written and the
                        // alert is shown on the main thread.
                        byte[] setdata = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.BigClass, 1, lightSwitch.LoopID });
                        if (setdata == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Alert alert = new Alert(Language.StringByID(str.Tip), Language.StringByID(str.TipEquipmentNotOnline), Language.StringByID(str.Close));
                                alert.Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }

                        // Fits the name into exactly 20 bytes. A 25-byte name is cut to its first
                        // 20 bytes, and a 5-byte name is followed by 15 zero bytes.
                        byte[] remake = new byte[20];
                        System.Array.Copy(remakeBytes, 0, remake, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // The name goes into the device's own reply at offset 3, leaving bytes 0
                        // to 2 and anything after byte 22 as read. The reply must therefore be at
                        // least 23 bytes long.
                        System.Array.Copy(remake, 0, setdata, 3, remake.Length < 20 ? remake.Length : 20);
                        var setResult = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightSwitch.SubnetID, lightSwitch.DeviceID, setdata);
                        if (setResult == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Alert alert = new Alert(Language.StringByID(str.Tip), Language.StringByID(str.TipEquipmentNotOnline), Language.StringByID(str.Close));
                                alert.Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }
                        // The local name and the saved file change only after the device has
                        // acknowledged the set command, so a failed write leaves them unchanged.
                        Application.RunOnMainThread(() =>
                        {
                            lightSwitch.Name = textButton.Text.Trim();
                            FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
                            MainPage.Loading.Hide();
                        });
                    });
                }
                else
                {
                    editor.IsSelected = textButton.IsSelected = true;
                    textButton.Enable = true;
                }
            };

            // The body area starts directly below the 100-unit top bar.
            FrameLayout frameLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(100),
                Height = Application.GetRealHeight(798),
                Width = LayoutParams.MatchParent,
            };
            AddChidren(frameLayout);



            Button btnText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                X = buttonBack.Right,
                Y = Application.GetRealHeight(40),
                Text = Language.StringByID(str.Test) + " :",
                TextAlignment = TextAlignment.Start,
                TextColor = SkinStyle.Current.TextColor1,
            };
            frameLayout.AddChidren(btnText);


            Button btnSwitch = new Button()
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.Center,
                X = btnText.Right,
                Y = btnText.Y,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                BorderWidth = 1,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
            };
            // Only a brightness of exactly 100 shows as ON. Any other value, such as 50, shows as
            // OFF.
            if (lightSwitch.CurrentBrightness == 100)
            {
                btnSwitch.IsSelected = true;
                btnSwitch.TextID = str.ON;
            }
            else
            {
                btnSwitch.IsSelected = false;
                btnSwitch.TextID = str.OFF;
            }
            frameLayout.AddChidren(btnSwitch);
            // The local state is flipped before the command is sent, so the button shows the new
            // state right away, whether or not the device answers.
            btnSwitch.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                if (btnSwitch.IsSelected)
                {
                    lightSwitch.CurrentBrightness = 0;
                    btnSwitch.TextID = str.OFF;
                    btnSwitch.IsSelected = false;
                }
                else
                {
                    lightSwitch.CurrentBrightness = 100;
                    btnSwitch.TextID = str.ON;
                    btnSwitch.IsSelected = true;
                }

                Task.Run(() =>
                {
                    // The payload is loop ID, brightness (0 or 100) and the two delay-time bytes.
                    // The call is made with SendCount.Zero and no reply is checked, so the save on
                    // the next line always runs.
                    Control.ControlBytesSend(Command.SetSingleLight, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.LoopID, lightSwitch.CurrentBrightness, lightSwitch.DelayTimeHeight, lightSwitch.DelayTimeLow }, SendCount.Zero, null);
                    FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
                });
            };



            // A text label placed 50 units below the on/off row. No handler is attached to it
            // here.
            Button btnElectricalControl = new Button()
            {
                X = buttonBack.Right,
                Y = btnSwitch.Bottom + Application.GetRealHeight(50),
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = str.ElectricalControl,
                TextAlignment = TextAlignment.Start,
                TextColor = SkinStyle.Current.TextColor1,
            };
            frameLayout.AddChidren(btnElectricalControl);
   
        }


        
    }
}
