/*
 * Builds a settings page for an on/off light loop directly on the calling thread, using only
 * values already held in the loop object. It offers a name editor, an on/off test button and a
 * checkbox that marks the loop as an electrical socket. The name editor reads the loop info from
 * the device in the background, writes the new name into it and sends it back. The test button
 * sends a single-light command at level 0 or 100. The socket checkbox changes the loop's device
 * type and its entry in UserConfig.SocketList. Each handler stores the loop object with
 * FileUtils.SaveEquipmentMessage keyed by the loop id.
 */
using Shared.SimpleControl.R;
using System.Threading.Tasks;
using System;
using Shared.SimpleControl.Phone;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class SystemLightSwitch : FrameLayout
    {
        /// <summary>
        /// Nothing is read from the device when the page opens. The on/off state comes from
        /// lightSwitch.CurrentBrightness.
        /// </summary>
        public void SystemLightSwitchShow(LightSwitch lightSwitch, Common common)
        {
            RowLayout rlTopBar = new RowLayout();
            rlTopBar.Height = Application.GetRealHeight(100);
            rlTopBar.Width = LayoutParams.MatchParent;
            rlTopBar.BackgroundColor = SkinStyle.Current.MainColor;
            AddChidren(rlTopBar);
            Button back = new Button();
            back.X = Application.GetRealWidth(0);
            back.Height = Application.GetRealHeight(90);
            back.Width = Application.GetRealWidth(85);
            back.UnSelectedImagePath = "Item/Back.png";
            back.SelectedImagePath = "Item/BackSelected.png";
            back.Gravity = Gravity.CenterVertical;
            back.MouseUpEventHandler += (sender, e) =>
            {
                // Going back lowers the PageIndex of the parent PageLayout by one.
                PageLayout pageLayout = this.Parent as PageLayout;
                pageLayout.PageIndex -= 1;
            };
            rlTopBar.AddChidren(back);
            var textButton = new EditText();
            textButton.X = back.Right + Application.GetRealWidth(30);
            textButton.Height = Application.GetRealHeight(50);
            textButton.Width = Application.GetRealWidth(400);
            textButton.Text = lightSwitch.Name;
            textButton.Gravity = Gravity.CenterVertical;
            textButton.TextAlignment = TextAlignment.CenterLeft;
            textButton.TextColor = SkinStyle.Current.TextColor1;
            textButton.BackgroundColor = SkinStyle.Current.Transparent;
            textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
            rlTopBar.AddChidren(textButton);
            var editor = new Button();
            editor.X = Application.GetRealWidth(520);
            editor.Height = Application.GetRealHeight(90);
            editor.Width = Application.GetRealWidth(70);
            editor.UnSelectedImagePath = "Item/Editor.png";
            editor.SelectedImagePath = "Item/EditorSelected.png";
            editor.Gravity = Gravity.CenterVertical;
            rlTopBar.AddChidren(editor);
            // The first tap enables the name field. The next tap, while the editor is selected,
            // saves the name and turns editing off.
            editor.MouseUpEventHandler += (sender, e) =>
            {
                if (editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    Task.Run(() =>
                    {
                        // The request uses the literal 1 as its second class byte, not
                        // lightSwitch.MinClass.
                        var reData = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.BigClass, 1, lightSwitch.LoopID });
                        if (reData == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }
                        // The name is cut or zero-padded to 20 bytes and written at offsets 3 to
                        // 22 of the fresh reply. For example, a 6-byte name fills bytes 3 to 8 and
                        // zeros bytes 9 to 22.
                        byte[] buffer20 = new byte[20];
                        Array.Copy(remakeBytes, 0, buffer20, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        Array.Copy(buffer20, 0, reData, 3, (20 < buffer20.Length ? 20 : buffer20.Length));
                        // The model name is changed and saved only when the set command gets a
                        // non-null reply.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, lightSwitch.SubnetID, lightSwitch.DeviceID, reData) != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                lightSwitch.Name = textButton.Text.Trim();
                                FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID + "");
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
            FrameLayout flTop = new FrameLayout();
            flTop.Y = Application.GetRealHeight(100);
            flTop.Height = Application.GetRealHeight(798);
            flTop.Width = LayoutParams.MatchParent;
            AddChidren(flTop);
            Button btnName = new Button();
            btnName.Width = Application.GetRealWidth(200);
            btnName.Height = Application.GetRealHeight(50);
            btnName.X = back.Right;
            btnName.Y = Application.GetRealHeight(40);
            btnName.Text = Language.StringByID(MyInternationalizationString.Test) + " :";
            btnName.TextAlignment = TextAlignment.CenterLeft;
            btnName.TextColor = SkinStyle.Current.TextColor1;
            flTop.AddChidren(btnName);

            Button btnSwitch = new Button();
            btnSwitch.Width = Application.GetRealWidth(150);
            btnSwitch.Height = Application.GetRealHeight(50);
            btnSwitch.TextAlignment = TextAlignment.Center;
            btnSwitch.X = btnName.Right;
            btnSwitch.Y = btnName.Y;
            btnSwitch.BackgroundColor = SkinStyle.Current.ButtonColor;
            btnSwitch.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
            btnSwitch.BorderWidth = 1;
            btnSwitch.Radius = 5;
            btnSwitch.BorderColor = SkinStyle.Current.Transparent;
            // Only a level of exactly 100 counts as on. For example, a stored 50 shows OFF.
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
            flTop.AddChidren(btnSwitch);
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // This button decides from its own selected state, not from the level. A selected
                // button sets the level to 0, and an unselected one sets it to 100.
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
                // The command and the file save run off the main thread. SendCount.Zero is used
                // here, where the dimming page uses Three, and no reply is awaited.
                Task.Run(() =>
                {
                    Control.ControlBytesSend(Command.SetSingleLight, lightSwitch.SubnetID, lightSwitch.DeviceID, new byte[] { lightSwitch.LoopID, lightSwitch.CurrentBrightness, lightSwitch.DelayTimeHeight, lightSwitch.DelayTimeLow }, SendCount.Zero);
                    FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID + "");
                });
            };
            Button btnSocket = new Button();
            btnSocket.X = back.Right;
            btnSocket.Y = btnSwitch.Bottom + Application.GetRealHeight(50);
            btnSocket.Width = Application.GetRealWidth(200);
            btnSocket.Height = Application.GetRealHeight(60);
            btnSocket.TextID = MyInternationalizationString.ElectricalControl;
            btnSocket.TextAlignment = TextAlignment.CenterLeft;
            btnSocket.TextColor = SkinStyle.Current.TextColor1;
            flTop.AddChidren(btnSocket);
            //选中/未选中
            var btnSocketSelect = new Button();
            btnSocketSelect.X = btnSocket.Right;
            btnSocketSelect.Y = btnSocket.Y;
            btnSocketSelect.Width = Application.GetRealWidth(60);
            btnSocketSelect.Height = Application.GetRealHeight(59);
            btnSocketSelect.SelectedImagePath = "Light/CheckOn.png";
            btnSocketSelect.UnSelectedImagePath = "Light/Check.png";
            flTop.AddChidren(btnSocketSelect);
            btnSocketSelect.IsSelected = lightSwitch.IsSocket;
            btnSocketSelect.MouseUpEventHandler += (sender, e) =>
            {
                // The checkbox flips first, and the new state chooses the branch.
                btnSocketSelect.IsSelected = !btnSocketSelect.IsSelected;
                if (!btnSocketSelect.IsSelected)
                {
                    // Unchecking changes the type back to LightSwitch only when the id is in
                    // SocketList. Otherwise the type and text are left as they were.
                    if (UserConfig.Instance.SocketList.Contains(lightSwitch.CommonLoopID))
                    {
                        UserConfig.Instance.SocketList.Remove(lightSwitch.CommonLoopID);
                        //设置设备类型
                        lightSwitch.Type = DeviceType.LightSwitch;
                        lightSwitch.DeviceTextID = MyInternationalizationString.Lights;
                    }
                }
                else
                {
                    // Checking adds the loop's CommonLoopID and changes its type to
                    // LightSwitchSocket, with the electrical-control label.
                    UserConfig.Instance.SocketList.Add(lightSwitch.CommonLoopID);
                    //设置设备类型
                    lightSwitch.Type = DeviceType.LightSwitchSocket;
                    lightSwitch.DeviceTextID = MyInternationalizationString.ElectricalControl;
                }
                // UserConfig is saved before the loop object, on both branches, so the list and
                // the stored type are written together.
                UserConfig.Instance.SaveUserConfig();
                FileUtils.SaveEquipmentMessage(lightSwitch, lightSwitch.LoopID.ToString());
            };
        }
    }
}
