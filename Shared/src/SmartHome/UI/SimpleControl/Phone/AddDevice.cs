using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Shared;
using Shared.IO;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class AddDevice : FrameLayout
    {
        private YIPanel yipanel;
        public static List<YiPanelCommon> displaydevicelist = new List<YiPanelCommon>();
        public static bool LocalListChosen;
        public void Show(YIPanel yipanel, string name, List<string> devicelist, byte byteIs)
        {
            this.yipanel = yipanel;
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button { Height = Application.GetRealHeight(30) });
            FrameLayout title = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30)
            };
            AddChidren(title);

            Button textview = new Button
            {
                Text = name,
                TextSize = 17
            };
            title.AddChidren(textview);

            Button addview = new Button
            {
                Width = Application.GetRealWidth(72),
                Height = Application.GetRealHeight(58),
                UnSelectedImagePath = "MusicIcon/add.png",
                X = Application.GetRealWidth(525),
                Gravity = Shared.Gravity.CenterVertical
            };

            title.AddChidren(addview);

            Button returnview = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Shared.Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            title.AddChidren(returnview);
            returnview.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = title.Bottom;
            middle.Height = Application.GetRealHeight(926);
            middle.BackgroundColor = 0xFF2F2F2F;
            AddChidren(middle);

            addview.MouseUpEventHandler += (sender, e) =>
            {
                List<YiPanelCommon> localdeviceList = new List<YiPanelCommon>();
                localdeviceList.Clear();
                foreach (var item in FileUtils.ReadFiles(true).FindAll(f =>
                {
                    var fileName = f.Split('_');
                    return f.StartsWith("Equipment_") && fileName.Length==5;
                }))
                {

                    if (devicelist.Contains(item.Split('_')[1]))
                    {
                        string file = Encoding.UTF8.GetString(FileUtils.ReadFile(item));
                        if (file != null)
                        {

                            JObject jo = JObject.Parse(file);
                            if (jo != null)
                            {
                                YiPanelCommon data = new YiPanelCommon();
                                data.Name = jo["Name"]?.ToString();
                                data.Type = (DeviceType)jo.Value<int>("Type");
                                data.SubnetID = jo.Value<byte>("SubnetID");
                                data.DeviceID = jo.Value<byte>("DeviceID");
                                data.LoopID = jo.Value<byte>("LoopID");
                                localdeviceList.Add(data);
                            }
                        }
                    }

                }
                Shared.SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        Shared.SimpleControl.MainPage.Loading.Hide();
                        LocalDeviceListPage localDeviceListPage = new LocalDeviceListPage();
                        Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(localDeviceListPage);
                        localDeviceListPage.Show(new Action(() =>
                        {
                            devicetypeview(middle, devicelist);
                        }), localdeviceList, name);
                    });
                });
            };

            if (!LocalListChosen)
            {
                bool hasDevice = false;
                yipanel.yIPaneDeviceList.Clear();
                foreach (YiPanelCommon local in yipanel.yIPaneDeviceList)
                {
                    if (devicelist.Count == 0)
                    {
                        continue;
                    }
                    if (devicelist.Count == 0 || devicelist.Contains(local.Type.ToString()))
                    {
                        hasDevice = true;
                        break;
                    }
                }


                if (!hasDevice)
                {
                    refreshdevicelist(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            devicetypeview(middle, devicelist);
                        });
                    }, byteIs);
                }
                else
                {
                    devicetypeview(middle, devicelist);
                }
            }
            else
            {
                devicetypeview(middle, devicelist);
            }



            Button addbutton = new Button
            {
                Y = middle.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.synchronizepaneldata,
                TextSize=16
            };
            AddChidren(addbutton);

            addbutton.MouseUpEventHandler += (sender, e) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.prompt), Language.StringByID(R.MyInternationalizationString.synchronizepaneldata), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.confirm));

                alert.ResultEventHandler += (sender1, e1) =>
                {
                    if (e1)
                    {
                        syncdevicedata(name);
                    }
                };
                alert.Show();
            };
        }


        private void devicetypeview(VerticalScrolViewLayout middle, List<string> devicelist)
        {
            middle.RemoveAll();
            if (!LocalListChosen)
            {
                displaydevicelist.Clear();
                foreach (YiPanelCommon local1 in yipanel.yIPaneDeviceList)
                {
                    if (devicelist.Count == 0)
                    {
                        continue;
                    }
                    if (devicelist.Count == 0 || devicelist.Contains(local1.Type.ToString()))
                    {
                        displaydevicelist.Add(local1);
                    }
                }
            }
            foreach (YiPanelCommon devcie in displaydevicelist)
            {
                RowLayout rowLayout2 = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF323232
                };
                middle.AddChidren(rowLayout2);
                Button textbutton = new Button
                {
                    Width = Application.GetRealWidth(200),
                    Text = devcie.Name,
                    TextAlignment = Shared.TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(40)
                };
                rowLayout2.AddChidren(textbutton);
                Button editbutton = new Button
                {
                    Height = Application.GetRealHeight(90),
                    Width = Application.GetRealWidth(70),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png",
                    Gravity = Gravity.CenterVertical,
                    X = Application.GetRealWidth(525)
                };
                rowLayout2.AddChidren(editbutton);

                editbutton.MouseUpEventHandler += (sender, e) =>
                {
                    Dialog dialog = new Dialog()
                    {
                        Height = Application.GetRealHeight(350),
                        Width = Application.GetRealWidth(520),
                        BackgroundColor = 0xFFFFFFFF
                    };

                    Button textview = new Button
                    {
                        Gravity = Gravity.CenterHorizontal,
                        Width = Application.GetRealWidth(520),
                        Height = Application.GetRealHeight(80),
                        TextID = R.MyInternationalizationString.thename,
                        TextSize = 16,
                        BackgroundColor = 0xFF838383,
                    };
                    dialog.AddChidren(textview);
                    var deviceTextBox = new EditText()
                    {
                        Y = textview.Bottom + Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(460),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Radius = (uint)Application.GetRealHeight(2),
                        Text = devcie.Name,
                        BorderWidth = 1,
                        BorderColor = 0xFF838383,
                        TextColor = 0xFF838383,
                        TextAlignment = Shared.TextAlignment.CenterBoth
                    };
                    dialog.AddChidren(deviceTextBox);

                    FrameLayout dialoglayout = new FrameLayout
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(80),
                        Y = dialog.Height - Application.GetRealHeight(80)
                    };
                    dialog.AddChidren(dialoglayout);

                    var cancelButton = new Button()
                    {
                        TextID = R.MyInternationalizationString.cancel,
                        TextSize = 16,
                        Width = Application.GetRealWidth(259),
                        Height = Application.GetRealHeight(80),
                        BackgroundColor = 0xFF838383
                    };
                    dialoglayout.AddChidren(cancelButton);

                    cancelButton.MouseUpEventHandler += (sender1, e1) =>
                    {
                        dialog.Close();
                    };

                    var butspace = new Button()
                    {
                        Width = Application.GetRealWidth(2),
                        Height = Application.GetRealHeight(80),
                        X = cancelButton.Right
                    };
                    dialoglayout.AddChidren(butspace);


                    var confirmButton = new Button()
                    {
                        X = butspace.Right,
                        TextID = R.MyInternationalizationString.confirm,
                        TextSize = 16,
                        BackgroundColor = 0xFF838383,
                        Width = Application.GetRealWidth(260),
                        Height = Application.GetRealHeight(80)
                    };
                    dialoglayout.AddChidren(confirmButton);

                    confirmButton.MouseUpEventHandler += (sender1, e1) =>
                    {
                        string name = deviceTextBox.Text.Trim();
                        if (string.IsNullOrEmpty(name))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.thename), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }

                        if (displaydevicelist.Find(c => c.Name == name) != null)
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Rename), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                        devcie.Name = name;
                        YiPanelCommon yipanellist = yipanel.yIPaneDeviceList.Find(c => c.Type == devcie.Type && c.CommonLoopID == devcie.CommonLoopID);
                        if (yipanellist != null)
                        {
                            yipanellist.Name = name;
                        }
                        dialog.Close();
                        Task.Run(() =>
                        {
                            try
                            {
                                byte[] send = new byte[24];
                                send[0] = devcie.large;
                                send[1] = devcie.sub;
                                send[2] = devcie.channelnumber;
                                send[3] = 0;
                                byte[] send1 = System.Text.Encoding.UTF8.GetBytes(devcie.Name);
                                Array.Copy(send1, 0, send, 4, send1.Length > 20 ? 20 : send1.Length);
                                Control.ControlBytesSend(Shared.Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, send, SendCount.Three, null);
                            }
                            catch { }
                            finally
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    devicetypeview(middle, devicelist);
                                });
                            }
                        });
                    };

                    var oLayout = new Button
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(2),
                        BackgroundColor = 0xFF121212
                    };
                    dialoglayout.AddChidren(oLayout);
                    dialog.Show();
                };
                var delButton = new Button() { BackgroundColor = 0xFFFF0000, Text = Language.StringByID(R.MyInternationalizationString.del) };
                rowLayout2.AddRightView(delButton);

                delButton.MouseUpEventHandler += (sender, e) =>
                {
                    yipanel.yIPaneDeviceList.RemoveAll(dev => dev.Type == devcie.Type && dev.CommonLoopID == devcie.CommonLoopID);
                    displaydevicelist.RemoveAll(dev => dev.Type == devcie.Type && dev.CommonLoopID == devcie.CommonLoopID);

                    Task.Run(() =>
                    {
                        try
                        {
                            byte[] send = new byte[10];
                            send[0] = devcie.large;
                            send[1] = devcie.sub;
                            send[2] = devcie.channelnumber;
                            send[3] = devcie.PropertyValue;
                            send[4] = 0;
                            send[5] = devcie.SubnetID;
                            send[6] = devcie.DeviceID;
                            send[7] = devcie.large;
                            send[8] = devcie.typevalue;
                            send[9] = devcie.LoopID;
                            Control.ControlBytesSend(Shared.Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, send, SendCount.Three, null);
                        }
                        catch { }
                        finally
                        {
                            Application.RunOnMainThread(() =>
                            {
                                devicetypeview(middle, devicelist);
                            });
                        }
                    });
                };
            }
        }
        private void refreshdevicelist(Action action, byte byteIs)
        {
            byte bytevalue = 0;
            List<int> intvalue = new List<int>();
            intvalue.Clear();
            DeviceIfon type = yipanel.DeviceTypeList.Find(obj => obj.largeclass == byteIs);
            if (type == null)
            {
                return;
            }
            Shared.SimpleControl.MainPage.Loading.Start();
            new Thread(() =>
             {
                 try
                 {

                     byte[] devtemp = Control.ControlBytesSendHasReturn(Command.YIPanelDevice, yipanel.SubnetID, yipanel.DeviceID, new byte[] { type.largeclass, type.subclass });
                     if (devtemp != null)
                     {
                         string data = "";
                         switch (devtemp[0])
                         {
                             case 3:
                             case 4:
                             case 5:
                             case 6:
                                 break;
                             case 1:
                                 {
                                     bytevalue = 8;
                                     for (int i = 3; i <= 10; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                             case 2:
                                 {
                                     bytevalue = 4;
                                     for (int i = 3; i < 4; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                             case 7:
                                 {
                                     bytevalue = 10;
                                     for (int i = 3; i < 4; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                             case 8:
                                 {
                                     bytevalue = 10;
                                     for (int i = 3; i < 4; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                             case 9:
                                 {
                                     bytevalue = 3;
                                     for (int i = 3; i < 4; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                             case 19:
                                 {
                                     bytevalue = 7;
                                     for (int i = 3; i < 4; i++)
                                     {
                                         string ss1 = Convert.ToString(devtemp[i], 2);
                                         //补足八位
                                         string ss2 = ss1.Insert(0, new string('0', 8 - ss1.Length));
                                         if (ss2.Length == 8)
                                         {
                                             for (int j = 7; j >= 0; j--)
                                             {
                                                 data += ss2.Substring(j, 1);
                                             }
                                         }
                                     }
                                     for (int j = 0; j < data.Length; j++)
                                     {
                                         if (data.Substring(j, 1) == "1")
                                         {
                                             intvalue.Add(j + 1);
                                         }
                                     }
                                 }
                                 break;
                         }

                     }
                     for (int i = 0; i < intvalue.Count; i++)
                     {
                         byte val = (byte)intvalue[i];
                         YiPanelCommon data = new YiPanelCommon();
                         byte[] devname = Control.ControlBytesSendHasReturn(Command.YIPanelDeviceInof, yipanel.SubnetID, yipanel.DeviceID, new byte[] { type.largeclass, type.subclass, (byte)val, (byte)0 });
                         if (devname != null)
                         {
                             byte[] value = new byte[20];
                             for (int j = 0; j < 20; j++)
                             {
                                 value[j] = devname[j + 4];
                             }
                             data.Name = Encoding.UTF8.GetString(value).Replace("\0", "");
                         }
                         byte[] devdata = Control.ControlBytesSendHasReturn(Command.YIPanelDeviceInof, yipanel.SubnetID, yipanel.DeviceID, new byte[] { type.largeclass, type.subclass, (byte)val, (byte)bytevalue });
                         if (devdata != null)
                         {
                             data.large = devdata[0];
                             data.sub = devdata[1];
                             data.channelnumber = devdata[2];
                             data.PropertyValue = devdata[3];
                             data.SubnetID = devdata[5];
                             data.DeviceID = devdata[6];
                             data.LoopID = devdata[9];
                             data.typevalue = devdata[8];

                         }
                         if (devdata == null)
                         {
                             continue;
                         }
                         switch (devdata[0])
                         {
                             case 1:
                                 {
                                     if (devdata[8] == 0)
                                     {
                                         data.Type = DeviceType.LightDimming;
                                     }
                                     else if (devdata[8] == 1)
                                     {
                                         data.Type = DeviceType.LightSwitch;
                                     }
                                 }
                                 break;
                             case 2:
                                 {
                                     if (devdata[8] == 0)
                                     {
                                         data.Type = DeviceType.CurtainTrietex;
                                     }
                                     else if (devdata[8] == 1)
                                     {
                                         data.Type = DeviceType.CurtainRoller;
                                     }
                                     else if (devdata[8] == 2)
                                     {
                                         data.Type = DeviceType.CurtainModel;
                                     }
                                 }
                                 break;
                             case 7:
                                 data.Type = DeviceType.HVAC;
                                 break;
                             case 8:
                                 data.Type = DeviceType.FoolHeat;
                                 break;
                             case 9:
                                 data.Type = DeviceType.MusicModel;
                                 break;
                             case 19:
                                 data.Type = DeviceType.FreshAir;
                                 break;
                         }

                         yipanel.yIPaneDeviceList.Add(data);
                     }

                 }
                 catch (Exception) { }
                 finally
                 {
                     Application.RunOnMainThread(() =>
                     {
                         Shared.SimpleControl.MainPage.Loading.Hide();
                         action.Invoke();
                     });
                 }
             })
            { IsBackground = true }.Start();
        }

        private void syncdevicedata(string name)
        {
            if (displaydevicelist.Count == 0)
            {
                return;
            }
            List<YiPanelCommon> commonlist = new List<YiPanelCommon>();
            commonlist.Clear();
            foreach (var device in displaydevicelist)
            {
                if (device.channelnumber != 0 && yipanel.yIPaneDeviceList.Find(c => c.Type == device.Type && c.CommonLoopID == device.CommonLoopID && device.channelnumber == c.channelnumber) == null)
                {
                    commonlist.Add(device);
                }
            }
            if (commonlist.Count == 0)
            {
                return;
            }
            Shared.SimpleControl.MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.insync) + "...");
            new Thread(() =>
            {
                try
                {

                    for (int i = 0; i < commonlist.Count; i++)
                    {
                        YiPanelCommon local = commonlist[i];
                        byte[] send = new byte[10];
                        send[2] = local.channelnumber;
                        send[4] = 1;
                        send[5] = local.SubnetID;
                        send[6] = local.DeviceID;
                        send[9] = local.LoopID;

                        byte[] send1 = new byte[24];
                        send1[2] = local.channelnumber;
                        send1[3] = 0;

                        switch (local.Type)
                        {
                            case Shared.DeviceType.LightSwitch:
                                send[0] = 1;
                                send[1] = 12;
                                send[3] = 8;
                                send[7] = 1;
                                send[8] = 1;
                                send1[0] = 1;
                                send1[1] = 12;
                                break;
                            case Shared.DeviceType.LightDimming:
                                send[0] = 1;
                                send[1] = 12;
                                send[3] = 8;
                                send[7] = 1;
                                send[8] = 0;
                                send1[0] = 1;
                                send1[1] = 12;
                                break;
                            case Shared.DeviceType.CurtainModel:
                                send[0] = 2;
                                send[1] = 3;
                                send[3] = 4;
                                send[7] = 2;
                                send[8] = 2;
                                send1[0] = 2;
                                send1[1] = 3;
                                break;
                            case Shared.DeviceType.CurtainTrietex:
                                send[0] = 2;
                                send[1] = 3;
                                send[3] = 4;
                                send[7] = 2;
                                send[8] = 1;
                                send1[0] = 2;
                                send1[1] = 3;
                                break;
                            case Shared.DeviceType.CurtainRoller:
                                send[0] = 2;
                                send[1] = 3;
                                send[3] = 4;
                                send[7] = 2;
                                send[8] = 0;
                                send1[0] = 2;
                                send1[1] = 3;
                                break;
                            case Shared.DeviceType.HVAC:
                                send[0] = 7;
                                send[1] = 0;
                                send[3] = 10;
                                send[7] = 7;
                                send[8] = 0;
                                send1[0] = 7;
                                send1[1] = 0;
                                break;
                            case Shared.DeviceType.MusicModel:
                                send[0] = 9;
                                send[1] = 1;
                                send[3] = 3;
                                send[7] = 9;
                                send[8] = 0;
                                send1[0] = 9;
                                send1[1] = 1;
                                break;
                            case Shared.DeviceType.FoolHeat:
                                send[0] = 8;
                                send[1] = 2;
                                send[3] = 10;
                                send[7] = 8;
                                send[8] = 0;
                                send1[0] = 8;
                                send1[1] = 2;
                                break;
                            case Shared.DeviceType.FreshAir:
                                send[0] = 19;
                                send[1] = 0;
                                send[3] = 7;
                                send[7] = 19;
                                send[8] = 0;
                                send1[0] = 19;
                                send1[1] = 0;
                                break;
                        }
                        Control.ControlBytesSendHasReturn(Shared.Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, send);

                        byte[] send2 = System.Text.Encoding.UTF8.GetBytes(local.Name);
                        Array.Copy(send2, 0, send1, 4, send2.Length > 20 ? 20 : send2.Length);
                        Control.ControlBytesSendHasReturn(Shared.Command.YIPanelDeviceModify, yipanel.SubnetID, yipanel.DeviceID, send1);
                        yipanel.yIPaneDeviceList.Add(local);
                    }
                }
                catch
                {

                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        Shared.SimpleControl.MainPage.Loading.Hide();
                    });
                }
            })
            { IsBackground = true }.Start();
        }
    }
}
