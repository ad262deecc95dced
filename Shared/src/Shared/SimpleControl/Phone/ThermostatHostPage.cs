/*
 * Builds and refreshes a phone screen for the first host in Room.Thermostat_HostList. The screen
 * has a title bar, an air-quality dial with four reading columns, a row of five mode icons, one
 * row for each thermostat extension found in the named rooms, and a power switch beside three
 * scene icons. ShowPage creates the widgets and keeps the ones it must change later in static
 * fields. The static UpdateStatus and UpdateExtensionStatus then rewrite those widgets on the main
 * thread, and they return at once while curView is null. Taps on mode, scene and power controls
 * change the shared thermostat object, redraw the selection at once and call SetHost on a
 * background thread. ShowPage must run before either update method, because both read the statics
 * it assigns.
 */
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Page whose state lives entirely in static fields. The last ShowPage call therefore decides
    /// which widgets and which host the static update methods work on, and a second instance
    /// rebinds all of them.
    /// </summary>
    public class ThermostatHostPage : FrameLayout
    {
        /// <summary>
        /// Set to the page by ShowPage and cleared by the back button. While it is null, both
        /// update methods return without touching any widget, so a page that has been left is not
        /// written to.
        /// </summary>
        public static ThermostatHostPage curView;
        /// <summary>
        /// Host shown and controlled by the page. It starts as the first entry of
        /// Room.Thermostat_HostList and is replaced by the object passed to a matching
        /// UpdateStatus. The tap handlers read this field at tap time, not when they are created,
        /// so a tap after an update edits and sends the newest object.
        /// </summary>
        private static Thermostat thermostat;

        /// <summary>
        /// These six value widgets are created once in ShowPage and read by UpdateStatus without a
        /// null check, so UpdateStatus depends on ShowPage having run first.
        /// </summary>
        private static Button btnPM25Values;
        private static Button btnStrainer;
        private static Button btnCO2Values;
        private static Button btnTVOCValues;
        private static Button btnTempValues;
        private static Button btnHumidityValues;
        /// <summary>
        /// Holds the five mode frames. ChangeModeIcon finds the current mode by comparing each
        /// frame's Tag text with a mode string.
        /// </summary>
        private static HorizontalScrolViewLayout modeListView;
        /// <summary>
        /// Power switch. UpdateStatus sets IsSelected to true only when thermostat.Power is exactly
        /// 1, and the same state chooses the border color of pm25InnerView.
        /// </summary>
        private static Button btnPower;
        /// <summary>
        /// Holds btnPower directly plus three scene frames. ChangeSceneIcon visits only FrameLayout
        /// children, so highlighting a scene does not change how the power switch is shown.
        /// </summary>
        private static FrameLayout sceneListView;
        /// <summary>
        /// One row per extension, each separated by a thin Button. A row's Tag is the device Type
        /// and CommonLoopID joined by an underscore, and that string is the key
        /// UpdateExtensionStatus searches for.
        /// </summary>
        private static VerticalScrolViewLayout extensionListView;
        /// <summary>
        /// Inner ring of the PM2.5 dial. UpdateStatus switches its border between two colors
        /// according to the power state.
        /// </summary>
        private static FrameLayout pm25InnerView;

        /// <summary>
        /// Applies a host's readings to the page. The curView check and every widget write run
        /// inside RunOnMainThread, so callers on any thread may use it. An object counts as the
        /// shown host only if its SubnetID, DeviceID and HostID all equal the stored host's values,
        /// and any other host is ignored.
        /// </summary>
        public static void UpdateStatus(Thermostat therm)
        {
            Shared.Application.RunOnMainThread(() =>
            {
                // Checked inside the queued action rather than before queueing, because the back
                // button can clear curView between the time the action is queued and the time it
                // runs.
                if (curView == null)
                    return;
                if (therm.SubnetID == thermostat.SubnetID && therm.DeviceID == thermostat.DeviceID && therm.HostID == thermostat.HostID)
                {
                    // The incoming object replaces the stored host. From here on, tap handlers and
                    // their SetHost calls work on this instance and not on the object taken from
                    // the host list.
                    thermostat = therm;
                    // Writes the localized label, then the state, then a percent sign. For
                    // example, a StrainerState of 80 shows the label followed by "80%".
                    btnStrainer.Text = Language.StringByID(MyInternationalizationString.StrainerState) + thermostat.StrainerState + "%";//净化器状态
                    btnPM25Values.Text = thermostat.Indoor_PM25_Values.ToString();
                    btnCO2Values.Text = thermostat.Indoor_CO2_Values.ToString();
                    btnTVOCValues.Text = thermostat.Indoor_TVOC_Values.ToString();
                    // Shown with one decimal. For example, 23.46 appears as 23.5, matching the
                    // format used when the page was built.
                    btnTempValues.Text = Math.Round(thermostat.Indoor_Temperature_Values, 1).ToString();
                    btnHumidityValues.Text = thermostat.Indoor_Humidity_Values.ToString();
                    // Highlights the mode frame whose Tag equals CurrentModeString. If the string
                    // matches no tag, every mode icon is drawn at the small size and unselected.
                    ChangeModeIcon(thermostat.CurrentModeString);

                    // Any Power value other than 1, including 0 or an unexpected byte, leaves the
                    // switch unselected and the ring in the off color.
                    btnPower.IsSelected = thermostat.Power == 1;
                    if (btnPower.IsSelected)
                    {
                        pm25InnerView.BorderColor = 0xFFFE5E01;
                    }
                    else
                    {
                        pm25InnerView.BorderColor = 0xFFBCBCBC;
                    }
                    // Highlights the scene frame whose Tag equals CurrentSceneString. A string
                    // that matches none of atHome, awayHome or sleep clears all three scene
                    // frames.
                    ChangeSceneIcon(thermostat.CurrentSceneString);

                    // Counts the powered hosts across the whole host list, not only the shown one.
                    // For example, three hosts with Power 1, 0 and 1 give 2. Power is read from
                    // the list's own objects, not from therm, and the total goes to UserDeviceView
                    // under the Thermostat string ID.
                    int deviceCount = 0;
                    foreach (var thermostatHost in Room.Thermostat_HostList)
                    {
                        if (thermostatHost.Power == 1)
                        {
                            deviceCount++;
                        }
                    }
                    UserDeviceView.UpdataDeviceCountNumber(deviceCount, MyInternationalizationString.Thermostat);
                }
            }
            );

        }

        /// <summary>
        /// Marks one mode as current. It walks the direct children of modeListView whose exact type
        /// is FrameLayout; the GetType comparison skips subclasses. A frame is selected when its
        /// Tag text equals modeTag, and every Button inside it takes that state. That switches the
        /// triangle to its selected image and shows the label through SelectedTextColor, since the
        /// label's normal color is transparent. Tagged buttons, which are the icons, are also
        /// resized to 110 average units when selected and 70 otherwise.
        /// </summary>
        private static void ChangeModeIcon(string modeTag)
        {
            int frameWidth = Shared.Application.GetMinRealAverage(70);
            bool isOn = false;
            for (int i = 0; i < modeListView.ChildrenCount; i++)
            {
                View childView = modeListView.GetChildren(i);
                if (childView.GetType() == typeof(FrameLayout))
                {
                    FrameLayout childFrameLayout = (FrameLayout)childView;
                    // A null Tag never matches, so an untagged frame is always drawn unselected
                    // with a 70-unit icon.
                    if (childFrameLayout.Tag != null && childFrameLayout.Tag.ToString() == modeTag)
                    {
                        frameWidth = Shared.Application.GetMinRealAverage(110);
                        isOn = true;
                    }
                    else
                    {
                        frameWidth = Shared.Application.GetMinRealAverage(70);
                        isOn = false;
                    }
                    for (int j = 0; j < childFrameLayout.ChildrenCount; j++)
                    {
                        View childView_2 = childFrameLayout.GetChildren(j);
                        if (childView_2.GetType() == typeof(Button))
                        {
                            Button childButton = (Button)childView_2;
                            // Only the icon buttons carry a non-empty Tag, so the triangle and
                            // label keep their size and only the icon changes. For example, on a
                            // match the icon becomes GetMinRealAverage(110) square and is centered
                            // again in its 128-wide frame through Gravity.Center.
                            if (childButton.Tag != null && !string.IsNullOrEmpty(childButton.Tag.ToString()))
                            {
                                childButton.Width = frameWidth;
                                childButton.Height = frameWidth;
                                childButton.Gravity = Gravity.Center;
                                if (childFrameLayout.Tag != null && childFrameLayout.Tag.ToString() == modeTag)
                                {
                                    childButton.IsSelected = isOn;
                                }
                                else
                                {
                                    childButton.IsSelected = isOn;
                                }
                            }
                            // Applies to every Button in the frame, tagged or not, so the
                            // triangle, label and icon of one frame always share one selection
                            // state.
                            childButton.IsSelected = isOn;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same matching as ChangeModeIcon for the scene frames, without resizing. Every
        /// Button inside the FrameLayout child whose Tag equals sceneTag is selected, and every
        /// Button in the other frames is cleared. With "sleep", for instance, the sleep icon
        /// switches to its On image and its label to the selected color, while the at-home and away
        /// frames revert to their plain images.
        /// </summary>
        private static void ChangeSceneIcon(string sceneTag)
        {
            bool isOn = false;
            for (int i = 0; i < sceneListView.ChildrenCount; i++)
            {
                View childView = sceneListView.GetChildren(i);
                // btnPower is a Button and not a FrameLayout, so this test passes over it and the
                // scene change leaves the switch as it was.
                if (childView.GetType() == typeof(FrameLayout))
                {
                    FrameLayout childFrameLayout = (FrameLayout)childView;
                    if (childFrameLayout.Tag != null && childFrameLayout.Tag.ToString() == sceneTag)
                    {
                        isOn = true;
                    }
                    else
                    {
                        isOn = false;
                    }
                    for (int j = 0; j < childFrameLayout.ChildrenCount; j++)
                    {
                        View childView_2 = childFrameLayout.GetChildren(j);
                        if (childView_2.GetType() == typeof(Button))
                        {
                            Button childButton = (Button)childView_2;

                            childButton.IsSelected = isOn;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one extension's temperature and humidity into its row, on the main thread. The
        /// device matches the shown host on SubnetID and DeviceID only; HostID is not compared
        /// here. The row is then found by a Tag built the same way as in ShowPage, so an extension
        /// whose Type and loop have no row changes nothing.
        /// </summary>
        public static void UpdateExtensionStatus(Thermostat cac)
        {
            Shared.Application.RunOnMainThread(() =>
            {
                if (curView == null)
                    return;
                if (cac.SubnetID == thermostat.SubnetID && cac.DeviceID == thermostat.DeviceID)
                {
                    for (int i = 0; i < extensionListView.ChildrenCount; i++)
                    {
                        View childView = extensionListView.GetChildren(i);
                        // Skips the separator buttons that ShowPage puts between the rows.
                        if (childView.GetType() == typeof(FrameLayout))
                        {
                            FrameLayout childFrameLayout = (FrameLayout)childView;
                            // The key is the Type and CommonLoopID joined by an underscore; for a
                            // Type that renders as T and loop 2 it is "T_2". The loop does not
                            // stop at the first match, so if two rows share a key, both receive
                            // the same readings.
                            if (childFrameLayout.Tag != null && childFrameLayout.Tag.ToString() == cac.Type + "_" + cac.CommonLoopID)
                            {
                                for (int j = 0; j < childFrameLayout.ChildrenCount; j++)
                                {
                                    View childView_2 = childFrameLayout.GetChildren(j);
                                    if (childView_2.GetType() == typeof(Button))
                                    {
                                        Button childButton = (Button)childView_2;
                                        // Only the two value buttons carry a Tag. The icons, the
                                        // name button and the status dot have none and are skipped
                                        // here.
                                        if (childButton.Tag != null)
                                        {
                                            if (childButton.Tag.ToString() == "ThermometerValues")
                                            {
                                                // Rounded to whole degrees with Math.Round's default
                                                // round-half-to-even rule. For example, 22.5 shows
                                                // "22°C" and 23.6 shows "24°C", while ShowPage first
                                                // filled this button with one decimal.
                                                childButton.Text = Math.Round(cac.Indoor_Temperature_Values, 0) + "°C";
                                            }
                                            else if (childButton.Tag.ToString() == "RoomHumidityValues")
                                            {
                                                // Whole percent under the same rounding rule,
                                                // followed by a percent sign.
                                                childButton.Text = Math.Round(cac.Indoor_Humidity_Values, 0) + "%";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            );
        }

        /// <summary>
        /// Builds the page from top to bottom and binds every static field. It then highlights the
        /// current mode and scene from the host's strings and, as its last step, sends a read
        /// request to the host. It needs at least one entry in Room.Thermostat_HostList, because
        /// the first entry becomes the shown host.
        /// </summary>
        public void ShowPage(List<string> hostSavePaths)
        {
            // Marks this instance as the active page. Until this is set, the static update methods
            // return early.
            curView = this;
            // Indexing the first entry throws if the host list is empty, before any widget is
            // added.
            thermostat = Room.Thermostat_HostList[0];

            //头部
            FrameLayout topFrameLayout = new FrameLayout()
            {
                Y = Shared.Application.GetRealHeight(36),
                Height = Shared.Application.GetRealHeight(90),
                Width = Shared.Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(topFrameLayout);

            Button titleButton = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = thermostat.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            topFrameLayout.AddChidren(titleButton);

            // X 486 plus a width of 154 reaches 640, the bar's width, so the logo sits flush
            // against the right edge of the header.
            Button logoButton = new Button()
            {
                Width = Shared.Application.GetRealWidth(154),
                Height = Shared.Application.GetRealHeight(90),
                X = Shared.Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            topFrameLayout.AddChidren(logoButton);

            Button btnBack = new Button()
            {
                Height = Shared.Application.GetRealHeight(90),
                Width = Shared.Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            topFrameLayout.AddChidren(btnBack);
            // Steps the parent PageLayout back one page and clears curView, so queued and later
            // updates stop writing to this page. The as cast gives null when the parent is not a
            // PageLayout, so this page must be placed in one.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout parent = Parent as PageLayout;
                parent.PageIndex--;
                curView = null;
            };

            //底部
            FrameLayout bottomFrameLayout = new FrameLayout()
            {
                Y = topFrameLayout.Bottom,
                Height = this.Height - topFrameLayout.Height,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            // The bottom area begins at the header's Bottom and takes the page height minus the
            // header height.
            this.AddChidren(bottomFrameLayout);

            FrameLayout pm25FrameLayout = new FrameLayout()
            {
                Height = Shared.Application.GetRealHeight(440),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            // A 440-high panel holding the brand logo, the round PM2.5 dial, the strainer line and
            // the four reading columns.
            bottomFrameLayout.AddChidren(pm25FrameLayout);

            //底部Logo
            Button bottomImageView = new Button()
            {
                X = Shared.Application.GetRealWidth(420),
                Y = Shared.Application.GetRealHeight(10),
                Width = Shared.Application.GetRealWidth(200),
                Height = Shared.Application.GetRealHeight(30),
                UnSelectedImagePath = "CapillaryAC/AlteVoLogo.png"
            };
            pm25FrameLayout.AddChidren(bottomImageView);

            //外 FrameLayout
            FrameLayout pm25OuterView = new FrameLayout()
            {
                Y = Shared.Application.GetRealHeight(30),
                Width = Shared.Application.GetMinRealAverage(260),
                Height = Shared.Application.GetMinRealAverage(260),
                Radius = (uint)(Shared.Application.GetMinRealAverage(130)),
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.MainColor,
                Gravity = Gravity.CenterHorizontal
            };
            // The outer dial is 260 average units square with a corner radius of 130, exactly half
            // its side, so it draws as a circle centered horizontally in the panel.
            pm25FrameLayout.AddChidren(pm25OuterView);

            pm25InnerView = new FrameLayout()
            {
                Gravity = Gravity.Center,
                Radius = (uint)(Shared.Application.GetMinRealAverage(105)),
                BorderColor = 0xFFBCBCBC,
                BorderWidth = 2,
                Width = Shared.Application.GetMinRealAverage(210),
                Height = Shared.Application.GetMinRealAverage(210),
                BackgroundColor = SkinStyle.Current.Transparent,
            };
            // The inner ring is 210 square with radius 105 and centered in the outer dial, which
            // leaves a 25-unit band on each side. Its border starts in the off color until
            // UpdateStatus or the power state changes it.
            pm25OuterView.AddChidren(pm25InnerView);

            Button pm25Text = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Shared.Application.GetMinRealAverage(40),
                Width = Shared.Application.GetMinRealAverage(200),
                Height = Shared.Application.GetMinRealAverage(60),
                TextColor = 0xFFBDBDBD,
                Text = "PM2.5",
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.Transparent
            };
            pm25OuterView.AddChidren(pm25Text);
            // The value sits directly under the PM2.5 caption because its Y is chained to
            // pm25Text.Bottom. UpdateStatus later replaces its text.
            btnPM25Values = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = pm25Text.Bottom,
                Width = Shared.Application.GetMinRealAverage(120),
                Height = Shared.Application.GetMinRealAverage(60),
                TextColor = SkinStyle.Current.TextColor1,
                Text = thermostat.Indoor_PM25_Values.ToString(),
                BackgroundColor = 0xFF292929,
                TextSize = 24,
                TextAlignment = TextAlignment.Center,
            };
            pm25OuterView.AddChidren(btnPM25Values);

            // Placed 60 units above the outer dial's bottom edge so the unit label stays inside
            // the circle under the value.
            Button mugText = new Button()
            {
                Y = pm25OuterView.Height - Shared.Application.GetMinRealAverage(60),
                Height = Shared.Application.GetMinRealAverage(40),
                Width = Shared.Application.GetRealWidth(60),
                Gravity = Gravity.CenterHorizontal,
                TextColor = 0xFFBDBDBD,
                Text = "μg",
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            pm25OuterView.AddChidren(mugText);

            // The strainer line sits right below the dial. UpdateStatus later rewrites it with a
            // trailing percent sign.
            btnStrainer = new Button()
            {
                Height = Shared.Application.GetRealHeight(60),
                Y = pm25OuterView.Bottom,
                Text = Language.StringByID(MyInternationalizationString.StrainerState) + thermostat.StrainerState,//净化器状态
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            pm25FrameLayout.AddChidren(btnStrainer);

            // Four reading columns start at X 80, 200, 320 and 440 and are each 120 wide, so they
            // sit edge to edge from 80 to 200, 200 to 320, 320 to 440 and 440 to 560. Each column
            // starts at btnStrainer.Bottom and stacks a 25-high title, a 25-high unit and a
            // 40-high value by chaining each Y to the previous widget's Bottom.
            Button co2TitleText = new Button()
            {
                X = Shared.Application.GetRealWidth(80),
                Y = btnStrainer.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                Text = "CO2",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(co2TitleText);

            Button co2PpmText = new Button()
            {
                TextColor = 0xFFBDBDBD,
                X = Shared.Application.GetRealWidth(80),
                Y = co2TitleText.Bottom,
                Text = "(PPM)",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(co2PpmText);

            // CO2 reading in the first column; UpdateStatus rewrites it from Indoor_CO2_Values.
            btnCO2Values = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                X = Shared.Application.GetRealWidth(80),
                Y = co2PpmText.Bottom,
                Text = thermostat.Indoor_CO2_Values.ToString(),
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(40),
                TextSize = 18
            };
            pm25FrameLayout.AddChidren(btnCO2Values);


            Button vocTitleText = new Button()
            {
                X = Shared.Application.GetRealWidth(200),
                Y = btnStrainer.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                Text = "TVOC",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(vocTitleText);

            Button vocPpmText = new Button()
            {
                TextColor = 0xFFBDBDBD,
                X = Shared.Application.GetRealWidth(200),
                Y = vocTitleText.Bottom,
                Text = "(PPM)",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(vocPpmText);

            // TVOC reading in the second column; UpdateStatus rewrites it from Indoor_TVOC_Values.
            btnTVOCValues = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                X = Shared.Application.GetRealWidth(200),
                Y = vocPpmText.Bottom,
                Text = thermostat.Indoor_TVOC_Values.ToString(),
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(40),
                TextSize = 18
            };
            pm25FrameLayout.AddChidren(btnTVOCValues);


            Button tampText = new Button()
            {
                X = Shared.Application.GetRealWidth(320),
                Y = btnStrainer.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.Temp,
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(tampText);

            Button tempUnitText = new Button()
            {
                TextColor = 0xFFBDBDBD,
                X = Shared.Application.GetRealWidth(320),
                Y = tampText.Bottom,
                Text = "(°C)",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(tempUnitText);

            // Uses the same one-decimal rounding as UpdateStatus, so the temperature keeps one
            // format when readings arrive.
            btnTempValues = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                X = Shared.Application.GetRealWidth(320),
                Y = tempUnitText.Bottom,
                Text = Math.Round(thermostat.Indoor_Temperature_Values, 1).ToString(),
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(40),
                TextSize = 18
            };
            pm25FrameLayout.AddChidren(btnTempValues);


            Button humidityText = new Button()
            {
                X = Shared.Application.GetRealWidth(440),
                Y = btnStrainer.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.Humidity,
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(humidityText);

            Button humidityUnitText = new Button()
            {
                TextColor = 0xFFBDBDBD,
                X = Shared.Application.GetRealWidth(440),
                Y = humidityText.Bottom,
                Text = "(%)",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(25),
                TextSize = 12
            };
            pm25FrameLayout.AddChidren(humidityUnitText);

            // Humidity reading in the last column; UpdateStatus replaces this text with
            // Indoor_Humidity_Values.
            btnHumidityValues = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                X = Shared.Application.GetRealWidth(440),
                Y = humidityUnitText.Bottom,
                Text = "70",
                TextAlignment = TextAlignment.Center,
                Width = Shared.Application.GetRealWidth(120),
                Height = Shared.Application.GetRealHeight(40),
                TextSize = 18
            };
            pm25FrameLayout.AddChidren(btnHumidityValues);

            //模式选择列表
            modeListView = new HorizontalScrolViewLayout()
            {
                Y = pm25FrameLayout.Bottom + Shared.Application.GetRealHeight(10),
                Height = Shared.Application.GetRealHeight(140),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            bottomFrameLayout.AddChidren(modeListView);

            //温湿同控
            FrameLayout heatingAndDehumidificationFrameLayout = new FrameLayout()
            {
                Tag = "HeatingAndDehumidification",
                Width = Shared.Application.GetRealWidth(128),
            };
            // The frame's Tag is what ChangeModeIcon compares with the mode string. The icon's own
            // Tag, set below to the same text, is what the tap handler switches on, so the two
            // must stay equal for a tap to highlight its own frame.
            modeListView.AddChidren(heatingAndDehumidificationFrameLayout);

            Button heatingAndDehumidificationTriangle = new Button()
            {
                Y = Shared.Application.GetRealHeight(5),
                Gravity = Gravity.CenterHorizontal,
                Width = Shared.Application.GetRealWidth(20),
                Height = Shared.Application.GetRealHeight(12),
                UnSelectedImagePath = "Item/Transparent.png",
                SelectedImagePath = "CapillaryAC/Triangle.png",
            };
            // Shows a transparent image while unselected and the triangle image once
            // ChangeModeIcon selects the frame, marking the current mode above its icon.
            heatingAndDehumidificationFrameLayout.AddChidren(heatingAndDehumidificationTriangle);

            Button heatingAndDehumidificationText = new Button()
            {
                Y = Shared.Application.GetRealHeight(105 + 8),
                Height = Shared.Application.GetRealHeight(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.HeatingAndHumidity,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.Transparent,
                TextSize = 10
            };
            // The label sits at Y 113, below the centered icon. Its normal text color is
            // transparent, so it becomes visible only when selected and SelectedTextColor applies.
            heatingAndDehumidificationFrameLayout.AddChidren(heatingAndDehumidificationText);

            Button heatingAndDehumidificationIcon = new Button()
            {
                Gravity = Gravity.Center,
                Width = Shared.Application.GetMinRealAverage(70),
                Height = Shared.Application.GetMinRealAverage(70),
                UnSelectedImagePath = "CapillaryAC/HeatingAndDehumidification.png",
                SelectedImagePath = "CapillaryAC/HeatingAndDehumidification.png"
            };
            heatingAndDehumidificationIcon.Tag = "HeatingAndDehumidification";
            // Both states use the same image, so this icon shows selection through its size, 70
            // versus 110, rather than through a different picture.
            heatingAndDehumidificationFrameLayout.AddChidren(heatingAndDehumidificationIcon);

            //制冷
            FrameLayout coolingFrameLayout = new FrameLayout()
            {
                Tag = "Cooling",
                Width = Shared.Application.GetRealWidth(128),
            };
            // Cooling, Heating, Dehumidification and Aeration repeat the same frame pattern of
            // triangle, label and tagged icon, each with its own tag.
            modeListView.AddChidren(coolingFrameLayout);

            Button coolingTriangle = new Button()
            {
                Y = Shared.Application.GetRealHeight(5),
                Gravity = Gravity.CenterHorizontal,
                Width = Shared.Application.GetRealWidth(20),
                Height = Shared.Application.GetRealHeight(12),
                UnSelectedImagePath = "Item/Transparent.png",
                SelectedImagePath = "CapillaryAC/Triangle.png",
            };
            coolingFrameLayout.AddChidren(coolingTriangle);

            Button coolingText = new Button()
            {
                Y = Shared.Application.GetRealHeight(105 + 8),
                Height = Shared.Application.GetRealHeight(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.Cool,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.Transparent,
                TextSize = 10
            };
            coolingFrameLayout.AddChidren(coolingText);

            Button coolingIcon = new Button()
            {
                Gravity = Gravity.Center,
                Width = Shared.Application.GetMinRealAverage(70),
                Height = Shared.Application.GetMinRealAverage(70),
                UnSelectedImagePath = "CapillaryAC/Cooling.png",
                SelectedImagePath = "CapillaryAC/Cooling.png"
            };
            coolingIcon.Tag = "Cooling";
            coolingFrameLayout.AddChidren(coolingIcon);

            //供暖
            FrameLayout heatingFrameLayout = new FrameLayout()
            {
                Tag = "Heating",
                Width = Shared.Application.GetRealWidth(128),
            };
            modeListView.AddChidren(heatingFrameLayout);

            Button heatingTriangle = new Button()
            {
                Y = Shared.Application.GetRealHeight(5),
                Gravity = Gravity.CenterHorizontal,
                Width = Shared.Application.GetRealWidth(20),
                Height = Shared.Application.GetRealHeight(12),
                UnSelectedImagePath = "Item/Transparent.png",
                SelectedImagePath = "CapillaryAC/Triangle.png",
            };
            heatingFrameLayout.AddChidren(heatingTriangle);

            Button heatingText = new Button()
            {
                Y = Shared.Application.GetRealHeight(105 + 8),
                Height = Shared.Application.GetRealHeight(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.Heating,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.Transparent,
                TextSize = 10
            };
            heatingFrameLayout.AddChidren(heatingText);

            Button heatingIcon = new Button()
            {
                Gravity = Gravity.Center,
                Width = Shared.Application.GetMinRealAverage(70),
                Height = Shared.Application.GetMinRealAverage(70),
                UnSelectedImagePath = "CapillaryAC/Heating.png",
                SelectedImagePath = "CapillaryAC/Heating.png"
            };
            heatingIcon.Tag = "Heating";
            heatingFrameLayout.AddChidren(heatingIcon);

            //除湿
            FrameLayout dehumidificationFrameLayout = new FrameLayout()
            {
                Tag = "Dehumidification",
                Width = Shared.Application.GetRealWidth(128),
            };
            modeListView.AddChidren(dehumidificationFrameLayout);

            Button dehumidificationTriangle = new Button()
            {
                Y = Shared.Application.GetRealHeight(5),
                Gravity = Gravity.CenterHorizontal,
                Width = Shared.Application.GetRealWidth(20),
                Height = Shared.Application.GetRealHeight(12),
                UnSelectedImagePath = "Item/Transparent.png",
                SelectedImagePath = "CapillaryAC/Triangle.png",
            };
            dehumidificationFrameLayout.AddChidren(dehumidificationTriangle);

            Button dehumidificationText = new Button()
            {
                Y = Shared.Application.GetRealHeight(105 + 8),
                Height = Shared.Application.GetRealHeight(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.Humidity,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.Transparent,
                TextSize = 10
            };
            dehumidificationFrameLayout.AddChidren(dehumidificationText);

            Button dehumidificationIcon = new Button()
            {
                Gravity = Gravity.Center,
                Width = Shared.Application.GetMinRealAverage(70),
                Height = Shared.Application.GetMinRealAverage(70),
                UnSelectedImagePath = "CapillaryAC/Dehumidification.png",
                SelectedImagePath = "CapillaryAC/Dehumidification.png"
            };
            dehumidificationIcon.Tag = "Dehumidification";
            dehumidificationFrameLayout.AddChidren(dehumidificationIcon);

            //通风
            FrameLayout ventilationFrameLayout = new FrameLayout()
            {
                Tag = "Aeration",
                Width = Shared.Application.GetRealWidth(128),
            };
            modeListView.AddChidren(ventilationFrameLayout);

            Button ventilationTriangle = new Button()
            {
                Y = Shared.Application.GetRealHeight(5),
                Gravity = Gravity.CenterHorizontal,
                Width = Shared.Application.GetRealWidth(20),
                Height = Shared.Application.GetRealHeight(12),
                UnSelectedImagePath = "Item/Transparent.png",
                SelectedImagePath = "CapillaryAC/Triangle.png",
            };
            ventilationFrameLayout.AddChidren(ventilationTriangle);

            Button ventilationText = new Button()
            {
                Y = Shared.Application.GetRealHeight(105 + 8),
                Height = Shared.Application.GetRealHeight(20),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.Dehumidify,
                SelectedTextColor = SkinStyle.Current.TextColor1,
                TextColor = SkinStyle.Current.Transparent,
                TextSize = 10
            };
            ventilationFrameLayout.AddChidren(ventilationText);

            Button ventilationIcon = new Button()
            {
                Gravity = Gravity.Center,
                Width = Shared.Application.GetMinRealAverage(70),
                Height = Shared.Application.GetMinRealAverage(70),
                UnSelectedImagePath = "CapillaryAC/Aeration.png",
                SelectedImagePath = "CapillaryAC/Aeration.png"
            };
            ventilationIcon.Tag = "Aeration";
            ventilationFrameLayout.AddChidren(ventilationIcon);

            // Shared by all five icons. It maps the tapped icon's Tag to a mode number (Cooling 1,
            // Heating 2, Aeration 3, Dehumidification 4, HeatingAndDehumidification 5), redraws
            // the highlight at once and sends the change on a background thread, so the UI thread
            // does not wait for SetHost. An unmatched tag leaves CurrentMode unchanged but still
            // redraws and still calls SetHost.
            System.EventHandler<MouseEventArgs> modeFrameLayoutMouseUpEventHandler = (sender, e) =>
            {
                Button cvImageView = sender as Button;
                switch (cvImageView.Tag.ToString())
                {
                    case "Aeration":
                        thermostat.CurrentMode = 3;
                        break;
                    case "Cooling":
                        thermostat.CurrentMode = 1;
                        break;
                    case "Dehumidification":
                        thermostat.CurrentMode = 4;
                        break;
                    case "Heating":
                        thermostat.CurrentMode = 2;
                        break;
                    case "HeatingAndDehumidification":
                        thermostat.CurrentMode = 5;
                        break;
                    default:
                        break;
                }
                // The highlight changes before the device answers. The next matching UpdateStatus
                // redraws from CurrentModeString and replaces this highlight if the host reports a
                // different mode.
                ChangeModeIcon(cvImageView.Tag.ToString());
                new Thread(() =>
                {
                    thermostat.SetHost();
                })
                {
                    // A background thread does not keep the process alive if the app exits while
                    // SetHost is still running.
                    IsBackground = true
                }.Start();
            };

            // Only the icon buttons are subscribed; the frames, triangles and labels are not. The
            // handler's cast to Button therefore always receives a Button.
            heatingAndDehumidificationIcon.MouseUpEventHandler += modeFrameLayoutMouseUpEventHandler;
            coolingIcon.MouseUpEventHandler += modeFrameLayoutMouseUpEventHandler;
            ventilationIcon.MouseUpEventHandler += modeFrameLayoutMouseUpEventHandler;
            heatingIcon.MouseUpEventHandler += modeFrameLayoutMouseUpEventHandler;
            dehumidificationIcon.MouseUpEventHandler += modeFrameLayoutMouseUpEventHandler;

            // Sets the initial highlight from the host's current mode string, after every mode
            // frame is in place.
            ChangeModeIcon(thermostat.CurrentModeString);

            //扩展列表
            extensionListView = new VerticalScrolViewLayout()
            {
                Y = modeListView.Bottom + Shared.Application.GetRealHeight(10),
                Height = Shared.Application.GetRealHeight(270),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            bottomFrameLayout.AddChidren(extensionListView);

            // Adds one row for each device of Thermostat type in every room with a non-empty name,
            // visiting rooms and devices in list order. Rooms without a name are skipped entirely,
            // and each row is followed by a 5-high separator.
            foreach (Room room in Room.Lists)
            {
                if (string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                // Filters on the device's Type field. The lines below read Thermostat members from
                // each match, so every device with this Type is expected to be a Thermostat
                // instance.
                List<Common> CapillaryACDeviceList = room.DeviceList.FindAll(obj => obj.Type == DeviceType.Thermostat);
                foreach (var common in CapillaryACDeviceList)
                {
                    if (common == null)
                    {
                        continue;
                    }
                    Thermostat handleCapillaryAC;
                    // Declared inside the loop, so each row's handler captures its own device
                    // rather than the last one in the list.
                    handleCapillaryAC = common as Thermostat;

                    // Opens the device's detail page. A new ThermostatExtensionPage is added to
                    // UserMiddle.DevicePageView and filled with this device, then PageIndex is
                    // pointed at the last child, which is the page just added. The local named
                    // curView is a separate variable and leaves the static field unchanged.
                    System.EventHandler<MouseEventArgs> deviceFrameLayoutOnMouseUpEventHandler = delegate (object button, MouseEventArgs mouseEventArgs)
                    {
                        ThermostatExtensionPage curView = new ThermostatExtensionPage();
                        UserMiddle.DevicePageView.AddChidren(curView);
                        curView.ShowPage(handleCapillaryAC);
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    };
                    // The row key is the device Type, an underscore and CommonLoopID, the same
                    // string UpdateExtensionStatus builds from an incoming Thermostat.
                    FrameLayout extensionFrameLayout = new FrameLayout()
                    {
                        Height = Shared.Application.GetRealHeight(120),
                        Tag = common.Type + "_" + handleCapillaryAC.CommonLoopID
                    };
                    extensionListView.AddChidren(extensionFrameLayout);
                    // The same handler is attached to the row frame, the name text and both icons.
                    // The two value buttons are not subscribed.
                    extensionFrameLayout.MouseUpEventHandler += deviceFrameLayoutOnMouseUpEventHandler;

                    // A 10-unit square with radius 5, so the status dot draws as a circle,
                    // centered vertically in the 120-high row.
                    Button ellipseImageView_Running = new Button()
                    {
                        X = Shared.Application.GetRealWidth(35),
                        Gravity = Gravity.CenterVertical,
                        BackgroundColor = 0xFF5E5E5E,
                        Radius = (uint)(Shared.Application.GetMinRealAverage(5)),
                        Width = Shared.Application.GetMinRealAverage(10),
                        Height = Shared.Application.GetMinRealAverage(10)
                    };
                    extensionFrameLayout.AddChidren(ellipseImageView_Running);

                    Button deviceTextView = new Button()
                    {
                        X = ellipseImageView_Running.Right + Shared.Application.GetRealWidth(10),
                        TextAlignment = TextAlignment.Left,
                        Text = handleCapillaryAC.Name,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1
                    };
                    extensionFrameLayout.AddChidren(deviceTextView);
                    deviceTextView.MouseUpEventHandler += deviceFrameLayoutOnMouseUpEventHandler;

                    Button ThermometerBtn = new Button()
                    {
                        X = Shared.Application.GetRealWidth(370),
                        Gravity = Gravity.CenterVertical,
                        Width = Shared.Application.GetMinRealAverage(50),
                        Height = Shared.Application.GetMinRealAverage(50),
                        UnSelectedImagePath = "CapillaryAC/ThermometerIcon.png",
                        SelectedImagePath = "CapillaryAC/ThermometerIcon.png"
                    };
                    extensionFrameLayout.AddChidren(ThermometerBtn);
                    ThermometerBtn.MouseUpEventHandler += deviceFrameLayoutOnMouseUpEventHandler;

                    // Its Tag "ThermometerValues" marks the button that UpdateExtensionStatus
                    // rewrites. It starts with one decimal, so 23.46 shows as 23.5°C.
                    Button roomTemperatureValuesTextView = new Button()
                    {
                        X = ThermometerBtn.Right,
                        Width = Shared.Application.GetRealWidth(80),
                        Text = Math.Round(handleCapillaryAC.Indoor_Temperature_Values, 1) + "°C",
                        TextColor = SkinStyle.Current.TextColor1,
                        TextAlignment = TextAlignment.Center,
                        Tag = "ThermometerValues"
                    };
                    extensionFrameLayout.AddChidren(roomTemperatureValuesTextView);

                    Button humidityBtn = new Button()
                    {
                        X = roomTemperatureValuesTextView.Right,
                        Gravity = Gravity.CenterVertical,
                        Width = Shared.Application.GetMinRealAverage(50),
                        Height = Shared.Application.GetMinRealAverage(50),
                        UnSelectedImagePath = "CapillaryAC/HumidityIcon.png",
                        SelectedImagePath = "CapillaryAC/HumidityIcon.png"
                    };
                    extensionFrameLayout.AddChidren(humidityBtn);
                    humidityBtn.MouseUpEventHandler += deviceFrameLayoutOnMouseUpEventHandler;

                    // Its Tag "RoomHumidityValues" marks the humidity button that
                    // UpdateExtensionStatus rewrites. It starts with whole percent.
                    Button humidityValuesTextView = new Button()
                    {
                        X = humidityBtn.Right,
                        Width = Shared.Application.GetRealWidth(80),
                        Text = Math.Round(handleCapillaryAC.Indoor_Humidity_Values, 0) + "%",
                        TextColor = SkinStyle.Current.TextColor1,
                        TextAlignment = TextAlignment.Center,
                        Tag = "RoomHumidityValues"
                    };
                    extensionFrameLayout.AddChidren(humidityValuesTextView);

                    // Sends ReadThermostatExtension to this device's subnet and device IDs, with
                    // the extension ID as the single payload byte and SendCount.Three. This
                    // happens once per row, so n matching devices give n sends while the page is
                    // built.
                    Control.ControlBytesSend(Command.ReadThermostatExtension, handleCapillaryAC.SubnetID, handleCapillaryAC.DeviceID, new byte[] { handleCapillaryAC.ExtensionID }, SendCount.Three, null);

                    Button lineTextView_8 = new Button()
                    {
                        Height = Shared.Application.GetRealHeight(5),
                        BackgroundColor = SkinStyle.Current.MainColor,
                        SelectedBackgroundColor = SkinStyle.Current.MainColor
                    };
                    // The separator is added to the list itself, between rows, not to a row frame.
                    // Because it is a Button, UpdateExtensionStatus skips it.
                    extensionListView.AddChidren(lineTextView_8);
                }
            }

            //场景选择
            sceneListView = new FrameLayout()
            {
                Y = extensionListView.Bottom + Shared.Application.GetRealHeight(10),
                Height = Shared.Application.GetRealHeight(135),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            bottomFrameLayout.AddChidren(sceneListView);

            btnPower = new Button()
            {
                X = Shared.Application.GetRealWidth(40),
                Gravity = Gravity.CenterVertical,
                Width = Shared.Application.GetMinRealAverage(100),
                Height = Shared.Application.GetMinRealAverage(100),
                UnSelectedImagePath = "CapillaryAC/Switch.png",
                SelectedImagePath = "CapillaryAC/SwitchOn.png"
            };
            sceneListView.AddChidren(btnPower);
            // Toggles the switch locally, writes Power as 1 or 0 from the new state and sends it
            // on a background thread. The dial ring is not recolored here; it follows the next
            // matching UpdateStatus.
            btnPower.MouseUpEventHandler += (sender, e) =>
            {
                btnPower.IsSelected = !btnPower.IsSelected;
                thermostat.Power = btnPower.IsSelected ? (byte)1 : (byte)0;
                new Thread(() =>
                {
                    thermostat.SetHost();
                })
                {
                    IsBackground = true
                }.Start();
            };

            // The scene frames sit at X 160, 320 and 480 and are each 160 wide, to the right of
            // the power switch at X 40. Each frame's Tag is the key ChangeSceneIcon compares, and
            // its icon carries the same text for the tap handler.
            FrameLayout atHomeFrameLayout = new FrameLayout()
            {
                X = Shared.Application.GetRealWidth(160),
                Width = Shared.Application.GetRealWidth(160),
                Tag = "atHome"
            };
            sceneListView.AddChidren(atHomeFrameLayout);

            Button atHomeModeIcon = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Shared.Application.GetRealHeight(10),
                Width = Shared.Application.GetMinRealAverage(90),
                Height = Shared.Application.GetMinRealAverage(90),
                UnSelectedImagePath = "CapillaryAC/AtHomeModeIcon.png",
                SelectedImagePath = "CapillaryAC/AtHomeModeIconOn.png",
                Tag = "atHome"
            };
            atHomeFrameLayout.AddChidren(atHomeModeIcon);
            Button athomeModeText = new Button()
            {
                Y = atHomeModeIcon.Bottom,
                Height = Shared.Application.GetRealHeight(40),
                TextID = MyInternationalizationString.AtHomeMode,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                Tag = "atHome"
            };
            atHomeFrameLayout.AddChidren(athomeModeText);

            FrameLayout awayHomeFrameLayout = new FrameLayout()
            {
                X = atHomeFrameLayout.Right,
                Width = Shared.Application.GetRealWidth(160),
                Tag = "awayHome"
            };
            sceneListView.AddChidren(awayHomeFrameLayout);
            Button awayHomeModeIcon = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Shared.Application.GetRealHeight(10),
                Width = Shared.Application.GetMinRealAverage(90),
                Height = Shared.Application.GetMinRealAverage(90),
                UnSelectedImagePath = "CapillaryAC/AwayHomeModeIcon.png",
                SelectedImagePath = "CapillaryAC/AwayHomeModeIconOn.png",
                Tag = "awayHome"
            };
            awayHomeFrameLayout.AddChidren(awayHomeModeIcon);
            Button awayHomeModeText = new Button()
            {
                Y = awayHomeModeIcon.Bottom,
                Height = Shared.Application.GetRealHeight(40),
                TextID = MyInternationalizationString.AwayHomeMode,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                Tag = "awayHome"

            };
            awayHomeFrameLayout.AddChidren(awayHomeModeText);

            FrameLayout sleepHomeFrameLayout = new FrameLayout()
            {
                X = awayHomeFrameLayout.Right,
                Width = Shared.Application.GetRealWidth(160),
                Tag = "sleep"
            };
            sceneListView.AddChidren(sleepHomeFrameLayout);
            Button sleepHomeModeIcon = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Y = Shared.Application.GetRealHeight(10),
                Width = Shared.Application.GetMinRealAverage(90),
                Height = Shared.Application.GetMinRealAverage(90),
                UnSelectedImagePath = "CapillaryAC/SleepModeIcon.png",
                SelectedImagePath = "CapillaryAC/SleepModeIconOn.png",
                Tag = "sleep"
            };
            sleepHomeFrameLayout.AddChidren(sleepHomeModeIcon);
            Button sleepHomeModeText = new Button()
            {
                Y = sleepHomeModeIcon.Bottom,
                Height = Shared.Application.GetRealHeight(40),
                TextID = MyInternationalizationString.SleepMode,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor,
                Tag = "sleep"
            };
            sleepHomeFrameLayout.AddChidren(sleepHomeModeText);

            // Sets the initial scene highlight from the host's current scene string, after all
            // three scene frames exist.
            ChangeSceneIcon(thermostat.CurrentSceneString);

            // Maps the tapped icon's Tag to a scene number (atHome 1, awayHome 2, sleep 3); an
            // unmatched tag leaves CurrentScene unchanged but still triggers SetHost. The thread
            // starts before the highlight is redrawn, but CurrentScene is assigned before the
            // thread starts.
            System.EventHandler<MouseEventArgs> SceneSelectedFrameLayoutUpEventHandler = (sender, e) =>
            {
                Button cvImageView = sender as Button;
                switch (cvImageView.Tag.ToString())
                {
                    case "atHome":
                        thermostat.CurrentScene = 1;
                        break;
                    case "awayHome":
                        thermostat.CurrentScene = 2;
                        break;
                    case "sleep":
                        thermostat.CurrentScene = 3;
                        break;
                    default:
                        break;
                }
                new Thread(() =>
                {
                    thermostat.SetHost();
                })
                {
                    IsBackground = true
                }.Start();
                ChangeSceneIcon(cvImageView.Tag.ToString());
            };
            // Only the three icons are subscribed. The labels carry the same tags but are not
            // subscribed to this handler.
            atHomeModeIcon.MouseUpEventHandler += SceneSelectedFrameLayoutUpEventHandler;
            awayHomeModeIcon.MouseUpEventHandler += SceneSelectedFrameLayoutUpEventHandler;
            sleepHomeModeIcon.MouseUpEventHandler += SceneSelectedFrameLayoutUpEventHandler;

            // Sent last, once every widget the update methods touch exists. It sends
            // ReadThermostatHost to the shown host's subnet and device, with HostID as the payload
            // byte and SendCount.Three.
            Control.ControlBytesSend(Command.ReadThermostatHost, thermostat.SubnetID, thermostat.DeviceID, new byte[] { thermostat.HostID }, SendCount.Three, null);
        }
    }
}
