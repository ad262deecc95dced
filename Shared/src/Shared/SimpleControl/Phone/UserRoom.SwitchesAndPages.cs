/*
 * Reacts to taps on a room's device rows. It sends read or control frames through Control, opens
 * detail pages and shows dialogs for dimming brightness and delay times. Each page method adds its
 * page to UserMiddle.FavoritePageView when roomFilePath is Room.FavoriteRoom and to
 * UserMiddle.RoomPageView otherwise, then moves that view to page index 1 or 2. The toggle methods
 * flip the tapped button first and derive the device value from its new IsSelected state. The
 * delay dialog keeps edits in locals until Save copies them into the device, room.DelayTime and
 * the saved files.
 */
using System;
using Shared.IO;
using Shared.SimpleControl.R;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;

namespace Shared.SimpleControl.Phone
{
	public partial class UserRoom:FrameLayout
	{
		/// <summary>
		/// Panel ACs send one ReadInstructionPanelKey per listed key number, each with LoopID in
		/// both trailing bytes, followed by a temperature-type read and a temperature read for the
		/// loop. HVAC and infrared ACs send one ReadACMode. Any other type sends nothing.
		/// </summary>
		static void ReadACStatus (AC ac)
		{
			if (ac.Type == DeviceType.ACPanel) {
				foreach (byte keyNumber in new byte [] { 3, 4, 5, 6, 7, 8, 19 }) {
					Control.ControlBytesSend (Command.ReadInstructionPanelKey, ac.SubnetID, ac.DeviceID, new byte [] { keyNumber, ac.LoopID, ac.LoopID }, SendCount.Zero, null);
				}
				Control.ControlBytesSend (Command.ReadPanelTempType, ac.SubnetID, ac.DeviceID, new byte [0], SendCount.Zero, null);
				Control.ControlBytesSend (Command.ReadPanleTemp, ac.SubnetID, ac.DeviceID, new byte [] { ac.LoopID }, SendCount.Zero, null);
				return;
			}
			// This branch uses ControlBytesSendHasReturn rather than the fire-and-forget
			// ControlBytesSend used for panels.
			if (ac.Type == DeviceType.HVAC || ac.Type == DeviceType.ACInfrared) {
				Control.ControlBytesSendHasReturn (Command.ReadACMode, ac.SubnetID, ac.DeviceID, new byte [] { ac.LoopID });
			}
		}

		/// <summary>
		/// The JMFoolHeat variant gets no detail page and returns before anything is built or
		/// added.
		/// </summary>
		void ShowFoolHeatPage (FoolHeat fh, bool isJMFoolHeat)
		{
			if (isJMFoolHeat)
				return;
			// The page is added to the view and populated by ShowRoomFH, and only then is the
			// view's PageIndex changed.
			var userFHPage = new UserFHPage (fh, room);
			if (roomFilePath == Room.FavoriteRoom) {
				UserMiddle.FavoritePageView.AddChidren (userFHPage);
			} else {
				UserMiddle.RoomPageView.AddChidren (userFHPage);
			}
			userFHPage.ShowRoomFH ();
			// The favorite view uses index 1 and the room view uses index 2. The same pair is
			// repeated in the sensor and fan page methods.
			if (roomFilePath == Room.FavoriteRoom) {
				UserMiddle.FavoritePageView.PageIndex = 1;
			} else {
				UserMiddle.RoomPageView.PageIndex = 2;
			}
		}

		/// <summary>
		/// The button state and fh.Status, 1 for selected and 0 otherwise, change at once on the
		/// calling thread. The device command is sent on a thread-pool task so the tap handler does
		/// not wait for it. A type other than the three checked still flips the button and Status
		/// but sends nothing.
		/// </summary>
		static void SwitchFoolHeat (FoolHeat fh, Button tempSiwtch)
		{
			tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
			fh.Status = tempSiwtch.IsSelected ? (byte)1 : (byte)0;
			Task.Run (() => {
				if (fh.Type == DeviceType.FoolHeatPanel) {
					// Panel floor heat is driven as panel key 20, with the new status and the loop
					// number as its payload.
					Control.ControlBytesSend (Command.InstructionPanelKey, fh.SubnetID, fh.DeviceID, new byte [] { 20, fh.Status, fh.LoopID }, SendCount.Three, null);
				} else if (fh.Type == DeviceType.FoolHeat) {
					fh = fh.Serverx_FH_CMD (FoolHeat.CommandType.Switch, null);
				} else if (fh.Type == DeviceType.JMFoolHeat) {
					fh = fh.Serverx_FH_CMD ();
				}
			});
		}

