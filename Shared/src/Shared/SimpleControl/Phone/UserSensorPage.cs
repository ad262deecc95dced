/*
 * Builds a phone page that shows air-quality and climate readings for the sensors of one room as
 * coloured circles, with a second pager of reference legends underneath. ShowUserSensorPage
 * gathers the room's PM2.5, CO2, TVOC, temperature and humidity devices and lays them out five per
 * page. For each circle it calls InitText for the first title, value, unit and border colour, then
 * UpdateText to start a thread that polls the device every ten seconds and repaints the circle on
 * the main thread. Those threads are kept in updateTextThreadList so that RemoveFromParent, which
 * the back button also calls, can abort them before the page is detached. Tapping any label of a
 * circle opens a history page for that sensor.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
	//用户上传感器页面
	public class UserSensorPage  :  FrameLayout
	{
		//绑定的text线程集合
		List<Thread> updateTextThreadList = new List<Thread>();
		//构造函数
		public UserSensorPage()
		{
			
		}
		//重写父类函数（从父容器中移除自己）
		public override void RemoveFromParent()
		{
			//退出view之前，终止线程（在设计为每个view页面只有一个线程的时候可用）
			foreach(Thread thread in updateTextThreadList)
			{
				// Abort is wrapped because runtimes that do not support it, such as .NET Core and
				// later, throw PlatformNotSupportedException. Swallowing the exception lets the
				// loop go on to the remaining threads and still reach the Clear and the base call
				// below.
				try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
			}
			// Clearing drops the references once every thread has been visited. A later
			// ShowUserSensorPage on the same instance then starts with an empty list instead of
			// walking threads from the previous showing again.
			updateTextThreadList.Clear();
			//执行父类原有方法
			base.RemoveFromParent();
		}
		//绑定text初始化内容
		private void InitText(Common sensor, out string titleText, out string contentText, out uint unitBackColor, out string unitText)
		{
			// C# requires every out value to be assigned, so each gets a default first: empty
			// texts and the level-1 colour. A sensor type the switch does not handle, and the
			// illumination case that sets nothing, return exactly these defaults. The circle then
			// shows empty labels with a level-1 border, and UpdateText's own switch leaves them
			// unchanged as well.
			titleText = "";
			contentText = "";
			unitBackColor = SkinStyle.Current.SensorLevel1;
			unitText = "";
			// Each case casts the Common instance with 'as' to the class that matches its Type. If
			// Type and the concrete class ever disagree, the cast yields null and reading the
			// value throws NullReferenceException. The switch therefore relies on Type being set
			// consistently with the object's real class.
			switch(sensor.Type)
			{
				// PM2.5 bands used on creation: below 35 is level 1, 35 up to 75 is level 2, above
				// 75 up to 115 is level 3, and above 115 is level 4. For example, a reading of 80
				// fails < 35 and <= 75, then passes <= 115 and gets SensorLevel3. A reading of
				// exactly 35 lands in level 2 here.
				case DeviceType.SensorPM25:
					titleText = "PM2.5";
					// The value text is the property's default ToString. Its format, such as the
					// number of decimals and, for non-integer types, the decimal separator,
					// therefore follows the property's type and the current culture, not any rule
					// in this file.
					contentText = (sensor as SensorPM25).CurrentPM25.ToString();
					//匹配不同PM2.5值                   
					if ((sensor as SensorPM25).CurrentPM25 < 35)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if ((sensor as SensorPM25).CurrentPM25 <= 75)
					{
						unitBackColor = SkinStyle.Current.SensorLevel2;
					}
					else if ((sensor as SensorPM25).CurrentPM25 <= 115)
					{
						unitBackColor = SkinStyle.Current.SensorLevel3;
					}
					else if ((sensor as SensorPM25).CurrentPM25 > 115)
					{
						unitBackColor = SkinStyle.Current.SensorLevel4;
					}
					unitText = "μg/m³";
					// Only the PM2.5 case sends this extra request during initialisation: a
					// ReadAnalogValue command to the sensor's subnet and device with a two-byte
					// payload, 9 followed by the loop ID. Nothing here reads a result. contentText
					// was already taken from the object above, so a newer reading can only appear
					// through UpdateText's repaint.
					Control.ControlBytesSend(Command.ReadAnalogValue, sensor.SubnetID, sensor.DeviceID, new byte[] { 9, sensor.LoopID});
				break;
				// CO2 bands in ppm: below 1000 is level 1, 1000 up to 2000 is level 2, above 2000
				// up to 5000 is level 3, and above 5000 is level 4. Exactly 1000 fails < 1000 and
				// lands in level 2; 2500 fails the first two tests and becomes level 3.
				case DeviceType.SensorCO2:
					titleText = "CO2";
					contentText = (sensor as SensorCO2).CurrentCO2.ToString();
					//匹配不同CO2值                   
					if ((sensor as SensorCO2).CurrentCO2 < 1000)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if ((sensor as SensorCO2).CurrentCO2 <= 2000)
					{
						unitBackColor = SkinStyle.Current.SensorLevel2;
					}
					else if ((sensor as SensorCO2).CurrentCO2 <= 5000)
					{
						unitBackColor = SkinStyle.Current.SensorLevel3;
					}
					else if ((sensor as SensorCO2).CurrentCO2 > 5000)
					{
						unitBackColor = SkinStyle.Current.SensorLevel4;
					}
					// Unit strings are literals, not localised. UpdateText writes the same
					// literals again on every repaint, so a unit change made here must be mirrored
					// in UpdateText, or the label changes after the first poll.
					unitText = "ppm";
				break;
				// TVOC bands used on creation, in mg/m3: below 0.6 is level 1, from 0.6 up to but
				// not including 2 is level 2, from 2 up to 5 inclusive is level 3, and above 5 is
				// level 4. For example, 1.5 gives level 2 and exactly 2 gives level 3. UpdateText
				// applies its own comparison values, listed there.
				case DeviceType.SensorTVOC:
					titleText = "TVOC";
					contentText = (sensor as SensorTVOC).CurrentTVOC.ToString();
					//匹配不同TVOC值                   
					if ((sensor as SensorTVOC).CurrentTVOC < 0.6)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if ((sensor as SensorTVOC).CurrentTVOC < 2)
					{
						unitBackColor = SkinStyle.Current.SensorLevel2;
					}
					else if ((sensor as SensorTVOC).CurrentTVOC <= 5)
					{
						unitBackColor = SkinStyle.Current.SensorLevel3;
					}
					else if ((sensor as SensorTVOC).CurrentTVOC > 5)
					{
						unitBackColor = SkinStyle.Current.SensorLevel4;
					}
					unitText = "mg/m3";
				break;
				// Temperature bands form rings around 25–27 °C: 25 ≤ t < 27 is level 1, 20–25 or
				// 27–30 is level 2, 18–20 or 30–33 is level 3, and below 18 or from 33 up is level
				// 4. Every lower bound is inclusive and every upper bound exclusive, so 27 gives
				// level 2 and 33 gives level 4. For example, 31 fails the first two tests, matches
				// 30 ≤ t < 33 and becomes level 3.
				case DeviceType.SensorTemperature:
					// Temperature and humidity titles come from the localisation table, while
					// PM2.5, CO2 and TVOC titles are fixed literals. Only these two titles follow
					// the app's current language.
					titleText = Language.StringByID(R.MyInternationalizationString.Temp);
					contentText = (sensor as SensorTemperature).CurrentTemperature.ToString();
					//匹配不同Temp值                   
					if ((sensor as SensorTemperature).CurrentTemperature >= 25 && (sensor as SensorTemperature).CurrentTemperature < 27)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if (((sensor as SensorTemperature).CurrentTemperature < 30 && (sensor as SensorTemperature).CurrentTemperature >= 27) || ((sensor as SensorTemperature).CurrentTemperature < 25 && (sensor as SensorTemperature).CurrentTemperature >= 20))
					{
						unitBackColor = SkinStyle.Current.SensorLevel2;
					}
					else if (((sensor as SensorTemperature).CurrentTemperature < 33 && (sensor as SensorTemperature).CurrentTemperature >= 30) || ((sensor as SensorTemperature).CurrentTemperature < 20 && (sensor as SensorTemperature).CurrentTemperature >= 18))
					{
						unitBackColor = SkinStyle.Current.SensorLevel3;
					}
					else if ((sensor as SensorTemperature).CurrentTemperature >= 33 || (sensor as SensorTemperature).CurrentTemperature < 18)
					{
						unitBackColor = SkinStyle.Current.SensorLevel4;
					}
					// The degree sign lives only in the unit text. The value text stays the bare
					// number from ToString, so the value and the unit can be styled separately in
					// the stacked buttons.
					unitText = "°C";
				break;
				// On creation, humidity colours are not in level order. 30 % or less maps to
				// SensorLevel4. Above 30 up to 70 maps to SensorLevel1, split over two branches
				// that pick the same colour. Above 70 maps to SensorLevel3. SensorLevel2 is never
				// produced by this method, so 65 % starts with a level-1 border.
				case DeviceType.SensorHumidity:
					titleText = Language.StringByID(R.MyInternationalizationString.Humidity);
					contentText = (sensor as SensorHumidity).CurrentHumidity.ToString();
					//匹配不同Humidity值
					if ((sensor as SensorHumidity).CurrentHumidity <= 30)
					{
						unitBackColor = SkinStyle.Current.SensorLevel4;
					}
					else if ((sensor as SensorHumidity).CurrentHumidity > 30 && (sensor as SensorHumidity).CurrentHumidity <= 50)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if ((sensor as SensorHumidity).CurrentHumidity > 50 && (sensor as SensorHumidity).CurrentHumidity <= 70)
					{
						unitBackColor = SkinStyle.Current.SensorLevel1;
					}
					else if ((sensor as SensorHumidity).CurrentHumidity > 70)
					{
						unitBackColor = SkinStyle.Current.SensorLevel3;
					}
					unitText = "%";
				break;
				case DeviceType.SensorIllumination:
				
				break;
			}
		}
		//绑定text的线程，用于更新text文本内容，每次进入view页面都会绑定一个线程
		private void UpdateText(Common sensor, Button bntTitle, Button bntContent, Button btnUnit, FrameLayout view)
		{
			// One thread is created per displayed circle. The lambda captures this call's sensor,
			// its three buttons and its frame. Later reassignment of the caller's local variables
			// therefore does not redirect a thread that has already started. The loop has no exit
			// condition of its own; the Abort in RemoveFromParent is the only stop shown.
			Thread thread = new Thread(()=>
			{
				// Each pass sends a ReadDeviceLoopInfo request carrying the sensor's big class,
				// minor class and loop ID to its subnet and device. It then queues a repaint and
				// sleeps 10000 ms. The first request goes out as soon as Start is called and then
				// repeats about every ten seconds. The repaint shows whatever values the sensor
				// object holds when the main thread runs it.
				while(true)
				{
					//发送读取命令
					Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, sensor.SubnetID, sensor.DeviceID, new byte[] { sensor.BigClass, sensor.MinClass, sensor.LoopID });
					//进入主线程更新界面
					Application.RunOnMainThread(()=>
					{
					// Button and frame properties are changed only inside RunOnMainThread, because
					// this loop does not run on the UI thread. Unlike InitText, the repaint sets
					// the frame's BorderColor directly instead of returning a colour, and it
					// rewrites the title and unit texts on every pass.
					switch(sensor.Type)
					{
						// Repaint PM2.5 bands: below 36 is level 1, 36 up to 75 is level 2, above
						// 75 up to 115 is level 3, and above 115 is level 4. A reading of 35 gives
						// level 1, which matches the 0≤x≤35 row in the PM2.5 legend.
						case DeviceType.SensorPM25:
							bntTitle.Text = "PM2.5";
							// The value is read from the sensor object again on each repaint.
							// Whatever has updated CurrentPM25 since the last pass is what
							// appears; this code only formats the number with ToString.
							bntContent.Text = (sensor as SensorPM25).CurrentPM25.ToString();
							//匹配不同PM2.5值                   
							if ((sensor as SensorPM25).CurrentPM25 < 36)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel1;
							}
							else if ((sensor as SensorPM25).CurrentPM25 <= 75)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel2;
							}
							else if ((sensor as SensorPM25).CurrentPM25 <= 115)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel3;
							}
							else if ((sensor as SensorPM25).CurrentPM25 > 115)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel4;
							}
							btnUnit.Text = "μg/m³";
						break;
						// CO2 repaints use the same limits as InitText (1000, 2000 and 5000), so
						// any given reading gets the same colour on creation and on every later
						// repaint. For example, 5000 is level 3 and 5001 is level 4.
						case DeviceType.SensorCO2:
							bntTitle.Text = "CO2";
							bntContent.Text = (sensor as SensorCO2).CurrentCO2.ToString();
							//匹配不同CO2值                   
							if ((sensor as SensorCO2).CurrentCO2 < 1000)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel1;
							}
							else if ((sensor as SensorCO2).CurrentCO2 <= 2000)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel2;
							}
							else if ((sensor as SensorCO2).CurrentCO2 <= 5000)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel3;
							}
							else if ((sensor as SensorCO2).CurrentCO2 > 5000)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel4;
							}
							btnUnit.Text = "ppm";
						break;
                            // Repaint TVOC bands: below 0.61 is level 1, up to and including 2 is
                            // level 2, up to and including 5 is level 3, and above 5 is level 4.
                            // These follow the legend rows 0–0.6, 0.61–2, 2.01–5 and above 5. For
                            // example, 2.0 gives level 2 and 2.01 gives level 3.
                            case DeviceType.SensorTVOC:
							bntTitle.Text = "TVOC";
							bntContent.Text = (sensor as SensorTVOC).CurrentTVOC.ToString();
							//匹配不同TVOC值                   
							if ((sensor as SensorTVOC).CurrentTVOC < 0.61)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel1;
							}
							else if ((sensor as SensorTVOC).CurrentTVOC <= 2)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel2;
							}
							else if ((sensor as SensorTVOC).CurrentTVOC <= 5)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel3;
							}
							else if ((sensor as SensorTVOC).CurrentTVOC > 5)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel4;
							}
							btnUnit.Text = "mg/m3";
						break;
						// Temperature repaints use the same bands as InitText, with inclusive
						// lower and exclusive upper bounds. For example, 19.5 °C is level 3 on
						// creation and on every repaint, and 24.9 °C is level 2 both times.
						case DeviceType.SensorTemperature:
							bntTitle.Text = Language.StringByID(R.MyInternationalizationString.Temp);
							bntContent.Text = (sensor as SensorTemperature).CurrentTemperature.ToString();
							//匹配不同Temp值
							if ((sensor as SensorTemperature).CurrentTemperature >= 25 && (sensor as SensorTemperature).CurrentTemperature < 27)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel1;
							}
							else if (((sensor as SensorTemperature).CurrentTemperature < 30 && (sensor as SensorTemperature).CurrentTemperature >= 27) || ((sensor as SensorTemperature).CurrentTemperature < 25 && (sensor as SensorTemperature).CurrentTemperature >= 20))
							{
								view.BorderColor = SkinStyle.Current.SensorLevel2;
							}
							else if (((sensor as SensorTemperature).CurrentTemperature < 33 && (sensor as SensorTemperature).CurrentTemperature >= 30) || ((sensor as SensorTemperature).CurrentTemperature < 20 && (sensor as SensorTemperature).CurrentTemperature >= 18))
							{
								view.BorderColor = SkinStyle.Current.SensorLevel3;
							}
							else if ((sensor as SensorTemperature).CurrentTemperature >= 33 || (sensor as SensorTemperature).CurrentTemperature < 18)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel4;
							}
							btnUnit.Text = "°C";
						break;
						// Repaint humidity mapping: 30 % or less gives SensorLevel4, above 30 and
						// below 60 gives SensorLevel1, 60 up to 70 gives SensorLevel2, and above
						// 70 gives SensorLevel3. For example, 65 % fails <= 30 and < 60, passes <=
						// 70 and becomes level 2.
						case DeviceType.SensorHumidity:
							bntTitle.Text = Language.StringByID(R.MyInternationalizationString.Humidity);
							bntContent.Text = (sensor as SensorHumidity).CurrentHumidity.ToString();
							//匹配不同Humidity值
							if ((sensor as SensorHumidity).CurrentHumidity <= 30)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel4;
							}
							else if ((sensor as SensorHumidity).CurrentHumidity < 60)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel1;
							}
							else if ((sensor as SensorHumidity).CurrentHumidity <= 70)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel2;
							}
							else if ((sensor as SensorHumidity).CurrentHumidity > 70)
							{
								view.BorderColor = SkinStyle.Current.SensorLevel3;
							}
							btnUnit.Text = "%";
						break;
						case DeviceType.SensorIllumination:

						break;
					}
						
			});
				//间隔设定的更新时间进入循环
				Thread.Sleep(10000);
				}
			});
			//绑定/加载线程
			updateTextThreadList.Add(thread);
			// The thread is added to the list before it starts, so it is already there when
			// RemoveFromParent walks the list. The list grows by one entry for each circle that
			// ShowUserSensorPage builds.
			thread.Start();
			// One handler instance is shared by the title, value and unit buttons. A tap on any of
			// the three labels therefore opens the same history page for this sensor.
			EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
			{
				// A new history page is created on each tap and appended to the shared device page
				// view. AddChidren runs before PageIndex is set, so ChildrenCount already includes
				// the new page and ChildrenCount - 1 selects it. With three pages already present,
				// for example, the new one becomes child 3 and is shown.
				UserSensorHistoryPage userSensorHistoryPage = new UserSensorHistoryPage();
				UserMiddle.DevicePageView.AddChidren(userSensorHistoryPage);
				// ShowPage receives the sensor captured for this circle. The history shown is
				// therefore for the tapped device, not for whichever sensor the caller's loop
				// handled last.
				userSensorHistoryPage.ShowPage(sensor);
				UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
			};
			// Handlers are only added here, never removed. Each ShowUserSensorPage builds fresh
			// buttons, so each button gets exactly one subscription from this method.
			btnUnit.MouseUpEventHandler += eventHandler;
			bntTitle.MouseUpEventHandler += eventHandler;
			bntContent.MouseUpEventHandler += eventHandler;
		}
		//显示指定房间上传感器页面
		public void ShowUserSensorPage(Room room)
		{
			//选择房间和回退按钮框架
			FrameLayout frameLayout1 = new FrameLayout
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90),
				BackgroundColor = SkinStyle.Current.MainColor,
			};
			// The header band sits 36 design units from the top and is 90 high. Its Bottom later
			// sets both the Y and the height of the content area, so any change to its Y or Height
			// moves everything below it.
			AddChidren(frameLayout1);

			Button textButton = new Button
			{
				TextAlignment = TextAlignment.Center,
				Text = room.Name,
				TextColor = SkinStyle.Current.TextColor1,
				TextSize = 19,

			};
			// The room name button is added with no position or size, so it takes the Button
			// defaults inside the header and centres the room's name there.
			frameLayout1.AddChidren(textButton);

			//右功能按钮初始化
			Button RightupBt = new Button
			{
				Y = Application.GetRealHeight(10),
				Width = Application.GetRealWidth(80),
				Height = Application.GetRealHeight(70),
				X = Application.GetRealWidth(550),
				UnSelectedImagePath = "Item/Item.png",
				SelectedImagePath = "Item/ItemSelected.png",
			};
			frameLayout1.AddChidren(RightupBt);

			Button backButton = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			frameLayout1.AddChidren(backButton);
			backButton.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
			{
				// Going back calls the overridden RemoveFromParent. That aborts the polling
				// threads started for the circles before the page is detached from its parent.
				RemoveFromParent();
			};
			//MODE框架
			FrameLayout contentFrameLayout = new FrameLayout
			{
				Height = Application.GetRealHeight(Application.DesignHeight) - frameLayout1.Bottom,
				Y = frameLayout1.Bottom,
			};
			// The content area fills the design height below the header:
			// GetRealHeight(DesignHeight) minus the header's Bottom. Both pagers and the separator
			// strip are children of this area.
			AddChidren(contentFrameLayout);
			//做一个切换pagelayout的框架，并放进去
			//新建pagelayout
			PageLayout pageLayout = new PageLayout
			{
				Gravity = Gravity.HCenter,
				Y = Application.GetRealHeight(10),
				Height = Application.GetMinRealAverage(600),
				IsShowPoint = false,
			};
			// pageLayout holds the sensor circles, with one root FrameLayout per page of up to
			// five sensors. Its height, GetMinRealAverage(600), is the space every circle layout
			// below is drawn into. Its Bottom places the separator strip and the legend pager.
			contentFrameLayout.AddChidren(pageLayout);
			
			//提取目标DeviceList:包括PM2.5\CO2\TVOC\TEMP\HUMI
            List<Common> sensorList = room.DeviceList.FindAll((obj) => { return obj.Type == DeviceType.SensorPM25; });
            // The list is built type by type, so it holds all PM2.5 sensors first, then CO2, TVOC,
            // temperature and humidity, each group in the room's DeviceList order. That order
            // decides which sensor gets the large circle on each page. Devices of any other type,
            // illumination included, are left out.
            sensorList.AddRange(room.DeviceList.FindAll((obj) => { return obj.Type == DeviceType.SensorCO2; }));
            sensorList.AddRange(room.DeviceList.FindAll((obj) => { return obj.Type == DeviceType.SensorTVOC; }));
            sensorList.AddRange(room.DeviceList.FindAll((obj) => { return obj.Type == DeviceType.SensorTemperature; }));
            sensorList.AddRange(room.DeviceList.FindAll((obj) => { return obj.Type == DeviceType.SensorHumidity; }));

            RightupBt.MouseUpEventHandler +=  delegate (object sender, MouseEventArgs e) {};

            // Page dots are turned on only when more than one page exists. Exactly five sensors
            // fit a single page, so the test is > 5 rather than >= 5. With 6 sensors the dots show
            // and a second page holds one circle.
            if (sensorList.Count > 5 )
			{
				pageLayout.IsShowPoint = true;    //有两页，显示指针
			}
			// pageCount is one more than the number of full pages. Seven sensors give 2: one full
			// page and one page of two. Ten give 3, where the third pass is stopped by the break
			// below. Zero give 1, which is stopped at once as well.
			int pageCount = (sensorList.Count / 5) + 1;
			//页面切换初始化
			for (int i = 0; pageCount-- >= 1; )
			{
				// The loop condition decrements pageCount while testing it, so inside the body
				// pageCount counts the pages still to come and 0 marks the last one. i is the
				// shared cursor into sensorList and only the i++ reads in the branches move it.
				// When the count is a multiple of five, zero included, i already equals Count on
				// the extra pass, and the break ends the loop before an empty page is added.
				if (i >= sensorList.Count)
				{
					break;
				}
				//新建主框架
				FrameLayout rootFrameLayout = new FrameLayout();
				// Each page's root frame is added to pageLayout before its circles. Pages appear
				// in creation order, and every circle below is positioned relative to this root.
				pageLayout.AddChidren(rootFrameLayout);
				
				//新建大框架，放上传感器等
				if(pageCount == 0)						//最后一页
				{
					//剩下1个
					if(sensorList.Count%5 == 1)
					{
						// Remainder of one: a single large circle, 400 by 400 with radius 200 so
						// it is round, centred on the page for the last sensor in the list.
						Common sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
                        string titleText = "", contentText = "", unitText = "";
                        // Transparent is only a placeholder. InitText must assign every out
                        // parameter, so after the next call unitBackColor and the three texts hold
                        // InitText's values.
                        uint unitBackColor = SkinStyle.Current.Transparent;
                        InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
                        // The border colour starts as InitText's level colour. UpdateText later
                        // overwrites BorderColor on this same frame, which is why the frame
                        // itself, not a child of it, is passed to UpdateText.
                        FrameLayout frameLayout = new FrameLayout
                        {
                            Gravity = Gravity.Center,
                            Width = Application.GetMinRealAverage(400),
                            Height = Application.GetMinRealAverage(400),
                            BackgroundColor = SkinStyle.Current.SensorContentView,
                            BorderColor = unitBackColor,
                            BorderWidth = (uint)Application.GetMinRealAverage(15),
                            Radius = (uint)Application.GetMinRealAverage(200),
                        };
                        rootFrameLayout.AddChidren(frameLayout);
                        // Title, value and unit buttons are stacked inside the circle by chaining
                        // each Y to the previous button's Bottom. Changing one height shifts the
                        // buttons below it.
                        Button bntTitle = new Button
                        {
                            Height = Application.GetMinRealAverage(144),
                            TextAlignment = TextAlignment.Center,
                            Text = titleText,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 22,
                        };
                        frameLayout.AddChidren(bntTitle);

                        Button bntContent = new Button
                        {
                            Y = bntTitle.Bottom,
                            Height = Application.GetMinRealAverage(114),
                            TextSize = 55,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = contentText,
                        };
                        frameLayout.AddChidren(bntContent);

                        Button btnUnit = new Button
                        {
                            Y = bntContent.Bottom,
                            Height = Application.GetMinRealAverage(144),
                            TextAlignment = TextAlignment.Center,
                            Text = unitText,
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize=22,
						};
                        frameLayout.AddChidren(btnUnit);
                        
						// This starts the polling thread and attaches the tap handler for this
						// circle. It has to come after the three buttons and the frame exist,
						// because UpdateText captures those objects directly.
						UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout);
					}//剩2个
					else if(sensorList.Count%5 == 2)
					{
						// Remainder of two: two 250-wide circles side by side and centred
						// vertically. The first sits 47 units from the left; the second starts 47
						// units past the first one's Right edge.
						Common sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						string titleText = "", contentText = "", unitText = "";
						uint unitBackColor = SkinStyle.Current.Transparent;
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Width and height both use GetRealWidth(250), and the radius
						// GetRealWidth(125) is half of that, so the circle stays round whatever
						// the screen's aspect ratio.
						FrameLayout frameLayout = new FrameLayout
						{
							X = Application.GetMinRealAverage(47),
							Gravity = Gravity.VCenter,
							Width = Application.GetRealWidth(250),
							Height = Application.GetRealWidth(250),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(10),
							Radius = (uint)Application.GetRealWidth(125),
						};
						rootFrameLayout.AddChidren(frameLayout);
						Button bntTitle = new Button
						{
							Height = Application.GetMinRealAverage(91),
							TextAlignment = TextAlignment.Center,
							Text = titleText,
							TextColor = SkinStyle.Current.TextColor1,
							TextSize = 18,
						};
						frameLayout.AddChidren(bntTitle);
                        
						Button bntContent = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(70),
							TextSize = 35,
							Text = contentText,
						};
						frameLayout.AddChidren(bntContent);

						Button btnUnit = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(91),
							TextAlignment = TextAlignment.TopCenter,
							TextColor = SkinStyle.Current.TextColor1,
							Text = unitText,
							TextSize = 18,
						};
						frameLayout.AddChidren(btnUnit);
						// The first circle's thread is started before the second circle is built.
						// The two circles on this page therefore poll on independent ten-second
						// cycles.
						UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout);

						// The same local variables are reused for the second sensor. The first
						// circle is not affected, because UpdateText has already received its
						// buttons and frame as arguments and InitText overwrites all four out
						// values.
						sensor = sensorList[i++];
                        
                        //InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// The second circle's X is computed from frameLayout.Right, so it depends
						// on the first circle's final X and width being set before this
						// initialiser runs.
						FrameLayout frameLayout2 = new FrameLayout
						{
							X = frameLayout.Right + Application.GetRealWidth(47),
							Gravity = Gravity.VCenter,
							Width = Application.GetRealWidth(250),
							Height = Application.GetRealWidth(250),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(10),
							Radius = (uint)Application.GetRealWidth(125),
						};
						rootFrameLayout.AddChidren(frameLayout2);
						bntTitle = new Button
						{
							Height = Application.GetMinRealAverage(91),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout2.AddChidren(bntTitle);
                        
						bntContent = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(70),
							TextSize = 35,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout2.AddChidren(bntContent);

						btnUnit = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(91),
							TextAlignment = TextAlignment.TopCenter,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18,
						};
						frameLayout2.AddChidren(btnUnit);
						// The second circle gets its own thread, so this page ends with two
						// entries added to updateTextThreadList.
						UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout2);
					}//剩3个
					else if(sensorList.Count%5 == 3)
					{
						// Remainder of three: one circle centred near the top at Y 50, then two
						// circles below it at Y 300. All three are 220 across with radius 110.
						Common sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						string titleText = "", contentText = "", unitText = "";
						uint unitBackColor = SkinStyle.Current.Transparent;
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// The top circle is centred with Gravity.HCenter and pushed down 50 units.
						// The two lower circles use explicit X values instead of gravity.
						FrameLayout frameLayout = new FrameLayout
						{
							Y = Application.GetRealHeight(50),
							Gravity = Gravity.HCenter,
							Width = Application.GetMinRealAverage(220),
							Height = Application.GetMinRealAverage(220),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							Radius = (uint)Application.GetMinRealAverage(110),
						};
						rootFrameLayout.AddChidren(frameLayout);
						Button bntTitle = new Button
						{
							Height = Application.GetMinRealAverage(74),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout.AddChidren(bntTitle);

						Button bntContent = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(74),
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 35,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout.AddChidren(bntContent);

						Button btnUnit = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(74),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18,
						};
						frameLayout.AddChidren(btnUnit);
						UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout);

						sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Bottom-left circle of the three: X 67 and Y 300, with width, height and
						// radius from GetRealWidth so it stays round.
						FrameLayout frameLayout2 = new FrameLayout
						{
							
							X = Application.GetRealWidth(67),
							Y = Application.GetRealHeight(300),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout2);
						Button bntTitle2 = new Button
						{
							Height = Application.GetMinRealAverage(74),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout2.AddChidren(bntTitle2);

						Button bntContent2 = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(74),
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 35,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout2.AddChidren(bntContent2);

						Button btnUnit2 = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(74),
							TextAlignment = TextAlignment.TopCenter,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18,
						};
						frameLayout2.AddChidren(btnUnit2);
						UpdateText(sensor, bntTitle2, bntContent2, btnUnit2, frameLayout2);

						sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Bottom-right circle: its X is frameLayout2.Right plus 67, so it depends
						// on frameLayout2 having been created and positioned first.
						FrameLayout frameLayout3 = new FrameLayout
						{
							X = frameLayout2.Right+Application.GetRealWidth(67),
							Y = Application.GetRealHeight(300),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BorderColor = unitBackColor,
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout3);
						Button bntTitle3 = new Button
						{
							Height = Application.GetMinRealAverage(81),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout3.AddChidren(bntTitle3);

						Button bntContent3 = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(65),
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 35,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout3.AddChidren(bntContent3);

						Button btnUnit3 = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(74),
							TextAlignment = TextAlignment.TopCenter,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18,
						};
						frameLayout3.AddChidren(btnUnit3);
						// Third thread for this page; each of the three circles now repaints on
						// its own ten-second cycle.
						UpdateText(sensor, bntTitle3, bntContent3, btnUnit3, frameLayout3);
					}//剩4个
					else if(sensorList.Count%5 == 4)
					{
						// Remainder of four: a two-by-two grid of 220-wide circles with rows at Y
						// 30 and Y 300. Each row starts 67 units from the left, and its second
						// circle sits 67 units past the first one's Right edge.
						Common sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						string titleText = "", contentText = "", unitText = "";
						uint unitBackColor = SkinStyle.Current.Transparent;
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						FrameLayout frameLayout = new FrameLayout
						{
							X= Application.GetRealWidth(67),
							Y= Application.GetRealHeight(30),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout);
						Button bntTitle = new Button
						{
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout.AddChidren(bntTitle);

						Button bntContent = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(65),
							TextAlignment = TextAlignment.Center,
                            TextSize = 30,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = contentText,
						};
						frameLayout.AddChidren(bntContent);

						Button btnUnit = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.TopCenter,
                            Text = unitText,
                            TextSize = 18
						};
						frameLayout.AddChidren(btnUnit);
						UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout);

						sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Top-right circle of the grid: its X comes from frameLayout.Right and it
						// shares the top row's Y of 30.
						FrameLayout frameLayout2 = new FrameLayout
						{
							X = frameLayout.Right+Application.GetRealWidth(67),
							Y = Application.GetRealHeight(30),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout2);
						Button bntTitle2 = new Button
						{
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout2.AddChidren(bntTitle2);

						Button bntContent2 = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(64),
                            TextSize = 30,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout2.AddChidren(bntContent2);

						Button btnUnit2 = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.TopCenter,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18
						};
						frameLayout2.AddChidren(btnUnit2);
						UpdateText(sensor, bntTitle2, bntContent2, btnUnit2, frameLayout2);

						sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Bottom-left circle of the grid: its X of 67 repeats the top-left
						// circle's, so the two columns line up.
						FrameLayout frameLayout3 = new FrameLayout
						{
							X = Application.GetRealWidth(67),
							Y = Application.GetRealHeight(300),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BorderColor = unitBackColor,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							BackgroundColor = SkinStyle.Current.SensorContentView,
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout3);
						Button bntTitle3 = new Button
						{
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = titleText,
							TextSize = 18,
						};
						frameLayout3.AddChidren(bntTitle3);

						Button bntContent3 = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(64),
                            TextColor = SkinStyle.Current.TextColor1,
                            TextSize = 30,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout3.AddChidren(bntContent3);

						Button btnUnit3 = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(79),
							TextColor = SkinStyle.Current.TextColor1,
							TextAlignment = TextAlignment.TopCenter,
                            Text = unitText,
                            TextSize = 18
						};
						frameLayout3.AddChidren(btnUnit3);
						UpdateText(sensor, bntTitle3, bntContent3, btnUnit3, frameLayout3);

						sensor = sensorList[i++];
						//InitText初始化标题，内容，颜色值等
						InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
						// Bottom-right circle of the grid: its X comes from frameLayout3.Right.
						// After it, all four remaining sensors have a circle and a thread.
						FrameLayout frameLayout4 = new FrameLayout
						{
							X = frameLayout3.Right + Application.GetRealWidth(67),
							Y = Application.GetRealHeight(300),
							Width = Application.GetRealWidth(220),
							Height = Application.GetRealWidth(220),
							BorderColor = unitBackColor,
							BackgroundColor = SkinStyle.Current.SensorContentView,
							BorderWidth = (uint)Application.GetMinRealAverage(5),
							Radius = (uint)Application.GetRealWidth(110),
						};
						rootFrameLayout.AddChidren(frameLayout4);
						Button bntTitle4 = new Button
						{
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.Center,
                            TextColor = SkinStyle.Current.TextColor1,
							Text = titleText,
							TextSize = 18,
						};
						frameLayout4.AddChidren(bntTitle4);

						Button bntContent4 = new Button
						{
							Y = bntTitle.Bottom,
							Height = Application.GetMinRealAverage(64),
                            TextSize = 30,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = contentText,
							TextAlignment = TextAlignment.Center,
						};
						frameLayout4.AddChidren(bntContent4);

						Button btnUnit4 = new Button
						{
							Y = bntContent.Bottom,
							Height = Application.GetMinRealAverage(79),
							TextAlignment = TextAlignment.TopCenter,
                            TextColor = SkinStyle.Current.TextColor1,
                            Text = unitText,
                            TextSize = 18
						};
						frameLayout4.AddChidren(btnUnit4);
						UpdateText(sensor, bntTitle4, bntContent4, btnUnit4, frameLayout4);
					}
				}
				else										//非最后一页
				{
					//新建大框架，放5个上传感器
					Common sensor = sensorList[i++];
					//InitText初始化标题，内容，颜色值等
					string titleText = "", contentText = "", unitText = "";
					// A full page, meaning any page that is not the last: one 280-wide circle
					// centred at the top for the page's first sensor, then a row of four 147-wide
					// circles for the next four. Exactly five indexes are used here, and on the
					// last pass the remainder cases continue from where this left i.
					uint unitBackColor = SkinStyle.Current.Transparent;
					// InitText fills the texts and colour for the page's first sensor before any
					// view is built. The circle therefore shows the object's current values before
					// the first repaint from its polling thread.
					InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
					// The large circle sits 30 units down, centred horizontally, with radius 140
					// (half of 280). Its Bottom fixes the row below: frameLayout2 is placed 50
					// units under it.
					FrameLayout frameLayout = new FrameLayout
					{
						Y = Application.GetMinRealAverage(30),
						Gravity = Gravity.HCenter,
						Width = Application.GetMinRealAverage(280),
						Height = Application.GetMinRealAverage(280),
						BorderColor = unitBackColor,
						BackgroundColor = SkinStyle.Current.SensorContentView,
						BorderWidth = (uint)Application.GetMinRealAverage(10),
						Radius = (uint)Application.GetMinRealAverage(140),
					};
					rootFrameLayout.AddChidren(frameLayout);
					Button bntTitle = new Button
					{
						Height = Application.GetMinRealAverage(98),
						TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = titleText,
						TextSize = 20,
					};
					frameLayout.AddChidren(bntTitle);

					Button bntContent = new Button
					{
						Y = bntTitle.Bottom,
						Height = Application.GetMinRealAverage(83),
						TextSize = 35,
						Text = contentText,
                        TextColor = SkinStyle.Current.TextColor1,
                        TextAlignment = TextAlignment.Center,
					};
					frameLayout.AddChidren(bntContent);

					Button btnUnit = new Button
					{
						Y = bntContent.Bottom,
						Height = Application.GetMinRealAverage(98),
						TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 20,
						Text = unitText
					};
					frameLayout.AddChidren(btnUnit);
					UpdateText(sensor, bntTitle, bntContent, btnUnit, frameLayout);

					sensor = sensorList[i++];
					//InitText初始化标题，内容，颜色值等
					InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
					// The row starts 10 units from the left. Its circles are 147 across with
					// radius 73, and each uses GetRealWidth for both sides so it stays round.
					FrameLayout frameLayout2 = new FrameLayout
					{
						X = Application.GetRealWidth(10),
						Y = frameLayout.Bottom+Application.GetRealHeight(50),
						Width = Application.GetRealWidth(147),
						Height = Application.GetRealWidth(147),
						BorderColor = unitBackColor,
						BackgroundColor = SkinStyle.Current.SensorContentView,
						BorderWidth = (uint)Application.GetMinRealAverage(5),
						Radius = (uint)Application.GetRealWidth(73),
					};
					rootFrameLayout.AddChidren(frameLayout2);
					// bntTitle and bntContent are reassigned to new buttons for each row circle.
					// Each UpdateText call is handed the current objects, so threads started
					// earlier keep the buttons they were given.
					bntTitle = new Button
					{
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = titleText,
					};
					frameLayout2.AddChidren(bntTitle);

					bntContent = new Button
					{
						Y = bntTitle.Bottom,
						Height = Application.GetMinRealAverage(47),
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 20,
                        Text = contentText,
						TextAlignment = TextAlignment.Center,
					};
					frameLayout2.AddChidren(bntContent);

					Button btnUnit2 = new Button
					{
						Y = bntContent.Bottom,
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.TopCenter,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = unitText
					};
					frameLayout2.AddChidren(btnUnit2);
					UpdateText(sensor, bntTitle, bntContent, btnUnit2, frameLayout2);

					sensor = sensorList[i++];
					//InitText初始化标题，内容，颜色值等
					InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
					// Each further row circle takes its X from the previous circle's Right plus 10
					// and its Y from frameLayout2, so the four circles share one top edge. The row
					// spans about 10 + 4×147 + 3×10 = 628 design units, depending on how
					// GetRealWidth and GetMinRealAverage scale.
					FrameLayout frameLayout3 = new FrameLayout
					{
						X = frameLayout2.Right + Application.GetMinRealAverage(10),
						Y = frameLayout2.Y,
						Width = Application.GetRealWidth(147),
						Height = Application.GetRealWidth(147),
						BorderColor = unitBackColor,
						BackgroundColor = SkinStyle.Current.SensorContentView,
						BorderWidth = (uint)Application.GetMinRealAverage(5),
						Radius = (uint)Application.GetRealWidth(73),
					};
					rootFrameLayout.AddChidren(frameLayout3);
					bntTitle = new Button
					{
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = titleText,
					};
					frameLayout3.AddChidren(bntTitle);

					bntContent = new Button
					{
						Y = bntTitle.Bottom,
						Height = Application.GetMinRealAverage(47),
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 20,
                        Text = contentText,
						TextAlignment = TextAlignment.Center,
					};
					frameLayout3.AddChidren(bntContent);

					Button btnUnit3 = new Button
					{
						Y = bntContent.Bottom,
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.TopCenter,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = unitText
					};
					frameLayout3.AddChidren(btnUnit3);
					UpdateText(sensor, bntTitle, bntContent, btnUnit3, frameLayout3);

					sensor = sensorList[i++];
					//InitText初始化标题，内容，颜色值等
					InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
					// The fourth circle of the page, placed right of frameLayout3 on the same row.
					FrameLayout frameLayout4 = new FrameLayout
					{
						X = frameLayout3.Right + Application.GetMinRealAverage(10),
						Y = frameLayout2.Y,
						Width = Application.GetRealWidth(147),
						Height = Application.GetRealWidth(147),
						BorderColor = unitBackColor,
						BackgroundColor = SkinStyle.Current.SensorContentView,
						BorderWidth = (uint)Application.GetMinRealAverage(5),
						Radius = (uint)Application.GetRealWidth(73),
					};
					rootFrameLayout.AddChidren(frameLayout4);
					bntTitle = new Button
					{
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.Center,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = titleText,
					};
					frameLayout4.AddChidren(bntTitle);

					bntContent = new Button
					{
						Y = bntTitle.Bottom,
						Height = Application.GetMinRealAverage(47),
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 20,
                        Text = contentText,
						TextAlignment = TextAlignment.Center,
					};
					frameLayout4.AddChidren(bntContent);

					Button btnUnit4 = new Button
					{
						Y = bntContent.Bottom,
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.TopCenter,
                        TextColor = SkinStyle.Current.TextColor1,
                        Text = unitText
					};
					frameLayout4.AddChidren(btnUnit4);
					UpdateText(sensor, bntTitle, bntContent, btnUnit4, frameLayout4);

					sensor = sensorList[i++];
					//InitText初始化标题，内容，颜色值等
					InitText(sensor, out titleText, out contentText, out unitBackColor, out unitText);
					// The fifth and last circle of the full page, placed right of frameLayout4 on
					// the same row.
					FrameLayout lastFrameLayout = new FrameLayout
					{
						X = frameLayout4.Right + Application.GetMinRealAverage(10),
						Y = frameLayout2.Y,
						Width = Application.GetRealWidth(147),
						Height = Application.GetRealWidth(147),
						BorderColor = unitBackColor,
						BackgroundColor = SkinStyle.Current.SensorContentView,
						BorderWidth = (uint)Application.GetMinRealAverage(5),
						Radius = (uint)Application.GetRealWidth(73),
					};
					rootFrameLayout.AddChidren(lastFrameLayout);
					bntTitle = new Button
					{
						TextColor = SkinStyle.Current.TextColor1,
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.Center,
						Text = titleText,
					};
					lastFrameLayout.AddChidren(bntTitle);

					bntContent = new Button
					{
						TextColor = SkinStyle.Current.TextColor1,
						Y = bntTitle.Bottom,
						Height = Application.GetMinRealAverage(47),
						TextSize = 20,
						Text = contentText,
						TextAlignment = TextAlignment.Center,
					};
					lastFrameLayout.AddChidren(bntContent);

					Button btnUnit5 = new Button
					{
						TextColor = SkinStyle.Current.TextColor1,
						Y = bntContent.Bottom,
						Height = Application.GetMinRealAverage(47),
						TextAlignment = TextAlignment.TopCenter,
						Text = unitText
					};
					lastFrameLayout.AddChidren(btnUnit5);
					// After this call i has advanced by five, ready for the next pass of the page
					// loop.
					UpdateText(sensor, bntTitle, bntContent, btnUnit5, lastFrameLayout);
				}
       
			}
			//感器使用参考
			//参考框架1
			FrameLayout frameLayout5 = new FrameLayout
			{
				Y = pageLayout.Bottom,
				Height = Application.GetRealHeight(20),
				BackgroundColor = SkinStyle.Current.MainColor,
			};
			// A 20-unit strip in the header colour separates the sensor pages from the reference
			// pages. It is placed at pageLayout's Bottom.
			contentFrameLayout.AddChidren(frameLayout5);
			//EEROW框架
			PageLayout pageLayout2 = new PageLayout
			{
				Y = frameLayout5.Bottom,
				Height = Application.GetRealHeight(Application.DesignHeight - 126 -20) - Application.GetMinRealAverage(620),
				IsShowPoint = true
			};
			// The reference pager fills the rest of the screen. Its height subtracts the header
			// (36 + 90 = 126 design units) and the 20-unit strip from the design height, then a
			// further scaled 620 for the sensor area. Page dots are always on here.
			contentFrameLayout.AddChidren(pageLayout2);
			//OPAGE框架,PM2.5显示，判断设备前面是否有PM2.5
			if(sensorList.FindAll((obj) => { return obj.Type == DeviceType.SensorPM25 ; }).Count != 0)
			{
				// A reference page is added only when at least one PM2.5 sensor is in the list.
				// The reference pages therefore follow the order PM2.5, CO2, TVOC, temperature,
				// humidity, skipping absent types; a room with only CO2 and humidity sensors gets
				// two pages.
				FrameLayout frameLayoutMsg = new FrameLayout();
				pageLayout2.AddChidren(frameLayoutMsg);

				//PM25框架
				FrameLayout frameLayoutMsg1 = new FrameLayout
				{
					X = Application.GetRealWidth(55),
					Width = Application.GetRealWidth(530),
				};
				// Each reference page uses the same frame: a column 530 wide and 55 units in. It
				// holds a localised title 60 high, a subtitle 40 high, then four rows of a
				// coloured ring, a range text and a level text.
				frameLayoutMsg.AddChidren(frameLayoutMsg1);
				//PM25文本提示，文本class = MyInternationalizationString.SensorReferenceTipPM25Title
				Button frameLayoutMsg11 = new Button
				{
					Height = Application.GetRealHeight(60),
					TextID = MyInternationalizationString.SensorReferenceTipPM25Title,
					TextAlignment = TextAlignment.Center,
                    TextColor = SkinStyle.Current.TextColor1,
                };
				// TextID is set instead of Text, so the button looks up the title in the
				// localisation table itself, unlike the range texts further down.
				frameLayoutMsg1.AddChidren(frameLayoutMsg11);
				//PM25文本介绍：PM2.5
				Button frameLayoutMsg12 = new Button
				{
					Y = frameLayoutMsg11.Bottom,
					Height = Application.GetRealHeight(40),
					TextID = MyInternationalizationString.SensorReferenceTipPM25SubTitle,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsg12);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame = new FrameLayout
				{
					Y = frameLayoutMsg12.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel1,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				// Each row is a 40-unit ring in the level colour, the range text 10 units to its
				// right, and the localised level label after that, right-aligned. The ring sits 10
				// units below the previous text row's Bottom, so each row steps down by the
				// 60-unit text height.
				frameLayoutMsg1.AddChidren(frameLayoutMsgFrame);
				//value范围，内容
				Button frameLayoutMsgValue = new Button
				{
					X = frameLayoutMsgFrame.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsg12.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "0≤x≤35",
					TextAlignment = TextAlignment.Left,
				};
				// Range texts are fixed strings, not derived from the thresholds in InitText or
				// UpdateText. Changing a threshold there does not change what this legend says.
				frameLayoutMsg1.AddChidren(frameLayoutMsgValue);
				//对应的问题：指数性：优
				Button frameLayoutMsgValueTXT = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue.Right,
					Y = frameLayoutMsg12.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipPM25Level1,
					TextAlignment = TextAlignment.Right,
				};
				// The level label starts at the range button's Right. The range slot is 240 minus
				// 50 for the ring and gap, and the label is 280 wide, so the row roughly fills the
				// 530-wide column.
				frameLayoutMsg1.AddChidren(frameLayoutMsgValueTXT);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame2 = new FrameLayout
				{
					Y = frameLayoutMsgValue.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel2,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				// The second row's ring takes its Y from the first range button's Bottom, so the
				// rows form a chain: moving one row moves every row below it.
				frameLayoutMsg1.AddChidren(frameLayoutMsgFrame2);
				//value范围，内容
				Button frameLayoutMsgValue2 = new Button
				{
					X = frameLayoutMsgFrame2.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "36≤x≤75",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValue2);
				//对应的问题：指数性：劣
				Button frameLayoutMsgValueTXT2 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue2.Right,
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipPM25Level2,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValueTXT2);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame3 = new FrameLayout
				{
					Y = frameLayoutMsgValue2.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel3,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgFrame3);
				//value范围，内容
				Button frameLayoutMsgValue3 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame3.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "75<x<115",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValue3);
				//对应的问题：指数性：差
				Button frameLayoutMsgValueTXT3 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue3.Right,
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipPM25Level3,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValueTXT3);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame4 = new FrameLayout
				{
					Y = frameLayoutMsgValue3.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel4,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				// The fourth and last row uses SensorLevel4. The PM2.5 rings go from Level1 to
				// Level4 from top to bottom, in the same order as the circle colours.
				frameLayoutMsg1.AddChidren(frameLayoutMsgFrame4);
				//value范围，内容
				Button frameLayoutMsgValue4 = new Button
				{
					X = frameLayoutMsgFrame4.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "115<x",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValue4);
				//对应的问题：指数性：很差
				Button frameLayoutMsgValueTXT4 = new Button
				{
					X = frameLayoutMsgValue4.Right,
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipPM25Level4,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg1.AddChidren(frameLayoutMsgValueTXT4);
			}
			//判断设备前面是否有CO2
			if (sensorList.FindAll((obj) => { return obj.Type == DeviceType.SensorCO2; }).Count != 0)
			{
				// The CO2 reference page repeats the PM2.5 layout with CO2 title, subtitle and
				// level strings. Its rows list 0–1000, 1000–2000, 2000–5000 and above 5000 ppm, in
				// Level1 to Level4 order.
				FrameLayout frameLayoutMsg = new FrameLayout();
				pageLayout2.AddChidren(frameLayoutMsg);

				FrameLayout frameLayoutMsg2 = new FrameLayout
				{
					X = Application.GetRealWidth(55),
					Width = Application.GetRealWidth(530),
				};
				frameLayoutMsg.AddChidren(frameLayoutMsg2);
				Button frameLayoutMsg21 = new Button
				{
					Height = Application.GetRealHeight(60),
					TextID = MyInternationalizationString.SensorReferenceTipCO2Title,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsg21);
				Button frameLayoutMsg22 = new Button
				{
					Y = frameLayoutMsg21.Bottom,
					Height = Application.GetRealHeight(40),
					TextID = MyInternationalizationString.SensorReferenceTipCO2SubTitle,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsg22);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame = new FrameLayout
				{
					Y = frameLayoutMsg22.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel1,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgFrame);
				//value范围，内容
				Button frameLayoutMsgValue = new Button
				{
					X = frameLayoutMsgFrame.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsg22.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "0≤x≤1000",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValue);
				//对应的问题：指数性：优
				Button frameLayoutMsgValueTXT = new Button
				{
					X = frameLayoutMsgValue.Right,
					Y = frameLayoutMsg22.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipCO2Level1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValueTXT);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame2 = new FrameLayout
				{
					Y = frameLayoutMsgValue.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel2,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgFrame2);
				//value范围，内容
				Button frameLayoutMsgValue2 = new Button
				{
					X = frameLayoutMsgFrame2.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "1000<x≤2000",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValue2);
				//对应的问题：指数性：劣
				Button frameLayoutMsgValueTXT2 = new Button
				{
					X = frameLayoutMsgValue2.Right,
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipCO2Level2,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValueTXT2);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame3 = new FrameLayout
				{
					Y = frameLayoutMsgValue2.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel3,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgFrame3);
				//value范围，内容
				Button frameLayoutMsgValue3 = new Button
				{
					X = frameLayoutMsgFrame3.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "2000<x≤5000",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValue3);
				//对应的问题：指数性：差
				Button frameLayoutMsgValueTXT3 = new Button
				{
					X = frameLayoutMsgValue3.Right,
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipCO2Level3,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValueTXT3);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame4 = new FrameLayout
				{
					Y = frameLayoutMsgValue3.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel4,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgFrame4);
				//value范围，内容
				Button frameLayoutMsgValue4 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame4.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "5000<x",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValue4);
				//对应的问题：指数性：很差
				Button frameLayoutMsgValueTXT4 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue4.Right,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTipCO2Level4,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg2.AddChidren(frameLayoutMsgValueTXT4);
			}
			//是否有TVOC
			if (sensorList.FindAll((obj) => { return obj.Type == DeviceType.SensorTVOC; }).Count != 0)
			{
				//PageLayout框架
				FrameLayout frameLayoutMsg = new FrameLayout();
				// The TVOC reference page uses the same layout; its rows list 0–0.6, 0.61–2,
				// 2.01–5 and above 5 mg/m3, ringed Level1 to Level4.
				pageLayout2.AddChidren(frameLayoutMsg);

				FrameLayout frameLayoutMsg3 = new FrameLayout
				{
					X = Application.GetRealWidth(55),
					Width = Application.GetRealWidth(530),
				};
				frameLayoutMsg.AddChidren(frameLayoutMsg3);
				Button frameLayoutMsg31 = new Button
				{
					Height = Application.GetRealHeight(60),
					TextID = MyInternationalizationString.SensorReferenceTipTVOCTitle,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsg31);
				Button frameLayoutMsg32 = new Button
				{
					Y = frameLayoutMsg31.Bottom,
					Height = Application.GetRealHeight(40),
					TextID = MyInternationalizationString.SensorReferenceTipTVOCSubTitle,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsg32);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame = new FrameLayout
				{
					Y = frameLayoutMsg32.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel1,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgFrame);
				//value范围，内容
				Button frameLayoutMsgValue = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsg32.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "0≤x≤0.6",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValue);
				//对应的问题：指数性：优
				Button frameLayoutMsgValueTXT = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue.Right,
					Y = frameLayoutMsg32.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTVOCTipLevel1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValueTXT);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame2 = new FrameLayout
				{
					Y = frameLayoutMsgValue.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel2,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgFrame2);
				//value范围，内容
				Button frameLayoutMsgValue2 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame2.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "0.61≤x≤2",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValue2);

				//对应的问题：指数性：轻度污染
				Button frameLayoutMsgValueTXT2 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue2.Right,
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTVOCTipLevel2,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValueTXT2);

				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame3 = new FrameLayout
				{
					Y = frameLayoutMsgValue2.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel3,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgFrame3);
				//value范围，内容
				Button frameLayoutMsgValue3 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame3.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "2.01≤x≤5",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValue3);

				//对应的问题：指数性：中度污染
				Button frameLayoutMsgValueTXT3 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue3.Right,
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTVOCTipLevel3,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValueTXT3);

				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame4 = new FrameLayout
				{
					Y = frameLayoutMsgValue3.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel4,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgFrame4);
				//value范围，内容
				Button frameLayoutMsgValue4 = new Button
				{
					X = frameLayoutMsgFrame4.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "5<x",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValue4);
				//对应的问题：指数性：重度污染
				Button frameLayoutMsgValueTXT4 = new Button
				{
					X = frameLayoutMsgValue4.Right,
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTVOCTipLevel4,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg3.AddChidren(frameLayoutMsgValueTXT4);
			}
			//是否有Temp
			if (sensorList.FindAll((obj) => { return obj.Type == DeviceType.SensorTemperature; }).Count != 0)
			{
				//PageLayout框架
				FrameLayout frameLayoutMsg = new FrameLayout();
				// The temperature reference page lists two ranges per row for levels 2 to 3,
				// because the banded tests in InitText and UpdateText give one colour to both a
				// cooler and a warmer range.
				pageLayout2.AddChidren(frameLayoutMsg);

				FrameLayout frameLayoutMsg4 = new FrameLayout
				{
					X = Application.GetRealWidth(55),
					Width = Application.GetRealWidth(530),
				};
				frameLayoutMsg.AddChidren(frameLayoutMsg4);
				//Temp传感器提示
				Button frameLayoutMsg41 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					Height = Application.GetRealHeight(60),
					TextID = MyInternationalizationString.SensorReferenceTempTipTitle,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsg41);
				//Temp传感器说明
				Button frameLayoutMsg42 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsg41.Bottom,
					Height = Application.GetRealHeight(40),
					TextID = MyInternationalizationString.SensorReferenceTempTipSubTitle,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsg42);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame = new FrameLayout
				{
					Y = frameLayoutMsg42.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel1,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgFrame);
				//value范围，内容
				Button frameLayoutMsgValue = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsg42.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "25≤x<27°",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValue);
				//对应的问题：指数性：最适宜
				Button frameLayoutMsgValueTXT = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue.Right,
					Y = frameLayoutMsg42.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTempTipLevel1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValueTXT);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame2 = new FrameLayout
				{
					Y = frameLayoutMsgValue.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel2,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgFrame2);
				//value范围，内容
				Button frameLayoutMsgValue2 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame2.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "20≤x<25°/27≤x<30°",
					TextAlignment = TextAlignment.Left,
					TextSize = 10,
				};
				// The combined two-range strings are longer, so these range buttons set TextSize
				// 10, while the other range texts keep the default size.
				frameLayoutMsg4.AddChidren(frameLayoutMsgValue2);
				//对应的问题：指数性：舒适
				Button frameLayoutMsgValueTXT2 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgValue2.Right,
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTempTipLevel2,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValueTXT2);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame3 = new FrameLayout
				{
					Y = frameLayoutMsgValue2.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel3,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgFrame3);
				//value范围，内容
				Button frameLayoutMsgValue3 = new Button
				{
					TextColor = SkinStyle.Current.TextColor1,
					X = frameLayoutMsgFrame3.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "18≤x<20°/30≤x<33°",
					TextAlignment = TextAlignment.Left,
					TextSize = 10,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValue3);
				//对应的问题：指数性：注意
				Button frameLayoutMsgValueTXT3 = new Button
				{
					X = frameLayoutMsgValue3.Right,
					Y = frameLayoutMsgValue2.Bottom,
					TextColor = SkinStyle.Current.TextColor1,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTempTipLevel3,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValueTXT3);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame4 = new FrameLayout
				{
					Y = frameLayoutMsgValue3.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel4,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgFrame4);
				//value范围，内容
				Button frameLayoutMsgValue4 = new Button
				{
					X = frameLayoutMsgFrame4.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "x<18°/x≤33°",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValue4);
				//对应的问题：指数性：警告
				Button frameLayoutMsgValueTXT4 = new Button
				{
					X = frameLayoutMsgValue4.Right,
					Y = frameLayoutMsgValue3.Bottom,
					TextColor = SkinStyle.Current.TextColor1,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTempTipLevel4,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg4.AddChidren(frameLayoutMsgValueTXT4);
			}
			//是否有Humidity
			if (sensorList.FindAll((obj) => { return obj.Type == DeviceType.SensorHumidity; }).Count != 0)
			{
				//PageLayout框架
				FrameLayout frameLayoutMsg = new FrameLayout();
				// On the humidity reference page the rings are coloured Level4, Level1, Level2 and
				// Level3 from top to bottom, the same colour order used by UpdateText's humidity
				// mapping.
				pageLayout2.AddChidren(frameLayoutMsg);

				FrameLayout frameLayoutMsg5 = new FrameLayout
				{
					X = Application.GetRealWidth(55),
					Width = Application.GetRealWidth(530),
				};
				frameLayoutMsg.AddChidren(frameLayoutMsg5);
				//Humidity传感器提示
				Button frameLayoutMsg51 = new Button
				{
					Height = Application.GetRealHeight(60),
					TextID = MyInternationalizationString.SensorReferenceHumidityTipTitle,
					TextColor = SkinStyle.Current.TextColor1,
					TextAlignment = TextAlignment.Center,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsg51);
				//Humidity传感器说明
				Button frameLayoutMsg52 = new Button
				{
					Y = frameLayoutMsg51.Bottom,
					Height = Application.GetRealHeight(40),
					TextID = MyInternationalizationString.SensorReferenceHumidityTipSubTitle,
					TextAlignment = TextAlignment.Center,
					TextColor = SkinStyle.Current.TextColor1
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsg52);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame = new FrameLayout
				{
					Y = frameLayoutMsg52.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel4,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				// The first humidity row uses SensorLevel4 for the driest range, x≤30%, matching
				// the <= 30 test in both InitText and UpdateText.
				frameLayoutMsg5.AddChidren(frameLayoutMsgFrame);
				//value范围，内容
				Button frameLayoutMsgValue = new Button
				{
					X = frameLayoutMsgFrame.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsg52.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "x≤30%",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValue);
				//对应的问题：感觉干燥
				Button frameLayoutMsgValueTXT = new Button
				{
					X = frameLayoutMsgValue.Right,
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsg52.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceHumidityTipLevel3,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValueTXT);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame2 = new FrameLayout
				{
					Y = frameLayoutMsgValue.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel1,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgFrame2);
				//value范围，内容
				Button frameLayoutMsgValue2 = new Button
				{
					X = frameLayoutMsgFrame2.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "30<x≤50%",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValue2);
				//对应的问题：指数性：舒适
				Button frameLayoutMsgValueTXT2 = new Button
				{
					X = frameLayoutMsgValue2.Right,
					Y = frameLayoutMsgValue.Bottom,
					TextColor = SkinStyle.Current.TextColor1,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceTempTipLevel1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValueTXT2);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame3 = new FrameLayout
				{
					Y = frameLayoutMsgValue2.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel2,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgFrame3);
				//value范围，内容
				Button frameLayoutMsgValue3 = new Button
				{
					X = frameLayoutMsgFrame3.Right + Application.GetRealWidth(10),
					Y = frameLayoutMsgValue2.Bottom,
					Height = Application.GetRealHeight(60),
					TextColor = SkinStyle.Current.TextColor1,
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "50<x≤70%",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValue3);
				//对应的问题：指数性：潮湿
				Button frameLayoutMsgValueTXT3 = new Button
				{
					X = frameLayoutMsgValue3.Right,
					Y = frameLayoutMsgValue2.Bottom,
					TextColor = SkinStyle.Current.TextColor1,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceHumidityTipLevel1,
					TextAlignment = TextAlignment.Right,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValueTXT3);
				//边框框内FrameLayout，框框的FrameLayout，用于定位
				FrameLayout frameLayoutMsgFrame4 = new FrameLayout
				{
					Y = frameLayoutMsgValue3.Bottom + Application.GetMinRealAverage(10),
					Width = Application.GetMinRealAverage(40),
					Height = Application.GetMinRealAverage(40),
					Radius = (uint)Application.GetMinRealAverage(20),
					BorderColor = SkinStyle.Current.SensorLevel3,
					BackgroundColor = SkinStyle.Current.SensorContentView,
					BorderWidth = (uint)Application.GetMinRealAverage(5),
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgFrame4);
				//value范围，内容
				Button frameLayoutMsgValue4 = new Button
				{
					X = frameLayoutMsgFrame4.Right + Application.GetRealWidth(10),
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(240) - Application.GetMinRealAverage(50),
					Text = "70%<x",
					TextAlignment = TextAlignment.Left,
				};
				frameLayoutMsg5.AddChidren(frameLayoutMsgValue4);
				//对应的问题：指数性：土
				Button frameLayoutMsgValueTXT4 = new Button
				{
					X = frameLayoutMsgValue4.Right,
					TextColor = SkinStyle.Current.TextColor1,
					Y = frameLayoutMsgValue3.Bottom,
					Height = Application.GetRealHeight(60),
					Width = Application.GetRealWidth(280),
					TextID = MyInternationalizationString.SensorReferenceHumidityTipLevel2,
					TextAlignment = TextAlignment.Right,
				};
				// Last reference page. None of the legend views are passed to UpdateText, so the
				// reference pages stay static while only the sensor circles are repainted.
				frameLayoutMsg5.AddChidren(frameLayoutMsgValueTXT4);
			}
		}
	}
}
