/*
 * Shows and controls one floor-heating loop of a room as a phone page, and keeps the page in step
 * with status reports from the device. The constructor stores the device and room and makes the
 * instance the static current view. ShowRoomFH then builds the controls and ends by asking the
 * device for fresh status when the cached status is stale. Each tap changes the device object at
 * once, updates the labels and sends commands from background tasks. Switch and setpoint sends
 * wait for a shared 0.8 second quiet period. The static Update methods apply incoming status to
 * the current view on the main thread, and drop it when it is for another loop or when any control
 * was used in the last 0.8 seconds.
 */
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
	public partial class UserFHPage : FrameLayout
	{
		/// <summary>
		/// Holds everything below the header. It is created in ShowRoomFH.
		/// </summary>
		private FrameLayout fhBodyView;
		/// <summary>
		/// The device being shown. Taps write to it directly, and background sends for the FoolHeat
		/// type replace it with the object that Serverx_FH_CMD returns.
		/// </summary>
		private FoolHeat fh;
		/// <summary>
		/// The room whose background image is shown at the top of the body and can be replaced with
		/// a long press.
		/// </summary>
		private Room room;

		/// <summary>
		/// Indoor temperature readout. UpdateIndoorTemp, UpdateStatus and the switch and
		/// temperature handlers all write to it.
		/// </summary>
		private Button btnInterior;
		/// <summary>
		/// Power toggle. The mode buttons check its IsSelected state before they act, so it also
		/// works as the on/off flag for the page.
		/// </summary>
		private Button btnFHSwitch;
		/// <summary>
		/// Setpoint label. It is created disabled, so it only displays a value.
		/// </summary>
		private Button btnSetTemperature;
		private Button btnReduceTemperature;
		private Button btnAddTemperature;
		/// <summary>
		/// Mode buttons, mapped to TemperatureType as Common 1, FH_Day 2, FH_Night 3, Go_away 4 and
		/// FH_Auto 5. The power handlers and UpdatePower enable them only while power is on.
		/// </summary>
		private Button FH_Day;
		private Button FH_Night;
		private Button FH_Common;
		private Button Go_away;
		private Button FH_Auto;
		/// <summary>
		/// Valve state and current valve value labels. They are created only for the FoolHeat
		/// device type.
		/// </summary>
		private Button btnValve;
		private Button text_Valve;

		/// <summary>
		/// ShowRoomFH must run after this and before status arrives, because the static Update
		/// methods dereference button fields that are only assigned there. Registering as curView
		/// here means a newer page replaces an older one as the target of status updates.
		/// </summary>
		public UserFHPage(FoolHeat fh, Room room)
		{
			this.fh = fh;
			this.room = room;
			curView = this;
			this.BackgroundColor = SkinStyle.Current.MainColor;
		}

		/// <summary>
		/// The one page that receives status updates. The constructor sets it and the back button
		/// clears it, after which every Update method returns at once.
		/// </summary>
		static UserFHPage curView = null;

		/// <summary>
		/// Time of the most recent local control on any page. The Update methods ignore device
		/// status until 0.8 s after it, so a report still carrying the old value does not flip the
		/// UI back. Pending switch and setpoint sends also wait until it is 0.8 s old. It starts at
		/// MinValue, so nothing is blocked before the first tap.
		/// </summary>
		static DateTime controlTime = DateTime.MinValue;
		/// <summary>
		/// Shows an indoor temperature reported for the loop whose CommonLoopID equals updateFalg.
		/// Values above 128 stand for negatives, so 133 is shown as "-5°". Exactly 128 shows "--",
		/// and 0 to 127 is shown as is, so 22 gives "22°". The label is written on the main thread,
		/// since callers may arrive on any thread.
		/// </summary>
		public static void UpdateIndoorTemp(string updateFalg, byte indoorTemp)
		{

			if (curView == null)
			{
				return;
			}

			// updateFalg is compared with the loop's CommonLoopID string, so a report for a
			// different loop leaves this page alone.
			if (curView.fh.CommonLoopID != updateFalg)
			{
				return;
			}

			// Example: a tap at 10.0 s sets controlTime. A report at 10.5 s is dropped because
			// 10.8 s is still ahead, and a report at 10.9 s is shown.
			if ((controlTime.AddSeconds(0.8)) > DateTime.Now)
			{
				return;
			}

			// The guards run on the caller's thread. Only the label write is posted to the main
			// thread.
			Application.RunOnMainThread(() =>
			{
				byte gcnum = indoorTemp;
				string tem = Convert.ToString(gcnum, 2);
				if (gcnum > 128)
				{
					tem = "-" + (gcnum - 128).ToString() + "°";
				}
				else if (gcnum == 128)
				{
					tem = "--";
				}
				else
				{
					tem = gcnum.ToString() + "°";
				}
				curView.btnInterior.Text = tem;

			});



		}

		/// <summary>
		/// Shows the setpoint for the matching CommonLoopID, with the same null-view, loop and 0.8
		/// second guards as UpdateIndoorTemp. The value is printed without sign decoding.
		/// </summary>
		public static void UpdateWorkingTemp(string updateFalg, byte workingTemp)
		{
			if (curView == null)
			{
				return;
			}
			if (curView.fh.CommonLoopID != updateFalg)
			{
				return;
			}

			if ((controlTime.AddSeconds(0.8)) > DateTime.Now)
			{
				return;
			}
			Application.RunOnMainThread(() =>
			{
				curView.btnSetTemperature.Text = workingTemp.ToString() + "°";
			});

		}

		/// <summary>
		/// Applies a power state. A value of 1 selects the switch and enables the setpoint and mode
		/// buttons. Any other value deselects it and disables them. The guards are the same as in
		/// the other Update methods.
		/// </summary>
		public static void UpdatePower(string updateFalg, byte power)
		{
			if (curView == null)
			{
				return;
			}

			if (curView.fh.CommonLoopID != updateFalg)
			{
				return;
			}

			if ((controlTime.AddSeconds(0.8)) > DateTime.Now)
			{
				return;
			}
			Application.RunOnMainThread(() =>
			{
				// Only exactly 1 counts as on, so 0, 2 or any other byte turns the controls off.
				if (power == 1)
				{
					curView.btnFHSwitch.IsSelected = true;

					curView.btnReduceTemperature.Enable = true;
					curView.btnAddTemperature.Enable = true;
					curView.FH_Day.Enable = true;
					curView.FH_Auto.Enable = true;
					curView.FH_Night.Enable = true;
					curView.FH_Common.Enable = true;
					curView.Go_away.Enable = true;
				}
				else
				{
					curView.btnFHSwitch.IsSelected = false;

					curView.btnReduceTemperature.Enable = false;
					curView.btnAddTemperature.Enable = false;
					curView.FH_Day.Enable = false;
					curView.FH_Auto.Enable = false;
					curView.FH_Night.Enable = false;
					curView.FH_Common.Enable = false;
					curView.Go_away.Enable = false;
				}

			});
		}

		/// <summary>
		/// Selects the mode button for temperatureType using the mapping 1 Common, 2 Day, 3 Night,
		/// 4 Go_away, 5 Auto, and clears the others. Values outside 1 to 5 leave the current
		/// selection unchanged.
		/// </summary>
		public static void UpdateWorkingMode(string updateFalg, byte temperatureType)
		{
			if (curView == null)
			{
				return;
			}

			if (curView.fh.CommonLoopID != updateFalg)
			{
				return;
			}

			if ((controlTime.AddSeconds(0.8)) > DateTime.Now)
			{
				return;
			}

			Application.RunOnMainThread(() =>
			{
				switch (temperatureType)
				{
					case 1:
						curView.FH_Day.IsSelected = false;
						curView.FH_Auto.IsSelected = false;
						curView.FH_Night.IsSelected = false;
						curView.FH_Common.IsSelected = true;
						curView.Go_away.IsSelected = false;
						break;
					case 2:

						curView.FH_Day.IsSelected = true;
						curView.FH_Auto.IsSelected = false;
						curView.FH_Night.IsSelected = false;
						curView.FH_Common.IsSelected = false;
						curView.Go_away.IsSelected = false;
						break;
					case 3:
						curView.FH_Day.IsSelected = false;
						curView.FH_Auto.IsSelected = false;
						curView.FH_Night.IsSelected = true;
						curView.FH_Common.IsSelected = false;
						curView.Go_away.IsSelected = false;
						break;
					case 4:
						curView.FH_Day.IsSelected = false;
						curView.FH_Auto.IsSelected = false;
						curView.FH_Night.IsSelected = false;
						curView.FH_Common.IsSelected = false;
						curView.Go_away.IsSelected = true;
						break;
					case 5:
						curView.FH_Day.IsSelected = false;
						curView.FH_Auto.IsSelected = true;
						curView.FH_Night.IsSelected = false;
						curView.FH_Common.IsSelected = false;
						curView.Go_away.IsSelected = false;
						break;
					default:
						break;
				}
			});
		}

		/// <summary>
		/// Applies a full status snapshot in one main-thread pass: indoor temperature, setpoint,
		/// power and enabled state, mode, and valve labels. Unlike the other Update methods, it
		/// matches by numeric LoopID plus SubnetID and DeviceID rather than by CommonLoopID. It
		/// only reads updataFH and does not replace the page's own fh, so later taps still start
		/// from the stored device values.
		/// </summary>
		public static void UpdateStatus(FoolHeat updataFH, byte loopId)
		{
			if (curView == null)
			{
				return;
			}

			if (curView.fh.LoopID != loopId)
			{
				return;
			}
			// The loop number is checked together with subnet and device ID, so only a report from
			// this exact device and loop is applied.
			if (curView.fh.SubnetID != updataFH.SubnetID || curView.fh.DeviceID != updataFH.DeviceID)
			{
				return;
			}

			if ((controlTime.AddSeconds(0.8)) > DateTime.Now)
			{
				return;
			}

			Application.RunOnMainThread(() =>
			{
				// Any exception from these UI updates is logged instead of escaping the
				// main-thread callback.
				try
				{
					byte gcnum = updataFH.IndoorTemperature;
					string tem = Convert.ToString(gcnum, 2);
					if (gcnum > 128)
					{
						tem = "-" + (gcnum - 128).ToString() + "°";
					}
					else if (gcnum == 128)
					{
						tem = "--";
					}
					else
					{
						tem = gcnum.ToString() + "°";
					}
					curView.btnInterior.Text = tem;
					curView.btnSetTemperature.Text = updataFH.WorkingTemperature.ToString() + "°";

					// Status 1 means on, as in UpdatePower. Any other value disables the setpoint
					// and mode buttons.
					if (updataFH.Status == 1)
					{
						curView.btnFHSwitch.IsSelected = true;

						curView.btnReduceTemperature.Enable = true;
						curView.btnAddTemperature.Enable = true;
						curView.FH_Day.Enable = true;
						curView.FH_Auto.Enable = true;
						curView.FH_Night.Enable = true;
						curView.FH_Common.Enable = true;
						curView.Go_away.Enable = true;
					}
					else
					{
						curView.btnFHSwitch.IsSelected = false;
						curView.btnReduceTemperature.Enable = false;
						curView.btnAddTemperature.Enable = false;
						curView.FH_Day.Enable = false;
						curView.FH_Auto.Enable = false;
						curView.FH_Night.Enable = false;
						curView.FH_Common.Enable = false;
						curView.Go_away.Enable = false;
					}
					// Uses the same mode mapping as UpdateWorkingMode, and values outside 1 to 5
					// change nothing.
					switch (updataFH.TemperatureType)
					{
						case 1:
							curView.FH_Day.IsSelected = false;
							curView.FH_Auto.IsSelected = false;
							curView.FH_Night.IsSelected = false;
							curView.FH_Common.IsSelected = true;
							curView.Go_away.IsSelected = false;
							break;
						case 2:

							curView.FH_Day.IsSelected = true;
							curView.FH_Auto.IsSelected = false;
							curView.FH_Night.IsSelected = false;
							curView.FH_Common.IsSelected = false;
							curView.Go_away.IsSelected = false;
							break;
						case 3:
							curView.FH_Day.IsSelected = false;
							curView.FH_Auto.IsSelected = false;
							curView.FH_Night.IsSelected = true;
							curView.FH_Common.IsSelected = false;
							curView.Go_away.IsSelected = false;
							break;
						case 4:
							curView.FH_Day.IsSelected = false;
							curView.FH_Auto.IsSelected = false;
							curView.FH_Night.IsSelected = false;
							curView.FH_Common.IsSelected = false;
							curView.Go_away.IsSelected = true;
							break;
						case 5:
							curView.FH_Day.IsSelected = false;
							curView.FH_Auto.IsSelected = true;
							curView.FH_Night.IsSelected = false;
							curView.FH_Common.IsSelected = false;
							curView.Go_away.IsSelected = false;
							break;
						default:
							break;
					}

					// The localized strings contain a "--" placeholder, which is replaced with the
					// open or closed word or with the numeric valve value. PWDStatus 0 is shown as
					// closed and every other value as open.
					if (updataFH.PWDStatus == 0)
					{
						curView.btnValve.Text = (Language.StringByID(R.MyInternationalizationString.ValveStatus)).Replace("--", Language.StringByID(R.MyInternationalizationString.Close));
						curView.text_Valve.Text = (Language.StringByID(R.MyInternationalizationString.CurrentValue)).Replace("--", updataFH.PWDValue.ToString());
					}
					else
					{
						curView.btnValve.Text = (Language.StringByID(R.MyInternationalizationString.ValveStatus)).Replace("--", Language.StringByID(R.MyInternationalizationString.Open));
						curView.text_Valve.Text = (Language.StringByID(R.MyInternationalizationString.CurrentValue)).Replace("--", updataFH.PWDValue.ToString());
					}
				}
				catch (Exception ex)
				{
					Utlis.WriteLine("UserACPage " + ex.ToString());
				}
			});


		}
	}

	public partial class UserFHPage
	{
		/// <summary>
		/// Builds the whole page. The header holds the title, logo and back button. The body holds
		/// the room image, a status strip (work mode, power, indoor temperature), a setpoint row
		/// with minus and plus buttons, a grid of five mode buttons, and valve labels for the
		/// FoolHeat type. Each button is set from the current fh values before its handlers are
		/// attached.
		/// </summary>
		public void ShowRoomFH()
		{
			FrameLayout fh_HeadView = new FrameLayout()
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(640),
				Y = Application.GetRealHeight(36),
			};
			AddChidren(fh_HeadView);

			Button fh_Title = new Button()
			{
				Text = fh.Name,
				TextAlignment = TextAlignment.Center,
				TextSize = 19f,
				TextColor = SkinStyle.Current.TextColor1
			};
			fh_HeadView.AddChidren(fh_Title);

			Button btnLogo = new Button()
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				UnSelectedImagePath = MainPage.LogoString,
			};
			fh_HeadView.AddChidren(btnLogo);

			Button btn_Back = new Button()
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png"
			};
			fh_HeadView.AddChidren(btn_Back);
			// Goes back one page and clears curView, so later status messages no longer touch this
			// page's controls.
			btn_Back.MouseUpEventHandler += (sender, e) =>
			{
				// Expects the page to sit inside a PageLayout. Otherwise pageLayout is null and
				// the decrement throws.
				var pageLayout = this.Parent as PageLayout;
				pageLayout.PageIndex--;
				try
				{
					curView = null;
				}
				catch
				{
					this.RemoveFromParent();
				}
			};


            // The body starts at design height 126, below the header (36 offset plus 90 tall), and
            // fills the rest of the design height.
            fhBodyView = new FrameLayout()
            {
                Y = Application.GetRealHeight(126),
                Width = Application.GetRealWidth(640),
                Height = Application.GetRealHeight(Application.DesignHeight - 126)
            };
            this.AddChidren(fhBodyView);

            FrameLayout roomBackgroundImageView = new FrameLayout()
            {
                Width = Application.GetRealWidth(640),
                Height = MainPage.GetDesignHeight(360)
            };
            fhBodyView.AddChidren(roomBackgroundImageView);
            roomBackgroundImageView.BackgroundImagePath = room.BackGroundImage;
            // A long press lets the user pick a new picture. A null result leaves everything
            // unchanged. Otherwise the room, the view and the saved room are updated. The save key
            // is the type name, an underscore and the room name, for example "Room_Kitchen" for a
            // room named Kitchen.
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
                }, room.Name, false);
            };

            FrameLayout fh_StatusView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = Application.GetMinRealAverage(360),
                Height = Application.GetMinRealAverage(116),
                Width = Application.GetRealWidth(640)
            };
            fhBodyView.AddChidren(fh_StatusView);

            Button FH_Heat = new Button()
            {
                X = Application.GetRealWidth(35),
                Width = Application.GetMinRealAverage(120),
                Height = Application.GetMinRealAverage(120),
                UnSelectedImagePath = "FH/FH_Heat_on.png",
                SelectedImagePath = "FH/FH_Cold_on.png"
            };
            // WorkingMode 0 shows the unselected image. Any other value shows the selected one.
            if (fh.WorkingMode == 0)
            {
                FH_Heat.IsSelected = false;
            }
            else
            {
                FH_Heat.IsSelected = true;
            }

            // Time of the last tap on this button, captured by the handler below. Together with
            // the static controlTime it merges fast repeated taps into one send.
            DateTime heatTime = DateTime.MinValue;
            // Toggles WorkingMode between 0 and 1 and flips the image at once, then sends only the
            // final state. A tap within 0.8 s of the previous tap on this button only pushes
            // controlTime forward and returns, because the task from the earlier tap is still
            // waiting and will send the latest value.
            FH_Heat.MouseUpEventHandler += (sender, e) =>
            {
                if (!FH_Heat.IsSelected)
                {
                    FH_Heat.IsSelected = true;
                    fh.WorkingMode = 1;
                }
                else
                {
                    FH_Heat.IsSelected = false;
                    fh.WorkingMode = 0;
                }
                if ((heatTime.AddSeconds(0.8)) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    heatTime = controlTime;
                    return;
                }
                controlTime = DateTime.Now;
                heatTime = controlTime;
                Utlis.WriteLine("controlTime reset");
                // The task sleeps 800 ms at a time until controlTime is at least 0.8 s old.
                // Because controlTime is static, a tap on another control also delays this send.
                // Example: with taps at 0.0 s and 0.5 s, the task sleeps to 0.8 s, sees 0.5 + 0.8
                // = 1.3 still ahead, sleeps to 1.6 s, then sends once.
                System.Threading.Tasks.Task.Run(() =>
                {
                    while ((controlTime.AddSeconds(0.8)) > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }

                    // Only the FoolHeat type has a work-mode command here, and the result replaces
                    // fh.
                    if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.WorkMode);
                    }
                });
            };

            // The work-mode button is shown only for the FoolHeat type, which is the only type its
            // handler sends for.
            if (fh.Type == DeviceType.FoolHeat)
            {
                fh_StatusView.AddChidren(FH_Heat);
            }

            btnFHSwitch = new Button()
            {
                X = Application.GetRealWidth(488),
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                UnSelectedImagePath = "FH/FH_Switch.png",
                SelectedImagePath = "FH/FH_Switch_on.png"
            };
            if (fh.Status == 1)
            {
                btnFHSwitch.IsSelected = true;
            }
            else
            {
                btnFHSwitch.IsSelected = false;
            }

            DateTime switchTime = DateTime.MinValue;
            // Toggles Status between 1 and 0 and enables or disables the setpoint and mode buttons
            // to match. It sends with the same 0.8 second merging as the work-mode button, keyed
            // on switchTime.
            btnFHSwitch.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    btnFHSwitch.IsSelected = true;
                    fh.Status = 1;
                    // Both branches refresh the labels from fh. Here the indoor value is printed
                    // without the sign decoding used elsewhere.
                    btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    btnInterior.Text = fh.IndoorTemperature.ToString() + "°";
                    btnReduceTemperature.Enable = true;
                    btnAddTemperature.Enable = true;
                    FH_Day.Enable = true;
                    FH_Night.Enable = true;
                    FH_Common.Enable = true;
                    Go_away.Enable = true;
                    FH_Auto.Enable = true;
                }
                else
                {
                    btnFHSwitch.IsSelected = false;
                    fh.Status = 0;
                    btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    btnInterior.Text = fh.IndoorTemperature.ToString() + "°";
                    btnReduceTemperature.Enable = false;
                    btnAddTemperature.Enable = false;
                    FH_Day.Enable = false;
                    FH_Night.Enable = false;
                    FH_Common.Enable = false;
                    Go_away.Enable = false;
                    FH_Auto.Enable = false;
                }
                if ((switchTime.AddSeconds(0.8)) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    switchTime = controlTime;
                    return;
                }
                controlTime = DateTime.Now;
                switchTime = controlTime;
                Utlis.WriteLine("controlTime reset");
                System.Threading.Tasks.Task.Run(() =>
                {
                    while ((controlTime.AddSeconds(0.8)) > DateTime.Now)
                    {
						System.Threading.Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    // Panels get an InstructionPanelKey frame of key 20, the new Status and the
                    // loop. FoolHeat devices go through Serverx_FH_CMD, whose result replaces fh.
                    // Other types send nothing.
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 20, fh.Status, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.Switch);
                    }
                });
            };
            fh_StatusView.AddChidren(btnFHSwitch);

            Button text_Interior = new Button()
            {
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(10),
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.ACInterior,
                TextColor = SkinStyle.Current.TextColor1
            };
            fh_StatusView.AddChidren(text_Interior);

            // Sets the starting indoor reading. Here any value of 128 or more is shown with a
            // minus sign after subtracting 128, so 130 gives "-2°".
            byte gcnum = fh.IndoorTemperature;
            string tem = Convert.ToString(gcnum, 2);
            if (gcnum > 127)
            {
                tem = "-" + (gcnum - 128).ToString();
            }
            else
            {
                tem = gcnum.ToString();
            }
            btnInterior = new Button()
            {
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(30),
                Text = tem + "°",
                TextSize = 15f,
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1
            };
            fh_StatusView.AddChidren(btnInterior);

            // Setpoint row, placed directly under the status strip by using its Bottom.
            FrameLayout fhsetTemperatureView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = fh_StatusView.Bottom,
                Height = Application.GetRealHeight(143),
                Width = LayoutParams.MatchParent
            };
            fhBodyView.AddChidren(fhsetTemperatureView);
            // Two one-pixel lines sit at the bottom of the row, a dark one at Height - 2 and a
            // light one at Height - 1.
            Button line_0 = new Button()
            {
                Y = fhsetTemperatureView.Height - 2,
                Height = 1,
                BackgroundColor = SkinStyle.Current.Black50Transparent
            };
            fhsetTemperatureView.AddChidren(line_0);
            btnSetTemperature = new Button()
            {
                X = Application.GetRealWidth(165),
                Width = Application.GetRealWidth(310),
                Text = (fh.WorkingTemperature).ToString() + "°",
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextSize = 21f,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhsetTemperatureView.AddChidren(btnSetTemperature);

            btnReduceTemperature = new Button()
            {
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(30),
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                UnSelectedImagePath = "AC/ac-1.png",
                SelectedImagePath = "AC/ac_on-.png"
            };
            fhsetTemperatureView.AddChidren(btnReduceTemperature);
            // Pressing only shows the pressed image. The change happens on release.
            btnReduceTemperature.MouseDownEventHandler += (sender, e) =>
            {
                btnReduceTemperature.IsSelected = true;
            };
            // Shared by the minus and plus handlers, so alternating taps on the two still merge
            // into one send.
            DateTime temperatureTime = DateTime.MinValue;
            // Lowers the setpoint by one degree and copies it into the preset for the current
            // TemperatureType (1 Normal, 2 Day, 3 Night, 4 Away). In Auto (5) it returns before
            // anything changes, including the pressed image.
            btnReduceTemperature.MouseUpEventHandler += (sender, e) =>
            {
                if (fh.TemperatureType == 5)
                {
                    return;
                }
                btnReduceTemperature.IsSelected = false;
                // fh is changed before the range check. At 5 or below, the change is undone and the
                // handler returns without storing the preset, updating the label or sending.
                fh.WorkingTemperature -= 1;
                // The lowest value kept is 6. From 6 the decrement gives 5, which is undone. For
                // example, 7 becomes 6 and is shown and sent.
                if (fh.WorkingTemperature <= 5)
                {
                    fh.WorkingTemperature += 1;
                    return;
                }
                switch (fh.TemperatureType)
                {
                    case 1:
                        fh.NormalTemperature = fh.WorkingTemperature;
                        break;
                    case 2:
                        fh.DayTemperature = fh.WorkingTemperature;
                        break;
                    case 3:
                        fh.NightTemperature = fh.WorkingTemperature;
                        break;
                    case 4:
                        fh.AwayTemperature = fh.WorkingTemperature;
                        break;
                    default:
                        break;
                }
                btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                btnInterior.Text = fh.IndoorTemperature.ToString() + "°";
                // Uses the same merging as the other controls, keyed on temperatureTime.
                if ((temperatureTime.AddSeconds(0.8)) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    return;
                }
                controlTime = DateTime.Now;
                temperatureTime = controlTime;
                Utlis.WriteLine("controlTime reset");
                System.Threading.Tasks.Task.Run(() =>
                {
                    while ((controlTime.AddSeconds(0.8)) > DateTime.Now)
                    {
						System.Threading.Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    // Panels receive the setpoint under a key that depends on the preset: 25 for
                    // type 1, 26 for 2, 27 for 3 and 28 for 4, each followed by the value and the
                    // loop. Other TemperatureType values send nothing. FoolHeat devices get the
                    // temperature command, and fh is replaced by its result.
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        switch (fh.TemperatureType)
                        {
                            case 1:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 25, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 2:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 26, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 3:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 27, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 4:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 28, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.Temperatrue);
                    }
                });
            };

            btnAddTemperature = new Button()
            {
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(481),
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                UnSelectedImagePath = "AC/ac+1.png",
                SelectedImagePath = "AC/ac_on+.png"
            };
            fhsetTemperatureView.AddChidren(btnAddTemperature);

            btnAddTemperature.MouseDownEventHandler += (sender, e) =>
            {
                btnAddTemperature.IsSelected = true;
            };
            // Mirror of the decrease handler. Above 128 the change is undone and it returns
            // without showing or sending the value.
            btnAddTemperature.MouseUpEventHandler += (sender, e) =>
            {
                if (fh.TemperatureType == 5)
                {
                    return;
                }
                btnAddTemperature.IsSelected = false;
                fh.WorkingTemperature += 1;
                // The highest value kept is 128. From 128 the increment gives 129, which is
                // undone.
                if (fh.WorkingTemperature > 128)
                {
                    fh.WorkingTemperature -= 1;
                    return;
                }
                // Uses the same preset mapping as the minus handler. Auto cannot reach this point
                // because of the early return.
                switch (fh.TemperatureType)
                {
                    case 1:
                        fh.NormalTemperature = fh.WorkingTemperature;
                        break;
                    case 2:
                        fh.DayTemperature = fh.WorkingTemperature;
                        break;
                    case 3:
                        fh.NightTemperature = fh.WorkingTemperature;
                        break;
                    case 4:
                        fh.AwayTemperature = fh.WorkingTemperature;
                        break;
                    default:
                        break;
                }
                btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                btnInterior.Text = fh.IndoorTemperature.ToString() + "°";
                if ((temperatureTime.AddSeconds(0.8)) > DateTime.Now)
                {
                    controlTime = DateTime.Now;
                    temperatureTime = controlTime;
                    return;
                }
                controlTime = DateTime.Now;
                temperatureTime = controlTime;
                Utlis.WriteLine("controlTime reset");
                System.Threading.Tasks.Task.Run(() =>
                {
                    while ((controlTime.AddSeconds(0.8)) > DateTime.Now)
                    {
						System.Threading.Thread.Sleep(800);
                        Utlis.WriteLine("sleep 800");
                    }
                    // Uses the same key table as the minus handler. For example, type 2 at 24
                    // degrees sends 26, 24 and the loop.
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        switch (fh.TemperatureType)
                        {
                            case 1:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 25, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 2:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 26, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 3:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 27, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            case 4:
                                Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 28, fh.WorkingTemperature, fh.LoopID }, SendCount.Three);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.Temperatrue);
                    }
                });
            };

            Button line_1 = new Button()
            {
                Y = fhsetTemperatureView.Height - 1,
                Height = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent
            };
            fhsetTemperatureView.AddChidren(line_1);

            // The mode grid takes the design height left after the header area, the image, the
            // status strip and the setpoint row.
            FrameLayout fhModeView = new FrameLayout()
            {
                Y = fhsetTemperatureView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - 360 - 150 - 106),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            fhBodyView.AddChidren(fhModeView);

            FH_Day = new Button()
            {
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(10),
                Width = Application.GetMinRealAverage(140),
                Height = Application.GetMinRealAverage(140),
                UnSelectedImagePath = "FH/FH_Day.png",
                SelectedImagePath = "FH/FH_Day_on.png"
            };
            // Each mode button's first selection comes from fh.TemperatureType, using the same
            // mapping as the Update methods.
            if (fh.TemperatureType == 2)
            {
                FH_Day.IsSelected = true;
            }
            else
            {
                FH_Day.IsSelected = false;
            }
            fhModeView.AddChidren(FH_Day);

            Button text_Day = new Button()
            {
                X = FH_Day.X,
                Y = FH_Day.Bottom - Application.GetRealHeight(30),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.Day,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhModeView.AddChidren(text_Day);

            // Night sits on the right, at the same Y as Day.
            FH_Night = new Button()
            {
                X = Application.GetRealWidth(470),
                Y = FH_Day.Y,
                Width = Application.GetMinRealAverage(140),
                Height = Application.GetMinRealAverage(140),
                UnSelectedImagePath = "FH/FH_Night.png",
                SelectedImagePath = "FH/FH_Night_on.png"
            };
            if (fh.TemperatureType == 3)
            {
                FH_Night.IsSelected = true;
            }
            else
            {
                FH_Night.IsSelected = false;
            }
            fhModeView.AddChidren(FH_Night);

            // The valve labels are built only for the FoolHeat type.
            if (fh.Type == DeviceType.FoolHeat)
            {
                //阀位状态
                btnValve = new Button()
                {
                    Gravity = Gravity.Top,
                    Width = Application.GetMinRealAverage(200),
                    Height = Application.GetMinRealAverage(50),
                    Y = Application.GetRealHeight(40),
                    TextID = R.MyInternationalizationString.ValveStatus,
                    TextColor = SkinStyle.Current.TextColor1
                };
                fhModeView.AddChidren(btnValve);


                //当前阀位
                text_Valve = new Button()
                {
                    X = btnValve.X,
                    Y = btnValve.Bottom,
                    Width = Application.GetRealWidth(200),
                    Height = Application.GetRealHeight(50),
                    TextID = R.MyInternationalizationString.CurrentValue,
                    TextColor = SkinStyle.Current.TextColor1
                };
                fhModeView.AddChidren(text_Valve);

                // Uses the same placeholder replacement as UpdateStatus, with the values cached on
                // fh.
                if (fh.PWDStatus == 0)
                {
                    btnValve.Text = (Language.StringByID(R.MyInternationalizationString.ValveStatus)).Replace("--", Language.StringByID(R.MyInternationalizationString.Close));
                    text_Valve.Text = (Language.StringByID(R.MyInternationalizationString.CurrentValue)).Replace("--", fh.PWDValue.ToString());
                }
                else
                {
                    btnValve.Text = (Language.StringByID(R.MyInternationalizationString.ValveStatus)).Replace("--", Language.StringByID(R.MyInternationalizationString.Open));
                    text_Valve.Text = (Language.StringByID(R.MyInternationalizationString.CurrentValue)).Replace("--", fh.PWDValue.ToString());
                }
            }

            Button text_Night = new Button()
            {
                X = FH_Night.X,
                Y = FH_Night.Bottom - Application.GetRealHeight(30),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.AtNight,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhModeView.AddChidren(text_Night);

            // The second row starts 30 design units below the Day button.
            FH_Common = new Button()
            {
                X = Application.GetRealWidth(30),
                Y = FH_Day.Bottom + Application.GetRealHeight(30),
                Width = Application.GetMinRealAverage(140),
                Height = Application.GetMinRealAverage(140),
                UnSelectedImagePath = "FH/FH_Common.png",
                SelectedImagePath = "FH/FH_Common_on.png"
            };
            if (fh.TemperatureType == 1)
            {
                FH_Common.IsSelected = true;
            }
            else
            {
                FH_Common.IsSelected = false;
            }
            fhModeView.AddChidren(FH_Common);

            Button text_Common = new Button()
            {
                X = FH_Common.X,
                Y = FH_Common.Bottom - Application.GetRealHeight(30),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.Ordinary,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhModeView.AddChidren(text_Common);

            Go_away = new Button()
            {
                Gravity = Gravity.Top,
                Y = FH_Day.Bottom + Application.GetRealHeight(30),
                Width = Application.GetMinRealAverage(140),
                Height = Application.GetMinRealAverage(140),
                UnSelectedImagePath = "FH/FH_Leave.png",
                SelectedImagePath = "FH/FH_Leave_on.png"
            };
            if (fh.TemperatureType == 4)
            {
                Go_away.IsSelected = true;
            }
            else
            {
                Go_away.IsSelected = false;
            }
            fhModeView.AddChidren(Go_away);

            Button text_Go_away = new Button()
            {
                X = Go_away.X,
                Y = Go_away.Bottom - Application.GetRealHeight(30),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.GoAway,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhModeView.AddChidren(text_Go_away);

            FH_Auto = new Button()
            {
                X = Application.GetRealWidth(470),
                Y = FH_Day.Bottom + Application.GetRealHeight(30),
                Width = Application.GetMinRealAverage(140),
                Height = Application.GetMinRealAverage(140),
                UnSelectedImagePath = "FH/FH_Auto.png",
                SelectedImagePath = "FH/FH_Auto_on.png"
            };
            if (fh.TemperatureType == 5)
            {
                FH_Auto.IsSelected = true;
            }
            else
            {
                FH_Auto.IsSelected = false;
            }
            fhModeView.AddChidren(FH_Auto);

            Button text_Auto = new Button()
            {
                X = FH_Auto.X,
                Y = FH_Auto.Bottom - Application.GetRealHeight(30),
                Width = Application.GetRealWidth(140),
                Height = Application.GetRealHeight(40),
                TextID = R.MyInternationalizationString.Timer,
                TextColor = SkinStyle.Current.TextColor1
            };
            fhModeView.AddChidren(text_Auto);

            // The mode buttons do nothing while the power switch is off. A press only highlights
            // the button.
            FH_Day.MouseDownEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Day.IsSelected = true;
            };
            // Selects Day alone, sets TemperatureType 2 and sends on a background task, without
            // the 0.8 second merging used for the switch and setpoint. After the send, the
            // setpoint label is refreshed on the main thread from fh. For FoolHeat devices, fh is
            // the object that Serverx_FH_CMD returned.
            FH_Day.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }

                // The handler sets all five selection states itself, so exactly one mode shows as
                // selected after this tap.
                FH_Day.IsSelected = true;
                FH_Common.IsSelected = false;
                FH_Night.IsSelected = false;
                FH_Auto.IsSelected = false;
                Go_away.IsSelected = false;
                fh.TemperatureType = 2;
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Panels get key 21 with the new TemperatureType and the loop. Types other
                    // than panel and FoolHeat send nothing but still refresh the label.
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, fh.TemperatureType, fh.LoopID }, SendCount.Three);
                        // Day mode on a panel also sends a second frame with key 26, with the day
                        // temperature in the value byte. This does not happen for the other presets.
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 26, fh.DayTemperature, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.TemperatrueMode);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    });
                });
            };

            FH_Night.MouseDownEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Night.IsSelected = true;
            };
            // Night follows the same flow as Day with TemperatureType 3, and panels get only the
            // key 21 frame.
            FH_Night.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Common.IsSelected = false;
                FH_Night.IsSelected = true;
                FH_Auto.IsSelected = false;
                FH_Day.IsSelected = false;
                Go_away.IsSelected = false;
                fh.TemperatureType = 3;
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, fh.TemperatureType, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.TemperatrueMode);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    });
                });

            };

            Go_away.MouseDownEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                Go_away.IsSelected = true;
            };
            // Away uses TemperatureType 4 and otherwise works as Night does.
            Go_away.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Common.IsSelected = false;
                Go_away.IsSelected = true;
                FH_Night.IsSelected = false;
                FH_Day.IsSelected = false;
                FH_Auto.IsSelected = false;
                fh.TemperatureType = 4;
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, fh.TemperatureType, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.TemperatrueMode);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    });
                });
            };

            FH_Common.MouseDownEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Common.IsSelected = true;
            };
            // Common uses TemperatureType 1 and otherwise works as Night does.
            FH_Common.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Auto.IsSelected = false;
                FH_Common.IsSelected = true;
                FH_Night.IsSelected = false;
                FH_Day.IsSelected = false;
                Go_away.IsSelected = false;
                fh.TemperatureType = 1;
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, fh.TemperatureType, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.TemperatrueMode);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    });
                });

            };

            FH_Auto.MouseDownEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Auto.IsSelected = true;
            };
            // Auto uses TemperatureType 5. The panel frame uses the literal 5 instead of reading
            // fh, which holds the same value. While Auto is active, the minus and plus handlers
            // return at once.
            FH_Auto.MouseUpEventHandler += (sender, e) =>
            {
                if (!btnFHSwitch.IsSelected)
                {
                    return;
                }
                FH_Common.IsSelected = false;
                FH_Night.IsSelected = false;
                FH_Day.IsSelected = false;
                Go_away.IsSelected = false;
                FH_Auto.IsSelected = true;
                fh.TemperatureType = 5;
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (fh.Type == DeviceType.FoolHeatPanel)
                    {
                        Control.ControlBytesSend(Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, 5, fh.LoopID }, SendCount.Three);
                    }
                    else if (fh.Type == DeviceType.FoolHeat)
                    {
                        fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.TemperatrueMode);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        btnSetTemperature.Text = fh.WorkingTemperature.ToString() + "°";
                    });
                });

            };
            // Runs last, so the refresh is requested only after every control exists.
            readStatus();
        }

		/// <summary>
		/// Requests fresh status on a background task, but only when fh.LastUpdateTime is at least
		/// Common.Time minutes old. Otherwise the cached values already shown are kept. Panels use
		/// the raw panel reads. FoolHeat and JMFoolHeat use the read command, and fh is replaced by
		/// its result. Other types are not read.
		/// </summary>
		void readStatus()
        {
			Task.Run(() =>
			{
				// Example: if Common.Time were 5, a last update 3 minutes ago skips the read and
				// one 5 minutes ago sends it.
				if (fh.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now)
				{
					if (fh.Type == DeviceType.FoolHeatPanel)
					{
						readFoolHeatPanelStatus();
					}
					else if (fh.Type == DeviceType.FoolHeat || fh.Type == DeviceType.JMFoolHeat)
					{
						fh = fh.Serverx_FH_CMD(FoolHeat.CommandType.Read);
					}
				}
			});
        }

		/// <summary>
		/// Sends five read requests for this loop. The first three are panel keys 20, 21 and 24,
		/// each followed by the loop number twice; 20 and 21 are the same keys the switch and mode
		/// handlers write. Then come a panel temperature read with SendCount.Zero and a floor heat
		/// state read.
		/// </summary>
		void readFoolHeatPanelStatus()
        {
            Control.ControlBytesSend(Command.ReadInstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 20, fh.LoopID , fh.LoopID}, SendCount.Three);
            Control.ControlBytesSend(Command.ReadInstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 21, fh.LoopID, fh.LoopID }, SendCount.Three);
            Control.ControlBytesSend(Command.ReadInstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte[] { 24, fh.LoopID, fh.LoopID }, SendCount.Three);
			Control.ControlBytesSend(Command.ReadPanleTemp, fh.SubnetID, fh.DeviceID, new byte[] { fh.LoopID}, SendCount.Zero);
			// The loop byte here is one less than LoopID, so loop 3 sends 2. A LoopID of 0 wraps
			// to 255 through the byte cast.
			Control.ControlBytesSend(Command.Read_Floor_Heat_State, fh.SubnetID, fh.DeviceID, new byte[] { (byte)(fh.LoopID - 1) }, SendCount.Three);
        }

    }
}
