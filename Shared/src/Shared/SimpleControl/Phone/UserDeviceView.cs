/*
 * Builds the device-category grid of the phone control screen and keeps the number badges on its
 * tiles current. DeviceMode clears UserMiddle.DeviceView and filters
 * UserConfig.Instance.DeviceTypes. It lays the remaining types out two per row and hands each tile
 * to SetEquipmentTypes, which sets icons, starts a count of matching devices or files, and wires
 * tap and long-press handlers. Most counts run on worker tasks that read Room.Lists or the cached
 * allLocationFiles list, and they write badge text back through Application.RunOnMainThread.
 * Later, UpdataDeviceCountNumber and UpdataScenesCountNumber find a badge by its "DeviceType" tag
 * and rewrite it. A long press on a tile whose captured count is zero offers to hide that type,
 * then saves the config and rebuilds through DeviceMode.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Shared.IO;
using Shared.SimpleControl.Phone.Music;

namespace Shared.SimpleControl.Phone
{
		/// <summary>
		/// Holds only static state, so the cached file list and the three counters are shared
		/// across the app. Until DeviceMode has filled UserMiddle.DeviceView, the two update
		/// methods find no badge and change nothing.
		/// </summary>
		public static class UserDeviceView
		{
		/// <summary>
		/// Set by UpdataDeviceCountNumber whenever it finds the Lights badge. It keeps the last
		/// count passed in, including zero or a negative value, because the assignment happens
		/// before the count is checked.
		/// </summary>
		public static int LightingCount = 0;
		/// <summary>
		/// Last count passed to UpdataDeviceCountNumber for the Curtain badge. When it is above
		/// zero, the next Curtain tile build shows this value directly as a selected badge instead
		/// of recounting curtains from Room.Lists.
		/// </summary>
		public static int CurtainCount = 0;
		/// <summary>
		/// Last count passed to UpdataDeviceCountNumber for the ElectricalControl badge; it is
		/// assigned even when the count is zero or negative.
		/// </summary>
		public static int SwitchSocketBrightingCount = 0;
		/// <summary>
		/// File names used by the file-based checks: the Thermostat and ACZalnetor filters, and the
		/// Security, SuperWireless, DoorLock and Thermostat counts. It is filled with
		/// ReadFiles(false) when the class is first used and replaced with ReadFiles(true) at the
		/// start of every DeviceMode. As a result, the filters and counts of one build all read the
		/// same list.
		/// </summary>
		public static List<string> allLocationFiles = FileUtils.ReadFiles(false);

		/// <summary>
		/// Rebuilds the whole category screen from UserConfig.Instance, and DelUserEquipmentView
		/// also calls it after a type is hidden. Tiles follow the order of DeviceTypes. Each tile
		/// is a FrameLayout tagged with its type ID and holds an icon button, a name label and a
		/// count badge. All per-type behavior is delegated to SetEquipmentTypes, and the status
		/// reads start only after every tile is built.
		/// </summary>
		public static void DeviceMode()
		{
				// The file list is refreshed before any filter below reads it, because the
				// Thermostat and ACZalnetor checks and several tile counts in SetEquipmentTypes
				// depend on it.
				allLocationFiles = FileUtils.ReadFiles(true);
				// The header bar is 90 scaled units tall, placed 36 units down and 640 units wide.
				// It goes into DeviceBodyView, not DeviceView, so the RemoveAll further down does
				// not touch it.
				FrameLayout topLayout = new FrameLayout();
				topLayout.Y = Application.GetRealHeight(36);
				topLayout.Height = Application.GetRealHeight(90);
				topLayout.Width = Application.GetRealWidth(640);
				topLayout.BackgroundColor = SkinStyle.Current.MainColor;
				UserMiddle.DeviceBodyView.AddChidren(topLayout);
				Button btnLogo = new Button();
				btnLogo.Width = Application.GetRealWidth(154);
				btnLogo.Height = Application.GetRealHeight(90);
				btnLogo.UnSelectedImagePath = MainPage.LogoString;
				topLayout.AddChidren(btnLogo);
				btnLogo.MouseUpEventHandler += (sender, e) =>
				{ EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true); };
				Button btnName = new Button();
				btnName.Width = Application.GetRealWidth(400);
				btnName.Height = Application.GetMinReal(90);
				btnName.TextID = R.MyInternationalizationString.Category;
				btnName.TextColor = SkinStyle.Current.TextColor1;
				btnName.Gravity = Gravity.CenterHorizontal;
				btnName.TextAlignment = TextAlignment.Center;
				btnName.TextSize = 20;
				topLayout.AddChidren(btnName);
				// Only the tile list is cleared, so a rebuild after hiding a type starts from an
				// empty DeviceView before the separator and rows are added again.
				UserMiddle.DeviceView.RemoveAll();
				//先添加一个分割线而已
				Button btnSplit = new Button();
				btnSplit.Height = Application.GetRealHeight(5);
				btnSplit.BackgroundColor = SkinStyle.Current.UserMenuItemButton;
				UserMiddle.DeviceView.AddChidren(btnSplit);
				// fl is the current row and num counts only tiles actually placed. Both carry
				// across loop iterations, so skipped or hidden types leave no gap in the
				// two-column grid.
				FrameLayout fl = null;
				int num = 0;
				foreach (int item in UserConfig.Instance.DeviceTypes)
				{
						// Types the user has hidden through a confirmed long press in
						// DelUserEquipmentView are skipped, whatever devices exist for them.
						if (UserConfig.Instance.HideDeviceTypes.Contains(item))
						{
								continue;
						}
						// With SkinCode 1, the granite, ACZalnetor and Sensor tiles never appear,
						// even when their devices or files exist.
						if (UserConfig.Instance.SkinCode == 1)
						{
								if (item == R.MyInternationalizationString.granite || item == R.MyInternationalizationString.ACZalnetor || item == R.MyInternationalizationString.Sensor)
								{
										continue;
								}
						}
						if (item == R.MyInternationalizationString.Thermostat)
						{
								// The Thermostat tile appears only if some file name splits on '_'
								// into exactly four parts, with "Equipment" first and the
								// Thermostat type name second. For example, a name shaped like
								// Equipment_Thermostat_a_b passes, while
								// Equipment_Thermostat_a_b_c has five parts and does not.
								if (allLocationFiles.FindAll(new Predicate<string>((obj) => { return obj.Split('_').Length == 4 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.Thermostat.ToString(); })).Count < 1)
								{
										continue;
								}
						}
						else if (item == R.MyInternationalizationString.ACZalnetor)
						{
								// The ACZalnetor tile needs at least one five-part
								// "Equipment_ACZalnetor_..." file. This differs from the four-part
								// test used for Thermostat above.
								if (allLocationFiles.FindAll(new Predicate<string>((obj) => { return obj.Split('_').Length == 5 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.ACZalnetor.ToString(); })).Count < 1)
								{
										continue;
								}
						}
						// An even position opens a new row. Tiles 0 and 1 share the first row and
						// tile 2 starts the second. Each row spans the full 640-unit width and is
						// 232 width-scaled units high, which leaves room for the 227-unit tile.
						if (num % 2 == 0)
						{
								fl = new FrameLayout();
								fl.Height = Application.GetRealWidth(232);
								fl.Width = Application.GetRealWidth(640);
								fl.BackgroundColor = SkinStyle.Current.UserMenuItemButton;
								UserMiddle.DeviceView.AddChidren(fl);
						}
						// Each tile is tagged with its type ID under "DeviceType".
						// UpdataDeviceCountNumber and UpdataScenesCountNumber locate tiles by
						// comparing the string form of this tag.
						FrameLayout equipmentFl = new FrameLayout();
						equipmentFl.Width = Application.GetRealWidth(318);
						equipmentFl.Height = Application.GetRealWidth(227);
						equipmentFl.AddTag("DeviceType", item);
						fl.AddChidren(equipmentFl);
						// The second tile of a row is moved to X 323, which is the first tile's
						// 318-unit width plus 5. The first tile keeps its default X.
						if (num % 2 == 1)
						{
								equipmentFl.Width = Application.GetRealWidth(318);
								equipmentFl.X = Application.GetRealWidth(323);
						}
						// The icon sits 20 units from the top of the tile. The name label below
						// takes its Y from this button's Bottom, so the icon must be sized and
						// placed before that line runs.
						Button btn_equipment = new Button();
						btn_equipment.Width = Application.GetMinRealAverage(128);
						btn_equipment.Height = Application.GetMinRealAverage(136);
						btn_equipment.Gravity = Gravity.CenterHorizontal;
						btn_equipment.Y = Application.GetRealHeight(20);
						equipmentFl.AddChidren(btn_equipment);
						Button btn_equipmentName = new Button();
						btn_equipmentName.Width = Application.GetRealWidth(232);
						btn_equipmentName.Height = Application.GetRealHeight(45);
						btn_equipmentName.Gravity = Gravity.CenterHorizontal;
						btn_equipmentName.Y = btn_equipment.Bottom;
						btn_equipmentName.Text = Language.StringByID(item);
						btn_equipmentName.Enable = false;
						btn_equipmentName.TextColor = SkinStyle.Current.TextColor1;
						equipmentFl.AddChidren(btn_equipmentName);
						// The count badge sits in the tile's upper right, is disabled and starts
						// at "0". Its selected image marks the "some are on" state that several
						// branches set. It is the only button in the tile with a DeviceType tag,
						// and the update methods use that tag to tell it from the icon and the
						// label.
						Button btnOpenNumber = new Button();
						btnOpenNumber.Width = Application.GetRealWidth(55);
						btnOpenNumber.Height = Application.GetRealHeight(35);
						btnOpenNumber.X = Application.GetRealWidth(248);
						btnOpenNumber.Y = Application.GetRealHeight(30);
						btnOpenNumber.UnSelectedImagePath = "Item/LightingCount.png";
						btnOpenNumber.SelectedImagePath = "Item/LightingCountSelected.png";
						btnOpenNumber.Enable = false;
						btnOpenNumber.AddTag("DeviceType", item);
						btnOpenNumber.Text = "0";
						btnOpenNumber.TextAlignment = TextAlignment.Center;
						btnOpenNumber.TextColor = SkinStyle.Current.TextColor1;
						equipmentFl.AddChidren(btnOpenNumber);

						// SetEquipmentTypes dispatches on the localized name from
						// Language.StringByID(item), not on the ID. equipmentFl is passed twice.
						// As fl it receives tap and long-press handlers that cover the whole tile,
						// and as equipmentLayout it receives the background image.
						SetEquipmentTypes(Language.StringByID(item), btn_equipment, equipmentFl, btnOpenNumber, equipmentFl);
						// The counter advances only after a tile is actually placed, so row parity
						// follows the visible tiles rather than positions in DeviceTypes.
						num++;
				}
				// These seven readAllStatus(false) calls are queued after every tile exists and
				// run on a worker thread, so DeviceMode returns without waiting for them.
				Task.Run(() =>
				{
						UserDeviceToCurtains.readAllStatus(false);
						UserDeviceToLight.readAllStatus(false);
						UserDeviceToSocket.readAllStatus(false);
						UserDeviceToAC.readAllStatus(false);
						UserDeviceToFH.readAllStatus(false);
						UserFresAirList.readAllStatus(false);
						ValsanixSensorListPage.readAllStatus(false);
				});
		}

		/// <summary>
		/// Recomputes the Scenes badge. It walks DeviceView rows, then the tile whose DeviceType
		/// tag equals Scenes, then the badge inside it with the same tag. It clears the badge's
		/// selected state and passes the badge to CheckAndSetScenesCount. The walk runs on the main
		/// thread, but the recount is moved off it. When no Scenes tile is on screen, nothing
		/// changes.
		/// </summary>
		public static void UpdataScenesCountNumber() 
		{
			try 
			{
			Application.RunOnMainThread
			(() =>
				{
					for (int i = 0; i < UserMiddle.DeviceView.ChildrenCount; i++)
					{
							// Only FrameLayout children are rows, so the separator button that
							// DeviceMode adds first fails this exact type check and is skipped.
							if (UserMiddle.DeviceView.GetChildren(i).GetType() == typeof(FrameLayout))
							{
									FrameLayout fl = (FrameLayout)UserMiddle.DeviceView.GetChildren(i);
									for (int j = 0; j < fl.ChildrenCount; j++)
									{
											if (fl.GetChildren(j).GetType() == typeof(FrameLayout))
											{
													FrameLayout flChild = (FrameLayout)fl.GetChildren(j);                                   
													// Both sides are compared as strings, so the int
													// stored by AddTag and
													// R.MyInternationalizationString.Scenes match
													// through ToString.
													if (flChild.GetTagByKey("DeviceType").ToString() == R.MyInternationalizationString.Scenes.ToString())
													{
															for (int k = 0; k < flChild.ChildrenCount; k++)
															{
																	if (flChild.GetChildren(k).GetType() == typeof(Button))
																	{
																			// Inside a tile, only the count badge carries a
																			// DeviceType tag. The icon and name buttons return
																			// null here and are passed over.
																			if ((flChild.GetChildren(k) as Button).GetTagByKey("DeviceType") != null && 
                                                      (flChild.GetChildren(k) as Button).GetTagByKey("DeviceType").ToString() == R.MyInternationalizationString.Scenes.ToString())
																			{
																					(flChild.GetChildren(k) as Button).IsSelected = false;
                                          CheckAndSetScenesCount(flChild.GetChildren(k) as Button);
																			}
																	}
															}
													}
											}
									}
							}
					}
			});
	}
	catch
	{

	}
}
 /// <summary>
 /// Sums the LoopCount of every scene that loads. It first takes the scenes listed by each room
 /// with a non-empty name, then those in the global list read from Scene.GlobalSceneFilePath as a
 /// JSON array of paths. Paths for which GetSceneByFilePath returns null add nothing. For example,
 /// two room scenes with LoopCount 1 and 2 plus one global scene with LoopCount 3 give a badge of
 /// "6".
 /// </summary>
 private static void CheckAndSetScenesCount(Button mButton) 
 {
 // The local is new on every call and is captured by the task, so repeated refreshes never add
 // onto an earlier total.
 int eCount = 0;
 Task.Run(() =>
			{
					foreach (Room r in Room.Lists)
					{
							if (!String.IsNullOrEmpty(r.Name) && r != null)
							{
									foreach (string scenePath in r.SceneFilePathList)
									{
											Scene sc = Scene.GetSceneByFilePath(scenePath);
											if (sc != null)
											{
													eCount += sc.LoopCount;
											}
									}
							}
					}
					List<string> scList;
					// The file bytes are decoded with CommonPage.MyEncodingUTF8 and parsed as a
					// list of scene paths. If that yields null, the global part is skipped and
					// only the room scenes are counted.
					if ((scList = JsonConvert.DeserializeObject<List<string>>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)))) != null)
					{
							foreach (string scenePath in scList)
							{
									Scene sc = Scene.GetSceneByFilePath(scenePath);
									if (sc != null)
									{
											eCount += sc.LoopCount;
									}
							}
					}
            // Only the text is posted back to the main thread. UpdataScenesCountNumber cleared the
            // selected state before this task started.
            Application.RunOnMainThread(() => {
                mButton.Text = eCount.ToString();
                 });
			});


 }
		/// <summary>
		/// Pushes a new count onto the badge of the tile whose type ID equals tagFalg. A positive
		/// count is shown as-is and marks the badge selected. Zero makes the badge fall back to the
		/// total number of devices of that type across named rooms, shown unselected. A negative
		/// count leaves the badge text unchanged. For the Curtain, Lights and ElectricalControl
		/// tags, the count is also kept in the matching static field.
		/// </summary>
		public static void UpdataDeviceCountNumber(int count,int tagFalg)
		{
			try {
			Application.RunOnMainThread(() =>
			{
					for (int i = 0; i < UserMiddle.DeviceView.ChildrenCount; i++)
					{
							if (UserMiddle.DeviceView.GetChildren(i).GetType() == typeof(FrameLayout))
							{
									FrameLayout fl = (FrameLayout)UserMiddle.DeviceView.GetChildren(i);
									for (int j = 0; j < fl.ChildrenCount; j++)
									{
											if (fl.GetChildren(j).GetType() == typeof(FrameLayout))
											{
													FrameLayout flChild = (FrameLayout)fl.GetChildren(j);

													// Tiles are matched on the string form of their tag;
													// the badge inside is then matched again on its own
													// tag.
													if (flChild.GetTagByKey("DeviceType").ToString() == tagFalg.ToString())
													{
															for (int k = 0; k < flChild.ChildrenCount; k++)
															{
																	if (flChild.GetChildren(k).GetType() == typeof(Button))
																	{
																			if ((flChild.GetChildren(k) as Button).GetTagByKey("DeviceType") != null &&
                                                      (flChild.GetChildren(k) as Button).GetTagByKey("DeviceType").ToString() == tagFalg.ToString())
																			{
																			// Each of these three switches matches a single tag,
																			// so at most one static field changes per call. They
																			// sit inside the badge loop, so a field changes only
																			// while a tile of that type is on screen, and a
																			// hidden type's field keeps its old value.
																			switch (tagFalg) {
																				case R.MyInternationalizationString.Curtain:
																								CurtainCount = count;
                                                    break;
             
																			}
																			switch (tagFalg) {
																				case R.MyInternationalizationString.Lights:
																					LightingCount = count;
                                             break;
																			}
																			switch (tagFalg) {
																					case R.MyInternationalizationString.ElectricalControl:
																							SwitchSocketBrightingCount = count;
                                                  break;
																				}
																					
																					// For example, UpdataDeviceCountNumber(3, Lights)
																					// shows "3" selected. UpdataDeviceCountNumber(0,
																					// Lights) recounts instead, and with five lights
																					// across named rooms it shows "5" unselected.
																					if (count > 0)
																					{
																							(flChild.GetChildren(k) as Button).Text = count.ToString();
																							(flChild.GetChildren(k) as Button).IsSelected = true;
																					}
																					else if (count == 0)
																					{
																							try
																							{
																									// This total is recomputed from Room.Lists on the
																									// main thread, and rooms with an empty name are left
																									// out, as in the tile setup. A tag with no branch
																									// below, such as TV or Scenes, ends with a badge of
																									// "0".
																									int Count = 0;
																									foreach (Room r in Room.Lists)
																									{
																											if (!String.IsNullOrEmpty(r.Name))
																											{
																													if (tagFalg == R.MyInternationalizationString.Lights)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightRGB || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightDALI));
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.ElectricalControl)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.LightSwitchSocket || obj.Type == DeviceType.LightEnergySwitch));
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.AC)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.HVAC || obj.Type == DeviceType.ACInfrared || obj.Type == DeviceType.ACPanel));
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.ElectricalControl)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => obj.Type == DeviceType.LightSwitchSocket);
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.Fan)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => obj.Type == DeviceType.FanModule);
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.FreshAir)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.FreshAir || obj.Type == DeviceType.FreshAirThirdParty));
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.Curtain)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => obj.Type == DeviceType.CurtainModel || obj.Type == DeviceType.CurtainRoller || obj.Type == DeviceType.CurtainTrietex);
																															Count += devices.Count;
																													}
																													else if (tagFalg == R.MyInternationalizationString.FoolHeat)
																													{
																															List<Common> devices = r.DeviceList.FindAll(obj => obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat);
																															Count += devices.Count;
																													}
																											}
																									}
																									(flChild.GetChildren(k) as Button).Text = Count.ToString();
																									(flChild.GetChildren(k) as Button).IsSelected = false;
																							}
																							catch
																							{
                                  }

																					}
																			}
																	}
															}
													}
											}
									}
							}
					}
			});
	}catch {
	}
}

     /// <summary>
     /// Offers to hide a category only when deviceCount is zero; any other count returns without
     /// showing anything. Confirming adds deviceType to HideDeviceTypes, saves the config and
     /// rebuilds with DeviceMode, whose filter then skips the type. Callers pass the count variable
     /// captured for their tile, so a tile whose count is still zero, or that always passes 0, can
     /// be hidden.
     /// </summary>
     private static void DelUserEquipmentView(int deviceCount, int deviceType)
     {
      if(deviceCount == 0)
				{
						Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip),
												Language.StringByID(R.MyInternationalizationString.DeleteDeviceCategories),
												Language.StringByID(R.MyInternationalizationString.Cancel),
												Language.StringByID(R.MyInternationalizationString.Confrim));
						alert.Show();
						alert.ResultEventHandler += (sender2, e2) =>
								{
										// Only a true result from the alert hides the type; any
										// other result leaves the config and the screen unchanged.
										if (e2)
										{
												UserConfig.Instance.HideDeviceTypes.Add(deviceType);
												UserConfig.Instance.SaveUserConfig();
												// The rebuild reads the updated HideDeviceTypes, so
												// the tile disappears and the remaining tiles close
												// up in the grid.
												UserDeviceView.DeviceMode();
										}
								};
						}
     }

				/// <summary>
				/// Configures one tile by comparing equipmentType with the localized name of each
				/// known category in turn. The first match wins, and a name matching no branch
				/// leaves the tile with no icon, no handlers and a badge of "0". Most branches
				/// follow one pattern: set the images, compute a count, attach the same open-page
				/// handler to the icon and the whole tile, and add long-press handlers that call
				/// DelUserEquipmentView. Those handlers capture the count variable, not its value,
				/// so a long press sees whatever the background count has stored by then.
				/// </summary>
				private static void SetEquipmentTypes(string equipmentType, Button btnEquipment, FrameLayout fl, Button btnOpenNumber, FrameLayout equipmentLayout)
				{
						if (equipmentType == Language.StringByID(R.MyInternationalizationString.Lights))
						{
								btnEquipment.UnSelectedImagePath = "Item/Light.png";
								btnEquipment.SelectedImagePath = "Item/LightSelected.png";
                // eCount is the total number of lights and brighingCount the number that are on.
                // Both are filled by the task below; eCount is also read later by the long-press
                // handlers.
                int eCount = 0;
                int brighingCount = 0;
                Task.Run(() =>
                        {
                                try
                                {
                                        // The loop runs in a try that swallows any error,
                                        // including a failed cast of a device to its light class.
                                        // Counts gathered before the error are still posted.
                                        foreach (Room r in Room.Lists)
                                        {
                                                if (!String.IsNullOrEmpty(r.Name))
                                                {
                                                        List<Common> devices = r.DeviceList.FindAll(obj =>
                                                                (obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightRGB || obj.Type == DeviceType.LightMixSwitch || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightDALI));
                                                        eCount += devices.Count;
                                                        // Each kind has its own on rule. LightDimming,
                                                        // LightMixDimming and LightDALI are on at any
                                                        // brightness above 0. LightSwitch and LightMixSwitch
                                                        // are on only at exactly 100. LightRGB, read through
                                                        // LightLogic, is on above 0.
                                                        foreach (var obj in r.DeviceList) {
                                                                if (obj.Type == DeviceType.LightDimming || obj.Type == DeviceType.LightMixDimming || obj.Type == DeviceType.LightDALI) {
                                                                        if (((LightDimming)obj).CurrentBrightness > 0) {
                                                                                brighingCount++;
                                                                        }
                                                                } else if (obj.Type == DeviceType.LightSwitch || obj.Type == DeviceType.LightMixSwitch) { 
                                                                        if (((LightSwitch)obj).CurrentBrightness == 100) {
                                                                                brighingCount++;
                                                                        }
                                                                } else if (obj.Type == DeviceType.LightRGB) { 
                                                                        if (((LightLogic)obj).CurrentBrightness > 0) {
                                                                                brighingCount++;
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                }
                                catch (Exception) { }
                                finally
                                {
                                  // The total is logged whether or not the loop failed.
                                  Utlis.WriteLine("eCount:" + eCount);
                                }
                                Application.RunOnMainThread(() =>
                                        {
                                        // If any light is on, the badge shows the on count,
                                        // selected; otherwise it shows the total. For example, six
                                        // lights with two on show "2" selected, and six with none
                                        // on show "6". eCount is overwritten here, so a later long
                                        // press offers hiding only when there are no lights at
                                        // all.
                                        if (brighingCount > 0) {
                                                eCount = brighingCount;
                                                  btnOpenNumber.IsSelected = true;
                                        }
                                                btnOpenNumber.Text = eCount.ToString();
                                        });
                        });
								// A tap adds a new UserDeviceToLight page to DevicePageView, fills
								// it with every room's lights and moves to page index 1. This
								// branch also turns off DevicePageView scrolling.
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToLight userLight = new UserDeviceToLight();
										UserMiddle.DevicePageView.AddChidren(userLight);
										userLight.showAllRoomLights();
										UserMiddle.DevicePageView.PageIndex = 1;
										UserMiddle.DevicePageView.ScrollEnabled = false;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToLight userLight = new UserDeviceToLight();
										UserMiddle.DevicePageView.AddChidren(userLight);
										userLight.showAllRoomLights();
										UserMiddle.DevicePageView.PageIndex = 1;
										UserMiddle.DevicePageView.ScrollEnabled = false;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.Lights);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Lights);
                };
                equipmentLayout.BackgroundImagePath = "Item/LightBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.AC))
						{
								btnEquipment.UnSelectedImagePath = "AC/AC.png";
								btnEquipment.SelectedImagePath = "AC/ACSelected.png";
                // eCount includes LongXiAC units, but only HVAC, ACInfrared and ACPanel units are
                // checked for Power == 1 when counting the ones that are on.
                int eCount = 0;
                int acOponeCount = 0;
                Task.Run(() => {
                 foreach (Room r in Room.Lists)
										{
												if (!String.IsNullOrEmpty(r.Name))
												{
                         List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.HVAC || obj.Type == DeviceType.ACInfrared || obj.Type == DeviceType.ACPanel || obj.Type == DeviceType.LongXiAC));
														eCount += devices.Count;
                            foreach (var obj in r.DeviceList) {
                              if (obj.Type == DeviceType.HVAC || obj.Type == DeviceType.ACInfrared || obj.Type == DeviceType.ACPanel) {
                                    if (((AC)obj).Power == 1) {
                                    acOponeCount++;    
                                  }
                              }
                            }
										}
								}
                // Same display rule as the lights: the on count, selected, if any unit is on,
                // otherwise the total. The overwrite also changes what the long-press handlers
                // pass.
                Application.RunOnMainThread(() =>
                        {
                                if (acOponeCount > 0) {
                                        eCount = acOponeCount;
                                          btnOpenNumber.IsSelected = true;
                                }
                                btnOpenNumber.Text = eCount.ToString();
                        });
                });
                
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToAC userAc = new UserDeviceToAC();
										UserMiddle.DevicePageView.AddChidren(userAc);
										userAc.showAllRoomAC();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToAC userAc = new UserDeviceToAC();
										UserMiddle.DevicePageView.AddChidren(userAc);
										userAc.showAllRoomAC();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.AC);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.AC);
            };
                equipmentLayout.BackgroundImagePath = "AC/ACBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.TV))
						{
								btnEquipment.UnSelectedImagePath = "Item/TV.png";
								btnEquipment.SelectedImagePath = "Item/TVSelected.png";
                 // Counts only InfraredMode devices and has no on state, so this badge always
                 // shows the total and is never selected.
                 int eCount = 0;
                Task.Run(() => {
                 foreach (Room r in Room.Lists) {
                        if (!String.IsNullOrEmpty(r.Name)) {
                                List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.InfraredMode));
                                eCount += devices.Count;
                        }
                }
                                Application.RunOnMainThread(() =>
                        {
                                btnOpenNumber.Text = eCount.ToString();
                        });
                });
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToTV userTV = new UserDeviceToTV();
										UserMiddle.DevicePageView.AddChidren(userTV);
										userTV.ShowAllRoomTV();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToTV userTV = new UserDeviceToTV();
										UserMiddle.DevicePageView.AddChidren(userTV);
										userTV.ShowAllRoomTV();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.TV);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.TV);
                };
                equipmentLayout.BackgroundImagePath = "Item/TVBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.UniversalDevice))
						{
								btnEquipment.UnSelectedImagePath = "UniversalDevice/UniversalDevice.png";
								btnEquipment.SelectedImagePath = "UniversalDevice/UniversalDevice.png";
          
								// Both images point to the same file, and the badge shows only the
								// total number of UniversalDevice entries, never selected.
								int eCount = 0;
								Task.Run(() =>
								{
										foreach (Room r in Room.Lists)
										{
												if (!String.IsNullOrEmpty(r.Name))
												{
														List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.UniversalDevice));
														eCount += devices.Count;
												}
										}
										Application.RunOnMainThread(() =>
										{
												btnOpenNumber.Text = eCount.ToString();
										});
								});
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToUniversalDevice userUniversalDevice = new UserDeviceToUniversalDevice();
										UserMiddle.DevicePageView.AddChidren(userUniversalDevice);
										userUniversalDevice.ShowUniversalDevice();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToUniversalDevice userUniversalDevice = new UserDeviceToUniversalDevice();
										UserMiddle.DevicePageView.AddChidren(userUniversalDevice);
										userUniversalDevice.ShowUniversalDevice();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.UniversalDevice);
								};
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.UniversalDevice);
								};
								equipmentLayout.BackgroundImagePath = "UniversalDevice/UniversalDeviceBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Curtain))
						{
								btnEquipment.UnSelectedImagePath = "Curtain/Curtain.png";
								int eCount = 0;
								// A positive CurtainCount, stored earlier by
								// UpdataDeviceCountNumber, is shown as a selected badge without
								// recounting. On this path eCount is never filled in, so the
								// long-press handlers below receive 0.
								if (CurtainCount > 0)
								{
										btnOpenNumber.Text = CurtainCount.ToString();
										btnOpenNumber.IsSelected = true;
								}
								else
								{
									// Otherwise, CurtainModel, CurtainRoller and CurtainTrietex
									// devices in named rooms are counted on a dedicated thread,
									// and the total is shown unselected. IsBackground lets the
									// process exit without waiting for this thread.
									Thread thCurtain = new Thread(() =>
									{
											foreach (Room r in Room.Lists)
											{
													if (!String.IsNullOrEmpty(r.Name))
													{
															List<Common> devices = r.DeviceList.FindAll(obj =>
													obj.Type == DeviceType.CurtainModel || obj.Type == DeviceType.CurtainRoller || obj.Type == DeviceType.CurtainTrietex);
															eCount += devices.Count;
													}
											}
											Application.RunOnMainThread(() =>
											{
													btnOpenNumber.Text = eCount.ToString();
											});
									});
									thCurtain.IsBackground = true;
									thCurtain.Start();
								}
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToCurtains cuto = new UserDeviceToCurtains();
										UserMiddle.DevicePageView.AddChidren(cuto);
										cuto.showAllRoomCurtain();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToCurtains cuto = new UserDeviceToCurtains();
										UserMiddle.DevicePageView.AddChidren(cuto);
										cuto.showAllRoomCurtain();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除

								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Curtain);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Curtain);								
                };
                equipmentLayout.BackgroundImagePath = "Curtain/CurtainBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Scenes))
						{
								// No selected image is set here. The count is the same LoopCount
								// sum as in CheckAndSetScenesCount: room scenes first, then the
								// global list. The badge is never selected by this branch.
								btnEquipment.UnSelectedImagePath = "Scene/Scene.png";

                int eCount = 0;
								Task.Run(() =>
								{
				
												foreach (Room r in Room.Lists)
												{
														if (!String.IsNullOrEmpty(r.Name) && r != null)
														{
																foreach(string scenePath in r.SceneFilePathList) {
																		Scene sc = Scene.GetSceneByFilePath(scenePath);
																		if (sc != null)
																		{
																				eCount += sc.LoopCount;
																		}
																}
         
														}
												}
												List<string> scList;
												// If the global scene file gives null, only the room
												// total is shown.
												if ((scList = JsonConvert.DeserializeObject<List<string>>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(Scene.GlobalSceneFilePath)))) != null)
												{
														foreach (string scenePath in scList)
														{
																Scene sc = Scene.GetSceneByFilePath(scenePath);

																if (sc != null)
																{
																		eCount += sc.LoopCount;
																}
														}
												}
										
										
										Application.RunOnMainThread(() =>
										{
												btnOpenNumber.Text = eCount.ToString();
										});
								});
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToScene cuto = new UserDeviceToScene();
										UserMiddle.DevicePageView.AddChidren(cuto);
										cuto.ShowAllScene();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToScene cuto = new UserDeviceToScene();
										UserMiddle.DevicePageView.AddChidren(cuto);
										cuto.ShowAllScene();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								equipmentLayout.BackgroundImagePath = "Item/SceneBackground.png";
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.Scenes);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Scenes);
                };
            }
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Music) || equipmentType == Language.StringByID(R.MyInternationalizationString.Sonos))
						{
								btnEquipment.UnSelectedImagePath = "Item/Music.png";
								btnEquipment.SelectedImagePath = "Item/MusicSelected.png";
                int eCount = 0;
                int brighingCount = 0;
                // One branch serves two category names with the same images. Only the Music name
                // gets a device count and the playing highlight.
                if (equipmentType == Language.StringByID(R.MyInternationalizationString.Music))
                {
                        Task.Run(() =>
                                {
                                        foreach (Room r in Room.Lists)
                                        {
                                                if (!String.IsNullOrEmpty(r.Name))
                                                {
                                                        List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.MusicModel));
                                                        eCount += devices.Count;
                                                        // For MusicModel devices, playing is the on state: a
                                                        // unit counts when its PlayStatus is Status.Play.
                                                        brighingCount += devices.FindAll(obj => ((MusicModel)obj).PlayStatus == MusicModel.Status.Play).Count;
                                                }
                                        }
                                        // A31MusicModelList entries are added only when IsCanShow
                                        // is set, and one counts as playing when its
                                        // A31PlayStatus.status is "play".
                                        List<A31MusicModel> a31Music = A31MusicModel.A31MusicModelList.FindAll(obj => obj.IsCanShow);
                                        eCount += a31Music.Count;
                                        brighingCount += a31Music.FindAll(obj => obj.A31PlayStatus.status == "play").Count;

                                        Application.RunOnMainThread(() =>
                                        {
                                              // For example, three players with one playing show
                                              // "1" selected; with none playing the badge shows
                                              // "3". The long-press count follows this overwrite.
                                              if (brighingCount > 0) {
                                                      eCount = brighingCount;
                                                      btnOpenNumber.IsSelected = true;
                                              }
                                                btnOpenNumber.Text = eCount.ToString();
                                        });
                                });
                        btnEquipment.MouseUpEventHandler += (sender, e) =>
                                        {
                                                MyMusic musicPage = new MyMusic();
                                                UserMiddle.DevicePageView.AddChidren(musicPage);
                                                musicPage.Show(false);
                                                UserMiddle.DevicePageView.PageIndex = 1;
                                        };
                        fl.MouseUpEventHandler += (sender, e) =>
                                        {
                                                MyMusic musicPage = new MyMusic();
                                                UserMiddle.DevicePageView.AddChidren(musicPage);
                                                musicPage.Show(false);
                                                UserMiddle.DevicePageView.PageIndex = 1;
                                        };
                        btnEquipment.MouseLongEventHandler += (sender, e) =>
                        {
                                DelUserEquipmentView(eCount, R.MyInternationalizationString.Music);
                        };
                        fl.MouseLongEventHandler += (sender, e) =>
                                        {
                                                DelUserEquipmentView(eCount, R.MyInternationalizationString.Music);
                                        };
                
                }
                else {
                       // The other name gets no count, so its badge stays "0". Its long-press
                       // handlers always pass 0, so this tile can always be hidden.
                       btnEquipment.MouseUpEventHandler += (sender, e) =>
                        {
                                SonosMusicPage musicPage = new SonosMusicPage();
                                UserMiddle.DevicePageView.AddChidren(musicPage);
                                musicPage.Show();
                                UserMiddle.DevicePageView.PageIndex = 1;
                        };
                        fl.MouseUpEventHandler += (sender, e) =>
                        {
                                 SonosMusicPage musicPage = new SonosMusicPage();
                                UserMiddle.DevicePageView.AddChidren(musicPage);
                                musicPage.Show();
                                UserMiddle.DevicePageView.PageIndex = 1;
                        };
                        btnEquipment.MouseLongEventHandler += (sender, e) =>
                        {
                                DelUserEquipmentView(0, R.MyInternationalizationString.Sonos);
                        };
                        fl.MouseLongEventHandler += (sender, e) =>
                                        {
                                                DelUserEquipmentView(0, R.MyInternationalizationString.Sonos);
                                        };
                }
                equipmentLayout.BackgroundImagePath = "Item/MusicBackground.png";
            }
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Security))
						{
								// The count comes from file names, not devices. The task reads the
								// static allLocationFiles when it runs and counts five-part names
								// whose first part is "Equipment" and whose second is the
								// SecurityModule type name. Only the icon button opens the
								// security list; the tile itself gets a long-press handler but no
								// tap handler.
								btnEquipment.UnSelectedImagePath = "Item/Security.png";
								btnEquipment.SelectedImagePath = "Item/SecuritySelected.png";
								equipmentLayout.BackgroundImagePath = "Item/SecurityBackground.png";

								int eCount = 0;
								Task.Run(() =>
								{
										eCount = allLocationFiles.FindAll(obj => obj.Split('_').Length == 5 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.SecurityModule.ToString()).Count;

								Application.RunOnMainThread(() =>
								{
										btnOpenNumber.Text = eCount.ToString();
								});
								});

								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToSecurity SecurityList = new UserDeviceToSecurity();
										UserMiddle.DevicePageView.AddChidren(SecurityList);
										SecurityList.ShowSecurityView();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
                       btnEquipment.MouseLongEventHandler += (sender, e) =>
                        {
                                DelUserEquipmentView(eCount, R.MyInternationalizationString.Security);
                        };
								//长按删除
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Security);
            };
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.SuperWireless))
						{
								btnEquipment.UnSelectedImagePath = "Item/Security.png";
								btnEquipment.SelectedImagePath = "Item/SecuritySelected.png";
								equipmentLayout.BackgroundImagePath = "Item/SecurityBackground.png";

								int eCount = 0;
								Task.Run(() =>
								{
										// The count works the same way as Security but matches the
										// SuperWireless type name. As there, only the icon button
										// has a tap handler.
										eCount = allLocationFiles.FindAll(obj => obj.Split('_').Length == 5 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.SuperWireless.ToString()).Count;

										Application.RunOnMainThread(() =>
										{
												btnOpenNumber.Text = eCount.ToString();
										});
								});

								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
									// The gateway object from GateWay.gateWay() is stored as
									// GateWay.Instance before the page opens. The ScenePage goes
									// into MainPage.MainFrameLayout rather than DevicePageView.
									// ScenePage.SubnetID and DeviceID are copied from the gateway
									// only after Show returns.
									SuperGateWay.GateWay gateWay = SuperGateWay.GateWay.gateWay();
									SuperGateWay.GateWay.Instance = gateWay;
									SuperGateWay.ScenePage scene = new SuperGateWay.ScenePage();
									MainPage.MainFrameLayout.AddChidren(scene);

									scene.Show(gateWay);
									SuperGateWay.ScenePage.SubnetID = gateWay.SubnetID;
									SuperGateWay.ScenePage.DeviceID = gateWay.DeviceID;

								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.SuperWireless);
            };
								fl.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.SuperWireless);
								};
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Monitor))
						{
								btnEquipment.UnSelectedImagePath = "Item/Monitor.png";
								btnEquipment.SelectedImagePath = "Item/MonitorSelected.png";
								equipmentLayout.BackgroundImagePath = "Item/SecurityBackground.png";

								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										MonitorType monitorView = new MonitorType();
										UserMiddle.DevicePageView.AddChidren(monitorView);
										monitorView.ShowVideoMonitoring();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										MonitorType monitorView = new MonitorType();
										UserMiddle.DevicePageView.AddChidren(monitorView);
										monitorView.ShowVideoMonitoring();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								// The badge is the entry count of MonitorInfo.FilePathList, or "0"
								// when the list is null. It is set at once, is never selected, and
								// long presses pass 0, so this tile can always be hidden.
								btnOpenNumber.Text = MonitorInfo.FilePathList != null ? MonitorInfo.FilePathList.Count.ToString() : "0";
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(0, R.MyInternationalizationString.Monitor);
            };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(0, R.MyInternationalizationString.Monitor);
								};
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Projector))
						{
								// Only the two icons are set: there is no background, no count and
								// no handler, so the badge stays "0" and taps and long presses do
								// nothing.
								btnEquipment.UnSelectedImagePath = "Item/Projector.png";
								btnEquipment.SelectedImagePath = "Item/ProjectorSelected.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.FoolHeat))
						{
								btnEquipment.UnSelectedImagePath = "Item/FloorHeating.png";
								btnEquipment.SelectedImagePath = "Item/FloorHeatingSelected.png";
                // Counts FoolHeat, FoolHeatPanel and JMFoolHeat devices. A unit is on when its
                // Status, read through the FoolHeat class, is 1. For example, four units with one
                // at Status 1 show "1" selected.
                int eCount = 0;
                int fhOponeCount = 0; 
                Task.Run(() => {
                       foreach (Room r in Room.Lists)
                        {
                                if (!String.IsNullOrEmpty(r.Name))
                                {
                                        List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat));
                                        eCount += devices.Count;
                                        foreach (var obj in r.DeviceList) {
                                        if (obj.Type == DeviceType.FoolHeat || obj.Type == DeviceType.FoolHeatPanel || obj.Type == DeviceType.JMFoolHeat) {
                                                if (((FoolHeat)obj).Status == 1) {
                                                fhOponeCount++;
                                                }
                                        }
                                        }
                                }
                        }
                        Application.RunOnMainThread(() =>
                                        {
                                             if (fhOponeCount > 0) {
                                                     eCount = fhOponeCount;
                                                     btnOpenNumber.IsSelected = true;
                                             }
                                                btnOpenNumber.Text = eCount.ToString();
                                        });
                });
                
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToFH userFH = new UserDeviceToFH();
										UserMiddle.DevicePageView.AddChidren(userFH);
										userFH.showAllRoomFH();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToFH userFH = new UserDeviceToFH();
										UserMiddle.DevicePageView.AddChidren(userFH);
										userFH.showAllRoomFH();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.FoolHeat);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.FoolHeat);
                };
                equipmentLayout.BackgroundImagePath = "Item/FloorHeatingBackground.png";
						}
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.ElectricalControl))
						{
								btnEquipment.UnSelectedImagePath = "Light/Socket.png";
								btnEquipment.SelectedImagePath = "Light/SocketOn.png";
								equipmentLayout.BackgroundImagePath = "Light/SocketBackground.png";
								// LightEnergySwitch and LightSwitchSocket devices are both read
								// through the LightSwitch class. As with switch lights, a unit is
								// on only when CurrentBrightness is exactly 100.
								int eCount = 0;
                int brighingCount = 0;
                Task.Run(() => {
                 foreach (Room r in Room.Lists)
										{
												if (!String.IsNullOrEmpty(r.Name))
												{
														List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.LightEnergySwitch || obj.Type == DeviceType.LightSwitchSocket));
                                eCount += devices.Count;
                                brighingCount += devices.FindAll(obj => (((LightSwitch)obj).CurrentBrightness == 100)).Count;
												}
										}
                                Application.RunOnMainThread(() =>
                                        {
                                                      if (brighingCount > 0) {
                                                              eCount = brighingCount;
                                                              btnOpenNumber.IsSelected = true;
                                                      }
                                                btnOpenNumber.Text = eCount.ToString();
                                        });
                });
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToSocket userSocket = new UserDeviceToSocket();
										UserMiddle.DevicePageView.AddChidren(userSocket);
										userSocket.ShowAllRoomLights();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToSocket userSocket = new UserDeviceToSocket();
										UserMiddle.DevicePageView.AddChidren(userSocket);
										userSocket.ShowAllRoomLights();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.ElectricalControl);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.ElectricalControl);
                };
            }
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Fan))
						{
								btnEquipment.UnSelectedImagePath = "Fan/Fan.png";
								btnEquipment.SelectedImagePath = "Fan/FanOn.png";
								equipmentLayout.BackgroundImagePath = "Fan/FanBackground.png";
                // A FanModule counts as on when its Switch is above 0. Taps open UserDeviceToFan
                // through its ShowAllRoomCurtain method.
                int eCount = 0;
                int brighingCount = 0;
                Task.Run(() => {
                       foreach (Room r in Room.Lists) {
                    if (!String.IsNullOrEmpty(r.Name)) {
                            List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.FanModule));
                            brighingCount += devices.FindAll(obj => ((FanModule)obj).Switch > 0).Count;
                            eCount += devices.Count;
                    }
                }
                                Application.RunOnMainThread(() =>
                        {
                                if (brighingCount > 0) {
                                        eCount = brighingCount;
                                        btnOpenNumber.IsSelected = true;
                                }
                                btnOpenNumber.Text = eCount.ToString();
                        });
                });
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToFan userFan = new UserDeviceToFan();
										UserMiddle.DevicePageView.AddChidren(userFan);
										userFan.ShowAllRoomCurtain();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserDeviceToFan userFan = new UserDeviceToFan();
										UserMiddle.DevicePageView.AddChidren(userFan);
										userFan.ShowAllRoomCurtain();
										UserMiddle.DevicePageView.PageIndex = 1;
								};
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.Fan);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Fan);
                };
            }else if (equipmentType == Language.StringByID(R.MyInternationalizationString.DoorLock))
            {
                btnEquipment.UnSelectedImagePath = "DoorLockPic/doorLockHomePage.png";
                btnEquipment.SelectedImagePath = "DoorLockPic/doorLockHomePage.png";
                equipmentLayout.BackgroundImagePath = "DoorLockPic/door_lock_background.png";
                    // The list is built immediately from allLocationFiles. A name counts when it
                    // starts with "Equipment_", splits into exactly five parts and has one of the
                    // three door-lock DeviceType names as its second part.
                    List<string> doorLockList = allLocationFiles.FindAll(obj =>
                    {
                        string[] strArr = obj.Split('_');
                        if (obj.StartsWith("Equipment_") && strArr.Length == 5)
                        {
                            if (strArr[1] == Shared.DeviceType.DoorLock.ToString()
                                || strArr[1] == Shared.DeviceType.DoorLockRelay.ToString()
                                                     || strArr[1] == Shared.DeviceType.DoorLockYale.ToString())
                            {
                                return true;
                            }
                        }
                        return false;
                    });

                // One handler serves both the icon and the tile. With exactly one lock that is a
                // relay type, the file is decoded, deserialized as LightDoorLock and opened
                // directly in DoorLockRelayPage. Every other case, including zero locks or one
                // non-relay lock, opens the list page with all matching names.
                EventHandler<MouseEventArgs> doorlockHandler = (sender, e) =>
                        {
                                if (doorLockList.Count == 1) {
                                        if (doorLockList[0].Split('_')[1] == DeviceType.DoorLockRelay.ToString()) {
                                                LightDoorLock mAllDoorLock = JsonConvert.DeserializeObject<LightDoorLock>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(doorLockList[0])));
                                                DoorLockRelayPage doorLockRelayPage = new DoorLockRelayPage(mAllDoorLock);
                            UserMiddle.DevicePageView.AddChidren(doorLockRelayPage);
                                                doorLockRelayPage.showmLightDoorLocksRoom();
                            // The relay page is shown by jumping to the last page index, whereas
                            // the list page uses index 1.
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                                        } else { 
                                                UserDeviceToDoorLock userDoorLock = new UserDeviceToDoorLock();
                            UserMiddle.DevicePageView.AddChidren(userDoorLock);
                            userDoorLock.ShowAllRoomDoorLock(doorLockList);
                            UserMiddle.DevicePageView.PageIndex = 1;
                                        }
                                } else { 
                                UserDeviceToDoorLock userDoorLock = new UserDeviceToDoorLock();
                            UserMiddle.DevicePageView.AddChidren(userDoorLock);
                            userDoorLock.ShowAllRoomDoorLock(doorLockList);
                            UserMiddle.DevicePageView.PageIndex = 1;
                                } 
                        };
                // The badge is the number of matching names and is never selected. The list is
                // fixed at build time, so long presses offer hiding only when no lock file
                // matched.
                btnOpenNumber.Text = doorLockList.Count.ToString();
                btnEquipment.MouseUpEventHandler += doorlockHandler;
                fl.MouseUpEventHandler += doorlockHandler;
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(doorLockList.Count, R.MyInternationalizationString.DoorLock);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(doorLockList.Count, R.MyInternationalizationString.DoorLock);
                };
						}else if(equipmentType == Language.StringByID(R.MyInternationalizationString.Environmental))
            {
                btnEquipment.SelectedImagePath = "Sensor/Sensor.png";
                btnEquipment.UnSelectedImagePath = "Sensor/Sensor.png";
                equipmentLayout.BackgroundImagePath = "Sensor/SensorBackground.png";
                int eCount = 0;
                foreach (Room r in Room.Lists)
                {
                    if (!String.IsNullOrEmpty(r.Name))
                    {
                        // Devices are counted immediately while the tile is built. The predicate
                        // also assigns its result to each device's isMixBox. After this loop,
                        // every device in a named room has isMixBox true when it is one of the
                        // five sensor types and false otherwise.
                        List<Common> devices = r.DeviceList.FindAll(common => (common.isMixBox = (common.Type == DeviceType.SensorTemperature ||
                                common.Type == DeviceType.SensorHumidity || common.Type == DeviceType.SensorTVOC ||
                                common.Type == DeviceType.SensorPM25 || common.Type == DeviceType.SensorCO2)));
                        eCount += devices.Count;
                    }
                }
                btnOpenNumber.Text = eCount.ToString();
                btnEquipment.MouseUpEventHandler += (sender, e) =>
                {
                    UserDeviceToSensor userSensor = new UserDeviceToSensor();
                    UserMiddle.DevicePageView.AddChidren(userSensor);
                    userSensor.ShowAllSensor();
                    UserMiddle.DevicePageView.PageIndex = 1;
                };
                fl.MouseUpEventHandler += (sender, e) =>
                {
                    UserDeviceToSensor userSensor = new UserDeviceToSensor();
                    UserMiddle.DevicePageView.AddChidren(userSensor);
                    userSensor.ShowAllSensor();
                    UserMiddle.DevicePageView.PageIndex = 1;
                };
								//长按删除
								btnEquipment.MouseLongEventHandler += (sender, e) =>
								{
										DelUserEquipmentView(eCount, R.MyInternationalizationString.Environmental);
                };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.Environmental);
                };
            }
            else if (equipmentType == Language.StringByID(R.MyInternationalizationString.VideoIntercom))
            {
                btnEquipment.SelectedImagePath = "VideoIntercom/VideoIntercom.png";
                btnEquipment.UnSelectedImagePath = "VideoIntercom/VideoIntercom.png";
                equipmentLayout.BackgroundImagePath = "VideoIntercom/VideoIntercomBackground.png";
                // The badge is always "0" and the long-press handler below does nothing, so this
                // tile cannot be hidden by a long press.
                int VideoCount = 0;
                btnOpenNumber.Text = VideoCount.ToString();
                btnEquipment.MouseLongEventHandler += (sender, e) =>
                {

                };
                // A tap first calls ReadWriteContact on the current activity cast to BaseActivity.
                // Only when its callback reports true is Video.ShowVideo called and "showvideo"
                // logged.
                btnEquipment.MouseUpEventHandler += (sender, e) =>
                {
                    (Application.Activity as BaseActivity).ReadWriteContact((b) =>
                      {
                              if (b)
                              {
                                      com.calrabex.@global.Video.ShowVideo();
                                      Utlis.WriteLine("showvideo");
                              }
                      });
                };
                fl.MouseUpEventHandler += (sender, e) =>
                {
                    (Application.Activity as BaseActivity).ReadWriteContact((b) =>
                    {
                            if (b)
                            {
                                    com.calrabex.@global.Video.ShowVideo();
                                    Utlis.WriteLine("showvideo");
                            }
                    });
                };
            }
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.FreshAir))
						{
								btnEquipment.SelectedImagePath = "FreshAir/FreshAir.png";
								btnEquipment.UnSelectedImagePath = "FreshAir/FreshAir.png";
								equipmentLayout.BackgroundImagePath = "FreshAir/FreshAirBackground.png";
								// FreshAir and FreshAirThirdParty devices are each read through
								// their own class, and a unit is on when SwitchStatus is 1. For
								// example, two of each kind with one on overall show "1" selected.
								int eCount = 0;
                int brighingCount = 0;
                Task.Run(() =>
                {
                        foreach (Room r in Room.Lists)
                        {
                                if (!String.IsNullOrEmpty(r.Name))
                                {
                                        List<Common> devices = r.DeviceList.FindAll(obj => (obj.Type == DeviceType.FreshAir));
                                        eCount += devices.Count;
                                        brighingCount += devices.FindAll(obj => (((FreshAir)obj).SwitchStatus == 1)).Count;

                                        List<Common> FreshAirThirdPartyDevice = r.DeviceList.FindAll(obj => obj.Type == DeviceType.FreshAirThirdParty);

                                        eCount += FreshAirThirdPartyDevice.Count;
                                        brighingCount += FreshAirThirdPartyDevice.FindAll(obj => (((FreshAirThirdParty)obj).SwitchStatus == 1)).Count;
                                }
                        }
                        Application.RunOnMainThread(() =>
                        {
                                if (brighingCount > 0) {
                                        eCount = brighingCount;
                                        btnOpenNumber.IsSelected = true;
                                }
                                btnOpenNumber.Text = eCount.ToString();
                        });
                });
								btnEquipment.MouseUpEventHandler += (sender, e) =>
								{
										UserFresAirList frsAirlist = new UserFresAirList();

										UserMiddle.DevicePageView.AddChidren(frsAirlist);

										frsAirlist.ShowAllRoomFreshAir();

										UserMiddle.DevicePageView.PageIndex = 1;
								};
								fl.MouseUpEventHandler += (sender, e) =>
								{
										UserFresAirList frsAirlist = new UserFresAirList();

										UserMiddle.DevicePageView.AddChidren(frsAirlist);

										frsAirlist.ShowAllRoomFreshAir();

										UserMiddle.DevicePageView.PageIndex = 1;
								};
          //长按删除
          btnEquipment.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.FreshAir);
            };
								fl.MouseLongEventHandler += (sender, e) =>
							{
									DelUserEquipmentView(eCount, R.MyInternationalizationString.FreshAir);
            };
            }
            else if (equipmentType == Language.StringByID(R.MyInternationalizationString.granite))
            {
                btnEquipment.UnSelectedImagePath = "Item/PanelIcon.png";
                btnEquipment.SelectedImagePath = "Item/PanelIcon.png";
                equipmentLayout.BackgroundImagePath = "Item/PanelBackground.png";
                // No count is computed for this tile, so eCount stays 0, the badge stays "0" and a
                // long press always offers to hide it.
                int eCount = 0;
                btnEquipment.MouseUpEventHandler += (sender, e) =>
                 {
                     SmartHome.UI.SimpleControl.Phone.PanelListPage panelListPage = new SmartHome.UI.SimpleControl.Phone.PanelListPage();
                     UserMiddle.DevicePageView.AddChidren(panelListPage);
                     panelListPage.Show();
                     UserMiddle.DevicePageView.PageIndex = 1;
                 };
                fl.MouseUpEventHandler += (sender, e) =>
                 {
                     SmartHome.UI.SimpleControl.Phone.PanelListPage panelListPage = new SmartHome.UI.SimpleControl.Phone.PanelListPage();
                     UserMiddle.DevicePageView.AddChidren(panelListPage);
                     panelListPage.Show();
                     UserMiddle.DevicePageView.PageIndex = 1;
                 };
                //长按删除
                btnEquipment.MouseLongEventHandler += (sender, e) =>
				{
						DelUserEquipmentView(eCount, R.MyInternationalizationString.granite);
                };
                fl.MouseLongEventHandler += (sender, e) =>
			{
					DelUserEquipmentView(eCount, R.MyInternationalizationString.granite);
                };
            }  
            else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Thermostat))
						{
                btnEquipment.UnSelectedImagePath = "CapillaryAC/CapillaryACIcon.png";
                btnEquipment.SelectedImagePath = "CapillaryAC/CapillaryACIcon.png";
                equipmentLayout.BackgroundImagePath = "CapillaryAC/CapillaryACBackground.png";
                int eCount = 0;
                // eCount counts five-part Equipment_Thermostat names and decides whether taps do
                // anything. The badge instead reflects the four-part names collected into
                // hostSavePaths.
                eCount = allLocationFiles.FindAll(obj => obj.Split('_').Length == 5 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.Thermostat.ToString()).Count;
                List<string> hostSavePaths = allLocationFiles.FindAll(obj => obj.Split('_').Length == 4 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.Thermostat.ToString());
                // DeviceMode builds this tile only when the same list holds at least one four-part
                // name, so in practice the badge reads "1".
                btnOpenNumber.Text = hostSavePaths.Count>0? "1" : "0";
                // With no five-part names, no tap handler is attached and taps do nothing. Long
                // presses are attached either way and, with eCount at 0, offer to hide the tile.
                if(eCount > 0)
                {
                    btnEquipment.MouseUpEventHandler += (sender, e) =>
                    {
                        ThermostatHostPage thermostatHost = new ThermostatHostPage();
                        UserMiddle.DevicePageView.AddChidren(thermostatHost);
                        // The page receives the four-part names in hostSavePaths, not the
                        // five-part ones counted in eCount.
                        thermostatHost.ShowPage(hostSavePaths);
                        UserMiddle.DevicePageView.PageIndex = 1;
                    };
                    fl.MouseUpEventHandler += (sender, e) =>
                    {
                        ThermostatHostPage thermostatHost = new ThermostatHostPage();
                        UserMiddle.DevicePageView.AddChidren(thermostatHost);
                        thermostatHost.ShowPage(hostSavePaths);
                        UserMiddle.DevicePageView.PageIndex = 1;
                    };
                }
                //长按删除
                btnEquipment.MouseLongEventHandler += (sender, e) =>
                {
                    DelUserEquipmentView(eCount, R.MyInternationalizationString.Thermostat);
                };
                fl.MouseLongEventHandler += (sender, e) =>
            {
                DelUserEquipmentView(eCount, R.MyInternationalizationString.Thermostat);
                };
            }
            else if (equipmentType == Language.StringByID(R.MyInternationalizationString.ACZalnetor))
            {
                btnEquipment.UnSelectedImagePath = "ACZalnetor/AClogo.png";
                btnEquipment.SelectedImagePath = "ACZalnetor/AClogo.png";
                equipmentLayout.BackgroundImagePath = "ACZalnetor/ACBg.png";
                // Count is 1 when ReadACZalnetor_Host returns a host, and 0 otherwise.
                var a31 = Room.ReadACZalnetor_Host();
                int Count = 0;
                if (a31 != null)
                {
                    Count = 1;
                }
                else
                {
                    Count = 0;
                }
                btnOpenNumber.Text = Count.ToString();

                EventHandler<MouseEventArgs> A32Handler = (sender, e) =>
                              {
                                      if (Count > 0)
                                      {

                                              // The tap also requires Room.ACZalnetorHost to be
                                              // set, so Count > 0 alone does not open the page.
                                              if (Room.ACZalnetorHost == null)
                                              {
                                                      return;
                                              }
                                              ACZalnetorHomePage acZalnetorHomePage = new ACZalnetorHomePage(Room.ACZalnetorHost);
                        UserMiddle.DevicePageView.AddChidren(acZalnetorHomePage);
                        acZalnetorHomePage.ShowView();
                        // The new page is the last child, so it is shown by jumping to the last
                        // index rather than to index 1.
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }                                  
                              };
                btnEquipment.MouseUpEventHandler += A32Handler;
                fl.MouseUpEventHandler += A32Handler;
                //长按删除
                btnEquipment.MouseLongEventHandler += (sender, e) => { DelUserEquipmentView(Count, R.MyInternationalizationString.ACZalnetor); };
                // Long presses pass Count, fixed when the tile was built, so hiding is offered
                // only when no host was returned then.
                fl.MouseLongEventHandler += (sender, e) => { DelUserEquipmentView(Count, R.MyInternationalizationString.ACZalnetor); };
            }
						else if (equipmentType == Language.StringByID(R.MyInternationalizationString.Sensor))
            {
                btnEquipment.SelectedImagePath = "Sensor/SensorNew.png";
                btnEquipment.UnSelectedImagePath = "Sensor/SensorNew.png";
                equipmentLayout.BackgroundImagePath = "Sensor/SensorNewBackground.png";
                // Counts SensorMobileDetection devices in named rooms immediately. The badge is
                // never selected, and a tap opens the matching sensor list page at index 1.
                int eCount = 0;
                foreach (Room r in Room.Lists)
                {
                    if (!String.IsNullOrEmpty(r.Name))
                    {
                        List<Common> devices = r.DeviceList.FindAll(common =>(common.Type == DeviceType.SensorMobileDetection));
                        eCount += devices.Count;
                    }
                }
                btnOpenNumber.Text = eCount.ToString();
                btnEquipment.MouseUpEventHandler += (sender, e) =>
                {
                    UserDeviceToValsanixSensor userSensor = new UserDeviceToValsanixSensor();
                    UserMiddle.DevicePageView.AddChidren(userSensor);
                    userSensor.ShowAllSensor();
                    UserMiddle.DevicePageView.PageIndex = 1;
                };
                fl.MouseUpEventHandler += (sender, e) =>
                {
                    UserDeviceToValsanixSensor userSensor = new UserDeviceToValsanixSensor();
                    UserMiddle.DevicePageView.AddChidren(userSensor);
                    userSensor.ShowAllSensor();
                    UserMiddle.DevicePageView.PageIndex = 1;
                };
                //长按删除
                btnEquipment.MouseLongEventHandler += (sender, e) =>
                        {
                                DelUserEquipmentView(eCount, R.MyInternationalizationString.Sensor);
                        };
                fl.MouseLongEventHandler += (sender, e) =>
            {
                DelUserEquipmentView(eCount, R.MyInternationalizationString.Sensor);
                };
            }
				}
		}
}
