/*
 * Shows one thermostat extension as a page with a setpoint dial from 16 to 38 °C, a mode icon, a
 * power switch, a centre value that alternates between room temperature and humidity, and a dark
 * mask below the header while the power is off. ShowPage stores the device and all widgets in
 * static fields, starts a background thread that flips the centre value about every five seconds,
 * and requests the device's current state. The static UpdateStatus and UptateMode apply reports on
 * the main thread to whichever page curView holds, after matching them against the stored device.
 * Releasing the dial or tapping the power switch writes into the stored Thermostat and calls
 * SetExtension on a background thread.
 */
using System;
using System.Threading;
namespace Shared.SimpleControl.Phone
{
	public class ThermostatExtensionPage:FrameLayout
	{
		public static ThermostatExtensionPage curView;
		/// <summary>
		/// The device on show. UpdateStatus replaces it with the reported object, so later sends
		/// use that object's fields.
		/// </summary>
		static Thermostat thermostat;
		static Thread updateThread;
		/// <summary>
		/// A report is applied only when its subnet, device and extension IDs all match. It sets
		/// the power switch and the mask, and refreshes the face now shown without flipping it. It
		/// also clamps the setpoint for the dial: 40 shows 38, 12 shows 16, and 22.7 is truncated
		/// to 22. Humidity is cast to int here, so 45.7 reads 45%, while the timer and the tap
		/// handler show one decimal.
		/// </summary>
		public static void UpdateStatus(Thermostat therm) {
			Application.RunOnMainThread(()=>{
				if(curView == null)
					return;
				if(therm.SubnetID == thermostat.SubnetID
				   && therm.DeviceID == thermostat.DeviceID
				   && therm.ExtensionID == thermostat.ExtensionID){
					// Any exception ends the update silently, and the steps already done stay in
					// place.
					try
					{
						thermostat = therm;
						btnPower.IsSelected = (thermostat.Power == 1);
						hideView.Visible = !btnPower.IsSelected;

						if(!Display_Temp){
							btnValues.Text = ((int)thermostat.Indoor_Humidity_Values).ToString()+"%";
							if(Language.CurrentLanguage == "Chinese"){
								btnText.Text = "实时湿度";
							}else{
								btnText.Text = "Real-time humidity";
							}
						}
						else{
							btnValues.Text = Math.Round(thermostat.Indoor_Temperature_Values,1).ToString()+"°C";
							if(Language.CurrentLanguage == "Chinese"){
								btnText.Text = "实时温度";
							}else{
								btnText.Text = "Real-time temp.";
							}
						}


						if(thermostat.Setting_Temperature_Values > 38)
							mArcSeekBar.Progress = 38;
						else if(thermostat.Setting_Temperature_Values < 16)
							mArcSeekBar.Progress = 16;
						else
							mArcSeekBar.Progress = (int)thermostat.Setting_Temperature_Values;

					}
					catch { }
				}
			});
		}

