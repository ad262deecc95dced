/*
 * Shows one relay-driven door lock as a page with a close button and an open button, each with a
 * caption, and keeps their selection in step with the lock's state. showmLightDoorLocksRoom builds
 * the header, calls AddLightDoorLock to build the buttons, then calls ReadDoorLockStatus, which
 * queries the lock's status address on a worker thread and applies the reply on the main thread.
 * Taps select a button at once and send a command to the device's control address. The static
 * UpdateStatus passes incoming reports to the page held in curView. The constructor must run
 * before showmLightDoorLocksRoom, and curView stays set until the back button clears it.
 */
using System;
using System.Threading.Tasks;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
	public class DoorLockRelayPage : FrameLayout
	{
		/// <summary>
		/// The page that UpdateStatus forwards reports to; the constructor sets it and the back
		/// button clears it, so reports that arrive while no page is open are dropped.
		/// </summary>
		public static DoorLockRelayPage curView;
		LightDoorLock mLightDoorLock;
		Button btnClose;
		Button btnOpen;

		Button btnCloseText;
		Button btnOpenText;

		Button btnTitle;
		public DoorLockRelayPage(LightDoorLock mLightDoorLock)
		{
			this.mLightDoorLock = mLightDoorLock;

			this.BackgroundColor = SkinStyle.Current.MainColor;

			curView = this;
		}
            /// <summary>
            /// Callable from any thread because the work is posted to the main thread. A report is
            /// ignored unless its subnet, device and loop match the lock's read-status address. A
            /// match is stored in CurrentStatus even before the buttons exist, but the buttons are
            /// redrawn only once AddLightDoorLock has created them.
            /// </summary>
            public static void UpdateStatus(byte subnetID, byte deviceID, byte loopID, byte status)
            {
                Application.RunOnMainThread(() =>
                {
                    if (curView == null)
                        return;

                    if (curView.mLightDoorLock.ReadStatusSubnetID != subnetID ||
                        curView.mLightDoorLock.ReadStatusDeviceID != deviceID ||
                        curView.mLightDoorLock.ReadStatusLoopID != loopID)
                        return;

                    curView.mLightDoorLock.CurrentStatus = status;
                    if (curView.btnOpen != null && curView.btnClose != null)
                        curView.RefreshButtonStatus();
                });
            }



		public void showmLightDoorLocksRoom()
		{

			FrameLayout topView = new FrameLayout
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(640),
			};
			AddChidren(topView);

			btnTitle = new Button
			{
				TextAlignment = TextAlignment.Center,
				Text = mLightDoorLock.Name,
				TextColor = SkinStyle.Current.TextColor1,
				TextSize = (float)(19),
			};
			topView.AddChidren(btnTitle);

			//log
			Button btnLogo = new Button
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				UnSelectedImagePath = MainPage.LogoString,
			};
			topView.AddChidren(btnLogo);
			//back
			Button btnBack = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			topView.AddChidren(btnBack);

			btnBack.MouseUpEventHandler += (sender, e) =>
			{
				// Going back assumes the parent is a PageLayout; clearing curView stops
				// UpdateStatus from touching this page afterwards.
				PageLayout mpageLayout = Parent as PageLayout;
				mpageLayout.PageIndex -= 1;
                    curView = null;
			};


			// The status read must come after the buttons are built, because its reply calls
			// RefreshButtonStatus, which dereferences btnOpen and btnClose.
			AddLightDoorLock(mLightDoorLock, topView);
			ReadDoorLockStatus();
            }


		/// <summary>
		/// mmLightDoorLock supplies only the loop number in the two commands, while every other
		/// field comes from the mLightDoorLock field; the single call in this page passes that same
		/// object for both.
		/// </summary>
		void AddLightDoorLock(LightDoorLock mmLightDoorLock, FrameLayout topView)
		{
			btnTitle.Text = mLightDoorLock.Name;//切换设备
			//显示最底下的背景

			FrameLayout bottomBackground = new FrameLayout
			{
				Height = Application.GetRealHeight(1009),
				Width = Application.GetRealWidth(640),
				Y = topView.Bottom,
				BackgroundColor = SkinStyle.Current.SysPanleDevicesBox
			};
			AddChidren(bottomBackground);

			//显示关闭界面和打开界面时，单独用个线做区分
			FrameLayout viewLine = new FrameLayout
			{
				Y = Application.GetRealHeight(358 + 147),
				Height = Application.GetRealHeight(2),
				BackgroundColor = SkinStyle.Current.UserMenuItemButton
			};
			bottomBackground.AddChidren(viewLine);

			btnClose = new Button
			{
				Width = Application.GetMinRealAverage(132),
				Height = Application.GetMinRealAverage(176),
				X = Application.GetRealWidth(258),
				Y = Application.GetRealHeight(137),
				UnSelectedImagePath = "DoorLockPic/door_lock_relay_close.png",
				SelectedImagePath = "DoorLockPic/door_lock_relay_close_select.png"
			};
			bottomBackground.AddChidren(btnClose);

			btnCloseText = new Button
			{
				Width = Application.GetMinRealAverage(440),
				Height = Application.GetMinRealAverage(34),
				X = Application.GetRealWidth(100),
				Y = btnClose.Bottom + Application.GetRealHeight(22),
				TextSize = 18,
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				TextID = MyInternationalizationString.DoorlockClosed
			};
			bottomBackground.AddChidren(btnCloseText);


			btnOpen = new Button
			{
				Width = Application.GetMinRealAverage(182),
				Height = Application.GetMinRealAverage(176),
				X = Application.GetRealWidth(258),
				Y = Application.GetRealHeight(634),
				UnSelectedImagePath = "DoorLockPic/door_lock_relay_open.png",
				SelectedImagePath = "DoorLockPic/door_lock_relay_open_select.png"
			};

			bottomBackground.AddChidren(btnOpen);

			btnOpenText = new Button
			{
				Width = Application.GetMinRealAverage(440),
				Height = Application.GetMinRealAverage(34),
				X = Application.GetRealWidth(100),
				Y = btnOpen.Bottom + Application.GetRealHeight(22),
				TextSize = 18,
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				TextID = MyInternationalizationString.DoorlockOpen
			};
			bottomBackground.AddChidren(btnOpenText);


			// The button is selected before the command goes out, so the screen shows the request
			// at once; a later status read or report can set it back. The close payload is the
			// loop number followed by 2, passed with SendCount.Three.
			EventHandler<MouseEventArgs> closeclickEventHandler = (object sender, MouseEventArgs e) =>
			{
				SetButtonIsOpenStatus(false);
				//发送关闭
				Control.ControlBytesSend(Command.UpdataCurtainModelStutas, mLightDoorLock.SubnetID, mLightDoorLock.DeviceID,
					new byte[] { mmLightDoorLock.LoopID, 2 }, SendCount.Three, null);
			};

			// Works the same as closing, but the second payload byte is 1; the image and its
			// caption share one handler, so tapping either one opens.
			EventHandler<MouseEventArgs> openEventHandler = (object sender, MouseEventArgs e) =>
			{
				SetButtonIsOpenStatus(true);
				//发送打开
				Control.ControlBytesSend(Command.UpdataCurtainModelStutas, mLightDoorLock.SubnetID, mLightDoorLock.DeviceID,
					new byte[] { mmLightDoorLock.LoopID, 1 }, SendCount.Three, null);
			};

			// Both commands fire on press (MouseDown), not on release.
			btnClose.MouseDownEventHandler += closeclickEventHandler;
			btnCloseText.MouseDownEventHandler += closeclickEventHandler;

			btnOpen.MouseDownEventHandler += openEventHandler;
			btnOpenText.MouseDownEventHandler += openEventHandler;
            }

		//读取门锁的状态
		void ReadDoorLockStatus()
            {
                Task.Run(() =>
                {

                    // The request payload is 1 followed by the read-status loop, sent to the
                    // read-status subnet and device, which can differ from the control address
                    // used by the taps. A null reply leaves the buttons as they are.
                    byte[] statusBytes = Control.ControlBytesSendHasReturn(Command.ReadDryContactStatus, 
                        mLightDoorLock.ReadStatusSubnetID,
                        mLightDoorLock.ReadStatusDeviceID,
                        new byte[] { 1, mLightDoorLock.ReadStatusLoopID });

                    if (statusBytes != null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // The status is the third byte of the reply, so the reply is assumed
                            // to hold at least three bytes.
                            mLightDoorLock.CurrentStatus = statusBytes[2];
                            RefreshButtonStatus();
                        });
                    }

                });
            }

		//刷新按钮状态
		void RefreshButtonStatus()
		{
			// Only 1 counts as open; any other value, such as 0 or 2, shows the lock as closed.
			if (mLightDoorLock.CurrentStatus == 1)//打开状态
			{
				SetButtonIsOpenStatus(true);
			}
			else
			{
				SetButtonIsOpenStatus(false);
			}
		}

		//设置按钮状态
		void SetButtonIsOpenStatus(bool bOpen)
                {
                    // Exactly one of the two buttons is selected at any time.
                    btnOpen.IsSelected = bOpen;
                    btnClose.IsSelected = !(bOpen);
                }
            }

        }