		/// <summary>
		/// Highlights the row and its switch in SelectedColor for about 500 ms and then restores
		/// them. The row returns to Transparent and the switch to BorderColor. The sleep runs on a
		/// background task, and each colour change is posted to the main thread.
		/// </summary>
		static void FlashDeviceRow (FrameLayout deviceRowView, Button tempSwitch)
		{
			Task.Factory.StartNew (() => {
				Application.RunOnMainThread (() => {
					deviceRowView.BorderColor = SkinStyle.Current.SelectedColor;
					tempSwitch.BorderColor = SkinStyle.Current.SelectedColor;
				});
				Thread.Sleep (500);
				Application.RunOnMainThread (() => {
					deviceRowView.BorderColor = SkinStyle.Current.Transparent;
					tempSwitch.BorderColor = SkinStyle.Current.BorderColor;
				});
			});
		}

		void ShowSensorPage (Common deviceCommon, Button btnName)
		{
			// The as cast yields null when deviceCommon is not a SenMobileDetection, and that null
			// is what the page receives.
			var sensorPage = new ValsanixSensorPage (deviceCommon as SenMobileDetection, btnName);
			if (roomFilePath == Room.FavoriteRoom) {
				UserMiddle.FavoritePageView.AddChidren (sensorPage);
			} else {
				UserMiddle.RoomPageView.AddChidren (sensorPage);
			}
			sensorPage.ShowUserSensorPage ();
			if (roomFilePath == Room.FavoriteRoom) {
				UserMiddle.FavoritePageView.PageIndex = 1;
			} else {
				UserMiddle.RoomPageView.PageIndex = 2;
			}
		}

		void ShowFanPage (FanModule fanModule)
		{
			// Only 8-gear and 3-gear fans get a page. Any other GearsCount returns without showing
			// anything.
			if (fanModule.GearsCount == 8) {
				var userFan = new UserFan (fanModule);
				if (roomFilePath == Room.FavoriteRoom) {
					UserMiddle.FavoritePageView.AddChidren (userFan);
				} else {
					UserMiddle.RoomPageView.AddChidren (userFan);
				}
				userFan.ShowRoomFan ();
				if (roomFilePath == Room.FavoriteRoom) {
					UserMiddle.FavoritePageView.PageIndex = 1;
				} else {
					UserMiddle.RoomPageView.PageIndex = 2;
				}
			} else if (fanModule.GearsCount == 3) {
				var user3Fan = new User3Fan (fanModule);
				if (roomFilePath == Room.FavoriteRoom) {
					UserMiddle.FavoritePageView.AddChidren (user3Fan);
				} else {
					UserMiddle.RoomPageView.AddChidren (user3Fan);
				}
				user3Fan.ShowRoomFan ();
				if (roomFilePath == Room.FavoriteRoom) {
					UserMiddle.FavoritePageView.PageIndex = 1;
				} else {
					UserMiddle.RoomPageView.PageIndex = 2;
				}
			}
		}

		/// <summary>
		/// Turning on resends the remembered WindSpeed, raised to 1 if it was 0, so an on command
		/// never carries 0. Turning off sends 0 but leaves WindSpeed alone. For example, with
		/// WindSpeed 3, off sends Switch 0 and the next on sends 3 again.
		/// </summary>
		static void SwitchFan (FanModule fanModule, Button tempSwitch)
		{
			tempSwitch.IsSelected = !tempSwitch.IsSelected;
			if (tempSwitch.IsSelected) {
				if (fanModule.WindSpeed == 0) {
					fanModule.WindSpeed = 1;
				}
				fanModule.Switch = fanModule.WindSpeed;
			} else {
				fanModule.Switch = 0;
			}
			// The payload is the loop number followed by the speed, sent as a SetSingleLight
			// command.
			Control.ControlBytesSend (Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte [] { fanModule.LoopID, fanModule.Switch }, SendCount.Three, null);
		}