		/// <summary>
		/// Mode reports match on subnet, device and HostID rather than the extension ID. Only
		/// CurrentMode is copied before the icon is redrawn.
		/// </summary>
		public static void UptateMode(Thermostat cac){
			Application.RunOnMainThread(()=>{
				if(curView == null)
					return;
				if(cac.SubnetID == thermostat.SubnetID
					&& cac.DeviceID == thermostat.DeviceID 
					&& cac.HostID == thermostat.HostID){
					try
					{

						thermostat.CurrentMode = cac.CurrentMode;
						UptateMode();
					}
					catch { }
				}
			});
		}
		/// <summary>
		/// Modes 1 to 5 pick the cooling, heating, aeration, dehumidification and
		/// heating-plus-dehumidification images; any other value keeps the current image.
		/// </summary>
		private static void UptateMode(){
			switch(thermostat.CurrentMode)
			{
			case 1:
				btnModeIcon.UnSelectedImagePath = "CapillaryAC/CoolingOn.png";
				btnModeIcon.SelectedImagePath = "CapillaryAC/CoolingOn.png";
				break;
			case 2:
				btnModeIcon.UnSelectedImagePath = "CapillaryAC/HeatingOn.png";
				btnModeIcon.SelectedImagePath = "CapillaryAC/HeatingOn.png";
				break;
			case 3:
				btnModeIcon.UnSelectedImagePath = "CapillaryAC/AerationOn.png";
				btnModeIcon.SelectedImagePath = "CapillaryAC/AerationOn.png";
				break;
			case 4:
				btnModeIcon.UnSelectedImagePath = "CapillaryAC/DehumidificationOn.png";
				btnModeIcon.SelectedImagePath = "CapillaryAC/DehumidificationOn.png";
				break;
			case 5:
				btnModeIcon.UnSelectedImagePath = "CapillaryAC/HeatingAndDehumidificationOn.png";
				btnModeIcon.SelectedImagePath = "CapillaryAC/HeatingAndDehumidificationOn.png";
				break;

			}
			// Selection flips on every call. Both image paths are set to the same file, so the
			// same picture shows either way.
			btnModeIcon.IsSelected = !btnModeIcon.IsSelected;
		}
		/// <summary>
		/// Clearing curView stops further updates and ends the toggle thread's loop, so it stops
		/// touching widgets of a page that is gone.
		/// </summary>
		public override void RemoveFromParent()
		{
			curView = null;
			// Thread.Abort throws PlatformNotSupportedException on .NET Core and later, and that
			// exception is caught here. The loop still ends, because curView no longer equals this
			// page.
			if(updateThread!= null)
				try { updateThread.Abort(); } catch (System.PlatformNotSupportedException) { }
			
			base.RemoveFromParent();
		}
		static bool Display_Temp = true;//初始化到显示温度（不是湿度）
		static bool stopChangeFace = false;//转动圆圈改变温度的时候，如果文字正好在改变，则等下再执行
		/// <summary>
		/// The widgets are static so the static update methods can reach them; opening another page
		/// replaces all of them.
		/// </summary>
		static ArcSeekBar mArcSeekBar;
		static Button btnValues;
		static Button btnText;
		static FrameLayout hideView;
		static Button btnPower;
		static Button btnModeIcon;
		/// <summary>
		/// thermostat and curView must be set first, because the dial's initial progress and the
		/// UptateMode call at the icon step both read the stored device.
		/// </summary>
		public void ShowPage(Thermostat cac)
		{
			thermostat = cac;
			curView = this;
			UserMiddle.FavoritePageView.ScrollEnabled = false;

			FrameLayout topView = new FrameLayout
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(640),
				BackgroundColor = SkinStyle.Current.MainColor,
			};
			AddChidren(topView);

			Button btnTitle = new Button
			{
				TextAlignment = TextAlignment.Center,
				Text=thermostat.Name,
				TextColor = SkinStyle.Current.TextColor1,
				TextSize = (float)(19),
			};
			topView.AddChidren(btnTitle);


			Button btnLogo = new Button
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(486),
				UnSelectedImagePath = MainPage.LogoString,
			};
			topView.AddChidren(btnLogo);


			Button btnBack = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			topView.AddChidren(btnBack);
			// Going back does not clear curView; RemoveFromParent does that.
			btnBack.MouseUpEventHandler += (sender, e) =>
			{

				PageLayout mPageLayout = Parent as PageLayout;
				mPageLayout.PageIndex -= 1;
			};

