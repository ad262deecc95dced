/*
 * Shows a keyword-search dialog over this frame, fetches radio results from a remote web page, and
 * opens them in a radio list. Show builds the dialog and wires its buttons. The search handler
 * runs serarchSong on a background task, then hides the loading indicator on the main thread. Only
 * when a result came back does it close the dialog, detach this frame and pass the A31MusicModel
 * and parsed Airable to a new A31RadioList. serarchSong authenticates with the static credentials
 * and extracts a JSON block embedded in the returned HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using SmartHome.UI.SimpleControl;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
	internal class A31Search : FrameLayout
	{
		private EditText devicename;

		/// <summary>
		/// Joined with password as "user:password", ASCII-encoded and Base64-encoded into the Basic
		/// Authorization header of every search request.
		/// </summary>
		private static string userName = "YOUR_AIRABLE_USER";

		private static string password = "YOUR_AIRABLE_PASSWORD";

		public void Show(A31MusicModel a31)
		{
			BackgroundColor = 4291611852u;
			Dialog window = new Dialog();
			window.Show();
			FrameLayout frameLayout = new FrameLayout();
			frameLayout.Height = Application.GetRealHeight(250);
			frameLayout.Y = Application.GetRealHeight(300);
			frameLayout.BackgroundColor = uint.MaxValue;
			window.AddChidren(frameLayout);
			Button keywordLabel = new Button
			{
				Text = "输入关键字：",
				TextColor = 4278190080u,
				TextSize = 18f,
				X = Application.GetRealWidth(10),
				Y = Application.GetRealHeight(20),
				Height = Application.GetRealHeight(75),
				Width = Application.GetRealWidth(200),
				TextAlignment = TextAlignment.CenterLeft
			};
			frameLayout.AddChidren(keywordLabel);
			devicename = new EditText();
			devicename.Width = Application.GetRealWidth(620);
			devicename.Height = Application.GetRealHeight(80);
			devicename.Y = Application.GetRealHeight(80);
			devicename.X = Application.GetRealWidth(10);
			devicename.Gravity = Gravity.CenterLeft;
			devicename.BackgroundColor = 4291611852u;
			devicename.TextColor = 4278190080u;
			frameLayout.AddChidren(devicename);
			Button searchname = new Button
			{
				Text = "搜索",
				TextColor = 4278190080u,
				TextSize = 18f,
				Width = Application.GetRealHeight(120),
				Height = Application.GetRealHeight(80),
				X = Application.GetRealWidth(350),
				Y = Application.GetRealHeight(170)
			};
			frameLayout.AddChidren(searchname);
			// Mouse-up restores the text colour that mouse-down changed and starts the loading
			// indicator. The blocking download then runs on a worker task, so every view change
			// afterwards is marshalled back through RunOnMainThread.
			searchname.MouseUpEventHandler += delegate
			{
				searchname.TextColor = 4278190080u;
				MainPage.Loading.Start(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.load) + "...");
				global::System.Threading.Tasks.Task.Run(delegate
				{
					Airable airable = serarchSong(devicename.Text);
					// When the search yields null, the loading indicator is hidden and the
					// dialog stays open.
					if (airable != null)
					{
						Application.RunOnMainThread(delegate
						{
							MainPage.Loading.Hide();
							RemoveFromParent();
							window.Close();
							A31RadioList a31RadioList = new A31RadioList();
							MainPage.MainFrameLayout.AddChidren(a31RadioList);
							a31RadioList.show(a31, airable, "");
						});
					}
					else
					{
						Application.RunOnMainThread(delegate
						{
							MainPage.Loading.Hide();
						});
					}
				});
			};
			searchname.MouseDownEventHandler += delegate
			{
				searchname.TextColor = 4294860288u;
			};
			Button cancelButton = new Button
			{
				Text = "取消",
				TextColor = 4281545523u,
				TextSize = 18f,
				Width = Application.GetRealHeight(120),
				Height = Application.GetRealHeight(80),
				X = Application.GetRealWidth(500),
				Y = Application.GetRealHeight(170)
			};
			frameLayout.AddChidren(cancelButton);
			cancelButton.MouseUpEventHandler += delegate
			{
				window.Close();
				RemoveFromParent();
			};
		}

		/// <summary>
		/// Returns the parsed result, or null when the download throws, the start marker never
		/// appears or deserialization fails. The URL is the AirableUrl setting (with a default)
		/// plus the search path and the escaped keyword; a null keyword searches for an empty
		/// string.
		/// </summary>
		public static Airable serarchSong(string songName)
		{
			StringReader stringReader = null;
			Airable result = null;
			MyWebClient myWebClient = new MyWebClient();
			try
			{
				myWebClient.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");
				myWebClient.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password)));
				byte[] bytes = myWebClient.DownloadData(new global::System.Uri(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/view/airable/radios/search?q=" + global::System.Uri.EscapeDataString(songName ?? string.Empty)));
				stringReader = new StringReader(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
				string text = null;
				StringBuilder stringBuilder = null;
				while ((text = stringReader.ReadLine()) != null)
				{
					text = text.Trim();
					if (stringBuilder == null)
					{
						// The block starts at a line ending with the col-50 div whose next line is
						// exactly "<code>{". That second ReadLine consumes the brace line, so "{"
						// is appended by hand. If the div line is the last line, ReadLine returns
						// null, Trim throws and the method returns null.
						if (text.EndsWith("<div class=\"col-50\">") && stringReader.ReadLine().Trim() == "<code>{")
						{
							stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("{");
						}
						continue;
					}
					if (text.EndsWith("</code>"))
					{
						stringBuilder.AppendLine("}");
						// Before deserializing, each ",}" sequence becomes "}" and an empty
						// content array becomes an empty string.
						result = JsonConvert.DeserializeObject<Airable>(stringBuilder.ToString().Replace(",}", "}").Replace("\"content\": []", "\"content\": \"\""));
						break;
					}
					if (text.Contains("</a>"))
					{
						// Cuts a link down to its text: everything from "<a" through the first
						// "\">" is removed, then "</a>" is dropped, e.g. "id": "<a
						// href="/p">abc</a>", becomes "id": "abc",.
						text = text.Remove(text.IndexOf("<a"), text.IndexOf("\">") - text.IndexOf("<a") + 2).Replace("</a>", "");
					}
					stringBuilder.AppendLine(text);
				}
				return result;
			}
			catch
			{
				return result;
			}
			finally
			{
				if (stringReader != null)
				{
					stringReader.Close();
				}
			}
		}
	}
}
