/*
 * Lists the current region's timers in a scrollable view and lets the user add them, switch them
 * on or off and delete them. ShowPage builds the title bar and bodyView. InitScheduleView then
 * fetches the timer list on a worker thread and passes each timer to initSchedule, which builds a
 * row on the main thread. initSchedule is also the callback handed to AddSchedule, so a timer
 * saved in the editor is appended the same way. The fetch, add and switch actions show the shared
 * loading indicator and hide it in a finally block, whether the work succeeded or threw.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
namespace Shared.SimpleControl
{
	namespace Phone
	{
		public class UserSchedule : FrameLayout
		{
			/// <summary>
			/// This is the scroll list that initSchedule appends rows to. It is created only in
			/// ShowPage, so rows can be added only after ShowPage has run.
			/// </summary>
			VerticalScrolViewLayout bodyView;
			public UserSchedule()
			{
				this.BackgroundColor = SkinStyle.Current.MainColor;
			}

			public void ShowPage()
			{
				var titleView = new FrameLayout()
				{
					Y = Application.GetRealHeight(36),
					Height = Application.GetRealHeight(90),
					Width = Application.GetRealWidth(640),
				};
				this.AddChidren(titleView);
				var titleName = new Button()
				{
					TextAlignment = TextAlignment.Center,
					TextID = MyInternationalizationString.Schedule,
					TextColor = SkinStyle.Current.TextColor1,
					TextSize = 19,
				};
				titleView.AddChidren(titleName);
				var backButton = new Button()
				{
					Height = Application.GetRealHeight(100),
					Width = Application.GetRealWidth(85),
					UnSelectedImagePath = "Item/Back.png",
					SelectedImagePath = "Item/BackSelected.png",
				};
				titleView.AddChidren(backButton);
				backButton.MouseUpEventHandler += (sender, e) =>
				{
					var currentParent = this.Parent as PageLayout;
					currentParent.PageIndex--;
				};
				var addSchedule = new Button()
				{
					Width = Application.GetRealWidth(55),
					Height = Application.GetRealHeight(55),
					UnSelectedImagePath = "Item/+.png",
					SelectedImagePath = "Item/+.png",
					X = Application.GetRealWidth(560),
					Y = Application.GetRealHeight(17),
				};
				titleView.AddChidren(addSchedule);
				addSchedule.MouseUpEventHandler += (sender, e) =>
				{
					MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
					// The editor is built on the main thread after a 100 ms pause on a worker
					// thread. The finally block queues its Hide after that build, so the indicator
					// goes away once the editor is shown.
					System.Threading.Tasks.Task.Run(() =>
					{
						try
						{
							System.Threading.Thread.Sleep(100);
							Application.RunOnMainThread(() =>
							{
								// The new timer's defaults come from the current moment. "%z"
								// gives the UTC offset in whole hours with a sign, for example
								// "+8" converts to 8. Periodicity is the current weekday number as
								// a string, with Sunday as "0" and Wednesday as "3". The name uses
								// a "yy-MM-dd" date, and the execution time is 24-hour "HH:mm".
								var schedule = new Timer()
								{
									TimeZone = Convert.ToInt32(DateTime.Now.ToString("%z")),
									RegionID = UserConfig.Instance.CurrentRegion.Id,
									Periodicity = ((int)DateTime.Now.DayOfWeek).ToString(),
									TimerType = TimerType.Week,
									TimerName = "Schedule " + DateTime.Now.ToString("yy-MM-dd"),
									ExecutionTime = DateTime.Now.ToString("HH:mm"),
								};
								// When the editor reports a saved timer, initSchedule appends it
								// as a new row. The editor is added to the settings page view,
								// which then switches to index 2 to show it.
								var newSechedule = new AddSchedule((obj) =>
								{
									this.initSchedule(obj);
								});
								UserMiddle.SettingPageView.AddChidren(newSechedule);
								newSechedule.ShowPage(schedule);
								UserMiddle.SettingPageView.PageIndex = 2;
							});
						}
						catch (Exception ex)
						{
							Utlis.WriteLine(ex.Message);
						}
						finally
						{
							Application.RunOnMainThread(() =>
							{
								MainPage.Loading.Hide();
							});
						}
					});
				};

				// The list fills the design height left below the 126-unit header.
				bodyView = new VerticalScrolViewLayout()
				{
					Y = titleView.Bottom,
					Height = Application.GetRealHeight(Application.DesignHeight - 126),
					BackgroundColor = SkinStyle.Current.ViewColor,
				};
				this.AddChidren(bodyView);
				this.InitScheduleView();
			}

			/// <summary>
			/// Sends GetTimerList a Timer with only RegionID set. Rows are added only when
			/// StateCode is SUCCESS, so an empty list leaves the view blank. Any exception is
			/// logged and not rethrown.
			/// </summary>
			void InitScheduleView()
			{
				MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
				System.Threading.Tasks.Task.Run(() =>
				{
					try
					{
						var timer = new Timer()
						{
							RegionID = UserConfig.Instance.CurrentRegion.Id,
						};
						string dataIn = JsonConvert.SerializeObject(timer);
						var backPack = MainPage.RequestHttps("GetTimerList", dataIn, true, true);
						if (backPack.StateCode == "SUCCESS")
						{
							var timerList = JsonConvert.DeserializeObject<List<Timer>>(backPack.ResponseData.ToString());
							foreach (var item in timerList)
							{
								this.initSchedule(item);
							}
						}
					}
					catch (Exception ex)
					{
						Utlis.WriteLine(ex.Message);
					}
					finally
					{
						Application.RunOnMainThread(() =>
						{
							MainPage.Loading.Hide();
						});
					}
				});
			}
			/// <summary>
			/// Can be called from the worker thread in InitScheduleView because all control
			/// creation is posted to the main thread. Rows are appended in call order.
			/// </summary>
			void initSchedule(Timer schedule)
			{
				Application.RunOnMainThread(() =>
				{
					var rowView = new RowLayout()
					{
						Height = Application.GetRealHeight(180),
					};
					this.bodyView.AddChidren(rowView);

					var timerNameLavel = new Button()
					{
						X = Application.GetRealWidth(30),
						Height = Application.GetRealHeight(60),
						Width = Application.GetRealWidth(290),
						TextAlignment = TextAlignment.MiddleLeft,
						TextColor = SkinStyle.Current.TextColor1,
						Text = schedule.TimerName,
						TextSize = 14,
					};
					rowView.AddChidren(timerNameLavel);

					var roomNameLable = new Button()
					{
						X = timerNameLavel.Right,
						Height = Application.GetRealHeight(60),
						Width = Application.GetRealWidth(290),
						TextAlignment = TextAlignment.MiddleRight,
						TextColor = SkinStyle.Current.TextColor1,
						Text = schedule.RoomName,
					};
					rowView.AddChidren(roomNameLable);

					var timeLable = new Button()
					{ 
						X = Application.GetRealWidth(30),
						Y = Application.GetRealHeight(60),
						Height = Application.GetRealHeight(60),
						Width = Application.GetRealWidth(150),
						Text = schedule.ExecutionTime,
						TextColor = SkinStyle.Current.TextColor1,
						TextAlignment = TextAlignment.MiddleLeft,
						TextSize = 24,
					};
					rowView.AddChidren(timeLable);

					var periodicityLable = new Button()
					{
						X = Application.GetRealWidth(33),
						Y = timeLable.Bottom,
						Height = Application.GetRealHeight(60),
                        Width=Application.GetRealWidth(400),
						TextAlignment = TextAlignment.MiddleLeft,
						TextColor = SkinStyle.Current.TextColor1,
						TextSize = 14,
					};
					rowView.AddChidren(periodicityLable);
					// Periodicity is read as a string of weekday digits, 0 for Sunday through 6
					// for Saturday. Each digit present adds its abbreviation in fixed Sunday-first
					// order, so "531" gives "Mon.Wed.Fri.". A digit outside 0–6 adds nothing.
					if (schedule.Periodicity.Contains("0"))
					{
						periodicityLable.Text += "Sun.";
					}
					if (schedule.Periodicity.Contains("1"))
					{
						periodicityLable.Text += "Mon.";
					}
					if (schedule.Periodicity.Contains("2"))
					{
						periodicityLable.Text += "Tues.";
					}
					if (schedule.Periodicity.Contains("3"))
					{
						periodicityLable.Text += "Wed.";
					}
					if (schedule.Periodicity.Contains("4"))
					{
						periodicityLable.Text += "Thur.";
					}
					if (schedule.Periodicity.Contains("5"))
					{
						periodicityLable.Text += "Fri.";
					}
					if (schedule.Periodicity.Contains("6"))
					{
						periodicityLable.Text += "Sat.";
					}
					// The switch's initial state comes from IsStart, and Tag holds the Guid that
					// the handler sends.
					var switchButton = new Button()
					{
						Width = Application.GetMinRealAverage(90),
						Height = Application.GetMinRealAverage(53),
						X = Application.GetRealWidth(530),
						Y = Application.GetRealHeight(100),
						UnSelectedImagePath = "Item/SwitchClose.png",
						SelectedImagePath = "Item/SwitchOpen.png",
						IsSelected = schedule.IsStart,
						Tag = schedule.Guid,
					};
					// The handler switches this exact button and later restores it through its
					// own reference; the sender only gives the timer's Guid.
					rowView.AddChidren(switchButton);
					switchButton.MouseUpEventHandler +=(sender, e) =>
					{
						// The switch flips at once, before the server replies. The request carries
						// only the Guid and not the new state. If IsEnableTimer does not return
						// SUCCESS, the switch is flipped back on the main thread.
						switchButton.IsSelected = !switchButton.IsSelected;
						MainPage.Loading.Start("Loading");
						System.Threading.Tasks.Task.Run(() =>
						{
							try
							{
								string dataIn = JsonConvert.SerializeObject(new Timer
								{
									Guid = (sender as Button).Tag.ToString(),
								});
								var backPack = MainPage.RequestHttps("IsEnableTimer", dataIn, true, true);
								if (backPack.StateCode != "SUCCESS")
								{
									Application.RunOnMainThread(() =>
									{
										switchButton.IsSelected = !switchButton.IsSelected;
									});
								}
							}
							catch (Exception ex)
							{
								Utlis.WriteLine(ex.Message);
							}
							finally
							{
								Application.RunOnMainThread(() =>
								{
									MainPage.Loading.Hide();
								});
							}
						});
					};
					// The delete action lives in the row's right-side view, and its Tag holds the
					// same Guid as the switch.
					Button delButton = new Button
					{
						TextID = MyInternationalizationString.Del,
						BackgroundColor = SkinStyle.Current.DelColor,
						Tag = schedule.Guid,
					};
					rowView.AddRightView(delButton);
					delButton.MouseUpEventHandler += (sender, e) =>
					{
						// This request runs on a worker thread with no loading indicator; the
						// row is removed on the main thread once the reply arrives.
						var dataIn = JsonConvert.SerializeObject(new Timer
						{
							Guid = (sender as Button).Tag.ToString(),
						});
						System.Threading.Tasks.Task.Run(() =>
						{
							try
							{
								// The row is removed only on a SUCCESS reply; on any other reply
								// or an exception it stays in the list.
								var backPack = MainPage.RequestHttps("DeleteTimer", dataIn, true, true);
								if (backPack.StateCode == "SUCCESS")
								{
									Application.RunOnMainThread(() =>
									{
										rowView.RemoveFromParent();
									});
								}
							}
							catch (Exception ex)
							{
								Utlis.WriteLine(ex.Message);
							}
						});
					};
				});
			}
		}
	}
}
