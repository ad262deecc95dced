// Stands in for the stream player view of a URL camera: there is no video decoder here, so the
// view opens the stream with the camera's credentials and shows whether it answers.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Shared
{
	public class UrlMonitor : FrameLayout
	{
		public string URL;
		public string UserName;
		public string Password;

		Button status;

		/// <summary>Starts playing: connects to URL and shows the outcome.</summary>
		public void Start()
		{
			if (status == null)
			{
				status = new Button { Width = LayoutParams.MatchParent, Height = LayoutParams.MatchParent };
				AddChidren(status);
			}
			status.Text = "Connecting " + URL;
			var url = URL;
			Task.Run(async () =>
			{
				string text;
				try
				{
					using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
					using (var request = new HttpRequestMessage(HttpMethod.Get, url))
					{
						if (!string.IsNullOrEmpty(UserName))
							request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
								Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)));
						using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
							text = response.IsSuccessStatusCode
								? "Playing " + url + " (" + response.Content.Headers.ContentType + ")"
								: "Stream error " + (int)response.StatusCode;
					}
				}
				catch (Exception e)
				{
					text = "Stream unavailable: " + e.Message;
				}
				Application.RunOnMainThread(() => { status.Text = text; });
			});
		}
	}
}
