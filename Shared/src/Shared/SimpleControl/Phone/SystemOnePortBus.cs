using Shared;
using Shared.IO;
using Shared.SimpleControl.R;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary> One port BS | 一号网关 </summary>
    public class SystemOnePortBus : FrameLayout
    {

        public override void RemoveFromParent()
        {
            // Clears the shared current-gateway MAC and IP when the page closes, so other views do
            // not act on this gateway.
            SystemMiddle.curGatewayMAC = ""; SystemMiddle.curGatewayIP = "";
            base.RemoveFromParent();
        }

        /// <summary>
        /// Reads the gateway's full setting block, changes the fields, and writes the block back.
        /// The model must hold a valid dotted IP, router and mask.
        /// </summary>
        void UpdateBaseInfo(OnePortBus gateway)
        {
            // The network work runs off the UI thread. The loading indicator and alerts are posted
            // back to the main thread.
            Task.Run(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start("Sending...");
                });
                // The two random bytes are the ones picked when the page was shown, so they travel
                // with this read as they did with the first one.
                byte[] controlResults = Shared.Control.ControlBytesSendHasReturn(Command.ReadGateway, gateway.SubnetID, gateway.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                // A null reply means the gateway did not answer. The send step is skipped and
                // nothing is saved.
                if (controlResults == null)
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                }
                else
                {
                    // The first two bytes of the read reply are dropped. The rest is sent back
                    // with only name, IP, router, mask and DHCP changed, so every other setting
                    // keeps the value the gateway reported.
                    byte[] bytes = new byte[controlResults.Length - 2];
                    Array.Copy(controlResults, 2, bytes, 0, controlResults.Length - 2);

                    // The name is GB2312-encoded into a fixed 20-byte field. A longer name is cut
                    // to 20 bytes, and a shorter one is zero-padded, which clears any old tail.
                    byte[] gatewayNameBytes = new byte[20];
                    byte[] gatewayNameBtytes1 = CommonPage.MyEncodingGB2312.GetBytes(gateway.Name);
                    Array.Copy(gatewayNameBtytes1, 0, gatewayNameBytes, 0, gatewayNameBtytes1.Length > 20 ? 20 : gatewayNameBtytes1.Length);
                    // The name goes at offset 11, 20 bytes, right before the IP address at 31.
                    Array.Copy(gatewayNameBytes, 0, bytes, 11, gatewayNameBytes.Length > 20 ? 20 : gatewayNameBytes.Length);

                    try
                    {
                        string[] ips = gateway.IPAddress.Split('.');
                        for (int i = 0; i < ips.Length; i++)
                        {
                            // The IP goes at 31–34, the router at 35–38, the mask at 45–48 and the
                            // DHCP flag at 49. byte.Parse throws on bad or out-of-range parts, and
                            // the catch below shows an alert and stops before anything is sent.
                            bytes[31 + i] = byte.Parse(ips[i]);
                        }
                        string[] ips1 = gateway.RouteIPAddress.Split('.');
                        for (int i = 0; i < ips1.Length; i++)
                        {
                            bytes[35 + i] = byte.Parse(ips1[i]);
                        }
                        string[] ips2 = gateway.SubnetMask.Split('.');
                        for (int i = 0; i < ips2.Length; i++)
                        {
                            bytes[45 + i] = byte.Parse(ips2[i]);
                        }
                    }
                    catch
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                        return;
                    }
                    bytes[49] = gateway.DHCP ? (byte)1 : (byte)0;
                    byte[] controlResult = Shared.Control.ControlBytesSendHasReturn(Command.SetGateway, gateway.SubnetID, gateway.DeviceID, bytes);
                    if (controlResult == null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // The local copy is saved only after the gateway acknowledges, so the
                            // file never gets ahead of the device.
                            FileUtils.SaveEquipmentMessage(gateway, "");
                            MainPage.Loading.Hide();
                        });

                    }
                }
            });
        }
        /// <summary>
        /// Builds the settings page for one gateway. It is shown only after that gateway answers a
        /// read, and it is rebuilt by Refresh.
        /// </summary>
        public void ShowOnePortBus(OnePortBus gatewayDevice)
        {
            RemoveAll();
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            // The IP is stored before the read so that lookups of this gateway's children go
            // through its address.
            CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;
            // New random bytes are picked for each visit, and every read on this page uses them.
            CommonPage.RandomHigh = (byte)(new Random().Next(255));
            CommonPage.RandomLow = (byte)(new Random().Next(255));

            Task.Run(() =>
            {
                byte[] gatewayInfo = Shared.Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                    // A null reply means the gateway is offline. Only the alert is shown, and no
                    // controls are built.
                    if (gatewayInfo == null)
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                    }
                    else
                    {
                        //Edit
                        Button editor;

                        EditText textButton;
                        EditText etGatewayID;
                        Button gatewayIDEdit;

                        Button btnDHCPCheck;
                        EditText etIPAddresses;
                        EditText etSubnetMask;
                        EditText etRoutingIP;
                        Button btnDHCPSave;
                        
                        byte[] gatewayBytes = null;
                        byte[] serverIPBytes = null;

                        EditText etGroupName;
                        EditText etProjectName;
                        EditText etUserName;
                        EditText etGatewayPassWrod;
                        Button btnRemoteAccessCheck;

                        FrameLayout flRemoteAccessBody;

                        Button btnGatewaySave;

                        EditText etServerIP;
                        EditText etServerIPPoint;
                        EditText etAlternativeServerIP;
                        EditText etAlternativeServerIPPoint;

                        //Gateway Mapping
                        Button btnGatewayMappingHelp;
                        FrameLayout flGatewayMapping4;
                        // The page is built from the locally saved copy, not from the reply just
                        // read. After this, gatewayDevice points to that copy, and the handlers
                        // below all capture it.
                        OnePortBus GatewayOnePortBus = Newtonsoft.Json.JsonConvert.DeserializeObject<OnePortBus>(FileUtils.ReadEquipmentMessage(gatewayDevice));
                        gatewayDevice = GatewayOnePortBus;
                        // The current gateway MAC and IP are shared through SystemMiddle.
                        // RemoveFromParent and Back clear them again.
                        SystemMiddle.curGatewayMAC = gatewayDevice.MAC;
                        SystemMiddle.curGatewayIP = gatewayDevice.IPAddress;
                        VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
                        verticalScrolViewLayout.Height = Application.GetRealHeight(844);
                        AddChidren(verticalScrolViewLayout);

                        RowLayout rowLayout0 = new RowLayout();
                        rowLayout0.Height = Application.GetRealHeight(100);
                        rowLayout0.Width = LayoutParams.MatchParent;
                        rowLayout0.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout0);

                        Button btnBack = new Button();
                        btnBack.Height = Application.GetRealHeight(90);
                        btnBack.Width = Application.GetRealWidth(85);
                        
                        btnBack.UnSelectedImagePath = "Item/Back.png";
                        btnBack.SelectedImagePath = "Item/BackSelected.png";
                        btnBack.Gravity = Gravity.CenterVertical;
                        btnBack.MouseUpEventHandler += delegate
                        {
                            // Back moves the page index down by one and then rebuilds the gateway
                            // list view.
                            PageLayout pageLayout = (this.Parent as PageLayout);
                            pageLayout.PageIndex--;
                            SystemMiddle.curGatewayMAC = "";
                            new SystemMiddle().ShowGateWayView();
                        };
                        rowLayout0.AddChidren(btnBack);
                       
                        string text = gatewayDevice.Name.ToString();

                        textButton = new EditText()
                        {
                            X = Application.GetRealWidth(11) + btnBack.Right,
                            Height = Application.GetRealHeight(50),
                            Width = Application.GetRealWidth(370),
                            Text = text,
                            Gravity = Gravity.CenterVertical,
                            Enable = false,
                            BackgroundColor = SkinStyle.Current.Transparent,
                            SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout0.AddChidren(textButton);

                        editor = new Button()
                        {
                            X = Application.GetRealWidth(540),
                            Height = Application.GetRealHeight(90),
                            Width = Application.GetRealWidth(70),

                            UnSelectedImagePath = "Item/Editor.png",
                            SelectedImagePath = "Item/EditorSelected.png",
                            Gravity = Gravity.CenterVertical
                        };
                        rowLayout0.AddChidren(editor);

                        editor.MouseUpEventHandler += delegate
                        {
                            //ControlButton
                            if (editor.IsSelected)
                            {
                                MainPage.Loading.Start();
                                // Only the trimmed text is sent as the new name. It is stored in
                                // GB2312 in a 20-byte field.
                                gatewayDevice.Name = textButton.Text.Trim();
                                UpdateBaseInfo(gatewayDevice);

                                editor.IsSelected = false;
                                textButton.Enable = false;
                                textButton.IsSelected = false;
                                MainPage.Loading.Hide();
                                Utlis.WriteLine("SystemOnePortBus Reamek Update");
                            }
                            else
                            {
                                // The first tap opens the name field for editing, and the second
                                // tap sends the change.
                                textButton.Enable = textButton.IsSelected = editor.IsSelected = true;
                            }
                        };

                        //网关ID
                        RowLayout rowLayout1 = new RowLayout();
                        rowLayout1.Height = Application.GetRealHeight(98);
                        rowLayout1.Width = LayoutParams.MatchParent;
                        rowLayout1.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout1);

                        Button btnWulian = new Button();
                        btnWulian.X = Application.GetRealWidth(15);
                        btnWulian.Height = Application.GetRealHeight(66);
                        btnWulian.Width = Application.GetRealWidth(66);
                        btnWulian.UnSelectedImagePath = "Item/OnePort.png";
                        btnWulian.SelectedImagePath = "Item/OnePortSelected.png";
                        btnWulian.Gravity = Gravity.CenterVertical;
                        rowLayout1.AddChidren(btnWulian);


                        Button gatewayIDButton = new Button()
                        {
                            X = btnBack.Right,
                            Height = Application.GetRealHeight(41),
                            Width = Application.GetRealWidth(150),
                            TextID = MyInternationalizationString.GatewayID,
                            Gravity = Gravity.CenterVertical,
                            TextAlignment = TextAlignment.CenterLeft,
                            TextColor = SkinStyle.Current.TextColor1,
                        };

                        rowLayout1.AddChidren(gatewayIDButton);

                        etGatewayID = new EditText()
                        {
                            Height = Application.GetRealHeight(52),
                            Width = Application.GetRealWidth(62),                            
                            X = gatewayIDButton.Right,
                            Gravity = Gravity.CenterVertical,
                            TextAlignment = TextAlignment.Center,
                            Text = gatewayDevice.SubnetID.ToString(),
                            SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                            BackgroundColor = SkinStyle.Current.Transparent,
                            Enable = false,
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout1.AddChidren(etGatewayID);

                        gatewayIDEdit = new Button()
                        {
                            Height = Application.GetRealHeight(90),
                            Width = Application.GetRealWidth(70),

                            UnSelectedImagePath = "Item/Editor.png",
                            SelectedImagePath = "Item/EditorSelected.png",
                            Gravity = Gravity.CenterVertical
                        };
                        // Placed against the right edge of the header row, at the same width.
                        gatewayIDEdit.X = rowLayout0.Width - gatewayIDEdit.Width - Application.GetRealWidth(30);
                        gatewayIDEdit.MouseUpEventHandler += delegate
                        {
                            //ControlButton
                            string[] MAC = gatewayDevice.MAC.Split('.');
                            if (etGatewayID.Enable)
                            {
                                //Update
                                gatewayIDEdit.IsSelected = etGatewayID.Enable = etGatewayID.IsSelected = false;
                                byte[] sendData = new byte[10];
                                for (int i = 0; i < MAC.Length; i++)
                                {
                                    // The MAC text is split on '.' and each part read as hex into
                                    // bytes 0–7. The new subnet ID goes into byte 8.
                                    sendData[i] = Convert.ToByte(MAC[i], 16);
                                }
                                try
                                {
                                    // Convert.ToByte throws for values outside 0–255 and for
                                    // non-numbers. The catch shows an alert and returns before
                                    // anything is sent.
                                    sendData[8] = Convert.ToByte(Convert.ToInt32(etGatewayID.Text.Trim()));
                                    if ((int)sendData[8] < 0 || (int)sendData[8] > 255)
                                        throw new Exception();
                                }
                                catch
                                {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    return;
                                }
                                
                                // The command goes to the gateway's old address, because the model
                                // is updated to the new ID only afterwards.
                                Control.ControlBytesSend(Command.SetDeviceSubnetID, gatewayDevice.SubnetID, gatewayDevice.DeviceID, sendData, SendCount.Three);
                                var GatewayList = FileUtils.ReadFiles(true);
                                foreach (var item in GatewayList)
                                {
                                    if (item.Contains("Equipment_"))
                                    {
                                        // Cached equipment files whose names contain either the
                                        // new or the old subnet ID between underscores are
                                        // deleted. Those caches are keyed on an address that has
                                        // now changed.
                                        if (item.Contains("_" + sendData[8].ToString() + "_") || item.Contains("_" + gatewayDevice.SubnetID.ToString() + "_"))
                                        {
                                            FileUtils.DeleteFile(item);
                                        }
                                    }
                                }
                                // The new ID is stored before UpdateBaseInfo runs, so that the
                                // read/write goes to the gateway at its new address. It is saved
                                // under the new ID at once: its old file is gone, and
                                // UpdateBaseInfo saves only when the gateway answers.
                                gatewayDevice.SubnetID = sendData[8];
                                FileUtils.SaveEquipmentMessage(gatewayDevice);
                                UpdateBaseInfo(gatewayDevice);
                            }
                            else
                            {
                                gatewayIDEdit.IsSelected = etGatewayID.IsSelected = etGatewayID.Enable = true;
                            }
                        };
                        rowLayout1.AddChidren(gatewayIDEdit);

                        //网络参数 //Network parameters
                        RowLayout rowLayout2 = new RowLayout();
                        rowLayout2.Height = Application.GetRealHeight(98);
                        rowLayout2.Width = LayoutParams.MatchParent;
                        rowLayout2.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout2);

                        Button btnWangLuoCanShu = new Button();
                        btnWangLuoCanShu.X = Application.GetRealWidth(15);
                        btnWangLuoCanShu.Height = Application.GetRealHeight(66);
                        btnWangLuoCanShu.Width = Application.GetRealWidth(66);
                        btnWangLuoCanShu.UnSelectedImagePath = "Item/NetParameter.png";
                        btnWangLuoCanShu.SelectedImagePath = "Item/NetParameterSelected.png";
                        btnWangLuoCanShu.Gravity = Gravity.CenterVertical;

                        //Help
                        Button btnHepl2 = new Button();
                        btnHepl2.Height = Application.GetMinRealAverage(100);
                        btnHepl2.Width = Application.GetMinRealAverage(76);

                        rowLayout2.AddChidren(btnWangLuoCanShu);

                        Button btnCanShu = new Button();
                        btnCanShu.X = btnBack.Right;
                        btnCanShu.Height = Application.GetRealHeight(41);
                        btnCanShu.Width = Application.GetRealWidth(300);
                        btnCanShu.TextID = MyInternationalizationString.NetwordParameters;
                        btnCanShu.Gravity = Gravity.CenterVertical;
                        btnCanShu.TextAlignment = TextAlignment.CenterLeft;
                        btnCanShu.TextColor = SkinStyle.Current.TextColor1;
                        rowLayout2.AddChidren(btnCanShu);


                        btnHepl2.UnSelectedImagePath = "Item/Help.png";
                        btnHepl2.SelectedImagePath = "Item/HelpSelected.png";
                        btnHepl2.Gravity = Gravity.CenterVertical;
                        btnHepl2.X = rowLayout0.Width - btnHepl2.Width - Application.GetRealWidth(30);
                        btnHepl2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            Tip tip = new Tip();
                            tip.MaxWidth = 150;
                            tip.Text = Language.StringByID(MyInternationalizationString.HelpNetWork);
                            tip.Direction = AMPopTipDirection.Left;
                            tip.CloseTime = 4;
                            tip.Show(sender as View);
                        };

                        rowLayout2.AddChidren(btnHepl2);

                        RowLayout rowLayout3 = new RowLayout();
                        rowLayout3.Height = Application.GetRealHeight(798);
                        rowLayout3.Width = LayoutParams.MatchParent;
                        verticalScrolViewLayout.AddChidren(rowLayout3);

                        Button btnDHCP1 = new Button()
                        {
                            X = Application.GetRealWidth(100),
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(60),
                            Width = Application.GetRealWidth(360),
                            Text = "DHCP:",
                            Y = Application.GetRealHeight(20),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(btnDHCP1);

                        //Row3.1
                        btnDHCPCheck = new Button();
                        btnDHCPCheck.X = Application.GetRealWidth(464);
                        btnDHCPCheck.Height = Application.GetMinRealAverage(98);
                        btnDHCPCheck.Width = Application.GetMinRealAverage(76);

                        btnDHCPCheck.UnSelectedImagePath = "Item/Check.png";
                        btnDHCPCheck.SelectedImagePath = "Item/CheckSelected.png";
                        btnDHCPCheck.IsSelected = gatewayDevice.DHCP;
                        btnDHCPCheck.TextColor = SkinStyle.Current.TextColor1;
                        rowLayout3.AddChidren(btnDHCPCheck);

                        Button btnIP1 = new Button()
                        {
                            X = Application.GetRealWidth(100),
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(239),
                            TextID = MyInternationalizationString.IPAddresses,
                            Y = btnDHCP1.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(btnIP1);

                        etIPAddresses = new EditText()
                        {
                            X = btnDHCP1.X,
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(440),
                            Text = " " + gatewayDevice.IPAddress,
                            Y = btnIP1.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                            BorderColor = SkinStyle.Current.BorderColor,
                            BorderWidth = 1u,
                            Radius = 5u,
                        };

                        rowLayout3.AddChidren(etIPAddresses);
                        CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;

                        Button btnSubnetMask = new Button()
                        {
                            X = btnDHCP1.X,
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(440),
                            TextID = MyInternationalizationString.SubnetMask,
                            Y = etIPAddresses.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(btnSubnetMask);

                        etSubnetMask = new EditText()
                        {
                            X = btnDHCP1.X,
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(440),
                            Text = " " + gatewayDevice.SubnetMask,
                            BorderColor = SkinStyle.Current.BorderColor,
                            BorderWidth = 1u,
                            Radius = 5u,

                            Y = btnSubnetMask.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(etSubnetMask);

                        //Row3.3
                        Button btnRoutIP1 = new Button()
                        {
                            X = btnDHCP1.X,
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(440),
                            TextID = MyInternationalizationString.RoutingIP,
                            Y = etSubnetMask.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(btnRoutIP1);

                        etRoutingIP = new EditText()
                        {
                            X = btnDHCP1.X,
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(440),
                            Text = " " + gatewayDevice.RouteIPAddress,
                            BorderColor = SkinStyle.Current.BorderColor,
                            BorderWidth = 1u,
                            Radius = 5u,
                            Y = btnRoutIP1.Bottom + Application.GetRealHeight(2),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(etRoutingIP);


                        btnDHCPSave = new Button()
                        {
                            X = Application.CurrentWidth / 2 - 30,
                            Height = Application.GetRealHeight(55),
                            Width = Application.GetRealWidth(100),

                            BackgroundColor = SkinStyle.Current.ButtonColor,
                            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                            BorderWidth = 1u,
                            Radius = 5u,
                            BorderColor = SkinStyle.Current.Transparent,
                            TextID = MyInternationalizationString.SAVE,
                            Y = etRoutingIP.Bottom + Application.GetRealHeight(10),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        rowLayout3.AddChidren(btnDHCPSave);
                        // The row height is sized to end 20 units below Save.
                        rowLayout3.Height = btnDHCPSave.Bottom + Application.GetRealHeight(20);

                        btnDHCPCheck.MouseUpEventHandler += delegate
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
                            // Toggling the check box sends the change right away. It does not wait
                            // for Save, and the IP fields are not reread; the values saved in the
                            // model are sent.
                            gatewayDevice.DHCP = btnDHCPCheck.IsSelected;

                            //Save
                            try
                            {
                                // IP update buffer, 21 bytes: IP 0–3, router 4–7, MAC-derived
                                // bytes 8–13, two fixed bytes at 14–15, mask 16–19, DHCP flag 20.
                                byte[] ipBytes = new byte[21];
                                ipBytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                                IPAddress ip;
                                // IPAddress.TryParse accepts more forms than dotted quads, so
                                // four decimal parts are required as well; anything else ends in
                                // the catch alert.
                                if (IPAddress.TryParse(gatewayDevice.IPAddress, out ip) && gatewayDevice.IPAddress.Split('.').Length == 4)
                                {
                                    string[] ips1 = gatewayDevice.IPAddress.Split('.');
                                    for (int i = 0; i < ips1.Length; i++)
                                    {
                                        ipBytes[i] = byte.Parse(ips1[i]);
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }

                                if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out ip) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                                {
                                    string[] ips2 = gatewayDevice.RouteIPAddress.Split('.');
                                    for (int i = 0; i < ips2.Length; i++)
                                    {
                                        ipBytes[i + 4] = byte.Parse(ips2[i]);
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }

                                // IPMAC must have at least six '.'-separated parts. For the first
                                // three, the character code of the first character is used. The
                                // last three are parsed as decimal.
                                string[] mac = gatewayDevice.IPMAC.Split('.');
                                ipBytes[8] = (byte)mac[0].ToCharArray()[0];
                                ipBytes[9] = (byte)mac[1].ToCharArray()[0];
                                ipBytes[10] = (byte)mac[2].ToCharArray()[0];
                                ipBytes[11] = byte.Parse(mac[3]);
                                ipBytes[12] = byte.Parse(mac[4]);
                                ipBytes[13] = byte.Parse(mac[5]);

                                string[] ips3 = gatewayDevice.SubnetMask.Split('.');
                                ipBytes[14] = 0x17;
                                ipBytes[15] = 0x70;

                                for (int i = 0; i < ips3.Length; i++)
                                {
                                    ipBytes[i + 16] = byte.Parse(ips3[i]);
                                }

                                // The model is saved locally only if the gateway replies. With no
                                // reply, no alert is shown and the toggled model state is not
                                // written.
                                Task.Run(() =>
                                {
                                    if (Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, ipBytes) != null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            FileUtils.SaveEquipmentMessage(gatewayDevice, "");
                                        });
                                    }
                                });
                            }
                            catch
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Confrim)).Show();
                            }
                        };

                        btnDHCPSave.MouseUpEventHandler += delegate
                        {
                            // The field text is trimmed, which removes the leading space added for
                            // display.
                            gatewayDevice.IPAddress = etIPAddresses.Text.Trim();
                            gatewayDevice.SubnetMask = etSubnetMask.Text.Trim();
                            gatewayDevice.RouteIPAddress = etRoutingIP.Text.Trim();
                            gatewayDevice.DHCP = btnDHCPCheck.IsSelected;

                            try
                            {
                                // Same 21-byte layout as the DHCP toggle handler. The two must be
                                // changed together.
                                byte[] ipBytes = new byte[21];
                                ipBytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                                IPAddress ip;
                                if (IPAddress.TryParse(gatewayDevice.IPAddress, out ip) && gatewayDevice.IPAddress.Split('.').Length == 4)
                                {
                                    string[] ips1 = gatewayDevice.IPAddress.Split('.');
                                    for (int i = 0; i < ips1.Length; i++)
                                    {
                                        ipBytes[i] = byte.Parse(ips1[i]);
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }

                                if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out ip) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                                {
                                    string[] ips2 = gatewayDevice.RouteIPAddress.Split('.');
                                    for (int i = 0; i < ips2.Length; i++)
                                    {
                                        ipBytes[i + 4] = byte.Parse(ips2[i]);
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }
                                string[] mac = gatewayDevice.IPMAC.Split('.');

                                ipBytes[8] = (byte)mac[0].ToCharArray()[0];
                                ipBytes[9] = (byte)mac[1].ToCharArray()[0];
                                ipBytes[10] = (byte)mac[2].ToCharArray()[0];
                                ipBytes[11] = byte.Parse(mac[3]);
                                ipBytes[12] = byte.Parse(mac[4]);
                                ipBytes[13] = byte.Parse(mac[5]);

                                string[] ips3 = gatewayDevice.SubnetMask.Split('.');
                                ipBytes[14] = 0x17;
                                ipBytes[15] = 0x70;

                                for (int i = 0; i < ips3.Length; i++)
                                {
                                    ipBytes[i + 16] = byte.Parse(ips3[i]);
                                }

                                Task.Run(() =>
                                {
                                    if (Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, ipBytes) != null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            FileUtils.SaveEquipmentMessage(gatewayDevice, "");
                                        });
                                    }
                                });
                            }
                            catch
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Confrim)).Show();
                            }
                        };

                        // The initial enable and visibility state is set from the saved DHCP flag.
                        // With DHCP on, the fields are locked and Save is hidden.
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

                        //Row_4
                        RowLayout rowLayout4 = new RowLayout();
                        rowLayout4.Height = Application.GetRealHeight(100);
                        rowLayout4.Width = LayoutParams.MatchParent;
                        rowLayout4.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout4);

                        Button btnDakaiYaoKong1 = new Button();
                        btnDakaiYaoKong1.X = Application.GetRealWidth(15);
                        btnDakaiYaoKong1.Height = Application.GetRealHeight(66);
                        btnDakaiYaoKong1.Width = Application.GetRealWidth(66);

                        btnDakaiYaoKong1.UnSelectedImagePath = "Item/RemoteAccess.png";
                        btnDakaiYaoKong1.SelectedImagePath = "Item/RemoteAccessSelected.png";

                        btnDakaiYaoKong1.Gravity = Gravity.CenterVertical;
                        rowLayout4.AddChidren(btnDakaiYaoKong1);

                        Button btnYaoKong1 = new Button();
                        btnYaoKong1.X = Application.GetRealWidth(11) + btnDakaiYaoKong1.Right;
                        btnYaoKong1.Height = Application.GetRealHeight(41);
                        btnYaoKong1.Width = Application.GetRealWidth(200);
                        btnYaoKong1.TextID = MyInternationalizationString.RemoteAccess;
                        btnYaoKong1.Gravity = Gravity.CenterVertical;
                        btnYaoKong1.TextAlignment = TextAlignment.CenterLeft;
                        btnYaoKong1.TextColor = SkinStyle.Current.TextColor1;
                        rowLayout4.AddChidren(btnYaoKong1);

                        Button btnWangLuoCanShu2 = new Button();
                        btnWangLuoCanShu2.Height = Application.GetMinRealAverage(98);
                        btnWangLuoCanShu2.Width = Application.GetMinRealAverage(76);
                        btnWangLuoCanShu2.UnSelectedImagePath = "Item/Help.png";
                        btnWangLuoCanShu2.SelectedImagePath = "Item/HelpSelected.png";
                        btnWangLuoCanShu2.Gravity = Gravity.CenterVertical;
                        btnWangLuoCanShu2.X = rowLayout4.Width - btnWangLuoCanShu2.Width - Application.GetRealWidth(30);

                        btnWangLuoCanShu2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            Tip tip = new Tip();
                            tip.MaxWidth = 150;
                            tip.Text = Language.StringByID(MyInternationalizationString.HelpRemoteAccess);
                            tip.Direction = AMPopTipDirection.Left;
                            tip.CloseTime = 4;
                            tip.Show(sender as View);
                        };
                        rowLayout4.AddChidren(btnWangLuoCanShu2);

                        btnRemoteAccessCheck = new Button();
                        btnRemoteAccessCheck.Height = Application.GetMinRealAverage(98);
                        btnRemoteAccessCheck.Width = Application.GetMinRealAverage(76);
                        btnRemoteAccessCheck.UnSelectedImagePath = "Item/Check.png";
                        btnRemoteAccessCheck.SelectedImagePath = "Item/CheckSelected.png";
                        btnRemoteAccessCheck.Y = btnWangLuoCanShu2.Y;
                        btnRemoteAccessCheck.X = rowLayout4.Width - btnRemoteAccessCheck.Width - Application.GetRealWidth(100);

                        rowLayout4.AddChidren(btnRemoteAccessCheck);

                        //Row_5

                        flRemoteAccessBody = new FrameLayout();
                        // Starts collapsed at height 0. Only the remote-access toggle or a
                        // non-zero mode read from the gateway expands it.
                        flRemoteAccessBody.Height = Application.GetRealHeight(0);
                        flRemoteAccessBody.Width = LayoutParams.MatchParent;
                        verticalScrolViewLayout.AddChidren(flRemoteAccessBody);

                        FrameLayout flRemoteAccessAuto = new FrameLayout();
                        flRemoteAccessAuto.Height = Application.GetRealHeight(90);
                        flRemoteAccessBody.AddChidren(flRemoteAccessAuto);


                        Button btnRemoteAutoCheck = new Button();

                        btnRemoteAutoCheck.Gravity = Gravity.Center;
                        btnRemoteAutoCheck.Width = Application.GetRealWidth(300);
                        btnRemoteAutoCheck.Height = Application.GetRealHeight(60);
                        btnRemoteAutoCheck.BorderColor = SkinStyle.Current.BorderColor;
                        btnRemoteAutoCheck.BorderWidth = 1u;
                        btnRemoteAutoCheck.Radius = 5u;
                        btnRemoteAutoCheck.TextColor = SkinStyle.Current.TextColor1;
                        btnRemoteAutoCheck.SelectedTextColor = SkinStyle.Current.TextColor1;
                        btnRemoteAutoCheck.TextID = MyInternationalizationString.AutomaticSetting;
                        btnRemoteAutoCheck.TextAlignment = TextAlignment.Center;

                        flRemoteAccessAuto.AddChidren(btnRemoteAutoCheck);

                        Button btnZuMing2 = new Button()
                        {
                            X = gatewayIDButton.X,
                            Y = flRemoteAccessAuto.Bottom + Application.GetRealHeight(20),
                            TextAlignment = TextAlignment.CenterLeft,
                            Height = Application.GetRealHeight(49),
                            Width = Application.GetRealWidth(360),
                            TextID = MyInternationalizationString.GroupName,
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        flRemoteAccessBody.AddChidren(btnZuMing2);

                        etGroupName = new EditText();
                        etGroupName.X = gatewayIDButton.X;
                        etGroupName.TextAlignment = TextAlignment.CenterLeft;
                        etGroupName.Height = Application.GetRealHeight(55);
                        etGroupName.Width = Application.GetRealWidth(440);

                        etGroupName.Y = btnZuMing2.Bottom + Application.GetRealHeight(2);
                        etGroupName.BorderColor = SkinStyle.Current.BorderColor;
                        etGroupName.BorderWidth = 1u;
                        etGroupName.Radius = 5u;
                        etGroupName.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etGroupName);

                        Button btnXiangMen2 = new Button();
                        btnXiangMen2.X = gatewayIDButton.X;
                        btnXiangMen2.TextAlignment = TextAlignment.CenterLeft;
                        btnXiangMen2.Height = Application.GetRealHeight(40);
                        btnXiangMen2.Width = Application.GetRealWidth(360);
                        btnXiangMen2.TextID = MyInternationalizationString.ProjectName;
                        btnXiangMen2.Y = etGroupName.Bottom + Application.GetRealHeight(2);
                        btnXiangMen2.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnXiangMen2);

                        etProjectName = new EditText();
                        etProjectName.X = gatewayIDButton.X;
                        etProjectName.TextAlignment = TextAlignment.CenterLeft;
                        etProjectName.Height = Application.GetRealHeight(55);
                        etProjectName.Width = Application.GetRealWidth(440);
                        etProjectName.Y = btnXiangMen2.Bottom + Application.GetRealHeight(2);

                        etProjectName.BorderColor = SkinStyle.Current.BorderColor;
                        etProjectName.BorderWidth = 1u;
                        etProjectName.Radius = 5u;
                        etProjectName.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etProjectName);

                        Button btnYongHuMing2 = new Button();
                        btnYongHuMing2.X = btnXiangMen2.X;
                        btnYongHuMing2.TextAlignment = TextAlignment.CenterLeft;
                        btnYongHuMing2.Height = Application.GetRealHeight(55);
                        btnYongHuMing2.Width = Application.GetRealWidth(440);
                        btnYongHuMing2.TextID = MyInternationalizationString.UserName;
                        btnYongHuMing2.Y = etProjectName.Bottom + Application.GetRealHeight(2);
                        btnYongHuMing2.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnYongHuMing2);

                        etUserName = new EditText();
                        etUserName.X = btnXiangMen2.X;
                        etUserName.TextAlignment = TextAlignment.CenterLeft;
                        etUserName.Height = Application.GetRealHeight(55);
                        etUserName.Width = Application.GetRealWidth(440);

                        etUserName.BorderColor = SkinStyle.Current.BorderColor;
                        etUserName.BorderWidth = 1u;
                        etUserName.Radius = 5u;

                        etUserName.Y = btnYongHuMing2.Bottom + Application.GetRealHeight(2);
                        etUserName.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etUserName);

                        Button btnMiMa2 = new Button();
                        btnMiMa2.X = btnXiangMen2.X;
                        btnMiMa2.Y = etUserName.Bottom + Application.GetRealHeight(2);
                        btnMiMa2.Height = Application.GetRealHeight(55);
                        btnMiMa2.Width = Application.GetRealWidth(440);
                        btnMiMa2.TextID = MyInternationalizationString.PassWrod;
                        btnMiMa2.TextAlignment = TextAlignment.CenterLeft;
                        btnMiMa2.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnMiMa2);

                        etGatewayPassWrod = new EditText();
                        etGatewayPassWrod.X = btnXiangMen2.X;
                        etGatewayPassWrod.Y = btnMiMa2.Bottom + Application.GetRealHeight(2);
                        etGatewayPassWrod.TextAlignment = TextAlignment.CenterLeft;
                        etGatewayPassWrod.Height = Application.GetRealHeight(55);
                        etGatewayPassWrod.Width = Application.GetRealWidth(440);
                        etGatewayPassWrod.Text = gatewayDevice.Password;
                        etGatewayPassWrod.BorderColor = SkinStyle.Current.BorderColor;
                        etGatewayPassWrod.BorderWidth = 1u;
                        etGatewayPassWrod.Radius = 5u;
                        etGatewayPassWrod.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etGatewayPassWrod);

                        Button btnZhuFuWuQiZhi2 = new Button();
                        btnZhuFuWuQiZhi2.X = btnXiangMen2.X;
                        btnZhuFuWuQiZhi2.Y = etGatewayPassWrod.Bottom + Application.GetRealHeight(2);
                        btnZhuFuWuQiZhi2.Height = Application.GetRealHeight(55);
                        btnZhuFuWuQiZhi2.Width = Application.GetRealWidth(440);
                        btnZhuFuWuQiZhi2.TextID = MyInternationalizationString.ServerIP;
                        btnZhuFuWuQiZhi2.TextAlignment = TextAlignment.CenterLeft;
                        btnZhuFuWuQiZhi2.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnZhuFuWuQiZhi2);

                        etServerIP = new EditText();
                        etServerIP.X = btnXiangMen2.X;
                        etServerIP.Y = btnZhuFuWuQiZhi2.Bottom + Application.GetRealHeight(2);
                        etServerIP.TextAlignment = TextAlignment.CenterLeft;
                        etServerIP.Height = Application.GetRealHeight(55);
                        etServerIP.Width = Application.GetRealWidth(300);
                        etServerIP.BorderColor = SkinStyle.Current.BorderColor;
                        etServerIP.BorderWidth = 1u;
                        etServerIP.Radius = 5u;
                        etServerIP.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etServerIP);

                        etServerIPPoint = new EditText();
                        etServerIPPoint.X = etServerIP.Right + 2;

                        etServerIPPoint.Y = etServerIP.Y;
                        etServerIPPoint.TextAlignment = TextAlignment.CenterLeft;
                        etServerIPPoint.Height = Application.GetRealHeight(55);
                        etServerIPPoint.Width = Application.GetRealWidth(140) - 2;

                        etServerIPPoint.BorderColor = SkinStyle.Current.BorderColor;
                        etServerIPPoint.BorderWidth = 1u;
                        etServerIPPoint.Radius = 5u;
                        etServerIPPoint.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etServerIPPoint);

                        Button btnFuZhuFuWuQiZhi = new Button();
                        btnFuZhuFuWuQiZhi.X = btnXiangMen2.X;
                        btnFuZhuFuWuQiZhi.Y = etServerIP.Bottom + Application.GetRealHeight(2);
                        btnFuZhuFuWuQiZhi.Height = Application.GetRealHeight(55);
                        btnFuZhuFuWuQiZhi.Width = Application.GetRealWidth(440);
                        btnFuZhuFuWuQiZhi.TextID = MyInternationalizationString.AlternativeServerIP;
                        btnFuZhuFuWuQiZhi.TextAlignment = TextAlignment.CenterLeft;
                        btnFuZhuFuWuQiZhi.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnFuZhuFuWuQiZhi);

                        etAlternativeServerIP = new EditText();
                        etAlternativeServerIP.X = btnXiangMen2.X;
                        etAlternativeServerIP.Y = btnFuZhuFuWuQiZhi.Bottom + Application.GetRealHeight(2);
                        etAlternativeServerIP.TextAlignment = TextAlignment.CenterLeft;
                        etAlternativeServerIP.Height = Application.GetRealHeight(55);
                        etAlternativeServerIP.Width = Application.GetRealWidth(300);
                        etAlternativeServerIP.BorderColor = SkinStyle.Current.BorderColor;
                        etAlternativeServerIP.BorderWidth = 1u;
                        etAlternativeServerIP.Radius = 5u;
                        etAlternativeServerIP.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etAlternativeServerIP);

                        etAlternativeServerIPPoint = new EditText();
                        etAlternativeServerIPPoint.X = etAlternativeServerIP.Right + 2;

                        etAlternativeServerIPPoint.Y = etAlternativeServerIP.Y;
                        etAlternativeServerIPPoint.TextAlignment = TextAlignment.CenterLeft;
                        etAlternativeServerIPPoint.Height = Application.GetRealHeight(55);
                        etAlternativeServerIPPoint.Width = Application.GetRealWidth(140) - 2;

                        etAlternativeServerIPPoint.BorderColor = SkinStyle.Current.BorderColor;
                        etAlternativeServerIPPoint.BorderWidth = 1u;
                        etAlternativeServerIPPoint.Radius = 5u;
                        etAlternativeServerIPPoint.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(etAlternativeServerIPPoint);


                        btnGatewaySave = new Button();
                        btnGatewaySave.X = Application.CurrentWidth / 2 - 30;
                        btnGatewaySave.Height = Application.GetRealHeight(55);
                        btnGatewaySave.Width = Application.GetRealWidth(100);

                        btnGatewaySave.BackgroundColor = SkinStyle.Current.ButtonColor;
                        btnGatewaySave.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                        btnGatewaySave.BorderWidth = 1u;
                        btnGatewaySave.Radius = 5u;
                        btnGatewaySave.BorderColor = SkinStyle.Current.Transparent;
                        btnGatewaySave.TextID = MyInternationalizationString.SAVE;
                        btnGatewaySave.Y = etAlternativeServerIP.Bottom + Application.GetRealHeight(20);
                        btnGatewaySave.TextColor = SkinStyle.Current.TextColor1;
                        flRemoteAccessBody.AddChidren(btnGatewaySave);

                        // The full expanded height is set here. The asynchronous read below
                        // collapses the panel again when the mode is 0.
                        flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);

                        //Pass Wrod
                        gatewayBytes = null;
                        serverIPBytes = null;
                        Task.Run(() =>
                        {
                            gatewayBytes = Shared.Control.ControlBytesSendHasReturn(Command.ReadGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                            serverIPBytes = Shared.Control.ControlBytesSendHasReturn(Command.ReadGatewayServerIP, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                            // The raw model-info reply is written to a file named by gateway name
                            // and subnet ID, even when the reply is null.
                            FileUtils.WriteFileByBytes("Remote_GatewayBytes_" + gatewayDevice.Name + "_" + gatewayDevice.SubnetID.ToString(), gatewayBytes);
                            // The remote-access handlers and the Save handler are attached only
                            // after both reads have succeeded. If the gateway does not answer, the
                            // check box and Save on this panel do nothing.
                            if (gatewayBytes != null && serverIPBytes != null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    // Byte 0 is the remote-access mode. Zero keeps the remote
                                    // panel collapsed, and any other value opens it.
                                    int mode = gatewayBytes[0];
                                    // Fixed-width GB2312 fields: group name at bytes 1–20, project
                                    // name at 21–40, user name at 41–48, password at 49–56.
                                    // Trailing NUL padding is trimmed off.
                                    gatewayDevice.Remote_GroupName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 1, 20).Trim('\0');
                                    gatewayDevice.Remote_ProjectName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 21, 20).Trim('\0');
                                    gatewayDevice.Remote_UserName = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 41, 8).Trim('\0');
                                    gatewayDevice.Remote_Password = CommonPage.MyEncodingGB2312.GetString(gatewayBytes, 49, 8).Trim('\0');
                                    FileUtils.SaveEquipmentMessage(gatewayDevice, "");
                                    etGroupName.Text = gatewayDevice.Remote_GroupName;
                                    etProjectName.Text = gatewayDevice.Remote_ProjectName;
                                    etUserName.Text = gatewayDevice.Remote_UserName;
                                    etGatewayPassWrod.Text = gatewayDevice.Remote_Password;
                                    //ControlButton
                                    btnRemoteAccessCheck.MouseUpEventHandler += delegate
                                    {
                                        if (!btnRemoteAccessCheck.IsSelected)
                                        {
                                            flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);
                                            btnRemoteAccessCheck.IsSelected = true;
                                            // Mode 2 is written both into the cached buffer and
                                            // into the model, so the next Save resends the enabled
                                            // mode along with the names.
                                            gatewayDevice.RometoMode = gatewayBytes[0] = (byte)0x02;
                                            Shared.Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three);
                                            // The remembered remote file name follows the
                                            // "Equipment_{Type}_{SubnetID}_{DeviceID}" pattern,
                                            // which ties remote access to this single gateway.
                                            UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type.ToString() + "_" + gatewayDevice.SubnetID.ToString() + "_" + gatewayDevice.DeviceID.ToString();
                                            UserConfig.Instance.SaveUserConfig();
                                        }
                                        else
                                        {
                                            flRemoteAccessBody.Height = Application.GetRealHeight(0);
                                            btnRemoteAccessCheck.IsSelected = false;
                                            // Mode 0 turns remote access off. The whole cached
                                            // buffer is sent again with only byte 0 changed.
                                            gatewayDevice.RometoMode = gatewayBytes[0] = (byte)0x00;
                                            Shared.Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three);
                                           
                                            UserConfig.Instance.RemoteModeFile = "";
                                            UserConfig.Instance.SaveUserConfig();
                                        }
                                        FileUtils.SaveEquipmentMessage(gatewayDevice, "");
                                    };

                                    // Layout of the server-address reply: main IP in bytes 0–3,
                                    // main port in 4–5, alternative IP in 6–9, alternative port in
                                    // 10–11. Save writes back to the same positions.
                                    string serverIP = serverIPBytes[0].ToString() + "." + serverIPBytes[1].ToString() + "." + serverIPBytes[2].ToString() + "." + serverIPBytes[3].ToString();
                                    // The ports come from two big-endian bytes. For example, bytes
                                    // 39 and 15 give 39*256+15 = 9999.
                                    string serverIP1Point = (serverIPBytes[4] * 256 + serverIPBytes[5]).ToString();
                                    string alternativeServerIP = serverIPBytes[6].ToString() + "." + serverIPBytes[7].ToString() + "." + serverIPBytes[8].ToString() + "." + serverIPBytes[9].ToString();
                                    string serverIP2Point = (serverIPBytes[10] * 256 + serverIPBytes[11]).ToString();
                                    etServerIP.Text = serverIP;
                                    // A port of 0 is shown as 9999. Save sends the port that is
                                    // in the field when it is tapped.
                                    etServerIPPoint.Text = serverIP1Point == "0" ? "9999" : serverIP1Point;
                                    serverIP1Point = etServerIPPoint.Text;
                                    etAlternativeServerIP.Text = alternativeServerIP;
                                    etAlternativeServerIPPoint.Text = serverIP2Point == "0" ? "9999" : serverIP2Point;
                                    serverIP2Point = etAlternativeServerIPPoint.Text;

                                    btnGatewaySave.MouseUpEventHandler += delegate
                                    {
                                        gatewayDevice.Remote_GroupName = etGroupName.Text.Trim();
                                        gatewayDevice.Remote_ProjectName = etProjectName.Text.Trim();
                                        gatewayDevice.Remote_UserName = etUserName.Text.Trim();
                                        gatewayDevice.Remote_Password = etGatewayPassWrod.Text.Trim();

                                        string[] strServerIP = etServerIP.Text.Split('.');
                                        string[] strServerIP1 = etAlternativeServerIP.Text.Split('.');
                                        serverIP1Point = etServerIPPoint.Text.Trim();
                                        serverIP2Point = etAlternativeServerIPPoint.Text.Trim();

                                        FileUtils.SaveEquipmentMessage(gatewayDevice, "");

                                        Task.Run(() =>
                                        {
                                            try
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    MainPage.Loading.Start("Sending...");
                                                });

                                                byte[] sendGroupNameBytes = new byte[20];
                                                byte[] groupNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                                                Array.Copy(groupNameBytes, 0, sendGroupNameBytes, 0, Math.Min(20, groupNameBytes.Length));

                                                byte[] sendProjectNameBytes = new byte[20];
                                                byte[] projectNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                                                Array.Copy(projectNameBytes, 0, sendProjectNameBytes, 0, Math.Min(20, projectNameBytes.Length));

                                                byte[] sendUserNameBytes = new byte[8];
                                                byte[] userNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                                                Array.Copy(userNameBytes, 0, sendUserNameBytes, 0, Math.Min(8, userNameBytes.Length));

                                                byte[] sendPasswordBytes = new byte[8];
                                                byte[] passwordBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                                                Array.Copy(passwordBytes, 0, sendPasswordBytes, 0, Math.Min(8, passwordBytes.Length));
                                                //Read Mac
                                                byte[] gatewayMacBytes = Shared.Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                                                // This is the request sent to the cloud server, 56
                                                // bytes in all: project name at 0–19, group name at
                                                // 20–39, user name at 40–47 and MAC at 48–55.
                                                // Project comes before group here, which is the
                                                // reverse of the order used in the gateway's own
                                                // model-info buffer.
                                                byte[] sendBytes = new byte[56];
                                                Array.Copy(sendProjectNameBytes, 0, sendBytes, 0, 20);
                                                Array.Copy(sendGroupNameBytes, 0, sendBytes, 20, 20);
                                                Array.Copy(sendUserNameBytes, 0, sendBytes, 40, 8);
                                                // The MAC read back is copied into the last 8 bytes
                                                // of the 56-byte request. At most 8 bytes are taken,
                                                // so a shorter reply leaves the rest as zeros.
                                                Array.Copy(gatewayMacBytes, 0, sendBytes, 48, Math.Min(8, gatewayMacBytes.Length));

                                                //get cloud udpport 
                                                Control control = new Control();
                                                control.Send(new Target() { IPEndPoint = new IPEndPoint(IPAddress.Parse(AppSettings.Get("SystemOnePortBus.RemoteServerIP", "203.0.113.1")), 9999), Command = Command.SendRemoteInfoToServer, SubnetID = 251, DeviceID = 251, AddData = sendBytes }, SendCount.Three, true);
                                                //通过getcloududp 获得远控的udpport
                                                byte[] resultBytes = control.UsefulBytes;
                                                // A missing reply, or a zero first byte, counts as
                                                // the cloud server rejecting the registration. In
                                                // that case nothing is written to the gateway.
                                                if (resultBytes == null || resultBytes[0] == 0)
                                                {
                                                    Application.RunOnMainThread(() =>
                                                    {
                                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                    });
                                                }
                                                else
                                                {
                                                    // The names are written back into the model-info
                                                    // buffer read at page load, in its own layout: byte
                                                    // 0 is the mode, then group 1–20, project 21–40,
                                                    // user 41–48 and password 49–56. Reusing that buffer
                                                    // keeps the mode byte and any later bytes exactly as
                                                    // the gateway reported them.
                                                    Array.Copy(sendGroupNameBytes, 0, gatewayBytes, 1, 20);
                                                    Array.Copy(sendProjectNameBytes, 0, gatewayBytes, 21, 20);
                                                    Array.Copy(sendUserNameBytes, 0, gatewayBytes, 41, 8);
                                                    Array.Copy(sendPasswordBytes, 0, gatewayBytes, 49, 8);

                                                    //write groupname and projectname and username
                                                    Shared.Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three);

                                                    //写cloudip
                                                    if (strServerIP.Length != 4 || strServerIP1.Length != 4)
                                                    {
                                                        throw new Exception();
                                                    }

                                                    // Convert.ToByte throws on values above 255 or on
                                                    // text that is not a number. The catch turns that
                                                    // into the "enter correct data" alert.
                                                    serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                                                    serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                                                    serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                                                    serverIPBytes[3] = Convert.ToByte(strServerIP[3]);
                                                    // If the stored port text does not parse as a
                                                    // number, 9999 is used instead, which matches the
                                                    // default shown when the gateway reports 0.
                                                    int portTmep = 9999;
                                                    if (!int.TryParse(serverIP1Point, out portTmep))
                                                    {
                                                        portTmep = 9999;
                                                    }
                                                    // The port is stored big-endian in two bytes. For
                                                    // example, 9999 gives 9999 / 256 = 39 in byte 4 and
                                                    // 9999 % 256 = 15 in byte 5.
                                                    serverIPBytes[4] = Convert.ToByte(portTmep / 256);
                                                    serverIPBytes[5] = Convert.ToByte(portTmep % 256);

                                                    serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                                                    serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                                                    serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                                                    serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                                                    int portTmep1 = 9999;
                                                    if (!int.TryParse(serverIP2Point, out portTmep1))
                                                    {
                                                        portTmep1 = 9999;
                                                    }
                                                    serverIPBytes[10] = Convert.ToByte(portTmep1 / 256);
                                                    serverIPBytes[11] = Convert.ToByte(portTmep1 % 256);

                                                    byte[] controlResult = Shared.Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                                                    // A null reply, or 0xf5 as the first byte, is
                                                    // treated as failure. Any other reply counts as
                                                    // success.
                                                    if (controlResult == null || controlResult[0] == 0xf5)
                                                    {
                                                        Application.RunOnMainThread(() =>
                                                        {
                                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                        });
                                                    }
                                                    else
                                                    {
                                                        Application.RunOnMainThread(() =>
                                                        {
                                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Confrim)).Show();
                                                        });
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                });

                                            }
                                            finally
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    MainPage.Loading.Hide();
                                                });
                                            }
                                        });

                                    };

                                    // This sets the panel's initial state from the mode that was
                                    // read. It is done after the handlers are attached, so it does
                                    // not fire them.
                                    if (mode == 0)
                                    {
                                        flRemoteAccessBody.Height = Application.GetRealHeight(0);
                                        btnRemoteAccessCheck.IsSelected = false;
                                    }
                                    else
                                    {
                                        flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);
                                        btnRemoteAccessCheck.IsSelected = true;
                                        UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type.ToString() + "_" + gatewayDevice.SubnetID.ToString() + "_" + gatewayDevice.DeviceID.ToString();
                                        UserConfig.Instance.SaveUserConfig();
                                        // Byte 0 is forced to 2 so that a later Save keeps remote
                                        // access enabled, even when the gateway reported some
                                        // other non-zero mode.
                                        gatewayBytes[0] = 2;
                                    }
                                });
                            }
                        });

                        btnRemoteAutoCheck.MouseUpEventHandler += delegate
                        {
                            Dialog dialogRemoteAuto = new Dialog();

                            FrameLayout flBody = new FrameLayout();
                            flBody.Width = Application.GetRealWidth(400);
                            flBody.Height = Application.GetRealHeight(370);
                            flBody.Gravity = Gravity.Center;
                            flBody.Radius = 5;
                            flBody.BorderColor = SkinStyle.Current.Transparent;
                            flBody.BorderWidth = 0;
                            flBody.BackgroundColor = SkinStyle.Current.DialogColor;
                            dialogRemoteAuto.AddChidren(flBody);

                            Button btnTip = new Button();
                            btnTip.Height = Application.GetRealHeight(80);
                            btnTip.BackgroundColor = SkinStyle.Current.DialogTitle;
                            btnTip.TextID = MyInternationalizationString.RemotePassword;
                            btnTip.TextColor = SkinStyle.Current.DialogTextColor;
                            btnTip.TextAlignment = TextAlignment.Center;
                            flBody.AddChidren(btnTip);

                            EditText etRemoteAutoPW = new EditText();
                            etRemoteAutoPW.Gravity = Gravity.Center;
                            etRemoteAutoPW.Height = Application.GetRealHeight(55);
                            etRemoteAutoPW.Width = Application.GetRealWidth(300);
                            etRemoteAutoPW.BorderColor = SkinStyle.Current.BorderColor;
                            etRemoteAutoPW.TextAlignment = TextAlignment.Center;
                            etRemoteAutoPW.BorderWidth = 1u;
                            etRemoteAutoPW.Radius = 5u;
                            etRemoteAutoPW.TextColor = SkinStyle.Current.TextColor;
                            flBody.AddChidren(etRemoteAutoPW);


                            FrameLayout flTip = new FrameLayout();
                            flTip.Y = Application.GetRealHeight(290);
                            flTip.Height = Application.GetRealHeight(83);
                            flTip.BackgroundColor = SkinStyle.Current.LineColor;
                            flBody.AddChidren(flTip);

                            Button button3 = new Button();
                            button3.Width = Application.GetRealWidth(200);
                            button3.BackgroundColor = SkinStyle.Current.DialogTitle;
                            button3.TextID = MyInternationalizationString.cancel;
                            button3.TextAlignment = TextAlignment.Center;
                            flTip.AddChidren(button3);

                            button3.MouseUpEventHandler += delegate
                            {
                                dialogRemoteAuto.Close();
                            };

                            Button button4 = new Button();
                            button4.X = button3.Right + 1;
                            button4.Width = Application.GetRealWidth(200);
                            button4.BackgroundColor = SkinStyle.Current.DialogTitle;
                            button4.TextID = MyInternationalizationString.Confrim;
                            button4.TextAlignment = TextAlignment.Center;
                            flTip.AddChidren(button4);

                            button4.MouseUpEventHandler += delegate
                            {
                                // Passwords shorter than 6 characters are rejected before anything
                                // is sent. Only 8 bytes of the encoded password fit in its field,
                                // and the rest is cut off.
                                if (etRemoteAutoPW.Text.Trim().Length < 6)
                                {
                                    Tip tip = new Tip();
                                    tip.MaxWidth = 250;
                                    tip.Text = Language.StringByID(MyInternationalizationString.PasswordLenghtTip);
                                    tip.Direction = AMPopTipDirection.Left;
                                    tip.CloseTime = 3;
                                    tip.Show(etRemoteAutoPW);
                                    return;
                                }
                                // In automatic mode the group and project names both take the
                                // current region's name, and the user name is fixed as "Admin".
                                // Each is cut to its field width when encoded.
                                gatewayDevice.Remote_GroupName = etGroupName.Text = UserConfig.Instance.CurrentRegion.Name;
                                gatewayDevice.Remote_ProjectName = etProjectName.Text = UserConfig.Instance.CurrentRegion.Name;
                                gatewayDevice.Remote_UserName = etUserName.Text = "Admin";
                                gatewayDevice.Remote_Password = etGatewayPassWrod.Text = etRemoteAutoPW.Text.Trim();

                                // In automatic mode the main and alternative server are the same
                                // address, the remote server's setting, each with port 9999.
                                string[] strServerIP = AppSettings.Get("SystemOnePortBus.RemoteServerIP", "203.0.113.1").Split('.');
                                string[] strServerIP1 = AppSettings.Get("SystemOnePortBus.RemoteServerIP", "203.0.113.1").Split('.');

                                Task.Run(() =>
                                {
                                    try
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            MainPage.Loading.Start("Sending...");
                                        });
                                        byte[] sendGroupNameBytes = new byte[20];
                                        byte[] groupNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                                        Array.Copy(groupNameBytes, 0, sendGroupNameBytes, 0, Math.Min(20, groupNameBytes.Length));

                                        byte[] sendProjectNameBytes = new byte[20];
                                        byte[] projectNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                                        Array.Copy(projectNameBytes, 0, sendProjectNameBytes, 0, Math.Min(20, projectNameBytes.Length));

                                        byte[] sendUserNameBytes = new byte[8];
                                        byte[] userNameBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                                        Array.Copy(userNameBytes, 0, sendUserNameBytes, 0, Math.Min(8, userNameBytes.Length));

                                        byte[] sendPasswordBytes = new byte[8];
                                        byte[] passwordBytes = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                                        Array.Copy(passwordBytes, 0, sendPasswordBytes, 0, Math.Min(8, passwordBytes.Length));
                                        //Read Mac
                                        byte[] gatewayMacBytes = Shared.Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
                                        byte[] sendBytes = new byte[56];
                                        Array.Copy(sendProjectNameBytes, 0, sendBytes, 0, 20);
                                        Array.Copy(sendGroupNameBytes, 0, sendBytes, 20, 20);
                                        Array.Copy(sendUserNameBytes, 0, sendBytes, 40, 8);
                                        Array.Copy(gatewayMacBytes, 0, sendBytes, 48, Math.Min(8, gatewayMacBytes.Length));

                                        //get cloud udpport 
                                        Control control = new Control();
                                        control.Send(new Target() { IPEndPoint = new IPEndPoint(IPAddress.Parse(AppSettings.Get("SystemOnePortBus.RemoteServerIP", "203.0.113.1")), 9999), Command = Command.SendRemoteInfoToServer, SubnetID = 251, DeviceID = 251, AddData = sendBytes }, SendCount.Three, true);
                                        //通过getcloududp 获得远控的udpport
                                        byte[] resultBytes = control.UsefulBytes;
                                        if (resultBytes == null || resultBytes[0] == 0)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                                            });
                                        }
                                        else
                                        {
                                            // serverIPBytes and gatewayBytes come from the
                                            // page-load reads. If those failed, they are still
                                            // null here, and the copy throws into the catch below.
                                            Array.Copy(sendGroupNameBytes, 0, gatewayBytes, 1, 20);
                                            Array.Copy(sendProjectNameBytes, 0, gatewayBytes, 21, 20);
                                            Array.Copy(sendUserNameBytes, 0, gatewayBytes, 41, 8);
                                            Array.Copy(sendPasswordBytes, 0, gatewayBytes, 49, 8);

                                            //write groupname and projectname and username
                                            Shared.Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes, SendCount.Three);

                                            //写cloudip
                                            if (strServerIP.Length != 4 || strServerIP1.Length != 4)
                                            {
                                                throw new Exception();
                                            }

                                            serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                                            serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                                            serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                                            serverIPBytes[3] = Convert.ToByte(strServerIP[3]);
                                            int portTmep = 9999;
                                            serverIPBytes[4] = Convert.ToByte(portTmep / 256);
                                            serverIPBytes[5] = Convert.ToByte(portTmep % 256);

                                            serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                                            serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                                            serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                                            serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                                            int portTmep1 = 9999;
                                            serverIPBytes[10] = Convert.ToByte(portTmep1 / 256);
                                            serverIPBytes[11] = Convert.ToByte(portTmep1 % 256);

                                            byte[] controlResult = Shared.Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                                            if (controlResult == null || controlResult[0] == 0xf5)
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                                                });
                                            }
                                            else
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Confrim)).Show();
                                                    // Settings are saved locally and the dialog closed
                                                    // only after the gateway accepts the server
                                                    // addresses. On failure the dialog stays open so the
                                                    // user can try again.
                                                    FileUtils.SaveEquipmentMessage(gatewayDevice, "");
                                                    dialogRemoteAuto.Close();
                                                });
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                                        });

                                    }
                                    finally
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            MainPage.Loading.Hide();
                                        });
                                    }
                                });

                                
                            };
                            dialogRemoteAuto.Show();
                        };

                        //Gateway Mapping
                        RowLayout rowLayout5 = new RowLayout();
                        rowLayout5.Height = Application.GetRealHeight(100);
                        rowLayout5.Width = LayoutParams.MatchParent;
                        rowLayout5.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout5);

                        Button btnWangguanYingshe1 = new Button();
                        btnWangguanYingshe1.X = Application.GetRealWidth(15);
                        btnWangguanYingshe1.Height = Application.GetMinRealAverage(66);
                        btnWangguanYingshe1.Width = Application.GetMinRealAverage(66);

                        btnWangguanYingshe1.UnSelectedImagePath = "Item/RedistributionAddress.png";
                        btnWangguanYingshe1.SelectedImagePath = "Item/RedistributionAddressSelected.png";
                        btnWangguanYingshe1.Gravity = Gravity.CenterVertical;
                        rowLayout5.AddChidren(btnWangguanYingshe1);

                        Button btnWangguanYingshe2 = new Button();
                        btnWangguanYingshe2.X = btnBack.Right;
                        btnWangguanYingshe2.Height = Application.GetRealHeight(41);
                        btnWangguanYingshe2.Width = Application.GetRealWidth(400);
                        btnWangguanYingshe2.TextID = MyInternationalizationString.DistributionOfDeviceAddress;
                        btnWangguanYingshe2.Gravity = Gravity.CenterVertical;
                        btnWangguanYingshe2.TextAlignment = TextAlignment.CenterLeft;
                        btnWangguanYingshe2.TextColor = SkinStyle.Current.TextColor1;
                        rowLayout5.AddChidren(btnWangguanYingshe2);
                        btnWangguanYingshe2.MouseUpEventHandler += delegate
                        {
                            ShowAssignedAddressDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);
                        };
                        btnWangguanYingshe1.MouseUpEventHandler += delegate
                        {
                            ShowAssignedAddressDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);
                        };

                        Button btnHelp3 = new Button();
                        btnHelp3.Height = Application.GetMinRealAverage(98);
                        btnHelp3.Width = Application.GetMinRealAverage(76);
                        btnHelp3.UnSelectedImagePath = "Item/Help.png";
                        btnHelp3.SelectedImagePath = "Item/HelpSelected.png";
                        btnHelp3.Gravity = Gravity.CenterVertical;
                        btnHelp3.X = btnHepl2.X;

                        rowLayout5.AddChidren(btnHelp3);
                        btnHelp3.MouseUpEventHandler += SystemOnePortBus_MouseUpEventHandler;

                        RowLayout rowLayout6 = new RowLayout();
                        rowLayout6.Height = Application.GetRealHeight(100);
                        rowLayout6.Width = LayoutParams.MatchParent;
                        rowLayout6.BackgroundColor = SkinStyle.Current.MainColor;
                        verticalScrolViewLayout.AddChidren(rowLayout6);
                        {
                            Button btnState = new Button();
                            btnState.X = Application.GetRealWidth(17);
                            btnState.Height = Application.GetRealHeight(55);
                            btnState.Width = Application.GetRealWidth(55);

                            btnState.UnSelectedImagePath = "Item/+.png";
                            btnState.SelectedImagePath = "Item/+Selected.png";

                            btnState.Gravity = Gravity.CenterVertical;
                            rowLayout6.AddChidren(btnState);

                            Button btnEequipment = new Button();
                            btnEequipment.X = btnBack.Right;
                            btnEequipment.Height = Application.GetRealHeight(41);
                            btnEequipment.Width = Application.GetRealWidth(400);
                            btnEequipment.TextID = MyInternationalizationString.GatewayList;
                            btnEequipment.Gravity = Gravity.CenterVertical;
                            btnEequipment.TextAlignment = TextAlignment.CenterLeft;
                            btnEequipment.TextColor = SkinStyle.Current.TextColor1;
                            rowLayout6.AddChidren(btnEequipment);

                            btnGatewayMappingHelp = new Button();
                            btnGatewayMappingHelp.Height = Application.GetMinRealAverage(100);
                            btnGatewayMappingHelp.Width = Application.GetMinRealAverage(76);
                            btnGatewayMappingHelp.UnSelectedImagePath = "Item/Help.png";
                            btnGatewayMappingHelp.SelectedImagePath = "Item/HelpSelected.png";
                            btnGatewayMappingHelp.Gravity = Gravity.CenterVertical;
                            btnGatewayMappingHelp.X = btnHepl2.X;
                            btnGatewayMappingHelp.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                Tip tip = new Tip();
                                tip.MaxWidth = 150;
                                tip.Text = Language.StringByID(MyInternationalizationString.DistributionMACHelp);
                                tip.Direction = AMPopTipDirection.Left;
                                tip.CloseTime = 4;
                                tip.Show(sender as View);
                            };
                            rowLayout6.AddChidren(btnGatewayMappingHelp);


                            flGatewayMapping4 = new FrameLayout();
                            flGatewayMapping4.Height = Application.GetRealHeight(60);
                            flGatewayMapping4.Width = LayoutParams.MatchParent;

                            btnState.MouseUpEventHandler += delegate
                            {
                                // The row, the label and the plus button all fill the list frame
                                // below through the same call.
                                SystemWirelessGateway.UpdataGatewayList(btnGatewayMappingHelp.X, flGatewayMapping4, gatewayDevice.MAC);
                            };
                            btnEequipment.MouseUpEventHandler += delegate
                            {
                                SystemWirelessGateway.UpdataGatewayList(btnGatewayMappingHelp.X, flGatewayMapping4, gatewayDevice.MAC);
                            };

                            rowLayout6.MouseUpEventHandler += delegate
                            {
                                SystemWirelessGateway.UpdataGatewayList(btnGatewayMappingHelp.X, flGatewayMapping4, gatewayDevice.MAC);
                            };

                            verticalScrolViewLayout.AddChidren(flGatewayMapping4);
                            FrameLayout flRefresh = new FrameLayout();
                            flRefresh.Height = Application.GetRealHeight(90);
                            // The refresh bar is placed just below the 844-high scroll view, so it
                            // stays fixed while the content scrolls.
                            flRefresh.Y = Application.GetRealHeight(844);
                            AddChidren(flRefresh);
                            Button btnRefresh = new Button();
                            btnRefresh.Width = LayoutParams.MatchParent;
                            btnRefresh.Height = LayoutParams.MatchParent;
                            btnRefresh.TextID = MyInternationalizationString.ReFresh;
                            btnRefresh.TextAlignment = TextAlignment.Center;
                            btnRefresh.TextColor = SkinStyle.Current.TextColor1;
                            btnRefresh.BackgroundColor = SkinStyle.Current.MainColor;

                            flRefresh.AddChidren(btnRefresh);
                            flRefresh.AddChidren(new Button()
                            {
                                Height = 1,
                                BackgroundColor = SkinStyle.Current.White20Transparent
                            });
                            btnRefresh.MouseUpEventHandler += delegate
                            {
                                MainPage.Loading.Start();
                                Task.Run(() =>
                                {
                                    // Refresh clears the shared gateway list and picks new random
                                    // bytes. It then rebuilds the whole page from the saved copy.
                                    CommonPage.GateWayList.Clear();
                                    CommonPage.RandomHigh = (byte)(new Random().Next(255));
                                    CommonPage.RandomLow = (byte)(new Random().Next(255));
                                    gatewayInfo = Shared.Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });

                                    OnePortBus gatewayDeviceTemp = Newtonsoft.Json.JsonConvert.DeserializeObject<OnePortBus>(FileUtils.ReadEquipmentMessage(gatewayDevice));
                                    // If there is no saved copy, only the loading indicator is
                                    // hidden and the current page stays as it is.
                                    if (gatewayDeviceTemp != null)
                                    {
                                        Application.RunOnMainThread(() =>
                                        {
                                            ShowOnePortBus(gatewayDeviceTemp);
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
                        }
                    }
                });
            });
        }

        #region 全局辅助方法
        /// <summary>
        /// Help tip for the device-address distribution row.
        /// </summary>
        private void SystemOnePortBus_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            Tip tip = new Tip();
            tip.MaxWidth = 150;
            tip.Text = Language.StringByID(MyInternationalizationString.SearchEquipmentHelp);
            tip.Direction = AMPopTipDirection.Left;
            tip.CloseTime = 4;
            tip.Show(sender as View);
        }

        /// <summary>
        /// Reuses the address-distribution dialog from SystemWirelessGateway for this gateway's
        /// address.
        /// </summary>
        private static void ShowAssignedAddressDialog(byte subnetID, byte deviceID)
        {
            SystemWirelessGateway.ShowAssignedAddressDialog(subnetID, deviceID);
        }
        #endregion

    }
}
