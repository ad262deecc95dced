/*
 * Shows a list of devices or scenes held on a remote server for the current gateway, with tabs to
 * switch between them, swipe-to-delete rows and a "+" button that opens a setting page whose save
 * callback syncs local choices back to the server. ShowPage builds the view and then calls
 * GetServerList, which picks a server to form mUrlHead, resolves MacMark through GetMacMark when
 * it is empty, and then loads the active tab. Shared state (IsDeviceList, the two cached lists,
 * mUrlHead and MacMark) is read and written by both UI handlers and Task threads, and every view
 * change is posted back through Application.RunOnMainThread. Each request method serializes an
 * object with Json.NET, posts it under mUrlHead and counts a case-insensitive "SUCCESS" state code
 * as success. GetAllSceneDeviceObjList converts a local scene into the command records sent when a
 * scene is added or edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
	/// <summary>
	/// Page hosted inside a PageLayout; the back button steps that layout's PageIndex, so it
	/// expects a PageLayout parent.
	/// </summary>
	public class AlexaDeviceListPage : FrameLayout
	{
		/// <summary>
		/// Servers that ShowServerListDialog turns into one row each, showing the domain or IP.
		/// </summary>
		List<EmqServerInfoRes> mEmqServerList;
		/// <summary>
		/// Server picked by GetServerList: the entry flagged IsCurrentSelect, or else the first
		/// entry. Its EmqDomainOrIp becomes mUrlHead.
		/// </summary>
		EmqServerInfoRes selectEmqServerInfo;
		/// <summary>
		/// Cached server-side device records for the device tab. ReadDeviceList results replace it,
		/// row deletion removes entries, and the save action edits Remark in place and diffs
		/// against it.
		/// </summary>
		List<UpdateDeviceObj> alexaDeviceLista = new List<UpdateDeviceObj> ();

		/// <summary>
		/// Cached server-side scene records for the scene tab. GetServerList and GetMacMark preload
		/// it so the first switch to the scene tab can redraw without a request.
		/// </summary>
		List<SceneListRes> alexaSceneList = new List<SceneListRes> ();

		/// <summary>
		/// True while the device tab is active. It decides which list GetDeviceOrSceneList loads,
		/// which setting page opens and which branch the save action runs. Background tasks read it
		/// at the moment they run.
		/// </summary>
		bool IsDeviceList = true;
		VerticalScrolViewLayout bodyView;
		string mUrlHead;
		/// <summary>
		/// Gateway mark sent as MAC with device and scene requests. It starts from UserConfig and
		/// is filled by GetMacMark when empty.
		/// </summary>
		string MacMark;
		public AlexaDeviceListPage ()
		{
			BackgroundColor = SkinStyle.Current.MainColor;
			// A stored mark lets GetServerList skip the gateway lookup in GetMacMark.
			MacMark = UserConfig.Instance.MacMark;
		}

		/// <summary>
		/// Builds the title bar, the two-tab strip and the scroll body, then starts loading.
		/// bodyView is created after the tab handlers that use it, which is fine because those
		/// handlers only run on later taps. GetServerList is called last so bodyView exists before
		/// any background result is drawn into it.
		/// </summary>
		public void ShowPage ()
		{
			FrameLayout titleView = new FrameLayout () { Y = Application.GetRealHeight (36), Height = Application.GetRealHeight (90) };
			AddChidren (titleView);
			Button titleText = new Button () { TextAlignment = TextAlignment.Center, TextID = MyInternationalizationString.VoiceDevice, TextSize = 19, TextColor = SkinStyle.Current.TextColor1 };
			titleView.AddChidren (titleText);
			Button btnSetting = new Button () {
				Width = Application.GetRealWidth (55),
				Height = Application.GetRealHeight (55),
				UnSelectedImagePath = "Item/+.png",
				SelectedImagePath= "Item/+.png",
				X = Application.GetRealWidth (560),
				Y = Application.GetRealHeight (17)
			};
			titleView.AddChidren (btnSetting);

			Button btnBack = new Button () {
				Height = Application.GetRealHeight (90),
				Width= Application.GetRealWidth (85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath="Item/BackSelected.png"
			};
			titleView.AddChidren (btnBack);
			// Goes back one page by decrementing the parent PageLayout's index. If the parent is
			// not a PageLayout, the `as` cast yields null and the handler throws.
			btnBack.MouseUpEventHandler += (sender, e) => {
				PageLayout pageLayout = this.Parent as PageLayout;
				pageLayout.PageIndex-=1;
			};

			FrameLayout typeView = new FrameLayout () { Height = Application.GetRealHeight (110), BackgroundColor = SkinStyle.Current.TitileView, Y = titleView.Bottom };
			AddChidren (typeView);
			Button btnDevice = new Button () { Width = Application.GetRealWidth (320), TextSize = 16, TextID = MyInternationalizationString.Device, TextColor = SkinStyle.Current.SelectedColor };
			typeView.AddChidren (btnDevice);
			Button btnScene= new Button () { Width = Application.GetRealWidth (320), X = btnDevice.Right, TextSize = 16, TextID = MyInternationalizationString.scene, TextColor = SkinStyle.Current.TextColor1 };
			// One-pixel divider placed at the right edge of the device tab.
			typeView.AddChidren (new Button () {Width=1,BackgroundColor=SkinStyle.Current.White20Transparent,X = btnDevice.Right });
			// Device tab handler. The colors always update, but a reload happens only when
			// switching from the scene tab, so repeated taps do nothing. A non-empty cache is
			// redrawn without a request; an empty or null cache triggers GetDeviceOrSceneList.
			btnDevice.MouseUpEventHandler += (sender, e) => {
				btnDevice.TextColor = SkinStyle.Current.SelectedColor;
				btnScene.TextColor = SkinStyle.Current.TextColor1;
				if (!this.IsDeviceList) {
					IsDeviceList = true;
					if (alexaDeviceLista != null && alexaDeviceLista.Count > 0) {
						InitDevcieRow (alexaDeviceLista, bodyView);
					}else{
						GetDeviceOrSceneList ();
					}
				}
			};
			typeView.AddChidren (btnScene);

			// Scene tab handler, the mirror of the device tab: it acts only when leaving the
			// device tab and prefers the cached alexaSceneList over a new request.
			btnScene.MouseUpEventHandler += (sender, e) => {
				btnDevice.TextColor = SkinStyle.Current.TextColor1;
				btnScene.TextColor = SkinStyle.Current.SelectedColor;
				if (this.IsDeviceList) {
					IsDeviceList = false;
					if (alexaSceneList != null && alexaSceneList.Count > 0) {
						InitSceneRow (alexaSceneList, bodyView);
					}else{
						GetDeviceOrSceneList ();
					}
				}
			};
			// Shared body that InitDevcieRow, InitSceneRow and GetDeviceOrSceneList clear and
			// refill.
			bodyView = new VerticalScrolViewLayout () { Y = typeView.Bottom, Height = Application.GetRealHeight (930), BackgroundColor = SkinStyle.Current.ViewColor };
			AddChidren (bodyView);
			btnSetting.MouseUpEventHandler += (sender, e) => {
				OpenAlexaSettingPage ();
			};

			// Starts the server lookup. The loading indicator it shows stays up until a later step
			// hides it.
			GetServerList ();
		}

		#region 网络请求
		/// <summary>
		/// Blocking request for the device records registered under this user and MacMark. It must
		/// run off the main thread. A non-SUCCESS state returns an empty list, so callers can test
		/// Count.
		/// </summary>
		public List<UpdateDeviceObj> ReadDeviceList ()
		{
			List<UpdateDeviceObj> result = new List<UpdateDeviceObj> ();
			var getDeviceListObj=new GetDeviceListObj(){UserID=MainPage.LoginUser.ID.ToString(),MAC=MacMark };

			var json = JsonConvert.SerializeObject (getDeviceListObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.GetDeviceList, json,mUrlHead);
			// ToUpper makes the check case-insensitive, so "success" and "Success" both pass.
			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				result = JsonConvert.DeserializeObject<List<UpdateDeviceObj>> (responsePack.ResponseData.ToString ());
			}
			return result;
		} 

		/// <summary>
		/// Sends every given local device in one batched add request and returns true only on
		/// SUCCESS. Each record carries the device's Name as Remark and its subnet, device and loop
		/// IDs.
		/// </summary>
		public bool AddDeviceList(List<Common> deviceList)
		{
			List<AlexaAddDeviceObj> addObjList = new List<AlexaAddDeviceObj>();
			foreach(var device in deviceList)
			{
				var addObj = new AlexaAddDeviceObj()
				{
					UserID = MainPage.LoginUser.ID.ToString(),
					MAC = MacMark,
					Remark = device.Name,
                    DeviceID = device.DeviceID,
                    SubnetID = device.SubnetID,
                    LoopID = device.LoopID,
                    DeviceType = device.Type.ToString()
				};

				// Renames some local type names to the server's names: CurtainModel becomes
				// CurtainModule; LightEnergySwitch, LightSwitchSocket and LightEnergySocket become
				// LightSwitch; ACInfrared becomes HVAC. Every other type is sent under its own
				// name. OpenAlexaSettingPage maps server names back to local ones before building
				// file names.
				if (device.Type.ToString() == "CurtainModel")
				{
					addObj.DeviceType = "CurtainModule";
				}
				else if (device.Type.ToString() == "LightEnergySwitch" || device.Type.ToString() == "LightSwitchSocket" || device.Type.ToString() == "LightEnergySocket")
				{
					addObj.DeviceType = "LightSwitch";
				}
				else if (device.Type.ToString() == "ACInfrared")
				{
					addObj.DeviceType = "HVAC";
				}

                addObjList.Add(addObj);
			}
			var json = JsonConvert.SerializeObject (addObjList);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.AddDevice, json,mUrlHead);
			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			} 
		} 

		/// <summary>
		/// Sends the whole record, including its current Remark, as the edit body and returns true
		/// only on SUCCESS.
		/// </summary>
		public bool EditDevice (UpdateDeviceObj mUpdateDeviceObj)
		{
			var json = JsonConvert.SerializeObject (mUpdateDeviceObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.EditDevice, json,mUrlHead);
			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			} 
		} 

		/// <summary>
		/// Deletes several server records in one request by their Ids. The body carries the user ID
		/// but no MAC.
		/// </summary>
		public bool DelDevice (List<string> commonIdList)
		{
			var json = JsonConvert.SerializeObject (new DeleteDeviceObj{ UserID=MainPage.LoginUser.ID.ToString(), Ids=commonIdList });

            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.DeleteDevice, json,mUrlHead);

			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			} 
		} 

		/// <summary>
		/// Blocking scene-list counterpart of ReadDeviceList. It returns an empty list when the
		/// state code is not SUCCESS.
		/// </summary>
		public List<SceneListRes> ReadSceneList ()
		{
			List<SceneListRes> result = new List<SceneListRes> ();
			var GetSceneListObj=new GetSceneListObj(){UserID=MainPage.LoginUser.ID.ToString(),MAC=MacMark };
			var json = JsonConvert.SerializeObject (GetSceneListObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.GetSceneList, json,mUrlHead);

			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				result = JsonConvert.DeserializeObject<List<SceneListRes>> (responsePack.ResponseData.ToString ());
			}
			return result;
		} 

		/// <summary>
		/// Posts a prepared scene, including its DeviceObjList, and returns true only on SUCCESS.
		/// </summary>
		public bool AddScene (AddSceneObj mAddSceneObj)
		{
			var json = JsonConvert.SerializeObject (mAddSceneObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.AddScene, json,mUrlHead);

			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			} 
		} 

		/// <summary>
		/// Posts a scene edit (new name plus rebuilt command list) and returns true only on
		/// SUCCESS.
		/// </summary>
		public bool EditScene (EditSceneObj mEditSceneObj)
		{
			var json = JsonConvert.SerializeObject (mEditSceneObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.EditScene, json,mUrlHead);

			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			} 
		} 

		/// <summary>
		/// Deletes one scene by Id for the logged-in user and returns true only on SUCCESS.
		/// </summary>
		public bool DelScene (string sceneId)
		{
			
			var json = JsonConvert.SerializeObject (new DeleteSceneObj{ UserID=MainPage.LoginUser.ID.ToString(), Id=sceneId });
            ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.DeleteScene, json,mUrlHead);

			if (responsePack.StateCode.ToUpper () == "SUCCESS") {
				return true;
			} else {
				return false;
			}
		} 

		#endregion

		/// <summary>
		/// Redraws the body as one swipe row per device record, labelled with its Remark and with a
		/// Delete view on the right. Confirming a delete runs DelDevice on a Task. On success the
		/// row leaves the view and the record leaves `list`; on failure an alert is shown. Callers
		/// in this class pass alexaDeviceLista itself, so the cache stays in step with what is
		/// shown.
		/// </summary>
		public void InitDevcieRow (List<UpdateDeviceObj> list, VerticalScrolViewLayout bodyView)
		{
            
			// Clears first so each call replaces the rows instead of appending a second copy.
			bodyView.RemoveAll ();
			foreach (var device in list) {
				var rowView = new RowLayout () { Height = Application.GetRealHeight (110) };
				bodyView.AddChidren (rowView);
                var contentView = new Button()
                {
                    X = Application.GetRealWidth (60),
					Width = Application.GetRealWidth (580),
                    Text =device.Remark,
                    TextAlignment=TextAlignment.Left,
                    TextColor=SkinStyle.Current.TextColor1
                };
				rowView.AddChidren (contentView);

				var rightView = new Button (){
					TextID=MyInternationalizationString.Delete,
					BackgroundColor=SkinStyle.Current.DelColor
				};
				rowView.AddRightView (rightView);
				// Each lambda captures its own device and rowView from this iteration, so a tap
				// deletes only that row's record.
				rightView.MouseUpEventHandler += (sender, e) => {
					var alert = new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.TipDeleteEquipmentMessage), Language.StringByID (MyInternationalizationString.Cancel), Language.StringByID (MyInternationalizationString.Confrim));
					alert.Show ();
					alert.ResultEventHandler += (sender1, e1) => {
						if (e1) {
							// DelDevice blocks on the network, so it runs on a worker thread and
							// posts the loading indicator back to the main thread.
							Task.Run (() => {
								Application.RunOnMainThread(() => {
									MainPage.Loading.Start(Language.StringByID (MyInternationalizationString.load));
								});
								try {
									List<string> tempList = new List<string> ();
									// The server's record Id, not the local device IDs, identifies
									// what to delete.
									tempList.Add (device.Id);
									var result = DelDevice (tempList);
									Application.RunOnMainThread (() => {
										if (result) {
											rowView.RemoveFromParent ();
											// Removing the record from the cached list keeps a
											// later tab switch from redrawing the deleted row.
											list.Remove (device);
										} else {
											new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.DeleteFailed), Language.StringByID (MyInternationalizationString.Close)).Show ();
										}
									});
								} catch {
								}finally{
									// Runs whether DelDevice succeeded, failed or threw, so the
									// loading indicator is always hidden.
									Application.RunOnMainThread (() => {
										MainPage.Loading.Hide();
									});
								}
							});
						}
					};
				};
			}
		}

		/// <summary>
		/// Scene version of InitDevcieRow: one row per scene labelled with SceneMark. A confirmed
		/// delete calls DelScene with the scene's Id and, on success, removes both the row and the
		/// list entry.
		/// </summary>
		public void InitSceneRow (List<SceneListRes> list, VerticalScrolViewLayout bodyView)
		{
			bodyView.RemoveAll ();
			foreach (var scene in list) {
				var rowView = new RowLayout (){ Height = Application.GetRealHeight (110) };
				bodyView.AddChidren (rowView);
				var contentView = new Button () { X = Application.GetRealWidth (60), Width = Application.GetRealWidth (580), Text = scene.SceneMark,TextAlignment=TextAlignment.Left,TextColor=SkinStyle.Current.TextColor1 };
				rowView.AddChidren (contentView);
				contentView.MouseUpEventHandler += (sender, e) => { 	};
				var rightView = new Button (){
					TextID=MyInternationalizationString.Delete,
					BackgroundColor=SkinStyle.Current.DelColor
				};
				rowView.AddRightView (rightView);
				rightView.MouseUpEventHandler += (sender, e) => {
					var alert = new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.SureDelete), Language.StringByID (MyInternationalizationString.Cancel), Language.StringByID (MyInternationalizationString.Confrim));
					alert.Show ();
					alert.ResultEventHandler += (sender1, e1) => {
						if (e1) {
							Task.Run (() => {
								Application.RunOnMainThread(() => {
									MainPage.Loading.Start(Language.StringByID (MyInternationalizationString.load));
								});
								try {
									var result = DelScene (scene.Id);
									Application.RunOnMainThread (() => {
										if (result) {
											rowView.RemoveFromParent ();
											// Keeps alexaSceneList consistent with the view when
											// `list` is that cache.
											list.Remove (scene);
										} else {
											new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.DeleteFailed), Language.StringByID (MyInternationalizationString.Close)).Show ();
										}
									});
								} catch {
								}finally{
									Application.RunOnMainThread (() => {
										MainPage.Loading.Hide();
									});
								}
							});
						}
					};
				};
			}
		}

		/// <summary>
		/// Shows the loading indicator on the calling thread, then fetches every region's server
		/// with the login token on a Task, using the default base URL because mUrlHead is not known
		/// yet. Failure paths show an alert and hide loading. On success it derives mUrlHead and
		/// either resolves MacMark or starts loading the list.
		/// </summary>
		void GetServerList ()
		{
			MainPage.Loading.Start(Language.StringByID (MyInternationalizationString.load));
			Task.Run (() => {
				var json = JsonConvert.SerializeObject (new BaseRequestObj () { LoginAccessToken = MainPage.LoginUser.LoginTokenString });
                ResponsePackNew responsePack = MainPage.RequestHttpsNew (API.GetAllRegionEmqServerList, json);
				if (responsePack.StateCode.ToUpper () == "SUCCESS") {
					List<EmqServerInfoRes> emqServerList = JsonConvert.DeserializeObject<List<EmqServerInfoRes>> (responsePack.ResponseData.ToString ());
					// A null or empty server list means no URL can be formed, so the load stops
					// here.
					if (emqServerList == null || emqServerList.Count <= 0) {
						ShowGetServerErrorFail ();
						return;
					}
					selectEmqServerInfo = emqServerList.Find (obj => {
						return obj.IsCurrentSelect;
					});
					// Falls back to the first entry when no server is flagged as selected. The
					// list is known to be non-empty here, so the later null check always passes.
					if (selectEmqServerInfo == null) {
						selectEmqServerInfo = emqServerList [0];
					}
					if (selectEmqServerInfo != null) {
						mUrlHead = "http://" + selectEmqServerInfo.EmqDomainOrIp;
						if (string.IsNullOrEmpty (MacMark)) {
							// Without a mark, the list requests would have no MAC, so GetMacMark
							// resolves it first and continues the load itself.
							GetMacMark ();
						} else {
							Application.RunOnMainThread (() => {
								// Posted to the main thread because GetDeviceOrSceneList clears
								// bodyView through another post. Its finally block hides the
								// loading indicator started above.
								GetDeviceOrSceneList ();
							});
							// Runs on this worker thread at the same time as the posted list load,
							// preloading the scene cache so the scene tab can draw without a
							// request.
							alexaSceneList = ReadSceneList ();
						}
					}
				} else {
					Application.RunOnMainThread (() => {
						new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.FailureToServer), Language.StringByID (MyInternationalizationString.Close)).Show ();
						MainPage.Loading.Hide();
					});
				}
			});
		}

		/// <summary>
		/// Shows the "unable to get server address" alert and hides loading. Because it marshals to
		/// the main thread, it can be called from either thread.
		/// </summary>
		void ShowGetServerErrorFail ()
		{
			Application.RunOnMainThread (() => {
				new Alert (Language.StringByID (MyInternationalizationString.Tip), Language.StringByID (MyInternationalizationString.UnableToGetServerAddress), Language.StringByID (MyInternationalizationString.Close)).Show ();
				MainPage.Loading.Hide();
			});
		}

		/// <summary>
		/// Reloads the active tab from the server. With no mUrlHead it only shows the server alert.
		/// Otherwise it clears the body and shows loading on the main thread, reads the list for
		/// the tab active at that moment on a Task, and redraws only when the result is non-empty.
		/// An empty result therefore leaves a blank body.
		/// </summary>
		void GetDeviceOrSceneList ()
		{
			if (string.IsNullOrEmpty (mUrlHead)) {
				ShowGetServerErrorFail ();
				return;
			}
			Task.Run (() => {
				Application.RunOnMainThread(() => {
					bodyView.RemoveAll ();
					MainPage.Loading.Start(Language.StringByID (MyInternationalizationString.load));
				});
				try {
					if (IsDeviceList) {

						// The cache is replaced before drawing, so later deletions and the save
						// action work on the fresh records.
						alexaDeviceLista = ReadDeviceList ();
						if (alexaDeviceLista.Count > 0) {
							Application.RunOnMainThread (() => {
								InitDevcieRow (alexaDeviceLista, bodyView);
							});
						}
					} else {
						alexaSceneList = ReadSceneList ();
						if (alexaSceneList.Count > 0) {
							Application.RunOnMainThread (() => {
								InitSceneRow (alexaSceneList, bodyView);
							});
						}
					}
				} catch (Exception ex) {
					// Exceptions are only logged; the finally still hides the loading indicator.
					Utlis.WriteLine (ex.Message);
				}finally{
					Application.RunOnMainThread (() => {
						MainPage.Loading.Hide();
					});
				}
			});
		}

		/// <summary>
		/// Builds a centered dialog: a 90-high title, a 530-high scrolling list with one row per
		/// server (a round status dot and the domain or IP), and a 110-high cancel bar that closes
		/// the dialog.
		/// </summary>
		void ShowServerListDialog ()
		{
			Dialog dialogServerListList = new Dialog ();
			FrameLayout serverListListView = new FrameLayout () {
				Width = Application.GetRealWidth (500),
				Height = Application.GetRealHeight (720),
				Gravity = Gravity.Center,
				Radius = 5,
				BorderColor = SkinStyle.Current.Transparent,
				BorderWidth = 0,
				BackgroundColor = SkinStyle.Current.DialogColor,
			};
			dialogServerListList.AddChidren (serverListListView);

			Button btnServerTitle = new Button () {
				Height = Application.GetRealHeight (90),
				BackgroundColor = SkinStyle.Current.DialogTitle,
				TextID = MyInternationalizationString.SelectServer,
				TextColor = SkinStyle.Current.DialogTextColor,
				TextAlignment = TextAlignment.Center
			};
			serverListListView.AddChidren (btnServerTitle);
			VerticalScrolViewLayout serverListBodyView = new VerticalScrolViewLayout () { Y = btnServerTitle.Bottom, Height = Application.GetRealHeight (530) };
			serverListListView.AddChidren (serverListBodyView);

			// Rows come from mEmqServerList, which must be set before this is called.
			foreach (var serverInfo in mEmqServerList) {
				var rowView = new RowLayout (){ Height = Application.GetRealHeight (110) };
				serverListBodyView.AddChidren (rowView);
				var statusView = new Button () {
					X = Application.GetMinRealAverage (30),
					Width = Application.GetMinRealAverage (10), Height = Application.GetMinRealAverage (10),
					Radius = (uint)Application.GetMinRealAverage (5),
					BackgroundColor = SkinStyle.Current.ButtonColor,
					BorderColor = SkinStyle.Current.Transparent,
					BorderWidth = 0,
					Gravity = Gravity.CenterVertical, 
				};
				rowView.AddChidren (statusView);

				var serverInfoNameView = new Button () { X = statusView.Right + Application.GetRealWidth (20),Width = Application.GetRealWidth (350), TextColor = SkinStyle.Current.TextColor, TextAlignment = TextAlignment.Left, Text = serverInfo.EmqDomainOrIp };
				rowView.AddChidren (serverInfoNameView);

				EventHandler<MouseEventArgs> ClickAction = (sender2, e2) => {
				};
				rowView.MouseUpEventHandler += ClickAction;
				serverInfoNameView.MouseUpEventHandler += ClickAction;
			}
			var close_view = new FrameLayout () {
				Y = serverListBodyView.Bottom,
				Height = Application.GetRealHeight (110),
				BackgroundColor = SkinStyle.Current.White20Transparent,
			};
			serverListListView.AddChidren (close_view);
			Button btnCancel = new Button () {
				BackgroundColor = SkinStyle.Current.DialogTitle,
				TextID = MyInternationalizationString.Cancel,
				TextAlignment = TextAlignment.Center
			};
			close_view.AddChidren (btnCancel);
			btnCancel.MouseUpEventHandler += (sender, e) => {
				dialogServerListList.Close ();
			};
			dialogServerListList.Show ();
		}
		/// <summary>
		/// Opens the device or scene setting page for the active tab. It refuses without a server
		/// URL or MacMark. It passes a reload callback and a save callback, then builds the page's
		/// preselected entries from the cached server lists on a Task.
		/// </summary>
		void OpenAlexaSettingPage ()
		{
			if (string.IsNullOrEmpty (mUrlHead)) {
				ShowGetServerErrorFail ();
				return;
			}
			if (string.IsNullOrEmpty (MacMark)) {
				// The alert text is a fixed literal rather than a localized string.
				new Alert (Language.StringByID (MyInternationalizationString.Tip), "No Mac", Language.StringByID (MyInternationalizationString.Close)).Show ();
				return;
			}
			// Reload callback handed to the setting page; it refreshes whichever tab is active
			// when invoked.
			Action action = () => {
				GetDeviceOrSceneList();
			};
			// Save callback. It receives the chosen scene paths and device paths and syncs the
			// server toward them on a Task with its own loading indicator. The device branch adds
			// new devices, renames changed ones, deletes ones no longer chosen, then rereads and
			// redraws. The scene branch adds and renames only, then rereads and redraws.
			Action<List<string>,List<string>> saveAction=(roomSceneFilePathList,roomDeviceFilePathList)=>{
				Task.Factory.StartNew(() => {
					try
					{
						Application.RunOnMainThread (() => {
							MainPage.Loading.Start (Language.StringByID (MyInternationalizationString.load));
						});
						if (IsDeviceList) {
							List<Common> deviceList = new List<Common> ();
							foreach (var filePathItem in roomDeviceFilePathList) {
								// Each chosen device file is read as UTF-8 JSON into a Common. A
								// null result is skipped; a read or parse exception ends the whole
								// save through the outer catch.
								Common temCommon = JsonConvert.DeserializeObject<Common> (CommonPage.MyEncodingUTF8.GetString (FileUtils.ReadFile (filePathItem)));
								if (temCommon != null) {
									var singleModel = alexaDeviceLista.Find (obj => {
										// A local device matches a server record when subnet,
										// device and loop IDs and the type string all agree.
										return obj.SubnetID == temCommon.SubnetID && obj.DeviceID == temCommon.DeviceID && obj.LoopID == temCommon.LoopID
										&& obj.DeviceType == temCommon.Type.ToString();
									});
									// Unmatched devices are collected for one batched
									// AddDeviceList call; a matched device whose Name differs from
									// the server Remark gets the new Remark and an EditDevice
									// call.
									if (singleModel == null) {
										deviceList.Add (temCommon);
									} else {
										if (singleModel.Remark != temCommon.Name) {
											singleModel.Remark = temCommon.Name;
											EditDevice (singleModel);
										}
									}
								}
							}
							if (deviceList.Count > 0) {
								AddDeviceList (deviceList);
							}
							List<string> deleteDeviceList = new List<string> ();
							foreach (var deviceItem in alexaDeviceLista) {
								// Rebuilds each server record's local file name with the loop ID
								// padded to two digits. For example, type LightSwitch, subnet 1,
								// device 2 and loop 3 give "Equipment_LightSwitch_1_2_03", while
								// loop 12 stays "12". A record whose name is missing from the
								// chosen paths is queued for deletion.
								var mapFileName = "Equipment_" + deviceItem.DeviceType + "_" + deviceItem.SubnetID + "_" + deviceItem.DeviceID + "_" + (deviceItem.LoopID.ToString ().Length < 2 ? "0" + deviceItem.LoopID : deviceItem.LoopID.ToString ());
								if (!roomDeviceFilePathList.Contains (mapFileName)) {
									deleteDeviceList.Add (deviceItem.Id);
								}
							}
							if (deleteDeviceList.Count > 0) {
								Utlis.WriteLine ("delDevice 总数： " + deleteDeviceList.Count);
								// All unchosen records are removed in a single DelDevice request.
								DelDevice (deleteDeviceList);
							}
							// Rereads after the adds, edits and deletes so the cache holds the
							// server's current records, including Ids for newly added devices.
							alexaDeviceLista = ReadDeviceList ();
							Application.RunOnMainThread (() => {
								InitDevcieRow (alexaDeviceLista, bodyView);
							});
						} else {
							foreach (var filePathItem in roomSceneFilePathList) {
								// Scenes are loaded from their file paths; a path that yields null
								// is skipped.
								var fsceneItem = Scene.GetSceneByFilePath (filePathItem);
								if (fsceneItem != null) {
									var singleModel = alexaSceneList.Find (obj => {
										return obj.Id == fsceneItem.SceneID;
									});
									if (singleModel == null) {

										// A scene whose Id is not on the server is added only if
										// no server scene already uses the same name, so
										// same-named scenes are not duplicated.
										var addObj = alexaSceneList.Find (obj => {
											return obj.SceneMark == fsceneItem.Name;
										});
										if (addObj == null) {
											var mAddSceneObj=new AddSceneObj()
											{
												MAC = MacMark, 
												UserID = MainPage.LoginUser.ID.ToString(),
												SceneMark = fsceneItem.Name,
                                                Id = fsceneItem.SceneID,
											};
											// The command list is built from the local scene's
											// devices or bus entries before the add request.
											mAddSceneObj.DeviceObjList = GetAllSceneDeviceObjList (fsceneItem);
											AddScene (mAddSceneObj);
										}
									} else {
										// An existing scene is edited only when its name changed;
										// the edit keeps the server record's Id and UserID and
										// resends a rebuilt command list.
										if (singleModel.SceneMark != fsceneItem.Name) {

											var mEditSceneObj=new EditSceneObj()
											{
												MAC=MacMark,
												UserID=singleModel.UserID,
												SceneMark = fsceneItem.Name,
												Id=singleModel.Id,
											};
											mEditSceneObj.DeviceObjList = GetAllSceneDeviceObjList (fsceneItem);
											EditScene (mEditSceneObj);
										}
									}
								}
							}
							// Reread and redraw, so the view reflects what the server accepted.
							alexaSceneList = ReadSceneList ();
							Application.RunOnMainThread (() => {
								InitSceneRow (alexaSceneList, bodyView);
							});
						}
					}
					catch(Exception ex)
					{
						Utlis.WriteLine (ex.Message);
					}
					finally{
						Application.RunOnMainThread (() => {
							MainPage.Loading.Hide();
						});
					}
				});
			};
			// Prepares the setting page off the main thread, showing loading while the Room is
			// filled with entries derived from the cached server lists.
			Task.Factory.StartNew (() => {
				try
				{
					Application.RunOnMainThread (() => {
						MainPage.Loading.Start (Language.StringByID (MyInternationalizationString.load));
					});
					// Temporary Room that carries the current server entries into the setting page
					// as its preselected paths.
					Room tempRoom=new Room();
					if(IsDeviceList)
					{
						foreach (var deviceItem in alexaDeviceLista) {
							var deviceType = deviceItem.DeviceType;
							// Maps server type names back to local file-name types: CurtainModule
							// becomes CurtainModel; LightEnergySwitch, LightEnergySocket and
							// LightSwitchSocket become LightSwitch; LightLogic becomes LightRGB;
							// ACInfrared becomes HVAC. For example, a server CurtainModule with
							// subnet 1, device 9 and loop 5 becomes
							// "Equipment_CurtainModel_1_9_05".
							if (deviceType == "CurtainModule") {
								deviceType = "CurtainModel";
							} else if (deviceType == "LightEnergySwitch") {
								deviceType = "LightSwitch";
							} else if (deviceType == "LightEnergySocket") {
								deviceType = "LightSwitch";
							} else if (deviceType == "LightSwitchSocket") {
								deviceType = "LightSwitch";
							} else if (deviceType == "LightLogic") {
								deviceType = "LightRGB";
							} else if (deviceType == "ACInfrared") {
								deviceType = "HVAC";
							}
							var fileName = "Equipment_" + deviceType + "_" + deviceItem.SubnetID + "_" + deviceItem.DeviceID + "_" + (deviceItem.LoopID.ToString ().Length < 2 ? "0" + deviceItem.LoopID : deviceItem.LoopID.ToString ());
							tempRoom.DeviceFilePathList.Add (fileName);
						}
					} 
					else
					{
						foreach (var sceneItem in alexaSceneList) {
							// Scene entries use the server scene Id as their path value.
							tempRoom.SceneFilePathList.Add (sceneItem.Id);
						}
					}
					// Pages are created on the main thread. Show runs before ShowPage, which
					// receives the reload and save callbacks.
					Application.RunOnMainThread (() => {
						if(IsDeviceList)
						{
							AlexaSettingPage page = new AlexaSettingPage (tempRoom);
							page.Show ();
							page.ShowPage (action, saveAction);
						}else{
							AlexaSettingScenePage page = new AlexaSettingScenePage (tempRoom);
							page.Show ();
							page.ShowPage (action,saveAction);
						}
					});
				}
                catch (Exception ex)
				{
					Utlis.WriteLine (ex.Message);
				}
                finally{
					Application.RunOnMainThread (() => {
						MainPage.Loading.Hide();
					});
				}
			});

		}

		/// <summary>
		/// Converts a local scene into device command records. For a non-bus scene, each device
		/// file is read once as Common to learn its Type and again as the concrete type, giving one
		/// or more records per supported type; unsupported types add nothing. For a bus scene, each
		/// global entry's obj1 selects the command and obj2 to obj5 become the four detail bytes.
		/// One try wraps everything, so a failure stops the walk and returns the records built so
		/// far.
		/// </summary>
		List<DeviceSceneObj> GetAllSceneDeviceObjList(Scene tempScene)
		{
			List<DeviceSceneObj> result = new List<DeviceSceneObj> ();
			try {
				if (!tempScene.busScene) {
					foreach (var filePath in tempScene.DeviceFilePathList) {
						Common comJson = JsonConvert.DeserializeObject<Common> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
						// A null comJson throws here, which ends the whole conversion through the
						// outer catch.
						if (comJson.Type == DeviceType.FanModule) {
							FanModule fanmodel = JsonConvert.DeserializeObject<FanModule> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (fanmodel != null) {
                                // Fan record: loop and wind speed.
                                result.Add(new DeviceSceneObj ()
                                {
                                    Command = (int)Command.SetSingleLight,
                                    SubnetID = fanmodel.SubnetID,
                                    DeviceID =fanmodel.DeviceID,
                                    DetailBytes = new byte[] {
                                        fanmodel.LoopID,
                                        fanmodel.WindSpeed
                                    }
                                });
							}
						} else if (comJson.Type == DeviceType.LightDimming) {
							LightDimming item = JsonConvert.DeserializeObject<LightDimming> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
                                // Dimmer record: loop, brightness, then the delay time as high and
                                // low bytes.
                                result.Add(new DeviceSceneObj ()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = new byte[] {
										item.LoopID,
										item.CurrentBrightness,
										item.DelayTimeHeight,
										item.DelayTimeLow
									}
								});
							}
						} else if (comJson.Type == DeviceType.LightDALI) {
							LightDALI item = JsonConvert.DeserializeObject<LightDALI> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
                                result.Add(new DeviceSceneObj ()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = new byte[] {
										item.LoopID,
										item.CurrentBrightness,
										item.DelayTimeHeight,
										item.DelayTimeLow
									}
								});
                                // DALI lights also get a second color-temperature record carrying
                                // the high and low tone bytes, so each DALI device yields two
                                // entries.
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.control_lamp_color_Temperature,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = new byte[] {
										item.LoopID,
										item.CurTones_High,
										item.CurTones_Low
									}
								});
							}
						} else if (comJson.Type == DeviceType.LightMixDimming) {
							LightMixDimming item = JsonConvert.DeserializeObject<LightMixDimming> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Mix dimmers address the physical loop (PhysicsLoopID) rather
								// than LoopID.
								var tempBytes = new byte[] {
									item.PhysicsLoopID,
									item.CurrentBrightness,
									item.DelayTimeHeight,
									item.DelayTimeLow
								};
                                result.Add(new DeviceSceneObj ()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}

						} else if (comJson.Type == DeviceType.LightEnergySwitch) {
							LightEnergySwitch item = JsonConvert.DeserializeObject<LightEnergySwitch> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								var tempBytes = new byte[] {
									item.LoopID,
									item.CurrentBrightness,
									item.DelayTimeHeight,
									item.DelayTimeLow
								};
                                result.Add(new DeviceSceneObj ()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.LightRGB) {
							LightLogic item = JsonConvert.DeserializeObject<LightLogic> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// RGB record, 11 bytes: loop, brightness, a constant 254, the
								// delay high and low bytes, a constant 3, the R, G and B values,
								// then two zero bytes.
								var tempBytes = new byte[] {
									item.LoopID,
									item.CurrentBrightness,
									254,
									item.DelayTimeHeigh,
									item.DelayTimeLow,
									3,
									item.RStatus,
									item.GStatus,
									item.BStatus,
									0,0
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetLogicLoopColor,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.LightSwitch || comJson.Type == DeviceType.LightSwitchSocket) {
							LightSwitch item = JsonConvert.DeserializeObject<LightSwitch> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								var tempBytes = new byte[] {
									item.LoopID,
									item.CurrentBrightness,
									item.DelayTimeHeight,
									item.DelayTimeLow
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});

							}
						} else if (comJson.Type == DeviceType.LightMixSwitch) {
							LightMixSwitch item = JsonConvert.DeserializeObject<LightMixSwitch> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								var tempBytes = new byte[] {
									item.PhysicsLoopID,
									item.CurrentBrightness,
									item.DelayTimeHeight,
									item.DelayTimeLow
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetSingleLight,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.CurtainModel) {
							CurtainModel item = JsonConvert.DeserializeObject<CurtainModel> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Curtain module record: loop and status, with the status cast to
								// a byte.
								var tempBytes = new byte[] {
									item.LoopID,
									(byte)item.Status
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.UpdataCurtainModelStutas, 
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.CurtainRoller) {
							CurtainRoller item = JsonConvert.DeserializeObject<CurtainRoller> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Roller and Trietex curtains send their progress loop and
								// progress value with the same command as curtain modules.
								var tempBytes = new byte[] {
									item.ProgressLoopID,
									item.CurtainProress
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.UpdataCurtainModelStutas,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.CurtainTrietex) {
							CurtainTrietex item = JsonConvert.DeserializeObject<CurtainTrietex> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								var tempBytes = new byte[] {
									item.ProgressLoopID,
									item.CurtainProress
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.UpdataCurtainModelStutas,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.HVAC || comJson.Type == DeviceType.ACInfrared) {
							// HVAC and infrared AC share a 13-byte record holding the full stored
							// state, from loop and temperatures to power, mode, fan speed and set
							// point.
							HVAC item = JsonConvert.DeserializeObject<HVAC> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								var tempBytes = new byte[] {
									item.LoopID,
									item.TemperatureMode,
									item.IndoorTemperature,
									item.CoolTemperature,
									item.HeatTemperature,
									item.AutoTemperature,
									item.ChuShiTemperature,
									item.RealModeAndFanSpeed,
									item.Power,
									item.SetMode,
									item.SetFanSpeed,
									item.SetTemperature,
									item.ShaoFanMode
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetACMode,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.ACPanel) {
							ACPanel item = JsonConvert.DeserializeObject<ACPanel> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Converts the panel's SetMode into the first record's leading
								// byte: 0, 1, 2, 3 and 4 give 4, 7, 2, 8 and 19, and any other
								// value keeps the default 4. For example, SetMode 3 gives [8,
								// SetTemperature, LoopID].
								byte tempModel = 4;
								switch (item.SetMode) {
								case 0:
									tempModel = 4;
									break;
								case 1:
									tempModel = 7;
									break;
								case 2:
									tempModel = 2;
									break;
								case 3:
									tempModel = 8;
									break;
								case 4:
									tempModel = 19;
									break;
								}
								{
									var tempBytes = new byte[] {
										tempModel,
										item.SetTemperature,
										item.LoopID
									};
                                    result.Add(new DeviceSceneObj()
									{
                                        Command = (int)Command.InstructionPanelKey, 
										SubnetID = item.SubnetID,
										DeviceID = item.DeviceID,
										DetailBytes = tempBytes
									});
								}
								{
									// Three more panel-key records follow, led by 6, 5 and 3 and
									// carrying the raw mode, fan speed and power, so each AC panel
									// yields four records.
									var tempBytes = new byte[] {
										6,
										item.SetMode,
										item.LoopID
									};
                                    result.Add(new DeviceSceneObj()
									{
                                        Command = (int)Command.InstructionPanelKey,
										SubnetID = item.SubnetID,
										DeviceID = item.DeviceID,
										DetailBytes = tempBytes
									});
								}
								{
									var tempBytes = new byte[] {
										5,
										item.SetFanSpeed,
										item.LoopID
									};
                                    result.Add(new DeviceSceneObj()
									{
                                        Command = (int)Command.InstructionPanelKey,
										SubnetID = item.SubnetID,
										DeviceID = item.DeviceID,
										DetailBytes = tempBytes
									});
								}
								{
									var tempBytes = new byte[] {
										3,
										item.Power,
										item.LoopID
									};
                                    result.Add(new DeviceSceneObj ()
									{
                                        Command = (int)Command.InstructionPanelKey,
										SubnetID = item.SubnetID,
										DeviceID = item.DeviceID,
										DetailBytes = tempBytes
									});
								}
							}
						} else if (comJson.Type == DeviceType.FoolHeat) {
							FoolHeat item = JsonConvert.DeserializeObject<FoolHeat> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Floor heat record: the second byte packs Status plus WorkingMode
								// times 16. For example, Status 1 and WorkingMode 2 give 1 + 32 =
								// 33.
								var tempBytes = new byte[] {
									item.LoopID,
									(byte)(item.Status + item.WorkingMode * 16),
									0,
									item.WorkingMode,
									item.NormalTemperature,
									item.DayTemperature,
									item.NightTemperature,
									item.AwayTemperature,
									0,0
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetFoolHeat,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.LogicModule) {
							LogicModule item = JsonConvert.DeserializeObject<LogicModule> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Logic module record: area and area scene IDs.
								var tempBytes = new byte[] {
									item.AreaID,
									item.AreaSceneID
								};
                                result.Add(new DeviceSceneObj()
								{
									Command = (int)Command.SetScene,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						} else if (comJson.Type == DeviceType.UniversalDevice) {
							UniversalDevice item = JsonConvert.DeserializeObject<UniversalDevice> (Encoding.UTF8.GetString (FileUtils.ReadFile (filePath)));
							if (item != null) {
								// Only the first two SendBytes are sent. Fewer than two bytes
								// throws, which ends the conversion through the outer catch.
								var tempBytes = new byte[] {
									item.SendBytes [0],
									item.SendBytes [1]
								};
                                result.Add(new DeviceSceneObj()
								{
                                    Command = (int)Command.SetCommonSwitch,
									SubnetID = item.SubnetID,
									DeviceID = item.DeviceID,
									DetailBytes = tempBytes
								});
							}
						}
					}
				} else {
					// Bus scenes store raw entries. Each supported obj1 value picks a command and
					// forwards obj2 to obj5 unchanged; other obj1 values are skipped.
					foreach (var tempCommonItem in tempScene.GlobalSceneDeviceList) {
						switch (tempCommonItem.obj1) {
						case 0x55:
							// Built through a List and then ToArray, yielding the same four-byte
							// layout as the other cases.
							var tempListCurtain = new List<byte> {
								tempCommonItem.obj2,
								tempCommonItem.obj3,
								tempCommonItem.obj4,
								tempCommonItem.obj5
							};
                            result.Add(new DeviceSceneObj()
							{
								Command = (int)Command.SetScene,
								SubnetID = tempCommonItem.SubnetID,
								DeviceID = tempCommonItem.DeviceID,
								DetailBytes = tempListCurtain.ToArray (),
							});
							break;
						case 0x56:
                            result.Add(new DeviceSceneObj()
							{
								Command = (int)Command.SetSeries,
								SubnetID = tempCommonItem.SubnetID,
								DeviceID = tempCommonItem.DeviceID,
								DetailBytes = new byte[] {
									tempCommonItem.obj2,
									tempCommonItem.obj3,
									tempCommonItem.obj4,
									tempCommonItem.obj5
								},
							});
							break;
                        case 0x58:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.SetCommonSwitch,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x59:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.SetSingleLight,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x5C:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.UpdataCurtainModelStutas,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x5E:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.GPRSControl,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x5F:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.InstructionPanelKey,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x64:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.SetScene,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x65:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.SetSingleLight,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x66:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.ReadArm,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        case 0x67:
                            result.Add(new DeviceSceneObj()
                            {
                                Command = (int)Command.MusicControl,
                                SubnetID = tempCommonItem.SubnetID,
                                DeviceID = tempCommonItem.DeviceID,
                                DetailBytes = new byte[] {
                                tempCommonItem.obj2,
                                tempCommonItem.obj3,
                                        tempCommonItem.obj4,
                                        tempCommonItem.obj5
                                },
                            });
                            break;
                        default:
                            break;
						}
					}   
				}

			} catch {
			}
			// Holds whatever was built before any exception, possibly an empty list.
			return result;
		}

		/// <summary>
		/// Runs on GetServerList's worker thread. It asks for the current home's gateways and takes
		/// the MacMark of the one whose GatewayUniqueId equals the configured GatewayMAC. On a
		/// match it stores the mark in the field and in UserConfig, so later visits skip this call,
		/// then continues the same load as GetServerList. With no match or a failed request, it
		/// only hides the loading indicator.
		/// </summary>
		void GetMacMark ()
		{
            GetSingleHomeGatewayPaggerObj mGatewayPaggerObj = new GetSingleHomeGatewayPaggerObj();
            mGatewayPaggerObj.ReqDto.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
            mGatewayPaggerObj.ReqDto.HomeId = UserConfig.Instance.CurrentRegion.Id;
            // Only the first page of 10 gateways is requested, so a matching gateway beyond the
            // tenth entry is not found.
            mGatewayPaggerObj.ReqDto.PageSetting.Page = 1;
            mGatewayPaggerObj.ReqDto.PageSetting.PageSize = 10;

            var requestBaseUrl = MainPage.RequestHttpsHostZigbee;
            // Under another account's control, the request goes to the master account's base URL
            // with its token.
            if (mGatewayPaggerObj.IsOtherAccountCtrl)
            {
                requestBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                mGatewayPaggerObj.ReqDto.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
            }

            var json = JsonConvert.SerializeObject(mGatewayPaggerObj);
            ResponsePackNew responsePack = MainPage.RequestHttpsNew(API.GetSingleHomeGatewayPagger, json, requestBaseUrl);
            if (responsePack.StateCode.ToUpper () == "SUCCESS")
            {
                var gatewayResult = JsonConvert.DeserializeObject<GetGatewayResult>(responsePack.ResponseData.ToString());
                var gatewayMode = gatewayResult.PageData.Find(obj => { return obj.GatewayUniqueId == UserConfig.Instance.GatewayMAC; });
                if (gatewayMode != null)
                {
                    // Persisting the mark in UserConfig lets the constructor pick it up next time.
                    MacMark = gatewayMode.MacMark;
                    UserConfig.Instance.MacMark = gatewayMode.MacMark;
                    Application.RunOnMainThread (() => {
                        GetDeviceOrSceneList ();
                    });
                    // Preloads the scene cache on this thread while the posted call loads the
                    // active tab.
                    alexaSceneList = ReadSceneList ();
                    return;
                }
            }
            // The no-match path shows no alert; the body stays empty and the "+" button later
            // reports the missing mark.
            Application.RunOnMainThread (() => {
                MainPage.Loading.Hide();
            });
        }                     
    }
}
