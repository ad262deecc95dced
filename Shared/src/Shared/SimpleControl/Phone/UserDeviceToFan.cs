/*
 * Lists every fan module from the named rooms as a row with a switch, lets the user turn all fans
 * on or off, and opens a detail page when a row is tapped. The constructor stores the instance in
 * the static curView, and the back button clears it. The static UpdataStatus uses curView to find
 * and update switch buttons from outside, and it also recounts switched-on fans for the device
 * count. ShowAllRoomCurtain must run after construction to build the page.
 */
using Shared.IO;
using System;
using static Shared.SimpleControl.CommonPage;

namespace Shared.SimpleControl.Phone
{
	public class UserDeviceToFan : FrameLayout
	{
		private VerticalScrolViewLayout bodyScrolView;

		/// <summary>
		/// Holds the page being shown, or null after the back button; UpdataStatus checks it before
		/// touching any view.
		/// </summary>
		static UserDeviceToFan curView;
		public UserDeviceToFan()
		{
			curView = this;
			BackgroundColor = SkinStyle.Current.MainColor;
			UserDeviceToLight.readAllStatus(false);
		}
		public void ShowAllRoomCurtain()
		{
			FrameLayout headView = new FrameLayout();
			headView.Y = Application.GetRealHeight(36);
			headView.Height = Application.GetRealHeight(90);
			this.AddChidren(headView);


			Button headText = new Button();
			headText.TextAlignment = TextAlignment.Center;
			headText.Text = Language.StringByID(R.MyInternationalizationString.Fan);
			headText.TextSize = 19;
			headText.TextColor = SkinStyle.Current.TextColor1;
			headView.AddChidren(headText);

			Button headerLogoButton = new Button();
			headerLogoButton.Width = Application.GetRealWidth(154);
			headerLogoButton.Height = Application.GetRealHeight(90);
			headerLogoButton.X = Application.GetRealWidth(486);
			headerLogoButton.UnSelectedImagePath = MainPage.LogoString;
			headView.AddChidren(headerLogoButton);

			//------------------------------------------------------------------------
			Button headerReturn = new Button();
			headerReturn.Height = Application.GetRealHeight(90);
			headerReturn.Width = Application.GetRealWidth(85);
			headerReturn.UnSelectedImagePath = "Item/Back.png";
			headerReturn.SelectedImagePath = "Item/BackSelected.png";
			headView.AddChidren(headerReturn);
			headerReturn.MouseUpEventHandler += delegate
			{
				PageLayout pageLayout = this.Parent as PageLayout;
				pageLayout.PageIndex--;
				// Clearing the static reference stops UpdataStatus from updating a page that has
				// been left.
				curView = null;
			};
			FrameLayout schedulingView = new FrameLayout();
			schedulingView.Height = Application.GetRealHeight(110);
            schedulingView.BackgroundColor = SkinStyle.Current.TitileView;

            schedulingView.Y = headView.Bottom;
			this.AddChidren(schedulingView);

			Button btnAllON = new Button();
			btnAllON.Width = Application.GetRealWidth(320);
			btnAllON.TextSize = 16;
			btnAllON.TextID = R.MyInternationalizationString.ALLON;
			btnAllON.TextColor = SkinStyle.Current.TextColor1;
			schedulingView.AddChidren(btnAllON);
			Button btnAllOff = new Button();
			btnAllOff.Width = Application.GetRealWidth(320);
			btnAllOff.X = btnAllON.Right;
			btnAllOff.TextSize = 16;
			btnAllOff.TextID = R.MyInternationalizationString.ALLOFF;
			btnAllOff.TextColor = SkinStyle.Current.TextColor1;

			Button buttonLoop = new Button();
			buttonLoop.Width = 1;
			buttonLoop.BackgroundColor = SkinStyle.Current.White20Transparent;
			buttonLoop.X = btnAllON.Right;
			schedulingView.AddChidren(buttonLoop);

			btnAllON.MouseUpEventHandler += delegate 
			{
				btnAllON.TextColor = SkinStyle.Current.SelectedColor;
				btnAllOff.TextColor = SkinStyle.Current.TextColor1;
				var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.SureOpenAllFan), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
				alert.Show();
				alert.ResultEventHandler += delegate (Alert sender2, bool e2) {
					if (e2)
					{
						ControlAllFan(true);
					}
				};
			};
			schedulingView.AddChidren(btnAllOff);
			btnAllOff.MouseUpEventHandler += delegate 
			{
				btnAllON.TextColor = SkinStyle.Current.TextColor1;
				btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
				var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.SureCloseAllFan), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
				alert.Show();
				alert.ResultEventHandler += delegate (Alert sender2, bool e2) {
					if (e2)
					{
						ControlAllFan(false);
					}
				};
			};
			bodyScrolView = new VerticalScrolViewLayout();
			bodyScrolView.Width = LayoutParams.MatchParent;
			// The body fills the rest of the design height: 126 for the header (36 offset plus 90
			// height) and 110 for the all on/off bar.
			bodyScrolView.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 110);
			bodyScrolView.Y = schedulingView.Bottom;
			bodyScrolView.BackgroundColor = SkinStyle.Current.ViewColor;
			this.AddChidren(bodyScrolView);
			//--------------------------------------


			int count = 0;
			foreach (var room in Room.Lists)
			{
				if (!String.IsNullOrEmpty(room.Name))
				{

					foreach (var device in room.DeviceList)
					{
						if (device.Type == DeviceType.FanModule)
						{
							count++;

							FanModule fanModule = device as FanModule;
							// A tap on the row or its name opens the detail page. A module with 8
							// gears gets UserFan, any other gear count gets User3Fan, and the
							// device pager moves to page 2.
							EventHandler<MouseEventArgs> jumpPage = delegate (Object button, MouseEventArgs mouseEventArgs)
							{
								if (fanModule.GearsCount == 8)
								{
									UserFan userFan = new UserFan(fanModule);
									UserMiddle.DevicePageView.AddChidren(userFan);
									userFan.ShowRoomFan();
									UserMiddle.DevicePageView.PageIndex = 2;
								}
								else 
								{
									User3Fan userFan = new User3Fan(fanModule);
									UserMiddle.DevicePageView.AddChidren(userFan);
									userFan.ShowRoomFan();
									UserMiddle.DevicePageView.PageIndex = 2;
								}
							};

							FrameLayout container = new FrameLayout();
							container.Height = Application.GetRealHeight(130);
							// The container and the switch both carry CommonLoopID as Tag.
							// UpdataStatus matches updataFlag only against the Tags of Button
							// children, so the switch is what it updates.
							container.Tag = fanModule.CommonLoopID;
							bodyScrolView.AddChidren(container);
							container.MouseUpEventHandler += jumpPage;

							Button lineTop = new Button();
							lineTop.Y = Application.GetRealHeight(127);
							lineTop.Height = Application.GetRealHeight(3);
							lineTop.BackgroundColor = SkinStyle.Current.MainColor;
							lineTop.SelectedBackgroundColor = SkinStyle.Current.MainColor;
							container.AddChidren(lineTop);

							Button button_name = new Button();
							button_name.X = Application.GetRealWidth(30);
							button_name.TextAlignment = TextAlignment.Left;
							button_name.Text = room.Name + "-" + fanModule.Name;
							button_name.TextColor = SkinStyle.Current.TextColor1;
							container.AddChidren(button_name);
							button_name.MouseUpEventHandler += jumpPage;


							Button tempSiwtch = new Button();
							tempSiwtch.Width = Application.GetMinRealAverage(90);
							tempSiwtch.Height = Application.GetMinRealAverage(53);
							tempSiwtch.X = Application.GetRealWidth(530);
							tempSiwtch.Gravity = Gravity.CenterVertical;
							tempSiwtch.UnSelectedImagePath = "Item/SwitchClose.png";
							tempSiwtch.SelectedImagePath = "Item/SwitchOpen.png";
							// Any Switch value above 0 shows the switch as on.
							tempSiwtch.IsSelected = fanModule.Switch > 0 ? true : false;
							tempSiwtch.Tag = fanModule.CommonLoopID;
							container.AddChidren(tempSiwtch);
							tempSiwtch.MouseUpEventHandler += delegate(Object sender3, MouseEventArgs e3) 
							{
								// Turning on sends the stored wind speed, raising 0 to 1 first;
								// turning off sends 0. Example: WindSpeed 3 sets Switch to 3 and
								// sends LoopID, 3, while WindSpeed 0 becomes 1 and sends LoopID,
								// 1.
								tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
								if (tempSiwtch.IsSelected)
								{
									if (fanModule.WindSpeed == 0)
									{
										fanModule.WindSpeed = 1;
									}
									fanModule.Switch = fanModule.WindSpeed;
								}
								else
								{
									fanModule.Switch = 0;
								}

								Control.ControlBytesSend(Command.SetSingleLight, fanModule.SubnetID, fanModule.DeviceID, new byte[] { fanModule.LoopID, fanModule.Switch }, SendCount.Three);

							};

							Button lineBottom = new Button();
							lineBottom.Y = Application.GetRealHeight(127);
							lineBottom.Height = Application.GetRealHeight(3);
							lineBottom.BackgroundColor = SkinStyle.Current.MainColor;
							container.AddChidren(lineBottom);
						}

					}
				}
			}
		}
		/// <summary>
		/// Both steps are posted with RunOnMainThread, so the caller's thread does no UI work.
		/// updataFlag is compared with each switch's Tag text; a windSpeed of 0 shows the switch
		/// off, and any other value shows it on.
		/// </summary>
		public static void UpdataStatus(string updataFlag, byte windSpeed)
		{
			//更新开关设备个数
			Application.RunOnMainThread(delegate
			{
				// Counts the named rooms' fans whose Switch is non-zero, reading the module
				// objects rather than the page, so this runs even when no page is shown.
				int count = 0;
				foreach (var room in Room.Lists)
				{
					if (!String.IsNullOrEmpty(room.Name))
					{
						
						foreach (var device in room.DeviceList)
						{
							if(device.Type == DeviceType.FanModule)
							{
								if ((device as FanModule).Switch != 0)
								{
									count++;
								}
							}
						}
					}
				}
				UserDeviceView.UpdataDeviceCountNumber(count, R.MyInternationalizationString.Fan);
			});
			Application.RunOnMainThread(delegate {
				// Skips the update when no page is shown or while the list is still scrolling by
				// momentum; a skipped update is not retried here.
				if (curView == null || curView.bodyScrolView.Decelerating)
				{
					return;
				}
				for (int i = 0; i < curView.bodyScrolView.ChildrenCount; i++)
				{
					// Walks only FrameLayout rows and their Button children, matching Tag text to
					// updataFlag. For example, a windSpeed of 2 selects the matching switch and a
					// windSpeed of 0 clears it.
					if (curView.bodyScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
					{
						FrameLayout frameLayout = (FrameLayout)curView.bodyScrolView.GetChildren(i);
						for (int j = 0; j < frameLayout.ChildrenCount; j++)
						{
							if (frameLayout.GetChildren(j).GetType() == typeof(Button))
							{
								Button button = (Button)frameLayout.GetChildren(j);
								var v = button.Tag;
								if (v != null)
								{
									if (v.ToString() == updataFlag)
									{
										if (windSpeed == 0)
										{
											button.IsSelected = false;
										}
										else
										{
											button.IsSelected = true;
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
		/// 控制所有风扇
		/// </summary>
		void ControlAllFan(bool open)
		{
			foreach (var room in Room.Lists)
			{
				if (room != null && !String.IsNullOrEmpty(room.Name))
				{
					foreach (var device in room.DeviceList)
					{
						if (device.Type == DeviceType.FanModule)
						{
							// Opening raises a stored wind speed of 0 to 1 and sends the stored
							// speed; closing sends 0. Neither path changes the modules' Switch
							// values or the switch buttons here.
							if (open)
							{
								if ((device as FanModule).WindSpeed == 0) {
									(device as FanModule).WindSpeed = 1;
								}
								Control.ControlBytesSend(Command.SetSingleLight, device.SubnetID, device.DeviceID, new byte[] { device.LoopID, (device as FanModule).WindSpeed }, SendCount.Three);
							}
							else
							{
								Control.ControlBytesSend(Command.SetSingleLight, device.SubnetID, device.DeviceID, new byte[] { device.LoopID, 0 }, SendCount.Three);
							}
						}
					}
				}
			}
		}
	}
}
