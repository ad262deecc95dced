using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Shared.IO;
using Shared.SimpleControl.Phone;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Settings screen for one gateway (RCU): name, subnet ID, network parameters, remote access
    /// and the gateway mapping list. Each section writes to the device first and then to the saved
    /// equipment file.
    /// </summary>
    public class SystemRCU : FrameLayout
    {
        /// <summary>
        /// Last ReadGateway reply for the gateway shown. UpdateBaseInfo uses it as the template for
        /// SetGateway, so a null here forces a fresh read before any write.
        /// </summary>
        private byte[] gatewayInfo;

        /// <summary>
        /// Clears the "current gateway" markers in SystemMiddle when this screen leaves, so other
        /// screens don't act on a gateway that is no longer shown.
        /// </summary>
        public override void RemoveFromParent()
        {
            SystemMiddle.curGatewayMAC = "";
            SystemMiddle.curGatewayIP = "";
            base.RemoveFromParent();
        }

        /// <summary>
        /// Writes name, IP, route, mask and DHCP to the gateway with SetGateway on a background
        /// task. It saves the equipment file only when the device answers. When the device is
        /// offline it shows the not-online alert and leaves the file unchanged.
        /// </summary>
        private void UpdateBaseInfo(RCU gateway)
        {
            Task.Run(()=> 
            {
                Application.RunOnMainThread(()=> { MainPage.Loading.Start("Sending..."); });
                // Reuses the reply read by ShowRCU or Refresh. The gateway is read again only when
                // no reply is cached or the last read failed.
                if (gatewayInfo == null)
                {
                    // The two random bytes are the ReadGateway payload and are also kept in
                    // CommonPage globals. Both must be set before the send.
                    CommonPage.RandomHigh = (byte)new Random().Next(255);
                    CommonPage.RandomLow = (byte)new Random().Next(255);
                    gatewayInfo = Control.ControlBytesSendHasReturn(Command.ReadGateway, gateway.SubnetID, gateway.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                }
                if (gatewayInfo == null)
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    });
                    return;
                }
                // The first two bytes of the reply are dropped. The rest becomes the SetGateway
                // payload unchanged, except for the fields patched below, so the offsets that
                // follow count from the trimmed buffer.
                byte[] bytes = new byte[gatewayInfo.Length - 2];
                Array.Copy(gatewayInfo, 2, bytes, 0, gatewayInfo.Length - 2);

                // The name is encoded in GB2312 into a fixed 20-byte field. Longer names are cut
                // at 20 bytes and shorter ones are zero-padded. Example: a 6-byte name fills
                // offsets 11..16 and offsets 17..30 become 0.
                byte[] name = new byte[20];
                byte[] namebytes = CommonPage.MyEncodingGB2312.GetBytes(gateway.Name);
                Array.Copy(namebytes, 0, name, 0, 20 < namebytes.Length ? 20 : namebytes.Length);
                Array.Copy(name, 0, bytes, 11, 20 < name.Length ? 20 : name.Length);


                // IP octets go to offsets 31..34. Each part must parse as 0..255, and byte.Parse
                // throws otherwise.
                try
                {
                string[] str = gateway.IPAddress.Split('.');
                for (int i = 0; i < str.Length; i++)
                {
                    bytes[i + 31] = byte.Parse(str[i]);
                }
                // Router address goes to offsets 35..38.
                string[] strRout = gateway.RouteIPAddress.Split('.');
                for (int i = 0; i < strRout.Length; i++)
                {
                    bytes[i + 35] = byte.Parse(strRout[i]);
                }
                // Subnet mask goes to offsets 45..48. Offsets 39..44 keep the values read from the
                // device.
                string[] srtSubnetMask = gateway.SubnetMask.Split('.');
                for (int i = 0; i < srtSubnetMask.Length; i++)
                {
                    bytes[i + 45] = byte.Parse(srtSubnetMask[i]);
                }
                }
                catch
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    });
                    return;
                }
                // Offset 49 is the DHCP flag: 1 means on, 0 means off.
                bytes[49] = gateway.DHCP ? (byte)1 : (byte)0;
                if (Control.ControlBytesSendHasReturn(Command.SetGateway, gateway.SubnetID, gateway.DeviceID, bytes) == null)
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    });
                    return;
                }
                // The local file is written on the main thread and only after the device accepted
                // SetGateway.
                Application.RunOnMainThread(() => { FileUtils.SaveEquipmentMessage(gateway); MainPage.Loading.Hide(); });
            });
        }


        /// <summary>
        /// Rebuilds the whole screen for one gateway. It reads the gateway once; if that read fails
        /// it shows only the not-online alert and builds nothing. All handlers below capture the
        /// gatewayDevice instance loaded from the saved file.
        /// </summary>
        public void ShowRCU(RCU gatewayDevice)
        {


            this.RemoveAll();
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
            // Set before the read so code that looks up this gateway's child devices uses this
            // address.
            CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;
            CommonPage.RandomHigh = (byte)new Random().Next(255);
            CommonPage.RandomLow = (byte)new Random().Next(255);
            Task.Run(() =>
            {
                // The reply is stored in the field, so a later UpdateBaseInfo can skip its own
                // read.
                gatewayInfo = Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });

                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                    if (gatewayInfo == null)
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        return;
                    }
                    // The parameter is replaced by the copy stored in the equipment file. The
                    // screen therefore shows saved values, and every later edit mutates this
                    // deserialized object.
                    string oldString = FileUtils.ReadEquipmentMessage(gatewayDevice);
                    gatewayDevice = Newtonsoft.Json.JsonConvert.DeserializeObject<RCU>(oldString);
                    SystemMiddle.curGatewayMAC = gatewayDevice.MAC;
                    SystemMiddle.curGatewayIP = gatewayDevice.IPAddress;
                    VerticalScrolViewLayout sView = new VerticalScrolViewLayout { Height = Application.GetRealHeight(849 - 5) };
                    AddChidren(sView);
                    RowLayout frameLayout2BaseInfo = new RowLayout { Height = Application.GetRealHeight(100), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
                    sView.AddChidren(frameLayout2BaseInfo);
                    //退出
                    Button buttonBaseInfoBack = new Button
                    {
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(85),
                        UnSelectedImagePath = "Item/Back.png",
                        SelectedImagePath = "Item/BackSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frameLayout2BaseInfo.AddChidren(buttonBaseInfoBack);
                    buttonBaseInfoBack.MouseUpEventHandler += (sender, e) =>
                    {
                        // Going back lowers the PageLayout index and redraws the gateway list. The
                        // parent is expected to be a PageLayout.
                        var pageLayout = Parent as PageLayout;
                        pageLayout.PageIndex -= 1;
                        SystemMiddle.curGatewayMAC = gatewayDevice.MAC;
                        SystemMiddle sys = new SystemMiddle();
                        sys.ShowGateWayView();
                    };

                    // The name field stays read-only until the edit button is tapped.
                    string nameString = gatewayDevice.Name;
                    EditText textButton = new EditText
                    {
                        X = Application.GetRealWidth(11) + buttonBaseInfoBack.Right,
                        Height = Application.GetRealHeight(50),
                        Width = Application.GetRealWidth(370),
                        Text = nameString,
                        Gravity = Gravity.CenterVertical,
                        Enable = false,
                        BackgroundColor = SkinStyle.Current.Transparent,
                        SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout2BaseInfo.AddChidren(textButton);


                    Button editor = new Button
                    {
                        X = Application.GetRealWidth(540),
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(70),
                        UnSelectedImagePath = "Item/Editor.png",
                        SelectedImagePath = "Item/EditorSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frameLayout2BaseInfo.AddChidren(editor);
                    editor.MouseUpEventHandler += (sender, e) =>
                    {
                        // The edit button toggles. The first tap unlocks the name field; the
                        // second tap takes the trimmed text and sends it.
                        if (editor.IsSelected)
                        {
                            MainPage.Loading.Start();
                            gatewayDevice.Name = textButton.Text.Trim();
                            // UpdateBaseInfo only starts a task, so the Loading start and hide
                            // around it close at once. The task shows its own progress.
                            UpdateBaseInfo(gatewayDevice);
                            editor.IsSelected = false;
                            textButton.Enable = false;
                            textButton.IsSelected = false;
                            MainPage.Loading.Hide();
                        }

                        else
                        {
                            textButton.IsSelected = editor.IsSelected = true;
                            textButton.Enable = true;
                        }
                    };

                    //折叠
                    Button gatewayInfoSwitch = new Button
                    {
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(90),
                        UnSelectedImagePath = "Item/GatwayInfoHide.png",
                        SelectedImagePath = "Item/GatwayInfoShow.png",
                        Gravity = Gravity.CenterVertical,
                        X = editor.Right + Application.GetRealWidth(5)
                    };
                    frameLayout2BaseInfo.AddChidren(gatewayInfoSwitch);

                    RowLayout frameLayoutGatewayID = new RowLayout
                    {
                        Height = Application.GetRealHeight(98),
                        Width = LayoutParams.MatchParent,
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    sView.AddChidren(frameLayoutGatewayID);

                    Button baseInfoIDImageView = new Button
                    {
                        X = Application.GetRealWidth(15),
                        Height = Application.GetRealHeight(66),
                        Width = Application.GetRealWidth(66),
                        UnSelectedImagePath = "Item/OnePort.png",
                        SelectedImagePath = "Item/OnePortSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frameLayoutGatewayID.AddChidren(baseInfoIDImageView);
                    Button baseInfoIDTextView = new Button
                    {
                        X = buttonBaseInfoBack.Right,
                        Height = Application.GetRealHeight(41),
                        Width = Application.GetRealWidth(150),
                        TextID = R.MyInternationalizationString.GatewayID,
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayoutGatewayID.AddChidren(baseInfoIDTextView);

                    EditText etGatewayID = new EditText
                    {
                        Height = Application.GetRealHeight(52),
                        Width = Application.GetRealWidth(62),
                        X = baseInfoIDTextView.Right,
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.Center,
                        Text = gatewayDevice.SubnetID.ToString(),
                        SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                        BackgroundColor = SkinStyle.Current.Transparent,
                        Enable = false,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayoutGatewayID.AddChidren(etGatewayID);

                    Button gatewayIDEdit = new Button
                    {
                        Height = Application.GetRealHeight(90),
                        Width = Application.GetRealWidth(70),
                        UnSelectedImagePath = "Item/Editor.png",
                        SelectedImagePath = "Item/EditorSelected.png",
                        Gravity = Gravity.CenterVertical,
                        
                    };
                    // Right-aligned 30 units from the edge, using the width of the header row.
                    gatewayIDEdit.X = frameLayout2BaseInfo.Width - gatewayIDEdit.Width - Application.GetRealWidth(30);

                    frameLayoutGatewayID.AddChidren(gatewayIDEdit);


                    gatewayIDEdit.MouseUpEventHandler += (sender, e) =>
                      {
                          // The MAC is stored as dot-separated hex parts. Each part becomes one
                          // byte at the front of the 10-byte payload. Example: "1A.2B" gives
                          // ids[0]=0x1A and ids[1]=0x2B.
                          var macParts = gatewayDevice.MAC.Split('.');
                          if (etGatewayID.Enable)
                          {
                              
                              // The field is locked again before validation, so bad input leaves
                              // it closed.
                              gatewayIDEdit.IsSelected = etGatewayID.IsSelected = etGatewayID.Enable = false;
                              byte[] ids = new byte[10];

                              for (int i = 0; i < macParts.Length; i++)
                              {
                                  ids[i] = Convert.ToByte(macParts[i], 16);
                              }
                              try
                              {
                                  // ids[8] carries the new subnet ID. Text that is not a number
                                  // from 0 to 255 throws and shows the correct-data alert without
                                  // sending anything.
                                  ids[8] = Convert.ToByte(Convert.ToInt32(etGatewayID.Text.Trim()));
                                  if (ids[8] < 0 || ids[8] > 255)
                                      throw new Exception();
                              }
                              catch
                              {
                                  new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                  return;
                              }
                              // Addressed to the old subnet ID, because gatewayDevice.SubnetID
                              // changes only further down.
                              Control.ControlBytesSend(Command.SetDeviceSubnetID, gatewayDevice.SubnetID, gatewayDevice.DeviceID, ids, SendCount.Three);

                              // Deletes every saved equipment file whose name contains the new or
                              // the old subnet ID between underscores, e.g. "_12_". This stops
                              // stale devices from either subnet remaining.
                              var files = FileUtils.ReadFiles(true);
                              foreach (string s in files)
                              {
                                  if (s.Contains("Equipment_"))
                                  {
                                      if (s.Contains("_" + ids[8].ToString() + "_") || s.Contains("_" + gatewayDevice.SubnetID.ToString() + "_"))
                                      {
                                          FileUtils.DeleteFile(s);
                                      }
                                  }
                              }

                              // Updated only after the send and the file cleanup, both of which
                              // needed the old ID. It is saved under the new ID at once: its old file
                              // is gone, and UpdateBaseInfo saves only when the gateway answers.
                              gatewayDevice.SubnetID = ids[8];
                              FileUtils.SaveEquipmentMessage(gatewayDevice);
                              UpdateBaseInfo(gatewayDevice);

                          }
                          else
                              gatewayIDEdit.IsSelected = etGatewayID.IsSelected = etGatewayID.Enable = true;

                      };



                    RowLayout frameLayout3 = new RowLayout
                    {
                        Height = Application.GetRealHeight(98),
                        Width = LayoutParams.MatchParent,
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    sView.AddChidren(frameLayout3);

                    Button networkParametersImageView = new Button
                    {
                        X = Application.GetRealWidth(15),
                        Height = Application.GetRealHeight(66),
                        Width = Application.GetRealWidth(66),
                        UnSelectedImagePath = "Item/NetParameter.png",
                        SelectedImagePath = "Item/NetParameterSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frameLayout3.AddChidren(networkParametersImageView);
                    Button networkParametersTextView = new Button
                    {
                        X = buttonBaseInfoBack.Right,
                        Height = Application.GetRealHeight(41),
                        Width = Application.GetRealWidth(300),
                        TextID = R.MyInternationalizationString.NetwordParameters,
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout3.AddChidren(networkParametersTextView);


                    //网络参数提示
                    var tipView = new Button
                    {
                        Height = Application.GetMinRealAverage(100),
                        Width = Application.GetMinRealAverage(76),
                        UnSelectedImagePath = "Item/Help.png",
                        SelectedImagePath = "Item/HelpSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    // Right-aligned like the ID edit button. The mapping help icon below reuses
                    // this X.
                    tipView.X = frameLayout2BaseInfo.Width - tipView.Width - Application.GetRealWidth(30);
                    tipView.MouseUpEventHandler += (sender, e) =>
                    {
                        new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.HelpNetWork), Direction = AMPopTipDirection.DirectionTop, CloseTime = 4 }.Show(sender as View);
                    };
                    
                    frameLayout3.AddChidren(tipView);

                    RowLayout frameLayout4 = new RowLayout
                    {
                        Height = Application.GetRealHeight(798),
                        Width = LayoutParams.MatchParent
                    };
                    sView.AddChidren(frameLayout4);

                    Button baseINfoDHCPTextView = new Button
                    {
                        X = Application.GetRealWidth(100),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(40),
                        Width = Application.GetRealWidth(360),
                        Text = "DHCP:",
                        Y = Application.GetRealHeight(20),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(baseINfoDHCPTextView);
                    Button btnDHCPCheck = new Button
                    {
                        X = Application.GetRealWidth(464),
                        Height = Application.GetMinRealAverage(98),
                        Width = Application.GetMinRealAverage(76),
                        UnSelectedImagePath = "Item/Check.png",
                        SelectedImagePath = "Item/CheckSelected.png",
                        Y = Application.GetRealHeight(20),
                        IsSelected = gatewayDevice.DHCP,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(btnDHCPCheck);

                    Button ipAddressTextView = new Button
                    {
                        X = Application.GetRealWidth(100),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(239),
                        TextID = R.MyInternationalizationString.IPAddresses,
                        Y = baseINfoDHCPTextView.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(ipAddressTextView);

                    // The leading space is display padding. Every reader of this field trims it.
                    EditText etIPAddresses = new EditText
                    {
                        X = baseINfoDHCPTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Text = " " + gatewayDevice.IPAddress,
                        BackgroundColor = SkinStyle.Current.SysEditBox,
                        Y = ipAddressTextView.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(etIPAddresses);

                    CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;

                    Button subnetMaskTextView = new Button
                    {
                        X = baseINfoDHCPTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.SubnetMask,
                        Y = etIPAddresses.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(subnetMaskTextView);
                    EditText etSubnetMask = new EditText
                    {
                        X = baseINfoDHCPTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Text = " " + gatewayDevice.SubnetMask,
                        BackgroundColor = SkinStyle.Current.SysEditBox,
                        Y = subnetMaskTextView.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(etSubnetMask);

                    Button routingIPTextView = new Button
                    {
                        X = baseINfoDHCPTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.RoutingIP,
                        Y = etSubnetMask.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(routingIPTextView);
                    EditText etRoutingIP = new EditText
                    {
                        X = baseINfoDHCPTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Text = " " + gatewayDevice.RouteIPAddress,
                        BackgroundColor = SkinStyle.Current.SysEditBox,
                        Y = routingIPTextView.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(etRoutingIP);


                    Button btnDHCPSave = new Button
                    {
                        X = Application.CurrentWidth / 2 - 30,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(100),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 1,
                        Radius = 5,
                        BorderColor = SkinStyle.Current.Transparent,
                        TextID = R.MyInternationalizationString.SAVE,
                        Y = etRoutingIP.Bottom + Application.GetRealHeight(10),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout4.AddChidren(btnDHCPSave);
                    // The section height is fitted to end 20 units below the save button.
                    frameLayout4.Height = (btnDHCPSave.Bottom + Application.GetRealHeight(20));


                    // Toggling DHCP sends UpdateGatewayIp at once. The fixed-address fields and
                    // the Save button are enabled only while DHCP is off.
                    btnDHCPCheck.MouseUpEventHandler += (sender, e) =>
                    {
                        if (btnDHCPCheck.IsSelected)
                        {
                            btnDHCPCheck.IsSelected = false;
                            etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = true;
                            btnDHCPSave.Visible = true;
                        }
                        else
                        {
                            btnDHCPCheck.IsSelected = true;
                            etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = false;
                            btnDHCPSave.Visible = false;
                        }
                        gatewayDevice.IPAddress = etIPAddresses.Text.Trim();
                        gatewayDevice.SubnetMask = etSubnetMask.Text.Trim();
                        gatewayDevice.RouteIPAddress = etRoutingIP.Text.Trim();
                        gatewayDevice.DHCP = btnDHCPCheck.IsSelected;
                        try
                        {
                            // UpdateGatewayIp payload, 21 bytes: 0..3 IP, 4..7 route, 8..10 first
                            // character of IPMAC parts 0..2, 11..13 IPMAC parts 3..5 as decimals,
                            // 14..15 fixed 0x17 and 0x70, 16..19 mask, 20 DHCP flag.
                            byte[] bytes = new byte[21];
                            bytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                            IPAddress address;
                            // TryParse and four dotted parts are required before the octets are
                            // read. Any parse error jumps to the correct-data alert with nothing
                            // sent.
                            if (IPAddress.TryParse(gatewayDevice.IPAddress, out address) && gatewayDevice.IPAddress.Split('.').Length == 4)
                            {
                                string[] str = gatewayDevice.IPAddress.Split('.');
                                for (int i = 0; i < str.Length; i++)
                                {
                                    bytes[i] = byte.Parse(str[i]);
                                }
                            }
                            else
                                throw new Exception();

                            if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out address) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                            {
                                string[] strRout = gatewayDevice.RouteIPAddress.Split('.');
                                for (int i = 0; i < strRout.Length; i++)
                                {
                                    bytes[i + 4] = byte.Parse(strRout[i]);
                                }
                            }
                            else
                                throw new Exception();

                            // IPMAC must have at least six dot-separated parts. The first three
                            // contribute only their first character code; the last three must be
                            // decimal 0..255.
                            string[] IPMAC = gatewayDevice.IPMAC.Split('.');
                            bytes[8] = (byte)IPMAC[0].ToCharArray()[0];
                            bytes[9] = (byte)IPMAC[1].ToCharArray()[0];
                            bytes[10] = (byte)IPMAC[2].ToCharArray()[0];
                            bytes[11] = byte.Parse(IPMAC[3]);
                            bytes[12] = byte.Parse(IPMAC[4]);
                            bytes[13] = byte.Parse(IPMAC[5]);
                            string[] srtSubnetMask = gatewayDevice.SubnetMask.Split('.');
                            bytes[14] = 0x017;
                            bytes[15] = 0x070;
                            for (int i = 0; i < srtSubnetMask.Length; i++)
                            {
                                bytes[i + 16] = byte.Parse(srtSubnetMask[i]);
                            }

                            // The file is saved only when the gateway replies. With no reply the
                            // model keeps the new values in memory but they are not persisted.
                            Task.Run(() =>
                            {
                                if (Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, bytes) != null)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        FileUtils.SaveEquipmentMessage(gatewayDevice);
                                    });
                                }
                            });
                        }
                        catch
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Confrim)).Show();
                        }
                    };

                    // Same payload as the DHCP toggle, sent with the current DHCP state and the
                    // edited addresses.
                    btnDHCPSave.MouseUpEventHandler += (sender, e) =>
                    {
                        gatewayDevice.IPAddress = etIPAddresses.Text.Trim();
                        gatewayDevice.SubnetMask = etSubnetMask.Text.Trim();
                        gatewayDevice.RouteIPAddress = etRoutingIP.Text.Trim();
                        gatewayDevice.DHCP = btnDHCPCheck.IsSelected;
                        try
                        {
                            byte[] bytes = new byte[21];
                            bytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                            IPAddress address;
                            if (IPAddress.TryParse(gatewayDevice.IPAddress, out address) && gatewayDevice.IPAddress.Split('.').Length == 4)
                            {
                                string[] str = gatewayDevice.IPAddress.Split('.');
                                for (int i = 0; i < str.Length; i++)
                                {
                                    bytes[i] = byte.Parse(str[i]);
                                }
                            }
                            else
                                throw new Exception();

                            if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out address) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                            {
                                string[] strRout = gatewayDevice.RouteIPAddress.Split('.');
                                for (int i = 0; i < strRout.Length; i++)
                                {
                                    bytes[i + 4] = byte.Parse(strRout[i]);
                                }
                            }
                            else
                                throw new Exception();

                            string[] IPMAC = gatewayDevice.IPMAC.Split('.');
                            bytes[8] = (byte)IPMAC[0].ToCharArray()[0];
                            bytes[9] = (byte)IPMAC[1].ToCharArray()[0];
                            bytes[10] = (byte)IPMAC[2].ToCharArray()[0];
                            bytes[11] = byte.Parse(IPMAC[3]);
                            bytes[12] = byte.Parse(IPMAC[4]);
                            bytes[13] = byte.Parse(IPMAC[5]);

                            string[] srtSubnetMask = gatewayDevice.SubnetMask.Split('.');
                            bytes[14] = 0x017;
                            bytes[15] = 0x070;
                            for (int i = 0; i < srtSubnetMask.Length; i++)
                            {
                                bytes[i + 16] = byte.Parse(srtSubnetMask[i]);
                            }

                            Task.Run(() =>
                            {
                                if (Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, bytes) != null)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        FileUtils.SaveEquipmentMessage(gatewayDevice);
                                    });
                                }
                            });
                        }
                        catch
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Confrim)).Show();
                        }
                    };

                    // The initial enable/visible state follows the saved DHCP flag. It is applied
                    // after the handlers, so no send happens here.
                    if (gatewayDevice.DHCP)
                    {
                        btnDHCPCheck.IsSelected = true;
                        etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = false;
                        btnDHCPSave.Visible = false;
                    }
                    else
                    {
                        btnDHCPCheck.IsSelected = false;
                        etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = true;
                        btnDHCPSave.Visible = true;
                    }


                    //远程设置
                    RowLayout frameLayout5 = new RowLayout
                    {
                        Height = Application.GetRealHeight(100),
                        Width = LayoutParams.MatchParent,
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    sView.AddChidren(frameLayout5);

                    Button baseINfoRemoteAccessImageView = new Button
                    {
                        X = Application.GetRealWidth(15),
                        Height = Application.GetRealHeight(66),
                        Width = Application.GetRealWidth(66),
                        UnSelectedImagePath = "Item/RemoteAccess.png",
                        SelectedImagePath = "Item/RemoteAccessSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frameLayout5.AddChidren(baseINfoRemoteAccessImageView);

                    Button baseINfoRemoteAccessTextView = new Button
                    {
                        X = Application.GetRealWidth(11) + baseINfoRemoteAccessImageView.Right,
                        Height = Application.GetRealHeight(41),
                        Width = Application.GetRealWidth(200),
                        TextID = R.MyInternationalizationString.RemoteAccess,
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frameLayout5.AddChidren(baseINfoRemoteAccessTextView);


                    var baseINfoRemoteAccessHelpView = new Button
                    {
                        Height = Application.GetMinRealAverage(98),
                        Width = Application.GetMinRealAverage(76),
                        UnSelectedImagePath = "Item/Help.png",
                        SelectedImagePath = "Item/HelpSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    baseINfoRemoteAccessHelpView.X = frameLayout5.Width - baseINfoRemoteAccessHelpView.Width - Application.GetRealWidth(30);

                    frameLayout5.AddChidren(baseINfoRemoteAccessHelpView);


                    
                    Button btnRemoteAccessCheck = new Button
                    {
                        Height = Application.GetMinRealAverage(98),
                        Width = Application.GetMinRealAverage(76),
                        UnSelectedImagePath = "Item/Check.png",
                        SelectedImagePath = "Item/CheckSelected.png",
                        Y = baseINfoRemoteAccessHelpView.Y
                    };
                    // Placed 100 units from the right edge, left of the help icon.
                    btnRemoteAccessCheck.X = frameLayout5.Width - btnRemoteAccessCheck.Width - Application.GetRealWidth(100);

                    baseINfoRemoteAccessHelpView.MouseUpEventHandler += (sender, e) =>
                    {
                        new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.HelpRemoteAccess), Direction = AMPopTipDirection.DirectionTop, CloseTime = 4 }.Show(sender as View);
                    };
                    frameLayout5.AddChidren(btnRemoteAccessCheck);


                    // The remote-access body starts at height 0, i.e. collapsed. It is expanded
                    // only when remote mode is on.
                    FrameLayout flRemoteAccessBody = new FrameLayout { Height = Application.GetRealHeight(0), Width = LayoutParams.MatchParent };
                    sView.AddChidren(flRemoteAccessBody);

                    FrameLayout rmAccessToAutoSet = new FrameLayout { Height = Application.GetRealHeight(90) };
                    flRemoteAccessBody.AddChidren(rmAccessToAutoSet);
                    Button ChangeToAuto = new Button
                    {
                        Gravity = Gravity.CenterHorizontal,
                        Width = Application.GetRealWidth(300),
                        Height = Application.GetRealHeight(60),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                        TextID = R.MyInternationalizationString.AutomaticSetting,
                        TextAlignment = TextAlignment.CenterHorizontal,
                    };
                    rmAccessToAutoSet.AddChidren(ChangeToAuto);

                    //分组名
                    Button baseINfoRemoteAccessGroupName = new Button
                    {
                        X = baseInfoIDTextView.X,
                        Y = rmAccessToAutoSet.Bottom + Application.GetRealHeight(20),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(49),
                        Width = Application.GetRealWidth(360),
                        TextID = R.MyInternationalizationString.GroupName,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessGroupName);

                    EditText etGroupName = new EditText
                    {
                        X = baseInfoIDTextView.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Y = baseINfoRemoteAccessGroupName.Bottom + Application.GetRealHeight(2),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etGroupName);

                    //工程名
                    Button baseINfoRemoteAccessprojectName = new Button
                    {
                        X = baseINfoRemoteAccessGroupName.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(40),
                        Width = Application.GetRealWidth(360),
                        TextID = R.MyInternationalizationString.ProjectName,
                        Y = etGroupName.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessprojectName);
                    EditText etProjectName = new EditText
                    {
                        X = etGroupName.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Y = baseINfoRemoteAccessprojectName.Bottom + Application.GetRealHeight(2),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etProjectName);


                    //用户名
                    Button baseINfoRemoteAccessUserName = new Button
                    {
                        X = baseINfoRemoteAccessGroupName.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.UserName,
                        Y = etProjectName.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessUserName);

                    EditText etUserName = new EditText
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        Y = baseINfoRemoteAccessUserName.Bottom + Application.GetRealHeight(2),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etUserName);

                    //密码
                    Button baseINfoRemoteAccessPassWord = new Button
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = etUserName.Bottom + Application.GetRealHeight(2),
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.PassWrod,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1,
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessPassWord);
                    EditText etGatewayPassWrod = new EditText
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = baseINfoRemoteAccessPassWord.Bottom + Application.GetRealHeight(2),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        Text = gatewayDevice.Remote_Password,
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etGatewayPassWrod);

                    Button baseINfoRemoteAccessServerIp = new Button
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = etGatewayPassWrod.Bottom + Application.GetRealHeight(2),
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.ServerIP,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessServerIp);
                    EditText etServerIP = new EditText
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = baseINfoRemoteAccessServerIp.Bottom + Application.GetRealHeight(2),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(300),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etServerIP);
                    EditText etServerIPPoint = new EditText
                    {
                        X = etServerIP.Right + 2,
                        Y = etServerIP.Y,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(140) - 2,
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etServerIPPoint);

                    Button baseINfoRemoteAccessAlternativeServerIP = new Button
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = etServerIP.Bottom + Application.GetRealHeight(2),
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(440),
                        TextID = R.MyInternationalizationString.AlternativeServerIP,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(baseINfoRemoteAccessAlternativeServerIP);
                    EditText etAlternativeServerIP = new EditText
                    {
                        X = baseINfoRemoteAccessprojectName.X,
                        Y = baseINfoRemoteAccessAlternativeServerIP.Bottom + Application.GetRealHeight(2),
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(300),
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etAlternativeServerIP);
                    EditText etAlternativeServerIPPoint = new EditText
                    {
                        X = etAlternativeServerIP.Right + 2,
                        Y = etAlternativeServerIP.Y,
                        TextAlignment = TextAlignment.CenterLeft,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(140) - 2,
                        BorderColor = SkinStyle.Current.BorderColor,
                        BorderWidth = 1,
                        Radius = 5,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(etAlternativeServerIPPoint);

                    Button btnGatewaySave = new Button
                    {
                        X = Application.CurrentWidth / 2 - 30,
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(100),
                        BackgroundColor = SkinStyle.Current.ButtonColor,
                        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                        BorderWidth = 1,
                        Radius = 5,
                        BorderColor = SkinStyle.Current.Transparent,
                        TextID = R.MyInternationalizationString.SAVE,
                        Y = etAlternativeServerIP.Bottom + Application.GetRealHeight(20),
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    flRemoteAccessBody.AddChidren(btnGatewaySave);
                    // The full height is computed here, but it is reapplied only when remote
                    // access is turned on.
                    flRemoteAccessBody.Height = (btnGatewaySave.Bottom + Application.GetRealHeight(20));


                    // Two reads on a background task. The remote-access toggle and Save handlers
                    // are attached only when both replies arrive, so if either is null those
                    // buttons do nothing.
                    byte[] gatewayBytes = null;
                    byte[] serverIPBytes = null;
                    Task.Run(() =>
                    {
                        gatewayBytes = Control.ControlBytesSendHasReturn(Command.ReadGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                        serverIPBytes = Control.ControlBytesSendHasReturn(Command.ReadGatewayServerIP, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                        // The mode-info reply is cached under name and subnet ID even when it is
                        // null.
                        FileUtils.WriteFileByBytes("Remote_GatewayBytes_" + gatewayDevice.Name + "_" + gatewayDevice.SubnetID.ToString(), gatewayBytes);
                        if(gatewayBytes!=null && serverIPBytes!=null)
                            Application.RunOnMainThread(() =>
                            {


                                // gatewayBytes layout: 0 mode, 1..20 group, 21..40 project, 41..48
                                // user, 49..56 password. All text is GB2312 and zero-padded, so
                                // trailing NULs are trimmed.
                                int switchModel = gatewayBytes[0];

                                gatewayDevice.Remote_GroupName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 1, 20).Trim('\0');
                                gatewayDevice.Remote_ProjectName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 21, 20).Trim('\0');
                                gatewayDevice.Remote_UserName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 41, 8).Trim('\0');
                                gatewayDevice.Remote_Password = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 49, 8).Trim('\0');
                                FileUtils.SaveEquipmentMessage(gatewayDevice);
                                etGroupName.Text = gatewayDevice.Remote_GroupName;
                                etProjectName.Text = gatewayDevice.Remote_ProjectName;
                                etUserName.Text = gatewayDevice.Remote_UserName;
                                etGatewayPassWrod.Text = gatewayDevice.Remote_Password;



                                btnRemoteAccessCheck.MouseUpEventHandler += (sender, e) =>
                                {

                                    if (!btnRemoteAccessCheck.IsSelected)
                                    {
                                        flRemoteAccessBody.Height = (btnGatewaySave.Bottom + Application.GetRealHeight(20));
                                        btnRemoteAccessCheck.IsSelected = true;
                                        // Byte 0 is changed in place and the whole buffer is
                                        // written back, so every other field keeps the values read
                                        // from the device. Mode 2 means on and 0 means off.
                                        gatewayDevice.RometoMode = gatewayBytes[0] = (byte)2;//开启前置模式
                                        Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three, null);
                                        // Remembers which equipment file holds the remote-mode
                                        // gateway, named "Equipment_{Type}_{SubnetID}_{DeviceID}".
                                        // Turning remote mode off clears it.
                                        UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type.ToString() + "_" + gatewayDevice.SubnetID.ToString() + "_" + gatewayDevice.DeviceID.ToString();
                                        UserConfig.Instance.SaveUserConfig();
                                    }
                                    else
                                    {
                                        flRemoteAccessBody.Height = (Application.GetRealHeight(0));
                                        btnRemoteAccessCheck.IsSelected = false;
                                        gatewayDevice.RometoMode = gatewayBytes[0] = (byte)0;//关闭前置模式
                                        Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three, null);
                                        UserConfig.Instance.RemoteModeFile = "";
                                        UserConfig.Instance.SaveUserConfig();
                                    }
                                    FileUtils.SaveEquipmentMessage(gatewayDevice);
                                };


                                // serverIPBytes layout: 0..3 primary IP, 4..5 primary port
                                // high/low, 6..9 alternate IP, 10..11 alternate port. Example:
                                // bytes 0x27,0x0F give 39*256+15 = 9999.
                                string serverIP = serverIPBytes[0].ToString() + "." + serverIPBytes[1].ToString() + "." + serverIPBytes[2].ToString() + "." + serverIPBytes[3].ToString();
                                string serverIP1Port = (serverIPBytes[4] * 256 + serverIPBytes[5]).ToString();
                                string alternativeServerIP = serverIPBytes[6].ToString() + "." + serverIPBytes[7].ToString() + "." + serverIPBytes[8].ToString() + "." + serverIPBytes[9].ToString();
                                string serverIP2Port = (serverIPBytes[10] * 256 + serverIPBytes[11]).ToString();
                                etServerIP.Text = serverIP;
                                // A port of 0 is shown as 9999, the same value used when entered
                                // text does not parse.
                                etServerIPPoint.Text = serverIP1Port == "0" ? "9999" : serverIP1Port;
                                etAlternativeServerIP.Text = alternativeServerIP;
                                etAlternativeServerIPPoint.Text = serverIP2Port == "0" ? "9999" : serverIP2Port;



                                btnGatewaySave.MouseUpEventHandler += (sender, e) =>
                                {
                                    gatewayDevice.Remote_GroupName = etGroupName.Text.Trim();
                                    gatewayDevice.Remote_ProjectName = etProjectName.Text.Trim();
                                    gatewayDevice.Remote_UserName = etUserName.Text.Trim();
                                    gatewayDevice.Remote_Password = etGatewayPassWrod.Text.Trim();
                                    // The texts are read on the main thread before the task
                                    // starts, since the task must not touch the views.
                                    string[] strServerIP = etServerIP.Text.Split('.');
                                    string serverIP1Point = etServerIPPoint.Text;
                                    string[] strServerIP1 = etAlternativeServerIP.Text.Split('.');
                                    string serverIP2Point = etAlternativeServerIPPoint.Text;
                                    FileUtils.SaveEquipmentMessage(gatewayDevice);


                                    Task.Run(() =>
                                    {
                                        try
                                        {
                                            Application.RunOnMainThread(() => { MainPage.Loading.Start("Sending..."); });

                                            byte[] gatewayGroup = new byte[20];
                                            byte[] gatewayGroupbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                                            Array.Copy(gatewayGroupbytes, 0, gatewayGroup, 0, 20 < gatewayGroupbytes.Length ? 20 : gatewayGroupbytes.Length);


                                            byte[] gatewayProject = new byte[20];
                                            byte[] gatewayProjectbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                                            Array.Copy(gatewayProjectbytes, 0, gatewayProject, 0, 20 < gatewayProjectbytes.Length ? 20 : gatewayProjectbytes.Length);


                                            byte[] gatewayUser = new byte[8];
                                            byte[] gatewayUserbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                                            Array.Copy(gatewayUserbytes, 0, gatewayUser, 0, 8 < gatewayUserbytes.Length ? 8 : gatewayUserbytes.Length);


                                            byte[] gatewayPw = new byte[8];
                                            byte[] gatewayPwbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                                            Array.Copy(gatewayPwbytes, 0, gatewayPw, 0, 8 < gatewayPwbytes.Length ? 8 : gatewayPwbytes.Length);

                                            // The gateway MAC is read fresh for the server
                                            // registration. The first 8 bytes of the reply fill
                                            // the last field.
                                            byte[] gatewayMAC = Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                                            // Server registration payload, 56 bytes: project
                                            // 0..19, group 20..39, user 40..47, MAC 48..55. The
                                            // project comes before the group here, which is the
                                            // reverse of the gatewayBytes order.
                                            byte[] deviceNameBytes = new byte[20 + 20 + 8 + 8];//反向连接协议？字节
                                            Array.Copy(gatewayProject, 0, deviceNameBytes, 0, 20 < gatewayProject.Length ? 20 : gatewayProject.Length);
                                            Array.Copy(gatewayGroup, 0, deviceNameBytes, 20, 20 < gatewayGroup.Length ? 20 : gatewayGroup.Length);
                                            Array.Copy(gatewayUser, 0, deviceNameBytes, 40, 8 < gatewayUser.Length ? 8 : gatewayUser.Length);
                                            Array.Copy(gatewayMAC, 0, deviceNameBytes, 48, 8 < gatewayMAC.Length ? 8 : gatewayMAC.Length);


                                            Control control = new Control();
                                            // Registration goes straight to MainPage.SeviceIP on
                                            // port 9999 with subnet and device ID 251, not through
                                            // the gateway.
                                            control.Send(new Target { IPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(MainPage.SeviceIP), 9999), Command = Command.SendRemoteInfoToServer, SubnetID = 251, DeviceID = 251, AddData = deviceNameBytes }, SendCount.Three, true);//发送群组信息到服务器


                                            byte[] back = control.UsefulBytes;
                                            // A missing reply, or a first byte of 0, counts as
                                            // refusal. It stops before anything is written to the
                                            // gateway.
                                            if (back == null || back[0] == 0x00)
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                                });
                                                return;
                                            }

                                            // The gateway receives the account fields only after
                                            // the server accepted them. Byte 0, the mode, is left
                                            // as it is.
                                            Array.Copy(gatewayGroup, 0, gatewayBytes, 1, 20 < gatewayGroup.Length ? 20 : gatewayGroup.Length);
                                            Array.Copy(gatewayProject, 0, gatewayBytes, 21, 20 < gatewayProject.Length ? 20 : gatewayProject.Length);
                                            Array.Copy(gatewayUser, 0, gatewayBytes, 41, 8 < gatewayUser.Length ? 8 : gatewayUser.Length);
                                            Array.Copy(gatewayPw, 0, gatewayBytes, 49, 8 < gatewayPw.Length ? 8 : gatewayPw.Length);
                                            Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three, null);


                                            // Both addresses need exactly four parts. A part above
                                            // 255 or a non-number makes Convert.ToByte throw,
                                            // which leads to the correct-data alert after the
                                            // account fields were already sent.
                                            if (strServerIP.Length != 4 || strServerIP1.Length != 4 )
                                                throw new Exception();
                                            serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                                            serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                                            serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                                            serverIPBytes[3] = Convert.ToByte(strServerIP[3]);
                                            int serverIP1Point1 = 9999;
                                            // A port that is not a number falls back to 9999. A
                                            // port above 65535 gives a high byte above 255, which
                                            // throws.
                                            if (!int.TryParse(serverIP1Point, out serverIP1Point1))
                                                serverIP1Point1 = 9999;
                                            serverIPBytes[4] = Convert.ToByte(serverIP1Point1 / 256);
                                            serverIPBytes[5] = Convert.ToByte(serverIP1Point1 % 256);
                                            serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                                            serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                                            serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                                            serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                                            int serverIP2Point1 = 9999;
                                            if (!int.TryParse(serverIP2Point, out serverIP2Point1))
                                                serverIP2Point1 = 9999;
                                            serverIPBytes[10] = Convert.ToByte(serverIP2Point1 / 256);
                                            serverIPBytes[11] = Convert.ToByte(serverIP2Point1 % 256);
                                            byte[] bytes1 = Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                                            // A missing reply, or a reply starting with 0xF5, is
                                            // treated as failure.
                                            if (bytes1 == null || bytes1[0] == 0xf5)
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                                });
                                                return;
                                            }
                                            Application.RunOnMainThread(() =>
                                            {
                                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(R.MyInternationalizationString.Confrim)).Show();
                                            });


                                        }
                                        catch
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                            });
                                        }

                                        finally { Application.RunOnMainThread(() => { MainPage.Loading.Hide(); }); }

                                    });
                                };

                                // The initial state follows mode byte 0 read from the device. Any
                                // nonzero mode is shown as on and is normalised to 2 in the buffer
                                // for later writes.
                                if (switchModel != 0)
                                {
                                    flRemoteAccessBody.Height = (btnGatewaySave.Bottom + Application.GetRealHeight(20));
                                    btnRemoteAccessCheck.IsSelected = true;
                                    UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type.ToString() + "_" + gatewayDevice.SubnetID.ToString() + "_" + gatewayDevice.DeviceID.ToString();
                                    UserConfig.Instance.SaveUserConfig();
                                    gatewayBytes[0] = 2;
                                }
                                else
                                {
                                    flRemoteAccessBody.Height = (Application.GetRealHeight(0));
                                    btnRemoteAccessCheck.IsSelected = false;
                                }
                            });
                    });

                    ChangeToAuto.MouseUpEventHandler += (sender, e) =>
                    {
                        Dialog dialogRemoteAuto = new Dialog();

                        FrameLayout dialogFrameLayout = new FrameLayout
                        {
                            Width = Application.GetRealWidth(400),
                            Height = Application.GetRealHeight(370),
                            Gravity = Gravity.CenterHorizontal,
                            Radius = 5,
                            BorderColor = SkinStyle.Current.Transparent,
                            BorderWidth = 0,
                            BackgroundColor = SkinStyle.Current.DialogColor
                        };
                        dialogRemoteAuto.AddChidren(dialogFrameLayout);
                        Button tvDialogNameTip = new Button
                        {
                            Height = Application.GetRealHeight(80),
                            BackgroundColor = SkinStyle.Current.DialogTitle,
                            TextID = R.MyInternationalizationString.RemotePassword,
                            TextColor = SkinStyle.Current.DialogTextColor,
                            TextAlignment = TextAlignment.CenterHorizontal,
                        };
                        dialogFrameLayout.AddChidren(tvDialogNameTip);

                        EditText etRemoteAutoPW = new EditText
                        {
                            Gravity = Gravity.CenterHorizontal,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(300),
                            BorderColor = SkinStyle.Current.BorderColor,
                            TextAlignment = TextAlignment.CenterHorizontal,
                            BorderWidth = 1,
                            Radius = 5,
                            TextColor = SkinStyle.Current.TextColor
                        };
                        dialogFrameLayout.AddChidren(etRemoteAutoPW);


                        FrameLayout frame3 = new FrameLayout { Y = Application.GetRealHeight(370 - 80), Height = Application.GetRealHeight(83), BackgroundColor = SkinStyle.Current.LineColor };
                        dialogFrameLayout.AddChidren(frame3);
                        Button tvButtonCancel = new Button
                        {
                            Width = Application.GetRealWidth(200),
                            BackgroundColor = SkinStyle.Current.DialogTitle,
                            TextID = R.MyInternationalizationString.cancel,
                            TextAlignment = TextAlignment.CenterHorizontal
                        };
                        frame3.AddChidren(tvButtonCancel);
                        tvButtonCancel.MouseUpEventHandler += (sender1, e1) =>
                        {

                            dialogRemoteAuto.Close();
                        };
                        Button tvButtonOK = new Button
                        {
                            X = tvButtonCancel.Right + 1,
                            Width = Application.GetRealWidth(200),
                            BackgroundColor = SkinStyle.Current.DialogTitle,
                            TextID =
                            R.MyInternationalizationString.Confrim,
                            TextAlignment = TextAlignment.CenterHorizontal
                        };
                        frame3.AddChidren(tvButtonOK);
                        tvButtonOK.MouseUpEventHandler += (sender1, e1) =>
                        {
                            // The password must be at least 6 characters. Only its first 8 GB2312
                            // bytes reach the server and the gateway.
                            if (etRemoteAutoPW.Text.Trim().Length < 6)
                            {
                                new Tip { MaxWidth = 250, Text = Language.StringByID(R.MyInternationalizationString.PasswordLenghtTip), Direction = AMPopTipDirection.DirectionTop, CloseTime = 3 }.Show(etRemoteAutoPW);
                                return;
                            }

                            // Automatic setup fills the group and project from the current region
                            // name and uses user "Admin", overwriting anything typed in those
                            // fields.
                            gatewayDevice.Remote_GroupName = etGroupName.Text = UserConfig.Instance.CurrentRegion.Name;
                            gatewayDevice.Remote_ProjectName = etProjectName.Text = UserConfig.Instance.CurrentRegion.Name;
                            gatewayDevice.Remote_UserName = etUserName.Text = "Admin";
                            gatewayDevice.Remote_Password = etGatewayPassWrod.Text = etRemoteAutoPW.Text.Trim();
                            // Both primary and alternate server are set to MainPage.SeviceIP, with
                            // port 9999.
                            string[] strServerIP = MainPage.SeviceIP.Split('.');
                            string[] strServerIP1 = MainPage.SeviceIP.Split('.');

                            etServerIP.Text = etAlternativeServerIP.Text = MainPage.SeviceIP;
                            etServerIPPoint.Text = etAlternativeServerIPPoint.Text = "9999";

                            Task.Run(() =>
                            {
                                try
                                {
                                    Application.RunOnMainThread(() => { MainPage.Loading.Start("Sending..."); });

                                    byte[] gatewayGroup = new byte[20];
                                    byte[] gatewayGroupbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                                    Array.Copy(gatewayGroupbytes, 0, gatewayGroup, 0, 20 < gatewayGroupbytes.Length ? 20 : gatewayGroupbytes.Length);

                                    byte[] gatewayProject = new byte[20];
                                    byte[] gatewayProjectbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                                    Array.Copy(gatewayProjectbytes, 0, gatewayProject, 0, 20 < gatewayProjectbytes.Length ? 20 : gatewayProjectbytes.Length);

                                    byte[] gatewayUser = new byte[8];
                                    byte[] gatewayUserbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                                    Array.Copy(gatewayUserbytes, 0, gatewayUser, 0, 8 < gatewayUserbytes.Length ? 8 : gatewayUserbytes.Length);

                                    byte[] gatewayPw = new byte[8];
                                    byte[] gatewayPwbytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                                    Array.Copy(gatewayPwbytes, 0, gatewayPw, 0, 8 < gatewayPwbytes.Length ? 8 : gatewayPwbytes.Length);

                                    byte[] gatewayMAC = Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                                    byte[] deviceNameBytes = new byte[20 + 20 + 8 + 8];//反向连接协议？字节
                                    Array.Copy(gatewayProject, 0, deviceNameBytes, 0, 20 < gatewayProject.Length ? 20 : gatewayProject.Length);
                                    Array.Copy(gatewayGroup, 0, deviceNameBytes, 20, 20 < gatewayGroup.Length ? 20 : gatewayGroup.Length);
                                    Array.Copy(gatewayUser, 0, deviceNameBytes, 40, 8 < gatewayUser.Length ? 8 : gatewayUser.Length);
                                    Array.Copy(gatewayMAC, 0, deviceNameBytes, 48, 8 < gatewayMAC.Length ? 8 : gatewayMAC.Length);


                                    Control control = new Control();
                                    control.Send(new Target { IPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(MainPage.SeviceIP), 9999), Command = Command.SendRemoteInfoToServer, SubnetID = 251, DeviceID = 251, AddData = deviceNameBytes }, SendCount.Three, true);//发送群组信息到服务器


                                    byte[] back = control.UsefulBytes;
                                    if (back == null || back[0] == 0x00)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        });
                                        return;
                                    }

                                    Array.Copy(gatewayGroup, 0, gatewayBytes, 1, 20 < gatewayGroup.Length ? 20 : gatewayGroup.Length);
                                    Array.Copy(gatewayProject, 0, gatewayBytes, 21, 20 < gatewayProject.Length ? 20 : gatewayProject.Length);
                                    Array.Copy(gatewayUser, 0, gatewayBytes, 41, 8 < gatewayUser.Length ? 8 : gatewayUser.Length);
                                    Array.Copy(gatewayPw, 0, gatewayBytes, 49, 8 < gatewayPw.Length ? 8 : gatewayPw.Length);
                                    Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three, null);


                                    if (strServerIP.Length != 4 || strServerIP1.Length != 4)
                                        throw new Exception();
                                    serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                                    serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                                    serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                                    serverIPBytes[3] = Convert.ToByte(strServerIP[3]);
                                    int serverIP1Point = 9999;

                                    serverIPBytes[4] = Convert.ToByte(serverIP1Point / 256);
                                    serverIPBytes[5] = Convert.ToByte(serverIP1Point % 256);
                                    serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                                    serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                                    serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                                    serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                                    int serverIP2Point = 9999;

                                    serverIPBytes[10] = Convert.ToByte(serverIP2Point / 256);
                                    serverIPBytes[11] = Convert.ToByte(serverIP2Point % 256);
                                    byte[] bytes1 = Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                                    if (bytes1 == null || bytes1[0] == 0xf5)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        });
                                        return;
                                    }
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(R.MyInternationalizationString.Confrim)).Show();
                                        // In automatic mode the equipment file is saved only after
                                        // both the server and the gateway accepted, and then the
                                        // dialog closes.
                                        FileUtils.SaveEquipmentMessage(gatewayDevice);
                                        dialogRemoteAuto.Close();
                                    });


                                }
                                catch
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                    });
                                }

                                finally { Application.RunOnMainThread(() => { MainPage.Loading.Hide(); }); }

                            });
                        };

                        dialogRemoteAuto.Show();
                    };

                    gatewayInfoSwitch.MouseUpEventHandler += (sender, e) =>
                    {

                        gatewayInfoSwitch.IsSelected = !gatewayInfoSwitch.IsSelected;
                        if (gatewayInfoSwitch.IsSelected)
                        {
                            // Expands the scroll view to the bottom of the remote-access section,
                            // or collapses it to 0.
                            sView.Height = flRemoteAccessBody.Bottom - frameLayoutGatewayID.X;
                        }
                        else
                        {
                            sView.Height = 0;
                        }
                    };






                    RowLayout frame7 = new RowLayout
                    {
                        Height = Application.GetRealHeight(100),
                        Width = LayoutParams.MatchParent,
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    sView.AddChidren(frame7);
                    Button gatewayMappingAddView = new Button
                    {
                        X = Application.GetRealWidth(17),
                        Height = Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(55),
                        UnSelectedImagePath = "Item/+.png",
                        SelectedImagePath = "Item/+Selected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    frame7.AddChidren(gatewayMappingAddView);
                    Button gatewayMappingTextView = new Button
                    {
                        X = buttonBaseInfoBack.Right,
                        Height = Application.GetRealHeight(41),
                        Width = Application.GetRealWidth(400),
                        TextID = R.MyInternationalizationString.GatewayList,
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterLeft,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    frame7.AddChidren(gatewayMappingTextView);


                    var helpMapping = new Button
                    {
                        Height = Application.GetMinRealAverage(100),
                        Width = Application.GetMinRealAverage(76),
                        UnSelectedImagePath = "Item/Help.png",
                        SelectedImagePath = "Item/HelpSelected.png",
                        Gravity = Gravity.CenterVertical
                    };
                    helpMapping.X = tipView.X;
                    helpMapping.MouseUpEventHandler += (sender, e) =>
                    {
                        new Tip { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.DistributionMACHelp), Direction = AMPopTipDirection.DirectionTop, CloseTime = 4 }.Show(sender as View);
                    };
                    frame7.AddChidren(helpMapping);

                    FrameLayout frameLayout4GatewayMapping4 = new FrameLayout
                    {
                        Height = Application.GetRealHeight(60),
                        Width = LayoutParams.MatchParent
                    };
                    // The same handler serves the plus icon and the title text. It fills the row
                    // below with the gateways mapped to this MAC, aligned to the help icon.
                    Action<object, MouseEventArgs> addButtonClik = (sender, e) =>
                    {
                        SystemWirelessGateway.UpdataGatewayList(helpMapping.X, frameLayout4GatewayMapping4, gatewayDevice.MAC);
                    };
                    gatewayMappingAddView.MouseUpEventHandler += new EventHandler<MouseEventArgs>(addButtonClik);
                    gatewayMappingTextView.MouseUpEventHandler += new EventHandler<MouseEventArgs>(addButtonClik);
                    sView.AddChidren(frameLayout4GatewayMapping4);

                    // Fixed at Y 844 under the 844-high scroll view, so the Refresh bar stays
                    // visible.
                    FrameLayout frameLayout = new FrameLayout { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(844) };
                    AddChidren(frameLayout);
                    Button baseInfoReturn = new Button
                    {
                        Width = LayoutParams.MatchParent,
                        Height = LayoutParams.MatchParent,
                        TextID = R.MyInternationalizationString.ReFresh,
                        TextAlignment = TextAlignment.CenterHorizontal,
                        TextColor = SkinStyle.Current.TextColor1,
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    frameLayout.AddChidren(baseInfoReturn);
                    Button baseLine4 = new Button { Height = 1, BackgroundColor = SkinStyle.Current.White20Transparent };
                    frameLayout.AddChidren(baseLine4);
                    baseInfoReturn.MouseUpEventHandler += (sender, e) =>
                      {
                          MainPage.Loading.Start();
                          Task.Run(() =>
                          {


                              // Refresh empties the shared gateway list and re-reads the gateway
                              // into the cache. It then redraws from the saved file, not from the
                              // reply; with no saved data the screen stays as it is.
                              CommonPage.GateWayList.Clear();
                              CommonPage.RandomHigh = (byte)new Random().Next(255);
                              CommonPage.RandomLow = (byte)new Random().Next(255);
                              gatewayInfo = Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                              string refreshString = FileUtils.ReadEquipmentMessage(gatewayDevice);
                              var gatewayDevice1 = Newtonsoft.Json.JsonConvert.DeserializeObject<RCU>(refreshString);
                              if (gatewayDevice1 != null)
                              {
                                  Application.RunOnMainThread(() =>
                                  {
                                      ShowRCU(gatewayDevice1);
                                  });
                              }


                          });
                      };


                });
            });



        }

        /// <summary>
        /// Forwards to SystemWirelessGateway with the same subnet and device IDs.
        /// </summary>
        private static void ShowAssignedAddressDialog(byte subnetID, byte deviceID)
        {
            SystemWirelessGateway.ShowAssignedAddressDialog(subnetID, deviceID);
        }
    }
}
