/*
 * Holds app-wide static state and entry points: the logged-in user, the root layout, a shared
 * loading overlay and the server hosts read from app settings. Show must run first. It sets the
 * design size, starts the UDP socket, receive handling and HTTP listener, and attaches the loading
 * overlay to the main layout. The tip helpers return early until Show has set MainFrameLayout. The
 * request helpers join a host and a method path, add the login token when a user is set, and turn
 * network or parse failures into a status string or a null. The alert, tip and loading helpers
 * post their UI work to the main thread.
 */
using EZMonitor;
using SharedMethod;
using Shared.SimpleControl.Phone;
using Shared.SimpleControl.R;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
namespace Shared.SimpleControl
{
	public static class MainPage
	{
		
		/// <summary>
		/// Set at the start of Show, before any step that can throw, so it stays true even when the
		/// rest of the setup fails and the exception is swallowed.
		/// </summary>
		public static bool Showed = false;

		public static AirQuality AirQuality;

		/// <summary>
		/// Null until login. RequestHttps, RequestHttpsNew2, RequestHttpsNew and
		/// RequestHttpsReturnByte add its token only when it is non-null, while RequestHttpsNewBig
		/// reads it directly and so needs a logged-in user.
		/// </summary>
		public static UserInfo LoginUser;

		private static FrameLayout _MainFrameLayout;

		public static FrameLayout MainFrameLayout
		{
			get
			{
				return _MainFrameLayout;
			}
			// Assigned from Application.MainPage inside Show. AddTip, LoadingTipShow and
			// LoadingTipHide do nothing while it is null.
			internal set
			{
				_MainFrameLayout = value;
			}
				
		}

		/// <summary>
		/// 获取显示加载的东西
		/// </summary>
		private static Loading loading;

		/// <summary>
		/// Created on first access. Show adds this same instance to the main layout, so later Start
		/// and Hide calls act on the attached overlay.
		/// </summary>
		public static Loading Loading
		{
			get
			{
				if(loading==null)
				{
					loading = new Loading();
				}
				return loading;
			}
		}

		/// <summary>
		/// Gets the real height.
		/// </summary>
		/// <returns>The real height.</returns>
		/// <param name="height">Height.</param>
		public static int GetDesignHeight(int height)
		{
			// With PixelScale fixed at 1, the height passes through unchanged, so 90 becomes
			// GetRealHeight(90). The int is divided as a double and converted back with
			// Convert.ToInt32, which rounds to the nearest whole number.
			return Application.GetRealHeight(Convert.ToInt32(height / PixelScale));
		}