		static void ShowDimmingDialog (LightDimming dimming)
		{
			// Loops listed in UserConfig.Instance.UnEnableDimmingLight get no dialog at all.
			if (UserConfig.Instance.UnEnableDimmingLight.Contains (dimming.CommonLoopID))
				return;

			var dialogDimming = new Dialog ();
			var dialogBodyView = new FrameLayout ();
			dialogDimming.AddChidren (dialogBodyView);
			// Releasing on the dialog body closes the dialog, so a tap outside the inner controls
			// dismisses it.
			dialogBodyView.MouseUpEventHandler += (sender, e) => {
				dialogDimming.Close ();
			};

			var dimmingView = new FrameLayout {
				Gravity = Gravity.Center,
				Width = Application.GetRealWidth (500),
				Height = Application.GetRealHeight (240),
				Radius = 5,
				BorderColor = SkinStyle.Current.Transparent,
				BorderWidth = 0,
				BackgroundColor = SkinStyle.Current.DialogColor,
			};
			dialogBodyView.AddChidren (dimmingView);

			var btnTitle = new Button {
				Height = Application.GetRealHeight (90),
				Text = dimming.Name,
				TextAlignment = TextAlignment.Center,
				BackgroundColor = SkinStyle.Current.DialogTitle,
			};
			dimmingView.AddChidren (btnTitle);

			var seekBarView = new FrameLayout {
				Y = btnTitle.Bottom,
				Height = Application.GetRealHeight (150),
			};
			dimmingView.AddChidren (seekBarView);

			var horizontalSeekBar = new HorizontalSeekBar {
				Width = Application.GetRealWidth (380),
				Height = Application.GetRealHeight (80),
				X = Application.GetRealWidth (30),
				Gravity = Gravity.CenterVertical,
			};
			// Tag holds the time the last brightness command was sent. Starting at
			// DateTime.MinValue lets the first drag step pass the 800 ms check.
			horizontalSeekBar.Tag = DateTime.MinValue;
			horizontalSeekBar.ThumbColor = SkinStyle.Current.SelectedColor;
			horizontalSeekBar.Progress = dimming.CurrentBrightness;
			seekBarView.AddChidren (horizontalSeekBar);

			var btnBrightness = new Button {
				Width = Application.GetRealWidth (90),
				Height = Application.GetRealHeight (80),
				X = horizontalSeekBar.Right + Application.GetRealWidth (10),
				Gravity = Gravity.CenterVertical,
				Text = dimming.CurrentBrightness.ToString () + "%",
				TextAlignment = TextAlignment.CenterLeft,
				TextColor = SkinStyle.Current.TextColor,
			};
			seekBarView.AddChidren (btnBrightness);

			// While dragging, every step updates the label, CurrentBrightness and
			// LastOpenBrightness. Levels 0 and 100 are always sent immediately; other levels are
			// sent at most once per 800 ms. For example, steps at 0 ms, 300 ms and 900 ms send,
			// skip and send. The two trailing zeros sit where SwitchDimming places its delay
			// bytes.
			horizontalSeekBar.ProgressChanged += (sender, progress) => {
				btnBrightness.Text = horizontalSeekBar.Progress.ToString () + "%";
				dimming.LastOpenBrightness = dimming.CurrentBrightness = (byte)progress;
				if (progress == 0 || progress == 100) {
					horizontalSeekBar.Tag = DateTime.Now;
					Control.ControlBytesSend (Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte [] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero, null);
					return;
				}
				if ((DateTime.Now - (DateTime)horizontalSeekBar.Tag).TotalMilliseconds < 800)
					return;
				horizontalSeekBar.Tag = DateTime.Now;
				Control.ControlBytesSend (Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte [] { dimming.LoopID, (byte)progress, 0, 0 }, SendCount.Zero, null);
			};
			// Release sends the final progress with SendCount.Three, so a level skipped by the
			// throttle still reaches the device. It also resets Tag, but it does not touch
			// LastOpenBrightness.
			horizontalSeekBar.MouseUpEventHandler += (sender, e) => {
				horizontalSeekBar.Tag = DateTime.Now;
				dimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
				btnBrightness.Text = horizontalSeekBar.Progress.ToString () + "%";
				Control.ControlBytesSend (Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte [] { dimming.LoopID, (byte)horizontalSeekBar.Progress, 0, 0 }, SendCount.Three, null);
				dimming.CurrentBrightness = (byte)horizontalSeekBar.Progress;
			};
			dialogDimming.Show ();
		}

