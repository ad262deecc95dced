using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{

  public class SystemWirelessGateway : FrameLayout
  {
    /// <summary>
    /// Clearing the current gateway MAC and IP stops other screens from treating this gateway as
    /// the one being edited.
    /// </summary>
    public override void RemoveFromParent()
    {

      SystemMiddle.curGatewayMAC = "";
      SystemMiddle.curGatewayIP = "";
      base.RemoveFromParent();
    }

    private void UpdateOnePorWirelessFR(OnePortWirelessFR onePortWirelessFR)
    {
      Task.Run(() =>
      {
        try
        {

          Application.RunOnMainThread(() =>
          {
            MainPage.Loading.Start("Sending...");
          });

          // Payload layout for the 78-byte gateway write: 0 big class, 1 min class, 3 onwards MAC,
          // 11..30 name, 31..34 IP, 35..38 route IP, 39..44 IPMAC, 45..48 subnet mask, 49 DHCP
          // flag, 50 subnet ID, 51 encryption flag, 52..59 password, 60 band, 61 channel, 62..77
          // wireless password. Byte 2 is never written and stays zero.
          byte[] bytes = new byte[78];

          bytes[0] = onePortWirelessFR.BigClass;
          bytes[1] = onePortWirelessFR.MinClass;
          string[] temp = onePortWirelessFR.MAC.Split('.');
          for (int i = 0; i < temp.Length; i++)
          {
            // Each dot-separated MAC group is read as hex, so "0A" becomes 10. The groups are
            // written starting at offset 3.
            bytes[i + 3] = Convert.ToByte(temp[i], 16);
          }

          byte[] _name = new byte[20];
          var source = CommonPage.MyEncodingGB2312.GetBytes(onePortWirelessFR.Name);
          // The name is cut to 20 GB2312 bytes, and shorter names are zero padded. A two-byte
          // character that falls across the cut is split.
          Array.Copy(source, 0, _name, 0, 20 < source.Length ? 20 : source.Length);
          Array.Copy(_name, 0, bytes, 11, 20);


          temp = onePortWirelessFR.IPAddress.Split('.');
          for (int i = 0; i < temp.Length; i++)
          {
            bytes[i + 31] = byte.Parse(temp[i]);
          }
          temp = onePortWirelessFR.RouteIPAddress.Split('.');
          for (int i = 0; i < temp.Length; i++)
          {
            bytes[i + 35] = byte.Parse(temp[i]);
          }

          temp = onePortWirelessFR.IPMAC.Split('.');
          // The first three IPMAC groups are stored as the character code of their first
          // character, so "H" becomes 72. The last three groups are parsed as decimal numbers.
          bytes[39] = Convert.ToByte(temp[0].ToCharArray()[0]);
          bytes[40] = Convert.ToByte(temp[1].ToCharArray()[0]);
          bytes[41] = Convert.ToByte(temp[2].ToCharArray()[0]);
          bytes[42] = byte.Parse(temp[3]);
          bytes[43] = byte.Parse(temp[4]);
          bytes[44] = byte.Parse(temp[5]);


          temp = onePortWirelessFR.SubnetMask.Split('.');
          for (int i = 0; i < temp.Length; i++)
          {
            bytes[i + 45] = byte.Parse(temp[i]);
          }
          bytes[49] = onePortWirelessFR.DHCP ? (byte)1 : (byte)0;
          bytes[50] = onePortWirelessFR.SubnetID;
          bytes[51] = onePortWirelessFR.EncryptionFlag;


          byte[] password = new byte[8];
          var source1 = CommonPage.MyEncodingGB2312.GetBytes(onePortWirelessFR.Password);
          // The password is cut to 8 bytes, and the wireless password below is cut to 16. Both are
          // zero padded.
          Array.Copy(source1, 0, password, 0, 8 < source1.Length ? 8 : source1.Length);
          Array.Copy(password, 0, bytes, 52, 8);

          bytes[60] = onePortWirelessFR.WirelessBand;
          bytes[61] = onePortWirelessFR.WirelessChannel;

          byte[] WirelessPassword = new byte[16];
          var source2 = CommonPage.MyEncodingGB2312.GetBytes(onePortWirelessFR.WirelessPassword);
          Array.Copy(source2, 0, WirelessPassword, 0, 16 < source2.Length ? 16 : source2.Length);
          Array.Copy(WirelessPassword, 0, bytes, 62, 16);

          // A null reply means the gateway did not answer. In that case the change is not saved
          // locally. The local file is saved only after a reply comes back.
          byte[] value = Control.ControlBytesSendHasReturn(Command.SetGateway, onePortWirelessFR.SubnetID, onePortWirelessFR.DeviceID, bytes);
          if (value == null)
          {
            Application.RunOnMainThread(() =>
            {
              MainPage.Loading.Hide();
              new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
            });
            return;
          }
          else
          {
            Application.RunOnMainThread(() =>
            {

              MainPage.Loading.Hide();
              FileUtils.SaveEquipmentMessage(onePortWirelessFR);
              new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();

            });

          }
        }
        catch
        {


        }
        finally
        {
          // The loading indicator is hidden on every path. That includes exceptions swallowed by
          // the empty catch above.
          Application.RunOnMainThread(() =>
          {
            MainPage.Loading.Hide();
          });
        }
      });

    }

    public void ShowWirelessGateway(OnePortWirelessFR gatewayDevice)
    {

      RemoveAll();
      MainPage.Loading.Start();
      CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;
      Task.Run(() =>
      {
        // Random(255).Next gives 0..254, so neither byte is ever 255. The pair goes out with
        // ReadGateway and is kept in CommonPage for later requests.
        CommonPage.RandomHigh = (byte)new Random().Next(255);
        CommonPage.RandomLow = (byte)new Random().Next(255);
        // This blocks the background task until the gateway replies or the call gives up. The page
        // is built afterwards on the main thread.
        byte[] gatewayInfo = Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
        Application.RunOnMainThread(() =>
        {
          var sView = new VerticalScrolViewLayout() { Height = Application.GetRealHeight(844) };
          AddChidren(sView);


          if (gatewayInfo == null)
          {
            MainPage.Loading.Hide();
            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
            return;
          }

          // The gateway is marked as current only once it has answered.
          SystemMiddle.curGatewayMAC = gatewayDevice.MAC;
          SystemMiddle.curGatewayIP = gatewayDevice.IPAddress;
          RowLayout frameLayoutGatewayName = new RowLayout() { Height = Application.GetRealHeight(98), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
          sView.AddChidren(frameLayoutGatewayName);

          Button back = new Button()
          {
            Height = Application.GetRealHeight(90),
            Width = Application.GetRealWidth(85),
            UnSelectedImagePath = "Item/Back.png",
            SelectedImagePath = "Item/BackSelected.png"
                                               ,
            Gravity = Gravity.Left
          };
          back.MouseUpEventHandler += (sender, e) =>
            {
              // The back button expects Parent to be a PageLayout. It steps the page index back
              // and rebuilds the gateway list view.
              PageLayout pageLayout = Parent as PageLayout;
              pageLayout.PageIndex--;

              new SystemMiddle().ShowGateWayView();

              SystemMiddle.curGatewayMAC = "";
              SystemMiddle.curGatewayIP = "";

            };
          frameLayoutGatewayName.AddChidren(back);

          string tempGatewayName = (gatewayDevice.Name).ToString();
          var textButton = new EditText
          {
            X = Application.GetRealWidth(95),
            Height = Application.GetRealHeight(50),
            Width = Application.GetRealWidth(380),
            Gravity = Gravity.Left,
            Text = tempGatewayName,
            BackgroundColor = SkinStyle.Current.Transparent,
            SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
            Enable = false,
            TextColor = SkinStyle.Current.TextColor1,
            BorderColor = SkinStyle.Current.Transparent,
            BorderWidth = 0,
            Radius = 5,
          };
          frameLayoutGatewayName.AddChidren(textButton);

          var editor = new Button()
          {
            X = Application.GetRealWidth(540),
            Height = Application.GetRealHeight(90),
            Width = Application.GetRealWidth(70),
            UnSelectedImagePath = "Item/Editor.png",
            SelectedImagePath = "Item/EditorSelected.png",
            Gravity = Gravity.Left,

          };
          editor.MouseUpEventHandler += (sender, e) =>
          {

            // The editor button toggles. The first tap unlocks the name field, and the second tap
            // saves the trimmed name to the device remark and the local equipment file.
            if (editor.IsSelected)
            {
              MainPage.Loading.Start();
              gatewayDevice.Name = textButton.Text.Trim();

              editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
              CommonPage.UpdateRemark(gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayDevice.Name);
              FileUtils.SaveEquipmentMessage(gatewayDevice);

              editor.IsSelected = false;
              textButton.Enable = false; textButton.IsSelected = false;
              MainPage.Loading.Hide();
            }
            else
            {
              textButton.Enable = true;
              textButton.IsSelected = true;
              editor.IsSelected = true;
            }


          };
          frameLayoutGatewayName.AddChidren(editor);

          var gatewayInfoSwitch = new Button
          {
            Height = Application.GetRealHeight(90),
            Width = Application.GetRealWidth(90),
            UnSelectedImagePath = "Item/GatwayInfoHide.png",
            SelectedImagePath = "Item/GatwayInfoShow.png",
            Gravity = Gravity.Left,
            X = editor.Right + Application.GetRealWidth(5),
            TextColor = SkinStyle.Current.TextColor1,
          };
          frameLayoutGatewayName.AddChidren(gatewayInfoSwitch);

          RowLayout frameLayoutGatewayID = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(frameLayoutGatewayID);

          var gatewayIDImage = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetRealHeight(66),
            Width = Application.GetRealWidth(66),
            UnSelectedImagePath = "Item/Wireless.png",
            SelectedImagePath = "Item/WirelessSelected.png",
            Gravity = Gravity.Left
                                              ,
            TextColor = SkinStyle.Current.TextColor1,
          };
          frameLayoutGatewayID.AddChidren(gatewayIDImage);

          var textGatewayID = new Button
          {
            X = Application.GetRealWidth(11) + gatewayIDImage.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(150),
            TextID = MyInternationalizationString.GatewayID,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left
                                               ,
            TextColor = SkinStyle.Current.TextColor1,
          };
          frameLayoutGatewayID.AddChidren(textGatewayID);

          var etGatewayID = new EditText
          {
            Height = Application.GetRealHeight(42),
            Width = Application.GetRealWidth(62),
            X = textGatewayID.Right,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Center,
            Text = gatewayDevice.SubnetID.ToString(),
            SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
            BackgroundColor = SkinStyle.Current.Transparent,
            Enable = false,
            TextColor = SkinStyle.Current.TextColor1,
            BorderColor = SkinStyle.Current.Transparent,
            BorderWidth = 1,
            Radius = 5,
          };
          frameLayoutGatewayID.AddChidren(etGatewayID);

          var editorID = new Button
          {
            Height = Application.GetRealHeight(90),
            Width = Application.GetRealWidth(70),
            UnSelectedImagePath = "Item/Editor.png",
            SelectedImagePath = "Item/EditorSelected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          editorID.X = frameLayoutGatewayName.Width - editorID.Width - Application.GetRealWidth(30);
          editorID.MouseUpEventHandler += (sender, e) =>
          {

            // The subnet-ID payload is 10 bytes. Bytes 0..7 hold the hex MAC groups and byte 8
            // holds the new subnet ID.
            var rr = gatewayDevice.MAC.Split('.');
            if (etGatewayID.Enable)
            {

              etGatewayID.Enable = etGatewayID.IsSelected = false;
              etGatewayID.BackgroundColor = SkinStyle.Current.Transparent;
              byte[] bytes = new byte[10];
              for (int i = 0; i < rr.Length; i++)
              {
                bytes[i] = Convert.ToByte(rr[i], 16);
              }
              try
              {
                // Non-numeric text, or a value outside 0..255, makes Convert throw. The catch then
                // shows the bad-data alert and nothing is sent.
                bytes[8] = Convert.ToByte(Convert.ToInt32(etGatewayID.Text.Trim()));

                if (bytes[8] < 0 || bytes[8] > 255)
                {
                  throw new Exception();
                }
              }
              catch
              {
                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                return;
              }

              Control.ControlBytesSend(Command.SetDeviceSubnetID, gatewayDevice.SubnetID, gatewayDevice.DeviceID, bytes);

              // Cached Equipment_ files are deleted if any underscore-delimited segment equals the
              // old or the new subnet ID. This means a segment holding a device ID with the same
              // number also matches.
              var files = FileUtils.ReadFiles(true);
              for (int i = 0; i < files.Count; i++)
              {
                if (files[i].Contains("Equipment_"))
                {
                  if (files[i].Contains("_" + bytes[8].ToString() + "_") || files[i].Contains("_" + gatewayDevice.SubnetID.ToString() + "_"))
                  {
                    FileUtils.DeleteFile(files[i]);
                  }
                }
              }

              // The new subnet ID is stored before the full 78-byte write. That write is addressed
              // to the new subnet and carries the new ID in byte 50. It is saved under the new ID at
              // once: its old file is gone, and the write saves only when the gateway answers.
              gatewayDevice.SubnetID = bytes[8];
              FileUtils.SaveEquipmentMessage(gatewayDevice);
              UpdateOnePorWirelessFR(gatewayDevice);

            }
            else
            {

              etGatewayID.IsSelected = etGatewayID.Enable = true;


            }
          };
          frameLayoutGatewayID.AddChidren(editorID);

          RowLayout networkParameter = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(networkParameter);

          var btnNetworkParameter = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetRealHeight(66),
            Width = Application.GetRealWidth(66),
            UnSelectedImagePath = "Item/NetParameter.png",
            SelectedImagePath = "Item/NetParameterSelected.png",
            Gravity = Gravity.Left
          };
          networkParameter.AddChidren(btnNetworkParameter);

          var textNetworkParameter = new Button
          {
            X = Application.GetRealWidth(11) + btnNetworkParameter.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(300),
            TextID = MyInternationalizationString.NetwordParameters,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          networkParameter.AddChidren(textNetworkParameter);

          var btnMoreNetworkParameter = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
          };
          btnMoreNetworkParameter.X = frameLayoutGatewayName.Width - btnMoreNetworkParameter.Width - Application.GetRealWidth(30);
          btnMoreNetworkParameter.MouseUpEventHandler += (sender, e) =>
            {
              new Tip()
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.HelpNetWork),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };
          networkParameter.AddChidren(btnMoreNetworkParameter);

          FrameLayout flNetworkParameterBody = new FrameLayout
          {
            Height = Application.GetRealHeight(798),
            Width = LayoutParams.MatchParent
          };
          sView.AddChidren(flNetworkParameterBody);

          var textDHCP = new Button
          {
            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(60),
            Width = Application.GetRealWidth(360),
            Text = "DHCP:",
            Y = Application.GetRealHeight(10),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(textDHCP);

          Button btnDHCPcheck = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Check.png",
            SelectedImagePath = "Item/CheckSelected.png",
            IsSelected = gatewayDevice.DHCP,
            TextColor = SkinStyle.Current.TextColor1,
          };
          btnDHCPcheck.X = frameLayoutGatewayName.Width - btnDHCPcheck.Width - Application.GetRealWidth(98);
          flNetworkParameterBody.AddChidren(btnDHCPcheck);
          var textIPAddresses = new Button
          {
            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(239),
            TextID = MyInternationalizationString.IPAddresses,
            Y = textDHCP.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(textIPAddresses);

          var etIPAddresses = new EditText
          {
            X = textDHCP.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            Text = " " + gatewayDevice.IPAddress,
            Y = textIPAddresses.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
          };
          flNetworkParameterBody.AddChidren(etIPAddresses);
          CommonPage.FindGatewayChilrenIPAddress = gatewayDevice.IPAddress;
          var textSubnetMask = new Button
          {
            X = textDHCP.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.SubnetMask,
            Y = etIPAddresses.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(textSubnetMask);

          var etSubnetMask = new EditText
          {
            X = textDHCP.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            Text = " " + gatewayDevice.SubnetMask,
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            Y = textSubnetMask.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(etSubnetMask);

          var textRoutingIP = new Button
          {
            X = textDHCP.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.RoutingIP,
            Y = etSubnetMask.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(textRoutingIP);

          var etRoutingIP = new EditText
          {
            X = textDHCP.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            Text = " " + gatewayDevice.RouteIPAddress,
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            Y = textRoutingIP.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(etRoutingIP);

          Button btnDHCPSave = new Button
          {
            X = Application.CurrentWidth / 2 - 30,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(98),
            BackgroundColor = SkinStyle.Current.ButtonColor,
            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
            BorderWidth = 1,
            Radius = 5,
            BorderColor = SkinStyle.Current.Transparent,
            TextID = MyInternationalizationString.SAVE,
            Y = etRoutingIP.Bottom + Application.GetRealHeight(12),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flNetworkParameterBody.AddChidren(btnDHCPSave);


          // The body height is fitted to the save button plus 20 so that the scroll view ends
          // there.
          flNetworkParameterBody.Height = btnDHCPSave.Bottom + Application.GetRealHeight(20);
          // Tapping the DHCP box sends a request at once. It uses the addresses stored on the
          // device object, not the text currently in the fields. Turning DHCP off re-enables the
          // fields and shows Save.
          btnDHCPcheck.MouseUpEventHandler += (sender, e) =>
            {
              if (btnDHCPcheck.IsSelected)
              {
                btnDHCPcheck.IsSelected = false;
                etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = true;

                btnDHCPSave.Visible = true;
              }
              else
              {
                btnDHCPcheck.IsSelected = true;
                etSubnetMask.Enable = etRoutingIP.Enable = etIPAddresses.Enable = false;
                btnDHCPSave.Visible = false;
              }
              gatewayDevice.DHCP = btnDHCPcheck.IsSelected;

              try
              {
                // Layout of the 21-byte IP update: 0..3 IP, 4..7 route IP, 8..13 IPMAC (encoded
                // the same way as in the full write), 14..15 the fixed values 23 and 112, 16..19
                // subnet mask, 20 DHCP flag.
                byte[] bytes = new byte[21];
                bytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                IPAddress ip = null;
                // An IP or route address that fails to parse, or has not four dotted parts,
                // throws into the catch. The catch shows the bad-data alert and sends nothing.
                if (IPAddress.TryParse(gatewayDevice.IPAddress, out ip) && gatewayDevice.IPAddress.Split('.').Length == 4)
                {
                  string[] tempIP = gatewayDevice.IPAddress.Split('.');
                  for (int i = 0; i < tempIP.Length; i++)
                  {
                    bytes[i] = byte.Parse(tempIP[i]);
                  }
                }
                else
                {
                  throw new Exception();
                }
                if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out ip) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                {
                  string[] temp1 = gatewayDevice.RouteIPAddress.Split('.');
                  for (int i = 0; i < temp1.Length; i++)
                  {
                    bytes[i + 4] = byte.Parse(temp1[i]);
                  }
                }
                else
                {
                  throw new Exception();
                }
                string[] r = gatewayDevice.IPMAC.Split('.');
                bytes[8] = Convert.ToByte(r[0].ToCharArray()[0]);
                bytes[9] = Convert.ToByte(r[1].ToCharArray()[0]);
                bytes[10] = Convert.ToByte(r[2].ToCharArray()[0]);
                bytes[11] = byte.Parse(r[3]);
                bytes[12] = byte.Parse(r[4]);
                bytes[13] = byte.Parse(r[5]);

                string[] tempMask = gatewayDevice.SubnetMask.Split('.');
                bytes[14] = (byte)23;
                bytes[15] = (byte)112;
                for (int i = 0; i < tempMask.Length; i++)
                {
                  bytes[i + 16] = byte.Parse(tempMask[i]);
                }

                Task.Run(() =>
                {
                  var gatewayValue = Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, bytes);
                  // The local file is saved only when the gateway replies.
                  if (gatewayValue != null)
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
                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Confrim)).Show();

              }
            };
          btnDHCPSave.MouseUpEventHandler += (sender, e) =>
            {
              // The display added a leading space to each address. Trim removes it before the text
              // is parsed.
              gatewayDevice.IPAddress = etIPAddresses.Text.Trim();
              gatewayDevice.SubnetMask = etSubnetMask.Text.Trim();
              gatewayDevice.RouteIPAddress = etRoutingIP.Text.Trim();

              gatewayDevice.DHCP = btnDHCPcheck.IsSelected;

              try
              {
                byte[] bytes = new byte[21];
                bytes[20] = gatewayDevice.DHCP ? (byte)1 : (byte)0;
                IPAddress ip = null;
                if (IPAddress.TryParse(gatewayDevice.IPAddress, out ip) && gatewayDevice.IPAddress.Split('.').Length == 4)
                {
                  string[] tempIP = gatewayDevice.IPAddress.Split('.');
                  for (int i = 0; i < tempIP.Length; i++)
                  {
                    bytes[i] = byte.Parse(tempIP[i]);
                  }
                }
                else
                {
                  throw new Exception();
                }
                if (IPAddress.TryParse(gatewayDevice.RouteIPAddress, out ip) && gatewayDevice.RouteIPAddress.Split('.').Length == 4)
                {
                  string[] temp1 = gatewayDevice.RouteIPAddress.Split('.');
                  for (int i = 0; i < temp1.Length; i++)
                  {
                    bytes[i + 4] = byte.Parse(temp1[i]);
                  }
                }
                else
                {
                  throw new Exception();
                }
                string[] r = gatewayDevice.IPMAC.Split('.');
                bytes[8] = Convert.ToByte(r[0].ToCharArray()[0]);
                bytes[9] = Convert.ToByte(r[1].ToCharArray()[0]);
                bytes[10] = Convert.ToByte(r[2].ToCharArray()[0]);
                bytes[11] = byte.Parse(r[3]);
                bytes[12] = byte.Parse(r[4]);
                bytes[13] = byte.Parse(r[5]);

                string[] tempMask = gatewayDevice.SubnetMask.Split('.');
                bytes[14] = (byte)23;
                bytes[15] = (byte)112;
                for (int i = 0; i < tempMask.Length; i++)
                {
                  bytes[i + 16] = byte.Parse(tempMask[i]);
                }

                Task.Run(() =>
                {
                  var gatewayValue = Control.ControlBytesSendHasReturn(Command.UpdateGatewayIp, gatewayDevice.SubnetID, gatewayDevice.DeviceID, bytes);
                  if (gatewayValue != null)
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
                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Confrim)).Show();

              }
            };

          // The initial DHCP state is applied only to the views here. Nothing is sent until the
          // user taps.
          if (gatewayDevice.DHCP)
          {
            btnDHCPcheck.IsSelected = true;
            etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = false;
            btnDHCPSave.Visible = false;

          }
          else
          {
            btnDHCPcheck.IsSelected = false;
            etIPAddresses.Enable = etSubnetMask.Enable = etRoutingIP.Enable = true;
            btnDHCPSave.Visible = true;

          }


          RowLayout remoteAccess = new RowLayout { Height = Application.GetRealHeight(100), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
          sView.AddChidren(remoteAccess);


          var btnRemoteAccess = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetRealHeight(66),
            Width = Application.GetRealWidth(66),
            UnSelectedImagePath = "Item/RemoteAccess.png",
            SelectedImagePath = "Item/RemoteAccessSelected.png",
            Gravity = Gravity.Left
          };
          remoteAccess.AddChidren(btnRemoteAccess);

          var txtRemoteAccess = new Button
          {
            X = Application.GetRealWidth(11) + btnRemoteAccess.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(200),
            TextID = MyInternationalizationString.RemoteAccess,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          remoteAccess.AddChidren(txtRemoteAccess);

          var btnMoreRemote = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
          };
          btnMoreRemote.X = remoteAccess.Width - btnMoreRemote.Width - Application.GetRealWidth(30);
          btnMoreRemote.MouseUpEventHandler += (sender, e) =>
            {
              new Tip()
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.HelpRemoteAccess),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };
          remoteAccess.AddChidren(btnMoreRemote);

          Button btnRemoteAccessCheck = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Check.png",
            SelectedImagePath = "Item/CheckSelected.png",

            Y = btnMoreRemote.Y
          };
          btnRemoteAccessCheck.X = remoteAccess.Width - btnRemoteAccessCheck.Width - Application.GetRealWidth(100);
          remoteAccess.AddChidren(btnRemoteAccessCheck);

          FrameLayout flRemoteAccessBody = new FrameLayout
          {
            Height = Application.GetRealHeight(0),
            Width = LayoutParams.MatchParent
          };
          sView.AddChidren(flRemoteAccessBody);

          var autoLayout = new FrameLayout { Height = Application.GetRealHeight(90) };
          flRemoteAccessBody.AddChidren(autoLayout);

          var btnRemoteAuto = new Button
          {
            Gravity = Gravity.Center,
            Width = Application.GetRealWidth(300),
            Height = Application.GetRealHeight(60),
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
            SelectedTextColor = SkinStyle.Current.TextColor1,
            TextID = MyInternationalizationString.AutomaticSetting,
            TextAlignment = TextAlignment.Center
          };
          autoLayout.AddChidren(btnRemoteAuto);

          var textGroupName = new Button
          {
            X = textGatewayID.X,
            Y = autoLayout.Bottom + Application.GetRealHeight(20),
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(49),
            Width = Application.GetRealWidth(360),
            TextID = MyInternationalizationString.GroupName
                          ,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(textGroupName);

          var etGroupName = new EditText
          {

            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),

            Y = textGroupName.Bottom + Application.GetRealHeight(2),
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etGroupName);

          var textProjectName = new Button
          {
            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(40),
            Width = Application.GetRealWidth(360),
            TextID = MyInternationalizationString.ProjectName,
            Y = etGroupName.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(textProjectName);

          var etProjectName = new EditText
          {

            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),

            Y = textProjectName.Bottom + Application.GetRealHeight(2),
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etProjectName);
          var textUserName = new Button
          {
            X = textProjectName.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.UserName,
            Y = etProjectName.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(textUserName);

          var etUserName = new EditText
          {

            X = textProjectName.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),

            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            Y = textUserName.Bottom + Application.GetRealHeight(2),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etUserName);

          var textPassWrod = new Button
          {
            X = textProjectName.X,
            Y = etUserName.Bottom + Application.GetRealHeight(2),
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.PassWrod,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(textPassWrod);

          var etGatewayPassWrod = new EditText
          {

            X = textProjectName.X,
            Y = textPassWrod.Bottom + Application.GetRealHeight(2),
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),

            Text = gatewayDevice.Password,
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etGatewayPassWrod);

          var btnServerIP = new Button
          {
            X = textProjectName.X,
            Y = etGatewayPassWrod.Bottom + Application.GetRealHeight(2),
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.ServerIP,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(btnServerIP);

          var etServerIP = new EditText
          {

            X = textProjectName.X,
            Y = btnServerIP.Bottom + Application.GetRealHeight(2),
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(300),

            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etServerIP);

          var etServerIPPoint = new EditText
          {

            X = etServerIP.Right + 2,
            Y = etServerIP.Y,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(140) - 2,

            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etServerIPPoint);

          var btnAlternativeServerIP = new Button
          {
            X = textProjectName.X,
            Y = etServerIP.Bottom + Application.GetRealHeight(2),
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(440),
            TextID = MyInternationalizationString.AlternativeServerIP,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(btnAlternativeServerIP);

          var etAlternativeServerIP = new EditText
          {

            X = textProjectName.X,
            Y = btnAlternativeServerIP.Bottom + Application.GetRealHeight(2),
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(300),

            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(etAlternativeServerIP);


          var etAlternativeServerIPPoint = new EditText
          {

            X = etAlternativeServerIP.Right + 2,
            Y = etAlternativeServerIP.Y,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(140) - 2,

            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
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
            TextID = MyInternationalizationString.SAVE,
            Y = etAlternativeServerIP.Bottom + Application.GetRealHeight(20),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRemoteAccessBody.AddChidren(btnGatewaySave);


          flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);


          // Both arrays are filled by the background task. The remote check button and the remote
          // Save handler are attached only when both replies arrived. Without them those buttons
          // do nothing.
          byte[] gatewayBytes = null;
          byte[] serverIPBytes = null;

          Task.Run(() =>
          {

            gatewayBytes = Control.ControlBytesSendHasReturn(Command.ReadGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
            serverIPBytes = Control.ControlBytesSendHasReturn(Command.ReadGatewayServerIP, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);
            // The raw model-info reply is written to a file named after the gateway name and
            // subnet ID. The write happens even when the reply is null.
            FileUtils.WriteFileByBytes(@"Remote_GatewayBytes_" + gatewayDevice.Name + "_" + gatewayDevice.SubnetID.ToString(), gatewayBytes);

            if (gatewayBytes != null && serverIPBytes != null)
            {
              Application.RunOnMainThread(() =>
              {
                // Byte 0 of the model-info block is the remote mode. Zero means off and anything
                // else is shown as on.
                int remoteMode = gatewayBytes[0];


                // Layout of the model-info block: 1..20 group name, 21..40 project name, 41..48
                // user name, 49..56 password, each zero padded. The trailing zeros are trimmed
                // here.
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
                     flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);
                     btnRemoteAccessCheck.IsSelected = true;
                     // Turning remote access on writes mode 2 into byte 0 and resends the whole
                     // block. It also records this gateway's equipment file name as the
                     // remote-mode file. Turning it off writes 0 and clears that record.
                     gatewayBytes[0] = gatewayDevice.RometoMode = 2;
                     Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes);
                     UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type + "_" + gatewayDevice.SubnetID + "_" + gatewayDevice.DeviceID;
                     UserConfig.Instance.SaveUserConfig();
                   }
                   else
                   {
                     flRemoteAccessBody.Height = Application.GetRealHeight(0);
                     btnRemoteAccessCheck.IsSelected = false;
                     gatewayBytes[0] = gatewayDevice.RometoMode = 0;
                     Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes);
                     UserConfig.Instance.RemoteModeFile = "";
                     UserConfig.Instance.SaveUserConfig();

                   }
                   FileUtils.SaveEquipmentMessage(gatewayDevice);

                 };

                // Layout of the server block: 0..3 primary IP, 4..5 primary port high/low, 6..9
                // alternative IP, 10..11 alternative port. For example, 39 and 15 give 39*256+15 =
                // 9999.
                string serverIP = serverIPBytes[0].ToString() + "." + serverIPBytes[1].ToString() + "." + serverIPBytes[2].ToString() + "." + serverIPBytes[3].ToString();
                string serverIP1Point = (serverIPBytes[4] * 256 + serverIPBytes[5]).ToString();
                string alternativeServerIP = serverIPBytes[6].ToString() + "." + serverIPBytes[7].ToString() + "." + serverIPBytes[8].ToString() + "." + serverIPBytes[9].ToString();
                string serverIP2Point = (serverIPBytes[10] * 256 + serverIPBytes[11]).ToString();
                etServerIP.Text = serverIP;
                // A port of 0 is shown as 9999.
                etServerIPPoint.Text = serverIP1Point == "0" ? "9999" : serverIP1Point;
                etAlternativeServerIP.Text = alternativeServerIP;
                etAlternativeServerIPPoint.Text = serverIP2Point == "0" ? "9999" : serverIP2Point;

                btnGatewaySave.MouseUpEventHandler += (sender, e) =>
                {
                  gatewayDevice.Remote_GroupName = etGroupName.Text.Trim();
                  gatewayDevice.Remote_ProjectName = etProjectName.Text.Trim();
                  gatewayDevice.Remote_UserName = etUserName.Text.Trim();
                  gatewayDevice.Remote_Password = etGatewayPassWrod.Text.Trim();
                  // The field text is read here on the main thread. The background task below must
                  // not touch the views.
                  var strServerIP = etServerIP.Text.Split('.');
                  var strServerIP1Point = etServerIPPoint.Text.Trim();
                  var strServerIP1 = etAlternativeServerIP.Text.Split('.');
                  var strServerIP2Point = etAlternativeServerIPPoint.Text.Trim();
                  FileUtils.SaveEquipmentMessage(gatewayDevice);
                  Task.Run(() =>
                  {
                    try
                    {

                      Application.RunOnMainThread(() =>
                      {
                        MainPage.Loading.Start("Sending...");
                      });

                      byte[] bytes1 = new byte[20];
                      var source = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                      Array.Copy(source, 0, bytes1, 0, 20 < source.Length ? 20 : source.Length);

                      byte[] bytes2 = new byte[20];
                      var source2 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                      Array.Copy(source2, 0, bytes2, 0, 20 < source2.Length ? 20 : source2.Length);

                      byte[] bytes3 = new byte[8];
                      var source3 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                      Array.Copy(source3, 0, bytes3, 0, 8 < source3.Length ? 8 : source3.Length);


                      byte[] bytes4 = new byte[8];
                      var source4 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                      Array.Copy(source4, 0, bytes4, 0, 8 < source4.Length ? 8 : source4.Length);



                      // The device MAC reply fills bytes 48..55 of the server payload. A null
                      // reply makes the copy throw, which leads to the bad-data alert.
                      byte[] gatewayMacBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);

                      // Layout of the 56-byte server payload: 0..19 project name, 20..39 group
                      // name, 40..47 user name, 48..55 device MAC. The order is project then
                      // group, the reverse of the gateway block. The password is not included.
                      byte[] sendBytes = new byte[56];
                      Array.Copy(bytes2, 0, sendBytes, 0, 20 < bytes2.Length ? 20 : bytes2.Length);
                      Array.Copy(bytes1, 0, sendBytes, 20, 20 < bytes1.Length ? 20 : bytes1.Length);
                      Array.Copy(bytes3, 0, sendBytes, 40, 8 < bytes3.Length ? 8 : bytes3.Length);
                      Array.Copy(gatewayMacBytes, 0, sendBytes, 48, 8 < gatewayMacBytes.Length ? 8 : gatewayMacBytes.Length);

                      Control control = new Control();
                      // The remote info goes to the app's service address on port 9999, addressed
                      // as subnet and device 251. No reply, or a reply whose first byte is 0,
                      // counts as failure. In that case the gateway is left unchanged.
                      control.Send(new Target
                      {
                        IPEndPoint = new IPEndPoint(IPAddress.Parse(MainPage.SeviceIP), 9999),
                        Command = Command.SendRemoteInfoToServer,
                        SubnetID = 251,
                        DeviceID = 251,
                        AddData = sendBytes
                      }, SendCount.Three, true, false, false, false);
                      byte[] value = control.UsefulBytes;
                      if (value == null || value[0] == 0)
                      {
                        Application.RunOnMainThread(() =>
                        {
                          new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();

                        });
                      }
                      else
                      {
                        // Only after the service accepts are the names and password copied into
                        // the gateway block and sent to the gateway.
                        Array.Copy(bytes1, 0, gatewayBytes, 1, 20 < bytes1.Length ? 20 : bytes1.Length);
                        Array.Copy(bytes2, 0, gatewayBytes, 21, 20 < bytes2.Length ? 20 : bytes2.Length);
                        Array.Copy(bytes3, 0, gatewayBytes, 41, 8 < bytes3.Length ? 8 : bytes3.Length);

                        Array.Copy(bytes4, 0, gatewayBytes, 49, 8 < bytes4.Length ? 8 : bytes4.Length);

                        Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes);
                        // This check runs after the gateway block has already been sent. Malformed
                        // server IP text therefore leaves the new names on the gateway but the
                        // server addresses unchanged.
                        if (strServerIP.Length != 4 || strServerIP1.Length != 4)
                        {
                          throw new Exception();
                        }


                        serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                        serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                        serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                        serverIPBytes[3] = Convert.ToByte(strServerIP[3]);

                        int serverPort = 9999;
                        // Port text that is not a number falls back to 9999. A port above 65535
                        // makes Convert.ToByte(serverPort / 256) throw, which leads to the bad-data alert.
                        if (!int.TryParse(strServerIP1Point, out serverPort))
                        {
                          serverPort = 9999;
                        }
                        serverIPBytes[4] = Convert.ToByte(serverPort / 256);
                        serverIPBytes[5] = Convert.ToByte(serverPort % 256);


                        serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                        serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                        serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                        serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                        int alternativeServerPort = 9999;
                        if (!int.TryParse(strServerIP2Point, out alternativeServerPort))
                        {
                          alternativeServerPort = 9999;
                        }
                        serverIPBytes[10] = Convert.ToByte(alternativeServerPort / 256);
                        serverIPBytes[11] = Convert.ToByte(alternativeServerPort % 256);

                        byte[] resultBytes = Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                        // No reply, or a reply whose first byte is 0xF5, is reported as failure.
                        if (resultBytes == null || resultBytes[0] == 0xF5)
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


                // remoteMode is the mode read at load time. When it is on, byte 0 is set to 2 so that later
                // block writes keep the mode at 2.
                if (remoteMode == 0)
                {
                  flRemoteAccessBody.Height = Application.GetRealHeight(0);
                  btnRemoteAccessCheck.IsSelected = false;
                }
                else
                {
                  flRemoteAccessBody.Height = btnGatewaySave.Bottom + Application.GetRealHeight(20);
                  btnRemoteAccessCheck.IsSelected = true;
                  UserConfig.Instance.RemoteModeFile = "Equipment_" + gatewayDevice.Type + "_" + gatewayDevice.SubnetID + "_" + gatewayDevice.DeviceID;
                  UserConfig.Instance.SaveUserConfig();
                  gatewayBytes[0] = 2;
                }

              });
            }
          });

          btnRemoteAuto.MouseUpEventHandler += (sender, e) =>
          {
            Dialog dialogRemoteAuto = new Dialog();
            FrameLayout gRemoteAuto = new FrameLayout
            {
              Width = Application.GetRealWidth(400),
              Height = Application.GetRealHeight(370),
              Gravity = Gravity.Center,
              Radius = 5,
              BorderColor = SkinStyle.Current.Transparent,
              BorderWidth = 0,
              BackgroundColor = SkinStyle.Current.DialogColor
                                         ,
            };
            dialogRemoteAuto.AddChidren(gRemoteAuto);
            Button btnRemoteAutoTitle = new Button
            {
              Height = Application.GetRealHeight(80),
              BackgroundColor = SkinStyle.Current.DialogTitle,
              TextID = MyInternationalizationString.RemotePassword,
              TextColor = SkinStyle.Current.DialogTextColor,
              TextAlignment = TextAlignment.Center,
            };
            gRemoteAuto.AddChidren(btnRemoteAutoTitle);
            var etRemoteAutoPW = new EditText
            {
              Gravity = Gravity.Center,
              Height = Application.GetRealHeight(55),
              Width = Application.GetRealWidth(300),
              BorderColor = SkinStyle.Current.BorderColor,
              TextAlignment = TextAlignment.Center,
              BorderWidth = 1,
              Radius = 5,
              TextColor = SkinStyle.Current.TextColor,
            };
            gRemoteAuto.AddChidren(etRemoteAutoPW);

            FrameLayout flRemoteAutoBottom = new FrameLayout
            {
              Y = Application.GetRealHeight(290),
              Height = Application.GetRealHeight(83),
              BackgroundColor = SkinStyle.Current.LineColor
                                         ,
            };
            gRemoteAuto.AddChidren(flRemoteAutoBottom);
            var btnRemotAutocancel = new Button
            {
              Width = Application.GetRealWidth(200),
              BackgroundColor = SkinStyle.Current.DialogTitle,
              TextID = MyInternationalizationString.cancel,
              TextAlignment = TextAlignment.Center,
            };
            flRemoteAutoBottom.AddChidren(btnRemotAutocancel);
            btnRemotAutocancel.MouseUpEventHandler += (sender, e) =>
            {
              dialogRemoteAuto.Close();
            };
            var btnRemotAutoSure = new Button
            {
              X = btnRemotAutocancel.Right + 1,
              Width = Application.GetRealWidth(200),
              BackgroundColor = SkinStyle.Current.DialogTitle,
              TextID = MyInternationalizationString.Confrim,
              TextAlignment = TextAlignment.Center,
            };
            flRemoteAutoBottom.AddChidren(btnRemotAutoSure);
            btnRemotAutoSure.MouseUpEventHandler += (sender, e) =>
            {
              // The automatic setup needs at least 6 characters of password. Only the first 8
              // bytes are ever sent.
              if (etRemoteAutoPW.Text.Trim().Length < 6)
              {
                new Tip
                {
                  MaxWidth = 250,
                  Text = Language.StringByID(MyInternationalizationString.PasswordLenghtTip),
                  Direction = AMPopTipDirection.Bottom,
                  CloseTime = 3
                }.Show(etRemoteAutoPW);
                return;
              }

              gatewayDevice.Remote_GroupName = etGroupName.Text = UserConfig.Instance.CurrentRegion.Name;
              gatewayDevice.Remote_ProjectName = etProjectName.Text = UserConfig.Instance.CurrentRegion.Name;
              gatewayDevice.Remote_UserName = etUserName.Text = "Admin";
              gatewayDevice.Remote_Password = etGatewayPassWrod.Text = etRemoteAutoPW.Text.Trim();

              // Automatic setup uses the app's service address as both the primary and the
              // alternative server. Both ports are fixed at 9999.
              var strServerIP = MainPage.SeviceIP.Split('.');
              var strServerIP1 = MainPage.SeviceIP.Split('.');


              etServerIP.Text = etAlternativeServerIP.Text = MainPage.SeviceIP;
              etServerIPPoint.Text = etAlternativeServerIPPoint.Text = "9999";

              Task.Run(() =>
              {
                try
                {

                  Application.RunOnMainThread(() =>
                  {
                    MainPage.Loading.Start("Sending...");
                  });

                  byte[] bytes1 = new byte[20];
                  var source = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_GroupName);
                  Array.Copy(source, 0, bytes1, 0, 20 < source.Length ? 20 : source.Length);

                  byte[] bytes2 = new byte[20];
                  var source2 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_ProjectName);
                  Array.Copy(source2, 0, bytes2, 0, 20 < source2.Length ? 20 : source2.Length);

                  byte[] bytes3 = new byte[8];
                  var source3 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_UserName);
                  Array.Copy(source3, 0, bytes3, 0, 8 < source3.Length ? 8 : source3.Length);


                  byte[] bytes4 = new byte[8];
                  var source4 = CommonPage.MyEncodingGB2312.GetBytes(gatewayDevice.Remote_Password);
                  Array.Copy(source4, 0, bytes4, 0, 8 < source4.Length ? 8 : source4.Length);

                  byte[] gatewayMacBytes = Control.ControlBytesSendHasReturn(Command.ReadDeviceMac, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[0]);

                  byte[] sendBytes = new byte[56];
                  Array.Copy(bytes2, 0, sendBytes, 0, 20 < bytes2.Length ? 20 : bytes2.Length);
                  Array.Copy(bytes1, 0, sendBytes, 20, 20 < bytes1.Length ? 20 : bytes1.Length);
                  Array.Copy(bytes3, 0, sendBytes, 40, 8 < bytes3.Length ? 8 : bytes3.Length);
                  Array.Copy(gatewayMacBytes, 0, sendBytes, 48, 8 < gatewayMacBytes.Length ? 8 : gatewayMacBytes.Length);

                  Control control = new Control();
                  control.Send(new Target
                  {
                    IPEndPoint = new IPEndPoint(IPAddress.Parse(MainPage.SeviceIP), 9999),
                    Command = Command.SendRemoteInfoToServer,
                    SubnetID = 251,
                    DeviceID = 251,
                    AddData = sendBytes
                  }, SendCount.Three, true, false, false, false);
                  byte[] value = control.UsefulBytes;

                  if (value == null || value[0] == 0)
                  {
                    Application.RunOnMainThread(() =>
                    {
                      new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();

                    });
                  }
                  else
                  {

                    Array.Copy(bytes1, 0, gatewayBytes, 1, 20 < bytes1.Length ? 20 : bytes1.Length);
                    Array.Copy(bytes2, 0, gatewayBytes, 21, 20 < bytes2.Length ? 20 : bytes2.Length);
                    Array.Copy(bytes3, 0, gatewayBytes, 41, 8 < bytes3.Length ? 8 : bytes3.Length);

                    Array.Copy(bytes4, 0, gatewayBytes, 49, 8 < bytes4.Length ? 8 : bytes4.Length);


                    Control.ControlBytesSend(Command.SetGateWayModelInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, gatewayBytes);
                    if (strServerIP.Length != 4 || strServerIP1.Length != 4)
                    {
                      throw new Exception();
                    }


                    serverIPBytes[0] = Convert.ToByte(strServerIP[0]);
                    serverIPBytes[1] = Convert.ToByte(strServerIP[1]);
                    serverIPBytes[2] = Convert.ToByte(strServerIP[2]);
                    serverIPBytes[3] = Convert.ToByte(strServerIP[3]);

                    int serverPort = 9999;
                    // 9999 / 256 = 39 and 9999 % 256 = 15.
                    serverIPBytes[4] = Convert.ToByte(serverPort / 256);
                    serverIPBytes[5] = Convert.ToByte(serverPort % 256);


                    serverIPBytes[6] = Convert.ToByte(strServerIP1[0]);
                    serverIPBytes[7] = Convert.ToByte(strServerIP1[1]);
                    serverIPBytes[8] = Convert.ToByte(strServerIP1[2]);
                    serverIPBytes[9] = Convert.ToByte(strServerIP1[3]);
                    int alternativeServerPort = 9999;
                    serverIPBytes[10] = Convert.ToByte(alternativeServerPort / 256);
                    serverIPBytes[11] = Convert.ToByte(alternativeServerPort % 256);


                    byte[] resultBytes = Control.ControlBytesSendHasReturn(Command.SetGateWayModelInternetInfo, gatewayDevice.SubnetID, gatewayDevice.DeviceID, serverIPBytes);
                    if (resultBytes == null || resultBytes[0] == 0xF5)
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

                        // In automatic setup, the local file is saved and the dialog closed only
                        // when the gateway accepts the server block.
                        FileUtils.SaveEquipmentMessage(gatewayDevice);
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


          RowLayout radioParameter = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(radioParameter);

          var btnRadioParameter = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetRealHeight(66),
            Width = Application.GetRealWidth(66),
            UnSelectedImagePath = "Item/Wireless.png",
            SelectedImagePath = "Item/WirelessSelected.png",
            Gravity = Gravity.Left
          };
          radioParameter.AddChidren(btnRadioParameter);

          var textRadioParameter = new Button
          {
            X = Application.GetRealWidth(11) + btnRadioParameter.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(500),
            TextID = MyInternationalizationString.RadioParameters,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          radioParameter.AddChidren(textRadioParameter);

          var btnMoreRadioParameter = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          btnMoreRadioParameter.X = radioParameter.Width - btnMoreRadioParameter.Width - Application.GetRealWidth(30);
          btnMoreRadioParameter.MouseUpEventHandler += (sender, e) =>
            {
              new Tip
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.GatewayConfigHelp),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };
          radioParameter.AddChidren(btnMoreRadioParameter);

          FrameLayout flRadioParameterBody = new FrameLayout
          {
            Height = Application.GetRealHeight(598),
            Width = LayoutParams.MatchParent
          };
          sView.AddChidren(flRadioParameterBody);

          var textBand = new Button
          {
            X = textGatewayID.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(60),
            Width = Application.GetRealWidth(130),
            TextID = MyInternationalizationString.Band,
            Y = Application.GetRealHeight(20),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRadioParameterBody.AddChidren(textBand);

          // For any language other than English or Chinese, the three band names stay null.
          string[] bandNames = new string[3];
          if (Language.CurrentLanguage == "English")
          {
            bandNames[0] = "WPAN (China)";
            bandNames[1] = "SRD (European)";
            bandNames[2] = "ISM (North_American)";
          }
          else if (Language.CurrentLanguage == "Chinese")
          {
            bandNames[0] = "WPAN(中国)";
            bandNames[1] = "SRD(欧洲)";
            bandNames[2] = "ISM(美国)";
          }

          var spBand = new Spinner
          {
            X = textBand.Right + Application.GetRealWidth(5),
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(310),
            Y = Application.GetRealHeight(30)
          };
          spBand.AdapterStr = bandNames;
          spBand.SelectedItemChanged += (sender, e) =>
          {
            Utlis.WriteLine(e);
            // The spinner row index is stored directly as the band value, 0..2.
            gatewayDevice.WirelessBand = (byte)e;
          };
          flRadioParameterBody.AddChidren(spBand);
          try
          {
            // The saved band is applied after the handler is attached, so the handler may fire and
            // write the same value back.
            spBand.CurrentRow = Convert.ToInt32(gatewayDevice.WirelessBand);
          }
          catch { }

          var textChannel = new Button
          {
            X = textBand.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(130),
            TextID = MyInternationalizationString.Channel,
            Y = textBand.Bottom + Application.GetRealHeight(12),
            TextColor = SkinStyle.Current.TextColor1,
          };
          textChannel.Text += ":";
          flRadioParameterBody.AddChidren(textChannel);

          // The channel names are chosen once, from the band saved when the page opened. Picking a
          // different band here does not rebuild this list. A band outside 0..2 leaves all 13
          // entries null.
          string[] channelNames = new string[13];
          if (gatewayDevice.WirelessBand == 0)
          {
            channelNames[0] = "780MHz";
            channelNames[1] = "782MHz";
            channelNames[2] = "784MHz";
            channelNames[3] = "786MHz";
            channelNames[4] = "770MHz";
            channelNames[5] = "772MHz";
            channelNames[6] = "774MHz";
            channelNames[7] = "776MHz";
            channelNames[8] = "778MHz";
            channelNames[9] = "788MHz";
            channelNames[10] = "790MHz";
            channelNames[11] = "792MHz";
            channelNames[12] = "794MHz";
          }
          else if (gatewayDevice.WirelessBand == 1)
          {
            channelNames[0] = "864MHz";
            channelNames[1] = "866MHz";
            channelNames[2] = "868MHz";
            channelNames[3] = "870MHz";
            channelNames[4] = "858MHz";
            channelNames[5] = "860MHz";
            channelNames[6] = "862MHz";
            channelNames[7] = "872MHz";
            channelNames[8] = "874MHz";
            channelNames[9] = "876MHz";
            channelNames[10] = "878MHz";
            channelNames[11] = "880MHz";
            channelNames[12] = "882MHz";
          }
          else if (gatewayDevice.WirelessBand == 2)
          {
            channelNames[0] = "904MHz";
            channelNames[1] = "906MHz";
            channelNames[2] = "908MHz";
            channelNames[3] = "910MHz";
            channelNames[4] = "912MHz";
            channelNames[5] = "914MHz";
            channelNames[6] = "916MHz";
            channelNames[7] = "918MHz";
            channelNames[8] = "920MHz";
            channelNames[9] = "922MHz";
            channelNames[10] = "924MHz";
            channelNames[11] = "926MHz";
            channelNames[12] = "928MHz";
          }

          var spChannel = new Spinner
          {
            X = spBand.X,
            Height = Application.GetRealHeight(60),
            Width = Application.GetRealWidth(310),
            Y = textChannel.Y + Application.GetRealHeight(5)
          };
          spChannel.AdapterStr = channelNames;
          spChannel.SelectedItemChanged += (sender, e) =>
          {
            Utlis.WriteLine(e);
            // The channel row index, 0..12, is stored as the channel value. Row order is not
            // frequency order; for example, band 0 row 4 is 770MHz.
            gatewayDevice.WirelessChannel = (byte)e;
          };
          flRadioParameterBody.AddChidren(spChannel);
          try
          {
            spChannel.CurrentRow = Convert.ToInt32(gatewayDevice.WirelessChannel);
          }
          catch { }

          var textWirelessPassword = new Button
          {
            X = textBand.X,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(130),
            TextID = MyInternationalizationString.PassWrod,
            Y = textChannel.Bottom + Application.GetRealHeight(22),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRadioParameterBody.AddChidren(textWirelessPassword);

          var etWirelessPassword = new EditText
          {
            X = spBand.X,
            Y = spChannel.Bottom + Application.GetRealHeight(12),
            Text = gatewayDevice.WirelessPassword,
            TextAlignment = TextAlignment.Left,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(310),
            BorderColor = SkinStyle.Current.BorderColor,
            BorderWidth = 1,
            Radius = 5,
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRadioParameterBody.AddChidren(etWirelessPassword);

          Button btnRadioSave = new Button
          {
            X = Application.CurrentWidth / 2 - 30,
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(98),
            BackgroundColor = SkinStyle.Current.ButtonColor,
            SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
            BorderWidth = 1,
            Radius = 5,
            BorderColor = SkinStyle.Current.Transparent,
            TextID = MyInternationalizationString.SAVE,
            Y = etWirelessPassword.Bottom + Application.GetRealHeight(20),
            TextColor = SkinStyle.Current.TextColor1,
          };
          flRadioParameterBody.AddChidren(btnRadioSave);
          flRadioParameterBody.Height = btnRadioSave.Bottom + Application.GetRealHeight(20);
          btnRadioSave.MouseUpEventHandler += (sender, e) =>
          {
            // Save sends the full 78-byte record built from the device object's current fields.
            UpdateOnePorWirelessFR(gatewayDevice);
          };


          RowLayout gatewayMapping = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(gatewayMapping);

          var btnGatewayMapping = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetRealHeight(66),
            Width = Application.GetRealWidth(66),
            UnSelectedImagePath = "Item/GatewayMapping.png",
            SelectedImagePath = "Item/GatewayMappingSelected.png",
            Gravity = Gravity.Left,
          };
          btnGatewayMapping.MouseUpEventHandler += (sender, e) =>
          {
            ShowWirelessConfigDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);
          };
          gatewayMapping.AddChidren(btnGatewayMapping);

          var textAssignedAddress = new Button
          {
            X = Application.GetRealWidth(11) + btnGatewayMapping.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(400),
            TextID = MyInternationalizationString.PairingOfWirelessDevices,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          gatewayMapping.AddChidren(textAssignedAddress);

          textAssignedAddress.MouseUpEventHandler += (sender, e) =>
          {
            ShowWirelessConfigDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);

          };

          var btnMoreGatewayMapping = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          btnMoreGatewayMapping.X = btnMoreRemote.X;
          gatewayMapping.AddChidren(btnMoreGatewayMapping);
          btnMoreGatewayMapping.MouseUpEventHandler += (sender, e) =>
            {

              new Tip
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.GatewayConfigHelp),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };


          RowLayout distributionOfDeviceAddress = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(distributionOfDeviceAddress);

          var btnDistributionOfDeviceAddress = new Button
          {
            X = Application.GetRealWidth(15),
            Height = Application.GetMinRealAverage(66),
            Width = Application.GetMinRealAverage(66),
            UnSelectedImagePath = "Item/RedistributionAddress.png",
            SelectedImagePath = "Item/RedistributionAddressSelected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          distributionOfDeviceAddress.AddChidren(btnDistributionOfDeviceAddress);

          var textDistributionOfDeviceAddress = new Button
          {
            X = Application.GetRealWidth(11) + btnDistributionOfDeviceAddress.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(400),
            TextID = MyInternationalizationString.DistributionOfDeviceAddress,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          distributionOfDeviceAddress.AddChidren(textDistributionOfDeviceAddress);


          btnDistributionOfDeviceAddress.MouseUpEventHandler += (sender, e) =>
            {
              ShowAssignedAddressDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);
            };
          textDistributionOfDeviceAddress.MouseUpEventHandler += (sender, e) =>
           {
             ShowAssignedAddressDialog(gatewayDevice.SubnetID, gatewayDevice.DeviceID);
           };

          var btnMoreAssignedAddress = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          btnMoreAssignedAddress.X = btnMoreRemote.X;
          distributionOfDeviceAddress.AddChidren(btnMoreAssignedAddress);
          btnMoreAssignedAddress.MouseUpEventHandler += (sender, e) =>
            {

              new Tip
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.SearchEquipmentHelp),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };

          gatewayInfoSwitch.MouseUpEventHandler += (sender, e) =>
          {
            gatewayInfoSwitch.IsSelected = !gatewayInfoSwitch.IsSelected;
            if (gatewayInfoSwitch.IsSelected)
            {
              // Showing the info sizes the scroll view to end at the radio body. Hiding it
              // collapses the scroll view to height 0.
              sView.Height = flRadioParameterBody.Bottom - frameLayoutGatewayID.X;
            }
            else
            {
              sView.Height = 0;
            }
          };


          RowLayout searchEquipment = new RowLayout
          {
            Height = Application.GetRealHeight(98),
            Width = LayoutParams.MatchParent,
            BackgroundColor = SkinStyle.Current.MainColor
          };
          sView.AddChidren(searchEquipment);

          var btnAddSearchEquipment = new Button
          {
            X = Application.GetRealWidth(17),
            Height = Application.GetRealHeight(55),
            Width = Application.GetRealWidth(55),
            UnSelectedImagePath = "Item/+.png",
            SelectedImagePath = "Item/+Selected.png",
            Gravity = Gravity.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          searchEquipment.AddChidren(btnAddSearchEquipment);

          var textSearchEquipment = new Button
          {
            X = Application.GetRealWidth(11) + btnAddSearchEquipment.Right,
            Height = Application.GetRealHeight(41),
            Width = Application.GetRealWidth(400),
            TextID = MyInternationalizationString.GatewayList,
            Gravity = Gravity.Left,
            TextAlignment = TextAlignment.Left,
            TextColor = SkinStyle.Current.TextColor1,
          };
          searchEquipment.AddChidren(textSearchEquipment);

          var btnMoreSearchEquipment = new Button
          {
            Height = Application.GetMinRealAverage(98),
            Width = Application.GetMinRealAverage(76),
            UnSelectedImagePath = "Item/Help.png",
            SelectedImagePath = "Item/HelpSelected.png",
            Gravity = Gravity.Left,
            X = btnMoreNetworkParameter.X,
            TextColor = SkinStyle.Current.TextColor1,
          };
          searchEquipment.AddChidren(btnMoreSearchEquipment);
          btnMoreSearchEquipment.MouseUpEventHandler += (sender, e) =>
            {

              new Tip
              {
                MaxWidth = 150,
                Text = Language.StringByID(MyInternationalizationString.DistributionMACHelp),
                Direction = AMPopTipDirection.Bottom,
                CloseTime = 4
              }.Show(sender as View);
            };

          FrameLayout flSearchEquipmentBody = new FrameLayout
          {
            Height = Application.GetRealHeight(60),
            Width = LayoutParams.MatchParent
          };
          textSearchEquipment.MouseUpEventHandler += (sender, e) =>
            {
              UpdataGatewayList(btnMoreSearchEquipment.X, flSearchEquipmentBody, gatewayDevice.MAC);
            };
          btnAddSearchEquipment.MouseUpEventHandler += (sender, e) =>
            {
              UpdataGatewayList(btnMoreSearchEquipment.X, flSearchEquipmentBody, gatewayDevice.MAC);
            };
          gatewayMapping.MouseUpEventHandler += (sender, e) =>
            {
              UpdataGatewayList(btnMoreSearchEquipment.X, flSearchEquipmentBody, gatewayDevice.MAC);
            };



          // The device-list body stays at 60 high until a list refresh fills it and sets its
          // height.
          sView.AddChidren(flSearchEquipmentBody);



          // The refresh bar sits directly below the 844-high scroll view.
          var refreshLayout = new FrameLayout { Height = Application.GetRealHeight(90), Y = Application.GetRealHeight(844) };

          AddChidren(refreshLayout);
          {

            var btnRefresh = new Button
            {
              Width = LayoutParams.MatchParent,
              Height = LayoutParams.MatchParent,
              TextID = MyInternationalizationString.ReFresh,
              TextAlignment = TextAlignment.Center,
              TextColor = SkinStyle.Current.TextColor1,
              BackgroundColor = SkinStyle.Current.MainColor
            };
            refreshLayout.AddChidren(btnRefresh);
            btnRefresh.MouseUpEventHandler += (sender, e) =>
              {

                Application.RunOnMainThread(() =>
                {
                  MainPage.Loading.Start();
                  System.Threading.Tasks.Task.Run(() =>
                  {
                    // Refresh clears the gateway list and re-reads the gateway. It then rebuilds
                    // the page from the locally saved record, not from the reply.
                    CommonPage.GateWayList.Clear();
                    CommonPage.RandomHigh = (byte)new Random().Next(255);
                    CommonPage.RandomLow = (byte)new Random().Next(255);
                    Control.ControlBytesSendHasReturn(Command.ReadGateway, gatewayDevice.SubnetID, gatewayDevice.DeviceID, new byte[] { CommonPage.RandomHigh, CommonPage.RandomLow });
                    string temp = FileUtils.ReadEquipmentMessage(gatewayDevice);
                    var tempGatewayDevice = JsonConvert.DeserializeObject<OnePortWirelessFR>(temp);

                    if (tempGatewayDevice != null)
                    {

                      Application.RunOnMainThread(() =>
                      {
                        ShowWirelessGateway(tempGatewayDevice);
                      });
                    }

                  });
                });

              };

            Button refresh = new Button { Height = 1, BackgroundColor = SkinStyle.Current.White20Transparent };
            refreshLayout.AddChidren(refresh);
          }
          MainPage.Loading.Hide();
        });
      });
    }
 
    private static void ShowWirelessConfigDialog(byte subnetID, byte deviceID)
    {
      Dialog dialog = new Dialog();
      FrameLayout rPasswordWrite = new FrameLayout
      {
        BackgroundColor = SkinStyle.Current.DialogColor,
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(480),
        Gravity = Gravity.Center,
        Radius = 5,
        BorderColor = SkinStyle.Current.Transparent,
        BorderWidth = 0
      };
      dialog.AddChidren(rPasswordWrite);
      var titlePassword = new Button
      {

        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.DialogTitle,
        TextID = MyInternationalizationString.WirelessConfiguration,
        TextAlignment = TextAlignment.Center,
        Enable = false
                                             ,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(titlePassword);


      var btnOpenConfig = new Button
      {
        X = Application.GetRealWidth(30),
        Y = Application.GetRealHeight(205),
        Width = Application.GetRealWidth(420),
        Height = Application.GetRealHeight(65),
        TextID = MyInternationalizationString.Close,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
        Radius = 5,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(btnOpenConfig);
      btnOpenConfig.MouseUpEventHandler += (sender, e) =>
        {
          btnOpenConfig.IsSelected = !btnOpenConfig.IsSelected;
          if (btnOpenConfig.IsSelected)
          {
            // The button toggles between entering config mode and sending the config-success check
            // with payload 1. Each is sent three times.
            Control.ControlBytesSend(Command.GotoConfigMode, subnetID, deviceID, new byte[0], SendCount.Three);
            btnOpenConfig.TextID = MyInternationalizationString.ON;
          }
          else
          {
            Control.ControlBytesSend(Command.CheckConfigSuccess, subnetID, deviceID, new byte[] { 1 }, SendCount.Three);
            btnOpenConfig.TextID = MyInternationalizationString.OFF;
          }
        };

      Button confrim = new Button
      {
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.ButtonColor,
        Y = Application.GetRealHeight(480) - Application.GetRealHeight(85),
        TextID = MyInternationalizationString.Confrim,
        TextAlignment = TextAlignment.Center,
        Radius = 1,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(confrim);
      confrim.MouseUpEventHandler += (s, e1) =>
      {
        dialog.Close();

      };
      dialog.Show();


    }

    public static void ShowAssignedAddressDialog(byte subnetID, byte deviceID)
    {
      // Byte 0 of sendByte is the step code. Bytes 1..4 are filled from gateway replies. The same
      // array is shared by both buttons below.
      byte[] sendByte = new byte[5] { 1, 0, 0, 0, 0 };
      Dialog dialog = new Dialog();
      FrameLayout rPasswordWrite = new FrameLayout
      {

        Gravity = Gravity.Center,
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(480),
        BackgroundColor = SkinStyle.Current.DialogColor,
        Radius = 5,
        BorderWidth = 0,
        BorderColor = SkinStyle.Current.Transparent
      };
      dialog.AddChidren(rPasswordWrite);
      var titlePassword = new Button
      {
        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.DialogTitle,
        TextID = MyInternationalizationString.DistributionOfDeviceAddress,
        TextAlignment = TextAlignment.Center,
        Radius = 1,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(titlePassword);
      Button btnAssigned = new Button
      {
        X = Application.GetRealWidth(30),
        Y = Application.GetRealHeight(125),
        Width = Application.GetRealWidth(420),
        Height = Application.GetRealHeight(80),
        TextID = MyInternationalizationString.AssignedAddressAll,
        TextAlignment = TextAlignment.Center,

        BackgroundColor = SkinStyle.Current.ButtonColor,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(btnAssigned);
      btnAssigned.MouseUpEventHandler += (sender, e) =>
        {
          dialog.Close();
          // 0x81 selects full reassignment, which asks for confirmation first. 1 selects the
          // stepwise additional flow.
          sendByte[0] = 0x81;
          AssignedAddressM(subnetID, deviceID, sendByte);
        };
      Button btnAssigned1 = new Button
      {
        X = Application.GetRealWidth(30),
        Y = btnAssigned.Y + btnAssigned.Height + Application.GetRealHeight(50),
        Width = Application.GetRealWidth(420),
        Height = Application.GetRealHeight(80),
        TextID = MyInternationalizationString.AssignedAddressAdditional,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(btnAssigned1);
      btnAssigned1.MouseUpEventHandler += (sender, e) =>
        {
          sendByte[0] = 1;
          dialog.Close();

          AssignedAddressM(subnetID, deviceID, sendByte);
        };

      Button confrim = new Button
      {
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.ButtonColor,
        Y = Application.GetRealHeight(480) - Application.GetRealHeight(85),
        TextID = MyInternationalizationString.Cancel,
        TextAlignment = TextAlignment.Center,
        Radius = 1,
        TextColor = SkinStyle.Current.TextColor1,
      };
      rPasswordWrite.AddChidren(confrim);
      confrim.MouseUpEventHandler += (s, e1) =>
      {
        dialog.Close();

      };
      dialog.Show();


    }

    public static void AssignedAddressM(Byte subnetID, Byte deviceID, byte[] sendByte)
    {
      Language.StringByID(MyInternationalizationString.NewEquipmentNotConnected);




      // A step code of 1 goes to the stepwise dialog. Any other code goes to the confirmed full
      // reassignment.
      if (sendByte[0] == 1)
      {
        AssignedAddressAdditional(subnetID, deviceID, sendByte);
        return;
      }
      Task.Run(() =>
      {
        Application.RunOnMainThread(() =>
        {
          Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipAssignedAddress), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
          alert.ResultEventHandler += (sender2, e2) =>
          {
            if (e2)
            {
              MainPage.Loading.Start();


              // Before a full reassignment, cached Equipment files with 4 or 5 underscore parts on
              // this subnet are deleted. Bus and wireless gateway records are kept.
              var files = FileUtils.ReadFiles(true);
              foreach (var item in files)
              {
                string[] pp = item.Split('_');
                if (pp.Length == 4 || pp.Length == 5)
                {
                  if (pp[0] == "Equipment")
                  {
                    if (pp[1] != typeof(OnePortBus).Name && pp[1] != typeof(OnePortWirelessFR).Name)
                    {
                      if (pp[2] == subnetID.ToString())
                      {
                        FileUtils.DeleteFile(item);
                      }
                    }
                  }
                }
              }

              Task.Run(() =>
                 {
                   try
                   {
                     // Handshake: send the step code, copy reply bytes 1..4 into the request,
                     // raise the code by one, and send again. With 0x81 the second request carries
                     // 0x82.
                     byte[] result = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, new byte[] { sendByte[0] });
                     if (result != null)
                     {
                       sendByte[0]++;




                       Array.Copy(result, 1, sendByte, 1, 4);

                       result = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, sendByte);

                       if (result == null)
                       {
                         Application.RunOnMainThread(() =>
                         {
                           MainPage.Loading.Hide();
                           new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                         });
                       }

                       // The exchange repeats with code 1 then 2, using the same copying of bytes
                       // 1..4.
                       result = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, new byte[] { 0x01 });
                       Array.Copy(result, 1, sendByte, 1, 4);
                       sendByte[0] = 0x02;
                       result = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, sendByte);


                       if (result != null)
                       {

                         // This waits about 9 seconds, polling every 98 ms. CommonPage.dt is
                         // shared, so anything that resets it while the loop runs lengthens the
                         // wait.
                         CommonPage.dt = DateTime.Now;
                         while (true)
                         {

                           if ((DateTime.Now - CommonPage.dt).TotalSeconds > 9 + 0)
                           {
                             break;
                           }
                           Thread.Sleep(98);
                         }
                       }

                     }
                     else
                     {
                       Application.RunOnMainThread(new Action(() =>
                            {
                              new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();

                            }));
                     }
                   }
                   catch { }
                   finally
                   {
                     Application.RunOnMainThread(() =>
                     {
                       MainPage.Loading.Hide();
                     });
                   }
                 });
            }

          };
          alert.Show();

        });
      });
    }

    public static void AssignedAddressAdditional(byte subnetID, byte deviceID, byte[] sendByte)
    {
      Dialog dialog = new Dialog
      {
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(680),
        BackgroundColor = SkinStyle.Current.DialogColor,
      };

      var title = new Button
      {
        Width = dialog.Width,
        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.DialogTitle,
        TextID = MyInternationalizationString.AssignedAddressAdditional,
        TextAlignment = TextAlignment.Center,
        Radius = 1,
        TextColor = SkinStyle.Current.DialogTextColor,
      };
      dialog.AddChidren(title);

      Button btnAssigned = new Button
      {
        Y = Application.GetRealHeight(95),
        X = Application.GetRealWidth(40),
        Width = Application.GetRealWidth(400),
        Height = Application.GetRealHeight(100),
        TextID = MyInternationalizationString.NewEquipmentNotConnected,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        SelectedBackgroundColor = SkinStyle.Current.Transparent,
        TextColor = SkinStyle.Current.TextColor1,
        SelectedTextColor = SkinStyle.Current.TextColor1,
      };
      dialog.AddChidren(btnAssigned);
      Button btnAssigned1 = new Button
      {
        Y = btnAssigned.Bottom + Application.GetRealHeight(10),
        X = Application.GetRealWidth(40),
        Width = Application.GetRealWidth(400),
        Height = Application.GetRealHeight(100),

        TextID = MyInternationalizationString.RefreshDeviceList,
        Visible = false,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        SelectedBackgroundColor = SkinStyle.Current.Transparent,
        TextColor = SkinStyle.Current.TextColor1,
        SelectedTextColor = SkinStyle.Current.TextColor1,
      };
      dialog.AddChidren(btnAssigned1);


      Button btnAssigned3 = new Button
      {
        Y = btnAssigned1.Bottom + Application.GetRealHeight(10),
        X = Application.GetRealWidth(40),
        Width = Application.GetRealWidth(400),
        Height = Application.GetRealHeight(120),
        Visible = false,
        TextID = MyInternationalizationString.PleaseAccessNeedToAddEquipment,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        SelectedBackgroundColor = SkinStyle.Current.Transparent,
        TextColor = SkinStyle.Current.TextColor1,
        SelectedTextColor = SkinStyle.Current.TextColor1,
      };
      dialog.AddChidren(btnAssigned3);
      Button btnAssigned4 = new Button
      {
        Y = btnAssigned3.Bottom + Application.GetRealHeight(10),
        X = Application.GetRealWidth(40),
        Width = Application.GetRealWidth(400),
        Height = Application.GetRealHeight(120),
        Visible = false,
        TextID = MyInternationalizationString.StartAllocatingAddresses,
        TextAlignment = TextAlignment.Center,
        BackgroundColor = SkinStyle.Current.ButtonColor,
        SelectedBackgroundColor = SkinStyle.Current.Transparent,
        TextColor = SkinStyle.Current.TextColor1,
        SelectedTextColor = SkinStyle.Current.TextColor1,
      };
      dialog.AddChidren(btnAssigned4);




      btnAssigned.MouseUpEventHandler += (sender, e) =>
        {
          // Each step disables its own button, adds a tick mark, and reveals the next step. Step 2
          // waits for the gateway to answer.
          btnAssigned.Enable = false;
          btnAssigned.IsSelected = true;
          btnAssigned.Text += "  √";
          btnAssigned1.Visible = true;
        };
      btnAssigned1.MouseUpEventHandler += (sender, e) =>
        {
          Task.Run(() =>
             {
               try
               {
                 Application.RunOnMainThread(() =>
                    {
                      MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    });
                 // Step 2 sends 0x11, then 0x12 with reply bytes 1..4. The 9-second wait runs only
                 // when the second reply echoes 0x12.
                 byte[] bytes = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, new byte[] { 0x11 });
                 if (bytes != null)
                 {
                   bytes = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, new byte[] { 0x12, bytes[1], bytes[2], bytes[3], bytes[4] });
                   if (bytes != null)
                   {
                     if (bytes[0] == 0x12)
                     {
                       CommonPage.dt = DateTime.Now;
                       while (true)
                       {

                         if ((DateTime.Now - CommonPage.dt).TotalSeconds > 9 + 0)
                         {
                           break;
                         }
                         Thread.Sleep(98);
                       }
                     }

                     Application.RunOnMainThread(() =>
                  {
                    btnAssigned1.Enable = false;
                    btnAssigned1.IsSelected = true;
                    btnAssigned3.Visible = true;
                    btnAssigned3.Text += "  √";
                  });
                   }
                   else
                   {
                     Application.RunOnMainThread(() =>
                  {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TheGatewayAssignmentAddressFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                  });
                   }
                 }
                 else
                 {

                   Application.RunOnMainThread(() =>
           {
             new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
           });
                 }


               }
               catch (Exception ex)
               {
                 Utlis.WriteLine(ex.Message);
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

      btnAssigned3.MouseUpEventHandler += (sender, e) =>
      {
        btnAssigned3.Enable = false;
        btnAssigned3.IsSelected = true;
        btnAssigned4.Visible = true;
        btnAssigned4.Text += "  √";
      };
      btnAssigned4.MouseUpEventHandler += (sender, e) =>
          {

            Application.RunOnMainThread(() =>
            {
              Task.Run(() =>
              {
                try
                {
                  Application.RunOnMainThread(() =>
                  {
                    dialog.Close();
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                  });
                  // The final step sends 0x01. If the reply echoes 0x01, sendByte[0] goes from 1
                  // to 2 and carries reply bytes 1..4. The wait runs only when the answer echoes
                  // 0x02.
                  byte[] bytes = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, new byte[] { 0x01 });

                  if (bytes != null && bytes[0] == 0x01)
                  {
                    sendByte[0]++;

                    Array.Copy(bytes, 1, sendByte, 1, 4);

                    bytes = Control.ControlBytesSendHasReturn(Command.AssignedAddress, subnetID, deviceID, sendByte);

                    if (bytes[0] == 0x02)
                    {
                      CommonPage.dt = DateTime.Now;
                      while (true)
                      {

                        if ((DateTime.Now - CommonPage.dt).TotalSeconds > 9 + 0)
                        {
                          break;
                        }
                        Thread.Sleep(98);
                      }
                    }
                  }
                }
                catch { }
                finally
                {
                  Application.RunOnMainThread(() =>
                  {
                    MainPage.Loading.Hide();
                  });
                }
              });
            });

          };

      Button confrim = new Button
      {
        Width = Application.GetRealWidth(480),
        Height = Application.GetRealHeight(85),
        BackgroundColor = SkinStyle.Current.DialogTitle,
        Y = Application.GetRealHeight(680) - Application.GetRealHeight(85),
        TextID = MyInternationalizationString.Cancel,
        TextAlignment = TextAlignment.Center,
        Radius = 1,
        TextColor = SkinStyle.Current.DialogTextColor,
      };
      confrim.MouseUpEventHandler += (s, e1) =>
      {
        dialog.Close();

      };
      dialog.AddChidren(confrim);
      dialog.Show();


    }

    /// <summary>
    /// There is one shared loop-reading thread for all lists. A new list request aborts the
    /// previous thread before starting.
    /// </summary>
    private static Thread th;
    /// <summary>
    /// While Waiting is true, the loop reader pauses between requests.
    /// </summary>
    public static bool Waiting;




    /// <summary>
    /// 根据网关MAC更新设备列表
    /// </summary>
    public static void UpdataGatewayList(int x, FrameLayout flGatewayMapping4, string gateWayMAC)
    {
      flGatewayMapping4.RemoveAll();
      MainPage.Loading.Start();
      var btnDeviceList = new Button
      {
        X = Application.GetRealWidth(50),
        TextAlignment = TextAlignment.Left,
        Height = Application.GetRealHeight(70),
        Width = Application.GetRealWidth(400),
        TextID = MyInternationalizationString.DeviceList,

        Y = Application.GetRealHeight(20),
        TextColor = SkinStyle.Current.TextColor1,
      };
      flGatewayMapping4.AddChidren(btnDeviceList);
      //===================================提示===================
      var tipView = new FrameLayout { Y = btnDeviceList.Bottom, Height = Application.GetRealHeight(50) };
      flGatewayMapping4.AddChidren(tipView);
      var btnNormal = new Button
      {
        Width = Application.GetRealWidth(30),
        Height = Application.GetRealHeight(30),
        X = Application.GetRealWidth(55),
        Y = Application.GetRealHeight(10),
        BackgroundColor = SkinStyle.Current.TextColor1,
        Radius = 2,
        Enable = false,
        TextColor = SkinStyle.Current.TextColor1,
      };
      tipView.AddChidren(btnNormal);

      var btnNormal1 = new Button
      {
        Width = Application.GetRealWidth(120),
        TextID = MyInternationalizationString.Normal,
        TextAlignment = TextAlignment.Right,
        X = btnNormal.Right + Application.GetRealWidth(5),
        Enable = false,
        TextColor = SkinStyle.Current.TextColor1,
      };
      tipView.AddChidren(btnNormal1);



      var btnNew = new Button
      {
        Width = Application.GetRealWidth(30),
        Height = Application.GetRealHeight(30),
        Radius = 2,
        BackgroundColor = SkinStyle.Current.newDeviceBG,
        X = btnNormal1.Right + Application.GetRealWidth(20),
        Y = btnNormal.Y,

        Enable = false,
        TextColor = SkinStyle.Current.TextColor1,
      };
      tipView.AddChidren(btnNew);

      var btnNew1 = new Button
      {
        Width = Application.GetRealWidth(200),
        TextID = MyInternationalizationString.NewDiscovery,
        TextAlignment = TextAlignment.Right,
        X = btnNew.Right + Application.GetRealWidth(5),
        Enable = false,
        TextColor = SkinStyle.Current.TextColor1,
      };
      tipView.AddChidren(btnNew1);


      var btnLost = new Button
      {
        Width = Application.GetRealWidth(30),
        Height = Application.GetRealHeight(30),
        Radius = 2,
        BackgroundColor = SkinStyle.Current.LostDeviceBG,
        X = btnNew1.Right + Application.GetRealWidth(20),
        Y = btnNew.Y,

        Enable = false
                            ,
      };
      tipView.AddChidren(btnLost);

      var btnLost1 = new Button
      {
        Width = Application.GetRealWidth(120),
        TextID = MyInternationalizationString.Lost,
        TextAlignment = TextAlignment.Right,
        X = btnLost.Right + Application.GetRealWidth(5),
        TextColor = SkinStyle.Current.TextColor1,
        Enable = false,
      };
      tipView.AddChidren(btnLost1);
      int countDevcie = 0;
      CommonPage.FindGatewayChilren = true;
      CommonPage.LocalPhoneFindDevice = true;
      // Known devices are the Equipment files with exactly 4 underscore parts whose last part is
      // not "0".
      var oldFilesList = FileUtils.ReadFiles(true).FindAll(item => item.Split('_')[0] == "Equipment" && item.Split('_').Length == 4 && item.Split('_')[3] != "0");
      if (th != null)
      {
        try { th.Abort(); } catch (System.PlatformNotSupportedException) { }
        th = null;
      }
      ReadDevices(new Action(() =>
                             {
                               List<Common> oldDeviceList = new List<Common>();
                               foreach (var item in oldFilesList)
                               {
                                 byte[] bytes = FileUtils.ReadFile(item);
                                 Common common = null;
                                 common = JsonConvert.DeserializeObject<Common>(CommonPage.MyEncodingUTF8.GetString(bytes));
                                 if (common != null)
                                 {
                                   //添加组网过滤
                                   if (!common.isMixBox)
                                   {
                                     if (common.GatewayMAC == gateWayMAC)
                                     {
                                       oldDeviceList.Add(common);
                                     }
                                   }

                                 }
                               }
                               CommonPage.FindGatewayChilren = false;
                               MainPage.Loading.Hide();
                               // Each device found behind this gateway gets a row. A device absent
                               // from the known list is marked as new. A matched device is removed
                               // from the known list, so whatever remains afterwards is lost.
                               for (int i = 0; i < CommonPage.DeviceList.Count; i++)
                               {
                                 Common common = CommonPage.DeviceList[i];
                                 //添加组网过滤
                                 if (common.Type != DeviceType.MusicModel && common.GatewayMAC == gateWayMAC && common.DeviceID != 0)
                                 {
                                   // Row Y comes from the running count. A skipped mix box undoes
                                   // its increment, so no gap is left.
                                   var r = tipView.Y + ((countDevcie + 1) * Application.GetRealHeight(80));
                                   countDevcie++;
                                   if (common.isMixBox)
                                   {
                                     Utlis.WriteLine("IsMixBox");
                                     countDevcie--;
                                     continue;
                                   }
                                    Button btn1 = new Button { X = Application.GetRealWidth(50), Y = r, Height = Application.GetRealHeight(42), Width = Application.GetRealWidth(42), TextColor = SkinStyle.Current.TextColor1 }, btn2 = new Button();
                                   string strDeviceType = "";

                                   if (common.Type == DeviceType.LightSwitch
                                     || common.Type == DeviceType.LightDimming
                                     || common.Type == DeviceType.LightDALI
                                     || common.Type == DeviceType.LightLogic
                                     || common.Type == DeviceType.LightMixSwitch
                                     || common.Type == DeviceType.LightMixDimming
                                       || common.Type == DeviceType.LightEnergySwitch
                                     )
                                   {
                                     strDeviceType = Language.StringByID(MyInternationalizationString.Lights);
                                     btn1.UnSelectedImagePath = "Item/Light.png";
                                   }
                                   else if (common.Type == DeviceType.HVAC ||
                                     common.Type == DeviceType.ACInfrared ||
                                     common.Type == DeviceType.ACPanel
                                   )
                                   {
                                     btn1.UnSelectedImagePath = "AC/AC.png";

                                     strDeviceType = Language.StringByID(MyInternationalizationString.ACHost);
                                   }
                                   else if (common.Type == DeviceType.CurtainModel ||
                                     common.Type == DeviceType.CurtainTrietex || common.Type == DeviceType.CurtainRoller
                                   )
                                   {
                                     btn1.UnSelectedImagePath = "Curtain/Curtain.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.Curtains);
                                   }
                                   else if (common.Type == DeviceType.ButtonPanel || common.Type == 0)
                                   {
                                     btn1.UnSelectedImagePath = "Item/Panel.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.PanelDevice);
                                   }
                                   else if (common.Type == DeviceType.FoolHeat || common.Type == DeviceType.FoolHeatPanel)
                                   {
                                     btn1.UnSelectedImagePath = "Item/FloorHeating.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.FoolHeat);
                                   }
                                   else if (common.Type == DeviceType.DryContact)
                                   {
                                     btn1.UnSelectedImagePath = "Item/DryContact.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.DryContactPanel);
                                   }
                                   else if (common.Type == DeviceType.InfraredMode)
                                   {
                                     btn1.UnSelectedImagePath = "Item/InfraredModel.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.InfraredCoding);
                                   }

                                   else if (common.Type == DeviceType.ACInfrared)
                                   {
                                     btn1.UnSelectedImagePath = "AC/AC.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.InfraredCoding);
                                   }

                                   else if (common.Type == DeviceType.MusicModel)
                                   {
                                     btn1.UnSelectedImagePath = "Item/Music.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.MusicModel);
                                   }
                                   else if (common.Type == DeviceType.FanModule)
                                   {
                                     btn1.UnSelectedImagePath = "Fan/Fan.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.Fan);
                                   }
                                   else if (common.Type == DeviceType.LogicModule)
                                   {
                                     btn1.UnSelectedImagePath = "Item/LogicModule.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.LogicModule);
                                   }
                                   else if (common.Type == DeviceType.DoorLock)
                                   {
                                     btn1.UnSelectedImagePath = "DoorLockPic/door_lock.png";
                                     strDeviceType = Language.StringByID(MyInternationalizationString.DoorLock);
                                   }



                                   else if (common.Type == DeviceType.SensorLPG
                                     || common.Type == DeviceType.SensorCH4
                                     || common.Type == DeviceType.SensorCOH2
                                     || common.Type == DeviceType.SensorWater
                                     || common.Type == DeviceType.SensorSmoke
                                     || common.Type == DeviceType.SensorMobileDetection
                                     || common.Type == DeviceType.SensorTemperature
                                     || common.Type == DeviceType.SensorHumidity
                                     || common.Type == DeviceType.SensorIllumination
                                     || common.Type == DeviceType.SensorTVOC
                                     || common.Type == DeviceType.SensorPM25
                                     || common.Type == DeviceType.SensorCO2
                                     || common.Type == DeviceType.SensorWindSpeed
                                     || common.Type == DeviceType.SensorWindPressure
                                     || common.Type == DeviceType.SensorLiquidFlow
                                     || common.Type == DeviceType.SensorLiquidPressure
                                     || common.Type == DeviceType.SensorLiquidDepth
                                     || common.Type == DeviceType.SensorRainfall
                                     || common.Type == DeviceType.SensorWeight
                                     || common.Type == DeviceType.SensorHeightLength
                                     || common.Type == DeviceType.SensorVelocity
                                     || common.Type == DeviceType.SensorVibration
                                     || common.Type == DeviceType.SensorVoltage
                                     || common.Type == DeviceType.SensorCurrent
                                     || common.Type == DeviceType.SensorPower
                                       || common.Type == DeviceType.SensorMenciAndwindowMagnetic
                                     )
                                   {
                                     strDeviceType = Language.StringByID(MyInternationalizationString.Sensor);
                                     btn1.UnSelectedImagePath = "Sensor/Sensor.png";
                                   }

                                   else if (common.Type == DeviceType.RCU || common.Type == DeviceType.ZBConverter)
                                   {
                                     btn1.UnSelectedImagePath = "Item/OnePort.png";
                                   }
                                   else if (common.Type == DeviceType.FreshAir)
                                   {
                                     btn1.UnSelectedImagePath = "FreshAir/FreshAir.png";
                                   }
                                   else if (common.Type == DeviceType.Thermostat)
                                   {
                                     btn1.UnSelectedImagePath = "CapillaryAC/CapillaryACIcon.png";
                                   }
                                   else
                                   {
                                     // Types without an icon are skipped. The count has already
                                     // been increased for them, so they leave a gap.
                                     continue;
                                   }

                                   Button btn = new Button
                                   {
                                     X = Application.GetRealWidth(144),
                                     Y = r,
                                     Text = common.Name,
                                     TextAlignment = TextAlignment.Left,
                                     Height = Application.GetRealHeight(42),
                                     Width = Application.GetRealWidth(342),
                                     TextColor = SkinStyle.Current.TextColor1,
                                   };
                                   btn2 = new Button
                                   {
                                     X = x,
                                     Y = r + Application.GetRealHeight(10),
                                     UnSelectedImagePath = "Item/More2.png",
                                     SelectedImagePath = "Item/More2Selected.png",
                                     Height = Application.GetRealHeight(42),
                                     Width = Application.GetRealWidth(40)
                                                             ,
                                     TextColor = SkinStyle.Current.TextColor1,
                                   };
                                   EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
                                   {
                                     btn2.IsSelected = true;
                                     Dialog dialog = new Dialog();
                                     FrameLayout rLightNameEdit = new FrameLayout
                                     {
                                       BackgroundColor = SkinStyle.Current.DialogColor,
                                       Width = Application.GetRealWidth(494),
                                       Height = Application.GetRealHeight(488),
                                       Radius = 5,
                                       BorderColor = SkinStyle.Current.Transparent,
                                       BorderWidth = 0,
                                       Gravity = Gravity.Center
                                                                             ,
                                     };
                                     dialog.AddChidren(rLightNameEdit);

                                     var btnLightNameEditTitle = new Button
                                     {
                                       Height = Application.GetRealHeight(70),
                                       TextAlignment = TextAlignment.Center,
                                       Text = strDeviceType,
                                       BackgroundColor = SkinStyle.Current.DialogTitle,
                                       TextColor = SkinStyle.Current.TextColor1,
                                     };
                                     rLightNameEdit.AddChidren(btnLightNameEditTitle);


                                     var btnLightName = new Button
                                     {
                                       X = Application.GetRealWidth(40),
                                       Y = btnLightNameEditTitle.Bottom + Application.GetRealHeight(10),
                                       Width = dialog.Width - (2 * btnLightNameEditTitle.X),
                                       Height = btnLightNameEditTitle.Height,
                                       TextID = MyInternationalizationString.EquipmentName,
                                       TextAlignment = TextAlignment.Left
                                                       ,
                                       TextColor = SkinStyle.Current.TextColor
                                     };
                                     rLightNameEdit.AddChidren(btnLightName);

                                     var btnChangeName = new EditText
                                     {
                                       X = btnLightName.X,
                                       Y = btnLightName.Bottom + Application.GetRealHeight(10),
                                       Width = Application.GetRealWidth(425),
                                       Height = Application.GetRealHeight(50),
                                       TextAlignment = TextAlignment.Left,
                                       Text = " " + common.Name,
                                       BorderColor = SkinStyle.Current.BorderColor,
                                       BorderWidth = 1,
                                       Radius = 5,
                                       TextColor = SkinStyle.Current.TextColor,
                                     };
                                     rLightNameEdit.AddChidren(btnChangeName);


                                     var btnFindDevcie = new Button
                                     {

                                      
                                       Y = btnChangeName.Bottom + Application.GetRealHeight(50),
                                       Gravity = Gravity.Bottom,
                                       Width = Application.GetRealWidth(300),
                                       Height = Application.GetRealHeight(70),
                                       TextID = MyInternationalizationString.PositioningEquipment,
                                       TextAlignment = TextAlignment.Center,
                                       Radius = (uint)Application.GetRealHeight(5),
                                       BackgroundColor = SkinStyle.Current.DialogTitle,
                                       SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                                       TextColor = SkinStyle.Current.TextColor1,
                                     };
                                     rLightNameEdit.AddChidren(btnFindDevcie);

                                     btnFindDevcie.MouseDownEventHandler += (sender1, e1) =>
                                                                            {
                                                                              btnFindDevcie.IsSelected = true;
                                                                            };
                                     btnFindDevcie.MouseUpEventHandler += (sender1, e1) =>
                                                                          {
                                                                            btnFindDevcie.IsSelected = false;

                                                                            // Positioning sends payload 0x03 three times to the
                                                                            // chosen device.
                                                                            Control.ControlBytesSend(Command.PositioningEquipment, common.SubnetID, common.DeviceID, new byte[] { 0x03 }, SendCount.Three);
                                                                          };
                                     Button btnLightNameEditCancel = new Button
                                     {
                                       Width = Application.GetRealWidth(250),
                                       Height = Application.GetRealHeight(85),
                                       Y = Application.GetRealHeight(405),
                                       BackgroundColor = SkinStyle.Current.DialogTitle,
                                       TextID = MyInternationalizationString.Close,
                                       TextColor = SkinStyle.Current.TextColor1
                                     };
                                     btnLightNameEditCancel.MouseUpEventHandler += (s, e1) =>
                                                                                   {
                                                                                     dialog.Close();
                                                                                     btn2.IsSelected = false;
                                                                                   };
                                     rLightNameEdit.AddChidren(btnLightNameEditCancel);
                                     Button btnLightLine = new Button
                                     {
                                       Width = 1,
                                       Height = btnLightNameEditCancel.Height,
                                       BackgroundColor = SkinStyle.Current.White20Transparent,
                                       X = btnLightNameEditCancel.Right,
                                       Y = btnLightNameEditCancel.Y,
                                       TextColor = SkinStyle.Current.TextColor1
                                     };
                                     rLightNameEdit.AddChidren(btnLightLine);

                                     Button btnLightNameEditConfirm = new Button
                                     {
                                       Width = Application.GetRealWidth(250),
                                       Height = Application.GetRealHeight(85),
                                       X = btnLightLine.Right,
                                       Y = btnLightNameEditCancel.Y,
                                       TextID = MyInternationalizationString.SAVE,
                                       TextColor = SkinStyle.Current.TextColor1,
                                       BackgroundColor = SkinStyle.Current.DialogTitle
                                     };
                                     rLightNameEdit.AddChidren(btnLightNameEditConfirm);
                                     btnLightNameEditConfirm.MouseUpEventHandler += (sender2, e2) =>
                                                                                    {
                                                                                      CommonPage.UpdateRemark(common.SubnetID, common.DeviceID, btnChangeName.Text.Trim());
                                                                                      btn.Text = btnChangeName.Text;
                                                                                      dialog.Close();
                                                                                      common.Name = btnChangeName.Text.Trim();
                                                                                      FileUtils.SaveEquipmentMessage(common);
                                                                                      btn2.IsSelected = false;
                                                                                    };


                                     dialog.Show();
                                   };
                                   btn1.MouseUpEventHandler += eventHandler;
                                   btn2.MouseUpEventHandler += eventHandler;
                                   // A tap on the name opens the module's page on the equipment tab, where its channel pages open.
                                   btn.MouseUpEventHandler += (sender, e) =>
                                   {
                                     var systemEquipmentBase = new SystemEquipmentBase();
                                     SystemHomePage.sysMiddleDevicePageView.AddChidren(systemEquipmentBase);
                                     systemEquipmentBase.EquipmentBaseViewShow(common);
                                     SystemHomePage.sysMiddleDevicePageView.PageIndex = SystemHomePage.sysMiddleDevicePageView.ChildrenCount - 1;
                                     (SystemHomePage.sysMiddleDevicePageView.Parent as PageLayout).PageIndex = 1;
                                   };
                                   flGatewayMapping4.AddChidren(btn1);
                                   flGatewayMapping4.AddChidren(btn);
                                   flGatewayMapping4.AddChidren(btn2);
                                   var comm = oldDeviceList.Find(item => item.SubnetID == common.SubnetID && item.DeviceID == common.DeviceID && item.LoopID == common.LoopID);
                                   if (comm == null)
                                   {
                                     Button btn3 = new Button
                                     {
                                       Width = btn1.Width,
                                       Height = btn1.Height,
                                       X = btn1.X,
                                       Y = btn1.Y,
                                       Radius = 3,
                                       BackgroundColor = SkinStyle.Current.newDeviceBG,
                                     };
                                     flGatewayMapping4.AddChidren(btn3);
                                   }
                                   else
                                   {
                                     oldDeviceList.Remove(comm);
                                   }
                                 }
                               }

                               // Known devices that did not answer this search are drawn with the
                               // lost marker.
                               for (int i = 0; i < oldDeviceList.Count; i++)
                               {
                                 Common common = oldDeviceList[i];
                                 if (common.DeviceID != 0)
                                 {
                                   var r = tipView.Y + ((countDevcie + 1) * Application.GetRealHeight(80));
                                   countDevcie++;
                                   if (common.isMixBox)
                                   {
                                     Utlis.WriteLine("IsMixBox");
                                     countDevcie--;
                                     continue;
                                   }
                                   Button btn1 = new Button { X = Application.GetRealWidth(50), Y = r, Height = Application.GetRealHeight(42), Width = Application.GetRealWidth(42) };
                                   if (common.Type == DeviceType.LightSwitch
                                     || common.Type == DeviceType.LightDimming
                                     || common.Type == DeviceType.LightDALI
                                     || common.Type == DeviceType.LightLogic
                                     || common.Type == DeviceType.LightMixSwitch
                                     || common.Type == DeviceType.LightMixDimming
                                      || common.Type == DeviceType.LightEnergySwitch
                                     )
                                   {
                                     btn1.UnSelectedImagePath = "Item/Light.png";
                                   }
                                   else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared
                                     || common.Type == DeviceType.ACPanel
                                   )
                                   {
                                     btn1.UnSelectedImagePath = "AC/AC.png";
                                   }
                                   else if (common.Type == DeviceType.CurtainModel ||
                                     common.Type == DeviceType.CurtainTrietex || common.Type == DeviceType.CurtainRoller
                                   )
                                   {
                                     btn1.UnSelectedImagePath = "Curtain/Curtain.png";
                                   }
                                   else if (common.Type == DeviceType.ButtonPanel)
                                   {
                                     btn1.UnSelectedImagePath = "Item/Panel.png";
                                   }
                                   else if (common.Type == DeviceType.FoolHeat || common.Type == DeviceType.FoolHeatPanel)
                                   {
                                     btn1.UnSelectedImagePath = "Item/FloorHeating.png";
                                   }
                                   else if (common.Type == DeviceType.DryContact)
                                   {
                                     btn1.UnSelectedImagePath = "Item/DryContact.png";
                                   }
                                   else if (common.Type == DeviceType.InfraredMode)
                                   {
                                     btn1.UnSelectedImagePath = "Item/InfraredModel.png";
                                   }
                                   else if (common.Type == DeviceType.ACInfrared)
                                   {
                                     btn1.UnSelectedImagePath = "AC/AC.png";
                                   }
                                   else if (common.Type == DeviceType.Thermostat)
                                   {
                                     btn1.UnSelectedImagePath = "CapillaryAC/CapillaryACIcon.png";
                                   }
                                   else if (common.Type == DeviceType.MusicModel)
                                   {
                                     continue;
                                   }
                                   else if (common.Type == DeviceType.LogicModule)
                                   {
                                     btn1.UnSelectedImagePath = "Item/LogicModule.png";
                                   }
                                   else if (common.Type == DeviceType.RCU)
                                   {
                                     btn1.UnSelectedImagePath = "Item/LogicModule.png";
                                   } 
                                   else if (common.Type == DeviceType.DoorLock)
                                   {
                                     btn1.UnSelectedImagePath = "DoorLockPic/door_lock.png";
                                   }

                                   else if (common.Type == DeviceType.SensorLPG
                                     || common.Type == DeviceType.SensorCH4
                                     || common.Type == DeviceType.SensorCOH2
                                     || common.Type == DeviceType.SensorWater
                                     || common.Type == DeviceType.SensorSmoke
                                     || common.Type == DeviceType.SensorMobileDetection
                                     || common.Type == DeviceType.SensorTemperature
                                     || common.Type == DeviceType.SensorHumidity
                                     || common.Type == DeviceType.SensorIllumination
                                     || common.Type == DeviceType.SensorTVOC
                                     || common.Type == DeviceType.SensorPM25
                                     || common.Type == DeviceType.SensorCO2
                                     || common.Type == DeviceType.SensorWindSpeed
                                     || common.Type == DeviceType.SensorWindPressure
                                     || common.Type == DeviceType.SensorLiquidFlow
                                     || common.Type == DeviceType.SensorLiquidPressure
                                     || common.Type == DeviceType.SensorLiquidDepth
                                     || common.Type == DeviceType.SensorRainfall
                                     || common.Type == DeviceType.SensorWeight
                                     || common.Type == DeviceType.SensorHeightLength
                                     || common.Type == DeviceType.SensorVelocity
                                     || common.Type == DeviceType.SensorVibration
                                     || common.Type == DeviceType.SensorVoltage
                                     || common.Type == DeviceType.SensorCurrent
                                     || common.Type == DeviceType.SensorPower
                                       || common.Type == DeviceType.SensorMenciAndwindowMagnetic
                                     )
                                   {
                                     btn1.UnSelectedImagePath = "Sensor/Sensor.png";
                                   }
                                   else if (common.Type == DeviceType.RCU || common.Type == DeviceType.ZBConverter)
                                   {
                                     btn1.UnSelectedImagePath = "Item/OnePort.png";
                                   }
                                   else if (common.Type == DeviceType.FreshAir)
                                   {
                                     btn1.UnSelectedImagePath = "FreshAir/FreshAir.png";
                                   }
                                   else
                                   {
                                     continue;
                                   }

                                   Button btn = new Button
                                   {
                                     X = Application.GetRealWidth(144),
                                     Y = r,
                                     Text = common.Name,
                                     TextAlignment = TextAlignment.Left,
                                     Height = Application.GetRealHeight(42),
                                     Width = Application.GetRealWidth(342),
                                     TextColor = SkinStyle.Current.TextColor1,
                                   };
                                   flGatewayMapping4.AddChidren(btn1);
                                   flGatewayMapping4.AddChidren(btn);
                                   Button btn3 = new Button
                                   {
                                     Width = btn1.Width,
                                     Height = btn1.Height,
                                     X = btn1.X,
                                     Y = btn1.Y,
                                     Radius = 3,
                                     BackgroundColor = SkinStyle.Current.LostDeviceBG,
                                   };
                                   flGatewayMapping4.AddChidren(btn3);

                                 }
                               }

                               // The height is 148 plus 80 per counted row. For example, 3 rows
                               // give 148 + 240 = 388.
                               flGatewayMapping4.Height = Application.GetRealHeight(148 + (80 * countDevcie));
                               th = new Thread(new ParameterizedThreadStart((obj) =>
                                                                            {
                                                                              Waiting = false;
                                                                              CommonPage.DeviceLoopList.Clear();
                                                                              List<Common> deviceList = CommonPage.DeviceList;
                                                                              for (int j = 0; j < deviceList.Count; j++)
                                                                              {
                                                                                Common temp = deviceList[j];
                                                                                if (temp != null)
                                                                                {
                                                                                  Utlis.WriteLine("读取设备各个回路的具体信息，当前设备名称:" + temp.Name + " 回路总数:" + temp.LoopCount.ToString());

                                                                                  var big = temp.BigClass;
                                                                                  var min = temp.MinClass;
                                                                                  var lc = temp.LoopCount;
                                                                                  int failCount = 0;
                                                                                  for (int i = 1; i <= lc; i++)
                                                                                  {
                                                                                    // This pauses while another part of the app holds
                                                                                    // Waiting true.
                                                                                    while (Waiting)
                                                                                    {
                                                                                      Thread.Sleep(100);
                                                                                    }

                                                                                    var result = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, temp.SubnetID, temp.DeviceID, new byte[] { big, min, (byte)i });
                                                                                    if (result == null)
                                                                                    {
                                                                                      failCount++;
                                                                                      // A device is abandoned only when its first two
                                                                                      // loops both fail. Later failures do not stop the
                                                                                      // loop.
                                                                                      if (failCount == 2 && i == 2)
                                                                                      {
                                                                                        break;
                                                                                      }
                                                                                    }
                                                                                  }
                                                                                }
                                                                              }
                                                                              th = null;
                                                                            }));
                               th.Start();

                             }), gateWayMAC);


    }

    /// <summary>
    /// 读取设备
    /// </summary>
    public static void ReadDevices(Action action, string gateWayMAC)
    {
      Task.Run(() =>
      {
        try
        {

          readDevice(gateWayMAC);
          // The flag is reset before the callback runs. The loading indicator is hidden and the
          // thermostat host list is re-read even when the search throws.
          CommonPage.LocalPhoneFindDevice = false;
          if (action != null)
          {
            Application.RunOnMainThread(action);
          }
        }
        catch (System.Exception ex)
        {
          Utlis.WriteLine(ex.ToString());


        }
        finally
        {
          Application.RunOnMainThread(() =>
                                      {
                                        MainPage.Loading.Hide();
                                        Room.ReadThermostatHostList();
                                      });
        }
      });
    }

    /// <summary>
    /// The search sends up to 4 rounds, one second apart. Any round that finds new devices resets
    /// the counter to 4, so the search ends after four quiet rounds. Each request carries the
    /// random pair, then the subnet/device pairs already known for this gateway so they are not
    /// reported again.
    /// </summary>
    private static void readDevice(string gateWayMAC)
    {

      CommonPage.LocalPhoneFindDevice = true;
      CommonPage.RandomHigh = (byte)new Random().Next(255);
      CommonPage.RandomLow = (byte)new Random().Next(255);
      CommonPage.DeviceList.Clear();
      int roundsLeft = 4;
      while (0 < roundsLeft)
      {
        roundsLeft--;
        MemoryStream memoryStream = new MemoryStream();
        memoryStream.WriteByte(CommonPage.RandomHigh);
        memoryStream.WriteByte(CommonPage.RandomLow);
        var list = CommonPage.DeviceList;
        var oldCount = list.Count;
        var sentPairs = ";";
        for (int i = 0; i < list.Count; i++)
        {
          //添加组网过滤
          var comm = list[i];
          if (comm.GatewayMAC == gateWayMAC)
          {
            // sentPairs collects ";subnet:device;" entries so that each pair is written only once per
            // round.
            if (!sentPairs.Contains(";" + comm.SubnetID.ToString() + ":" + comm.DeviceID.ToString()))
            {
              sentPairs = sentPairs + comm.SubnetID.ToString() + ":" + comm.DeviceID.ToString() + ";";
              memoryStream.WriteByte(comm.SubnetID);
              memoryStream.WriteByte(comm.DeviceID);
            }
          }
        }
        Utlis.WriteLine("搜索非网关设备，网络地址是:" + CommonPage.EndPoint.ToString());
        Control control = new Control();
        control.Send(new Target
        {
          IPEndPoint = CommonPage.EndPoint,
          Command = Command.ReadDeviceModul,
          SubnetID = 255,
          DeviceID = 255,
          AddData = memoryStream.ToArray()
        }, SendCount.Zero, false, false, false, false);
        memoryStream.Close();
        Thread.Sleep(1000);
        if (oldCount != CommonPage.DeviceList.Count)
        {
          roundsLeft = 4;
        }
      }

      // The final list keeps only non-null devices behind this gateway.
      CommonPage.DeviceList = CommonPage.DeviceList.FindAll(item => item != null && item.GatewayMAC == gateWayMAC);
      CommonPage.LocalPhoneFindDevice = false;
    }
  }
}
