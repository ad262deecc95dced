/*
 * ShowPage builds the schedule editor, keeping every input in local controls and closures rather
 * than fields, and reads them all only when Save is tapped. Tapping a room rebuilds the device
 * list. Each device row registers a delegate that turns its current control value into a bus
 * command through deviceInfo, and Save calls those delegates to serialise the commands into the
 * timer. The request runs on a worker task. Its result comes back on the UI thread, which hands
 * the accepted timer to savedAction and pops the page through goBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
namespace Shared.SimpleControl
{
	namespace Phone
	{
		/// <summary>
		/// Add page of a schedule, opened from UserSchedule: the timer's name, its time, the week days it repeats
		/// on, a room and the room's devices it controls. Saving sends the timer to the cloud (AddTimer); when the
		/// cloud accepts it, the saved timer goes to the callback and the page goes back.
		/// </summary>
		public class AddSchedule : FrameLayout
		{
			/// <summary>
			/// Called on the UI thread with the timer the cloud accepted, just before the page
			/// closes; it is not called when the save fails.
			/// </summary>
			readonly Action<Timer> savedAction;

			public AddSchedule(Action<Timer> savedAction)
			{
				this.savedAction = savedAction;
				this.BackgroundColor = SkinStyle.Current.MainColor;
			}

			/// <summary>
			/// Builds the whole page for this timer. Save fills in and sends this same schedule
			/// object, so a caller that passes a stored timer has it edited in place.
			/// </summary>
			public void ShowPage(Timer schedule)
			{
				var titleView = new FrameLayout()
				{
					Y = Application.GetRealHeight(36),
					Height = Application.GetRealHeight(90),
					Width = Application.GetRealWidth(640),
				};
				this.AddChidren(titleView);
				titleView.AddChidren(new Button()
				{
					TextAlignment = TextAlignment.Center,
					TextID = MyInternationalizationString.Schedule,
					TextColor = SkinStyle.Current.TextColor1,
					TextSize = 19,
				});
				var backButton = new Button()
				{
					Height = Application.GetRealHeight(100),
					Width = Application.GetRealWidth(85),
					UnSelectedImagePath = "Item/Back.png",
					SelectedImagePath = "Item/BackSelected.png",
				};
				titleView.AddChidren(backButton);
				// Leaves the page without sending anything.
				backButton.MouseUpEventHandler += (sender, e) =>
				{
					goBack();
				};

				var bodyView = new FrameLayout()
				{
					Y = titleView.Bottom,
					Height = Application.GetRealHeight(Application.DesignHeight - 126),
					BackgroundColor = SkinStyle.Current.ViewColor,
				};
				this.AddChidren(bodyView);

				// 名字
				bodyView.AddChidren(new Button()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(20),
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(580),
					TextAlignment = TextAlignment.MiddleLeft,
					TextID = MyInternationalizationString.thename,
					TextColor = SkinStyle.Current.TextColor1,
				});
				// Starts with the timer's current name; Save trims it and refuses a blank one.
				var nameEdit = new EditText()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(80),
					Height = Application.GetRealHeight(70),
					Width = Application.GetRealWidth(580),
					Text = schedule.TimerName,
					TextColor = SkinStyle.Current.TextColor1,
					BorderColor = SkinStyle.Current.BorderColor,
					BorderWidth = 1,
				};
				bodyView.AddChidren(nameEdit);

				// 执行时间: a new timer starts at the current time, as UserSchedule fills ExecutionTime.
				bodyView.AddChidren(new Button()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(170),
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(580),
					TextAlignment = TextAlignment.MiddleLeft,
					TextID = MyInternationalizationString.time,
					TextColor = SkinStyle.Current.TextColor1,
				});
				var timeView = new TimeView()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(230),
					Height = Application.GetRealHeight(200),
					Width = Application.GetRealWidth(580),
				};
				bodyView.AddChidren(timeView);

				// 周期: one button a week day, Sunday (0) to Saturday (6); Periodicity holds the digits of the chosen days.
				string[] dayNames = { "Sun.", "Mon.", "Tues.", "Wed.", "Thur.", "Fri.", "Sat." };
				// Indexed by day number, so Save can rebuild Periodicity from the array positions.
				var dayButtons = new Button[7];
				for (int i = 0; i < 7; i++)
				{
					// Preselected when the stored Periodicity holds this day's digit: "135"
					// selects Monday, Wednesday and Friday. A null Periodicity selects none.
					var day = new Button()
					{
						X = Application.GetRealWidth(30 + i * 84),
						Y = Application.GetRealHeight(460),
						Width = Application.GetRealWidth(76),
						Height = Application.GetRealHeight(60),
						Text = dayNames[i],
						TextSize = 12,
						TextColor = SkinStyle.Current.TextColor1,
						SelectedTextColor = SkinStyle.Current.SelectedColor,
						BorderColor = SkinStyle.Current.BorderColor,
						BorderWidth = 1,
						IsSelected = schedule.Periodicity != null && schedule.Periodicity.Contains(i.ToString()),
					};
					bodyView.AddChidren(day);
					// day is declared inside the loop, so each handler toggles its own button.
					day.MouseUpEventHandler += (sender, e) =>
					{
						day.IsSelected = !day.IsSelected;
					};
					dayButtons[i] = day;
				}

				// 房间和设备: the home's rooms side by side; the chosen room's lights, curtains, ACs and floor heatings
				// below, each with what the timer makes it do (a dimmer's level, the others on (open) or off) and its check.
				bodyView.AddChidren(new Button()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(540),
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(140),
					TextAlignment = TextAlignment.MiddleLeft,
					TextID = MyInternationalizationString.Rooms,
					TextColor = SkinStyle.Current.TextColor1,
				});
				var roomView = new HorizontalScrolViewLayout()
				{
					X = Application.GetRealWidth(170),
					Y = Application.GetRealHeight(540),
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(440),
				};
				bodyView.AddChidren(roomView);
				var deviceView = new VerticalScrolViewLayout()
				{
					Y = Application.GetRealHeight(620),
					Height = Application.GetRealHeight(240),
				};
				bodyView.AddChidren(deviceView);
				// Stays null until a room is tapped; Save refuses to send without one.
				Room chosenRoom = null;
				// Holds delegates rather than commands, so a dimmer's level or a switch's state is
				// read when Save runs, not when the device was checked.
				var chosenDevices = new List<Func<DeviceInfo>>();
				// Rooms without a name are left out of the choice.
				foreach (var room in Room.Lists.FindAll((obj) => !string.IsNullOrEmpty(obj.Name)))
				{
					var roomButton = new Button()
					{
						Width = Application.GetRealWidth(140),
						Height = Application.GetRealHeight(60),
						Text = room.Name,
						TextColor = SkinStyle.Current.TextColor1,
						SelectedTextColor = SkinStyle.Current.SelectedColor,
						BorderColor = SkinStyle.Current.BorderColor,
						BorderWidth = 1,
					};
					roomView.AddChidren(roomButton);
					// Choosing a room clears the previous room's checks and rows, so a timer
					// controls devices of one room only.
					roomButton.MouseUpEventHandler += (sender, e) =>
					{
						for (int i = 0; i < roomView.ChildrenCount; i++)
						{
							((Button)roomView.GetChildren(i)).IsSelected = false;
						}
						roomButton.IsSelected = true;
						chosenRoom = room;
						chosenDevices.Clear();
						deviceView.RemoveAll();
						// deviceInfo doubles as the filter: only device types it builds a command
						// for are listed. The level 0 here is only a probe.
						foreach (var device in room.DeviceList.FindAll((obj) => deviceInfo(obj, 0) != null))
						{
							var row = new FrameLayout()
							{
								Height = Application.GetRealHeight(120),
							};
							deviceView.AddChidren(row);
							row.AddChidren(new Button()
							{
								Width = Application.GetMinRealAverage(10),
								Height = Application.GetMinRealAverage(10),
								Radius = (uint)Application.GetMinRealAverage(5),
								X = Application.GetRealWidth(50),
								Gravity = Gravity.CenterVertical,
								BackgroundColor = SkinStyle.Current.TextColor1,
							});
							row.AddChidren(new Button()
							{
								X = Application.GetRealWidth(90),
								Width = Application.GetRealWidth(250),
								TextAlignment = TextAlignment.MiddleLeft,
								TextColor = SkinStyle.Current.TextColor1,
								Text = device.Name,
							});
							Func<byte> level;
							if (device is LightDimming)
							{
								var levelBar = new HorizontalSeekBar()
								{
									X = Application.GetRealWidth(340),
									Width = Application.GetRealWidth(200),
									Height = Application.GetRealHeight(80),
									Gravity = Gravity.CenterVertical,
									ThumbColor = SkinStyle.Current.SelectedColor,
								};
								row.AddChidren(levelBar);
								level = () => (byte)levelBar.Progress;
							}
							else
							{
								var onButton = new Button()
								{
									X = Application.GetRealWidth(400),
									Width = Application.GetMinRealAverage(90),
									Height = Application.GetMinRealAverage(53),
									Gravity = Gravity.CenterVertical,
									UnSelectedImagePath = "Item/SwitchClose.png",
									SelectedImagePath = "Item/SwitchOpen.png",
								};
								row.AddChidren(onButton);
								onButton.MouseUpEventHandler += (sender, e) =>
								{
									onButton.IsSelected = !onButton.IsSelected;
								};
								// A switch row gives 100 or 0, and deviceInfo turns any level
								// above 0 into on (open).
								level = () => onButton.IsSelected ? (byte)100 : (byte)0;
							}
							// Created once per row, so the check button adds and removes this same
							// delegate instance.
							Func<DeviceInfo> chosen = () => deviceInfo(device, level());
							var chooseButton = new Button()
							{
								X = Application.GetRealWidth(550),
								Width = Application.GetMinRealAverage(75),
								Height = Application.GetMinRealAverage(72),
								Gravity = Gravity.CenterVertical,
								UnSelectedImagePath = "SyterioAdd/Choose.png",
								SelectedImagePath = "SyterioAdd/ChooseOn.png",
							};
							row.AddChidren(chooseButton);
							chooseButton.MouseUpEventHandler += (sender, e) =>
							{
								chooseButton.IsSelected = !chooseButton.IsSelected;
								if (chooseButton.IsSelected)
									chosenDevices.Add(chosen);
								else
									chosenDevices.Remove(chosen);
							};
						}
					};
				}

				var saveButton = new Button()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(890),
					Width = Application.GetRealWidth(580),
					Height = Application.GetRealHeight(80),
					TextID = MyInternationalizationString.SAVE,
					TextAlignment = TextAlignment.Center,
					TextColor = SkinStyle.Current.TextColor1,
					BackgroundColor = SkinStyle.Current.ButtonColor,
				};
				bodyView.AddChidren(saveButton);
				saveButton.MouseUpEventHandler += (sender, e) =>
				{
					// Collects the selected day digits in ascending order: Monday and Friday give
					// "15".
					string periodicity = "";
					for (int i = 0; i < 7; i++)
					{
						if (dayButtons[i].IsSelected)
						{
							periodicity += i.ToString();
						}
					}
					// All four parts are required. If any is missing, the tip is shown and nothing
					// is sent.
					if (nameEdit.Text.Trim() == "" || periodicity == "" || chosenRoom == null || chosenDevices.Count == 0)
					{
						MainPage.AddTip(Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent));
						return;
					}
					schedule.TimerName = nameEdit.Text.Trim();
					// Zero-padded hour and minute: hour 7 and minute 5 become "07:05".
					schedule.ExecutionTime = timeView.Hour.ToString("00") + ":" + timeView.Minute.ToString("00");
					schedule.Periodicity = periodicity;
					schedule.RoomName = chosenRoom.Name;
					// Calling each delegate here snapshots the rows' current values into a JSON
					// list of DeviceInfo.
					schedule.ControlDeviceData = JsonConvert.SerializeObject(chosenDevices.Select((obj) => obj()).ToList());
					// Shown before the worker task starts, and hidden on the UI thread whatever
					// the outcome.
					MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
					System.Threading.Tasks.Task.Run(() =>
					{
						Timer saved = null;
						try
						{
							var backPack = MainPage.RequestHttps("AddTimer", JsonConvert.SerializeObject(schedule), true, true);
							if (backPack != null && backPack.StateCode == "SUCCESS")
							{
								// The edited schedule is the fallback result when the reply holds
								// no parsable timer with a Guid.
								saved = schedule;
								// The cloud may answer with the stored timer (a new one gets its Guid there).
								try
								{
									// A reply that does not deserialise is ignored by the inner
									// catch, which keeps the fallback.
									var stored = backPack.ResponseData == null ? null : JsonConvert.DeserializeObject<Timer>(backPack.ResponseData.ToString());
									if (stored != null && stored.Guid != null)
									{
										saved = stored;
									}
								}
								catch { }
							}
						}
						catch (Exception ex)
						{
							// A failed request leaves saved null, so the page stays open with its
							// inputs for another try.
							Utlis.WriteLine(ex.Message);
						}
						// The controls and the callback are touched only on the UI thread.
						Application.RunOnMainThread(() =>
						{
							MainPage.Loading.Hide();
							if (saved != null)
							{
								savedAction?.Invoke(saved);
								goBack();
							}
						});
					});
				};
			}

			/// <summary>
			/// The bus command that sets the device so when the timer runs, as the app itself sends it: a light to the
			/// level (0-100), the others on (a curtain open) for a level above 0, else off (closed). Null for a device
			/// a timer does not control.
			/// </summary>
			static DeviceInfo deviceInfo(Common device, byte level)
			{
				// Every command addresses the device by its own subnet, device and loop, and names
				// its saved file.
				var info = new DeviceInfo()
				{
					DevicePath = device.SavePath,
					SubnetID = device.SubnetID,
					DeviceID = device.DeviceID,
					LoopID = device.LoopID,
				};
				// Any level above 0 counts as on: 60 gives 1, and 0 gives 0.
				byte on = level > 0 ? (byte)1 : (byte)0;
				if (device is LightDimming || device is LightSwitch)
				{
					// As the scene (ScenePhoneMethod.ControlScene): a mixed module's physical loop, the level, the delay time.
					var dimmer = device as LightDimming;
					var relay = device as LightSwitch;
					// For example, a dimmer at 60 sends {loop, 60, delay high, delay low}. relay
					// is non-null whenever dimmer is null, because of the type test above.
					info.DeviceType = 1;
					info.Command = (int)Command.SetSingleLight;
					info.SendBytes = new byte[] {
						device is LightMixDimming ? ((LightMixDimming)device).PhysicsLoopID : device is LightMixSwitch ? ((LightMixSwitch)device).PhysicsLoopID : device.LoopID,
						level,
						dimmer != null ? dimmer.DelayTimeHeight : relay.DelayTimeHeight,
						dimmer != null ? dimmer.DelayTimeLow : relay.DelayTimeLow };
				}
				else if (device is CurtainModel || device is CurtainRoller || device is CurtainTrietex)
				{
					// As the curtain page: 1 opens, 2 closes.
					info.DeviceType = 2;
					info.Command = (int)Command.UpdataCurtainModelStutas;
					// On opens the curtain (1); off closes it (2).
					info.SendBytes = new byte[] { device.LoopID, on == 1 ? (byte)1 : (byte)2 };
				}
				else if (device is ACPanel)
				{
					// As the AC page: the panel's power key (3).
					info.DeviceType = 3;
					info.Command = (int)Command.InstructionPanelKey;
					// Tested before AC, so a type that is both gets this panel-key form, {3, on,
					// loop}.
					info.SendBytes = new byte[] { 3, on, device.LoopID };
				}
				else if (device is AC && !(device is CustomAC))
				{
					// As the AC page: the whole state, the power changed.
					var ac = (AC)device;
					info.DeviceType = 3;
					info.Command = (int)Command.SetACMode;
					// Sends the device's stored state with only the power byte replaced by on; a
					// CustomAC is excluded from this branch.
					info.SendBytes = new byte[] { ac.LoopID, ac.TemperatureMode, ac.IndoorTemperature, ac.CoolTemperature, ac.HeatTemperature, ac.AutoTemperature, ac.ChuShiTemperature, ac.RealModeAndFanSpeed, on, ac.SetMode, ac.SetFanSpeed, ac.SetTemperature, ac.ShaoFanMode };
				}
				else if (device is FoolHeatPanel)
				{
					// As the floor heating page: the panel's switch key (20).
					info.DeviceType = 5;
					info.Command = (int)Command.InstructionPanelKey;
					// Tested before FoolHeat, so a type that is both gets this panel-key form,
					// {20, on, loop}.
					info.SendBytes = new byte[] { 20, on, device.LoopID };
				}
				else if (device is FoolHeat && !(device is JMFoolHeat))
				{
					// As the scene: the status with the working mode in the high nibble, the mode, the temperatures.
					var fh = (FoolHeat)device;
					info.DeviceType = 5;
					info.Command = (int)Command.SetFoolHeat;
					// Status byte example: on with WorkingMode 2 gives 1 + 2 × 16 = 33 (0x21).
					info.SendBytes = new byte[] { fh.LoopID, (byte)(on + fh.WorkingMode * 16), fh.WorkingMode, 0x01, fh.WorkingTemperature, fh.DayTemperature, fh.NightTemperature, fh.AwayTemperature, 0x00, 0x00 };
				}
				else
				{
					// Returning null keeps the device out of the room's list and therefore out of
					// any timer.
					return null;
				}
				return info;
			}

			void goBack()
			{
				// Inside a PageLayout, stepping PageIndex back shows the previous page before this
				// one is removed; anywhere else the page is simply removed.
				var currentParent = this.Parent as PageLayout;
				if (currentParent != null)
				{
					currentParent.PageIndex--;
				}
				this.RemoveFromParent();
			}
		}
	}
}
