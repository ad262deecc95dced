/*
 * Lets the user choose which temperature, PM2.5 and humidity sensors feed the home page, and
 * writes their readings onto the room view. ShowSettingHomePageSensor builds a paged dialog whose
 * first page has an enable toggle and one row per sensor kind, and each row's name button holds
 * the chosen HomePageSensor in its Tag. Tapping a row calls ShowSettingHomePageSensorTarget, which
 * appends a picker page of stored channels of that type; a pick rewrites that row's Tag and label
 * and pages back. Only the confirm button copies the toggle and the three Tags into
 * UserConfig.Instance, saves it and rebuilds the favorite room view, while cancel drops them.
 * UpdateHomePageSensor is a separate static entry that puts a new reading onto the current view's
 * value labels when the feature is enabled.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.Phone;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        #region 设置首页传感器

        /// <summary>
        /// 设置首页传感器
        /// </summary>
        private void ShowSettingHomePageSensor()
        {
            // The dialog hosts one PageLayout: page 0 is the settings form built in this method,
            // and page 1 is a picker page added on demand by ShowSettingHomePageSensorTarget.
            Dialog dialog = new Dialog();

			// The 500 by 730 size matches bodyView here and the picker page's bodyView, so each
			// page fills the dialog.
			PageLayout dialogView = new PageLayout()
			{
				Gravity = Gravity.CenterHorizontal,
				Width = Shared.Application.GetRealWidth(500),
				Height = Shared.Application.GetRealHeight(730),
				Radius = 5,
				BorderColor = SkinStyle.Current.Transparent,
				BorderWidth = 0,
				IsShowPoint = false
			};

			dialog.AddChidren(dialogView);

			// Keeps at most one picker page. When the page shown is before the last one, the last
			// page is removed. For example, back on page 0 with a picker as page 1, 0 < 2 - 1
			// holds, so the picker goes and the next tap builds a fresh list.
			dialogView.PageChange += (sender, e) =>
			{
				if (e < dialogView.ChildrenCount-1)
				{
					dialogView.GetChildren(dialogView.ChildrenCount - 1).RemoveFromParent();
				}
			};

			FrameLayout bodyView = new FrameLayout()
			{
				Width = Shared.Application.GetRealWidth(500),
				Height = Shared.Application.GetRealHeight(730),
				BackgroundColor = SkinStyle.Current.ViewColor,
			};
			dialogView.AddChidren(bodyView);

			Button btnDialogTitle = new Button()
			{
				Height = Shared.Application.GetRealHeight(90),
				BackgroundColor = SkinStyle.Current.MainColor,
				TextAlignment = Shared.TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				TextID = Shared.SimpleControl.R.MyInternationalizationString.Setting,
			};
			bodyView.AddChidren(btnDialogTitle);



			// Scrolling is off because the rows fit. One 100-high switch row, three 90-high sensor
			// rows and four 1-high separators give 100 + 270 + 4 = 374, within the 550 height.
			VerticalScrolViewLayout dialogBodyView = new VerticalScrolViewLayout()
			{
				Y = btnDialogTitle.Bottom,
				Height = Shared.Application.GetRealHeight(550),
                ScrollEnabled = false,
			};
			bodyView.AddChidren(dialogBodyView);


			FrameLayout switchFrame = new FrameLayout()
			{
				Height = Shared.Application.GetRealHeight(100),
			};
			dialogBodyView.AddChidren(switchFrame);


            Button btnSetDeviceSensor = new Button()
            {
                X = Shared.Application.GetRealWidth(40),
                Width = Shared.Application.GetRealWidth(380),
                TextID = R.MyInternationalizationString.EnablingIndoorSensors,
                TextAlignment = Shared.TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
            };
            switchFrame.AddChidren(btnSetDeviceSensor);


            // The box starts from the saved flag. Toggling it only changes this button; UserConfig
            // is updated from IsSelected when confirm is pressed.
            Button btnCheck = new Button()
            {
                X = btnSetDeviceSensor.Right,
                Width = Shared.Application.GetRealWidth(72),
                Height = Shared.Application.GetRealHeight(100),
                SelectedImagePath = "Item/CheckSelected.png",
                UnSelectedImagePath = "Item/Check.png",
                IsSelected = UserConfig.Instance.IsSetHomePageSensor
            };
            switchFrame.AddChidren(btnCheck);

            btnCheck.MouseUpEventHandler += delegate
            {
                btnCheck.IsSelected = !btnCheck.IsSelected;
            };

            Button line1 = new Button()
            {
                Height = 1,
                BackgroundColor=SkinStyle.Current.LineColor,
            };
            dialogBodyView.AddChidren(line1);






            FrameLayout temperatureDeviceFrame = new FrameLayout()
            {
                Height = Shared.Application.GetRealHeight(90),
            };
            dialogBodyView.AddChidren(temperatureDeviceFrame);


            // The Tag starts as the saved sensor, so confirming without a pick writes the same
            // object back. The picker replaces the Tag with a new HomePageSensor and rewrites this
            // label.
            Button btnTempName = new Button()
            {
                X = Shared.Application.GetRealWidth(40),
                Width = Shared.Application.GetRealWidth(400),
                Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SourceOfTemp) +
                       UserConfig.Instance.temp.Name,
                TextAlignment = Shared.TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                Tag = UserConfig.Instance.temp
            };
            temperatureDeviceFrame.AddChidren(btnTempName);

            Button btnTemp = new Button()
            {
                X = btnTempName.Right,
                Width = Shared.Application.GetRealWidth(28),
                Height = Shared.Application.GetRealHeight(40),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            temperatureDeviceFrame.AddChidren(btnTemp);

		    // The name, the arrow and the whole row all open the same picker. The picker page is
		    // added before PageIndex is set to 1, so that index exists when the dialog pages to
		    // it.
		    btnTempName.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorTemperature, dialogView, btnTempName);
				dialogView.PageIndex = 1;
			};
		    btnTemp.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorTemperature, dialogView, btnTempName);
				dialogView.PageIndex = 1;
			};
		    temperatureDeviceFrame.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorTemperature, dialogView, btnTempName);
				dialogView.PageIndex = 1;
			};


            Button line2 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.LineColor,
            };
            dialogBodyView.AddChidren(line2);



            FrameLayout pm25DeviceFrame = new FrameLayout()
            {
                Height = Shared.Application.GetRealHeight(90),
            };
            dialogBodyView.AddChidren(pm25DeviceFrame);


			Button btnPM25Name = new Button()
			{
				X = Shared.Application.GetRealWidth(40),
				Width = Shared.Application.GetRealWidth(400),
				Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SourceOfPM25) +
					   UserConfig.Instance.pm25.Name,
				TextAlignment = Shared.TextAlignment.Left,
				TextColor = SkinStyle.Current.TextColor1,
				Tag = UserConfig.Instance.pm25
			};
			pm25DeviceFrame.AddChidren(btnPM25Name);

			// Placed from the temperature label's Right. All three name buttons share X 40 and
			// width 400, so the arrows line up in one column.
			Button btnPM25 = new Button()
			{
				X = btnTempName.Right,
				Width = Shared.Application.GetRealWidth(28),
				Height = Shared.Application.GetRealHeight(40),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "Item/Right.png",
				SelectedImagePath = "Item/RightSelected.png"
			};
			pm25DeviceFrame.AddChidren(btnPM25);

			btnPM25Name.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorPM25, dialogView, btnPM25Name);
				dialogView.PageIndex = 1;
			};
			btnPM25.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorPM25, dialogView, btnPM25Name);
				dialogView.PageIndex = 1;
			};
			pm25DeviceFrame.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorPM25, dialogView, btnPM25Name);
				dialogView.PageIndex = 1;
			};


			Button line3 = new Button()
			{
				Height = 1,
				BackgroundColor = SkinStyle.Current.LineColor,
			};
			dialogBodyView.AddChidren(line3);



            FrameLayout humidityDeviceFrame = new FrameLayout()
            {
                Height = Shared.Application.GetRealHeight(90),
            };
            dialogBodyView.AddChidren(humidityDeviceFrame);


			Button btnHumidityName = new Button()
			{
				X = Shared.Application.GetRealWidth(40),
				Width = Shared.Application.GetRealWidth(400),
				Text = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SourceOfHumidity) +
					   UserConfig.Instance.humidity.Name,
				TextAlignment = Shared.TextAlignment.Left,
				TextColor = SkinStyle.Current.TextColor1,
				Tag = UserConfig.Instance.humidity
			};
			humidityDeviceFrame.AddChidren(btnHumidityName);

			Button btnHumidity = new Button()
			{
				X = btnTempName.Right,
				Width = Shared.Application.GetRealWidth(28),
				Height = Shared.Application.GetRealHeight(40),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "Item/Right.png",
				SelectedImagePath = "Item/RightSelected.png"
			};
			humidityDeviceFrame.AddChidren(btnHumidity);

			btnHumidityName.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorHumidity, dialogView, btnHumidityName);
				dialogView.PageIndex = 1;
			};
			btnHumidity.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorHumidity, dialogView, btnHumidityName);
				dialogView.PageIndex = 1;
			};
			humidityDeviceFrame.MouseUpEventHandler += delegate
			{
                ShowSettingHomePageSensorTarget(DeviceType.SensorHumidity, dialogView, btnHumidityName);
				dialogView.PageIndex = 1;
			};


			Button line4 = new Button()
			{
				Height = 1,
				BackgroundColor = SkinStyle.Current.LineColor,
			};
			dialogBodyView.AddChidren(line4);



			// Sits below the 90-high title and the 550-high list (90 + 550 = 640).
			FrameLayout buttonFrame = new FrameLayout()
			{
				Y = Shared.Application.GetRealHeight(640),
				Height = Shared.Application.GetRealHeight(93),
				BackgroundColor = SkinStyle.Current.White20Transparent,
			};
			bodyView.AddChidren(buttonFrame);

			Button btnQuit = new Button()
			{
				Width = Shared.Application.GetRealWidth(250),
				BackgroundColor = SkinStyle.Current.MainColor,
				TextAlignment = Shared.TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				TextID = Shared.SimpleControl.R.MyInternationalizationString.cancel,
			};
			buttonFrame.AddChidren(btnQuit);

			// Closes without touching UserConfig. Picks made in the picker live only in the
			// buttons' Tags, so they are dropped with the dialog.
			btnQuit.MouseUpEventHandler += delegate
			{
				dialog.Close();
			};

			// The +1 leaves a one-unit gap between cancel and confirm, where buttonFrame's
			// background shows through.
			Button btnSubmit = new Button()
			{
				Width = Shared.Application.GetRealWidth(250),
				X = btnQuit.Right + 1,
				BackgroundColor = SkinStyle.Current.MainColor,
				TextAlignment = Shared.TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				TextID = Shared.SimpleControl.R.MyInternationalizationString.Confrim,
			};
			buttonFrame.AddChidren(btnSubmit);

			btnSubmit.MouseUpEventHandler += delegate
			{
                // The order matters: all values are written first, then saved, then the room view
                // is rebuilt from them, and only then is the dialog closed.
                UserConfig.Instance.IsSetHomePageSensor = btnCheck.IsSelected;

                // A null Tag leaves the config's current temperature sensor in place. The PM2.5
                // and humidity blocks below follow the same rule.
                if (btnTempName.Tag != null)
                {
                    try
                    {
                        UserConfig.Instance.temp = btnTempName.Tag as HomePageSensor;
                    }
                    catch
                    {
                        
                    }
                }

				if (btnPM25Name.Tag != null)
				{
					try
					{
						UserConfig.Instance.pm25 = btnPM25Name.Tag as HomePageSensor;
					}
					catch
					{

					}
				}

				if (btnHumidityName.Tag != null)
				{
					try
					{
						UserConfig.Instance.humidity = btnHumidityName.Tag as HomePageSensor;
					}
					catch
					{

					}
				}

                // Rebuilding the favorite room view makes the home page use the new toggle and
                // sensor sources right away.
                UserConfig.Instance.SaveUserConfig();
                InitRoomView(Room.FavoriteRoom);
				dialog.Close();
			};

			// The dialog is shown only after every page-0 handler is wired.
			dialog.Show();
        }

        /// <summary>
        /// Builds one picker page for deviceType and appends it to viewLayout. A pick changes only
        /// targetButton's Tag and label, never UserConfig, so the caller's confirm button decides
        /// whether it is saved.
        /// </summary>
        private void ShowSettingHomePageSensorTarget(DeviceType deviceType, PageLayout viewLayout, Button targetButton)
        {

			// Same 500 by 730 size as the settings page, so this page fills the PageLayout.
			FrameLayout bodyView = new FrameLayout()
			{
				Width = Shared.Application.GetRealWidth(500),
				Height = Shared.Application.GetRealHeight(730),
				BackgroundColor = SkinStyle.Current.ViewColor,
			};
            // Appended as the last child. The PageChange handler in ShowSettingHomePageSensor
            // removes the last child when the dialog pages back.
            viewLayout.AddChidren(bodyView);

			FrameLayout titleFrame = new FrameLayout()
			{
				Height = Shared.Application.GetRealHeight(90),
                BackgroundColor=SkinStyle.Current.MainColor,
			};
			bodyView.AddChidren(titleFrame);

			Button btnBack = new Button()
			{
                Height = Shared.Application.GetRealHeight(90),
                Width = Shared.Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png"
			};
			titleFrame.AddChidren(btnBack);

			// Leaving index 1 lets the PageChange handler drop this page, so a later tap starts
			// with a fresh list.
			btnBack.MouseUpEventHandler += delegate
			{
				// Back pages back to the settings page. The dialog and its first page stay open.
				viewLayout.PageIndex = 0;
			};


			VerticalScrolViewLayout dialogBodyFrame = new VerticalScrolViewLayout()
			{
                Y = titleFrame.Bottom,
                Height = Shared.Application.GetRealHeight(640),
			};
			bodyView.AddChidren(dialogBodyFrame);
            // The row's Tag is the source of the current choice. When the Tag is null, a
            // placeholder with 0xff IDs and an empty name lets the ID comparison below run without
            // a null check.
            HomePageSensor currentSensor = targetButton.Tag as HomePageSensor;
			if (currentSensor == null)
            {
                currentSensor = new HomePageSensor()
                {
                    SubnetID = 0xff,
                    DeviceID = 0xff,
                    LoopID = 0xff,
                    Name = "",
                };
            }


            // Each channel file of the requested type ("Equipment_<type>_<subnet>_<device>_<loop>")
            // becomes one row, so only sensors of that type are listed. The files are read and
            // deserialized every time the picker opens.
            foreach (var variable in UserDeviceView.allLocationFiles.FindAll((string obj) =>
                { return obj.StartsWith("Equipment_" + deviceType + "_") && obj.Split('_').Length == 5; }))
            {
                // Each file is read as bytes, decoded as UTF-8 and deserialized into Common. There
                // is no try/catch here, so a read or parse failure ends the loop with an
                // exception, and rows already added stay on the page.
                var sensor = JsonConvert.DeserializeObject<Common>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(variable)));

                FrameLayout frame = new FrameLayout()
                {
                    Height = Shared.Application.GetRealHeight(100),
                };
                dialogBodyFrame.AddChidren(frame);

                Button btnCheck = new Button()
                {
                    X = Shared.Application.GetRealWidth(400),
                    Y = Shared.Application.GetRealHeight(15),
                    Width = Shared.Application.GetRealWidth(72),
                    Height = Shared.Application.GetRealHeight(61),
                    SelectedImagePath = "Skin/Check.png",
                    UnSelectedImagePath = "Item/Transparent.png"
                };
                frame.AddChidren(btnCheck);
                // The current choice is matched by subnet, device and loop IDs only, not by name.
                // For example, a saved 1/20/3 marks the row built from
                // Equipment_SensorTemperature_1_20_3.
                if (currentSensor.SubnetID == sensor.SubnetID && currentSensor.DeviceID == sensor.DeviceID &&
                    currentSensor.LoopID == sensor.LoopID)
                {
                    btnCheck.IsSelected = true;
                }

                Button btnName = new Button()
                {
                    X = Shared.Application.GetRealWidth(40),
                    Width = Shared.Application.GetRealWidth(500),
                    Text = sensor.Name,
                    TextAlignment = Shared.TextAlignment.Left,
                    TextColor = SkinStyle.Current.TextColor1,
                };

                frame.AddChidren(btnName);

                // A tap anywhere on the row picks this sensor. The same action is wired on btnName
                // below, so tapping the text also picks.
                frame.MouseUpEventHandler += delegate
                {
                    // A new HomePageSensor is built from the four fields, so the Tag does not keep
                    // the deserialized Common object. This Tag is what the confirm button later
                    // copies into UserConfig.
                    targetButton.Tag = new HomePageSensor()
                    {
                        SubnetID = sensor.SubnetID,
                        DeviceID = sensor.DeviceID,
                        LoopID = sensor.LoopID,
                        Name = sensor.Name,
                    };
                    viewLayout.Title = sensor.Name;
                    // Rebuilds the row label as the localized prefix plus the picked name,
                    // mirroring how the settings page first built it.
                    targetButton.Text = Language.StringByID(targetButton.TextID) + sensor.Name;
                    // Paging back to the first page brings the dialog back to the settings page,
                    // where the updated label is visible.
                    viewLayout.PageIndex = 0;
                    return;
                };

                // Does the same as the row handler, so a tap on the name text picks too.
                btnName.MouseUpEventHandler += delegate
                {
                    targetButton.Tag = new HomePageSensor()
                    {
                        SubnetID = sensor.SubnetID,
                        DeviceID = sensor.DeviceID,
                        LoopID = sensor.LoopID,
                        Name = sensor.Name,
                    };
                    viewLayout.Title = sensor.Name;
                    targetButton.Text = Language.StringByID(targetButton.TextID) + sensor.Name;
                    viewLayout.PageIndex = 0;
                    return;
                };

                // A one-unit separator follows each sensor row.
                Button line = new Button()
                {
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.LineColor
                };
                dialogBodyFrame.AddChidren(line);
            }
        }

        #endregion

        /// <summary>
        /// Pushes a new reading for one sensor kind onto the current room view's value labels. It
        /// does nothing when home-page sensors are disabled or when there is no current view.
        /// </summary>
        public static void UpdateHomePageSensor(DeviceType deviceType, HomePageSensor homePageSensor)
        {
            if (UserConfig.Instance.IsSetHomePageSensor)
            {
                if (curView != null)
                {
                    // The label text is set inside RunOnMainThread, so callers on other threads
                    // can use this method.
                    Shared.Application.RunOnMainThread(() =>
                    {
                        // The switch also handles CO2 and TVOC, which the settings dialog does not
                        // configure. Any other device type is ignored.
                        switch (deviceType)
                        {
                            case DeviceType.SensorPM25:
                                // Each label is null-checked because the view may not have created
                                // it. Appending "" turns values into its string form for the label
                                // text.
                                if (curView.btnPM25Values != null)
                                    curView.btnPM25Values.Text = homePageSensor.values + "";
                                break;
                            case DeviceType.SensorTemperature:
                                if (curView.btnTempSensorValues != null)
                                    curView.btnTempSensorValues.Text = homePageSensor.values + "";
                                break;
                            case DeviceType.SensorCO2:
                                if (curView.btnco2Values != null)
                                    curView.btnco2Values.Text = homePageSensor.values + "";
                                break;
                            case DeviceType.SensorHumidity:
                                if (curView.btnhumidityValues != null)
                                    curView.btnhumidityValues.Text = homePageSensor.values + "";
                                break;
                            case DeviceType.SensorTVOC:
                                if (curView.btnTvocValues != null)
                                    curView.btnTvocValues.Text = homePageSensor.values + "";
                                break;
                        }
                    });
                }
            }
        }
    }
}
