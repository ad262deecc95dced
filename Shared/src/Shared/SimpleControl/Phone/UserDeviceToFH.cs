/*
 * Shows a page that lists every floor-heating device in each named room and keeps it in step with
 * device status. Each row has an on/off switch and a temperature readout, and the page has all-on
 * and all-off controls. The constructor builds the layout and starts a background thread that
 * queries devices whose status is stale. The static Update methods take device data, switch to the
 * main thread, find the row whose Tag matches, and then update its "Switch" or "Temperature"
 * button. The static curView ties those calls to the page on screen and is cleared on back; switch
 * clicks and all-on/all-off send commands on thread-pool tasks, with the command chosen by device
 * type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
	public class UserDeviceToFH : FrameLayout
	{

		/// <summary>
		/// The page the static update methods write to. Each constructor call overwrites it, so the
		/// most recently built page wins, and it is null before any page is built or after back is
		/// pressed.
		/// </summary>
		private static UserDeviceToFH curView = null;
		public UserDeviceToFH()
		{
			curView = this;
			this.BackgroundColor = SkinStyle.Current.MainColor;
			showAllRoomFH();
			// With the default isRead of false, only devices whose LastUpdateTime is at least
			// Common.Time minutes old are queried.
			readAllStatus();
		}
		private VerticalScrolViewLayout bodyScrolView;
		/// <summary>
		/// The single status-reading thread: readAllStatus replaces it, and the thread clears it
		/// when it ends.
		/// </summary>
		private static Thread thread;
		/// <summary>
		/// Refreshes the count of devices that are on before the UI work, then on the main thread
		/// selects the matching row's Switch button for any nonzero power (for example 2 shows as
		/// on). It does nothing to rows when no page is open.
		/// </summary>
		public static void UpdatePower(String updataFalg, Byte power)
		{
			UpdateFoolHeatLightCount();
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;
				for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
				{
					if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
					{
						FrameLayout frameLayout = (FrameLayout)curView.bodyScrolView.GetChildren(i);
						if (frameLayout.Tag.ToString() == updataFalg)
						{
							for (int j = 0; j < frameLayout.ChildrenCount; j++)
							{
								if (frameLayout.GetChildren(j).GetType() == typeof(Button))
								{
									Button btn = (Button)frameLayout.GetChildren(j);
									if (btn.Tag != null && btn.Tag.ToString() == "Switch")
									{
										if (power == 0)
											btn.IsSelected = false;
										else
											btn.IsSelected = true;
									}
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Uses the same row lookup as UpdatePower but only rewrites the Temperature text, so 24
		/// becomes "24°". It does not refresh the count of devices that are on.
		/// </summary>
		public static void UpdateWorkingTemp(String updataFalg, Byte workingTemp)
		{
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;
				for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
				{
					if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
					{
						FrameLayout frameLayout = (FrameLayout)curView.bodyScrolView.GetChildren(i);
						if (frameLayout.Tag.ToString() == updataFalg)
						{
							for (int j = 0; j < frameLayout.ChildrenCount; j++)
							{
								if (frameLayout.GetChildren(j).GetType() == typeof(Button))
								{
									Button btn = (Button)frameLayout.GetChildren(j);
									if (btn.Tag != null && btn.Tag.ToString() == "Temperature")
										btn.Text = workingTemp + "°";
								}
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Combines both updates. CommonLoopID is the row key, and Status and WorkingTemperature
		/// are read through an as-cast to FoolHeat.
		/// </summary>
		public static void UpdateStatus(Common updataFH)
		{
			UpdateFoolHeatLightCount();
			Application.RunOnMainThread(() =>
			{
				if (curView == null)
					return;
				for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
				{
					if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
					{
						FrameLayout frameLayout = (FrameLayout)curView.bodyScrolView.GetChildren(i);
						if (frameLayout.Tag.ToString() == updataFH.CommonLoopID)
						{
							for (int j = 0; j < frameLayout.ChildrenCount; j++)
							{
								if (frameLayout.GetChildren(j).GetType() == typeof(Button))
								{
									Button btn = (Button)frameLayout.GetChildren(j);
									if (btn.Tag != null)
									{
										if (btn.Tag.ToString() == "Switch")
										{
											// Status 0 clears the switch and any other value sets
											// it.
											if ((updataFH as FoolHeat).Status == 0)
												btn.IsSelected = false;
											else
												btn.IsSelected = true;
										}
										else if (btn.Tag.ToString() == "Temperature")
										{
											btn.Text = (updataFH as FoolHeat).WorkingTemperature + "°";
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
		/// Counts devices of the three floor-heating types in named rooms whose Status is exactly
		/// 1, then passes that count with the FoolHeat string ID to UserDeviceView. Any exception
		/// is swallowed, so no count is sent for that call.
		/// </summary>
		public static void UpdateFoolHeatLightCount()
		{
			try
			{
				int count = 0;
				foreach (var item in Room.Lists)
				{
					if (string.IsNullOrEmpty(item.Name)) continue;
					foreach (var item2 in item.DeviceList)
					{
						if (item2.Type == DeviceType.FoolHeat || item2.Type == DeviceType.FoolHeatPanel || item2.Type == DeviceType.JMFoolHeat)
							if ((item2 as FoolHeat).Status == 1) count++;
					}
				}
				UserDeviceView.UpdataDeviceCountNumber(count, Shared.SimpleControl.R.MyInternationalizationString.FoolHeat);
			}
			catch { }
		}

		/// <summary>
		/// Lays the page out top to bottom: a 36-unit offset, a 90-unit title bar, a 110-unit
		/// all-on/all-off bar, then a scroll view with one 130-unit row per device.
		/// </summary>
		public void showAllRoomFH()
		{
			FrameLayout titileView = new FrameLayout();
			titileView.Y = Application.GetRealHeight(36);
			titileView.Height = Application.GetRealHeight(90);
			titileView.BackgroundColor = SkinStyle.Current.MainColor;
			this.AddChidren(titileView);

			Button title = new Button();
			title.TextAlignment = TextAlignment.Center;
			title.Text = Language.StringByID(R.MyInternationalizationString.FoolHeat);
			title.TextSize = 19;
			title.TextColor = SkinStyle.Current.TextColor1;
			titileView.AddChidren(title);

			Button logo = new Button();
			logo.Width = Application.GetRealWidth(154);
			logo.Height = Application.GetRealHeight(90);
			logo.X = Application.GetRealWidth(486);
			logo.UnSelectedImagePath = MainPage.LogoString;
			titileView.AddChidren(logo);

			Button back = new Button();
			back.Height = Application.GetRealHeight(90);
			back.Width = Application.GetRealWidth(85);
			back.UnSelectedImagePath = "Item/Back.png";
			back.SelectedImagePath = "Item/BackSelected.png";
			titileView.AddChidren(back);


			back.MouseUpEventHandler += (sender, e) =>
			{
				// Steps the parent PageLayout back one page. Clearing curView then makes later
				// Update calls return before touching this page.
				PageLayout pageLayout = (PageLayout)this.Parent;
				pageLayout.PageIndex -= 1;
				try
				{
					curView = null;
				}
				catch
				{
					base.RemoveFromParent();
				}
			};
			FrameLayout allSwitchView = new FrameLayout();
			allSwitchView.Height = Application.GetRealHeight(110);
			allSwitchView.BackgroundColor = SkinStyle.Current.TitileView;
			allSwitchView.Y = titileView.Bottom;
			this.AddChidren(allSwitchView);

			Button btnAllON = new Button();
			btnAllON.Width = Application.GetRealWidth(320);
			btnAllON.TextSize = 16;
			btnAllON.TextID = R.MyInternationalizationString.ALLON;
			btnAllON.TextColor = SkinStyle.Current.TextColor1;
			allSwitchView.AddChidren(btnAllON);

			Button btnAllOff = new Button();
			btnAllOff.Width = Application.GetRealWidth(320);
			// The two 320-wide buttons split the bar. The Off button is placed now but added to
			// the bar after the divider and the On handler.
			btnAllOff.X = btnAllON.Right;
			btnAllOff.TextSize = 16;
			btnAllOff.TextID = R.MyInternationalizationString.ALLOFF;
			btnAllOff.TextColor = SkinStyle.Current.TextColor1;

			Button vline1 = new Button();
			vline1.Width = 1;
			vline1.Height = Application.GetRealHeight(110) - 1;
			vline1.BackgroundColor = SkinStyle.Current.White20Transparent;
			vline1.X = btnAllON.Right;
			vline1.Y = 1;
			allSwitchView.AddChidren(vline1);

			// Highlights the chosen button at once, but sends the command only when the
			// confirmation alert reports true. The "{0}" placeholder in the prompt is replaced
			// with the floor-heat name.
			btnAllON.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
			{
				btnAllON.TextColor = SkinStyle.Current.SelectedColor;
				btnAllOff.TextColor = SkinStyle.Current.TextColor1;
				String msTip = Language.StringByID(R.MyInternationalizationString.TurnOnAll);
				msTip = msTip.Replace("{0}", Language.StringByID(R.MyInternationalizationString.FoolHeat));
				Alert view = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), msTip, Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
				view.Show();
				view.ResultEventHandler += (sender2, e2) =>
				{
					if (e2)
						this.controlAllFH(1);
				};
			};

			allSwitchView.AddChidren(btnAllOff);
			btnAllOff.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
			{
				btnAllON.TextColor = SkinStyle.Current.TextColor1;
				btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
				String msTip = Language.StringByID(R.MyInternationalizationString.TurnOffAll);
				msTip = msTip.Replace("{0}", Language.StringByID(R.MyInternationalizationString.FoolHeat));
				Alert view = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), msTip, Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
				view.Show();
				view.ResultEventHandler += (sender2, e2) =>
				{
					if (e2)
						this.controlAllFH(0);
				};
			};

			bodyScrolView = new VerticalScrolViewLayout();
			bodyScrolView.Width = LayoutParams.MatchParent;
			// Gives the scroll view whatever design height is left below the 36 + 90 + 110 units
			// used above it.
			bodyScrolView.Height = Application.GetRealHeight(Application.DesignHeight - (36 + 90 + 110));
			bodyScrolView.Y = allSwitchView.Bottom;
			bodyScrolView.BackgroundColor = SkinStyle.Current.ViewColor;
			this.AddChidren(bodyScrolView);

			foreach (Room room in Room.Lists)
			{
				if (string.IsNullOrEmpty(room.Name)) continue;
				// The same three-type filter picks floor-heating devices in every method here.
				List<Common> FoolHeatArray = room.DeviceList.FindAll((Common obj) => { return obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat; });
				foreach (Common FH in FoolHeatArray)
				{
					Boolean isJMFoolHeat = FH.Type == DeviceType.JMFoolHeat;
					FoolHeat roomFH = FH as FoolHeat;
					FrameLayout FHView = new FrameLayout();
					FHView.Height = Application.GetRealHeight(130);
					// The row Tag is the key that the Update methods compare against.
					FHView.Tag = roomFH.CommonLoopID;
					bodyScrolView.AddChidren(FHView);

					Button nameBtn = new Button();
					nameBtn.X = Application.GetRealWidth(20);
					nameBtn.Width = Application.GetRealWidth(400);
					nameBtn.TextAlignment = TextAlignment.Left;
					nameBtn.Text = room.Name + "-" + roomFH.Name;
					nameBtn.TextColor = SkinStyle.Current.TextColor1;
					FHView.AddChidren(nameBtn);
					// Opens the detail page at index 2 of UserMiddle.DevicePageView. JMFoolHeat
					// rows ignore the tap.
					nameBtn.MouseUpEventHandler += (sender, e) =>
					{
						if (isJMFoolHeat)
							return;
						UserFHPage userFH = new UserFHPage(roomFH, room);
						UserMiddle.DevicePageView.AddChidren(userFH);
						userFH.ShowRoomFH();
						UserMiddle.DevicePageView.PageIndex = 2;
					};

					Button tempBtn = new Button();
					tempBtn.Width = Application.GetRealWidth(310);
					tempBtn.Height = Application.GetRealHeight(200);
					tempBtn.X = Application.GetRealWidth(280);
					tempBtn.Gravity = Gravity.TopCenter;
					tempBtn.Text = roomFH.WorkingTemperature + "°";
					tempBtn.TextSize = 28;
					tempBtn.TextAlignment = TextAlignment.Center;
					tempBtn.Tag = "Temperature";
					tempBtn.Enable = false;
					FHView.AddChidren(tempBtn);
					// JMFoolHeat rows have no temperature readout.
					if (isJMFoolHeat)
						tempBtn.Visible = false;

					Button tempSiwtch = new Button();
					tempSiwtch.Width = Application.GetMinRealAverage(90);
					tempSiwtch.Height = Application.GetMinRealAverage(53);
					tempSiwtch.X = Application.GetRealWidth(530);
					tempSiwtch.Gravity = Gravity.TopCenter;
					tempSiwtch.UnSelectedImagePath = "Item/SwitchClose.png";
					tempSiwtch.SelectedImagePath = "Item/SwitchOpen.png";
					tempSiwtch.Tag = "Switch";
					FHView.AddChidren(tempSiwtch);

					if (roomFH.Status == 1)
						tempSiwtch.IsSelected = true;
					else
						tempSiwtch.IsSelected = false;

					// Runs while curView already points at this page, so it re-posts the same
					// status on the main thread and refreshes the count.
					UpdateStatus(roomFH);
					// The switch flips and Status is stored before anything is sent. Panels get
					// bytes {20, status, loop} sent three times. The other two types use
					// Serverx_FH_CMD, and its return value replaces roomFH for this row's later
					// clicks and its name-button page, because both closures capture that
					// variable.
					tempSiwtch.MouseUpEventHandler += (sender, e) =>
					{
						tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
						roomFH.Status = tempSiwtch.IsSelected ? (Byte)1 : (Byte)0;
						Task.Run(() =>
						{
							if (roomFH.Type == DeviceType.FoolHeatPanel)
								Control.ControlBytesSend(Command.InstructionPanelKey, roomFH.SubnetID, roomFH.DeviceID, new byte[] { 20, roomFH.Status, roomFH.LoopID }, SendCount.Three, null);
							else if (roomFH.Type == DeviceType.FoolHeat)
							{
								roomFH = roomFH.Serverx_FH_CMD(FoolHeat.CommandType.Switch, null);
							}
							else if (roomFH.Type == DeviceType.JMFoolHeat)
							{
								roomFH = roomFH.Serverx_FH_CMD();
							}
						});

					};

					// Shows Status values above 1 as on, which the check for exactly 1 above left
					// off.
					if (roomFH.Status > 0)
						tempSiwtch.IsSelected = true;

					Button hline = new Button();
					// The separator fills the last 3 units of the 130-unit row.
					hline.Y = Application.GetRealHeight(127);
					hline.Height = Application.GetRealHeight(3);
					hline.BackgroundColor = SkinStyle.Current.MainColor;
					hline.SelectedBackgroundColor = SkinStyle.Current.MainColor;
					FHView.AddChidren(hline);
				}
			}
		}

		/// <summary>
		/// On one thread-pool task, sets Status to b for every floor-heating device in named rooms,
		/// one device after another, and sends the same per-type command as a row switch. It does
		/// not change the switch buttons itself.
		/// </summary>
		private void controlAllFH(byte b)
		{
			Task.Run(() =>
			{
				foreach (Room room in Room.Lists)
				{
					if (room == null)
						continue;
					if (string.IsNullOrEmpty(room.Name)) continue;
					List<Common> FoolHeatArray = room.DeviceList.FindAll((Common obj) => { return obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat; });
					foreach (Common device in FoolHeatArray)
					{
						FoolHeat FH = device as FoolHeat;
						FH.Status = b;
						if (FH.Type == DeviceType.FoolHeatPanel)
							Control.ControlBytesSend(Command.InstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 20, FH.Status, FH.LoopID }, SendCount.Three, null);
						else if (FH.Type == DeviceType.FoolHeat)
						{
							FH = FH.Serverx_FH_CMD(FoolHeat.CommandType.Switch, null);
						}
						else if (FH.Type == DeviceType.JMFoolHeat)
						{
							FH = FH.Serverx_FH_CMD();
						}
					}
				}
			});
		}

		/// <summary>
		/// 读所有地暖的状态
		/// </summary>
		public static void readAllStatus(bool isRead = false)
		{
			// Setting LastUpdateTime to DateTime.MinValue makes every device count as stale, so
			// all of them are read.
			if (isRead)
			{
				foreach (Room room in Room.Lists)
				{
					if (room == null)
						continue;
					List<Common> FoolHeatArray = room.DeviceList.FindAll((Common obj) => { return obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat; });
					foreach (Common f in FoolHeatArray)
					{
						f.LastUpdateTime = DateTime.MinValue;
					}
				}
			}
			// Stops the previous reader before starting a new one. On runtimes that throw
			// PlatformNotSupportedException from Abort, the exception is swallowed and the old
			// thread can keep running alongside the new one.
			if (thread != null)
				try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
			thread = new Thread(new ThreadStart(
				() =>
				{
					try
					{
						List<String> types = new List<string>();
						foreach (Room room in Room.Lists)
						{
							// A device is due once LastUpdateTime plus Common.Time minutes has
							// passed. With a value of 5 and a last update at 10:00, it is read
							// from 10:05 on. Unlike the list, rooms without names are included
							// here.
							List<Common> FoolHeatArray = room.DeviceList.FindAll((obj) => { return obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && (obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat); });
							foreach (Common device in FoolHeatArray)
							{
								// Entries that share type, subnet, device and loop are queried
								// only once per pass.
								String deviceinfo = device.Type + "_" + device.SubnetID + "_" + device.DeviceID + "_" + device.LoopID;
								if (!types.Contains(deviceinfo))
								{
									types.Add(deviceinfo);
									FoolHeat FH = device as FoolHeat;
									// Pauses 500 ms before each device's queries, so a pass over n
									// devices takes at least n × 0.5 s.
									Thread.Sleep(500);
									if (FH.Type == DeviceType.FoolHeatPanel)
									{
										// Seven panel-key reads, each carrying the loop ID in both
										// trailing bytes.
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 20, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 21, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 24, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 25, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 26, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 27, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										Control.ControlBytesSend(Command.ReadInstructionPanelKey, FH.SubnetID, FH.DeviceID, new byte[] { 28, FH.LoopID, FH.LoopID }, SendCount.Three, null);
										// Requests the panel temperature twice with
										// SendCount.Zero.
										Control.ControlBytesSend(Command.ReadPanleTemp, FH.SubnetID, FH.DeviceID, new byte[] { FH.LoopID }, SendCount.Zero, null);
										Control.ControlBytesSend(Command.ReadPanleTemp, FH.SubnetID, FH.DeviceID, new byte[] { FH.LoopID }, SendCount.Zero, null);
										// Sends the loop as LoopID - 1, so loop 1 is sent as 0.
										// Loop 0 wraps to 255 through the unchecked byte cast.
										Control.ControlBytesSend(Command.Read_Floor_Heat_State, FH.SubnetID, FH.DeviceID, new byte[] { (byte)(FH.LoopID - 1) }, SendCount.Three, null);
									}
									else if (FH.Type == DeviceType.FoolHeat || FH.Type == DeviceType.JMFoolHeat)
									{
										// Both FoolHeat and JMFoolHeat are read with the Read
										// command type.
										FH.Serverx_FH_CMD(FoolHeat.CommandType.Read, null);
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
						// Clears the static field only if it still points at this thread, so a
						// newer thread started by a later call keeps its reference.
						Interlocked.CompareExchange(ref thread, null, Thread.CurrentThread);
					}
				}));

			thread.Start();
		}
	}


}