		/// <summary>
		/// The switch forces full on (100) or off (0). The delay for that direction is split into a
		/// high byte (value / 256) and a low byte (value % 256). For example, a 45 s open delay
		/// sends 0 and 45.
		/// </summary>
		static void SwitchDimming (LightDimming dimming, Button tempSwitch)
		{
			tempSwitch.IsSelected = !tempSwitch.IsSelected;
			if (tempSwitch.IsSelected) {
				dimming.CurrentBrightness = 100;
			} else {
				dimming.CurrentBrightness = 0;
			}
			byte delayHigh = 0;
			byte delayLow = 0;
			if (dimming.CurrentBrightness == 0) {
				delayHigh = Convert.ToByte (dimming.CustomDelayTimeClose / 256);
				delayLow = Convert.ToByte (dimming.CustomDelayTimeClose % 256);
			} else {
				delayHigh = Convert.ToByte (dimming.CustomDelayTimeOpen / 256);
				delayLow = Convert.ToByte (dimming.CustomDelayTimeOpen % 256);
			}
			Control.ControlBytesSend (Command.SetSingleLight, dimming.SubnetID, dimming.DeviceID, new byte [] { dimming.LoopID, dimming.CurrentBrightness, delayHigh, delayLow }, SendCount.Three, null);
		}

