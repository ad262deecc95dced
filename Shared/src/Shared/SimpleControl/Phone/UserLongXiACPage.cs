/*
 * Builds and refreshes a phone page for one LongXi air conditioner in a room. The constructor
 * stores the device and room, registers the instance in the static curView and starts a background
 * status read. showRoomAC must then be called to build the header, background image, readings, and
 * the power, mode, fan and heating controls. Each control handler changes a field on the shared ac
 * object and passes it to ACMethod.ControlAC. The static UpdateStatus redraws the buttons from ac
 * on the main thread; the mode-change and electric-heating buttons are created only when
 * LongXiDeviceType is below 2, and every use of them is guarded by that same test.
 */
using System;
using System.Threading.Tasks;
using Shared.SimpleControl.R;



namespace Shared.SimpleControl.Phone
{
    public class UserLongXiACPage : FrameLayout
    {
        /// <summary>
        /// The page that UpdateStatus refreshes. Constructing a new page replaces it and the back
        /// button clears it, so updates reach only the most recently opened page until it is left.
        /// </summary>
        static UserLongXiACPage curView;
        FrameLayout acBodyView;
        /// <summary>
        /// Device state shared by every handler. Controls write into it before sending, and
        /// UpdateStatus compares it by reference to decide whether a refresh is meant for this
        /// page.
        /// </summary>
        LongXiAC ac;
        Room room;
        /// <summary>
        /// Each handler calls this with the whole ac object after it has already changed the
        /// relevant field.
        /// </summary>
        ACMethod acBLL;
        /// <summary>
        /// Assigned in showRoomAC, so they are null until that method runs. btnModeChange and
        /// btnElectricHeating stay null when LongXiDeviceType is 2 or above.
        /// </summary>
        Button btnInterior, btnInteriorH, btnACSwitch, btnOutTemp, btnPM25, btnAuto, btnManual, btnModeChange, btnLowWind, btnMiddleWind,
               btnHighWind, btnElectricHeating;

        /// <summary>
        /// Only sets state and requests a status read; no views are added until showRoomAC is
        /// called.
        /// </summary>
        public UserLongXiACPage(LongXiAC ac, Room room)
        {
            this.ac = ac;
            this.room = room;
            curView = this;
            acBLL = new ACMethod();
            BackgroundColor = SkinStyle.Current.MainColor;
            // Runs on a background task, so the constructor returns before any reply arrives.
            readStatus(ac);
        }