			//圆圈
			mArcSeekBar = new ArcSeekBar
			{
				Y=Application.GetRealHeight(150),
				Gravity = Gravity.CenterHorizontal,
				Width = Application.GetRealWidth(580),
				Height = Application.GetRealHeight(580),
				ThumbModeFill = true,
				ProgressBarColor = 0xFFF1AC54,
				ArcWidthWithDefaultStyle = 20,
				MinValue = 16,
				MaxValue = 38,
				Progress = (int)thermostat.Setting_Temperature_Values,//设定值
				ProgressBarUnitSring = "°C",

				IsClickable = true,
			};
			// The dial's 16–38 range matches the clamp applied in UpdateStatus.
			AddChidren(mArcSeekBar);
			mArcSeekBar.SetProgressBarColors(0xFFFFE6BD, 0xFFFFAF4F);


			//加热或制冷
			btnModeIcon = new Button
			{
				Y = mArcSeekBar.Y + Application.GetRealHeight(120),
				Gravity = Gravity.CenterHorizontal,
				Width = Application.GetMinRealAverage(100),
				Height = Application.GetMinRealAverage(100),
				UnSelectedImagePath = "CapillaryAC/HeatingOn.png",
				SelectedImagePath = "CapillaryAC/HeatingOn.png",
			};
			AddChidren(btnModeIcon);
			UptateMode();

			//中间数值
			btnValues = new Button
			{
				Y = btnModeIcon.Bottom,
				Gravity = Gravity.CenterHorizontal,
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(150),
				TextSize = (float)(34),
				Text = Math.Round(thermostat.Indoor_Temperature_Values,1).ToString()+"°C",
			};
			AddChidren(btnValues);

			//切换
			btnText = new Button
			{
				Y = btnValues.Bottom,
				Gravity = Gravity.CenterHorizontal,
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(50),
				Radius = (uint)Application.GetRealHeight(20),
				BackgroundColor = 0xFFFFAF4F,
				Text = "实时温度",
			};
			AddChidren(btnText);
			if(Language.CurrentLanguage == "Chinese"){
				btnText.Text = "实时温度";
			}else{
				btnText.Text = "Real-time temp.";
			}


			//不可操作区域遮罩
			hideView = new FrameLayout
			{
				Y=topView.Bottom,
				BackgroundColor = 0x4F000000
			};
			AddChidren(hideView);
			// The mask is visible whenever the power value is anything other than 1.
			hideView.Visible = thermostat.Power == 1? false:true;

			//开关
			btnPower = new Button
			{
				Y = mArcSeekBar.Bottom + Application.GetRealHeight(50),
				Gravity = Gravity.CenterHorizontal,
				Width = Application.GetMinRealAverage(95) ,
				Height = Application.GetMinRealAverage(100),
				UnSelectedImagePath = "CapillaryAC/In_Switch.png",
				SelectedImagePath = "CapillaryAC/In_Switch_On.png",
				IsSelected = thermostat.Power == 1?true:false,
			};
			AddChidren(btnPower);

			// The power state toggles locally first and is then sent on a background thread, so
			// the UI thread does not wait for the send. The mask is not changed here; it follows
			// the next UpdateStatus.
			btnPower.MouseUpEventHandler += (sender, e) => {
				btnPower.IsSelected = !btnPower.IsSelected;

				thermostat.Power = btnPower.IsSelected? (byte)1 : (byte)0;
				new Thread(() => {
					thermostat.SetExtension();
				})
				{ IsBackground = true }.Start();
			};


