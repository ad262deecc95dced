/*
 * Builds a phone screen for one fresh-air unit and keeps it in step with incoming status. The
 * constructor stores the unit and room and registers the instance in the static curView.
 * ShowRoomFreshAir must run next to build the title bar, the room image, the temperature row, the
 * readings grid and the mode and wind-speed selectors. Taps on the switch and arrow buttons change
 * fields of the freshAir object, pass it to the shared FreshAirBLL through ControlFreshAir and
 * redraw the affected icon and text. The static UpdateStatus, run on the main thread, copies an
 * incoming FreshAir onto the page when its CommonLoopID matches, and the back button clears
 * curView so later reports are dropped.
 */
using System;

using Android.Graphics;
using Android.Views;
using Shared.SimpleControl;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Full-screen page painted in the skin's MainColor. It keeps a field for every control that
    /// UpdateStatus has to rewrite; labels and dividers that never change stay local to
    /// ShowRoomFreshAir.
    /// </summary>
    public class UserFreshAirPage : FrameLayout
    {

        /// <summary>
        /// The one page UpdateStatus writes to. The constructor sets it, so only the most recently
        /// built page receives reports. The back button clears it, and while it is null every
        /// report is ignored.
        /// </summary>
        private static UserFreshAirPage curView;
        /// <summary>
        /// These controls stay null until ShowRoomFreshAir creates them. A report that arrives
        /// before that throws inside UpdateStatus's try block, and the exception is only logged.
        /// </summary>
        private Button btnIndoorTemp;
        private Button btnOutdoorTemp;
        private Button btnSwitch;
        private Button btnContentPM25;
        private Button btnContentTVOC;
        private Button btnContentCO2;
        private Button btnContentHumidity;

        private Button btnACModeLeft;
        private Button btnACModeRight;
        private Button btnModeName;
        private Button btnModeIcon;
        private Button btnModeText;

        private Button btnACWindLeft;
        private Button btnACWindRight;
        private Button btnWindName;
        private Button btnWindIcon;
        private Button btnWindText;

        /// <summary>
        /// Supplies only the background image of the header band.
        /// </summary>
        private Room room;
        /// <summary>
        /// The unit being shown. The button handlers read this field at the moment they are tapped,
        /// not when they are attached. After UpdateStatus swaps in a new object, the next tap edits
        /// and sends that object.
        /// </summary>
        private FreshAir freshAir;
        /// <summary>
        /// Static so the static UpdateStatus can use it. Each new page replaces the shared
        /// instance.
        /// </summary>
        private static FreshAirBLL bLL;

        /// <summary>
        /// Only stores state and sets the background. No child controls exist until
        /// ShowRoomFreshAir is called.
        /// </summary>
        public UserFreshAirPage(FreshAir sendfa, Room room)
        {
            this.room = room;
            this.freshAir = sendfa;
            curView = this;
            bLL = new FreshAirBLL();
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Callable from any thread, because the work is posted to the main thread. There it acts
        /// only when a page is showing and its CommonLoopID equals the report's, so reports for
        /// other units leave the screen unchanged.
        /// </summary>
        public static void UpdateStatus(FreshAir freshAir)
        {
            Application.RunOnMainThread(new Action(() =>
            {
                if (curView is null)
                    return;
                if (curView.freshAir.CommonLoopID==freshAir.CommonLoopID)
                {
                    // Swapping the stored object means later switch and arrow taps start from this
                    // report's values, not the ones the page was built with.
                    curView.freshAir = freshAir;
                    try
                    {
                        // Temperatures get a degree sign appended. The other readings are shown as
                        // bare numbers, with their units in the separate label buttons.
                        curView.btnIndoorTemp.Text = freshAir.InTemp.ToString() + "°";
                        curView.btnOutdoorTemp.Text = freshAir.OutTemp.ToString() + "°";
                        curView.btnContentTVOC.Text = freshAir.TVOC.ToString();
                        curView.btnContentCO2.Text = freshAir.CO2.ToString();
                        curView.btnContentHumidity.Text = freshAir.Humidity.ToString();
                        curView.btnContentPM25.Text = freshAir.PM25.ToString();

                        // Mode and wind images and texts come from bLL for the reported SetPattern
                        // and WindSpeed, using the same lookups ShowRoomFreshAir uses.
                        curView.btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
                        curView.btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
                        curView.btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
                        curView.btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
                        // Only a SwitchStatus of exactly 1 counts as on. For 0 or any other value,
                        // the switch shows off and every readout and control, including the
                        // arrows, is disabled.
                        if (freshAir.SwitchStatus == 1)
                        {
                            curView.btnSwitch.IsSelected = true;
                            curView.btnIndoorTemp.Enable = true;
                            curView.btnOutdoorTemp.Enable = true;
                            curView.btnContentPM25.Enable = true;
                            curView.btnContentTVOC.Enable = true;
                            curView.btnContentCO2.Enable = true;
                            curView.btnContentHumidity.Enable = true;
                            curView.btnACModeLeft.Enable = true;
                            curView.btnACModeRight.Enable = true;
                            curView.btnModeName.Enable = true;
                            curView.btnModeIcon.Enable = true;
                            curView.btnModeText.Enable = true;
                            curView.btnACWindLeft.Enable = true;
                            curView.btnACWindRight.Enable = true;
                            curView.btnWindName.Enable = true;
                            curView.btnWindIcon.Enable = true;
                            curView.btnWindText.Enable = true;
                        }
                        else
                        {
                            curView.btnSwitch.IsSelected = false;
                            curView.btnIndoorTemp.Enable = false;
                            curView.btnOutdoorTemp.Enable = false;
                            curView.btnContentPM25.Enable = false;
                            curView.btnContentTVOC.Enable = false;
                            curView.btnContentCO2.Enable = false;
                            curView.btnContentHumidity.Enable = false;
                            curView.btnACModeLeft.Enable = false;
                            curView.btnACModeRight.Enable = false;
                            curView.btnModeName.Enable = false;
                            curView.btnModeIcon.Enable = false;
                            curView.btnModeText.Enable = false;
                            curView.btnACWindLeft.Enable = false;
                            curView.btnACWindRight.Enable = false;
                            curView.btnWindName.Enable = false;
                            curView.btnWindIcon.Enable = false;
                            curView.btnWindText.Enable = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.ToString());
                    }
                }
            }));
        }

        /// <summary>
        /// Builds the whole view tree. Call it once after construction: each call adds another full
        /// set of children and rebinds the fields to the newest buttons, which are the ones
        /// UpdateStatus then updates.
        /// </summary>
        public void ShowRoomFreshAir()
        {
            // Title bar from height 36 to 126 in design units, each scaled through GetRealHeight.
            // mainL starts at 126, so the bar and the content meet without a gap or overlap.
            FrameLayout tit = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640)
            };
            this.AddChidren(tit);

            Button roomName = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = freshAir.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            tit.AddChidren(roomName);

            // Logo at X 486 with width 154, so it ends exactly at the 640 design width.
            Button logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),

                UnSelectedImagePath = MainPage.LogoString,

            };
            tit.AddChidren(logo);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",

            };
            tit.AddChidren(btnBack);


            // Moves the parent PageLayout back one page. The parent must be a PageLayout;
            // otherwise tmpPage is null and the handler throws. Clearing curView afterwards stops
            // UpdateStatus from touching this page once it has left the screen.
            btnBack.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                var tmpPage = this.Parent as PageLayout;
                tmpPage.PageIndex = tmpPage.PageIndex - 1;
                curView = null;
            });


            // Fills everything below the title. DesignHeight minus 126 is the height left after
            // the bar that ends at 126.
            FrameLayout mainL = new FrameLayout()
            {
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = Application.GetRealHeight(126)
            };
            this.AddChidren(mainL);

            FrameLayout headL = new FrameLayout()
            {
                Height = Application.GetRealHeight(360),
                Width = Application.GetRealWidth(640),
                BackgroundImagePath = room.BackGroundImage
            };
            mainL.AddChidren(headL);


            // Starts at headL's bottom, 360 design units down, and holds four bands stacked by
            // their Bottom values. These are the 110-high temperature row and three 180-high bands
            // (readings, mode, wind), 650 units plus a one-pixel line inside its 700.
            FrameLayout childL = new FrameLayout()
            {
                Y = headL.Bottom,
                Height = Application.GetRealHeight(700),
                Width = LayoutParams.MatchParent

            };
            mainL.AddChidren(childL);



            #region head
            FrameLayout headItem1 = new FrameLayout()
            {
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            childL.AddChidren(headItem1);

            Button btnName = new Button()
            {
                X = Application.GetRealWidth(30),
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left,
                TextID = Shared.SimpleControl.R.MyInternationalizationString.ACInterior
            };
            headItem1.AddChidren(btnName);
            // Each control in this row takes its X from the previous control's Right. Widening one
            // therefore shifts everything after it along the row.
            btnIndoorTemp = new Button()
            {
                X = btnName.Right,
                Width = Application.GetRealWidth(60),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left,
                Text = freshAir.InTemp.ToString() + "°"

            };
            headItem1.AddChidren(btnIndoorTemp);
            // Two-unit-wide, 20-high separator between the indoor and outdoor readings. It starts
            // 10 units after the indoor value and is followed by a 20-unit gap.
            Button btnXian = new Button()
            {
                X = btnIndoorTemp.Right + Application.GetRealWidth(10),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(2),
                Height = Application.GetRealHeight(20),
                BackgroundColor = SkinStyle.Current.TextColor1
            };
            headItem1.AddChidren(btnXian);

            Button btnOut = new Button()
            {
                X = btnXian.Right + Application.GetRealWidth(20),
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left,
                TextID = Shared.SimpleControl.R.MyInternationalizationString.Outdoor
            };
            headItem1.AddChidren(btnOut);
            btnOutdoorTemp = new Button()
            {
                X = btnOut.Right,
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Left,
                Text = freshAir.OutTemp.ToString() + "°"
            };
            headItem1.AddChidren(btnOutdoorTemp);
            // Sized with GetMinRealAverage on both sides so it stays square on any screen. Its
            // selected image reflects SwitchStatus == 1 at build time.
            btnSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                X = Application.GetRealWidth(520),
                UnSelectedImagePath = "FH/FH_Switch.png",
                SelectedImagePath = "FH/FH_Switch_on.png",
                IsSelected = freshAir.SwitchStatus == 1
            };
            headItem1.AddChidren(btnSwitch);
            // Flips the image first, then copies the new state into SwitchStatus (1 for on, 0 for
            // off) and passes the object to ControlFreshAir. The Enable flags of the other
            // controls change only when UpdateStatus next runs.
            btnSwitch.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
             {

                 btnSwitch.IsSelected = !btnSwitch.IsSelected;
                 if (btnSwitch.IsSelected)
                 {
                     freshAir.SwitchStatus = 1;
                 }
                 else
                 {
                     freshAir.SwitchStatus = 0;
                 }
                 bLL.ControlFreshAir(freshAir);

             });

            // One-pixel divider in MainColor added to childL at headItem1's last row. It overlaps
            // the bottom edge of the temperature band rather than adding height.
            Button btnhLine = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = headItem1.Height - 1
            };
            childL.AddChidren(btnhLine);
            #endregion

            #region Content

            // Four columns, each 160 wide, at X 0, 160, 320 and 480 fill the 640 width. Each
            // column stacks label, value and unit in three 60-high rows, which exactly fill the
            // band's 180 height.
            FrameLayout contentItem = new FrameLayout()
            {
                Y = headItem1.Bottom,
                Height = Application.GetRealHeight(180),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            childL.AddChidren(contentItem);


            Button contentRow1col1 = new Button()
            {
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                Text = "PM2.5",
                TextSize = 16,

            };
            contentItem.AddChidren(contentRow1col1);

            // Value buttons use text size 20, against 16 for labels and units. They are the only
            // buttons in this grid that UpdateStatus rewrites.
            btnContentPM25 = new Button()
            {
                Y = contentRow1col1.Bottom,
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextSize = 20,
                Text = freshAir.PM25.ToString(),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center,

            };
            contentItem.AddChidren(btnContentPM25);

            Button contentRow1col2 = new Button()
            {
                Y = btnContentPM25.Bottom,
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 16,
                Text = "μg/m³"
            };
            contentItem.AddChidren(contentRow1col2);

            Button contentRow2col1 = new Button()
            {
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 16,
                Text = "TVOC"
            };
            contentItem.AddChidren(contentRow2col1);
            btnContentTVOC = new Button()
            {
                Y = contentRow2col1.Bottom,
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.TVOC.ToString(),
                TextAlignment = TextAlignment.Center,
            };
            contentItem.AddChidren(btnContentTVOC);

            Button contentRow2col2 = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                Y = btnContentTVOC.Bottom,
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                Text = "ppm"
            };
            contentItem.AddChidren(contentRow2col2);

            Button contentRow3col1 = new Button()
            {
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                Text = "CO2",
                TextColor = SkinStyle.Current.TextColor1,
            };
            contentItem.AddChidren(contentRow3col1);
            btnContentCO2 = new Button()
            {
                Y = contentRow3col1.Bottom,
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.CO2.ToString(),
                TextAlignment = TextAlignment.Center,
            };
            contentItem.AddChidren(btnContentCO2);

            Button contentRow3col2 = new Button()
            {
                Y = btnContentCO2.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                Text = "ppm"
            };
            contentItem.AddChidren(contentRow3col2);

            // The humidity label comes from a localized TextID. The other three labels are fixed
            // text because they are chemical or particle names.
            Button contentRow4col1 = new Button()
            {
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                TextID = Shared.SimpleControl.R.MyInternationalizationString.Humidity
                
            };
            contentItem.AddChidren(contentRow4col1);
            btnContentHumidity = new Button()
            {
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                Y = contentRow4col1.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.Humidity.ToString(),
                TextAlignment = TextAlignment.Center
            };
            contentItem.AddChidren(btnContentHumidity);

            Button contentRow4col2 = new Button()
            {
                Y = btnContentHumidity.Bottom,
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.Center,
                TextSize = 16,
                Text = "%"
            };
            contentItem.AddChidren(contentRow4col2);

            // Divider placed inside contentItem on its last pixel row, so it does not push item3
            // down.
            Button contentLine2 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = contentItem.Height - 1
            };
            contentItem.AddChidren(contentLine2);


            #endregion

            #region Item3
            // Mode selector band directly under the readings grid: a left arrow, a centred title,
            // the current mode's icon and text, and a right arrow.
            FrameLayout item3 = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = contentItem.Bottom
            };
            childL.AddChidren(item3);

            // The arrows start enabled only when SwitchStatus is 1. Their initial enable state is
            // set here, and UpdateStatus keeps it in step afterwards.
            btnACModeLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.Left,

                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = freshAir.SwitchStatus == 1 ? true : false
            };
            item3.AddChidren(btnACModeLeft);

            btnModeName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(25),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.UserACMode,
                TextColor = SkinStyle.Current.ButtonColor,
            };
            item3.AddChidren(btnModeName);

            // The image comes from bLL for the current SetPattern. It is refreshed after every
            // arrow tap and every matching status report.
            btnModeIcon = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.Center,
                Y = btnModeName.Bottom + Application.GetRealHeight(10),
                UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern),
            };
            item3.AddChidren(btnModeIcon);

            // Placed 20 units above the icon's bottom, so the caption overlaps the lower edge of
            // the icon.
            btnModeText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                TextID = bLL.GetModeTextID(freshAir.SetPattern),
                Gravity = Gravity.CenterHorizontal,
                Y = btnModeIcon.Bottom - Application.GetRealHeight(20),
                TextColor = SkinStyle.Current.TextColor1,
            };
            item3.AddChidren(btnModeText);

            btnACModeRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(481),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = freshAir.SwitchStatus == 1 ? true : false
            };
            item3.AddChidren(btnACModeRight);
            // Each arrow shows its selected image only while it is pressed. MouseDown selects it,
            // and MouseUp deselects it and performs the step.
            btnACModeRight.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACModeRight.IsSelected = true;
            });
            btnACModeRight.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACModeRight.IsSelected = false;
                // Steps the mode forward through 0 to 3. For example, 1 becomes 2, and 3 becomes
                // 4, which is wrapped to 0. The wrap tests only for exactly 4, so the cycle stays
                // within 0 to 3 only if the value starts there.
                freshAir.SetPattern = (Byte)(freshAir.SetPattern + 1);
                if (freshAir.SetPattern == 4)
                    freshAir.SetPattern = 0;
                // The icon and text below are redrawn from the local value straight after this
                // call, without waiting for a status report.
                bLL.ControlFreshAir(freshAir);
                btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
                btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
            });
            btnACModeLeft.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACModeLeft.IsSelected = true;
            });
            btnACModeLeft.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACModeLeft.IsSelected = false;
                
                // Mode 0 is first raised to 4 so that the decrement gives 3 instead of the byte
                // wrapping to 255. For example, 2 becomes 1 and 0 becomes 3.
                if (freshAir.SetPattern == 0)
                    freshAir.SetPattern = 4;

                freshAir.SetPattern = (Byte)(freshAir.SetPattern - 1);
                bLL.ControlFreshAir(freshAir);
                btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
                btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
            });

            // Added to childL just below item3 at item3.Bottom. item4 then starts at this line's
            // Bottom, so the line adds one pixel between the two bands.
            Button item3Line2 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = item3.Bottom
            };
            childL.AddChidren(item3Line2);
            #endregion

            #region Item4

            FrameLayout item4 = new FrameLayout()
            {
                Height = Application.GetRealHeight(180),
                Width = Application.GetRealWidth(640),
                Y = item3Line2.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            childL.AddChidren(item4);


            // Same images and placement as the mode row's left arrow, so the two rows line up.
            btnACWindLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png",
                Enable = freshAir.SwitchStatus == 1 ? true : false
            };
            item4.AddChidren(btnACWindLeft);

            btnWindName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.CenterHorizontal,
                Y = Application.GetRealHeight(21),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.Speed,
                TextColor = SkinStyle.Current.ButtonColor,
            };
            item4.AddChidren(btnWindName);

            // Placed by absolute X 262 and a scaled Y instead of the gravity used for the mode
            // icon.
            btnWindIcon = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                X = Application.GetRealWidth(262),
                Y = Application.GetMinRealAverage(44),
                UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed)
            };
            item4.AddChidren(btnWindIcon);

            // Placed 16 units above the icon's bottom, overlapping its lower edge like the mode
            // caption does.
            btnWindText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                TextID = bLL.GetWindTextID(freshAir.WindSpeed),
                Gravity = Gravity.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                Y = btnWindIcon.Bottom - Application.GetRealHeight(16)
            };
            item4.AddChidren(btnWindText);

            // Takes its X from btnACModeRight so the two right arrows line up vertically. It is
            // added to item4 after the left arrow's handlers are attached, and that order does not
            // affect either button.
            btnACWindRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnACModeRight.X,
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png",
                Enable = freshAir.SwitchStatus == 1 ? true : false
            };

            btnACWindLeft.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACWindLeft.IsSelected = true;
            });
            // The left wind arrow steps the speed up through 0 to 3. For example, 1 becomes 2, and
            // 3 becomes 4, which is wrapped to 0. As with the mode, the wrap checks only for
            // exactly 4.
            btnACWindLeft.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACWindLeft.IsSelected = false;

                freshAir.WindSpeed = (Byte)(freshAir.WindSpeed + 1);

                if (freshAir.WindSpeed == 4)
                    freshAir.WindSpeed = 0;

                bLL.ControlFreshAir(freshAir);
                btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
                btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
            });

            item4.AddChidren(btnACWindRight);
            btnACWindRight.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACWindRight.IsSelected = true;
            });
            btnACWindRight.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnACWindRight.IsSelected = false;

                // Speed 0 is first raised to 4 so that the decrement lands on 3 instead of 255.
                // For example, 2 becomes 1 and 0 becomes 3.
                if (freshAir.WindSpeed == 0)
                    freshAir.WindSpeed = 4;

                freshAir.WindSpeed = (Byte)(freshAir.WindSpeed - 1);
                bLL.ControlFreshAir(freshAir);
                btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
                btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
            });

            // Sets the mode and wind icons and texts once more from the current values after every
            // handler is attached. The calls are the same lookups the initializers above used.
            btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
            btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
            btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
            btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
            #endregion
        }

    }
}