        /// <summary>
        /// Can be called from any thread because the work is posted to the main thread. It returns
        /// early when no page is open or the open page shows a different device object. With power
        /// on it enables the mode and fan buttons and selects the ones matching ac; with power off
        /// it clears and disables them, and refreshes only the readings and the switch.
        /// </summary>
        public static void UpdateStatus(LongXiAC ac)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                    return;
                if (curView.ac != ac)
                    return;
                // If this runs before showRoomAC has created the buttons, the null access throws
                // and is only logged here, so the page is simply left unrefreshed.
                try
                {
                    if (ac.Power == 1)
                    {
                        curView.btnACSwitch.IsSelected = true;
                        curView.btnInterior.Text = ac.IndoorTemperature + "°";
                        curView.btnInteriorH.Text = ac.Humidity + "%";
                        curView.btnOutTemp.Text = "室外:" + ac.OutTemp + "°";
                        curView.btnPM25.Text = "PM2.5:" + ac.PM25 + "mg/m³";
                        // Every mode and fan choice is cleared first so that only the ones matched
                        // below end up selected.
                        curView.btnAuto.IsSelected = false;
                        curView.btnManual.IsSelected = false;
                        curView.btnLowWind.IsSelected = false;
                        curView.btnMiddleWind.IsSelected = false;
                        curView.btnHighWind.IsSelected = false;
                        curView.btnAuto.Enable = true;
                        curView.btnManual.Enable = true;
                        curView.btnLowWind.Enable = true;
                        curView.btnMiddleWind.Enable = true;
                        curView.btnHighWind.Enable = true;
                        // The heating and mode buttons exist whenever the type is below 2, so
                        // every such type is handled here.
                        if (ac.LongXiDeviceType < 2)
                        {
                            curView.btnElectricHeating.Enable = true;
                            curView.btnElectricHeating.IsSelected = false;
                            curView.btnModeChange.Enable = true;
                            // Wave 0 shows "手动关" and any other value shows "自动开"; the button's own
                            // click handler uses the same mapping.
                            if (ac.Wave == 0)
                                curView.btnModeChange.Text = "手动关";
                            else
                                curView.btnModeChange.Text = "自动开";
                        }

                        // btnElectricHeating only exists when the type is below 2, so other types
                        // skip this.
                        if (ac.LongXiDeviceType < 2 && ac.ElectricHeating == 1)
                            curView.btnElectricHeating.IsSelected = true;
                        // Only SetMode 0 and 3 map to a button; any other value leaves both Auto
                        // and Manual unselected.
                        if (ac.SetMode == 0)
                            curView.btnManual.IsSelected = true;
                        if (ac.SetMode == 3)
                            curView.btnAuto.IsSelected = true;
                        // Fan codes: 3 selects low, 2 selects middle, and 1 or any other value
                        // falls through to high. For example, SetFanSpeed 3 lights only
                        // btnLowWind.
                        switch (ac.SetFanSpeed)
                        {
                            case 2:
                                curView.btnMiddleWind.IsSelected = true;
                                break;
                            case 3:
                                curView.btnLowWind.IsSelected = true;
                                break;
                            default:
                                curView.btnHighWind.IsSelected = true;
                                break;

                        }
                    }
                    else
                    {
                        // Power off: outdoor, indoor and PM2.5 texts are still refreshed, while
                        // the mode and fan controls are cleared and disabled until Power is 1
                        // again.
                        curView.btnACSwitch.IsSelected = false;
                        curView.btnInterior.Text = ac.IndoorTemperature + "°";
                        curView.btnOutTemp.Text = "室外:" + ac.OutTemp + "°";
                        curView.btnPM25.Text = "PM2.5:" + ac.PM25 + "mg/m³";
                        curView.btnAuto.IsSelected = false;
                        curView.btnManual.IsSelected = false;
                        curView.btnLowWind.IsSelected = false;
                        curView.btnMiddleWind.IsSelected = false;
                        curView.btnHighWind.IsSelected = false;
                        curView.btnAuto.Enable = false;
                        curView.btnManual.Enable = false;
                        curView.btnLowWind.Enable = false;
                        curView.btnMiddleWind.Enable = false;
                        curView.btnHighWind.Enable = false;
                        // The mode label is still set here, so it matches ac.Wave even while the
                        // button is disabled.
                        if (ac.LongXiDeviceType < 2)
                        {
                            curView.btnElectricHeating.Enable = false;
                            curView.btnElectricHeating.IsSelected = false;
                            curView.btnModeChange.Enable = false;
                            if (ac.Wave == 0)
                                curView.btnModeChange.Text = "手动关";
                            else
                                curView.btnModeChange.Text = "自动开";

                        }
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.ToString());
                }
            });


        }
        /// <summary>
        /// Builds the whole view tree from the ac and room fields set in the constructor. It ends
        /// with UpdateStatus so the buttons' initial states match ac.
        /// </summary>
        public void showRoomAC()
        {
            #region room name
            var roomNameView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640)
                
             
            };
            this.AddChidren(roomNameView);
            var roomNameText = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            roomNameView.AddChidren(roomNameText);
            // X is 640-74-80 = 486 design units, which puts the logo near the right edge of the
            // 640-wide header.
            var logoView = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(640-74-80),
                UnSelectedImagePath = MainPage.LogoString
            };
            roomNameView.AddChidren(logoView);
            var bkView = new Button()
            {
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",

            };
            roomNameView.AddChidren(bkView);

            // Moves the parent page layout back one page and clears curView, so later UpdateStatus
            // calls return early instead of touching this page's buttons.
            bkView.MouseUpEventHandler += (sender, e) =>
            {
                var mainPage = (Parent as PageLayout);
                mainPage.PageIndex--;
                curView = null;
            };
            #endregion
            #region AC_FH x=0 y=126
            // Starts at design Y 126, just below the 36-unit top offset plus the 90-unit header,
            // and fills the rest of the design height.
            acBodyView = new FrameLayout()
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = Application.GetRealHeight(126)
            };
            this.AddChidren(acBodyView);
            #endregion
            #region AC FH Background
            var roomBackgroundImageView = new FrameLayout()
            {
                Height = Application.GetRealHeight(360),
                Width = Application.GetRealWidth(640)
            };
            acBodyView.AddChidren(roomBackgroundImageView);
            roomBackgroundImageView.BackgroundImagePath = room.BackGroundImage;
            // A long press lets the user pick a picture. A non-null result is applied to the room,
            // shown at once, and saved under a key built from the type name and the room name, for
            // example "Room_Kitchen" for a room named Kitchen.
            roomBackgroundImageView.MouseLongEventHandler += (sender, e) =>
            {
                Camera.SelectPicture((obj) =>
                {

                    if (obj != null)
                    {
                        room.BackGroundImage = obj;
                        roomBackgroundImageView.BackgroundImagePath = obj;
                        room.Save(typeof(Room).Name + "_" + room.Name);
                    }
                }, room.Name);
            };
            // An 80-unit translucent strip is anchored to the bottom of the 360-unit image and
            // holds the outdoor temperature and PM2.5 texts.
            var roomBackgroundView = new FrameLayout()
            {
                Y = roomBackgroundImageView.Height - Application.GetRealHeight(80),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            };
            roomBackgroundImageView.AddChidren(roomBackgroundView);

             btnOutTemp = new Button()
            {
                X = Application.GetRealWidth(30),
                Width = Application.GetRealWidth(213),
                TextAlignment = TextAlignment.Begin,
                Text = "室外:"+ac.OutTemp+ "°"
            };
            roomBackgroundView.AddChidren(btnOutTemp);
            btnPM25 = new Button()
            {
                X = Application.GetRealWidth(420),
                Width = Application.GetRealWidth(200),
                TextAlignment = TextAlignment.Begin,
                Text = "PM2.5:"+ac.PM25+ "mg/m³"
            };
            roomBackgroundView.AddChidren(btnPM25);

            #endregion AC FH
            #region AC FH interior H and Inerior,FH Switch
            var acAction1 = new FrameLayout()
            {
                Height = Application.GetMinRealAverage(106),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = roomBackgroundImageView.Bottom
            };
            acBodyView.AddChidren(acAction1);

            btnACSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                X = Application.GetRealWidth(510),
                UnSelectedImagePath = "FH/FH_Switch.png",
                SelectedImagePath = "FH/FH_Switch_on.png"
            };
            // The initial state comes straight from ac.Power, where 1 means on.
            btnACSwitch.IsSelected = (ac.Power == 1);
            // Toggles the switch locally and writes 1 or 0 into Power. It then queues UpdateStatus
            // so the other controls are enabled or disabled to match, and sends the new state
            // through ControlAC.
            btnACSwitch.MouseUpEventHandler += (sender, e) =>
            {
                btnACSwitch.IsSelected = !btnACSwitch.IsSelected;
                ac.Power = btnACSwitch.IsSelected ? (byte)0x01 : (byte)0x00;
                UpdateStatus(ac);
                acBLL.ControlAC(ac);
            };
            acAction1.AddChidren(btnACSwitch);

            var labInterior = new Button()
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                X = Application.GetRealWidth(15),
                Y = Application.GetRealHeight(22),
                TextID =MyInternationalizationString.ACInterior,
                TextAlignment = TextAlignment.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1
            };
            acAction1.AddChidren(labInterior);

            btnInterior = new Button()
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                X = Application.GetRealWidth(10),
                Y = labInterior.Bottom,
                Text = ac.IndoorTemperature+"°",
                TextSize = 14,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            acAction1.AddChidren(btnInterior);

            var labInteriorH = new Button()
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Right,
                Y = Application.GetRealHeight(22),
                Text = "湿度",
                TextAlignment =TextAlignment.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1
            };
            acAction1.AddChidren(labInteriorH);


            btnInteriorH = new Button()
            {
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Right,
                Y = labInteriorH.Bottom,
                Text = ac.Humidity+"%",
                TextSize = 14,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            acAction1.AddChidren(btnInteriorH);
            #endregion
            #region AC FH POWER Auto/Manual
            var acAction2 = new FrameLayout()
            {
                Height = Application.GetRealHeight(200),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = acAction1.Bottom
            };
            acBodyView.AddChidren(acAction2);

            // Holds the Auto and Manual buttons. For LongXiDeviceType above 1 there is no
            // mode-change button, so the frame is shifted 90 design units to the right.
            var powerFrame = new FrameLayout()
            {
                Width = Application.GetRealWidth(416),
                X = ac.LongXiDeviceType > 1 ? Application.GetRealWidth(90) : 0,
                Y = Application.GetRealHeight(50)
            };
            acAction2.AddChidren(powerFrame);
            
            btnAuto = new Button()
            {
                X = Application.GetRealWidth(90),
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                Radius = 5,
		        BorderColor = 0xFFFFFFFF,
                BorderWidth = 1,
                TextSize=18,
                Text = "自动",
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            powerFrame.AddChidren(btnAuto);
            
            btnManual = new Button()
            {
                X = btnAuto.Right + Application.GetRealWidth(90),
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                Radius = 5,
		        BorderColor = 0xFFFFFFFF,
                BorderWidth = 1,
                TextSize = 18,
                Text = "手动",
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            powerFrame.AddChidren(btnManual);
            // Auto writes SetMode 3 and Manual writes SetMode 0, the same values UpdateStatus
            // reads back.
            btnAuto.MouseUpEventHandler += (sender, e) =>
            {
                btnAuto.IsSelected = true;
                btnManual.IsSelected = false;
                ac.SetMode = 3;
                acBLL.ControlAC(ac);


            };
            
            btnManual.MouseUpEventHandler += (sender, e) =>
            {
                btnAuto.IsSelected = false;
                btnManual.IsSelected = true;
                ac.SetMode = 0;
                acBLL.ControlAC(ac);
            };
            // Types below 2 get a third button beside the mode pair, which toggles ac.Wave between
            // 0 and 1.
            if (ac.LongXiDeviceType < 2)
            {
                btnModeChange = new Button()
                {
                    X = powerFrame.Right + Application.GetRealWidth(50),
                    Width = Application.GetMinRealAverage(100),
                    Height = Application.GetMinRealAverage(100),
                    Radius = 5,
                    BorderColor = 0xFFFFFFFF,
                    BorderWidth = 1,
                    TextSize = 14,
                    Text = "手动关",
                    TextColor = SkinStyle.Current.TextColor1,
                    BackgroundColor = SkinStyle.Current.Transparent,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                    Y = Application.GetRealHeight(50)
                };
                acAction2.AddChidren(btnModeChange);
                btnModeChange.MouseUpEventHandler += (sender, e) =>
                {
                    // Flips Wave, relabels the button with the same 0/nonzero mapping that
                    // UpdateStatus uses, then sends the state.
                    ac.Wave = ac.Wave == 0 ? (byte)1: (byte)0;
                    if (ac.Wave == 0)
                        btnModeChange.Text = "手动关";
                    else
                        btnModeChange.Text = "自动开";
                    acBLL.ControlAC(ac);
                };
            }
            #endregion
            #region AC FH WIND
            var splitLine = new Button()
            {
                Height = 3, BackgroundColor = SkinStyle.Current.MainColor, Y = acAction2.Bottom
            };
            acBodyView.AddChidren(splitLine);
            // The fan row sits 30 design units below the 3-pixel divider.
            var acAction3 = new FrameLayout()
            {
                Height = Application.GetRealHeight(600),
                Width = Application.GetRealWidth(640),
                Y = splitLine.Bottom + Application.GetRealHeight(30),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            acBodyView.AddChidren(acAction3);

            
             btnLowWind = new Button()
            {
                X = Application.GetRealWidth(90),
                Y = Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                Radius = 5,
				BorderColor=0xFFFFFFFF,
                BorderWidth = 1,
                TextSize=18,
                Text = "低风",
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor

            };
            acAction3.AddChidren(btnLowWind);
            

            btnMiddleWind = new Button()
            {
                X = btnLowWind.Right+ Application.GetRealWidth(90),
                Y = Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                Radius = 5,
				BorderColor=0xFFFFFFFF,
                BorderWidth = 1,
                TextSize=18,
                Text = "中风",
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            acAction3.AddChidren(btnMiddleWind);


            btnHighWind = new Button()
            {
                X = btnMiddleWind.Right + Application.GetRealWidth(90),
                Y =Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(100),
                Height = Application.GetMinRealAverage(100),
                Radius = 5,
				BorderColor=0xFFFFFFFF,
                BorderWidth = 1,
                TextSize=18,
                Text = "高风",
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor
            };
            acAction3.AddChidren(btnHighWind);


            // Each fan button selects itself, clears the other two and writes its code before
            // sending: low writes 3, middle writes 2, high writes 1.
            btnLowWind.MouseUpEventHandler += (sender, e) =>
           {
                btnLowWind.IsSelected = true;
                btnMiddleWind.IsSelected = false;
                btnHighWind.IsSelected = false;
                ac.SetFanSpeed = 3;
                acBLL.ControlAC(ac);

           };
            

            btnMiddleWind.MouseUpEventHandler += (sender, e) =>
           {
                btnLowWind.IsSelected = false;
                btnMiddleWind.IsSelected = true;
                btnHighWind.IsSelected = false;
                ac.SetFanSpeed = 2;
                acBLL.ControlAC(ac);
           };
            

            btnHighWind.MouseUpEventHandler += (sender, e) =>
            {
                btnLowWind.IsSelected = false;
                btnMiddleWind.IsSelected = false;
                btnHighWind.IsSelected = true;
                ac.SetFanSpeed = 1;
                acBLL.ControlAC(ac);
            };
            // When the heating button is present, the three fan buttons are respaced from 90-unit
            // gaps to 50-unit gaps, starting at X 50, so four buttons fit in the row.
            if (ac.LongXiDeviceType < 2)
            {
                btnLowWind.X = Application.GetRealWidth(50);
                btnMiddleWind.X = btnLowWind.Right + Application.GetRealWidth(50);
                btnHighWind.X = btnMiddleWind.Right + Application.GetRealWidth(50);
                // Starts selected only when ElectricHeating is 1.
                btnElectricHeating = new Button()
                {
                    X = btnHighWind.Right + Application.GetRealWidth(50),
                    Y = Application.GetRealHeight(90),
                    Width = Application.GetMinRealAverage(100),
                    Height = Application.GetMinRealAverage(100),
                    Radius = 5,
                    BorderColor = 0xFFFFFFFF,
                    BorderWidth = 1,
                    TextSize = 14,
                    Text = "电辅热",
                    TextColor = SkinStyle.Current.TextColor1,
                    BackgroundColor = SkinStyle.Current.Transparent,
                    SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                    IsSelected = ac.ElectricHeating == 1 ? true : false
                };
                
                acAction3.AddChidren(btnElectricHeating);

                btnElectricHeating.MouseUpEventHandler += (sender, e) =>
                {
                    // Toggles the button and writes 1 or 0 into ElectricHeating, which matches the
                    // value UpdateStatus tests.
                    btnElectricHeating.IsSelected = !btnElectricHeating.IsSelected;
                    if (btnElectricHeating.IsSelected)
                    {
                        ac.ElectricHeating = 0x01;
                    }
                    else
                    {
                        ac.ElectricHeating = 0x0;
                    }
                    acBLL.ControlAC(ac);

                };
            }
            #endregion
           
            // Synchronises every control with ac now that all buttons exist, provided curView
            // still refers to this page.
            UpdateStatus(ac);
           
        }


        /// <summary>
        /// Fire-and-forget read: it asks the device for its AC status only when the last update is
        /// at least Common.Time minutes old. For example, with Common.Time 5 and a last update 3
        /// minutes ago, nothing is sent. The request addresses the device by subnet and device ID,
        /// with the loop ID as the only payload byte.
        /// </summary>
        static void readStatus(LongXiAC ac)
        {
            Task.Run(() =>
            {
                if (ac.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now)
                    Control.ControlBytesSendHasReturn(Command.ReadACMode, ac.SubnetID, ac.DeviceID, new byte[] { ac.LoopID });
            });
        }



       
    }
}