			//在这儿开线程,5s切换一次(没5秒，切换一次显示湿度显示温度)
			DateTime changeTime = DateTime.Now;
			// Every five seconds switches the centre value between temperature and humidity; it
			// loops while this page is the one shown (RemoveFromParent clears curView).
			updateThread = new Thread(() =>
                {
                    // Timing trace: the page opens at time T. The check fails until just past T+5
                    // s. Then changeTime becomes T+5, a flip is posted and the thread sleeps 5 s.
                    // On waking, the check passes at once, so flips follow roughly every 5 s.
                    while (curView == this)
					{
						

						if (changeTime.AddSeconds(5) < DateTime.Now)
						{
							changeTime = DateTime.Now;
							Application.RunOnMainThread(()=>{
								// While the dial is being dragged the flip is skipped. changeTime
								// has already moved on, so the next attempt waits a full cycle.
								if(!stopChangeFace)
								{
									//文字转动
									Display_Temp = !Display_Temp;

									//如果切换的时候，显示的是温度，则切换为湿度
									if(!Display_Temp)
									{
										btnValues.Text = Math.Round(thermostat.Indoor_Humidity_Values,1).ToString()+"%";
										if(Language.CurrentLanguage == "Chinese"){
											btnText.Text = "实时湿度";
										}else{
											btnText.Text = "Real-time humidity";
										}
									}
									else
									{
										btnValues.Text = Math.Round(thermostat.Indoor_Temperature_Values,1).ToString()+"°C";
										if(Language.CurrentLanguage == "Chinese"){
											btnText.Text = "实时温度";
										}else{
											btnText.Text = "Real-time temp.";
										}
									}
								}
							});
							Thread.Sleep(5000);
						}
					}
                });
			updateThread.IsBackground = true;
			updateThread.Start();

			// Asks the device for its extension state, with the extension ID as the payload; no
			// reply handler is passed here.
			Control.ControlBytesSend(Command.ReadThermostatExtension,
				thermostat.SubnetID, thermostat.DeviceID,new byte[]{ thermostat.ExtensionID }, 
				SendCount.Three, null);

			// Tapping flips the flag, then shows the value of the new face.
			EventHandler<MouseEventArgs> onclick = (object button, MouseEventArgs mouseEventArgs) => {

				//文字转动
				Display_Temp = !Display_Temp;
				if(!Display_Temp)
				{
					btnValues.Text = Math.Round(thermostat.Indoor_Humidity_Values,1).ToString()+"%";
					if(Language.CurrentLanguage == "Chinese"){
						btnText.Text = "实时湿度";
					}else{
						btnText.Text = "Real-time humidity";
					}
				}
				else
				{
					btnValues.Text = Math.Round(thermostat.Indoor_Temperature_Values,1).ToString()+"°C";
					if(Language.CurrentLanguage == "Chinese"){
						btnText.Text = "实时温度";
					}else{
						btnText.Text = "Real-time temp.";
					}
				}
			};
			btnText.MouseUpEventHandler += onclick;
			btnValues.MouseUpEventHandler += onclick;
			btnModeIcon.MouseUpEventHandler += onclick;
			// Starting a drag blocks the timer's flip and stops both page views from scrolling
			// while the finger moves the dial.
			mArcSeekBar.OnStartTrackingTouchEvent+= (object sender, bool e) => {
				//数值转动时，文字不能转动
				stopChangeFace = true;
				UserMiddle.FavoritePageView.ScrollEnabled = false;
				UserMiddle.DevicePageView.ScrollEnabled = false;

			};
			mArcSeekBar.OnStopTrackingTouchEvent +=(object sender, int e) => {
				UserMiddle.FavoritePageView.ScrollEnabled = true;
				UserMiddle.DevicePageView.ScrollEnabled = true;
				// Only a release that followed a drag start sends a setpoint, so the flag also
				// serves as the drag marker.
				if(stopChangeFace)
				{
					//将转动的值发送出去
					byte[] bThermostat = System.BitConverter.GetBytes(Convert.ToSingle(mArcSeekBar.Progress));
					thermostat.Setting_Temperature_Values1 = bThermostat[3];
					thermostat.Setting_Temperature_Values2 = bThermostat[2];
					thermostat.Setting_Temperature_Values3 = bThermostat[1];
					thermostat.Setting_Temperature_Values4 = bThermostat[0];

					new Thread(() => {
						thermostat.SetExtension();
					})
					{ IsBackground = true }.Start();
					// Cleared after the send so that the timer resumes flipping.
					stopChangeFace = false;
				}
			};
		}
	}
}
