/*
 * Builds the user-facing TV and set-top-box remote screens and turns button presses into device
 * commands. UserDeviceToTV lists the infrared devices of every named room; tapping one builds a
 * UserTVFrameLayout for it, adds it to UserMiddle.DevicePageView and pages there.
 * UserTVFrameLayout.ShowUserTV fills a PageLayout with three pages: a power and direction pad with
 * a grid of function keys, a UserTVNumberView, and a UserTVCustomChannel grid. Each key sends
 * either Command.SetCommonSwitch with the key's universal switch id or Command.InfraredControl
 * with port, loop and function code, depending on infrared.IsUniversalSwitch. Both rebuildable
 * screens clear themselves with RemoveAll before drawing again.
 */
using System;
using Shared.SimpleControl.R;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page of user-defined channels for one infrared device, laid out two per row with a trailing
    /// add tile; it rebuilds itself through MyRefresh whenever the channel list changes.
    /// </summary>
    public class UserTVCustomChannel : FrameLayout
    {
        FrameLayout LongPressFrameLayout = new FrameLayout();


        /// <summary>
        /// Show the specified infrared.
        /// </summary>
        /// <param name="infrared">Infrared.</param>
        public void Show(InfraredMode infrared)
        {
            // Draws a full-size body into this layout. Show only appends children, so a second
            // call without RemoveAll would stack a second grid over the first; MyRefresh clears
            // first for that reason.
            FrameLayout body = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(body);

            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout();
            body.AddChidren(verticalScrolViewLayout);

            FrameLayout itemFL = null;

			// A device loaded without custom channels has a null list; creating an empty one here
			// lets the loop below and the add page work on it, and leaves the add tile as the only
			// cell.
			if (infrared.InfraredCustomChannel == null)
			{
                infrared.InfraredCustomChannel = new System.Collections.Generic.List<InfraredCustomChannel>();
			}
            // The bound is inclusive, so the loop makes Count + 1 cells: one per channel plus the
            // add tile at index Count. For example, with three channels, i = 0 and 1 fill the
            // first row, i = 2 goes left in the second row and i = 3, the add tile, sits at its
            // right.
            for (int i = 0; i <= infrared.InfraredCustomChannel.Count; i++)
            {
                // Every even index opens a new 250-high row that is 640 wide; the odd index that
                // follows reuses itemFL, so itemFL is never null when the cell is added below.
                if ((i) % 2 == 0)
                {
                    itemFL = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(250),
                        Width = Application.GetRealWidth(640)
                    };
                    verticalScrolViewLayout.AddChidren(itemFL);
                }
                FrameLayout itemFrameLayout = new FrameLayout()
                {
                    Width = Application.GetRealWidth(320)
                };  
                itemFL.AddChidren(itemFrameLayout);
                // Odd cells are shifted by one cell width (320) so each row holds two cells side
                // by side.
                if ((i) % 2 == 1)
                {
                    itemFrameLayout.X = Application.GetRealWidth(320);
                }
                // The extra last index is the add tile, not a channel, so it must be handled
                // before indexing the list, which would otherwise be read one past its end.
                if (i == infrared.InfraredCustomChannel.Count)
                {
                    itemFrameLayout.BackgroundImagePath = "Item/SceneAdd.png";
                    // Opens the add-channel page and hands it MyRefresh, so a channel saved there
                    // can trigger a rebuild of this grid.
                    itemFrameLayout.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                    {
                        UserTVAddCustomChannel userTVAddCustomChannel = new UserTVAddCustomChannel();
                        userTVAddCustomChannel.Show();
                        userTVAddCustomChannel.Show(infrared,MyRefresh);                         
					};
                }
                else
                {
                    // Captured by the delete handler below so removal goes by object reference
                    // rather than by position.
                    InfraredCustomChannel infraredCustomChannel = infrared.InfraredCustomChannel[i];
                    // The Tag keeps the list index of this channel; it stays valid because any
                    // removal rebuilds the whole grid and reassigns the tags.
                    Button button = new Button()
                    {
                        Tag = i,
                        UnSelectedImagePath = infraredCustomChannel.ChannelIconPath,
                        TextAlignment = TextAlignment.Right | TextAlignment.VerticalCenter,
                        Text = infraredCustomChannel.ChannelName,
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 15
                    };
                    Button btnBGC = button;
                    itemFrameLayout.AddChidren(btnBGC);
                    // A tap reads the index back from the Tag and makes that channel send itself
                    // to the device's subnet and device id, passing the infrared type and the
                    // universal switch flag along.
                    btnBGC.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                    {
                        infrared.InfraredCustomChannel[int.Parse(btnBGC.Tag.ToString())].Send(infrared.SubnetID, infrared.DeviceID, infrared.InfraredType, infrared.IsUniversalSwitch);
                    };
                    // A long press asks for confirmation before deleting; nothing changes when the
                    // dialog result is false.
                    btnBGC.MouseLongEventHandler += (object sender, MouseEventArgs e) =>
                    {
                        Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SureDelete), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                        mAlert.Show();
                        mAlert.ResultEventHandler += (Alert sender2, bool e2) =>
                        {
							if (e2)
							{
                                // The removal is saved under the device's loop id and then the
                                // grid is rebuilt, so the cells and their Tag indices match the
                                // shortened list again.
                                infrared.InfraredCustomChannel.Remove(infraredCustomChannel);
                                Shared.IO.FileUtils.SaveEquipmentMessage(infrared, infrared.LoopID.ToString());
                                MyRefresh(infrared);
							}
                        };
					};
                }

            }
            // A 70-high strip in the main color at design height 910, added after the body and the
            // scroll view.
            FrameLayout titleFrameLayout = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
                Height = Application.GetRealHeight(70),
                Y = Application.GetRealHeight(910)
            };         
            this.AddChidren(titleFrameLayout);
        }
        /// <summary>
        /// My the refresh.
        /// </summary>
        /// <param name="infraredTV">Infrared t v.</param>
        public void MyRefresh(InfraredMode infraredTV)
        {
            // Clearing first is what lets Show be called again without duplicating children.
            this.RemoveAll();
            Show(infraredTV);
        }
    }
    /// <summary>
    /// User TV frame layout.
    /// </summary>
    public class UserTVFrameLayout : FrameLayout
    {
        InfraredMode infrared;
        /// <summary>
        /// Keeps the device and fills its two key lists on first use: the inherent-function list
        /// that the power and direction keys look up, and the function list that becomes the key
        /// grid in ShowUserTV.
        /// </summary>
        public UserTVFrameLayout(InfraredMode common)
        {
            
            this.BackgroundColor = SkinStyle.Current.MainColor;
            this.infrared = common;
            //初始化紅外通用開關
            if(infrared.infraredInherentFunctions.Count==0)
                infrared.InitInherentFunction();
            //初始化紅外功能列表
            if (infrared.infraredFuntionList.Count == 0)
            infrared.InitFunction();

        }
        /// <summary>
        /// Shows the user TV.
        /// </summary>
        /// <param name="tempSwtich">Temp swtich.</param>
        int PageIndex = 0;
        /// <summary>
        /// Rebuilds the whole remote for the device. When tempSwtich is given, every power press
        /// copies the new on/off state to it, so an outside switch button stays in step with this
        /// screen.
        /// </summary>
        public void ShowUserTV(Button tempSwtich = null)
        {
            // Allows ShowUserTV to be called again on the same instance without stacking a second
            // copy of the screen.
            this.RemoveAll();
            // One generator serves every handler created in this call; each infrared packet ends
            // with ran.Next(0, 255), a value from 0 to 254.
            Random ran = new Random();

			#region Title       
			FrameLayout TitleFrameLayout = new FrameLayout()
			{
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
			};
            this.AddChidren(TitleFrameLayout);

            Button title_name = new Button()
            {
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Center,
                Text = infrared.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            TitleFrameLayout.AddChidren(title_name);

            Button logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            TitleFrameLayout.AddChidren(logo);

            Button btnBack1 = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            TitleFrameLayout.AddChidren(btnBack1);
            btnBack1.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Back simply detaches this remote from its parent.
                this.RemoveFromParent();
            };
            #endregion
            #region  remote control

            // The pager starts 126 below the top, under the title bar, and receives three pages in
            // order: the remote, the number view and the custom channels.
            PageLayout pageLayout = new PageLayout()
            {
                Y = Application.GetRealHeight(126),
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(980),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(pageLayout);

            FrameLayout remoteFrameLayout = new FrameLayout();
            pageLayout.AddChidren(remoteFrameLayout);


            // The upper 500 of the remote page holds the power button and the direction pad; its
            // background picture depends on whether the device is a TV or something else.
            FrameLayout remoteFrameLayout1 = new FrameLayout()
            {
                BackgroundImagePath = infrared.InfraredType == InfraredType.TV ? "TVIcon/tvBg.png" : "TVIcon/stbBg.png",
                Height = Application.GetRealHeight(500),
            };
            remoteFrameLayout.AddChidren(remoteFrameLayout1);

            // TV and other devices get separate power buttons that differ in position, label and
            // the function code they send (0x06 for a TV, 0x01 otherwise).
            if (infrared.InfraredType == InfraredType.TV)
            {

                // Starts selected when the stored device state says it is on, so the button shows
                // the last known power state.
                Button btnTVPower = new Button()
                {
                    X = Application.GetRealWidth(10),
                    Y = Application.GetRealHeight(20),
                    Width = Application.GetMinRealAverage(131),
                    Height = Application.GetMinRealAverage(131),
                    UnSelectedImagePath = "TVIcon/Power.png",
                    SelectedImagePath = "TVIcon/Power_On.png",
                    TextID=MyInternationalizationString.TV,
                    Padding=new Padding(Application.GetRealWidth(100),0,0,0),
                    IsSelected = infrared.isOpen
                };
                remoteFrameLayout1.AddChidren(btnTVPower);

                btnTVPower.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // Flips the button and writes the new state to infrared.isOpen in one step, so
                    // the stored state always matches the drawn button.
                    infrared.isOpen = btnTVPower.IsSelected = !btnTVPower.IsSelected;

                    //判斷是通過快捷鍵 來發送，還是按照紅外來發送
                    if (infrared.IsUniversalSwitch)
                    {
                        // In universal switch mode power becomes an on/off pair: 0xFF when the
                        // button is now selected, 0x00 when it is not.
                        byte switchValue = btnTVPower.IsSelected ? (byte)0xFF : (byte)0X00;

                        byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x06 : 0x01);
                        // Keys are matched by comparing the text of both codes; for example
                        // commandCode 0x06 gives "6" and matches a key whose functionCode also
                        // prints as "6". This power handler has no try block, so a lookup that
                        // finds nothing makes the next statement throw.
                        InfraredCustomKey infraredKey =
                            infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());

                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, switchValue }, SendCount.Three);
					}
                    else
					{
                        int random = ran.Next(0, 255);
                        // Infrared packet: port, loop id, function code 0x06, two zero bytes and
                        // the random byte. Only this branch saves the device, which stores the new
                        // isOpen value under the loop id.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, 0x06, 0x00, 0x00, (byte)random }, SendCount.Three);
                        Shared.IO.FileUtils.SaveEquipmentMessage(infrared, infrared.LoopID.ToString());
                    }
                    if (tempSwtich != null)
                    {
                        tempSwtich.IsSelected = infrared.isOpen;
                    }
                };
            }
            else
            {
                // Set-top-box counterpart of the TV power button, placed at the right side of the
                // pad area and labelled STB.
                Button btnSTBPower = new Button()
                {
                    X = Application.GetRealWidth(499),
                    Y = Application.GetRealHeight(20),
                    Width = Application.GetMinRealAverage(131),
                    Height = Application.GetMinRealAverage(131),
                    UnSelectedImagePath = "TVIcon/Power.png",
                    SelectedImagePath = "TVIcon/Power_On.png",
                    Padding = new Padding(Application.GetRealHeight(100), 0, 0, 0),
                    TextID = MyInternationalizationString.STB,
                    IsSelected = infrared.isOpen
                };
                remoteFrameLayout1.AddChidren(btnSTBPower);
                btnSTBPower.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // Same toggle as the TV button: the button and infrared.isOpen are flipped
                    // together.
                    infrared.isOpen = btnSTBPower.IsSelected = !btnSTBPower.IsSelected;

                    //判斷是通過快捷鍵 來發送，還是按照紅外來發送
                    if (infrared.IsUniversalSwitch)
                    {
                        byte switchValue = btnSTBPower.IsSelected ? (byte)0xFF : (byte)0X00;

                        // In this branch the device type is not TV, so the lookup resolves to code
                        // 0x01.
                        byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x06 : 0x01);
                        InfraredCustomKey infraredKey =
                            infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());

                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, switchValue }, SendCount.Three);
					}
                    else
					{
                        int random = ran.Next(0, 255);
                        // Same packet layout as the TV power press but with function code 0x01,
                        // followed by a save of the device.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID, new byte[] { Convert.ToByte(infrared.Port),
                                                                 infrared.LoopID, 0x01, 0x00, 0x00, (byte)random }, SendCount.Three);
                        Shared.IO.FileUtils.SaveEquipmentMessage(infrared, infrared.LoopID.ToString());
                    }
                    if (tempSwtich != null)
                    {
                        tempSwtich.IsSelected = infrared.isOpen;
                    }
                };
            }
            // Up key of the direction pad; Left, OK, Right and Down are placed relative to it,
            // forming a cross: Left and Right beside OK in the middle row, and Down under OK.
            Button btnTVUp = new Button()
            {
                Gravity = Gravity.Bottom | Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(88),
                Width = Application.GetMinRealAverage(127),
                Height = Application.GetMinRealAverage(108),
                SelectedImagePath = "TVIcon/Up_On.png",
                UnSelectedImagePath = "TVIcon/Up.png"
            };
            remoteFrameLayout1.AddChidren(btnTVUp);
            btnTVUp.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {

                // Shows the pressed picture briefly: a background thread waits 300 ms and then
                // clears the selection on the main thread, where UI changes have to run; being a
                // background thread it does not keep the process alive.
                btnTVUp.IsSelected = true;
                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        btnTVUp.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                // Errors while finding the key or sending, including a lookup that finds nothing,
                // are caught and ignored, so a press never raises an error to the UI.
                try
                {

                    // Direction keys use fixed codes per device type: Up is 0x16 for a TV and 0x0E
                    // otherwise, Left 0x17/0x0F, OK 0x15/0x10, Right 0x18/0x11, Down 0x19/0x12.
                    byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x16 : 0x0E);
                    InfraredCustomKey infraredKey =
                        infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());
                    // Universal mode sends the key's switch id with 0xFF; the infrared branch
                    // sends the found key's functionCode in the same six-byte layout as the power
                    // keys but does not save the device.
                    if (infrared.IsUniversalSwitch)
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
					else
					{
                        int random = ran.Next(0, 255);

                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                             new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, infraredKey.functionCode, 0x00, 0x00, (byte)random }, SendCount.Three);
                    }

                }
                catch { }
            };
            // Sits one row below Up and one own width (108) to its left, so it ends where OK
            // begins.
            Button btnTVLeft = new Button()
            {
                X = btnTVUp.X - Application.GetMinRealAverage(108),
                Y = btnTVUp.Bottom,
                Width = Application.GetMinRealAverage(108),
                Height = Application.GetMinRealAverage(127),
                UnSelectedImagePath = "TVIcon/Left.png",
                SelectedImagePath = "TVIcon/Left_On.png"
            };
            remoteFrameLayout1.AddChidren(btnTVLeft);
            btnTVLeft.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnTVLeft.IsSelected = true;
                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        btnTVLeft.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Left uses 0x17 for a TV and 0x0F otherwise; the rest of the handler matches
                    // the Up key.
                    byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x17 : 0x0F);

                    InfraredCustomKey infraredKey =
                        infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());
                    if (infrared.IsUniversalSwitch)
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
					else
					{
                        int random = ran.Next(0, 255);
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                             new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, infraredKey.functionCode, 0x00, 0x00, (byte)random }, SendCount.Three);
                    }
                       
                }
                catch { }
            };
            // The centre key, placed right after Left on the row below Up.
            Button btnOK = new Button()
            {
                X = btnTVLeft.Right,
                Y = btnTVUp.Bottom,
                Width = Application.GetMinRealAverage(127),
                Height = Application.GetMinRealAverage(127),
                UnSelectedImagePath = "TVIcon/Ok.png",
                SelectedImagePath = "TVIcon/Ok_On.png"
            };
            remoteFrameLayout1.AddChidren(btnOK);
            btnOK.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnOK.IsSelected = true;
                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        btnOK.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // OK uses 0x15 for a TV and 0x10 otherwise.
                    byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x15 : 0x10);
                    InfraredCustomKey infraredKey =
                        infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());
                    if (infrared.IsUniversalSwitch)
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
					else
					{
                        int random = ran.Next(0, 255);
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                             new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, infraredKey.functionCode, 0x00, 0x00, (byte)random }, SendCount.Three);
                    }
                       
                }
                catch { }
            };
            // Placed right after OK, closing the middle row of the cross.
            Button btnTVRight = new Button()
            {
                X = btnOK.Right,
                Y = btnTVUp.Bottom,
                Width = Application.GetMinRealAverage(108),
                Height = Application.GetMinRealAverage(127),
                UnSelectedImagePath = "TVIcon/Right.png",
                SelectedImagePath = "TVIcon/Right_On.png"
            };
            remoteFrameLayout1.AddChidren(btnTVRight);
            btnTVRight.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnTVRight.IsSelected = true;
                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        btnTVRight.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Right uses 0x18 for a TV and 0x11 otherwise.
                    byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x18 : 0x11);
                    InfraredCustomKey infraredKey =
                        infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());

                    if (infrared.IsUniversalSwitch)
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
					else
					{
                        int random = ran.Next(0, 255);
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                             new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, infraredKey.functionCode, 0x00, 0x00, (byte)random }, SendCount.Three);
                    }
                       
                }
                catch { }
            };
            // Below OK and aligned on X with Up, closing the cross.
            Button btnTVDown = new Button()
            {
                X = btnTVUp.X,
                Y = btnOK.Bottom,
                Width = Application.GetMinRealAverage(127),
                Height = Application.GetMinRealAverage(108),
                SelectedImagePath = "TVIcon/Down_On.png",
                UnSelectedImagePath = "TVIcon/Down.png"
            };
            remoteFrameLayout1.AddChidren(btnTVDown);
            btnTVDown.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnTVDown.IsSelected = true;
                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        btnTVDown.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Down uses 0x19 for a TV and 0x12 otherwise.
                    byte commandCode = (byte)(infrared.InfraredType == InfraredType.TV ? 0x19 : 0x12);
                    InfraredCustomKey infraredKey =
                        infrared.infraredInherentFunctions.Find(obj => obj.functionCode.ToString() == commandCode.ToString());

                    if (infrared.IsUniversalSwitch)
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
					else
					{
                        int random = ran.Next(0, 255);
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                             new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, infraredKey.functionCode, 0x00, 0x00, (byte)random }, SendCount.Three);
                    }
                        
                }
                catch { }
            };
            #endregion

            #region TV infrared Control
            // Scrollable area under the pad, 410 high, holding the device's function list as rows
            // of buttons.
            FrameLayout infraredFrameLayout1 = new FrameLayout()
            {
                Y = remoteFrameLayout1.Bottom,
                Height = Application.GetRealHeight(410),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            remoteFrameLayout.AddChidren(infraredFrameLayout1);
            VerticalScrolViewLayout allScrolView = new VerticalScrolViewLayout();
            infraredFrameLayout1.AddChidren(allScrolView);

            HorizontalScrolViewLayout infrareButtonFrameLayout = null;
            // Buttons are grouped four per row: a new non-scrolling horizontal row starts at every
            // index divisible by 4. With ten functions, the rows hold 4, 4 and 2 buttons; four
            // buttons of width 160 fill the 640 design width.
            foreach (var item in infrared.infraredFuntionList)
            {
                int index = infrared.infraredFuntionList.IndexOf(item);

                if (index % 4 == 0)
                {
                    Button spaceButton = new Button();
                    spaceButton.Height = 1;
                    infrareButtonFrameLayout = new HorizontalScrolViewLayout()
                    {
                        Height = Application.GetMinRealAverage(138),
                        ScrollEnabled = false
                    };
                    allScrolView.AddChidren(infrareButtonFrameLayout);
                }

                // The Tag holds the function code, so the tap handler can find the matching key
                // and build the packet without capturing the item itself.
                Button button = new Button()
                {
                    Width = Application.GetRealWidth(160),
                    Height = Application.GetMinRealAverage(138),
                    Padding = new Padding(Application.GetRealHeight(70), 0, 0, 0),
                    Tag = item.functionCode,
                    TextColor = SkinStyle.Current.TextColor1,
                    BackgroundColor = SkinStyle.Current.ViewColor,
                    SelectedTextColor = SkinStyle.Current.SelectedColor,
                    Text = item.GetText(infrared.InfraredType),
                    UnSelectedImagePath = item.GetUnSelectedImagePath(infrared.InfraredType),
                    SelectedImagePath = item.GetSelectedImagePath(infrared.InfraredType)
                };
                Button btn = button;
                infrareButtonFrameLayout.AddChidren(btn);
                // Same flash-and-send pattern as the direction keys, but the key is looked up in
                // the function list by the tapped button's Tag instead of by a fixed code.
                btn.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    btn.IsSelected = true;
                    new System.Threading.Thread(() =>
                    {
                        System.Threading.Thread.Sleep(300);
                        Application.RunOnMainThread(() =>
                        {
                            btn.IsSelected = false;
                        });
                    })
                    { IsBackground = true }.Start();
                    try
                    {
                        InfraredCustomKey infraredKey =
                                infrared.infraredFuntionList.Find(obj => obj.functionCode.ToString() == ((Button)sender).Tag.ToString());

                        if (infrared.IsUniversalSwitch)
                            Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                                                     new byte[] { infraredKey.universalSwitchId, 0xFF }, SendCount.Three);
						else
						{
                            int random = ran.Next(0, 255);

                            // The function code byte is converted straight from the Tag rather
                            // than taken from the found key.
                            Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                                                 new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID, Convert.ToByte(((Button)sender).Tag), 0x00, 0x00, (byte)random }, SendCount.Three);
                        }
                           
                    }
                    catch { }
                };
                if (index % 4 != 3)
                {
                    Button space = new Button();
                    space.Width = 1;
                }

            }
            #endregion
            #region tv number view
            // A 100-high strip in the main color placed directly below the pager.
            FrameLayout numberFrameLayout = new FrameLayout()
            {
                Y = pageLayout.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(numberFrameLayout);

            // Second page of the pager; it receives the same device object as the remote page.
            UserTVNumberView userTVNumberView = new UserTVNumberView();
            pageLayout.AddChidren(userTVNumberView);
            userTVNumberView.Show(infrared);
            
           

            // Third page: the custom channel grid, which manages its own add, send and delete
            // actions on infrared.InfraredCustomChannel.
            UserTVCustomChannel userTVButton = new UserTVCustomChannel();
            pageLayout.AddChidren(userTVButton);
            #endregion
            // The pager opens on the page given by the PageIndex field, which is 0, the remote
            // page, unless changed elsewhere.
            userTVButton.Show(infrared);
            //显示的页数
            pageLayout.PageIndex = PageIndex;
		}
	}

	/// <summary>
	/// List screen that gathers every infrared device across all rooms into one scrolling list;
	/// each entry opens that device's remote.
	/// </summary>
	public class UserDeviceToTV : FrameLayout
	{
        /// <summary>
        /// Holds one row per infrared device, grouped room by room in the order of Room.Lists.
        /// </summary>
        VerticalScrolViewLayout bodyScrolView;//按房间显示
        VerticalScrolViewLayout equipmentListScrolView;//按类别显示

		/// <summary>
		/// The constructor only sets the background; ShowAllRoomTV builds all content and must be
		/// called once, since it only appends children.
		/// </summary>
		public UserDeviceToTV()
		{
            this.BackgroundColor = SkinStyle.Current.MainColor;
		}
		/// <summary>
		/// Shows the user all device TV.
		/// </summary>
		public void ShowAllRoomTV()
		{
            #region Title
            FrameLayout TitleFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(126)
            };
            // The title block is 126 high; the back button and logo sit 35 to 36 below its top
            // inside it.
            this.AddChidren(TitleFrameLayout);

            Button title_name = new Button()
            {   
                TextAlignment = TextAlignment.VerticalCenter | TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.TV),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            TitleFrameLayout.AddChidren(title_name);

            Button logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Y = Application.GetRealHeight(36),
                UnSelectedImagePath = MainPage.LogoString
            };
            TitleFrameLayout.AddChidren(logo);

            Button btnBack1 = new Button()
            {
                Y = Application.GetRealHeight(35),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            TitleFrameLayout.AddChidren(btnBack1);
            btnBack1.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Back detaches the whole list screen from its parent.
                this.RemoveFromParent();
            };
            #endregion
			//title2   
			FrameLayout Title_2 = new FrameLayout()
			{
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = TitleFrameLayout.Bottom
			};
            this.AddChidren(Title_2);
			Button btnSelAll = new Button()
			{
                X = Application.GetRealHeight(20),
                Height = Application.GetRealHeight(108),
                TextAlignment = TextAlignment.VerticalCenter|TextAlignment.Left,
                Text = Language.StringByID(MyInternationalizationString.TVList),
                TextColor = SkinStyle.Current.TextColor1
            };
            // Sub-title bar showing the TV list label under the title block.
            Title_2.AddChidren(btnSelAll);
            // --------body-----------
            bodyScrolView = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110),
                Y = Title_2.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(bodyScrolView);
			//方式一 按房间显示
            foreach (var room in Room.Lists)
            {
                // Rooms with an empty or null name are skipped along with all their devices.
                if (!string.IsNullOrEmpty(room.Name))
                {
                    // Only devices of type InfraredMode are listed; every other device type in the
                    // room is left out.
                    var roomTempTVlst = room.DeviceList.FindAll(obj => obj.Type == DeviceType.InfraredMode);

                    foreach (Common tempTV in roomTempTVlst)
                    {

                        // The Tag and the label combine room and device names, for example
                        // "Living-TV" for room "Living" and device "TV".
                        FrameLayout itemTV = new FrameLayout()
                        {
                            Tag = room.Name + "-" + tempTV.Name,
                            Height = Application.GetRealHeight(110),
                            BackgroundColor = SkinStyle.Current.ViewColor
                        };
                        FrameLayout itemView = itemTV;
                        bodyScrolView.AddChidren(itemView);
                        //按钮
                        Button btnPoint = new Button()
                        {
                            Width = Application.GetRealWidth(10),
                            Height = Application.GetRealHeight(10),
                            X = Application.GetRealWidth(20),
                            Gravity = Gravity.Left | Gravity.Center,
                            UnSelectedImagePath = "Item/Point.png",
                            SelectedImagePath = "Item/Point.png"
                        };
                        itemView.AddChidren(btnPoint);
                        Button btnName = new Button()
                        {
                            Text = room.Name + "-" + tempTV.Name,
                            X = btnPoint.Right + Application.GetRealWidth(4),
                            Tag = tempTV,
                            TextAlignment = TextAlignment.Left | TextAlignment.VerticalCenter,
                            TextColor = SkinStyle.Current.TextColor1
                        };
                        Button btnType = btnName;
                        itemView.AddChidren(btnType);
                        Button btnIcon = new Button()
                        {
                            Width = Application.GetRealWidth(100),
                            Height = Application.GetRealHeight(80),
                            Gravity = Gravity.Left | Gravity.Center,
                            UnSelectedImagePath = "Item/InfraredTV.png",
                            X = Application.GetRealWidth(520)
                        };
                        itemView.AddChidren(btnIcon);

                        // Tapping the name creates a fresh remote for this device, adds it to the
                        // device pager and pages to the last child, which is the remote just
                        // added. The device is cast through object to InfraredMode, which throws
                        // if the listed object is not an InfraredMode.
                        btnType.MouseUpEventHandler += delegate
                        {
                            UserTVFrameLayout userTV = new UserTVFrameLayout((InfraredMode)(object)tempTV);
                            UserMiddle.DevicePageView.AddChidren(userTV);
                            userTV.ShowUserTV();
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        };

                        // A 3-high line in the main color at the bottom of each 110-high row
                        // separates the entries.
                        Button btnspanLine = new Button()
                        {
                            Y = Application.GetRealHeight(107),
                            Height = Application.GetRealHeight(3),
                            BackgroundColor = SkinStyle.Current.MainColor
                        };
                        itemView.AddChidren(btnspanLine);
                    }
                }
            }
		}
	}
}
