/*
 * Builds two phone pages. UserDeviceToSocket lists every LightSwitchSocket and LightEnergySwitch
 * device from rooms that have a name. Each device gets one row: a FrameLayout tagged with its
 * CommonLoopID, holding a label, an on/off image button and, for energy devices, a watt label. The
 * static UpdataEnergy and UpdateStatus methods are called with a flag that matches a row tag. They
 * marshal to the main thread and reach the page through the static curView, then change that row's
 * buttons. Background threads poll the devices: readAllStatus reads brightness per module, and a
 * loop started by ShowAllRoomLights asks for power every 10 seconds. The static updaters read
 * curView.bodyScrolView, which only ShowAllRoomLights creates, so that call has to follow
 * construction. SystemFoolHeat builds a page for one FoolHeat device that can rename it and switch
 * it on or off.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Shared;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page of socket switches. The constructor starts a status read; ShowAllRoomLights then builds
    /// the rows and starts power polling.
    /// </summary>
    public class UserDeviceToSocket : FrameLayout
    {

        /// <summary>
        /// Last constructed page. The static update methods write through it, and the back button
        /// resets it to null so they stop touching a closed page.
        /// </summary>
        private static UserDeviceToSocket curView;
        /// <summary>
        /// Scrolling container whose direct children are the per-device rows; assigned in
        /// ShowAllRoomLights.
        /// </summary>
        private VerticalScrolViewLayout bodyScrolView;
        /// <summary>
        /// Energy devices collected while rows are built; the power-polling loop sends one read to
        /// each of them per pass.
        /// </summary>
        private List<Common> EnergtLightList = new List<Common>();
        /// <summary>
        /// The single status-reading thread shared by all instances. readAllStatus aborts the
        /// previous one before starting a new one, and the thread clears this field itself when it
        /// ends.
        /// </summary>
        private static System.Threading.Thread thread;
        /// <summary>
        /// Power-polling thread of this page; the back button aborts it.
        /// </summary>
        private System.Threading.Thread readEnergyThead;
        /// <summary>
        /// When true, the all-on/all-off workers show a tip for every device that gives no reply;
        /// both control methods set it to true before sending.
        /// </summary>
        private bool showTip = true;

        /// <summary>
        /// Guards mSendCount in controlAllLight, which several worker threads change at once.
        /// </summary>
        private readonly object SendLocker = new object();

        /// <summary>
        /// Sets the static curView before anything else, so updates that arrive after
        /// ShowAllRoomLights find this page.
        /// </summary>
        public UserDeviceToSocket()
        {
            curView = this;
            BackgroundColor = SkinStyle.Current.MainColor;
            // With the default isRead false, only sockets whose last update is older than
            // Common.Time minutes are re-read.
            readAllStatus();
        }

        /// <summary>
        /// Shows a power reading on the energy label of the row whose Tag string equals updataFlag;
        /// row tags are set from device.CommonLoopID.
        /// </summary>
        public static void UpdataEnergy(string updataFlag, int energy)
        {

            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }

                // While the list is still scrolling the reading is dropped rather than stored; the
                // next poll, 10 seconds later, brings a new value.
                if (curView.bodyScrolView.Decelerating)
                {
                    return;
                }


                for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
                {
                    // The check compares the exact runtime type, so only children whose type is
                    // exactly FrameLayout are looked at.
                    if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        FrameLayout row = (FrameLayout)curView.bodyScrolView.GetChildren(i);
                        var tag = row.Tag;
                        if (tag != null && tag.ToString() == updataFlag)
                        {

                            for (int j = 0; j < row.ChildrenCount; j++)
                            {


                                if (row.GetChildren(j).GetType() == typeof(Button))
                                {
                                    Button btn = (Button)row.GetChildren(j);
                                    if (btn.Tag != null)
                                    {
                                        // Only the watt label carries this Tag. The switch, name
                                        // and divider buttons have no Tag, so they are skipped by
                                        // the null check above.
                                        if (btn.Tag.ToString() == DeviceType.LightEnergySwitch.ToString())
                                        {
                                            // For example, energy 35 gives the text "35 W".
                                            btn.Text = energy.ToString() + " W";
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Updates the switch state of the row whose Tag matches updataFlag, then refreshes the
        /// global and per-room on-counts.
        /// </summary>
        public static void UpdateStatus(string updataFlag, byte brightness)
        {

            #region 重新加载灯光数量
            // Recounts the LightSwitchSocket devices at full brightness across all named rooms and
            // sends that count to UserDeviceView. A brightness of 50 is not counted, and
            // LightEnergySwitch devices are never counted.
            Application.RunOnMainThread(() =>
            {

                int lightCount = 0;
                foreach (Room room in Room.Lists)
                {
                    if (!string.IsNullOrEmpty(room.Name))
                    {
                        foreach (Common light in room.DeviceList)
                        {
                            if (light.Type == DeviceType.LightSwitchSocket)
                            {
                                if (((LightSwitch)light).CurrentBrightness == 100)
                                {
                                    lightCount++;
                                }
                            }
                        }
                    }
                }
                UserDeviceView.UpdataDeviceCountNumber(lightCount, Shared.SimpleControl.R.MyInternationalizationString.ElectricalControl);
            });
            #endregion

            // The worker thread only posts the row update to the main thread, so the caller
            // returns at once.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    if (curView == null)
                    {
                        return;
                    }

                    if (curView.bodyScrolView.Decelerating)
                    {

                        return;
                    }

                    for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
                    {
                        if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
                        {
                            FrameLayout row = (FrameLayout)curView.bodyScrolView.GetChildren(i);
                            var tag = row.Tag;
                            if (tag != null && tag.ToString() == updataFlag)
                            {

                                for (int j = 0; j < row.ChildrenCount; j++)
                                {

                                    // Every Button in the matching row gets IsSelected, not only
                                    // the switch image; the name label keeps its look because its
                                    // selected text colour equals its normal one.
                                    if (row.GetChildren(j).GetType() == typeof(Button))
                                    {
                                        Button btn = (Button)row.GetChildren(j);
                                        // Any nonzero brightness shows the switch as on. For
                                        // example, 30 selects it here, but the counts above need
                                        // exactly 100.
                                        if (brightness == 0)
                                        {
                                            btn.IsSelected = false;
                                        }
                                        else
                                        {
                                            btn.IsSelected = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Refreshes the per-room counts once the row has been updated.
                    curView.updateLigthOnCount();
                });

            }))
            { IsBackground = true }.Start();
        }


        /// <summary>
        /// For each RowLayout child whose Tag equals a room name, counts that room's sockets at
        /// brightness 100. It writes that count into the row's EditText and selects the row's
        /// buttons when the count is above zero.
        /// </summary>
        private void updateLigthOnCount()
        {
            Application.RunOnMainThread(() =>
            {
                // Reads the static curView rather than this, so after the back button clears it
                // nothing is changed.
                if (curView == null)
                {
                    return;
                }

                for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
                {
                    if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(RowLayout))
                    {
                        RowLayout row = (RowLayout)curView.bodyScrolView.GetChildren(i);
                        if (row.Tag != null)
                        {

                            foreach (Room room in Room.Lists)
                            {
                                if (!string.IsNullOrEmpty(room.Name))
                                {
                                    if (row.Tag.ToString() == room.Name)
                                    {
                                        // The count is per room. For example, a room with three
                                        // sockets, two at 100 and one at 40, shows "2" in the
                                        // selected colour.
                                        int lightCount = 0;
                                        foreach (Common light in room.DeviceList)
                                        {
                                            if (light.Type == DeviceType.LightSwitchSocket)
                                            {
                                                if (((LightSwitch)light).CurrentBrightness == 100)
                                                {
                                                    lightCount++;
                                                }
                                            }
                                        }
                                        for (int j = 0; j < row.ChildrenCount; j++)
                                        {

                                            if (row.GetChildren(j).GetType() == typeof(EditText))
                                            {
                                                EditText edit = (EditText)row.GetChildren(j);
                                                edit.Text = lightCount.ToString();

                                                if (lightCount > 0)
                                                {
                                                    edit.TextColor = SkinStyle.Current.SelectedColor;
                                                }
                                                else
                                                {
                                                    edit.TextColor = SkinStyle.Current.TextColor1;
                                                }
                                            }
                                            if (row.GetChildren(j).GetType() == typeof(Button))
                                            {
                                                Button btn = (Button)row.GetChildren(j);

                                                if (lightCount > 0)
                                                {
                                                    btn.IsSelected = true;
                                                }
                                                else
                                                {
                                                    btn.IsSelected = false;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Sequential variant of controlAllLight: each device is sent SetSingleLight and its reply
        /// is awaited before the next, all on one task.
        /// </summary>
        private void controlAllLightOld(byte b)
        {
            showTip = true;
            Task.Run(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start("Sending...");
                });
                foreach (Room room in Room.Lists)
                {
                    if (!string.IsNullOrEmpty(room.Name))
                    {
                        foreach (Common device in room.DeviceList)
                        {
                            byte[] controlResu = null;
                            if (device.Type == DeviceType.LightSwitchSocket || device.Type == DeviceType.LightEnergySwitch)
                            {

                                // The payload is the loop id, the target brightness b, and two
                                // zero bytes in the positions the single-switch button fills with
                                // the light's delay fields.
                                controlResu = Control.ControlBytesSendHasReturn(Command.SetSingleLight, device.SubnetID, device.DeviceID, new byte[] { device.LoopID, b, 0, 0 });
                                if (showTip)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        // A null reply means the device did not answer; a failure
                                        // tip naming the device shows for 3000 ms.
                                        if (controlResu == null)
                                        {
                                            MainPage.AddTip(device.Name + Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ControlFailure), 3000);
                                        }
                                    });
                                }
                            }
                        }
                    }
                }

                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                });

            });


        }

        /// <summary>
        /// Switches every socket and energy switch to brightness b with one thread per device,
        /// staggered by 100 ms. The Loading overlay stays up until the in-flight counter drops to
        /// zero.
        /// </summary>
        private void controlAllLight(byte b)
        {

            showTip = true;
            Task.Run(() =>
            {
                try
                {


                    // Counts worker threads that are still sending; changed only under SendLocker.
                    int mSendCount = 0;
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Start("Sending...");
                    });
                    foreach (Room room in Room.Lists)
                    {
                        if (!string.IsNullOrEmpty(room.Name))
                        {
                            foreach (Common device in room.DeviceList)
                            {
                                byte[] controlResu = null;

                                if (device.Type == DeviceType.LightSwitchSocket || device.Type == DeviceType.LightEnergySwitch)
                                {

                                    new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                                    {
                                        try
                                        {
                                            lock (SendLocker)
                                            {
                                                // Each worker increments the counter itself, inside
                                                // its own thread.
                                                mSendCount++;
                                            }
                                            // Waits for the device's reply; a null result marks
                                            // the device as failed for the tip below.
                                            controlResu = Control.ControlBytesSendHasReturn(Command.SetSingleLight, device.SubnetID, device.DeviceID, new byte[] { device.LoopID, b, 0, 0 });
                                            if (showTip)
                                            {
                                                Application.RunOnMainThread(() =>
                                                {
                                                    if (controlResu == null)
                                                    {
                                                        MainPage.AddTip(device.Name + Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ControlFailure), 3000);
                                                    }
                                                });
                                            }
                                        }
                                        catch { }
                                        finally
                                        {
                                            // Runs even if the send throws, so a failing device
                                            // still lowers the counter that the wait loop below
                                            // polls.
                                            lock (SendLocker)
                                            {
                                                mSendCount--;
                                            }
                                        }
                                    }))
                                    { IsBackground = true }.Start();
                                    // Staggers the starts. For example, ten devices take about one
                                    // second just to launch their threads.
                                    System.Threading.Thread.Sleep(100);
                                }
                            }
                        }
                    }
                    // Polls the counter every 100 ms before hiding the overlay.
                    while (mSendCount > 0)
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                }
                catch (Exception e)
                {
                    // Any exception in the dispatch loop is only logged; the finally block still
                    // hides the overlay.
                    Utlis.WriteLine(e.Message);
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });


        }

        /// <summary>
        /// Builds the page: a title bar with a back button, an all-on/all-off bar, and a scroll
        /// list with one row per socket. It then starts the power-polling thread.
        /// </summary>
        public void ShowAllRoomLights()
        {
            FrameLayout top = new FrameLayout();
            top.Y = Application.GetRealHeight(36);
            top.Height = Application.GetRealHeight(90);
            AddChidren(top);

            Button btn = new Button();
            btn.TextAlignment = TextAlignment.Center;
            btn.Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.ElectricalControl);
            btn.TextSize = 19;
            btn.TextColor = SkinStyle.Current.TextColor1;
            top.AddChidren(btn);


            Button logoBtn = new Button();
            logoBtn.Width = Application.GetRealWidth(154);
            logoBtn.Height = Application.GetRealHeight(90);
            logoBtn.X = Application.GetRealWidth(486);
            logoBtn.UnSelectedImagePath = MainPage.LogoString;
            top.AddChidren(logoBtn);


            Button settingBtn = new Button();
            settingBtn.Height = Application.GetRealHeight(90);
            settingBtn.Width = Application.GetRealWidth(85);
            settingBtn.UnSelectedImagePath = "Item/Back.png";
            settingBtn.SelectedImagePath = "Item/BackSelected.png";

            top.AddChidren(settingBtn);
            // Going back moves the parent PageLayout one page down. It stops power polling; Abort
            // throws PlatformNotSupportedException on runtimes without thread abort, and that
            // exception is swallowed. It then clears curView so static updates stop.
            settingBtn.MouseUpEventHandler += delegate
            {
                PageLayout page = this.Parent as PageLayout;
                page.PageIndex--;
                if (readEnergyThead != null)
                {
                    try { readEnergyThead.Abort(); } catch (System.PlatformNotSupportedException) { }
                }
                curView = null;
            };

            // Bar with the all-on and all-off buttons, separated by a one-pixel line at the right
            // edge of the all-on button.
            FrameLayout fl110 = new FrameLayout();
            fl110.Height = Application.GetRealHeight(110);
            fl110.BackgroundColor = SkinStyle.Current.TitileView;
            fl110.Y = top.Bottom;
            AddChidren(fl110);

            Button btnAllON = new Button();
            btnAllON.Width = Application.GetRealWidth(320);
            btnAllON.TextSize = 16;
            btnAllON.TextID = Shared.SimpleControl.R.MyInternationalizationString.ALLON;
            btnAllON.TextColor = SkinStyle.Current.TextColor1;
            btnAllON.SelectedTextColor = SkinStyle.Current.SelectedColor;
            fl110.AddChidren(btnAllON);

            Button btnAllOff = new Button();
            btnAllOff.Width = Application.GetRealWidth(320);
            btnAllOff.X = btnAllON.Right;
            btnAllOff.TextSize = 16;
            btnAllOff.TextID = Shared.SimpleControl.R.MyInternationalizationString.ALLOFF;
            btnAllOff.TextColor = SkinStyle.Current.TextColor1;
            btnAllOff.SelectedTextColor = SkinStyle.Current.SelectedColor;

            Button line = new Button();
            line.Width = 1;
            line.BackgroundColor = SkinStyle.Current.White20Transparent;
            line.X = btnAllON.Right;
            line.Y = 1;
            fl110.AddChidren(line);
            // Highlights the pressed button, then asks for confirmation; only a true result from
            // the alert sends brightness 100 to every device.
            btnAllON.MouseUpEventHandler += delegate
            {
                btnAllON.TextColor = SkinStyle.Current.SelectedColor;
                btnAllOff.TextColor = SkinStyle.Current.TextColor1;
                Alert alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SureOpenAllSocket), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Cancel), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += delegate (Alert sender2, bool e2)
                {
                    if (e2)
                    {
                        controlAllLight(100);
                    }
                };
            };

            fl110.AddChidren(btnAllOff);
            // Same flow as all-on, sending brightness 0 after confirmation.
            btnAllOff.MouseUpEventHandler += delegate
            {

                btnAllON.TextColor = SkinStyle.Current.TextColor1;
                btnAllOff.TextColor = SkinStyle.Current.SelectedColor;

                Alert alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SureCloseAllSocket), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Cancel), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += delegate (Alert sender2, bool e2)
                {
                    if (e2)
                    {
                        controlAllLight(0);
                    }
                };

            };
            bodyScrolView = new VerticalScrolViewLayout();
            // The 36 * 2 + 54 term is 126, which equals the title bar's offset 36 plus its height
            // 90; 110 is the on/off bar. So the list fills the rest of the design height.
            bodyScrolView.Height = Application.GetRealHeight(Application.DesignHeight - (36 * 2 + 54) - 110);
            bodyScrolView.Y = fl110.Bottom;
            bodyScrolView.BackgroundColor = SkinStyle.Current.ViewColor;

            AddChidren(bodyScrolView);
            // Runs before any rows are added, on the rows present at this point.
            updateLigthOnCount();

            int roomCount = 0;

            foreach (Room room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    foreach (Common device in room.DeviceList)
                    {
                        // One row per device of either socket type in a named room; devices in
                        // rooms with an empty name are left out here and in every count.
                        if (device.Type == DeviceType.LightSwitchSocket || device.Type == DeviceType.LightEnergySwitch)
                        {
                            roomCount++;
                            LightSwitch light = device as LightSwitch;
                            FrameLayout fl = new FrameLayout();
                            fl.Height = Application.GetRealHeight(130);
                            // This tag is the key that UpdataEnergy and UpdateStatus compare with
                            // their updataFlag argument.
                            fl.Tag = device.CommonLoopID;
                            bodyScrolView.AddChidren(fl);

                            Button roomName = new Button();
                            roomName.X = Application.GetRealWidth(20);
                            roomName.TextAlignment = TextAlignment.Left;
                            roomName.Text = room.Name + "-" + light.Name;

                            roomName.TextColor = SkinStyle.Current.TextColor1;
                            roomName.SelectedTextColor = SkinStyle.Current.TextColor1;
                            roomName.Enable = false;
                            fl.AddChidren(roomName);

                            Button tempSiwtch = new Button();
                            tempSiwtch.Width = Application.GetMinRealAverage(90);
                            tempSiwtch.Height = Application.GetMinRealAverage(53);
                            tempSiwtch.X = Application.GetRealWidth(530);
                            tempSiwtch.Gravity = Gravity.CenterVertical;
                            tempSiwtch.UnSelectedImagePath = "Item/SwitchClose.png";
                            tempSiwtch.SelectedImagePath = "Item/SwitchOpen.png";
                            // The switch starts on only at exactly full brightness.
                            tempSiwtch.IsSelected = light.CurrentBrightness == 100;
                            fl.AddChidren(tempSiwtch);

                            // A tap flips the switch and sets the cached brightness to 100 or 0
                            // before sending. The command carries the light's delay bytes and is
                            // sent with SendCount.Three; no reply is awaited.
                            tempSiwtch.MouseUpEventHandler += delegate
                            {
                                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                                if (tempSiwtch.IsSelected)
                                {
                                    light.CurrentBrightness = 100;
                                }
                                else
                                {
                                    light.CurrentBrightness = 0;
                                }
                                Control.ControlBytesSend(Command.SetSingleLight, light.SubnetID, light.DeviceID, new byte[] { light.LoopID, light.CurrentBrightness, light.DelayTimeHeight, light.DelayTimeLow }, SendCount.Three);
                            };
                            if (light.CurrentBrightness == 100)
                            {
                                tempSiwtch.IsSelected = true;
                            }
                            if (device.Type == DeviceType.LightEnergySwitch)
                            {
                                Button energyBtn = new Button();
                                energyBtn.Width = Application.GetRealWidth(90);
                                energyBtn.Height = Application.GetRealHeight(30);
                                energyBtn.X = tempSiwtch.X;
                                energyBtn.Y = tempSiwtch.Bottom;
                                // This Tag lets UpdataEnergy tell the watt label apart from the
                                // other buttons in the row.
                                energyBtn.Tag = DeviceType.LightEnergySwitch.ToString();
                                energyBtn.TextColor = SkinStyle.Current.TextColor1;
                                energyBtn.Text = "0 W";
                                fl.AddChidren(energyBtn);
                                // Registers the device for the power-polling loop below.
                                EnergtLightList.Add(device);
                            }


                            Button rowLine = new Button();
                            rowLine.Y = Application.GetRealHeight(127);
                            rowLine.Height = Application.GetRealHeight(3);
                            rowLine.BackgroundColor = SkinStyle.Current.MainColor;
                            rowLine.SelectedBackgroundColor = SkinStyle.Current.MainColor;
                            fl.AddChidren(rowLine);


                        }
                    }
                }

            }

            // Loops until aborted: every 10 seconds it sends ReadAnalogValue to each energy
            // device, with first byte 10 and the loop id, using SendCount.Zero. The thread is
            // started without IsBackground.
            readEnergyThead = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart((obj) =>
            {
                while (true)
                {
                    foreach (var item in EnergtLightList)
                    {
                        Control.ControlBytesSend(Command.ReadAnalogValue, item.SubnetID, item.DeviceID, new byte[] { 10, item.LoopID }, SendCount.Zero);
                    }
                    System.Threading.Thread.Sleep(10000);
                }
            }));
            readEnergyThead.Start();

        }




        /// <summary>
        /// Starts a fresh background pass that requests all loop brightness values from each socket
        /// module due for a refresh. With isRead true, every socket's LastUpdateTime is first set
        /// to DateTime.MinValue, so every module counts as due.
        /// </summary>
        public static void readAllStatus(bool isRead = false)
        {
            if (isRead)
            {
                foreach (Room room in Room.Lists)
                {
                    if (room != null)
                    {
                        foreach (var item in room.DeviceList.FindAll(new System.Predicate<Common>((obj) =>
                        {
                            return obj.Type == DeviceType.LightSwitchSocket;
                        })))
                        {
                            item.LastUpdateTime = DateTime.MinValue;
                        }
                    }
                }
            }
            // Only one reading pass runs at a time: the previous thread is aborted before a new
            // one starts, and the abort exception is ignored where the platform does not support
            // it.
            if (thread != null)
            {
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // Module keys already requested in this pass. One
                    // ReadLightEquipmentAllLoopBrightness request covers every loop of a module.
                    List<string> list = new List<string>();
                    foreach (Room room in Room.Lists)
                    {
                        if (room != null)
                        {
                            foreach (var item in room.DeviceList.FindAll(new System.Predicate<Common>((obj) =>
                            {
                                // A socket is due when LastUpdateTime plus Common.Time minutes is
                                // at or before now.
                                return obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && obj.Type == DeviceType.LightSwitchSocket;
                            })))
                            {
                                // For example, sockets on loops 1 and 2 of subnet 1, device 5 both
                                // map to "LightSwitchSocket_1_5", so only one request is sent for
                                // them.
                                string moduleKey = item.Type.ToString() + "_" + item.SubnetID.ToString() + "_" + item.DeviceID.ToString();
                                if (!list.Contains(moduleKey))
                                {
                                    // Waits 500 ms before each new module request, spacing
                                    // requests out.
                                    System.Threading.Thread.Sleep(500);
                                    list.Add(moduleKey);
                                    // The request has an empty payload; the reply value is not
                                    // used here.
                                    Control.ControlBytesSendHasReturn(Command.ReadLightEquipmentAllLoopBrightness, item.SubnetID, item.DeviceID, new byte[0]);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Utlis.WriteLine(e.Message);
                }
                finally
                {
                    // Clears the static field only if it still refers to this thread, so a newer
                    // pass started meanwhile is not cleared.
                    System.Threading.Interlocked.CompareExchange(ref thread, null, System.Threading.Thread.CurrentThread);
                }
            }));
            thread.Start();
        }
    }


    /// <summary>
    /// Page for a single FoolHeat device: a header with back, name edit and editor buttons, then a
    /// test label and an on/off switch.
    /// </summary>
    public class SystemFoolHeat : FrameLayout
    {



       
        /// <summary>
        /// Builds the page for fh. thDevice is not read in this method.
        /// </summary>
        public void SystemTerrestrialHeatShow(FoolHeat fh,Common thDevice)
        {
           


            RowLayout header = new RowLayout();
            header.Height = Application.GetRealHeight(100);
            header.Width = LayoutParams.MatchParent;
            header.BackgroundColor = SkinStyle.Current.MainColor;
            AddChidren(header);


            Button backBtn = new Button();
            backBtn.X = Application.GetRealWidth(0);
            backBtn.Height = Application.GetRealHeight(90);
            backBtn.Width = Application.GetRealWidth(85);
            backBtn.UnSelectedImagePath = "Item/Back.png";
            backBtn.SelectedImagePath = "Item/BackSelected.png";
            backBtn.Gravity = Gravity.CenterVertical;
            // Going back moves the parent PageLayout one page down.
            backBtn.MouseUpEventHandler += delegate
            {
                PageLayout page = this.Parent as PageLayout;
                page.PageIndex--;
            };
            header.AddChidren(backBtn);



            // Shows the device name; it becomes editable only while the editor button is selected.
            EditText textButton = new EditText();
            textButton.X = Application.GetRealWidth(30) + backBtn.Right;
            textButton.Height = Application.GetRealHeight(50);
            textButton.Width = Application.GetRealWidth(400);
            textButton.Text = fh.Name;
            textButton.Gravity = Gravity.CenterVertical;
            textButton.TextAlignment = TextAlignment.Left;

            textButton.TextColor = SkinStyle.Current.TextColor1;
            textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
            textButton.BackgroundColor = SkinStyle.Current.Transparent;
            header.AddChidren(textButton);

            Button editor = new Button();
            editor.X = Application.GetRealWidth(520);
            editor.Height = Application.GetRealHeight(90);
            editor.Width = Application.GetRealWidth(70);
            editor.UnSelectedImagePath = "Item/Editor.png";
            editor.SelectedImagePath = "Item/EditorSelected.png";
            editor.Gravity = Gravity.CenterVertical;
            header.AddChidren(editor);
            // The first tap enables editing. The second tap saves: it reads the loop info and
            // writes the new name into it with SetDeviceLoopInfo. The local name is changed and
            // saved only when the write gets a reply.
            editor.MouseUpEventHandler += delegate
            {
                if (editor.IsSelected)
                {
                    editor.IsSelected = false;
                    textButton.IsSelected = false;
                    textButton.Enable = false;
                    MainPage.Loading.Start();

                    // The name is encoded on the main thread before the task starts, as UTF-16
                    // with two bytes per character.
                    byte[] nameBytes = Encoding.Unicode.GetBytes(textButton.Text.Trim());

                    Task.Run(() =>
                    {
                        byte[] buff = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, fh.SubnetID, fh.DeviceID,
                                                                              new byte[] { fh.BigClass, fh.MinClass, fh.LoopID });
                        // No reply to the read shows a not-online alert and stops; no write is
                        // attempted.
                        if (buff == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Alert alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close));
                                alert.Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }
                        // The name field is 20 bytes, zero-padded. "Floor" gives 10 bytes plus 10
                        // zeros; a 12-character name gives 24 bytes, cut to 20, which keeps 10
                        // characters.
                        byte[] newNameBytes = new byte[20];
                        Array.Copy(nameBytes, 0, newNameBytes, 0, 20 < nameBytes.Length ? 20 : nameBytes.Length);
                        // Overwrites bytes 3 to 22 of the read reply, so the reply must be at
                        // least 23 bytes long.
                        Array.Copy(newNameBytes, 0, buff, 3, 20);
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, fh.SubnetID, fh.DeviceID, buff) != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                // The name is updated in memory and saved to the equipment file
                                // only after the device confirms the write.
                                fh.Name = textButton.Text.Trim();
                                Shared.IO.FileUtils.SaveEquipmentMessage(fh, fh.LoopID.ToString());
                                MainPage.Loading.Hide();

                            });
                        }
                        else
                        {
                            Application.RunOnMainThread(() =>
                            {
                                Alert alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close));
                                alert.Show();
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
                else
                {
                    // Enters edit mode by enabling and selecting the text box and selecting the
                    // editor button.
                    textButton.Enable = textButton.IsSelected = editor.IsSelected = true;
                }

            };


            FrameLayout mainL = new FrameLayout();
            mainL.Y = Application.GetRealHeight(100);
            mainL.Height = Application.GetRealHeight(798);
            mainL.Width = LayoutParams.MatchParent;
            AddChidren(mainL);


            Button fault = new Button();
            fault.Width = Application.GetRealWidth(203);
            fault.Height = Application.GetRealHeight(53);
            fault.X = Application.GetRealWidth(60);
            fault.Y = Application.GetRealHeight(40);
            fault.TextID = Shared.SimpleControl.R.MyInternationalizationString.Test;
            fault.TextAlignment = TextAlignment.Left;
            mainL.AddChidren(fault);


            Button btnSwitch = new Button();
            btnSwitch.Gravity = Gravity.Top;
            btnSwitch.Y = fault.Bottom + Application.GetRealHeight(30);
            btnSwitch.Width = Application.GetRealWidth(215);
            btnSwitch.Height = Application.GetRealHeight(95);
           
            btnSwitch.SelectedImagePath = "Fan/FanSwitchOn.png";
            btnSwitch.UnSelectedImagePath = "Fan/FanSwitch.png";
            // A Status of 0 shows the switch off; any other value shows it on.
            if (fh.Status == 0)
            {
                btnSwitch.IsSelected = false;
            }
            else
            {
                btnSwitch.IsSelected = true;
            }
            mainL.AddChidren(btnSwitch);

           
            // Flips fh.Status and the button first, then sends the command on a background task
            // without waiting for it.
            btnSwitch.MouseUpEventHandler += delegate
            {
                if (btnSwitch.IsSelected)
                {
                    fh.Status = 0;
                    btnSwitch.IsSelected = false;
                }
                else
                {
                    fh.Status = 1;
                    btnSwitch.IsSelected = true;
                }
                Task.Run(() =>
                {
                    // The switch resends the last state read; on a module not read yet it is read first.
                    if (fh.FH_Bytes == null) fh.Serverx_FH_CMD(FoolHeat.CommandType.Read);
                    // Sends the switch command with a null argument.
                    fh.Serverx_FH_CMD(FoolHeat.CommandType.Switch,null);
                });
            };



        }

    }
}
