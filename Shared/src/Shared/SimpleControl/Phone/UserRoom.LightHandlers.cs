/*
 * Nested helpers for UserRoom that react to light controls: a dialog for editing a dimmer's on and
 * off delay seconds, a toggle that drives a mix switch to full or zero brightness, and a holder
 * grouping a logic light with its switch. The delay dialog copies both delays into locals, lets
 * plus and minus buttons change them (holding a button repeats the step), and writes them back
 * only when Save is pressed. Save pushes the values into the dimming object and the room's
 * DelayTime dictionary, then persists both. The mix switch handler flips the selection of a shared
 * button and sends SetSingleLight with a brightness matching the new state.
 */
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
	public partial class UserRoom : FrameLayout
	{
		/// <summary>
		/// Wraps a Button reference so handlers can share one switch button; MixSwitchHandler reads
		/// and toggles tempSwitch through it.
		/// </summary>
		private sealed class SwitchHolder { public Button tempSwitch; }

		private sealed partial class DelayTimeHandler
		{
			/// <summary>
			/// Must be assigned before OnDelayTimeClick runs: it supplies the starting delays and
			/// receives the saved ones.
			/// </summary>
			public LightDimming dimming;

			/// <summary>
			/// Builds and shows a modal-style dialog each time it is clicked; nothing on the
			/// dimming changes unless Save is pressed.
			/// </summary>
			internal void OnDelayTimeClick(object sender, MouseEventArgs e)
			{

				var dialog = new Dialog();
				var bg = new FrameLayout()
				{
					BackgroundColor = SkinStyle.Current.DialogColor,
					Width = Application.GetRealWidth(480),
					Height = Application.GetRealHeight(520),
					Radius = 5,
					BorderColor = SkinStyle.Current.Transparent,
					BorderWidth = 0,
					Gravity = Gravity.Center
				};
				dialog.AddChidren(bg);
				var btnDelayTimeOn = new Button
				{
					Height = Application.GetRealHeight(70),
					TextAlignment = TextAlignment.Center,
					Enable = false,
					TextID = MyInternationalizationString.DelayTime2,
					BackgroundColor = SkinStyle.Current.DialogTitle
				};
				bg.AddChidren(btnDelayTimeOn);
				var labTimeOn = new Button
				{
					Width = Application.GetRealWidth(310),
					Height = Application.GetRealHeight(80),
					X = Application.GetRealWidth(30),
					TextAlignment = TextAlignment.Left,
					Y = btnDelayTimeOn.Bottom,
					TextColor = SkinStyle.Current.TextColor,
					TextID = MyInternationalizationString.DelayTimeON
				};
				bg.AddChidren(labTimeOn);
				var btnDelayTimeOnReduce = new Button
				{
					Width = Application.GetRealWidth(64),
					Height = Application.GetRealHeight(62),
					X = Application.GetRealWidth(90),
					Y = labTimeOn.Bottom,
					UnSelectedImagePath = "Light/Light-.png",
					SelectedImagePath = "Light/Light-On.png",
				};
				bg.AddChidren(btnDelayTimeOnReduce);
				var btnDelayTimeOnText = new Button()
				{
					Width = Application.GetRealWidth(180),
					Height = Application.GetRealHeight(62),
					X = btnDelayTimeOnReduce.Right,
					Y = btnDelayTimeOnReduce.Y,
					BackgroundColor = SkinStyle.Current.LightDialogTextColor,
					Text = dimming.CustomDelayTimeOpen.ToString() + "s",
					TextSize = 12,
					TextColor = SkinStyle.Current.TextColor
				};
				bg.AddChidren(btnDelayTimeOnText);
				var btnDelayTimeOnAdd = new Button
				{
					Width = Application.GetRealWidth(64),
					Height = Application.GetRealHeight(62),
					X = btnDelayTimeOnText.Right,
					Y = btnDelayTimeOnReduce.Y,
					UnSelectedImagePath = "Light/Light+.png",
					SelectedImagePath = "Light/Light+On.png",
				};
				bg.AddChidren(btnDelayTimeOnAdd);
				// Shared by all four hold loops: DateTime.MaxValue means no button is held, and
				// any other value is the moment the current press began.
				var newTime = DateTime.MaxValue;
				// Working copy of the on-delay; closures below mutate it, and it reaches the
				// dimming object only in the Save handler.
				var delayTimeOn = dimming.CustomDelayTimeOpen;
				btnDelayTimeOnAdd.MouseDownEventHandler += delegate
				{
					btnDelayTimeOnAdd.IsSelected = true;
					// Upper limit: values above 59 are not increased, so 59 becomes 60 on one
					// press and the next press stops, giving a maximum of 60.
					if (delayTimeOn > 59)
					{
						return;
					}
					delayTimeOn = ++delayTimeOn;
					btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
					// Marks the press time so the background loop can tell how long the button has
					// been held.
					newTime = DateTime.Now;
					Task.Run(delegate
					{
						// Polls every 100 ms; once the button has been held more than one second
						// it adds one on every poll, so a press at t=0 gives 1 immediately, then
						// about ten more per second from roughly t=1.1 s until release or the 60
						// cap.
						while (newTime != DateTime.MaxValue)
						{
							System.Threading.Thread.Sleep(100);

							if ((DateTime.Now - newTime).TotalSeconds > 1)
							{
								if (delayTimeOn > 59)
								{
									break;
								}
								delayTimeOn++;

								// The loop runs on a pool thread, so the label update is
								// marshalled back to the UI thread.
								Application.RunOnMainThread(delegate ()
								{

									btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";

								});
							}
						}
					});
				};
				btnDelayTimeOnAdd.MouseUpEventHandler += delegate
				{
					btnDelayTimeOnAdd.IsSelected = false;
					// Restoring the sentinel ends the hold loop at its next check.
					newTime = DateTime.MaxValue;

				};
				btnDelayTimeOnReduce.MouseDownEventHandler += delegate
				{
					btnDelayTimeOnReduce.IsSelected = true;
					// Lower limit: zero is never decremented, so the value cannot go negative.
					if (delayTimeOn == 0)
					{
						return;
					}
					delayTimeOn = --delayTimeOn;
					btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";
					newTime = DateTime.Now;

					Task.Run(delegate
					{
						while (newTime != DateTime.MaxValue)
						{
							System.Threading.Thread.Sleep(100);
							if ((DateTime.Now - newTime).TotalSeconds > 1)
							{
								if (delayTimeOn == 0)
								{
									break;
								}
								// Mirrors the add loop: one step per 100 ms poll after the first
								// second, stopping at zero.
								delayTimeOn--;

								Application.RunOnMainThread(delegate ()
								{

									btnDelayTimeOnText.Text = delayTimeOn.ToString() + "s";

								});
							}
						}

					});
				};
				btnDelayTimeOnReduce.MouseUpEventHandler += delegate
				{
					btnDelayTimeOnReduce.IsSelected = false;
					newTime = DateTime.MaxValue;
				};
				var labTimeOff = new Button
				{
					Width = Application.GetRealWidth(310),
					Height = Application.GetRealHeight(80),
					X = Application.GetRealWidth(30),
					TextAlignment = TextAlignment.Left,
					Y = btnDelayTimeOnReduce.Bottom,
					TextColor = SkinStyle.Current.TextColor,
					TextID = MyInternationalizationString.DelayTimeOFF
				};
				bg.AddChidren(labTimeOff);
				var btnDelayTimeOffReduce = new Button
				{
					Width = Application.GetRealWidth(64),
					Height = Application.GetRealHeight(62),
					X = Application.GetRealWidth(90),
					Y = labTimeOff.Bottom,
					UnSelectedImagePath = "Light/Light-.png",
					SelectedImagePath = "Light/Light-On.png",
				};
				bg.AddChidren(btnDelayTimeOffReduce);
				var btnDelayTimeOffText = new Button()
				{
					Width = Application.GetRealWidth(180),
					Height = Application.GetRealHeight(62),
					X = btnDelayTimeOffReduce.Right,
					Y = btnDelayTimeOffReduce.Y,
					BackgroundColor = SkinStyle.Current.LightDialogTextColor,
					Text = dimming.CustomDelayTimeClose.ToString() + "s",
					TextSize = 12,
					TextColor = SkinStyle.Current.TextColor
				};
				bg.AddChidren(btnDelayTimeOffText);
				var btnDelayTimeOffAdd = new Button
				{
					Width = Application.GetRealWidth(64),
					Height = Application.GetRealHeight(62),
					X = btnDelayTimeOffText.Right,
					Y = btnDelayTimeOffReduce.Y,
					UnSelectedImagePath = "Light/Light+.png",
					SelectedImagePath = "Light/Light+On.png",
				};
				bg.AddChidren(btnDelayTimeOffAdd);
				// Working copy of the off-delay, kept separate from delayTimeOn but sharing the
				// same newTime press marker.
				var delayTimeOff = dimming.CustomDelayTimeClose;
				btnDelayTimeOffAdd.MouseDownEventHandler += delegate
				{
					btnDelayTimeOffAdd.IsSelected = true;
					if (delayTimeOff > 59)
					{
						return;
					}
					delayTimeOff = ++delayTimeOff;
					btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
					// Reuses newTime, so releasing any of the four buttons stops whichever hold
					// loop is running.
					newTime = DateTime.Now;
					Task.Run(delegate
					{
						while (newTime != DateTime.MaxValue)
						{
							System.Threading.Thread.Sleep(100);

							if ((DateTime.Now - newTime).TotalSeconds > 1)
							{
								if (delayTimeOff > 59)
								{
									break;
								}
								delayTimeOff++;

								Application.RunOnMainThread(delegate ()
								{

									btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";

								});
							}
						}

					});
				};
				btnDelayTimeOffAdd.MouseUpEventHandler += delegate
				{
					btnDelayTimeOffAdd.IsSelected = false;
					newTime = DateTime.MaxValue;
				};
				btnDelayTimeOffReduce.MouseDownEventHandler += delegate
				{
					btnDelayTimeOffReduce.IsSelected = true;
					if (delayTimeOff == 0)
					{
						return;
					}
					delayTimeOff = --delayTimeOff;
					btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";
					newTime = DateTime.Now;

					Task.Run(delegate
					{
						while (newTime != DateTime.MaxValue)
						{
							System.Threading.Thread.Sleep(100);
							if ((DateTime.Now - newTime).TotalSeconds > 1)
							{
								if (delayTimeOff == 0)
								{
									break;
								}
								delayTimeOff--;

								Application.RunOnMainThread(delegate ()
								{

									btnDelayTimeOffText.Text = delayTimeOff.ToString() + "s";

								});
							}
						}
					});
				};
				btnDelayTimeOffReduce.MouseUpEventHandler += delegate
				{
					btnDelayTimeOffReduce.IsSelected = false;
					newTime = DateTime.MaxValue;
				};
				// Bottom bar placed at 440 with height 80, filling the last part of the 520-high
				// dialog.
				var btnOperating = new FrameLayout
				{
					Y = Application.GetRealHeight(440),
					Height = Application.GetRealHeight(80),
					BackgroundColor = SkinStyle.Current.DialogTitle
				};
				bg.AddChidren(btnOperating);
				var btnClose = new Button
				{
					Width = Application.GetRealWidth(239),
					TextID = MyInternationalizationString.Cancel
				};
				btnOperating.AddChidren(btnClose);
				// Cancel closes without writing anything back, so edits made in the dialog are
				// discarded.
				btnClose.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
				{
					dialog.Close();
				};
				var btnLine = new Button
				{
					BackgroundColor = SkinStyle.Current.White20Transparent,
					Width = 1,
					X = btnClose.Right
				};
				btnOperating.AddChidren(btnLine);
				var btnSave = new Button
				{
					Width = Application.GetRealWidth(239),
					X = btnLine.Right,
					TextID = MyInternationalizationString.SAVE
				};
				btnOperating.AddChidren(btnSave);
				// Commits both working values: first to the dimming object, then to the room
				// dictionary, then to storage.
				btnSave.MouseUpEventHandler += delegate (object sender3, MouseEventArgs e3)
				{
					var commonLoopID = dimming.CommonLoopID;
					dimming.CustomDelayTimeOpen = delayTimeOn;
					dimming.CustomDelayTimeClose = delayTimeOff;
					// Keys are the loop's CommonLoopID plus "Open" or "Close"; an existing entry
					// is overwritten and a missing one is added.
					if (UserRoom.room.DelayTime.ContainsKey(dimming.CommonLoopID + "Open"))
					{
						UserRoom.room.DelayTime[commonLoopID + "Open"] = delayTimeOn;
					}
					else
					{
						UserRoom.room.DelayTime.Add(commonLoopID + "Open", delayTimeOn);
					}
					if (UserRoom.room.DelayTime.ContainsKey(commonLoopID + "Close"))
					{
						UserRoom.room.DelayTime[commonLoopID + "Close"] = delayTimeOff;
					}
					else
					{
						UserRoom.room.DelayTime.Add(commonLoopID + "Close", delayTimeOff);
					}
					// Persists the room under "Room_" followed by the room name, since
					// typeof(Room).Name is "Room".
					UserRoom.room.Save(typeof(Room).Name + "_" + UserRoom.room.Name);
					// Saves the dimming object separately, keyed by its LoopID as a string.
					FileUtils.SaveEquipmentMessage(dimming, dimming.LoopID.ToString());
					dialog.Close();
				};
				// Shown only after every handler is attached, so the first touch already has
				// working handlers.
				dialog.Show();

			}
		}


		/// <summary>
		/// Drives a mix switch loop as a plain on/off light, using the shared switch button's
		/// selection as its state.
		/// </summary>
		private sealed class MixSwitchHandler
		{
			public LightMixSwitch dimming;

			public SwitchHolder switchHolder;

			internal void OnSwitchClick(object sender3, MouseEventArgs e3)
			{
				// The selection is flipped first, and the new state then decides which brightness
				// is sent.
				this.switchHolder.tempSwitch.IsSelected = !this.switchHolder.tempSwitch.IsSelected;
				if (this.switchHolder.tempSwitch.IsSelected)
				{
					this.dimming.CurrentBrightness = 100;
					// Payload is the physical loop ID, brightness 100, then two zero bytes;
					// CurrentBrightness is updated locally before sending.
					Control.ControlBytesSend(Shared.Command.SetSingleLight, this.dimming.SubnetID, this.dimming.DeviceID, new byte[]
					{
						this.dimming.PhysicsLoopID,
						100,
						0,
						0
					}, SendCount.Three, null);
					return;
				}
				// Off branch: records brightness 0 and sends the same payload shape with 0 in
				// place of 100.
				this.dimming.CurrentBrightness = 0;
				Control.ControlBytesSend(Shared.Command.SetSingleLight, this.dimming.SubnetID, this.dimming.DeviceID, new byte[]
				{
					this.dimming.PhysicsLoopID,
					0,
					0,
					0
				}, SendCount.Three, null);
			}
		}

		private sealed partial class LightLogicSwitchContext
		{
			/// <summary>
			/// Groups a logic light with the same SwitchHolder type MixSwitchHandler uses, plus a
			/// callback action.
			/// </summary>
			public LightLogic rgbLight;


			public UserRoom.SwitchHolder switchHolder;

			public Action switchAction;


		}
	}
}
