/*
 * Builds a settings page for a music module and writes the user's edits back to the device and to
 * its saved file. ShowMusicModel lays out four areas: a name row, a row for the module's subnet
 * ID, a network-settings panel, and a refresh bar. Each edit follows the same path: the handler
 * updates the MusicModel in memory, sends a command through Control.ControlBytesSendHasReturn, and
 * then saves the model with FileUtils.SaveEquipmentMessage. Both the subnet-ID change and the
 * network save go through UpdateOnePorWirelessFR, which packs the whole model into one record.
 * Refresh re-reads the saved file on a worker thread and rebuilds the page from it on the main
 * thread.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page view that holds the settings for one MusicModel; it has no state of its own beyond its
    /// child views, so every value comes from the model passed to ShowMusicModel.
    /// </summary>
    public class SystemMusicModel:FrameLayout
    {
        public SystemMusicModel()
        {
        }


        /// <summary>
        /// Packs the module's class, MAC, name and network settings into a fixed 51-byte record,
        /// with each field at a fixed offset, sends it to the module and, once the module answers,
        /// saves the module's file.
        /// </summary>
        void UpdateOnePorWirelessFR(MusicModel musciModel)
        {
            // Bytes never written stay zero. With an eight-part MAC, offsets 49 and 50 are always
            // left at zero.
            byte[] recordBytes= new byte[51];
            recordBytes[0] = musciModel.BigClass;
            recordBytes[1] = musciModel.MinClass;
            recordBytes[2] = musciModel.ChNumberCount;
            // The MAC is dot-separated and each part is parsed as hex, so "0A" becomes 10. The
            // parts land at offsets 3 onward, and offset 11 is where the name begins, so this
            // layout leaves room for eight parts.
            string[] str = musciModel.MAC.Split(new char[] { '.' });
            for (int i = 0; i < str.Length; i++)
            {
                recordBytes[i + 3] = Convert.ToByte(str[i], 16);
            }
            byte[] NameB = CommonPage.MyEncodingGB2312.GetBytes(musciModel.Name);
            // The name is encoded as GB2312 and copied into offsets 11 to 30. Longer names are cut
            // at 20 bytes; shorter ones are followed by zero bytes.
            Array.Copy(NameB, 0, recordBytes, 11, NameB.Length < 20 ? NameB.Length : 20);
            string[] str3 = musciModel.IPAddress.Split('.');
            for (int i = 0; i < str3.Length; i++)
            {
                recordBytes[31 + i] = Byte.Parse(str3[i]);
            }

            // The routing address uses the same decimal layout at offsets 35 to 38.
            string[] routeParts = musciModel.RouteIPAddress.Split('.');
            for (int i = 0; i < routeParts.Length; i++)
            {
                recordBytes[35 + i] = Byte.Parse(routeParts[i]);
            }


            // IPMAC needs at least six dot-separated parts, or the indexing below throws.
            string[] ipmacParts = musciModel.IPMAC.Split('.');

            // The first three parts are not parsed as numbers. Only their first character is kept,
            // as its character code, at offsets 39 to 41.
            recordBytes[39] = (byte)ipmacParts[0].ToCharArray()[0];
            recordBytes[40] = (byte)ipmacParts[1].ToCharArray()[0];
            recordBytes[41] = (byte)ipmacParts[2].ToCharArray()[0];
            // The last three parts are decimal values and go into offsets 42 to 44.
            recordBytes[42] = Byte.Parse(ipmacParts[3]);
            recordBytes[43] = Byte.Parse(ipmacParts[4]);
            recordBytes[44] = Byte.Parse(ipmacParts[5]);
            // The subnet mask fills offsets 45 to 48 in the same way as the IP address.
            string[] str4 = musciModel.SubnetMask.Split('.');
            for (int i = 0; i < str4.Length; i++)
            {
                recordBytes[45 + i] = Byte.Parse(str4[i]);
            }
            // The record is sent to the module's current SubnetID/DeviceID. The file is saved only
            // when a reply comes back, so a module that does not answer leaves the stored copy
            // unchanged.
            if (Control.ControlBytesSendHasReturn(Command.SetGateway, musciModel.SubnetID, musciModel.DeviceID, recordBytes) != null)
            {
                FileUtils.SaveEquipmentMessage(musciModel, string.Empty);
            }
        }

        /// <summary>
        /// Adds every view of the page to this layout. A refresh calls this method again after
        /// RemoveAll, so it must build the page from the given model alone.
        /// </summary>
        public void ShowMusicModel(MusicModel musicModel)
        {
            // The scroll area is 844 units tall. The refresh bar added later sits at Y 844,
            // directly below it.
            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
            verticalScrolViewLayout.Height = Application.GetRealHeight(844);
            AddChidren(verticalScrolViewLayout);
            RowLayout rl_Name = new RowLayout();
            rl_Name.Height = Application.GetRealHeight(100);
            rl_Name.Width = LayoutParams.MatchParent;
            rl_Name.BackgroundColor = SkinStyle.Current.MainColor;
            verticalScrolViewLayout.AddChidren(rl_Name);

            Button back = new Button();
            back.X = Application.GetRealWidth(0);
            back.Height =Application.GetRealHeight(90);
            back.Width = Application.GetRealWidth(85);
            back.UnSelectedImagePath = "Item/Back.png";
            back.SelectedImagePath = "Item/BackSelected.png";
            back.Gravity = Gravity.Start;
            // Going back needs this view's parent to be a PageLayout; the handler steps that
            // layout back one page.
            back.MouseUpEventHandler += delegate
            {
                PageLayout pageLayout = Parent as PageLayout;
                pageLayout.PageIndex--;
            };
            rl_Name.AddChidren(back);

            string name = musicModel.Name.ToString();
            // The name field starts read-only; the editor button below switches it between viewing
            // and editing.
            EditText textButton = new EditText();
            textButton.X = back.Right + Application.GetRealWidth(11);
            textButton.Height = Application.GetRealHeight(50);
            textButton.Width = Application.GetRealWidth(400);
            textButton.Text = name;
            textButton.Gravity = Gravity.Start;
            textButton.BackgroundColor = SkinStyle.Current.Transparent;
            textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
            textButton.Enable = false;
            textButton.TextColor = SkinStyle.Current.TextColor1;
            rl_Name.AddChidren(textButton);
            Button editor = new Button();
            editor.X = Application.GetRealWidth(520);
            editor.Height = Application.GetRealHeight(90);
            editor.Width = Application.GetRealWidth(70);
            editor.UnSelectedImagePath = "Item/Editor.png";
            editor.SelectedImagePath = "Item/EditorSelected.png";
            editor.Gravity = Gravity.Start;
            rl_Name.AddChidren(editor);
            // The first tap turns editing on. The second tap saves the trimmed text as the remark
            // on the device and in the file, then locks the field again.
            editor.MouseUpEventHandler += delegate
            {
                if (editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    musicModel.Name = textButton.Text.Trim();
                    // UpdateRemark is called before the file is saved, so the module and the
                    // stored copy both receive the new name.
                    CommonPage.UpdateRemark(musicModel.SubnetID, musicModel.DeviceID, musicModel.Name);
                    FileUtils.SaveEquipmentMessage(musicModel, string.Empty);
                    editor.IsSelected = false;
                    textButton.Enable = false;
                    textButton.IsSelected = false;
                    MainPage.Loading.Hide();
                    Utlis.WriteLine("OnePortWirelessFR Remark Update");
                    
                }
                else
                {
                    textButton.Enable = true;
                    textButton.IsSelected = true;
                    editor.IsSelected = true;
                }
            };

            textButton.IsSelected = false;
            textButton.Enable =false ;

            #region 网关控制
            RowLayout rl_Gateway = new RowLayout();
            rl_Gateway.Height = Application.GetRealHeight(98);
            rl_Gateway.Width = LayoutParams.MatchParent;
            rl_Gateway.BackgroundColor = SkinStyle.Current.MainColor;
            verticalScrolViewLayout.AddChidren(rl_Gateway);

            // The gateway row shows the module's current SubnetID and lets the user change it with
            // a two-tap edit/save button.
            Button wirelessButton = new Button();
            wirelessButton.X = Application.GetRealWidth(30);
            wirelessButton.Height = Application.GetRealHeight(49);
            wirelessButton.Width =Application.GetRealWidth(49);
            wirelessButton.UnSelectedImagePath = "Item/Wireless.png";
            wirelessButton.SelectedImagePath = "Item/WirelessSelected.png";
            wirelessButton.Gravity = Gravity.Start;
            rl_Gateway.AddChidren(wirelessButton);

            Button nacButton = new Button();
            nacButton.X = wirelessButton.Right + Application.GetRealWidth(11);
            nacButton.Height = Application.GetRealHeight(41);
            nacButton.Width = Application.GetRealWidth(150);
            nacButton.TextID = MyInternationalizationString.GatewayID;
            nacButton.Gravity = Gravity.Start;
            nacButton.TextAlignment = TextAlignment.TopLeft;
            nacButton.TextColor = SkinStyle.Current.TextColor1;
            rl_Gateway.AddChidren(nacButton);
            EditText etGatewayID = new EditText();
            etGatewayID.Height = Application.GetRealHeight(42);
            etGatewayID.Width = Application.GetRealWidth(62);
            etGatewayID.X = nacButton.X + nacButton.Width;
            etGatewayID.Gravity = Gravity.Start;
            etGatewayID.TextAlignment = TextAlignment.Center;
            etGatewayID.Text = musicModel.SubnetID.ToString();
            etGatewayID.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
            etGatewayID.BackgroundColor = SkinStyle.Current.Transparent;
            etGatewayID.Enable = false;
            rl_Gateway.AddChidren(etGatewayID);

            Button btn_SetGateWayID = new Button();
            btn_SetGateWayID.X = Application.GetRealWidth(520);
            btn_SetGateWayID.Height = Application.GetRealHeight(90);
            btn_SetGateWayID.Width = Application.GetRealWidth(70);
            btn_SetGateWayID.UnSelectedImagePath = "Item/Editor.png";
            btn_SetGateWayID.SelectedImagePath = "Item/EditorSelected.png";
            btn_SetGateWayID.Gravity = Gravity.Start;
            // The module's MAC is read once, on the thread that builds the page, and the handler
            // keeps that value. If the read fails, every tap of the button only shows the failure
            // alert.
            byte[] macAddress = Control.ControlBytesSendHasReturn(Command.ReadDeviceMac,musicModel.SubnetID,musicModel.DeviceID,new byte[0]);
            btn_SetGateWayID.MouseUpEventHandler += delegate
            {
                if (macAddress == null)
                {
                    Application.RunOnMainThread(() =>
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                    return;
                }
                // When the field is already enabled, this tap means "save". When it is not, the
                // else branch only enables the field for typing.
                if (etGatewayID.Enable)
                {
                    etGatewayID.Enable = etGatewayID.IsSelected = false;
                    // The payload is the module's first 8 MAC bytes followed by the new subnet ID
                    // at index 8, with index 9 left at zero. It needs a MAC reply at least 8 bytes
                    // long.
                    byte[] setGateWayID = new byte[10];
                    Array.Copy(macAddress, 0, setGateWayID, 0, 8);
                    try
                    {
                        // Text that is not a number, or an integer outside 0–255 (for example
                        // "300"), makes the conversion throw. That sends control to the catch,
                        // which shows the "enter correct data" alert and sends nothing.
                        setGateWayID[8] = Convert.ToByte(Convert.ToInt32(etGatewayID.Text.Trim()));
                        if (setGateWayID[8] < 0 || setGateWayID[8] > 255)
                            return;
                    }
                    catch
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }
                    // The command goes to the old SubnetID, and only then is the model switched to
                    // the new one. As a result, the full record that UpdateOnePorWirelessFR sends
                    // next is addressed with the new subnet ID.
                    Control.ControlBytesSendHasReturn(Command.SetDeviceSubnetID, musicModel.SubnetID, musicModel.DeviceID, setGateWayID);
                    musicModel.SubnetID = setGateWayID[8];
                    UpdateOnePorWirelessFR(musicModel);
                }
                else
                {
                    etGatewayID.IsSelected = etGatewayID.Enable = true;
                }
            };
            rl_Gateway.AddChidren(btn_SetGateWayID);
            #endregion

            #region 网络参数
            // Only a module whose Type is DeviceType.MusicModel gets editable network fields and a
            // visible Save button. For other types the panel is read-only.
            bool isMusicModel = musicModel.Type == DeviceType.MusicModel ? true : false;

            RowLayout rl_NetWork = new RowLayout();
            rl_NetWork.Height =Application.GetRealHeight(98);
            rl_NetWork.Width = LayoutParams.MatchParent;
            rl_NetWork.BackgroundColor = SkinStyle.Current.MainColor;
            verticalScrolViewLayout.AddChidren(rl_NetWork);
            
            Button NetworkB = new Button();
            NetworkB.X = Application.GetRealWidth(30);
            NetworkB.Height = Application.GetRealHeight(49);
            NetworkB.Width = Application.GetRealWidth(49);
            NetworkB.UnSelectedImagePath = "Item/NetParameter.png";
            NetworkB.SelectedImagePath = "Item/NetParameterSelected.png";
            NetworkB.Gravity = Gravity.Start;
            rl_NetWork.AddChidren(NetworkB);

            Button NetworkT = new Button();
            NetworkT.X = NetworkB.Right + Application.GetRealWidth(11);
            NetworkT.Height = Application.GetRealHeight(41);
            NetworkT.Width = Application.GetRealWidth(300);
            NetworkT.TextID = MyInternationalizationString.NetwordParameters;
            NetworkT.Gravity = Gravity.Start;
            NetworkT.TextAlignment = TextAlignment.TopLeft;
            NetworkT.TextColor = SkinStyle.Current.TextColor1;
            rl_NetWork.AddChidren(NetworkT);

            Button  NetworkQ = new Button();
            NetworkQ.X =Application.GetRealWidth(540);
            NetworkQ.Height = Application.GetMinRealAverage(98);
            NetworkQ.Width = Application.GetMinRealAverage(76);
            NetworkQ.UnSelectedImagePath = "Item/Help.png";
            NetworkQ.SelectedImagePath = "Item/HelpSelected.png";
            NetworkQ.Gravity = Gravity.Start;

            // The help button shows a 4-second tip to the right of itself explaining the network
            // settings.
            NetworkQ.MouseUpEventHandler += delegate (object sender, MouseEventArgs e) {
                new Tip()
                {
                    MaxWidth = 150,
                    Text = Language.StringByID(MyInternationalizationString.HelpNetWork),
                    Direction = AMPopTipDirection.Right,
                    CloseTime = 4
                }.Show((View)sender);
            };
            rl_NetWork.AddChidren(NetworkQ);

            // The 798 height is only a starting value; after the Save button is placed, the height
            // is reset to fit the button.
            FrameLayout frameLayout_NetWork = new FrameLayout();
            frameLayout_NetWork.Height =Application.GetRealHeight(798);
            frameLayout_NetWork.Width = LayoutParams.MatchParent;
            verticalScrolViewLayout.AddChidren(frameLayout_NetWork);

            Button btn_ip = new Button();
            btn_ip.X = nacButton.X;
            btn_ip.TextAlignment = TextAlignment.TopLeft;
            btn_ip.Height =Application.GetRealHeight(55);
            btn_ip.Width = Application.GetRealWidth(239);
            btn_ip.TextID = MyInternationalizationString.IPAddresses;
            btn_ip.Y =Application.GetRealHeight(10);
            btn_ip.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(btn_ip);

            EditText et_ip = new EditText();
            et_ip.X = nacButton.X;
            et_ip.TextAlignment = TextAlignment.TopLeft;
            et_ip.Height = Application.GetRealHeight(55);
            et_ip.Width = Application.GetRealWidth(440);
            // Each network field shows its value after one leading space. The Save handler trims
            // the text, so the space never reaches the model.
            et_ip.Text = " " + musicModel.IPAddress;
            et_ip.BackgroundColor = SkinStyle.Current.SysEditBox;
            et_ip.SelectedImagePath = "Item/TextBoxSelected.png";
            et_ip.Y =btn_ip.Bottom+ Application.GetRealHeight(2);
            et_ip.Enable = isMusicModel;
            et_ip.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(et_ip);
            // The module's IP address is stored in shared CommonPage state when the page is built.
            CommonPage.FindGatewayChilrenIPAddress = musicModel.IPAddress;

            Button btn_Mask = new Button();
            btn_Mask.X = nacButton.X;
            btn_Mask.TextAlignment = TextAlignment.TopLeft;
            btn_Mask.Height = Application.GetRealHeight(55);
            btn_Mask.Width = Application.GetRealWidth(440); ;
            btn_Mask.TextID = MyInternationalizationString.SubnetMask;
            btn_Mask.Y = et_ip.Bottom + Application.GetRealHeight(2);
            btn_Mask.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(btn_Mask);

            EditText et_Mask = new EditText();
            et_Mask.X = nacButton.X;
            et_Mask.TextAlignment = TextAlignment.TopLeft;
            et_Mask.Height = Application.GetRealHeight(55);
            et_Mask.Width = Application.GetRealWidth(440); ;
            et_Mask.Text = " " + musicModel.SubnetMask;
            et_Mask.BackgroundColor = SkinStyle.Current.SysEditBox;
            et_Mask.SelectedImagePath = "Item/TextBoxSelected.png";
            et_Mask.Y =btn_Mask.Bottom+ Application.GetRealHeight(2);
            et_Mask.Enable = isMusicModel;
            et_Mask.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(et_Mask);

            Button btn_RoutingIP = new Button();
            btn_RoutingIP.X = nacButton.X;
            btn_RoutingIP.TextAlignment = TextAlignment.TopLeft;
            btn_RoutingIP.Height =Application.GetRealHeight(55);
            btn_RoutingIP.Width = Application.GetRealWidth(440);
            btn_RoutingIP.TextID = MyInternationalizationString.RoutingIP;
            btn_RoutingIP.Y = et_Mask.Bottom + Application.GetRealHeight(2);
            btn_RoutingIP.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(btn_RoutingIP);

            EditText et_RoutingIP = new EditText();
            et_RoutingIP.X = nacButton.X;
            et_RoutingIP.TextAlignment = TextAlignment.TopLeft;
            et_RoutingIP.Height =Application.GetRealHeight(55);
            et_RoutingIP.Width = Application.GetRealWidth(440); 
            et_RoutingIP.Text = " " + musicModel.RouteIPAddress;
            et_RoutingIP.BackgroundColor = SkinStyle.Current.SysEditBox;
            et_RoutingIP.SelectedImagePath = "Item/TextBoxSelectedd.png";
            et_RoutingIP.Y = btn_RoutingIP.Bottom + Application.GetRealHeight(2);
            et_RoutingIP.Enable =isMusicModel;
            et_RoutingIP.TextColor = SkinStyle.Current.TextColor1;
            frameLayout_NetWork.AddChidren(et_RoutingIP);

            Button btn_SaveNetWork = new Button();
            // The Save button's X is half the screen width minus a fixed 30, not a scaled value,
            // so it sits slightly left of center.
            btn_SaveNetWork.X = Application.CurrentWidth / 2 - 30;
            btn_SaveNetWork.Height = Application.GetRealHeight(55);
            btn_SaveNetWork.Width = Application.GetRealWidth(100);
            btn_SaveNetWork.BackgroundColor = SkinStyle.Current.ButtonColor;
            btn_SaveNetWork.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
            btn_SaveNetWork.BorderWidth = 1;
            btn_SaveNetWork.Radius = 5;
            btn_SaveNetWork.BorderColor = SkinStyle.Current.Transparent;
            btn_SaveNetWork.TextID = MyInternationalizationString.SAVE;
            btn_SaveNetWork.Y = et_RoutingIP.Bottom + Application.GetRealHeight(12);
            btn_SaveNetWork.Visible = isMusicModel;
            frameLayout_NetWork.AddChidren(btn_SaveNetWork);

            // The panel height is the Save button's bottom plus 20 scaled units, so the scroll
            // view holds all of the panel and no extra blank space.
            frameLayout_NetWork.Height = btn_SaveNetWork.Bottom + Application.GetRealHeight(20);
            // Copies the three trimmed addresses into the model and sends the full record. They
            // are not checked here, so a malformed address throws while the record is being
            // packed.
            btn_SaveNetWork.MouseUpEventHandler += delegate
            {
                musicModel.IPAddress = et_ip.Text.Trim();
                musicModel.SubnetMask = et_Mask.Text.Trim();
                musicModel.RouteIPAddress = et_RoutingIP.Text.Trim();
                UpdateOnePorWirelessFR(musicModel);
            };
            #endregion

            #region 刷新功能

            // The refresh bar sits outside the scroll view, so it stays at the bottom of the page
            // while the content scrolls.
            FrameLayout frameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(844)
            };
            AddChidren(frameLayout);
            Button refresh = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = LayoutParams.MatchParent,
                TextID = MyInternationalizationString.ReFresh,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            frameLayout.AddChidren(refresh);
            // The loading indicator starts on the tap, and both outcomes below hide it again on
            // the main thread.
            refresh.MouseUpEventHandler += delegate {
                MainPage.Loading.Start();
                Task.Run(() =>
                {
                    // The shared gateway list is emptied before the read command is sent.
                    CommonPage.GateWayList.Clear();
                    // Two random bytes, each between 0 and 254, are stored in CommonPage and sent
                    // as the ReadGateway payload.
                    CommonPage.RandomHigh = (byte)new Random().Next(255);
                    CommonPage.RandomLow = (byte)new Random().Next(255);
                    Control.ControlBytesSendHasReturn(Command.ReadGateway,musicModel.SubnetID,musicModel.DeviceID,new byte[] { CommonPage.RandomHigh,CommonPage.RandomLow });
                    // Whatever is in the saved file at this point is deserialized. Only a non-null
                    // result rebuilds the page; otherwise the current views are kept.
                    MusicModel means = JsonConvert.DeserializeObject<MusicModel>(FileUtils.ReadEquipmentMessage(musicModel));
                    if (means != null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Rebuilds the page by clearing this layout and adding a fresh set
                            // of views from the model just read.
                            RemoveAll();
                            // The rebuild uses the model read from the file, not the object the
                            // page was built with, so the handlers from now on work on this new
                            // instance.
                            ShowMusicModel(means);
                            MainPage.Loading.Hide();
                        });
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                    
                });
            };
            // A 1-unit-tall button with a translucent white background is added to the refresh
            // bar.
            frameLayout.AddChidren(new Button() { Height = 1, BackgroundColor = SkinStyle.Current.White20Transparent });
            #endregion
        }
        /// <summary>
        /// Encodes the text S1PLAY as six ASCII bytes into a local array and returns without using
        /// it.
        /// </summary>
        public void ControlMusicModel()
        {
          byte[]  wifiData = Encoding.ASCII.GetBytes("S1PLAY");

        }   
    }
}
