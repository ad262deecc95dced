/*
 * Shows every air conditioner in the named rooms as a row with its mode, fan, temperature and
 * power switch, under an all-on/all-off strip, and keeps those rows current as status reports
 * arrive. The constructor stores itself in the static curView and starts a background status poll.
 * showAllRoomAC then builds the rows and creates the shared ACMethod helper. The static Update
 * methods are called with a loop identifier that they match against each row's Tag. They recount
 * powered units for UserDeviceView's badge, then switch to the main thread and rewrite the row's
 * buttons, found by the tags "Switch", "Temperature", "Mode" and "Wind".
 */
using System;

using System.Threading;
using Shared.SimpleControl.Phone;
using System.Collections.Generic;
using Shared.SimpleControl.R;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
	public class UserDeviceToAC : FrameLayout
	{
		/// <summary>
		/// Most recently constructed instance, which the static updaters use to reach the rows. The
		/// back button sets it to null, and the updaters then return without touching anything.
		/// </summary>
		static UserDeviceToAC curView;
		/// <summary>
		/// Holds one RowLayout per air conditioner, tagged with its CommonLoopID; the updaters scan
		/// its direct children, so showAllRoomAC has to have run before they can find a row.
		/// </summary>
		VerticalScrolViewLayout equipmentListScrolView;
		/// <summary>
		/// Shared helper that draws icons and temperatures and sends commands. It is assigned in
		/// showAllRoomAC, and UpdateSetMode, UpdateFanSpeed and UpdateStatus rely on it.
		/// </summary>
		static ACMethod acBLL;
		public UserDeviceToAC()
		{
			curView = this;
			this.BackgroundColor = SkinStyle.Current.MainColor;

            // Called with the default isRead=false, so only devices whose last update is older
            // than Common.Time minutes are polled.
            readAllStatus();
        }

		/// <summary>
		/// Power-only update for the row whose Tag text equals updateFalg. The badge count covers
		/// HVAC, infrared, panel and LongXi units in named rooms, not CustomAC, and counts only
		/// Power exactly 1, while the switch below treats any nonzero power as on.
		/// </summary>
		public static void UpdatePower(string updateFalg, byte power)
		{
			int count = 0;
			foreach (Room room in Room.Lists)
			{
				if (!string.IsNullOrEmpty(room.Name))
				{
					foreach (var item in room.DeviceList)
					{
						if (item.Type == DeviceType.HVAC || item.Type == DeviceType.ACInfrared || item.Type == DeviceType.ACPanel || item.Type == DeviceType.LongXiAC)
						{
							if ((item as AC).Power == 1)
								++count;
						}
					}
				}
            }
            UserDeviceView.UpdataDeviceCountNumber(count,MyInternationalizationString.AC);

            // The count runs on the caller's thread, but the view is changed on the main thread,
            // where curView is checked again because the page may have been left in between.
            Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;

				for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; ++i)
				{
					if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
					{
						var row = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
						// Rows whose Tag text differs from updateFalg are skipped. Several rows
						// can share the same CommonLoopID and would all be updated.
						if (row.Tag.ToString() != updateFalg)
							continue;

						for (int j = 0; j < row.ChildrenCount; ++j)
						{
							if (row.GetChildren(j).GetType() == typeof(Button))
							{
								var btnSwitch = (Button)row.GetChildren(j);
								if (btnSwitch.Tag != null && btnSwitch.Tag.ToString() == "Switch")
								{
									// Zero shows the switch as off, and any other value shows it
									// as on, e.g. 2 selects it just as 1 does.
									if (power == 0)
									{
										btnSwitch.IsSelected = false;
									}
									else
									{
										btnSwitch.IsSelected = true;
									}
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Writes the raw byte followed by "°C", e.g. 24 becomes "24°C". UpdateStatus and the
		/// initial build use UpdataACModeTemperature for the same button instead, and no badge
		/// recount happens here.
		/// </summary>
		public static void UpdateWorkingTemp(string updateFalg, byte setWorkingTemp)
		{
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;

				for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; ++i)
				{
					if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
					{
						var row = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
						if (row.Tag.ToString() != updateFalg)
							continue;

						for (int j = 0; j < row.ChildrenCount; ++j)
						{
							if (row.GetChildren(j).GetType() == typeof(Button))
							{
								var btnSwitch = (Button)row.GetChildren(j);
								if (btnSwitch.Tag != null && btnSwitch.Tag.ToString() == "Temperature")
								{
									btnSwitch.Text = setWorkingTemp.ToString() + "°C";
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Sets the mode icon through ACMethod for every matching row. UpdateStatus and the build
		/// instead show modeText for LongXi rows, which this method does not distinguish.
		/// </summary>
		public static void UpdateSetMode(string updateFalg, byte setMode)
		{
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;

				for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; ++i)
				{
					if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
					{
						var row = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
						if (row.Tag.ToString() != updateFalg)
							continue;

						for (int j = 0; j < row.ChildrenCount; ++j)
						{
							if (row.GetChildren(j).GetType() == typeof(Button))
							{
								var btnSwitch = (Button)row.GetChildren(j);
								if (btnSwitch.Tag != null && btnSwitch.Tag.ToString() == "Mode")
								{
									acBLL.UpdataACHostModeIcon(setMode, btnSwitch);
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Same lookup as UpdateSetMode, but sets the fan-speed icon on the "Wind" button through
		/// ACMethod.
		/// </summary>
		public static void UpdateFanSpeed(string updateFalg, byte setFanSpeed)
		{
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;

				for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; ++i)
				{
					if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
					{
						var row = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
						if (row.Tag.ToString() != updateFalg)
							continue;

						for (int j = 0; j < row.ChildrenCount; ++j)
						{
							if (row.GetChildren(j).GetType() == typeof(Button))
							{
								var btnSwitch = (Button)row.GetChildren(j);
								if (btnSwitch.Tag != null && btnSwitch.Tag.ToString() == "Wind")
								{
									acBLL.UpdataACHostWindIcon(setFanSpeed, btnSwitch);
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Full refresh of every row tagged with ac.CommonLoopID from the AC object itself. It
		/// recounts powered units the same way UpdatePower does, then updates all four tagged
		/// buttons in one pass.
		/// </summary>
		public static void UpdateStatus(AC ac)
		{
			int count = 0;
			foreach (Room room in Room.Lists)
			{
				if (!string.IsNullOrEmpty(room.Name))
				{
					foreach (var item in room.DeviceList)
					{
						if (item.Type == DeviceType.HVAC || item.Type == DeviceType.ACInfrared || item.Type == DeviceType.ACPanel || item.Type == DeviceType.LongXiAC)
						{
							if ((item as AC).Power == 1)
								++count;
						}
					}
				}
            }
            UserDeviceView.UpdataDeviceCountNumber(count,MyInternationalizationString.AC);

			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;

				for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; ++i)
				{
					if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(RowLayout))
					{
						var row = (RowLayout)curView.equipmentListScrolView.GetChildren(i);
						if (row.Tag.ToString() != ac.CommonLoopID)
							continue;

						for (int j = 0; j < row.ChildrenCount; ++j)
						{
							if (row.GetChildren(j).GetType() == typeof(Button))
							{
								var btnSwitch = (Button)row.GetChildren(j);
								if (btnSwitch.Tag != null)
								{
									if (btnSwitch.Tag.ToString() == "Switch")
									{
										if (ac.Power == 0)
										{
											btnSwitch.IsSelected = false;
										}
										else
										{
											btnSwitch.IsSelected = true;
										}
									}
									else if (btnSwitch.Tag.ToString() == "Temperature")
									{
										// Temperature text depends on the current mode and is
										// produced by the same ACMethod call used when the row is
										// built.
										acBLL.UpdataACModeTemperature(ac, ac.SetMode, btnSwitch, true);
									}
									else if (btnSwitch.Tag.ToString() == "Mode")
									{
										// LongXi rows show mode and fan as text rather than icons,
										// matching how showAllRoomAC built them.
										if (ac.Type == DeviceType.LongXiAC)
										{
											btnSwitch.Text = (ac as LongXiAC).modeText;
										}
										else
										{
											acBLL.UpdataACHostModeIcon(ac.SetMode, btnSwitch);
										}
									}
									else if (btnSwitch.Tag.ToString() == "Wind")
									{
										if (ac.Type == DeviceType.LongXiAC)
										{
											btnSwitch.Text = (ac as LongXiAC).windText;
										}
										else
										{
											acBLL.UpdataACHostWindIcon(ac.SetFanSpeed, btnSwitch);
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
		/// The single background status-polling thread. readAllStatus replaces it, and the thread
		/// clears the field itself when it ends.
		/// </summary>
		static Thread thread;
		/// <summary>
		/// Builds the page top to bottom: title bar at Y 36 with height 90, the 110-high
		/// all-on/all-off strip, then the scroll list. The list takes the rest of the design
		/// height, DesignHeight-36-90-110. One row is added per air conditioner in each named room,
		/// LongXi units first and then the other types.
		/// </summary>
		public void showAllRoomAC()
		{
			acBLL = new ACMethod();
			FrameLayout titleLayout = new FrameLayout()
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90)
            };
			this.AddChidren(titleLayout);

			Button lblTitle = new Button()
			{
				TextAlignment = TextAlignment.Center,
				Text = Language.StringByID(MyInternationalizationString.AC),
				TextSize = 19f,
				TextColor = SkinStyle.Current.TextColor1
            };
			titleLayout.AddChidren(lblTitle);

			Button imgLogo = new Button()
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				UnSelectedImagePath = MainPage.LogoString,
			};
			titleLayout.AddChidren(imgLogo);

			Button backButton = new Button()
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			titleLayout.AddChidren(backButton);
			// Going back steps the parent PageLayout one page down and drops curView, so later
			// status updates no longer reach this view.
			backButton.MouseUpEventHandler += (sender, e) =>
			{
				var pageLayout = this.Parent as PageLayout;
				pageLayout.PageIndex--;
				curView = null;
			};

			FrameLayout allSwitchLayout = new FrameLayout()
			{
				Height = Application.GetRealHeight(110),
				BackgroundColor = SkinStyle.Current.TitileView,
				Y = titleLayout.Bottom,
			};
			this.AddChidren(allSwitchLayout);

			Button btnAllON = new Button()
			{
				Width = Application.GetRealWidth(320),
				TextSize = 16f,
				TextID = MyInternationalizationString.ALLON,
				TextColor = SkinStyle.Current.TextColor1
            };
			allSwitchLayout.AddChidren(btnAllON);

			Button btnAllOff = new Button()
			{
				Width = Application.GetRealWidth(320),
				X = btnAllON.Right,
				TextSize = 16f,
				TextID = MyInternationalizationString.ALLOFF,
				TextColor = SkinStyle.Current.TextColor1
            };

			// One-unit-wide divider placed at btnAllON.Right, on the same edge where btnAllOff
			// starts.
			Button lblFen = new Button()
			{
				Width = 1,
				BackgroundColor = SkinStyle.Current.White20Transparent,
				X = btnAllON.Right,
			};
			allSwitchLayout.AddChidren(lblFen);

			// Highlights the pressed button, resets the other one, and sends the power value to
			// every unit in the background.
			btnAllON.MouseUpEventHandler += (sender, e) =>
			{
				btnAllON.TextColor = SkinStyle.Current.SelectedColor;
				btnAllOff.TextColor = SkinStyle.Current.TextColor1;
				controlAllAC(1);
			};
			allSwitchLayout.AddChidren(btnAllOff);
			btnAllOff.MouseUpEventHandler += (sender, e) =>
			{
				btnAllON.TextColor = SkinStyle.Current.TextColor1;
				btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
				controlAllAC(0);
			};

			equipmentListScrolView = new VerticalScrolViewLayout()
			{
				Width = LayoutParams.MatchParent,
				Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 110),
				Y = allSwitchLayout.Bottom,
				BackgroundColor = SkinStyle.Current.ViewColor
            };
			this.AddChidren(equipmentListScrolView);

			int acCount = 0;
			foreach (Room room in Room.Lists)
			{
				if (!string.IsNullOrEmpty(room.Name))
				{


					foreach (var common in room.DeviceList.FindAll(obj => obj.Type == DeviceType.LongXiAC))
					{
						var ac = common as LongXiAC;
						// Opens the LongXi detail page on page index 2 of
						// UserMiddle.DevicePageView. The same handler is attached to the row,
						// name, mode, wind and temperature buttons, but not to the power switch.
						EventHandler<MouseEventArgs> click = (button, mouseEventArgs) =>
						{
							UserLongXiACPage userACView = new UserLongXiACPage(ac, room);
							UserMiddle.DevicePageView.AddChidren(userACView);
							userACView.showRoomAC();
							UserMiddle.DevicePageView.PageIndex = 2;
						};
						RowLayout acRowLayout = new RowLayout()
						{
							
							Height = Application.GetRealHeight(140),
						};
						// The row tag is the key that every static Update method matches against.
						acRowLayout.Tag = ac.CommonLoopID;
						RowLayout roomAC = acRowLayout;
						equipmentListScrolView.AddChidren(roomAC);
						roomAC.MouseUpEventHandler += click;

						// A 5-high strip at Y 135 inside a 140-high row, so it forms a separator
						// along the row's bottom edge.
						Button lblDeviceHSwitch = new Button()
						{
							Y = Application.GetRealHeight(135),
							Height = Application.GetRealHeight(5),
							BackgroundColor = SkinStyle.Current.MainColor,
							SelectedBackgroundColor = SkinStyle.Current.MainColor,
						};
						roomAC.AddChidren(lblDeviceHSwitch);

						Button lblDeviceName = new Button()
						{
							X = Application.GetRealWidth(30),
							Height = Application.GetRealHeight(60),
							TextAlignment = TextAlignment.CenterLeft,
							Text = room.Name + " - " + ac.Name,
							TextColor = SkinStyle.Current.TextColor1
                        };
						roomAC.AddChidren(lblDeviceName);
						lblDeviceName.MouseUpEventHandler += click;

						Button lblHostMode = new Button()
						{
							X = Application.GetRealWidth(40),
							Y = Application.GetRealHeight(40),
							Width = Application.GetMinRealAverage(100),
							Height = Application.GetMinRealAverage(100),
							Text = ac.modeText,
						};
						lblHostMode.Tag = "Mode";
						Button hostModeButton = lblHostMode;
						roomAC.AddChidren(hostModeButton);
						hostModeButton.MouseUpEventHandler += click;

						Button lblHostWind = new Button()
						{
							X = hostModeButton.Right + Application.GetRealWidth(20),
							Y = Application.GetRealHeight(40),
							Width = Application.GetMinRealAverage(100),
							Height = Application.GetMinRealAverage(100),
							Text = ac.windText,
						};
						lblHostWind.Tag = "Wind";
						Button hostWindButton = lblHostWind;
						roomAC.AddChidren(hostWindButton);
						hostWindButton.MouseUpEventHandler += click;

						Button txtLongXiWorkingTemp = new Button()
						{
							Width = Application.GetRealWidth(310),
							X = Application.GetRealWidth(310 - 30),
							Y = Application.GetRealHeight(20),
							TextSize = 26f,
							TextAlignment = TextAlignment.Center
                        };
						txtLongXiWorkingTemp.Tag = "Temperature";
						txtLongXiWorkingTemp.TextColor = SkinStyle.Current.TextColor1;
						Button hostTempButton = txtLongXiWorkingTemp;
						roomAC.AddChidren(hostTempButton);
						acBLL.UpdataACModeTemperature(ac, ac.SetMode, hostTempButton, true);
						hostTempButton.MouseUpEventHandler += click;


						Button btnLXSwitch = new Button()
						{
							Width = Application.GetMinRealAverage(90),
							Height = Application.GetMinRealAverage(53),
							X = Application.GetRealWidth(530),
							Y = Application.GetRealHeight(67),
							UnSelectedImagePath = "Item/SwitchClose.png",
							SelectedImagePath = "Item/SwitchOpen.png",
						};
						btnLXSwitch.Tag = "Switch";

						Button tempSiwtch = btnLXSwitch;
						roomAC.AddChidren(tempSiwtch);
						// Toggles the switch first, then derives Power from the new state (1 for
						// on, 0 for off) and sends it through ControlAC.
						tempSiwtch.MouseUpEventHandler += (sender3, e3) =>
						{
							tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
							ac.Power = tempSiwtch.IsSelected ? (byte)0x01 : (byte)0x00;
							acBLL.ControlAC(ac);
						};
						// The initial switch state comes from the stored Power, where any value
						// above zero counts as on.
						if (ac.Power > 0)
						{
							tempSiwtch.IsSelected = true;
						}
						++acCount;
					}



					// CustomAC appears in the list, but it is left out of the badge count and of
					// the status poll in readAllStatus.
					foreach (var common in room.DeviceList.FindAll(obj => obj.Type == DeviceType.HVAC
					|| obj.Type == DeviceType.ACPanel
					|| obj.Type == DeviceType.ACInfrared
					|| obj.Type == DeviceType.CustomAC))
					{
						AC ac = common as AC;

						EventHandler<MouseEventArgs> click = (button, mouseEventArgs) =>
						{
							UserACPage userACView = new UserACPage(ac, room);
							UserMiddle.DevicePageView.AddChidren(userACView);
							userACView.showRoomAC();
							UserMiddle.DevicePageView.PageIndex = 2;
						};

						RowLayout acRowLayout = new RowLayout()
						{
							
							Height = Application.GetRealHeight(140)
						};
						acRowLayout.Tag = ac.CommonLoopID;
						RowLayout roomAC = acRowLayout;
						equipmentListScrolView.AddChidren(roomAC);
						roomAC.MouseUpEventHandler += click;

						Button lblDeviceHSwitch = new Button()
						{
							Y = Application.GetRealHeight(135),
							Height = Application.GetRealHeight(5),
							BackgroundColor = SkinStyle.Current.MainColor,
							SelectedBackgroundColor = SkinStyle.Current.MainColor,
                        };
						roomAC.AddChidren(lblDeviceHSwitch);

						Button lblDeviceName = new Button()
						{
							X = Application.GetRealWidth(30),
							Height = Application.GetRealHeight(60),
							TextAlignment = TextAlignment.CenterLeft,
							Text = room.Name + " - " + ac.Name,
							TextColor = SkinStyle.Current.TextColor1
                        };
						roomAC.AddChidren(lblDeviceName);
						lblDeviceName.MouseUpEventHandler += click;

						Button lblHostMode = new Button()
						{
							X = Application.GetRealWidth(40),
							Y = Application.GetRealHeight(40),
							Width = Application.GetMinRealAverage(100),
							Height = Application.GetMinRealAverage(100)
						};
						lblHostMode.Tag = "Mode";
						Button hostModeButton = lblHostMode;
						roomAC.AddChidren(hostModeButton);
						acBLL.UpdataACHostModeIcon(ac.SetMode, hostModeButton);
						hostModeButton.MouseUpEventHandler += click;

						Button lblHostWind = new Button()
						{
							X = hostModeButton.Right + Application.GetRealWidth(20),
							Y = Application.GetRealHeight(40),
							Width = Application.GetMinRealAverage(100),
							Height = Application.GetMinRealAverage(100),
						};
						lblHostWind.Tag = "Wind";
						Button hostWindButton = lblHostWind;
						roomAC.AddChidren(hostWindButton);
						acBLL.UpdataACHostWindIcon(ac.SetFanSpeed, hostWindButton);
						hostWindButton.MouseUpEventHandler += click;

						Button txtLongXiWorkingTemp = new Button()
						{
							Width = Application.GetRealWidth(310),
							X = Application.GetRealWidth(310 - 30),
							Y = Application.GetRealHeight(20),
							TextSize = 26f,
							TextAlignment = TextAlignment.Center
                        };
						txtLongXiWorkingTemp.Tag = "Temperature";
						txtLongXiWorkingTemp.TextColor = SkinStyle.Current.TextColor1;
						Button hostTempButton = txtLongXiWorkingTemp;
						roomAC.AddChidren(hostTempButton);
						acBLL.UpdataACModeTemperature(ac, ac.SetMode, hostTempButton, true);
						hostTempButton.MouseUpEventHandler += click;

						Button btnLXSwitch = new Button()
						{
							Width = Application.GetMinRealAverage(90),
							Height = Application.GetMinRealAverage(53),
							X = Application.GetRealWidth(530),
							Y = Application.GetRealHeight(67),
							UnSelectedImagePath = "Item/SwitchClose.png",
							SelectedImagePath = "Item/SwitchOpen.png",
						};
						btnLXSwitch.Tag = "Switch";
						Button tempSiwtch = btnLXSwitch;
						roomAC.AddChidren(tempSiwtch);
						tempSiwtch.MouseUpEventHandler += (sender3, e3) =>
						{
							tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
							ac.Power = tempSiwtch.IsSelected ? (byte)0x01 : (byte)0x00;

							// CustomAC is switched by looking up the control entry whose
							// UniversalModeType equals the new power (0 or 1). The entry's
							// UniversalID is sent with 0xff, and the device is then saved to file.
							// If no entry matches, nothing is sent or saved, but Power and the
							// switch image have already changed.
							if (ac.Type == DeviceType.CustomAC)
							{
								var acCommon = common as CustomAC;
								acCommon.Power = tempSiwtch.IsSelected ? (byte)0x01 : (byte)0x00;
								var list = acCommon.customACControlLists.Find(obj => obj.UniversalModeType == acCommon.Power);
								if (list != null)
								{
									Control.ControlBytesSend(Command.SetCommonSwitch,
											   acCommon.SubnetID, acCommon.DeviceID, new byte[] { list.UniversalID, 0xff }, SendCount.Zero, null);
									FileUtils.SaveEquipmentMessage(acCommon, acCommon.LoopID.ToString());
								}
							}
							else
							{
								acBLL.ControlAC(ac);
							}
                        };
						if (ac.Power > 0)
						{
							tempSiwtch.IsSelected = true;
						}

						++acCount;
					}
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool task so the UI is not blocked while commands go out. Standard
		/// types go through ControlAC with the extra true flag, and CustomAC uses the same lookup
		/// as its row switch. The row switches are not touched here.
		/// </summary>
		void controlAllAC(byte b)
		{
			System.Threading.Tasks.Task.Run(() =>
			{
				foreach (Room room in Room.Lists)
				{
					// Null and unnamed rooms are skipped, matching the rooms that get rows.
					if (room == null || string.IsNullOrEmpty(room.Name))
					{
						continue;
					}

					foreach (var common in room.DeviceList.FindAll(obj => obj.Type == DeviceType.ACPanel
					|| obj.Type == DeviceType.ACInfrared
					|| obj.Type == DeviceType.HVAC
					|| obj.Type == DeviceType.LongXiAC))
					{
						AC ac = common as AC;
						ac.Power = b;
						acBLL.ControlAC(ac, true);
					}

					foreach (var common in room.DeviceList.FindAll(obj => obj.Type == DeviceType.CustomAC))
					{
						var acCommon = common as CustomAC;
						acCommon.Power = b;
						var list = acCommon.customACControlLists.Find(obj => obj.UniversalModeType == acCommon.Power);
						if (list != null)
						{
							Control.ControlBytesSend(Command.SetCommonSwitch,
									   acCommon.SubnetID, acCommon.DeviceID, new byte[] { list.UniversalID, 0xff }, SendCount.Zero, null);
							FileUtils.SaveEquipmentMessage(acCommon, acCommon.LoopID.ToString());
						}
					}
				}
			});

		}

		/// <summary>
		/// isRead=true forces a full re-poll: resetting LastUpdateTime to DateTime.MinValue makes
		/// every HVAC, panel and infrared unit pass the staleness filter. LongXi units are not
		/// reset, so they still wait for their own staleness interval. The poll then runs on a new
		/// background thread that replaces the previous one.
		/// </summary>
		public static void readAllStatus(bool isRead = false)
		{
			if (isRead)
			{
				foreach (Room room in Room.Lists)
				{
					if (room != null)
					{
						foreach (var common in room.DeviceList.FindAll(obj => obj.Type == DeviceType.HVAC
						|| obj.Type == DeviceType.ACPanel
						|| obj.Type == DeviceType.ACInfrared))
                        {
                            common.LastUpdateTime = DateTime.MinValue;
                        }
                    }
                }
            }
            if(thread != null)
            {
                // Thread.Abort throws PlatformNotSupportedException on .NET Core and later. That
                // exception is swallowed, and there the old thread keeps running alongside the new
                // one.
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
			thread = new Thread(() =>
			{
				try
				{
					List<string> saveSwitchList = new List<string>();
					foreach (Room room in Room.Lists)
					{
                        // A device is polled once LastUpdateTime plus Common.Time minutes has
                        // passed. For example, a unit updated 5 minutes ago is polled only if
                        // Common.Time is 5 or less.
                        foreach (var common in room.DeviceList.FindAll(obj => obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now
                        && (obj.Type == DeviceType.HVAC || obj.Type == DeviceType.ACPanel || obj.Type == DeviceType.ACInfrared || obj.Type == DeviceType.LongXiAC)))
						{
							// The key is built from type, subnet, device ID and loop, so the same
							// physical loop listed in several rooms is queried only once per pass.
							string tempString = common.Type.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID + "_" + common.LoopID.ToString();
							if (!saveSwitchList.Contains(tempString))
							{
								saveSwitchList.Add(tempString);
								// Waits 500 ms before each distinct device, so polling 10 units
								// takes at least 5 seconds.
								Thread.Sleep(500);
                                // Panels get seven ReadInstructionPanelKey requests whose first
                                // byte is 3 through 8 or 19, each followed by the loop twice, then
                                // one ReadPanleTemp request. Every request is sent with
                                // SendCount.Three.
                                if (common.Type == DeviceType.ACPanel)
								{
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 3, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 4, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 5, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 6, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 7, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 8, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadInstructionPanelKey, common.SubnetID, common.DeviceID, new byte[] { 19, common.LoopID, common.LoopID }, SendCount.Three, null);
									Control.ControlBytesSend(Command.ReadPanleTemp, common.SubnetID, common.DeviceID, new byte[] { common.LoopID}, SendCount.Three, null);
								}
								else if (common.Type == DeviceType.HVAC || common.Type == DeviceType.ACInfrared || common.Type == DeviceType.LongXiAC)
                                {
                                    // HVAC, infrared and LongXi units get a single ReadACMode
                                    // request sent through the variant that waits for a reply.
                                    Control.ControlBytesSendHasReturn(Command.ReadACMode,
                                                      common.SubnetID, common.DeviceID, new byte[] { common.LoopID });
                                }
							}
						}
                    }
                }
                catch
				{

				}
                finally
                {
                    // Clears the static field only if it still refers to this thread, so a newer
                    // thread started by a later call is not wiped out.
                    Interlocked.CompareExchange(ref thread, null, Thread.CurrentThread);
                }
            });
			thread.Start();
        }
	}
}