		/// <summary>
		/// 获取设置的尺寸值与实际的比例
		/// </summary>
		/// <value>The height of the real.</value>
		public static double PixelScale
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// 显示控件
		/// </summary>
		public static void Show()
		{
			try
			{
				Showed = true;
				// Pads and phones get different design canvases. The phone size is written as 320
				// by 568 doubled, which gives 640 by 1136.
				if (Application.IsPad)
				{
					
						
						Application.DesignWidth = 2048;//当前机型的大小
						Application.DesignHeight = 1536;//当前机型的大小
						
				}
				else
				{

					Application.DesignWidth = 320 * 2;//当前机型的大小
					Application.DesignHeight =568* 2;//当前机型的大小			
				}
				//初始化UDP广播
				BusSocket.Start(6000);
				CommonPage.InitReceiveEvent();
				// The HTTP listener starts on a pool thread, so Show does not wait for it to come
				// up.
				Task.Run(() =>
				{
					CommonPage.InitHttpListener();
				});
				MainFrameLayout = Application.MainPage;
				MainFrameLayout.AddChidren(Loading);
				// The field is non-null here because the Loading getter on the previous line
				// created the instance.
				loading.LodingBackgroundColor = 0xcc000000;
				loading.Hide();//先隐藏起来
				// Only phones build the user home page here; pads skip it in this method.
				if(!Application.IsPad)
				{
					UserHomePage.Init();
				}
				// This callback opens the scene list for a monitor entry. The new view is added to
				// the device page view, filled from the data, and then the page view switches to
				// index 2.
				CommonList.EditorAction = new Action<MonitorData>(data =>
				{
					Utlis.WriteLine("MonitorSceneData");
					var c=new MonitorAddSceneList();
					UserMiddle.DevicePageView.AddChidren(c);
					c.showVideoMonitoring(data);
					UserMiddle.DevicePageView.PageIndex = 2;

				});
				// Runs the scene whose name is the monitor data's FileName.
				CommonList.ControlMonitorSceneAction = new Action<MonitorData>(data =>
				{
					new ScenePhoneMethod().ControlScene(data.FileName);  //触发场景
				});
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 显示任务通知信息，通知消失
		/// </summary>
		private static Button btnTipMsg;

		/// <summary>
		/// time is in milliseconds, so the default keeps the tip up for three seconds.
		/// </summary>
		public static void AddTip(string tip, int time = 3000)
		{
			if (MainFrameLayout == null)
			{
				return;
			}
			Application.RunOnMainThread(() =>
			{
				try
				{
					//提示一些设备正常通知
					if (btnTipMsg == null)
					{
						// One button is created once and reused for every tip, so a new tip
						// replaces the text instead of stacking a second button.
						btnTipMsg = new Button()
						{
							Height = Application.GetRealHeight(90),
							BackgroundColor = SkinStyle.Current.AddTipButtonColor,
							Y = Application.GetRealHeight(36),
							TextAlignment = TextAlignment.Center
						};
					}
					btnTipMsg.Text = tip;

					MainFrameLayout.AddChidren(btnTipMsg);
					// A tap removes the tip early. The Parent check avoids a second removal when
					// the timer has already taken the tip off screen.
					btnTipMsg.MouseUpEventHandler += (sender, e) =>
					{
						if (btnTipMsg.Parent != null)
						{
							btnTipMsg.RemoveFromParent();
						}
					};
					// The wait runs on a pool thread, and the removal is posted back to the main
					// thread so the view is only touched there.
					Task.Run(() =>
					{
						System.Threading.Thread.Sleep(time);
						Application.RunOnMainThread(() =>
						{
							//设备通知
							if (btnTipMsg.Parent != null)
							{
								btnTipMsg.RemoveFromParent();
							}
						});
					});
				}
				catch
				{

				}
			});
		}


		//发送https请求
		public static ResponsePack RequestHttps(string methodType, string dataStringJson, bool needHeaders = true,bool needTip=true,string urlHead="")
		{
			// Stays null when a response arrives but cannot be parsed as a ResponsePack, so
			// callers must check for null as well as for StateCode.
			ResponsePack revertObj = null;
			WebClient webClient = new WebClient();
			// Without a host argument, the default host is used and no content-type header is
			// sent. A caller-supplied host also gets a JSON content-type header.
			if (urlHead == "") {
				urlHead = RequestHttpsHost ?? "";
			}else {
				webClient.Headers.Add("CONTENT-TYPE", "application/json");
			}
			// The two parts are joined as they are, with no slash added, so either the host or
			// methodType must carry the separator.
			string actionUrl = urlHead + methodType;
			if (needHeaders && LoginUser != null)
			{
				webClient.Headers.Add("Authorization", LoginUser.LoginTokenString);
			}

			byte[] responsedata = null;   //发送数据
			try
			{
				// UploadData sends a POST with the JSON text as UTF-8 bytes and blocks until the
				// reply arrives.
				responsedata = webClient.UploadData(actionUrl, System.Text.Encoding.UTF8.GetBytes(dataStringJson));
			}
			catch (Exception ex)
			{
				Utlis.WriteLine(ex.Message);

				// A failed upload returns a pack with StateCode Net_Error and shows no alert.
				revertObj = new ResponsePack() { StateCode = "Net_Error" };  //当前网络错误
			}

			string responseString = null;
			if (responsedata != null)
			{
				responseString = (System.Text.Encoding.UTF8.GetString(responsedata));
			}
			if (responseString != null)
			{
				try
				{
					revertObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponsePack>(responseString);
					// Any status other than SUCCESS shows the server's ErrorInfo in an alert when
					// needTip is true. The pack is returned to the caller in both cases.
					if (revertObj.StateCode != "SUCCESS")
					{
						if(needTip)
						{
							Application.RunOnMainThread(new Action(() =>
							{
								Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), revertObj.ErrorInfo, Language.StringByID(MyInternationalizationString.Close));
								alert.Show();
							}));
						}
					}
				}
				catch (Exception ex)
				{
					Utlis.WriteLine(ex + "");
				}
			}
			return revertObj;
		}

