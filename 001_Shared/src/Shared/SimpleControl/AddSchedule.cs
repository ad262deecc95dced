using System;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
namespace Shared.SimpleControl
{
	namespace Phone
	{
		/// <summary>
		/// Add (or edit) page of a schedule, opened from UserSchedule: the timer's name, its time and the week
		/// days it repeats on. Saving sends the timer to the cloud (AddTimer, or EditTimer for an existing one);
		/// when the cloud accepts it, the saved timer goes to the callback and the page goes back.
		/// </summary>
		public class AddSchedule : FrameLayout
		{
			readonly Action<Timer> savedAction;

			public AddSchedule(Action<Timer> savedAction)
			{
				this.savedAction = savedAction;
				this.BackgroundColor = SkinStyle.Current.MainColor;
			}

			public void ShowPage(Timer schedule, bool isEdit)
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
				var dayButtons = new Button[7];
				for (int i = 0; i < 7; i++)
				{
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
					day.MouseUpEventHandler += (sender, e) =>
					{
						day.IsSelected = !day.IsSelected;
					};
					dayButtons[i] = day;
				}

				var saveButton = new Button()
				{
					X = Application.GetRealWidth(30),
					Y = Application.GetRealHeight(580),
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
					string periodicity = "";
					for (int i = 0; i < 7; i++)
					{
						if (dayButtons[i].IsSelected)
						{
							periodicity += i.ToString();
						}
					}
					if (nameEdit.Text.Trim() == "" || periodicity == "")
					{
						MainPage.AddTip(Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent));
						return;
					}
					schedule.TimerName = nameEdit.Text.Trim();
					schedule.ExecutionTime = timeView.Hour.ToString("00") + ":" + timeView.Minute.ToString("00");
					schedule.Periodicity = periodicity;
					MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
					System.Threading.Tasks.Task.Run(() =>
					{
						Timer saved = null;
						try
						{
							var backPack = MainPage.RequestHttps(isEdit ? "EditTimer" : "AddTimer", JsonConvert.SerializeObject(schedule), true, true);
							if (backPack != null && backPack.StateCode == "SUCCESS")
							{
								saved = schedule;
								// The cloud may answer with the stored timer (a new one gets its Guid there).
								try
								{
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
							Utlis.WriteLine(ex.Message);
						}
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

			void goBack()
			{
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
