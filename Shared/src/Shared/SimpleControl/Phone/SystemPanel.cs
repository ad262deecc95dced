/*
 * Builds and runs the settings page for one key of a panel. The page covers the key's name and
 * mode on the device and the list of target devices that the key controls.
 * SystemWirelessPanelButtonKeyShow lays out the page, then calls ReadEnableTarget on a worker
 * thread to read the key's enabled slots and target records into targetList, and only then builds
 * the device grid and its buttons on the main thread. showEquipments fills the grid from local
 * device files and marks those found in targetList. btn holds the grid button picked last, which
 * the Setting and Delete handlers and UpdataStatus act on, and edits go back to the device one
 * target record at a time.
 */
using Newtonsoft.Json;
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
	public class SystemPanel : FrameLayout
	{
		/// <summary>
		/// Target records as read from or written to the device, each a byte array. Index 0 holds
		/// the key's loop ID and 1 the slot number. Index 2 holds a kind code: this code writes 89
		/// for lights, 92 for curtains, 85 for logic modules and 0 to clear a slot. Indexes 3 to 5
		/// hold the target's subnet, device and loop IDs, 6 a value, and 7 to 8 a delay, high byte
		/// first. Records are matched by bytes 3 to 5, or 3 to 4 for rollers and Trietex curtains.
		/// List order is the slot order the renumbering code writes.
		/// </summary>
		private List<byte[]> targetList = new List<byte[]>();

		/// <summary>
		/// Paths of the local device files this page can offer. The constructor sets it and nothing
		/// replaces or changes it afterwards; showEquipments filters it and reads each file it
		/// shows.
		/// </summary>
		private List<string> supportDeviceFileList;

		/// <summary>
		/// Targets in targetList that have no matching local file, kept as "subnet_device_loop"
		/// strings. It is rebuilt on every showEquipments call and gets entries only when the grid
		/// shows configured targets only. The Setting and Delete handlers check the selected
		/// button's tag against it.
		/// </summary>
		private List<string> notInLocalDeviceList;

		/// <summary>
		/// Index picked in the device-type spinner: 0 all, 1 lights, 2 curtains, 3 logic modules.
		/// Reset to 0 each time the page is rebuilt.
		/// </summary>
		private int currentSelectedEquipmentType;

		/// <summary>
		/// Toggle between the key's normal target set and its second set, whose slots lie above
		/// 100. Only created for a dry-contact key in mode 0; the Setting handler checks it for
		/// null before reading its state.
		/// </summary>
		private Button btnMechanicalSwitch;

		/// <summary>
		/// Inner layout of the device grid's scroll view. It is created inside
		/// SystemWirelessPanelButtonKeyShow's main-thread step, so showEquipments can only run
		/// after that step.
		/// </summary>
		private FrameLayout inVerticalscrolView;

		/// <summary>
		/// Grid button selected last, or null after a rebuild, a grid refresh or a deletion. Its
		/// "DeviceFilePath" tag tells the Setting and Delete handlers and UpdataStatus which device
		/// to work on.
		/// </summary>
		private Button btn;

		public SystemPanel()
		{
			// Keeps files whose names start with "Equipment_", split into five
			// underscore-separated parts, and name one of six device types in the second part. For
			// example, "Equipment_LightSwitch_1_20_3" is kept and later read as subnet 1, device
			// 20, loop 3. "Equipment_LightSwitch_1_20" splits into four parts and is dropped.
			supportDeviceFileList = FileUtils.ReadFiles(true).FindAll((string obj) => obj.Split('_') is var array && obj.StartsWith("Equipment_") && array.Length == 5 && (array[1] == DeviceType.LightSwitch.ToString() || array[1] == DeviceType.LightDimming.ToString() || array[1] == DeviceType.CurtainModel.ToString() || array[1] == DeviceType.CurtainRoller.ToString() || array[1] == DeviceType.CurtainTrietex.ToString() || array[1] == DeviceType.LogicModule.ToString()));
		}

		/// <summary>
		/// Rebuilds the device grid. With onlyShowSelected it lists one entry per target in
		/// targetList: its local file if one matches, otherwise a placeholder button. Without it,
		/// the grid lists every supported file of the type picked in the spinner and highlights the
		/// ones already configured. Buttons go into inVerticalscrolView, which must already exist.
		/// </summary>
		private void showEquipments(bool onlyShowSelected = false)
		{
			inVerticalscrolView.RemoveAll();
			int buttonIndex = 0;
			// Every button is recreated, so the old selection is dropped rather than left pointing
			// at a button that is no longer shown.
			btn = null;
			List<string> list = new List<string>();
			notInLocalDeviceList = new List<string>();
			if (onlyShowSelected)
			{
				// Each target takes only the first file that matches, so this view shows at most
				// one file entry per target.
				foreach (byte[] target in targetList)
				{
					bool found = false;
					foreach (string supportDeviceFile in supportDeviceFileList)
					{
						// Device files end in subnet_device_loop, with the loop sometimes written
						// with a leading zero. For example, a target 1,20,3 matches both
						// "…_1_20_3" and "…_1_20_03". Rollers and Trietex curtains match on subnet
						// and device only: their byte 5 is a state/progress flag.
						string[] fileParts = supportDeviceFile.Split('_');
						if ((fileParts[1] == DeviceType.CurtainRoller.ToString() || fileParts[1] == DeviceType.CurtainTrietex.ToString()) ? fileParts[2] + "_" + fileParts[3] == target[3] + "_" + target[4] : (supportDeviceFile.EndsWith(target[3] + "_" + target[4] + "_" + target[5]) || supportDeviceFile.EndsWith(target[3] + "_" + target[4] + "_0" + target[5])))
						{
							list.Add(supportDeviceFile);
							found = true;
							break;
						}
					}
					// A target with no local file is listed by its IDs as text. That text is also
					// the tag by which Setting and Delete recognise the placeholder.
					if (!found)
					{
						notInLocalDeviceList.Add(target[3] + "_" + target[4] + "_" + target[5]);
					}
				}
			}
			else
			{
				// The spinner index picks the types shown. Any index outside 0 to 3 leaves the
				// list empty and the grid blank.
				if (currentSelectedEquipmentType == 0)
				{
					// Index 0 uses the field's list itself, not a copy; the code below only reads
					// it.
					list = supportDeviceFileList;
				}
				else if (currentSelectedEquipmentType == 1)
				{
					list = supportDeviceFileList.FindAll((string obj) => obj.Split('_')[1] == DeviceType.LightDimming.ToString() || obj.Split('_')[1] == DeviceType.LightSwitch.ToString());
				}
				else if (currentSelectedEquipmentType == 2)
				{
					list = supportDeviceFileList.FindAll((string obj) => obj.Split('_')[1] == DeviceType.CurtainRoller.ToString() || obj.Split('_')[1] == DeviceType.CurtainTrietex.ToString() || obj.Split('_')[1] == DeviceType.CurtainModel.ToString());
				}
				else if (currentSelectedEquipmentType == 3)
				{
					list = supportDeviceFileList.FindAll((string obj) => obj.Split('_')[1] == DeviceType.LogicModule.ToString());
				}
				notInLocalDeviceList = new List<string>();
			}
			foreach (string item in list)
			{
				Common common = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(item)));
				// A file that deserializes to null is skipped and takes no grid position, because
				// buttonIndex only advances for buttons actually added.
				if (common == null)
				{
					continue;
				}
				Button btnDevice = new Button
				{
					Width = Application.GetRealWidth(250),
					Height = Application.GetRealHeight(80),
					TextAlignment = TextAlignment.Center,
					Radius = (uint)Application.GetMinRealAverage(6),
					BackgroundColor = SkinStyle.Current.ButtonColor,
					SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
					TextColor = SkinStyle.Current.TextColor1,
					Text = common.Name
				};
				// Tag records whether the device is already a target. When the selection moves
				// away, the button returns to the configured colour instead of the plain one.
				btnDevice.Tag = false;
				string[] fileParts = item.Split('_');
				// Matches a target against the file name's trailing IDs with leading zeros dropped
				// from the loop part, so file loop "03" equals target loop 3. Rollers and Trietex
				// curtains compare subnet and device only.
				if (targetList.Find((byte[] bytes) => (common.Type != DeviceType.CurtainRoller && common.Type != DeviceType.CurtainTrietex) ? (bytes[3] + "_" + bytes[4] + "_" + bytes[5] == fileParts[2] + "_" + fileParts[3] + "_" + fileParts[4].TrimStart('0')) : (bytes[3] + "_" + bytes[4] == fileParts[2] + "_" + fileParts[3])) != null)
				{
					btnDevice.BackgroundColor = SkinStyle.Current.newDeviceBG;
					btnDevice.Tag = true;
				}
				// Setting, Delete and UpdataStatus read the device file back through this tag.
				btnDevice.AddTag("DeviceFilePath", item);
				// Two-column grid: two buttons per row, rows 90 units apart, starting 13 units
				// down. For example, the fifth button, buttonIndex 4, is at row 2, left column.
				btnDevice.Y = buttonIndex / 2 * Application.GetRealHeight(90) + Application.GetRealHeight(13);
				if (buttonIndex % 2 == 0)
				{
					btnDevice.X = Application.GetRealWidth(13);
				}
				else
				{
					// Right column starts one button width plus 27 units in. That leaves 14 units
					// between the columns, since the left column starts at 13 and is 250 wide.
					btnDevice.X = btnDevice.Width + Application.GetRealWidth(27);
				}
				buttonIndex++;
				// Selecting a button repaints the previous one according to its Tag, then paints
				// this one in the selected colour.
				btnDevice.MouseUpEventHandler += delegate
				{
					if (btn != null)
					{
						if ((bool)btn.Tag)
						{
							btn.BackgroundColor = SkinStyle.Current.newDeviceBG;
						}
						else
						{
							btn.BackgroundColor = SkinStyle.Current.ButtonColor;
						}
					}
					btn = btnDevice;
					btn.BackgroundColor = SkinStyle.Current.SelectedColor;
				};
				inVerticalscrolView.AddChidren(btnDevice);
			}
			// Placeholders for targets with no local file come after the file buttons and continue
			// the same grid numbering. Their text and tag are the "subnet_device_loop" string.
			foreach (string notInLocalDevice in notInLocalDeviceList)
			{
				notInLocalDevice.Split('_');
				Button btnDevice = new Button
				{
					Width = Application.GetRealWidth(250),
					Height = Application.GetRealHeight(80),
					TextAlignment = TextAlignment.Center,
					Radius = (uint)Application.GetMinRealAverage(6),
					BackgroundColor = SkinStyle.Current.PanelSettingTargetNotInLocalColor,
					SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
					TextColor = SkinStyle.Current.TextColor1,
					Text = notInLocalDevice
				};
				btnDevice.Tag = false;
				btnDevice.AddTag("DeviceFilePath", notInLocalDevice);
				btnDevice.Y = buttonIndex / 2 * Application.GetRealHeight(90) + Application.GetRealHeight(13);
				if (buttonIndex % 2 == 0)
				{
					btnDevice.X = Application.GetRealWidth(13);
				}
				else
				{
					btnDevice.X = btnDevice.Width + Application.GetRealWidth(27);
				}
				buttonIndex++;
				// Placeholders mark selection through IsSelected instead of repainting. The
				// previous button, of either kind, has IsSelected cleared.
				btnDevice.MouseUpEventHandler += delegate(object sender, MouseEventArgs e)
				{
					if (btn != null)
					{
						btn.IsSelected = false;
					}
					btn = btnDevice;
					btn.IsSelected = true;
				};
				inVerticalscrolView.AddChidren(btnDevice);
			}
			// Sizes the scroll content as rows of 93 units plus one spare row. For example, 5
			// buttons give 5 / 2 + 1 = 3 rows, 279 units.
			inVerticalscrolView.Height = (buttonIndex / 2 + 1) * Application.GetRealHeight(93);
		}

		/// <summary>
		/// Rebuilds the whole page for one key: deviceLoop is the key's loop and panelDevice the
		/// panel it belongs to. The top and bottom bars are built on the calling thread and the
		/// targets are read on a worker thread. The body is added on the main thread once the
		/// targets are read. The mode spinner, the refresh button and the retry alert call this
		/// method again to redraw from scratch.
		/// </summary>
		public void SystemWirelessPanelButtonKeyShow(DryContact deviceLoop, Common panelDevice)
		{
			// Clears the previous build and resets the filter and selection, since the grid and
			// every handler below are recreated.
			RemoveAll();
			currentSelectedEquipmentType = 0;
			btn = null;
			FrameLayout topFrameLayout = new FrameLayout
			{
				Height = Application.GetRealHeight(98),
				Width = LayoutParams.MatchParent,
				BackgroundColor = SkinStyle.Current.MainColor
			};
			AddChidren(topFrameLayout);
			Button btnBack = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
				Gravity = Gravity.Left
			};
			btnBack.MouseUpEventHandler += delegate
			{
				// Back steps the parent PageLayout to the previous page.
				PageLayout pageLayout = Parent as PageLayout;
				pageLayout.PageIndex--;
			};
			topFrameLayout.AddChidren(btnBack);
			// Holds the key's name. It stays disabled until the editor button turns editing on.
			EditText textButton = new EditText
			{
				X = Application.GetRealWidth(30) + btnBack.Right,
				Height = Application.GetRealHeight(41),
				Width = Application.GetRealWidth(400),
				Text = deviceLoop.Name,
				Gravity = Gravity.Left,
				TextAlignment = TextAlignment.Left,
				BackgroundColor = SkinStyle.Current.Transparent,
				SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
				TextColor = SkinStyle.Current.TextColor1,
				Enable = false
			};
			topFrameLayout.AddChidren(textButton);
			Button btnPosition = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(90),
				UnSelectedImagePath = "Panel/Position.png",
				Gravity = Gravity.Left,
				X = topFrameLayout.Width - Application.GetRealWidth(180)
			};
			// The position button is only added for keys that are not dry contacts.
			if (deviceLoop.Type != DeviceType.DryContact)
			{
				topFrameLayout.AddChidren(btnPosition);
			}
			btnPosition.MouseUpEventHandler += delegate
			{
				// Reads the key's current state with parameter 17 and the loop ID. A worker thread
				// then flips byte 2 between 0 and 1 six times, 500 ms apart, sending each state
				// back. When byte 2 starts at 0 or 1 the key ends in its starting state after
				// about three seconds.
				byte[] positionByte = Control.ControlBytesSendHasReturn(Command.ReadInstructionPanelKey, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[2] { 17, deviceLoop.LoopID });
				Task.Run(delegate
				{
					for (int i = 0; i < 6; i++)
					{
						positionByte[2] = ((positionByte[2] == 1) ? ((byte)0) : ((byte)1));
						Control.ControlBytesSend(Command.InstructionPanelKey, deviceLoop.SubnetID, deviceLoop.DeviceID, positionByte, SendCount.Zero);
						Thread.Sleep(500);
					}
				});
			};
			Button editor = new Button
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(70),
				UnSelectedImagePath = "Item/Editor.png",
				SelectedImagePath = "Item/EditorSelected.png",
				Gravity = Gravity.Left
			};
			editor.X = topFrameLayout.Width - editor.Width - Application.GetRealWidth(30);
			topFrameLayout.AddChidren(editor);
			// Toggles name editing: one press enables the name field, the next saves the name to
			// the device and turns editing off again.
			editor.MouseUpEventHandler += delegate
			{
				if (editor.IsSelected)
				{
					MainPage.Loading.Start();
					editor.IsSelected = (textButton.IsSelected = (textButton.Enable = false));
					// The name is trimmed and sent as GB2312 bytes; the device record holds at
					// most 20 of them.
					byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
					textButton.IsSelected = (editor.IsSelected = (textButton.Enable = false));
					Task.Run(delegate
					{
						// Reads the loop's full info block, so that only the name bytes change
						// when it is written back.
						byte[] loopInfo = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[3] { deviceLoop.BigClass, deviceLoop.MinClass, deviceLoop.LoopID });
						if (loopInfo == null)
						{
							Application.RunOnMainThread(delegate
							{
								new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
								MainPage.Loading.Hide();
							});
						}
						else
						{
							// Pads or cuts the name to 20 bytes and places it at offset 3 of the
							// info block, just before the mode byte at 23. For example, a 6-byte
							// name fills bytes 3 to 8 and zeros 9 to 22.
							byte[] nameBytes = new byte[20];
							Array.Copy(remakeBytes, 0, nameBytes, 0, (remakeBytes.Length < 20) ? remakeBytes.Length : 20);
							Array.Copy(nameBytes, 0, loopInfo, 3, 20 < nameBytes.Length ? 20 : nameBytes.Length);
							if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, deviceLoop.SubnetID, deviceLoop.DeviceID, loopInfo) != null)
							{
								Application.RunOnMainThread(delegate
								{
									// The local name and saved file change only after the device
									// answers the write.
									deviceLoop.Name = textButton.Text.Trim();
									FileUtils.SaveEquipmentMessage(deviceLoop, deviceLoop.LoopID.ToString() ?? "");
									MainPage.Loading.Hide();
								});
							}
							else
							{
								Application.RunOnMainThread(delegate
								{
									new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
									MainPage.Loading.Hide();
								});
							}
						}
					});
				}
				else
				{
					textButton.IsSelected = (editor.IsSelected = (textButton.Enable = true));
				}
			};
			FrameLayout deviceListView = new FrameLayout
			{
				Y = Application.GetRealHeight(98),
				Height = Application.GetRealHeight(746),
				BackgroundColor = SkinStyle.Current.SysPanelBox
			};
			AddChidren(deviceListView);
			// Targets are read on a worker thread because ReadEnableTarget makes one device round
			// trip per enabled slot. The body is built only after it returns.
			Task.Run(delegate
			{
				Application.RunOnMainThread(delegate
				{
					MainPage.Loading.Start();
				});
				try
				{
					targetList.Clear();
					// Also empties CommonPage.DeviceList.
					CommonPage.DeviceList.Clear();
					bool hasNotInLocalDevice = false;
					// Reads the normal set under the key's own loop ID, so a dry-contact key in
					// mode 0 first shows that set, matching the toggle's ON text.
					ReadEnableTarget(deviceLoop, panelDevice, deviceLoop.LoopID);
					Application.RunOnMainThread(delegate
					{
						MainPage.Loading.Hide();
						FrameLayout bodyFrameLayout = new FrameLayout
						{
							Height = Application.GetRealHeight(748)
						};
						deviceListView.AddChidren(bodyFrameLayout);
						// row counts layout rows: each control placed with row++ sits 70 units
						// below the previous one, starting 10 units down.
						int row = 0;
						int rowHeight = Application.GetRealHeight(70);
						int labelWidth = Application.GetRealWidth(173);
						int labelHeight = Application.GetRealHeight(43);
						int leftMargin = Application.GetRealWidth(50);
						Button lblMode = new Button
						{
							Width = labelWidth,
							Height = labelHeight,
							X = leftMargin,
							Y = rowHeight * row++ + 10,
							TextID = R.MyInternationalizationString.Mode,
							TextAlignment = TextAlignment.Left,
							TextColor = SkinStyle.Current.TextColor1
						};
						bodyFrameLayout.AddChidren(lblMode);
						// The spinner index is written as the key's mode byte, so the order of
						// these names is the mode numbering: index 0 is mode 0. Dry-contact keys
						// use a different list, in which index 0 is the mechanical switch mode
						// that gets the second-set toggle.
						string[] modeNames = new string[8]
						{
							Language.StringByID(R.MyInternationalizationString.InvalidMode),
							Language.StringByID(R.MyInternationalizationString.SingleSwitch),
							Language.StringByID(R.MyInternationalizationString.SingleOpen),
							Language.StringByID(R.MyInternationalizationString.SingleClose),
							Language.StringByID(R.MyInternationalizationString.CombinedOpen),
							Language.StringByID(R.MyInternationalizationString.CombinedClose),
							Language.StringByID(R.MyInternationalizationString.Move),
							Language.StringByID(R.MyInternationalizationString.CombinedSwitch)
						};
						if (deviceLoop.Type == DeviceType.DryContact)
						{
							modeNames = new string[8]
							{
								Language.StringByID(R.MyInternationalizationString.MechanicalSwitch),
								Language.StringByID(R.MyInternationalizationString.SingleOpen),
								Language.StringByID(R.MyInternationalizationString.SingleClose),
								Language.StringByID(R.MyInternationalizationString.SingleSwitch),
								Language.StringByID(R.MyInternationalizationString.CombinedOpen),
								Language.StringByID(R.MyInternationalizationString.CombinedClose),
								Language.StringByID(R.MyInternationalizationString.CombinedSwitch),
								Language.StringByID(R.MyInternationalizationString.MultiFunction)
							};
						}
						Spinner modeSpinner = new Spinner
						{
							X = lblMode.X + lblMode.Width,
							Y = lblMode.Y,
							Width = Application.GetRealWidth(540) - lblMode.Width,
							Height = Application.GetRealHeight(65),
							TextColor = SkinStyle.Current.TextColor1,
							AdapterStr = modeNames
						};
						// Changing the mode reads the loop info block, sets byte 23 to the new
						// index, writes it back and saves the loop locally. The page is then
						// rebuilt, since the mode decides how target slots are numbered and which
						// controls appear.
						modeSpinner.SelectedItemChanged += delegate(View sender, int e)
						{
							MainPage.Loading.Start("Loading..");
							Task.Run(delegate
							{
								try
								{
									byte[] loopInfo = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[3] { deviceLoop.BigClass, deviceLoop.MinClass, deviceLoop.LoopID });
									if (loopInfo != null)
									{
										// Byte 23 of the info block holds the mode, the same byte
										// the refresh button reads back.
										loopInfo[23] = Convert.ToByte(e);
										deviceLoop.Mode = Convert.ToByte(e);
										Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, deviceLoop.SubnetID, deviceLoop.DeviceID, loopInfo);
										FileUtils.SaveEquipmentMessage(deviceLoop, deviceLoop.LoopID.ToString() ?? "");
										Application.RunOnMainThread(delegate
										{
											MainPage.Loading.Hide();
											SystemWirelessPanelButtonKeyShow(deviceLoop, panelDevice);
										});
									}
									else
									{
										Application.RunOnMainThread(delegate
										{
											MainPage.Loading.Hide();
											new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
										});
									}
								}
								catch
								{
								}
								finally
								{
									// finally hides the loading view on every path, including the
									// empty catch.
									Application.RunOnMainThread(delegate
									{
										MainPage.Loading.Hide();
									});
								}
							});
						};
						bodyFrameLayout.AddChidren(modeSpinner);
						modeSpinner.CurrentRow = deviceLoop.Mode;
						// Only a dry-contact key in mode 0 gets the second-set toggle. Its text is
						// ON while the normal set is shown and OFF while the second set is.
						if (deviceLoop.Type == DeviceType.DryContact && deviceLoop.Mode == 0)
						{
							btnMechanicalSwitch = new Button
							{
								X = modeSpinner.Right - Application.GetRealWidth(85),
								Y = lblMode.Y,
								Width = Application.GetRealWidth(85),
								Height = Application.GetRealHeight(65),
								TextID = R.MyInternationalizationString.ON,
								TextColor = SkinStyle.Current.TextColor1
							};
							bodyFrameLayout.AddChidren(btnMechanicalSwitch);
							btnMechanicalSwitch.MouseUpEventHandler += delegate(object sender, MouseEventArgs e)
							{
								MainPage.Loading.Start("Loading..");
								btnMechanicalSwitch.IsSelected = !btnMechanicalSwitch.IsSelected;
								bool showSecondSet = btnMechanicalSwitch.IsSelected;
								Task.Run(delegate
								{
									try
									{
										if (showSecondSet)
										{
											// The second set is read under loop ID plus 100, so
											// its slots come back above 100. For example, loop 3
											// reads set 103 and its slots start at 101.
											ReadEnableTarget(deviceLoop, panelDevice, (byte)(deviceLoop.LoopID + 100));
											Application.RunOnMainThread(delegate
											{
												btnMechanicalSwitch.TextID = R.MyInternationalizationString.OFF;
												showEquipments();
												MainPage.Loading.Hide();
											});
										}
										else
										{
											ReadEnableTarget(deviceLoop, panelDevice, deviceLoop.LoopID);
											Application.RunOnMainThread(delegate
											{
												btnMechanicalSwitch.TextID = R.MyInternationalizationString.ON;
												showEquipments();
												MainPage.Loading.Hide();
											});
										}
									}
									catch
									{
									}
									finally
									{
										Application.RunOnMainThread(delegate
										{
											MainPage.Loading.Hide();
										});
									}
								});
							};
						}
						Button lblDeviceType = new Button
						{
							Width = labelWidth,
							Height = labelHeight,
							X = leftMargin,
							Y = rowHeight * row++ + 10,
							TextID = R.MyInternationalizationString.DeviceTyep,
							TextAlignment = TextAlignment.Left,
							TextColor = SkinStyle.Current.TextColor1
						};
						deviceListView.AddChidren(lblDeviceType);
						string[] typeNames = new string[4]
						{
							Language.StringByID(R.MyInternationalizationString.All),
							Language.StringByID(R.MyInternationalizationString.Lights),
							Language.StringByID(R.MyInternationalizationString.Curtain),
							Language.StringByID(R.MyInternationalizationString.LogicModule)
						};
						Spinner typeSpinner = new Spinner
						{
							X = lblDeviceType.X + lblDeviceType.Width,
							Y = lblDeviceType.Y,
							Width = Application.GetRealWidth(540) - lblDeviceType.Width,
							Height = Application.GetRealHeight(65),
							TextColor = SkinStyle.Current.TextColor1
						};
						typeSpinner.AdapterStr = typeNames;
						bodyFrameLayout.AddChidren(typeSpinner);
						VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout
						{
							Height = Application.GetRealHeight(480),
							Width = Application.GetRealWidth(540),
							BackgroundColor = SkinStyle.Current.SysPanleDevicesBox,
							X = leftMargin,
							Y = rowHeight * row++ + 10
						};
						bodyFrameLayout.AddChidren(verticalScrolViewLayout);
						// Created before the first showEquipments call, which fills it.
						inVerticalscrolView = new FrameLayout();
						verticalScrolViewLayout.AddChidren(inVerticalscrolView);
						showEquipments();
						// Changing the filter only redraws the grid from local files; targetList
						// is not read again.
						typeSpinner.SelectedItemChanged += delegate(View sender, int e)
						{
							currentSelectedEquipmentType = e;
							showEquipments();
						};
						// Toggles between the configured-only view and the full list. Both delete
						// paths also read its IsSelected state to decide whether to remove the
						// grid button or repaint it.
						Button btnShowEquipments = new Button
						{
							Width = labelWidth + Application.GetRealWidth(40),
							Height = Application.GetRealHeight(50),
							X = leftMargin,
							Y = verticalScrolViewLayout.Bottom + Application.GetRealHeight(30),
							TextID = R.MyInternationalizationString.AlreadyConfigured,
							TextColor = SkinStyle.Current.TextColor1,
							BackgroundColor = SkinStyle.Current.ButtonColor,
							SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
							BorderWidth = 1u,
							Radius = 5u,
							BorderColor = SkinStyle.Current.Transparent,
							TextAlignment = TextAlignment.Center
						};
						bodyFrameLayout.AddChidren(btnShowEquipments);
						Button btnSetting = new Button
						{
							Width = labelWidth - Application.GetRealWidth(20),
							Height = Application.GetRealHeight(50),
							X = leftMargin + btnShowEquipments.Width + Application.GetRealWidth(10),
							Y = btnShowEquipments.Y,
							BackgroundColor = SkinStyle.Current.ButtonColor,
							TextColor = SkinStyle.Current.TextColor1,
							SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
							BorderWidth = 1u,
							Radius = 5u,
							BorderColor = SkinStyle.Current.Transparent,
							TextID = R.MyInternationalizationString.Setting,
							TextAlignment = TextAlignment.Center
						};
						deviceListView.AddChidren(btnSetting);
						// Setting opens an editor dialog for the selected grid entry. If the entry
						// is a placeholder for a target with no local file, it offers to delete it
						// instead.
						btnSetting.MouseUpEventHandler += delegate
						{
							if (btn == null)
							{
								new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipSelectDevicSet), Language.StringByID(R.MyInternationalizationString.Close)).Show();
							}
							else
							{
								string btnTagDeviceFilePath = btn.GetTagByKey("DeviceFilePath")?.ToString();
								// Placeholder tags are "subnet_device_loop" strings, so membership
								// in notInLocalDeviceList tells them apart from file paths.
								if (notInLocalDeviceList.Contains(btnTagDeviceFilePath))
								{
									Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.delNotInLocalDeviceAlert), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.Delete));
									alert.Show();
									alert.ResultEventHandler = (Action<Alert, bool>)Delegate.Combine(alert.ResultEventHandler, new Action<Alert, bool>(delegate(Alert sender2, bool e2)
									{
										if (e2)
										{
											// In the configured-only view the button is removed;
											// in the full view it is repainted as unconfigured.
											if (btnShowEquipments.IsSelected)
											{
												btn.RemoveFromParent();
											}
											else
											{
												btn.BackgroundColor = SkinStyle.Current.ButtonColor;
												btn.Tag = false;
											}
											btn = null;
											Task.Run(delegate
											{
												// Clears the target's slot on the device by writing
												// the record back with kind 0. The remaining targets
												// are then renumbered in list order and each is
												// written, so the slots stay contiguous. For
												// example, with targets in slots 1, 2 and 3,
												// removing slot 2 rewrites the last one as slot 2.
												// Slots above 100 stay in the second set's range.
												byte[] removedTarget = targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] + "_" + obj[5] == btnTagDeviceFilePath);
												if (removedTarget != null)
												{
													removedTarget[2] = 0;
													Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, removedTarget);
													targetList.Remove(removedTarget);
													for (int slotIndex = 0; slotIndex < targetList.Count; slotIndex++)
													{
														byte[] movedTarget = targetList[slotIndex];
														if (removedTarget[1] > 100)
														{
															movedTarget[1] = (byte)(slotIndex + 101);
														}
														else
														{
															movedTarget[1] = (byte)(slotIndex + 1);
														}
														Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, movedTarget);
													}
													targetList.Remove(removedTarget);
												}
											});
										}
									}));
								}
								else
								{
									Common common = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(btn.GetTagByKey("DeviceFilePath").ToString())));
									if (common == null)
									{
										return;
									}
									byte[] sendBytes = new byte[9];
									// Looks for an existing target for this device: by subnet,
									// device and loop, or by subnet and device for rollers and
									// Trietex curtains, whose byte 5 holds a state flag.
									byte[] existingTarget = ((common.Type != DeviceType.CurtainRoller && common.Type != DeviceType.CurtainTrietex) ? targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] + "_" + obj[5] == common.SubnetID + "_" + common.DeviceID + "_" + common.LoopID) : targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] == common.SubnetID + "_" + common.DeviceID));
									// New target: its slot is chosen from the key's type and mode,
									// then the key loop and the device's IDs are filled in. Bytes
									// 2 and 6 to 8 stay 0 until the dialog sets them.
									if (existingTarget == null)
									{
										if (deviceLoop.Type != DeviceType.DryContact)
										{
											// Modes 0..3 on a non-dry-contact key, and mode 6
											// further below, hold a single target. The list is
											// emptied and the new target always takes slot 1
											// (51 in mode 6, where the targets are read from),
											// replacing the previous one.
											if (deviceLoop.Mode <= 3)
											{
												targetList.Clear();
												sendBytes[1] = 1;
											}
											else if (deviceLoop.Mode == 6)
											{
												targetList.Clear();
												sendBytes[1] = 51;
											}
											else
											{
												sendBytes[1] = (byte)(targetList.Count + 1);
											}
										}
										else if (deviceLoop.Mode == 0)
										{
											// Dry-contact key in mode 0: the target is appended to
											// the set currently shown, with slots from 101 when
											// the second set is toggled on. For example, two
											// targets listed in the second set give slot 103.
											if (btnMechanicalSwitch != null && btnMechanicalSwitch.IsSelected)
											{
												sendBytes[1] = (byte)(targetList.Count + 101);
											}
											else
											{
												sendBytes[1] = (byte)(targetList.Count + 1);
											}
										}
										else if (deviceLoop.Mode <= 3)
										{
											// Other dry-contact modes up to 3 hold one target,
											// which replaces any listed one at slot 1. Higher
											// modes append after the listed targets.
											targetList.Clear();
											sendBytes[1] = 1;
										}
										else
										{
											sendBytes[1] = (byte)(targetList.Count + 1);
										}
										sendBytes[0] = deviceLoop.LoopID;
										sendBytes[3] = common.SubnetID;
										sendBytes[4] = common.DeviceID;
										sendBytes[5] = common.LoopID;
									}
									else
									{
										// Existing target: the dialog edits the same array that
										// targetList holds. Changes made in the dialog therefore
										// reach the listed record at once, even if the dialog is
										// then cancelled.
										sendBytes = existingTarget;
									}
									string equipmentType = common.Type.ToString();
									Dialog dialog = new Dialog();
									FrameLayout dialogBody = new FrameLayout
									{
										BackgroundColor = SkinStyle.Current.DialogColor,
										Width = Application.GetRealWidth(480),
										Height = Application.GetRealHeight(560),
										Gravity = Gravity.Center,
										Radius = 5u,
										BorderWidth = 0u,
										BorderColor = SkinStyle.Current.Transparent
									};
									dialog.AddChidren(dialogBody);
									Button lblDialogTitle = new Button
									{
										Height = Application.GetRealHeight(80),
										TextAlignment = TextAlignment.Center,
										TextID = R.MyInternationalizationString.Device,
										BackgroundColor = SkinStyle.Current.DialogTitle,
										TextColor = SkinStyle.Current.TextColor1
									};
									dialogBody.AddChidren(lblDialogTitle);
									FrameLayout dialogBottomBar = new FrameLayout
									{
										Y = dialogBody.Height - Application.GetRealHeight(87),
										BackgroundColor = SkinStyle.Current.DialogTitle
									};
									dialogBody.AddChidren(dialogBottomBar);
									Button btnCancel = new Button
									{
										UnSelectedImagePath = "Item/PositioningDialogBack.png",
										Width = Application.GetRealWidth(123),
										Height = Application.GetRealHeight(87),
										BackgroundColor = SkinStyle.Current.ButtonColor
									};
									dialogBottomBar.AddChidren(btnCancel);
									btnCancel.MouseUpEventHandler += delegate
									{
										dialog.Close();
									};
									Button btnDivider = new Button
									{
										Width = 1,
										Height = Application.GetRealHeight(87),
										BackgroundColor = SkinStyle.Current.White20Transparent,
										X = btnCancel.Right
									};
									dialogBottomBar.AddChidren(btnDivider);
									Button btnSave = new Button
									{
										Width = dialogBottomBar.Width - Application.GetRealWidth(124),
										Height = Application.GetRealHeight(85),
										X = btnCancel.Right + 1,
										Y = btnCancel.Y,
										TextID = R.MyInternationalizationString.SAVE,
										UnSelectedImagePath = "Item/DialogSave2.png",
										SelectedImagePath = "Item/DialogSave2.png",
										TextColor = SkinStyle.Current.TextColor1,
										BackgroundColor = SkinStyle.Current.ButtonColor,
										TextAlignment = TextAlignment.Center
									};
									dialogBottomBar.AddChidren(btnSave);
									lblDialogTitle.Text = common.Name;
									// Dialog content depends on the device type: lights get a
									// delay and on/off or brightness, curtains a state or
									// position, and logic modules a scene test.
									if (equipmentType == DeviceType.LightDimming.ToString() || equipmentType == DeviceType.LightSwitch.ToString() || equipmentType == DeviceType.LightSwitchSocket.ToString())
									{
										if (equipmentType == DeviceType.LightSwitch.ToString() || equipmentType == DeviceType.LightSwitchSocket.ToString())
										{
											Button lblDelayTime = new Button
											{
												X = Application.GetRealWidth(20),
												Y = lblDialogTitle.Bottom + Application.GetRealHeight(60),
												Width = Application.GetRealWidth(200),
												Height = Application.GetRealHeight(60),
												TextID = R.MyInternationalizationString.DelayTime,
												TextAlignment = TextAlignment.Left,
												TextColor = SkinStyle.Current.TextColor
											};
											dialogBody.AddChidren(lblDelayTime);
											// The delay is shown from bytes 7 and 8, high byte
											// first, so bytes 1 and 44 show as 300. The leading
											// space is removed by Trim before parsing.
											EditText etDelayTime = new EditText
											{
												X = lblDelayTime.Right + Application.GetRealWidth(10),
												Y = lblDelayTime.Y,
												Width = lblDelayTime.Width,
												Height = lblDelayTime.Height,
												TextAlignment = TextAlignment.Left,
												Text = " " + (sendBytes[7] * 256 + sendBytes[8]),
												TextColor = SkinStyle.Current.TextColor,
												Radius = 5u,
												BorderColor = SkinStyle.Current.ButtonColor,
												BorderWidth = 1u
											};
											dialogBody.AddChidren(etDelayTime);
											Button btnTest = new Button
											{
												X = etDelayTime.X,
												Y = etDelayTime.Bottom + Application.GetRealHeight(50),
												Width = Application.GetRealWidth(200),
												Height = Application.GetRealHeight(60),
												BackgroundColor = SkinStyle.Current.ButtonColor,
												SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
												BorderWidth = 1u,
												Radius = 5u,
												BorderColor = SkinStyle.Current.Transparent,
												TextID = R.MyInternationalizationString.ON
											};
											dialogBody.AddChidren(btnTest);
											// The test button starts on when byte 6 is 100, the
											// value this dialog uses for on.
											if (sendBytes[6] == 100)
											{
												btnTest.IsSelected = true;
											}
											else
											{
												btnTest.IsSelected = false;
											}
											btnTest.MouseUpEventHandler += delegate
											{
												btnTest.IsSelected = !btnTest.IsSelected;
												if (btnTest.IsSelected)
												{
													sendBytes[6] = 100;
													btnTest.TextID = R.MyInternationalizationString.ON;
												}
												else
												{
													sendBytes[6] = 0;
													btnTest.TextID = R.MyInternationalizationString.OFF;
												}
												// Test sends the current value and delay straight to
												// the light so its effect can be seen; nothing is
												// written to the panel here.
												Control.ControlBytesSend(Command.SetSingleLight, sendBytes[3], sendBytes[4], new byte[4]
												{
													sendBytes[5],
													sendBytes[6],
													sendBytes[7],
													sendBytes[8]
												});
											};
											btnSave.MouseUpEventHandler += delegate
											{
												// Kind 89 marks a light target. The delay must parse
												// as an integer from 0 to 3600, otherwise an alert
												// is shown and the dialog stays open.
												sendBytes[2] = 89;
												if (int.TryParse(etDelayTime.Text.Trim().ToString(), out var delayTime))
												{
													if (delayTime > 3600 || delayTime < 0)
													{
														new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
														return;
													}
												}
												else
												{
													new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
													return;
												}
												// Splits the delay into high and low bytes. For
												// example, 3600 gives 14 and 16, since 14 × 256 + 16
												// = 3600.
												sendBytes[7] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) / 256);
												sendBytes[8] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) % 256);
												if (hasNotInLocalDevice)
												{
													foreach (byte[] target in targetList)
													{
														Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, target);
													}
												}
												// Contains compares by reference, so an existing
												// target, which is already the same array, is not
												// added twice. A new one is appended, and the record
												// is then written to the panel.
												if (!targetList.Contains(sendBytes))
												{
													targetList.Add(sendBytes);
												}
												Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, sendBytes);
												dialog.Close();
												showEquipments();
											};
										}
										else if (equipmentType == DeviceType.LightDimming.ToString())
										{
											Button lblDelayTime = new Button
											{
												X = Application.GetRealWidth(10),
												Y = lblDialogTitle.Bottom + Application.GetRealHeight(20),
												Width = Application.GetRealWidth(200),
												Height = Application.GetRealHeight(60),
												TextID = R.MyInternationalizationString.DelayTime,
												TextAlignment = TextAlignment.Left,
												TextColor = SkinStyle.Current.TextColor
											};
											dialogBody.AddChidren(lblDelayTime);
											EditText etDelayTime = new EditText
											{
												X = lblDelayTime.Right + Application.GetRealWidth(10),
												Y = lblDialogTitle.Bottom + Application.GetRealHeight(20),
												Width = lblDelayTime.Width,
												Height = lblDelayTime.Height,
												TextAlignment = TextAlignment.Left,
												Text = " " + (sendBytes[7] * 256 + sendBytes[8]),
												TextColor = SkinStyle.Current.TextColor,
												Radius = 5u,
												BorderWidth = 1u,
												BorderColor = SkinStyle.Current.ButtonColor
											};
											dialogBody.AddChidren(etDelayTime);
											bool showSeekBar = true;
											// Lights listed in UnEnableDimmingLight, keyed by
											// "subnet_device_loop", get no brightness slider or
											// percentage label. Byte 6 keeps its stored value.
											if (UserConfig.Instance.UnEnableDimmingLight.Contains(sendBytes[3] + "_" + sendBytes[4] + "_" + sendBytes[5]))
											{
												showSeekBar = false;
											}
											FrameLayout seekBarLayout = new FrameLayout
											{
												Width = Application.GetRealWidth(390),
												Height = Application.GetRealHeight(80),
												X = Application.GetRealWidth(15),
												Y = lblDelayTime.Bottom + Application.GetRealHeight(30)
											};
											if (showSeekBar)
											{
												dialogBody.AddChidren(seekBarLayout);
											}
											HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar
											{
												Gravity = Gravity.Left,
												Progress = sendBytes[6],
												ThumbColor = SkinStyle.Current.SelectedColor
											};
											seekBarLayout.AddChidren(horizontalSeekBar);
											Button btnMaxBrightness = new Button
											{
												Width = Application.GetRealWidth(100),
												Height = Application.GetRealHeight(80),
												X = seekBarLayout.Right,
												Y = seekBarLayout.Y,
												Text = sendBytes[6] + "%",
												TextColor = SkinStyle.Current.TextColor,
												TextAlignment = TextAlignment.Left
											};
											if (showSeekBar)
											{
												dialogBody.AddChidren(btnMaxBrightness);
											}
											// Each slider move stores the brightness in byte 6 and
											// sends it to the light at once with zero delay, so
											// the level can be seen while choosing it.
											horizontalSeekBar.ProgressChanged += delegate(View sender, int progress)
											{
												sendBytes[6] = (byte)progress;
												btnMaxBrightness.Text = sendBytes[6] + "%";
												Control.ControlBytesSend(Command.SetSingleLight, sendBytes[3], sendBytes[4], new byte[4]
												{
													sendBytes[5],
													sendBytes[6],
													0,
													0
												});
											};
											Button btnTest = new Button
											{
												X = lblDialogTitle.X,
												Y = seekBarLayout.Bottom + Application.GetRealHeight(30),
												Width = Application.GetRealWidth(200),
												Height = Application.GetRealHeight(60),
												BackgroundColor = SkinStyle.Current.ButtonColor,
												SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
												BorderWidth = 1u,
												Radius = 5u,
												BorderColor = SkinStyle.Current.Transparent,
												TextID = R.MyInternationalizationString.ON,
												Gravity = Gravity.CenterHorizontal
											};
											dialogBody.AddChidren(btnTest);
											btnTest.MouseUpEventHandler += delegate
											{
												// Test drives brightness to 100 or 0, keeping the
												// slider and the label in step with byte 6.
												btnTest.IsSelected = !btnTest.IsSelected;
												if (btnTest.IsSelected)
												{
													sendBytes[6] = 100;
													btnTest.TextID = R.MyInternationalizationString.ON;
													horizontalSeekBar.Progress = 100;
													btnMaxBrightness.Text = "100%";
												}
												else
												{
													sendBytes[6] = 0;
													btnTest.TextID = R.MyInternationalizationString.OFF;
													horizontalSeekBar.Progress = 0;
													btnMaxBrightness.Text = "0%";
												}
												Control.ControlBytesSend(Command.SetSingleLight, sendBytes[3], sendBytes[4], new byte[4]
												{
													sendBytes[5],
													sendBytes[6],
													0,
													0
												});
											};
											// The test button's initial state follows byte 6: any
											// nonzero brightness shows as on.
											if (sendBytes[6] == 0)
											{
												btnTest.IsSelected = false;
											}
											else
											{
												btnTest.IsSelected = true;
											}
											btnSave.MouseUpEventHandler += delegate
											{
												sendBytes[2] = 89;
												if (int.TryParse(etDelayTime.Text.Trim().ToString(), out var delayTime))
												{
													if (delayTime > 3600 || delayTime < 0)
													{
														new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
														return;
													}
												}
												else
												{
													new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheNumberTwo), Language.StringByID(R.MyInternationalizationString.Close)).Show();
													return;
												}
												sendBytes[7] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) / 256);
												sendBytes[8] = (byte)(Convert.ToInt32(etDelayTime.Text.Trim()) % 256);
												if (hasNotInLocalDevice)
												{
													foreach (byte[] target in targetList)
													{
														Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, target);
													}
												}
												if (!targetList.Contains(sendBytes))
												{
													targetList.Add(sendBytes);
												}
												Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, sendBytes);
												dialog.Close();
												showEquipments();
											};
										}
									}
									else if (equipmentType == DeviceType.CurtainModel.ToString() || equipmentType == DeviceType.CurtainTrietex.ToString() || equipmentType == DeviceType.CurtainRoller.ToString())
									{
										dialogBody.BackgroundColor = SkinStyle.Current.SubtitleView;
										if (equipmentType == DeviceType.CurtainModel.ToString())
										{
											Button btnOpenCurtain = new Button
											{
												Width = Application.GetRealWidth(124),
												Height = Application.GetRealHeight(125),
												UnSelectedImagePath = "Curtain/CurtainOpen.png",
												SelectedImagePath = "Curtain/CurtainOpenSelected.png",
												X = lblDialogTitle.X,
												Y = Application.GetRealHeight(255)
											};
											dialogBody.AddChidren(btnOpenCurtain);
											Button btnOpenText = new Button
											{
												Width = Application.GetRealWidth(124),
												Height = Application.GetRealHeight(30),
												X = btnOpenCurtain.X,
												Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
												TextID = R.MyInternationalizationString.Open,
												TextColor = SkinStyle.Current.TextColor1
											};
											dialogBody.AddChidren(btnOpenText);
											Button btnStopCurtain = new Button
											{
												Width = Application.GetRealWidth(124),
												Height = Application.GetRealHeight(125),
												X = Application.GetRealWidth(178),
												Y = btnOpenCurtain.Y,
												SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",
												UnSelectedImagePath = "Curtain/CurtainTimeOut.png"
											};
											dialogBody.AddChidren(btnStopCurtain);
											Button btnStopText = new Button
											{
												Width = Application.GetRealWidth(124),
												Height = Application.GetRealHeight(30),
												X = btnStopCurtain.X,
												Y = btnOpenText.Y,
												TextID = R.MyInternationalizationString.Stop,
												TextColor = SkinStyle.Current.TextColor1
											};
											dialogBody.AddChidren(btnStopText);
											Button btnCloseCurtain = new Button
											{
												Width = Application.GetRealWidth(124),
												Height = Application.GetRealHeight(125),
												X = Application.GetRealWidth(321),
												Y = btnOpenCurtain.Y,
												UnSelectedImagePath = "Curtain/CurtainClose.png",
												SelectedImagePath = "Curtain/CurtainCloseSelected.png"
											};
											// Byte 6 holds the curtain action: 1 open, 0 stop, 2
											// close. The button matching the stored action is
											// selected here.
											if (sendBytes[6] == 2)
											{
												btnCloseCurtain.IsSelected = true;
												btnStopCurtain.IsSelected = false;
												btnOpenCurtain.IsSelected = false;
											}
											else if (sendBytes[6] == 0)
											{
												btnCloseCurtain.IsSelected = false;
												btnStopCurtain.IsSelected = true;
												btnOpenCurtain.IsSelected = false;
											}
											else if (sendBytes[6] == 1)
											{
												btnCloseCurtain.IsSelected = false;
												btnStopCurtain.IsSelected = false;
												btnOpenCurtain.IsSelected = true;
											}
											btnCloseCurtain.MouseUpEventHandler += delegate
											{
												btnCloseCurtain.IsSelected = true;
												btnOpenCurtain.IsSelected = false;
												btnStopCurtain.IsSelected = false;
												sendBytes[6] = 2;
											};
											btnOpenCurtain.MouseUpEventHandler += delegate
											{
												btnCloseCurtain.IsSelected = false;
												btnOpenCurtain.IsSelected = true;
												btnStopCurtain.IsSelected = false;
												sendBytes[6] = 1;
											};
											btnStopCurtain.MouseUpEventHandler += delegate
											{
												btnCloseCurtain.IsSelected = false;
												btnOpenCurtain.IsSelected = false;
												btnStopCurtain.IsSelected = true;
												sendBytes[6] = 0;
											};
											dialogBody.AddChidren(btnCloseCurtain);
											btnStopCurtain.IsSelected = true;
											Button btnCloseText = new Button
											{
												Width = Application.GetRealWidth(94),
												Height = Application.GetRealHeight(30),
												X = btnCloseCurtain.X,
												Y = btnOpenText.Y,
												TextID = R.MyInternationalizationString.Close,
												TextColor = SkinStyle.Current.TextColor1
											};
											dialogBody.AddChidren(btnCloseText);
											btnSave.MouseUpEventHandler += delegate
											{
												if (hasNotInLocalDevice)
												{
													foreach (byte[] target in targetList)
													{
														Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, target);
													}
												}
												if (!targetList.Contains(sendBytes))
												{
													targetList.Add(sendBytes);
												}
												// Kind 92 marks a curtain target, and byte 6 carries
												// the chosen action.
												sendBytes[2] = 92;
												Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, sendBytes);
												dialog.Close();
												showEquipments();
											};
										}
										else if (equipmentType == DeviceType.CurtainTrietex.ToString() || equipmentType == DeviceType.CurtainRoller.ToString())
										{
											// Rollers and Trietex curtains get two tabs: a state
											// tab for open, stop and close, and a progress tab for
											// a position. Byte 5 of the record tells the two
											// apart, 1 for a state and 17 for a position. Byte 6
											// holds the action or the percentage.
											HorizontalScrolViewLayout hSVOption = new HorizontalScrolViewLayout
											{
												Height = Application.GetRealHeight(78),
												Y = Application.GetRealHeight(75),
												ScrollEnabled = false
											};
											dialogBody.AddChidren(hSVOption);
											FrameLayout middleLayout = new FrameLayout
											{
												Height = Application.GetRealHeight(292),
												Y = hSVOption.Bottom
											};
											dialogBody.AddChidren(middleLayout);
											Button curtainState = new Button
											{
												Width = Application.GetRealWidth(240),
												Height = LayoutParams.MatchParent,
												UnSelectedImagePath = "Item/Menu.png",
												SelectedImagePath = "Item/MenuSelected.png",
												TextID = R.MyInternationalizationString.CurtainState,
												TextAlignment = TextAlignment.Center,
												IsSelected = true,
												TextColor = SkinStyle.Current.TextColor1
											};
											hSVOption.AddChidren(curtainState);
											Button curtainProgress = new Button
											{
												Width = Application.GetRealWidth(240),
												Height = LayoutParams.MatchParent,
												UnSelectedImagePath = "Item/Menu.png",
												SelectedImagePath = "Item/MenuSelected.png",
												TextID = R.MyInternationalizationString.CurtainProgress,
												TextAlignment = TextAlignment.Center
											};
											hSVOption.AddChidren(curtainProgress);
											// Rebuilds the middle area for the state tab. An
											// action button starts selected only when byte 5 is 1
											// and byte 6 is its action.
											EventHandler<MouseEventArgs> showStateTab = delegate
											{
												middleLayout.RemoveAll();
												curtainState.IsSelected = true;
												curtainProgress.IsSelected = false;
												Button btnOpenCurtain = new Button
												{
													Width = Application.GetRealWidth(124),
													Height = Application.GetRealHeight(125),
													UnSelectedImagePath = "Curtain/CurtainOpen.png",
													SelectedImagePath = "Curtain/CurtainOpenSelected.png",
													X = Application.GetRealWidth(20),
													Y = Application.GetRealHeight(85)
												};
												middleLayout.AddChidren(btnOpenCurtain);
												if (sendBytes[5] == 1 && sendBytes[6] == 1)
												{
													btnOpenCurtain.IsSelected = true;
												}
												Button btnOpenText = new Button
												{
													Width = Application.GetRealWidth(124),
													Height = Application.GetRealHeight(30),
													X = btnOpenCurtain.X,
													Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
													TextID = R.MyInternationalizationString.Open,
													TextColor = SkinStyle.Current.TextColor1
												};
												middleLayout.AddChidren(btnOpenText);
												Button btnStopCurtain = new Button
												{
													Width = Application.GetRealWidth(124),
													Height = Application.GetRealHeight(125),
													X = Application.GetRealWidth(178),
													Y = btnOpenCurtain.Y,
													UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
													SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
												};
												middleLayout.AddChidren(btnStopCurtain);
												if (sendBytes[5] == 1 && sendBytes[6] == 0)
												{
													btnStopCurtain.IsSelected = true;
												}
												Button btnStopText = new Button
												{
													Width = Application.GetRealWidth(124),
													Height = Application.GetRealHeight(30),
													X = btnStopCurtain.X,
													Y = btnOpenText.Y,
													TextID = R.MyInternationalizationString.Stop,
													TextColor = SkinStyle.Current.TextColor1
												};
												middleLayout.AddChidren(btnStopText);
												Button btnCloseCurtain = new Button
												{
													Width = Application.GetRealWidth(124),
													Height = Application.GetRealHeight(125),
													X = Application.GetRealWidth(336),
													Y = btnOpenCurtain.Y,
													UnSelectedImagePath = "Curtain/CurtainClose.png",
													SelectedImagePath = "Curtain/CurtainCloseSelected.png"
												};
												middleLayout.AddChidren(btnCloseCurtain);
												if (sendBytes[5] == 1 && sendBytes[6] == 2)
												{
													btnCloseCurtain.IsSelected = true;
												}
												Button btnCloseText = new Button
												{
													Width = Application.GetRealWidth(94),
													Height = Application.GetRealHeight(30),
													X = btnCloseCurtain.X,
													Y = btnOpenText.Y,
													TextID = R.MyInternationalizationString.Close,
													TextColor = SkinStyle.Current.TextColor1
												};
												middleLayout.AddChidren(btnCloseText);
												btnCloseCurtain.MouseUpEventHandler += delegate
												{
													btnCloseCurtain.IsSelected = true;
													btnOpenCurtain.IsSelected = false;
													btnStopCurtain.IsSelected = false;
													sendBytes[5] = 1;
													sendBytes[6] = 2;
													// Each state press also calls UpdataStatus, which
													// writes the selected device's IDs into bytes 3 and
													// 4 and queries the curtain.
													UpdataStatus(sendBytes);
												};
												btnOpenCurtain.MouseUpEventHandler += delegate
												{
													btnCloseCurtain.IsSelected = false;
													btnOpenCurtain.IsSelected = true;
													btnStopCurtain.IsSelected = false;
													sendBytes[5] = 1;
													sendBytes[6] = 1;
													UpdataStatus(sendBytes);
												};
												btnStopCurtain.MouseUpEventHandler += delegate
												{
													btnCloseCurtain.IsSelected = false;
													btnOpenCurtain.IsSelected = false;
													btnStopCurtain.IsSelected = true;
													sendBytes[5] = 1;
													sendBytes[6] = 0;
													UpdataStatus(sendBytes);
												};
											};
											curtainState.MouseUpEventHandler += showStateTab;
											// Rebuilds the middle area for the progress tab. A
											// stored state is turned into a position when the tab
											// opens: open becomes 100 and close becomes 0, written
											// into byte 6. Byte 5 stays 1 until the slider is
											// moved.
											EventHandler<MouseEventArgs> showProgressTab = delegate
											{
												middleLayout.RemoveAll();
												curtainProgress.IsSelected = true;
												curtainState.IsSelected = false;
												Button curtainbtnCurrentStatus = new Button
												{
													Width = Application.GetRealWidth(400),
													Height = Application.GetRealHeight(50),
													X = Application.GetRealWidth(20),
													Y = Application.GetRealHeight(80),
													TextAlignment = TextAlignment.Left,
													Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[6] + "%"
												};
												middleLayout.AddChidren(curtainbtnCurrentStatus);
												FrameLayout curtainprogressbg = new FrameLayout
												{
													Width = Application.GetRealWidth(348),
													Height = Application.GetRealHeight(80),
													X = Application.GetRealWidth(30),
													Y = curtainbtnCurrentStatus.Bottom + Application.GetRealHeight(20)
												};
												middleLayout.AddChidren(curtainprogressbg);
												HorizontalSeekBar curtainhorizontalSeekBar = new HorizontalSeekBar
												{
													Width = Application.GetRealWidth(347),
													Height = LayoutParams.MatchParent,
													Gravity = Gravity.Left,
													Progress = sendBytes[6],
													ThumbColor = SkinStyle.Current.ThumbColor
												};
												curtainprogressbg.AddChidren(curtainhorizontalSeekBar);
												if (sendBytes[5] == 1)
												{
													if (sendBytes[6] == 1)
													{
														sendBytes[6] = 100;
														curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + 100 + "%";
														curtainhorizontalSeekBar.Progress = 100;
													}
													else if (sendBytes[6] == 2)
													{
														sendBytes[6] = 0;
														curtainhorizontalSeekBar.Progress = 0;
														curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + 0 + "%";
													}
													else
													{
														curtainhorizontalSeekBar.Progress = sendBytes[6];
														curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[6] + "%";
													}
												}
												Button btnMaxProgress = new Button
												{
													Width = Application.GetRealWidth(100),
													Height = Application.GetRealHeight(40),
													X = curtainprogressbg.Right,
													Y = curtainprogressbg.Y + Application.GetRealHeight(20),
													Text = 100 + "%",
													TextColor = SkinStyle.Current.TextColor1
												};
												middleLayout.AddChidren(btnMaxProgress);
												// Moving the slider switches the record to position
												// mode, setting byte 5 to 17, and stores the
												// percentage in byte 6.
												curtainhorizontalSeekBar.ProgressChanged += delegate(View sender, int progress)
												{
													sendBytes[5] = 17;
													sendBytes[6] = (byte)progress;
													curtainhorizontalSeekBar.Progress = sendBytes[6];
													curtainbtnCurrentStatus.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatusProgress) + ":" + sendBytes[6] + "%";
												};
											};
											curtainProgress.MouseUpEventHandler += showProgressTab;
											// The tab shown first follows byte 5. For a new target
											// byte 5 still holds the device's loop ID, so the
											// state tab opens first only when that ID is 1.
											if (sendBytes[5] == 1)
											{
												showStateTab(curtainState, null);
											}
											else
											{
												showProgressTab(curtainProgress, null);
											}
											btnSave.MouseUpEventHandler += delegate
											{
												if (hasNotInLocalDevice)
												{
													foreach (byte[] target in targetList)
													{
														Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, target);
													}
												}
												if (!targetList.Contains(sendBytes))
												{
													targetList.Add(sendBytes);
												}
												// Kind 92 as for other curtains; bytes 5 and 6 carry
												// the state or position chosen in the tabs.
												sendBytes[2] = 92;
												Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, sendBytes);
												dialog.Close();
												showEquipments();
											};
										}
									}
									else if (equipmentType == DeviceType.LogicModule.ToString())
									{
										Button btnTest = new Button
										{
											Width = Application.GetRealWidth(170),
											Height = Application.GetRealHeight(70),
											TextID = R.MyInternationalizationString.Test,
											Gravity = Gravity.Center,
											SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
											BackgroundColor = SkinStyle.Current.ButtonColor,
											TextColor = SkinStyle.Current.TextColor1
										};
										dialogBody.AddChidren(btnTest);
										btnTest.MouseUpEventHandler += delegate
										{
											btnTest.IsSelected = false;
										};
										// Reads the logic module's file again to get its area and
										// area scene IDs.
										LogicModule device = JsonConvert.DeserializeObject<LogicModule>(Encoding.UTF8.GetString(FileUtils.ReadFile(btn.GetTagByKey("DeviceFilePath").ToString())));
										// Test runs the scene on mouse down; mouse up only clears
										// the highlight.
										btnTest.MouseDownEventHandler += delegate
										{
											btnTest.IsSelected = true;
											Control.ControlBytesSendHasReturn(Command.SetScene, device.SubnetID, device.DeviceID, new byte[2] { device.AreaID, device.AreaSceneID });
										};
										btnSave.MouseUpEventHandler += delegate
										{
											if (hasNotInLocalDevice)
											{
												foreach (byte[] target in targetList)
												{
													Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, target);
												}
											}
											if (!targetList.Contains(sendBytes))
											{
												targetList.Add(sendBytes);
											}
											// Kind 85 marks a logic target, with the area scene ID
											// in byte 6.
											sendBytes[2] = 85;
											sendBytes[6] = device.AreaSceneID;
											Control.ControlBytesSend(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, sendBytes);
											dialog.Close();
											showEquipments();
										};
									}
									dialog.Show();
								}
							}
						};
						// Three buttons share one row below the grid: the configured-only toggle,
						// Setting and Delete, each placed 10 units to the right of the one before.
						Button btnDelete = new Button
						{
							Width = labelWidth - Application.GetRealWidth(20),
							Height = Application.GetRealHeight(50),
							X = btnSetting.X + btnSetting.Width + Application.GetRealWidth(10),
							Y = btnShowEquipments.Y,
							TextColor = SkinStyle.Current.TextColor1,
							BackgroundColor = SkinStyle.Current.ButtonColor,
							SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
							BorderWidth = 1u,
							Radius = 5u,
							BorderColor = SkinStyle.Current.Transparent,
							TextID = R.MyInternationalizationString.Delete,
							TextAlignment = TextAlignment.Center
						};
						btnShowEquipments.MouseUpEventHandler += delegate
						{
							btnShowEquipments.IsSelected = !btnShowEquipments.IsSelected;
							if (btnShowEquipments.IsSelected)
							{
								showEquipments(true);
							}
							else
							{
								showEquipments();
							}
						};
						deviceListView.AddChidren(btnDelete);
						// Delete clears the selected target from the panel and renumbers the rest,
						// following the same steps as the placeholder delete in the Setting
						// handler.
						btnDelete.MouseUpEventHandler += delegate
						{
							if (btn == null)
							{
								return;
							}
							string btnTagDeviceFilePath = btn.GetTagByKey("DeviceFilePath").ToString();
							Common common = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(btn.GetTagByKey("DeviceFilePath").ToString())));
							// When no device file is read, the delete goes on only for a
							// placeholder listed in notInLocalDeviceList. For a device file, the
							// lookup key is rebuilt from the file's IDs.
							if (common == null)
							{
								if (!notInLocalDeviceList.Contains(btnTagDeviceFilePath))
								{
									return;
								}
							}
							else
							{
								btnTagDeviceFilePath = common.SubnetID + "_" + common.DeviceID + "_" + common.LoopID;
							}
							MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
							if (btnShowEquipments.IsSelected)
							{
								btn.RemoveFromParent();
							}
							else
							{
								btn.BackgroundColor = SkinStyle.Current.ButtonColor;
								btn.Tag = false;
							}
							btn = null;
							Task.Run(delegate
							{
								try
								{
									// Rollers and Trietex curtains are found by subnet and device
									// only, other devices by the full key. A device that is not a
									// target ends the task without any write.
									byte[] removedTarget = (common != null && (common.Type == DeviceType.CurtainRoller || common.Type == DeviceType.CurtainTrietex)) ? targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] == common.SubnetID + "_" + common.DeviceID) : targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] + "_" + obj[5] == btnTagDeviceFilePath);
									if (removedTarget == null)
									{
										return;
									}
									removedTarget[2] = 0;
									Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, removedTarget);
									targetList.Remove(removedTarget);
									// Renumbers in list order from 1, or from 101 when the removed
									// slot was above 100. For example, removing slot 101 from 101,
									// 102 and 103 leaves 101 and 102.
									for (int slotIndex = 0; slotIndex < targetList.Count; slotIndex++)
									{
										byte[] movedTarget = targetList[slotIndex];
										if (removedTarget[1] > 100)
										{
											movedTarget[1] = (byte)(slotIndex + 101);
										}
										else
										{
											movedTarget[1] = (byte)(slotIndex + 1);
										}
										Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, movedTarget);
									}
									targetList.Remove(removedTarget);
								}
								catch (Exception ex)
								{
									// Any failure during the round trips shows the offline alert
									// and is logged.
									Application.RunOnMainThread(delegate
									{
										new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
									});
									Utlis.WriteLine("sysPanel: " + ex.ToString());
								}
								finally
								{
									Application.RunOnMainThread(delegate
									{
										MainPage.Loading.Hide();
									});
								}
							});
						};
					});
				}
				catch (Exception ex2)
				{
					Utlis.WriteLine("xcathc  " + ex2.ToString());
				}
				finally
				{
					// Hides the loading view even if reading the targets throws; the exception is
					// logged above.
					Application.RunOnMainThread(delegate
					{
						MainPage.Loading.Hide();
					});
				}
			});
			FrameLayout bottomFrameLayout = new FrameLayout
			{
				Height = Application.GetRealHeight(90),
				Y = Application.GetRealHeight(844)
			};
			AddChidren(bottomFrameLayout);
			Button btnRefresh = new Button
			{
				Width = LayoutParams.MatchParent,
				Height = LayoutParams.MatchParent,
				TextID = R.MyInternationalizationString.ReFresh,
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1,
				BackgroundColor = SkinStyle.Current.MainColor
			};
			bottomFrameLayout.AddChidren(btnRefresh);
			// Refresh re-reads the mode from byte 23 of the info block, then rebuilds the whole
			// page, which also re-reads the targets. Without a reply the stored mode is kept.
			btnRefresh.MouseUpEventHandler += delegate
			{
				MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
				Task.Run(delegate
				{
					byte[] loopInfo = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[3] { deviceLoop.BigClass, deviceLoop.MinClass, deviceLoop.LoopID });
					if (loopInfo != null)
					{
						deviceLoop.Mode = loopInfo[23];
					}
					Application.RunOnMainThread(delegate
					{
						MainPage.Loading.Hide();
						SystemWirelessPanelButtonKeyShow(deviceLoop, panelDevice);
					});
				});
			};
			Button btnLine = new Button
			{
				Height = 1,
				BackgroundColor = SkinStyle.Current.White20Transparent
			};
			bottomFrameLayout.AddChidren(btnLine);
		}

		/// <summary>
		/// Loads the targets of the set named by loopID into a new targetList. It reads the enable
		/// mask, then one record per enabled slot. The device is rewritten so that unique targets
		/// occupy contiguous slots and duplicates are cleared. Runs on a worker thread, and each
		/// read blocks for a reply. Does nothing when the panel itself is a dry contact.
		/// </summary>
		private void ReadEnableTarget(DryContact deviceLoop, Common panelDevice, byte loopID)
		{
			if (panelDevice.Type == DeviceType.DryContact)
			{
				return;
			}
			// A new list replaces the old one; if a read fails below, it stays partly filled.
			targetList = new List<byte[]>();
			byte[] enableMask = Control.ControlBytesSendHasReturn(Command.ReadButtonKeyEnable, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[1] { loopID });
			if (enableMask == null)
			{
				// Without a reply, a mask of LoopCount + 2 bytes is built with its first LoopCount
				// bytes set to 1. Only bytes from index 2 on are read, and a value of 1 enables
				// the lowest slot of its group. For example, with LoopCount 4, bytes 2 and 3 give
				// slots 1 and 9.
				enableMask = new byte[panelDevice.LoopCount + 2];
				for (int i = 0; i < panelDevice.LoopCount; i++)
				{
					enableMask[i] = 1;
				}
			}
			// From index 2, each mask byte covers eight slots, lowest bit first: byte j enables
			// slots (j - 2) × 8 + 1 to (j - 2) × 8 + 8. For example, 5 at index 3 is binary 101
			// and enables slots 9 and 11.
			for (int j = 2; j < enableMask.Length; j++)
			{
				if (enableMask[j] <= 0)
				{
					continue;
				}
				string bits = Convert.ToString(enableMask[j], 2);
				// Walks the binary string from its last character, which is the lowest bit, toward
				// its first. Convert.ToString drops leading zeros, so bits.Length varies from byte
				// to byte, and the formula above must use it rather than a fixed 8.
				for (int bitPosition = bits.Length; bitPosition > 0; bitPosition--)
				{
					if (bits[bitPosition - 1] != '1')
					{
						continue;
					}
					// bits.Length - bitPosition is the bit's weight. For "101", position 3 gives
					// bit 0 and slot offset 1, and position 1 gives bit 2 and offset 3.
					int slot = (j - 2) * 8 + bits.Length - bitPosition + 1;
					// Second-set slots are raised by 100, and a button panel in mode 6 by 50 more,
					// the same bases used by the contiguity check below.
					if (loopID > 100)
					{
						slot += 100;
					}
					if (deviceLoop.Type == DeviceType.ButtonPanel && deviceLoop.Mode == 6)
					{
						slot += 50;
					}
					// Reads one slot's record, addressed by the key's own loop ID and the slot
					// number.
					byte[] usefullBytes = Control.ControlBytesSendHasReturn(Command.ReadWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, new byte[2]
					{
						deviceLoop.LoopID,
						(byte)slot
					});
					// No reply stops reading at this slot and offers Refresh or Close. Refresh
					// rebuilds the page and Close goes back a page; targets read so far stay in
					// targetList.
					if (usefullBytes == null)
					{
						Application.RunOnMainThread(delegate
						{
							MainPage.Loading.Hide();
							Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close), Language.StringByID(R.MyInternationalizationString.ReFresh));
							alert.Show();
							alert.ResultEventHandler = (Action<Alert, bool>)Delegate.Combine(alert.ResultEventHandler, (Action<Alert, bool>)delegate(Alert sender_alert, bool e_alert)
							{
								if (e_alert)
								{
									SystemWirelessPanelButtonKeyShow(deviceLoop, panelDevice);
								}
								else
								{
									PageLayout pageLayout = Parent as PageLayout;
									pageLayout.PageIndex--;
								}
							});
						});
						return;
					}
					// Only the first record for each subnet, device and loop is kept; later
					// duplicates are cleared on the device.
					if (targetList.Find((byte[] obj) => obj[3] + "_" + obj[4] + "_" + obj[5] == usefullBytes[3] + "_" + usefullBytes[4] + "_" + usefullBytes[5]) == null)
					{
						// Base slot for the contiguity check: 1 for the normal set and 101 for the
						// second set, 50 higher for a button panel in mode 6 as the slot read above.
						// For example, with two targets already listed in the second set, the next
						// one must be in slot 103.
						int firstSlot = 1;
						if (loopID > 100)
						{
							firstSlot = 101;
						}
						if (deviceLoop.Type == DeviceType.ButtonPanel && deviceLoop.Mode == 6)
						{
							firstSlot += 50;
						}
						// Keeps slot numbers contiguous: the n-th unique target must sit in slot
						// n, starting at firstSlot. A target found in a different slot is moved
						// there.
						if (usefullBytes[1] != targetList.Count + firstSlot)
						{
							// Moving a record clears its old slot by writing it with kind 0, then
							// writes it again at the slot it should hold, with its kind restored.
							byte kind = usefullBytes[2];
							usefullBytes[2] = 0;
							Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, usefullBytes);
							usefullBytes[1] = (byte)(targetList.Count + firstSlot);
							usefullBytes[2] = kind;
							Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, usefullBytes);
						}
						targetList.Add(usefullBytes);
					}
					else
					{
						// A duplicate record is written back with kind 0, which frees its slot.
						usefullBytes[2] = 0;
						Control.ControlBytesSendHasReturn(Command.WriteWirelessPanelButtonKey, deviceLoop.SubnetID, deviceLoop.DeviceID, usefullBytes);
					}
				}
			}
		}

		/// <summary>
		/// Called by the roller and Trietex state buttons with the dialog's record. The device file
		/// is read through btn, so btn must still point at the device whose dialog is open. It
		/// sends UpdataCurtainModelStutas to that device with its loop ID and 1, and shows the
		/// offline alert when no reply comes.
		/// </summary>
		private void UpdataStatus(byte[] sendBytes)
		{
			Common common = JsonConvert.DeserializeObject<Common>(Encoding.UTF8.GetString(FileUtils.ReadFile(btn.GetTagByKey("DeviceFilePath").ToString())));
			if (common == null)
			{
				return;
			}
			// Overwrites bytes 3..4 with the IDs from the selected device file before querying.
			// Byte 5 keeps the state flag; the loop ID is taken from the file.
			sendBytes[3] = common.SubnetID;
			sendBytes[4] = common.DeviceID;
			if (Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, sendBytes[3], sendBytes[4], new byte[2]
			{
				common.LoopID,
				1
			}) == null)
			{
				Application.RunOnMainThread(delegate
				{
					new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
				});
			}
		}
	}
}