		public static bool checeInternet()
		{
			return true;
		}

		/// <summary>
		/// Failures to server.
		/// </summary>
		public static void FailureToServer()
		{
			Application.RunOnMainThread(delegate
			{
				new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToServer), Language.StringByID(MyInternationalizationString.Close)).Show();
			});
		}

		/// <summary>
		/// Shows the alert on main thread.
		/// </summary>
		/// <param name="mes">Mes.</param>
		public static void ShowAlertOnMainThread(string mes)
		{
			Application.RunOnMainThread(delegate
			{
				new Alert("", mes, Language.StringByID(MyInternationalizationString.Close)).Show();
			});
		}

		/// <summary>
		/// Devices the not online.
		/// </summary>
		public static void DeviceNotOnline()
		{
			Application.RunOnMainThread(delegate
			{
				new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
				// Also hides the loading overlay, so one call both reports the offline device and
				// ends a pending wait.
				Loading.Hide();
			});
		}

		/// <summary>
		/// Loadings the start.
		/// </summary>
		/// <param name="showString">Show string.</param>
		public static void LoadingStart(string showString = "")
		{
			Application.RunOnMainThread(delegate
			{
				Loading.Start(showString);
			});
		}

		/// <summary>
		/// Loadings the hide.
		/// </summary>
		public static void LoadingHide()
		{
			Application.RunOnMainThread(delegate
			{
				Loading.Hide();
			});
		}


		/// <summary>
		/// Restroes the skin.
		/// </summary>
		public static void RestroeSkin()
		{
			// Needs UserHomePage.FrameLayoutMain and the UserMiddle views to exist already, and
			// Show calls UserHomePage.Init only on phones. ChangeColor runs first because every
			// assignment below reads SkinStyle.Current.
			SkinStyle.Current.ChangeColor();
			Application.Skin = UserConfig.Instance.CurrentSkinName;
			SharedMethod.SharedMethod.ChangeSkin();
			UserHomePage.FrameLayoutMain.BackgroundColor = SkinStyle.Current.ViewColor;
			UserMiddle.LinkStatusTip.BackgroundColor = SkinStyle.Current.LinkStatusTipColor;
			UserMiddle.SettingBodyView.BackgroundColor = SkinStyle.Current.MainColor;
			UserMiddle.SettingView.BackgroundColor = SkinStyle.Current.ViewColor;
			UserMiddle.UserMenuItem.BackgroundColor = SkinStyle.Current.MainColor;
			// Each of the four menu buttons gets the same four settings: background, selected
			// background, text colour and selected text colour.
			UserMiddle.btnFavorite.BackgroundColor = SkinStyle.Current.MainColor;
			UserMiddle.btnFavorite.SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton;
			UserMiddle.btnFavorite.TextColor = SkinStyle.Current.TextColor1;
			UserMiddle.btnFavorite.SelectedTextColor = SkinStyle.Current.SelectedColor;
			UserMiddle.btnDevice.BackgroundColor = SkinStyle.Current.MainColor;
			UserMiddle.btnDevice.SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton;
			UserMiddle.btnDevice.TextColor = SkinStyle.Current.TextColor1;
			UserMiddle.btnDevice.SelectedTextColor = SkinStyle.Current.SelectedColor;
			UserMiddle.btnRoom.BackgroundColor = SkinStyle.Current.MainColor;
			UserMiddle.btnRoom.SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton;
			UserMiddle.btnRoom.TextColor = SkinStyle.Current.TextColor1;
			UserMiddle.btnRoom.SelectedTextColor = SkinStyle.Current.SelectedColor;
			UserMiddle.btnSetting.BackgroundColor = SkinStyle.Current.MainColor;
			UserMiddle.btnSetting.SelectedBackgroundColor = SkinStyle.Current.UserMenuItemButton;
			UserMiddle.btnSetting.TextColor = SkinStyle.Current.TextColor1;
			UserMiddle.btnSetting.SelectedTextColor = SkinStyle.Current.SelectedColor;
		}

		/// <summary>
		/// 发送https请求
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="dataStringJson"></param>
		/// <returns></returns>
		public static ResponsePackNew RequestHttpsNew2(string methodType, string dataStringJson, string urlHead = "")
		{
			// Unlike RequestHttps, this version always sends the JSON content type and defaults to
			// the Zigbee host.
			WebClient webClient = new WebClient();
			if (urlHead == "")
			{
				urlHead = RequestHttpsHostZigbee ?? "";
			}
			webClient.Headers.Add("CONTENT-TYPE", "application/json");
			string actionUrl = urlHead + methodType;
			if (LoginUser != null)
			{
				webClient.Headers.Add("Authorization", LoginUser.LoginTokenString);
			}

			byte[] responsedata = null;
			try
			{
				responsedata = webClient.UploadData(actionUrl, System.Text.Encoding.UTF8.GetBytes(dataStringJson));
			}
			catch (System.Net.WebException)
			{
				// A WebException hides the loading overlay on the main thread and returns
				// NetworkError. Other exceptions from the upload are not caught here and reach the
				// caller.
				Application.RunOnMainThread(new Action(() =>
				{

					Loading.Hide();
				}));
				return new ResponsePackNew() { StateCode = "NetworkError" };
			}
			string responseString = (System.Text.Encoding.UTF8.GetString(responsedata));
			try
			{

				ResponsePackNew revertObj = new ResponsePackNew();
				revertObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponsePackNew>(responseString);
				// A parsed body without a StateCode is reported as Data Exception, so a pack
				// returned from this method never has a null StateCode.
				if (revertObj.StateCode == null)
				{
					revertObj.StateCode = "Data Exception";
				}
				return revertObj;
			}
			catch (Exception ex)
			{
				Utlis.WriteLine(ex + "");
				return new ResponsePackNew() { StateCode = "Data Exception" };
			}
		}

		/// <summary>
		/// 发送https请求
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="dataStringJson"></param>
		/// <returns></returns>
		public static ResponsePackNew RequestHttpsNew(string methodType, string dataStringJson, string urlHead = "", int mTimeout = 10, string requestMethod = "POST")
		{
			// The outer catch turns every failure into a NetworkError pack. This includes timeouts
			// and error HTTP statuses, which make GetResponse throw.
			try
			{
				if (urlHead == "")
				{
					urlHead = RequestHttpsHostZigbee ?? "";
				}


				string actionUrl = urlHead + methodType;
				HttpWebRequest httpRequest = WebRequest.Create(new Uri(actionUrl)) as HttpWebRequest;
				httpRequest.Method = requestMethod;
				// mTimeout is in seconds, so the default of 10 gives a 10000 ms timeout.
				httpRequest.Timeout = mTimeout * 1000;
				byte[] btBodys = System.Text.Encoding.UTF8.GetBytes(dataStringJson);
				if (LoginUser != null)
				{
					httpRequest.Headers.Add(HttpRequestHeader.Authorization, LoginUser.LoginTokenString);
				}
				// GET sends no body and only sets the content type. Other methods write the UTF-8
				// JSON body with its exact length before the response is read.
				if (requestMethod == "GET")
				{
					httpRequest.ContentType = "application/json";
				}
				else
				{
					httpRequest.ContentType = "application/json";
					httpRequest.ContentLength = btBodys.Length;
					System.IO.Stream stream = httpRequest.GetRequestStream();
					stream.Write(btBodys, 0, btBodys.Length);
					stream.Flush();
					stream.Close();
				}

				using (Stream httpRequestResponseStream = (httpRequest.GetResponse() as HttpWebResponse).GetResponseStream())
				{
					if (httpRequestResponseStream == null)
					{
						return new ResponsePackNew() { StateCode = "NetworkError" };
					}
					MemoryStream ms = new MemoryStream();
					byte[] buffer = new byte[1024];
					// Starting at Int32.MaxValue lets the loop make its first read. The loop ends
					// when Read returns 0 at the end of the stream, and writing 0 bytes at that
					// point has no effect.
					int count = Int32.MaxValue;
					while (httpRequestResponseStream.CanRead && count > 0)
					{
						count = httpRequestResponseStream.Read(buffer, 0, buffer.Length);
						ms.Write(buffer, 0, count);
					}
					// The whole body is buffered before decoding, so a multi-byte UTF-8 character
					// split across two 1024-byte reads still decodes correctly.
					string responseString = System.Text.Encoding.UTF8.GetString(ms.ToArray());
					try
					{

						ResponsePackNew revertObj = new ResponsePackNew();
						revertObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponsePackNew>(responseString);
						if (revertObj.StateCode == null)
						{
							revertObj.StateCode = "Data Exception";
						}
						return revertObj;
					}
					catch (Exception ex)
					{
						Utlis.WriteLine(ex + "");
						return new ResponsePackNew() { StateCode = "Data Exception" };
					}
				}
			}
			catch (Exception)
			{
				return new ResponsePackNew() { StateCode = "NetworkError" };
			}
		}


		/// <summary>
		/// 发送https请求，返回请求结果
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="dataStringJson"></param>
		/// <returns></returns>
		public static byte[] RequestHttpsReturnByte(string methodType, string dataStringJson, bool needHeaders = false, string urlHead = "")
		{
			// Returns the raw response bytes, or null on any failure. The token header is sent
			// only when needHeaders is true, and it defaults to false.
			try
			{
				WebClient webClient = new WebClient();

				if (urlHead == "")
				{
					urlHead = RequestHttpsHostZigbee ?? "";
				}
				webClient.Headers.Add("CONTENT-TYPE", "application/json");
				string actionUrl = urlHead + methodType;
				if (needHeaders && LoginUser != null)
				{
					webClient.Headers.Add("Authorization", LoginUser.LoginTokenString);
				}

				byte[] responsedata = null;
				try
				{
					responsedata = webClient.UploadData(actionUrl, System.Text.Encoding.UTF8.GetBytes(dataStringJson));
				}
				catch (System.Net.WebException)
				{
					return responsedata;
				}
				return responsedata;
			}
			catch (Exception ex)
			{
				Utlis.WriteLine(ex.Message);
				return null;
			}
		}


		/// <summary>
		/// 发送https请求
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="byteData"></param>
		/// <returns></returns>
		public static ResponsePackNew RequestHttpsNewBig(string methodType, byte[] byteData, UploadHomeAppGatewaySubFilesBigObj mUploadHomeAppGatewaySubFilesBigObj, string urlHead = "", int mTimeout = 10, string requestMethod = "POST")
		{
			try
			{
				if (urlHead == "")
				{
					urlHead = RequestHttpsHostZigbee ?? "";
				}


				string actionUrl = urlHead + methodType;
				HttpWebRequest httpRequest = WebRequest.Create(new Uri(actionUrl)) as HttpWebRequest;
				httpRequest.Method = requestMethod;
				// Missing login data throws here, and the outer catch turns that into
				// NetworkError.
				httpRequest.Headers.Add(HttpRequestHeader.Authorization, LoginUser.LoginTokenString);
				// The upload's metadata travels in custom headers rather than in the body.
				// IsOtherAccountCtrl is sent as its ToString text.
				httpRequest.Headers.Add("RequestVersion", mUploadHomeAppGatewaySubFilesBigObj.RequestVersion);
				httpRequest.Headers.Add("LoginAccessToken", LoginUser.LoginTokenString);
				httpRequest.Headers.Add("HomeId", mUploadHomeAppGatewaySubFilesBigObj.HomeId);
				httpRequest.Headers.Add("BackupClassId", mUploadHomeAppGatewaySubFilesBigObj.BackupClassId);
				httpRequest.Headers.Add("FileName", mUploadHomeAppGatewaySubFilesBigObj.FileName);
				httpRequest.Headers.Add("IsOtherAccountCtrl", mUploadHomeAppGatewaySubFilesBigObj.IsOtherAccountCtrl.ToString());
				if (requestMethod == "GET")
				{
					httpRequest.ContentType = "application/json";
				}
				else
				{
					// Non-GET requests send byteData raw as an octet stream with its exact length.
					httpRequest.ContentType = "application/octet-stream";
					httpRequest.ContentLength = byteData.Length;
					System.IO.Stream stream = httpRequest.GetRequestStream();
					stream.Write(byteData, 0, byteData.Length);
					stream.Flush();
					stream.Close();
				}

				// Reading and parsing the response follows the same steps and status strings as
				// RequestHttpsNew.
				using (Stream httpRequestResponseStream = (httpRequest.GetResponse() as HttpWebResponse).GetResponseStream())
				{
					if (httpRequestResponseStream == null)
					{
						return new ResponsePackNew() { StateCode = "NetworkError" };
					}
					MemoryStream ms = new MemoryStream();
					byte[] buffer = new byte[1024];
					int count = Int32.MaxValue;
					while (httpRequestResponseStream.CanRead && count > 0)
					{
						count = httpRequestResponseStream.Read(buffer, 0, buffer.Length);
						ms.Write(buffer, 0, count);
					}
					string responseString = System.Text.Encoding.UTF8.GetString(ms.ToArray());
					try
					{

						ResponsePackNew revertObj = new ResponsePackNew();
						revertObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponsePackNew>(responseString);
						if (revertObj.StateCode == null)
						{
							revertObj.StateCode = "Data Exception";
						}
						return revertObj;
					}
					catch (Exception ex)
					{
						Utlis.WriteLine(ex + "");
						return new ResponsePackNew() { StateCode = "Data Exception" };
					}
				}
			}
			catch (Exception)
			{
				return new ResponsePackNew() { StateCode = "NetworkError" };
			}
		}

		/// <summary>
		/// 显示任务通知信息，通知消失
		/// </summary>
		private static Button btnLoadingTipMsg;

		public static void LoadingTipShow(string tip)
		{
			if (MainFrameLayout == null)
			{
				return;
			}
			Application.RunOnMainThread(() =>
			{
				try
				{
					// As with AddTip, one button is reused. It is attached only when it is not
					// already on screen, so repeated calls just update the text.
					if (btnLoadingTipMsg == null)
					{
						btnLoadingTipMsg = new Button()
						{
							Height = Application.GetRealHeight(90),
							BackgroundColor = 0xff000000,
							Y = Application.GetRealHeight(36),
							TextAlignment = TextAlignment.Center,
							TextColor = 0xffffffff
						};
					}
					if (btnLoadingTipMsg.Parent == null)
					{
						MainFrameLayout.AddChidren(btnLoadingTipMsg);
						// The tap handler is attached only when none exists yet, so showing the
						// tip again does not add a second handler.
						if (btnLoadingTipMsg.MouseUpEventHandler == null) {
							
						btnLoadingTipMsg.MouseUpEventHandler += (sender, e) =>
						{
							if (btnLoadingTipMsg.Parent != null)
							{
								btnLoadingTipMsg.RemoveFromParent();
							}
						};
						}
					}
					btnLoadingTipMsg.Text = tip;

				}
				catch
				{

				}
			});
		}


		//隐藏提示
		public static void LoadingTipHide()
		{
			// Does nothing before Show has set the layout, when the tip was never shown, or when
			// it has already been removed.
			if (MainFrameLayout == null)
			{
				return;
			}
			Application.RunOnMainThread(() =>
			{
				try
				{
					if (btnLoadingTipMsg != null&& btnLoadingTipMsg.Parent != null)
					{
						btnLoadingTipMsg.RemoveFromParent();
					}
				}
				catch
				{

				}
			});
		}

		/// <summary>
		/// Builds a multipart/form-data body by hand: each nvc entry becomes a text field, then the
		/// file follows under the field name file, then the closing boundary. Returns true only
		/// when the reply's StateCode equals SUCCESS, ignoring case.
		/// </summary>
		public static bool UpLoadBigBackupFileToDB(string requestUrl, string fullFileName, System.Collections.Specialized.NameValueCollection nvc)
		{
			string fileKeyName = "file";//这里的file是远程服务器页面upload方法参数名称
			string contentType = "application/octet-stream";
			// The boundary ends with the current tick count in hex, which makes it unlikely to
			// appear inside the file bytes.
			string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
			// Each part starts with CRLF, two dashes and the boundary, and the trailer below adds
			// two more dashes after the boundary to close the body.
			byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
			HttpWebRequest wr = (HttpWebRequest)HttpWebRequest.Create(requestUrl);
			wr.ContentType = "multipart/form-data; boundary=" + boundary;
			wr.Method = "POST";
			wr.KeepAlive = true;
			wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
			System.IO.Stream rs = wr.GetRequestStream();
			string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
			foreach (string key in nvc.Keys)
			{
				rs.Write(boundaryBytes, 0, boundaryBytes.Length);
				string formitem = string.Format(formdataTemplate, key, nvc[key]);
				byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
				rs.Write(formitembytes, 0, formitembytes.Length);
			}
			rs.Write(boundaryBytes, 0, boundaryBytes.Length);
			string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
			string header = string.Format(headerTemplate, fileKeyName, fullFileName, contentType);
			byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
			rs.Write(headerbytes, 0, headerbytes.Length);
			// The file is read in 4096-byte chunks and copied straight into the request stream.
			FileStream fileStream = new FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			byte[] buffer = new byte[4096];
			int bytesRead = 0;
			while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
			{
				rs.Write(buffer, 0, bytesRead);
			}
			fileStream.Close();
			byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
			rs.Write(trailer, 0, trailer.Length);
			rs.Close();
			System.Net.WebResponse wresp = null;
			// Only the response step is guarded, so failures while opening the file or writing the
			// request reach the caller instead of returning false.
			try
			{
				wresp = wr.GetResponse();
				System.IO.Stream stream2 = wresp.GetResponseStream();
				System.IO.StreamReader reader2 = new System.IO.StreamReader(stream2);
				string mes = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponsePackNew>(reader2.ReadToEnd()).StateCode;
				// A reply without a StateCode throws at ToUpper, and the catch below turns that
				// into false.
				return mes.ToUpper() == "SUCCESS";
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// The response is closed whether parsing succeeded or failed.
				if (wresp != null)
				{
					wresp.Close();
					wresp = null;
				}
				wr = null;
			}
		}


		//region "相关设置"

		/// <summary>
		/// 当前的 App是否是最新的App
		/// </summary>
		public static bool IsAppStoreVersionNewer = true;
       
        //时间
        public static string sendTime = "";
        public static string recTime = "";

        //编号
        public static string CodeIDString = "2.509032";//04版本
		public static string RequestSource = "2";//通讯方式，如果名称起错了，当初就是想对标RequestSource值

		public static int PushUserMode = 0;//通知模式，0为极光 1为谷歌  2为小米


		public static string SoftPadTitle = "RENVETO ON";
		public static string SoftTitle = "ON";
		public static int SoftSmsType = 0;

		public static string LogoString = "Logo/Logo.png";//软件LOGO
		public static string RegisterLogoString = "Logo/Register_logo.png";
		/// <summary>
		/// 获取或设置程序接口服务器IP
		/// </summary>
		public static string SeviceIP = AppSettings.Get("MainPage.SeviceIP", "203.0.113.24");//WCF 服务器地址
    

		/// <summary>
		/// 获取或设置程序Https接口地址+开发接口
		/// </summary>
		public static string RequestHttpsHost = AppSettings.Get("MainPage.RequestHttpsHost", "https://developer.cloud.example/api/");

		/// <summary>
		/// 获取或设置程序HttpsZigbee接口地址
		/// </summary>
		public static string RequestHttpsHostZigbee = AppSettings.Get("MainPage.RequestHttpsHostZigbee", "https://global.cloud.example/ProposedProductionApi");

	}
}