		/// <summary>
		/// Open and close delays are edited in local bytes that the buttons keep within 0 to 60 s.
		/// Cancel discards them, and only Save writes them back.
		/// </summary>
		static void ShowDelayTimeDialog (LightDimming dimming)
		{
			var dialog = new Dialog ();

			var dialogView = new FrameLayout {
				BackgroundColor = SkinStyle.Current.DialogColor,
				Width = Application.GetRealWidth (480),
				Height = Application.GetRealHeight (520),
				Radius = 5,
				BorderColor = SkinStyle.Current.Transparent,
				BorderWidth = 0,
				Gravity = Gravity.Center,
			};
			dialog.AddChidren (dialogView);

			var btnTitle = new Button {
				Height = Application.GetRealHeight (70),
				TextAlignment = TextAlignment.Center,
				Enable = false,
				TextID = MyInternationalizationString.DelayTime2,
				BackgroundColor = SkinStyle.Current.DialogTitle,
			};
			dialogView.AddChidren (btnTitle);

			var btnDelayTimeOnTitle = new Button {
				Width = Application.GetRealWidth (310),
				Height = Application.GetRealHeight (80),
				X = Application.GetRealWidth (30),
				TextAlignment = TextAlignment.CenterLeft,
				Y = btnTitle.Bottom,
				TextColor = SkinStyle.Current.TextColor,
				TextID = MyInternationalizationString.DelayTimeON,
			};
			dialogView.AddChidren (btnDelayTimeOnTitle);

			var btnDelayTimeOnReduce = new Button {
				Width = Application.GetRealWidth (64),
				Height = Application.GetRealHeight (62),
				X = Application.GetRealWidth (90),
				Y = btnDelayTimeOnTitle.Bottom,
				UnSelectedImagePath = "Light/Light-.png",
				SelectedImagePath = "Light/Light-On.png",
			};
			dialogView.AddChidren (btnDelayTimeOnReduce);

			var btnDelayTimeOnText = new Button {
				Width = Application.GetRealWidth (180),
				Height = Application.GetRealHeight (62),
				X = btnDelayTimeOnReduce.Right,
				Y = btnDelayTimeOnReduce.Y,
				BackgroundColor = SkinStyle.Current.LightDialogTextColor,
				Text = dimming.CustomDelayTimeOpen.ToString () + "s",
				TextSize = 12,
				TextColor = SkinStyle.Current.TextColor,
			};
			dialogView.AddChidren (btnDelayTimeOnText);

			var btnDelayTimeOnAdd = new Button {
				Width = Application.GetRealWidth (64),
				Height = Application.GetRealHeight (62),
				X = btnDelayTimeOnText.Right,
				Y = btnDelayTimeOnReduce.Y,
				UnSelectedImagePath = "Light/Light+.png",
				SelectedImagePath = "Light/Light+On.png",
			};
			dialogView.AddChidren (btnDelayTimeOnAdd);

			// All four buttons share newTime, which holds the time of the latest press.
			// DateTime.MaxValue means no button is held, and releasing any button sets it back to
			// end the repeat loop.
			DateTime newTime = DateTime.MaxValue;
			byte delayTimeOn = dimming.CustomDelayTimeOpen;

			// A press adds one second at once. If the button is held longer than about 1 s, the
			// background loop adds one more roughly every 100 ms until 60 or release. Loop updates
			// reach the label through RunOnMainThread.
			btnDelayTimeOnAdd.MouseDownEventHandler += (sender, e) => {
				btnDelayTimeOnAdd.IsSelected = true;
				// At the limit the handler returns before setting newTime, so no repeat loop
				// starts.
				if (delayTimeOn >= 60)
					return;
				delayTimeOn++;
				btnDelayTimeOnText.Text = delayTimeOn.ToString () + "s";
				newTime = DateTime.Now;
				Task.Run (() => {
					while (newTime != DateTime.MaxValue) {
						Thread.Sleep (100);
						if ((DateTime.Now - newTime).TotalSeconds <= 1)
							continue;
						if (delayTimeOn >= 60)
							break;
						delayTimeOn++;
						Application.RunOnMainThread (() => {
							btnDelayTimeOnText.Text = delayTimeOn.ToString () + "s";
						});
					}
				});
			};
			btnDelayTimeOnAdd.MouseUpEventHandler += (sender, e) => {
				btnDelayTimeOnAdd.IsSelected = false;
				newTime = DateTime.MaxValue;
			};

			// This mirrors the add button, counting down. The zero check comes before each
			// decrement, so the byte never wraps below 0.
			btnDelayTimeOnReduce.MouseDownEventHandler += (sender, e) => {
				btnDelayTimeOnReduce.IsSelected = true;
				if (delayTimeOn == 0)
					return;
				delayTimeOn--;
				btnDelayTimeOnText.Text = delayTimeOn.ToString () + "s";
				newTime = DateTime.Now;
				Task.Run (() => {
					while (newTime != DateTime.MaxValue) {
						Thread.Sleep (100);
						if ((DateTime.Now - newTime).TotalSeconds <= 1)
							continue;
						if (delayTimeOn == 0)
							break;
						delayTimeOn--;
						Application.RunOnMainThread (() => {
							btnDelayTimeOnText.Text = delayTimeOn.ToString () + "s";
						});
					}
				});
			};
			btnDelayTimeOnReduce.MouseUpEventHandler += (sender, e) => {
				btnDelayTimeOnReduce.IsSelected = false;
				newTime = DateTime.MaxValue;
			};

			var btnDelayTimeOffTitle = new Button {
				Width = Application.GetRealWidth (310),
				Height = Application.GetRealHeight (80),
				X = Application.GetRealWidth (30),
				TextAlignment = TextAlignment.CenterLeft,
				Y = btnDelayTimeOnReduce.Bottom,
				TextColor = SkinStyle.Current.TextColor,
				TextID = MyInternationalizationString.DelayTimeOFF,
			};
			dialogView.AddChidren (btnDelayTimeOffTitle);

			var btnDelayTimeOffReduce = new Button {
				Width = Application.GetRealWidth (64),
				Height = Application.GetRealHeight (62),
				X = Application.GetRealWidth (90),
				Y = btnDelayTimeOffTitle.Bottom,
				UnSelectedImagePath = "Light/Light-.png",
				SelectedImagePath = "Light/Light-On.png",
			};
			dialogView.AddChidren (btnDelayTimeOffReduce);

			var btnDelayTimeOffText = new Button {
				Width = Application.GetRealWidth (180),
				Height = Application.GetRealHeight (62),
				X = btnDelayTimeOffReduce.Right,
				Y = btnDelayTimeOffReduce.Y,
				BackgroundColor = SkinStyle.Current.LightDialogTextColor,
				Text = dimming.CustomDelayTimeClose.ToString () + "s",
				TextSize = 12,
				TextColor = SkinStyle.Current.TextColor,
			};
			dialogView.AddChidren (btnDelayTimeOffText);

			var btnDelayTimeOffAdd = new Button {
				Width = Application.GetRealWidth (64),
				Height = Application.GetRealHeight (62),
				X = btnDelayTimeOffText.Right,
				Y = btnDelayTimeOffReduce.Y,
				UnSelectedImagePath = "Light/Light+.png",
				SelectedImagePath = "Light/Light+On.png",
			};
			dialogView.AddChidren (btnDelayTimeOffAdd);

			// The close delay starts from CustomDelayTimeClose and follows the same 0 to 60 limits
			// and hold-to-repeat timing as the open side.
			byte delayTimeOff = dimming.CustomDelayTimeClose;

			btnDelayTimeOffAdd.MouseDownEventHandler += (sender, e) => {
				btnDelayTimeOffAdd.IsSelected = true;
				if (delayTimeOff >= 60)
					return;
				delayTimeOff++;
				btnDelayTimeOffText.Text = delayTimeOff.ToString () + "s";
				newTime = DateTime.Now;
				Task.Run (() => {
					while (newTime != DateTime.MaxValue) {
						Thread.Sleep (100);
						if ((DateTime.Now - newTime).TotalSeconds <= 1)
							continue;
						if (delayTimeOff >= 60)
							break;
						delayTimeOff++;
						Application.RunOnMainThread (() => {
							btnDelayTimeOffText.Text = delayTimeOff.ToString () + "s";
						});
					}
				});
			};
			btnDelayTimeOffAdd.MouseUpEventHandler += (sender, e) => {
				btnDelayTimeOffAdd.IsSelected = false;
				newTime = DateTime.MaxValue;
			};

			btnDelayTimeOffReduce.MouseDownEventHandler += (sender, e) => {
				btnDelayTimeOffReduce.IsSelected = true;
				if (delayTimeOff == 0)
					return;
				delayTimeOff--;
				btnDelayTimeOffText.Text = delayTimeOff.ToString () + "s";
				newTime = DateTime.Now;
				Task.Run (() => {
					while (newTime != DateTime.MaxValue) {
						Thread.Sleep (100);
						if ((DateTime.Now - newTime).TotalSeconds <= 1)
							continue;
						if (delayTimeOff == 0)
							break;
						delayTimeOff--;
						Application.RunOnMainThread (() => {
							btnDelayTimeOffText.Text = delayTimeOff.ToString () + "s";
						});
					}
				});
			};
			btnDelayTimeOffReduce.MouseUpEventHandler += (sender, e) => {
				btnDelayTimeOffReduce.IsSelected = false;
				newTime = DateTime.MaxValue;
			};

			var bottomView = new FrameLayout {
				Y = Application.GetRealHeight (440),
				Height = Application.GetRealHeight (80),
				BackgroundColor = SkinStyle.Current.DialogTitle,
			};
			dialogView.AddChidren (bottomView);

			var btnCancel = new Button {
				Width = Application.GetRealWidth (239),
				TextID = MyInternationalizationString.Cancel,
			};
			bottomView.AddChidren (btnCancel);
			btnCancel.MouseUpEventHandler += (sender, e) => {
				dialog.Close ();
			};

			var btnLine = new Button {
				BackgroundColor = SkinStyle.Current.White20Transparent,
				Width = 1,
				X = btnCancel.Right,
			};
			bottomView.AddChidren (btnLine);

			var btnSave = new Button {
				Width = Application.GetRealWidth (239),
				X = btnLine.Right,
				TextID = MyInternationalizationString.SAVE,
			};
			bottomView.AddChidren (btnSave);
			// Save copies both values into the device and into room.DelayTime under the keys
			// commonLoopID + "Open" and commonLoopID + "Close", replacing existing entries or
			// adding missing ones. The room is saved first, then the device.
			btnSave.MouseUpEventHandler += (sender, e) => {
				string commonLoopID = dimming.CommonLoopID;
				dimming.CustomDelayTimeOpen = delayTimeOn;
				dimming.CustomDelayTimeClose = delayTimeOff;
				if (room.DelayTime.ContainsKey (commonLoopID + "Open")) {
					room.DelayTime [commonLoopID + "Open"] = delayTimeOn;
				} else {
					room.DelayTime.Add (commonLoopID + "Open", delayTimeOn);
				}
				if (room.DelayTime.ContainsKey (commonLoopID + "Close")) {
					room.DelayTime [commonLoopID + "Close"] = delayTimeOff;
				} else {
					room.DelayTime.Add (commonLoopID + "Close", delayTimeOff);
				}
				// The room file name is the type name, an underscore and the room name, for
				// example "Room_Kitchen" for a room named Kitchen.
				room.Save (typeof (Room).Name + "_" + room.Name);
				// The device is saved under its loop number as a string, for example "3" for loop
				// 3.
				FileUtils.SaveEquipmentMessage (dimming, dimming.LoopID.ToString ());
				dialog.Close ();
			};
			dialog.Show ();
		}
	}
}
