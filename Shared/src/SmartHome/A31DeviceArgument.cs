/*
 * Builds a full-screen info page for one music player: a header bar with a back button, then a
 * scrolling list of label/value rows. The name and IP rows come straight from the model; a
 * pool-thread task then asks the player's httpapi.asp for getStatusEx, parses the JSON into
 * a31wifi, and back on the main thread either shows an offline tip or appends six more rows.
 * AddRow writes into verticaScrolViewLayout, which Show creates before its first AddRow call, so
 * Show is the entry point.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.SimpleControl.Phone.Music;
using SimpleControl = Shared.SimpleControl;

namespace SmartHome
{
    /// <summary>
    /// Speaker information of one player (SetUpPage's "speaker info" row): its name and IP, then what the
    /// player reports about itself (getStatusEx: MAC, firmware, release, Wi-Fi, UUID, language).
    /// </summary>
    public class A31DeviceArgument : FrameLayout
    {
        /// <summary>
        /// Null until Show creates it; AddRow called before Show would throw a
        /// NullReferenceException.
        /// </summary>
        VerticalScrolViewLayout verticaScrolViewLayout;

        /// <summary>
        /// Each call adds a complete new set of children, so the page is meant to be shown once per
        /// instance.
        /// </summary>
        public void Show(A31MusicModel a31)
        {
            this.AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            var topFrame = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(topFrame);
            topFrame.AddChidren(new Button()
            {
                TextID = SimpleControl.R.MyInternationalizationString.speakerinfo,
                TextColor = SkinStyle.Current.MusicTextColor
            });
            Button backButton = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            topFrame.AddChidren(backButton);
            backButton.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            // The 36-unit strip and the 100-unit bar below it end at 136 design units, so this
            // height of DesignHeight - 136 fills the rest of the screen.
            var scrollFrame = new FrameLayout()
            {
                Y = topFrame.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            this.AddChidren(scrollFrame);
            verticaScrolViewLayout = new VerticalScrolViewLayout();
            scrollFrame.AddChidren(verticaScrolViewLayout);

            AddRow(Language.StringByID(SimpleControl.R.MyInternationalizationString.Playername), a31.Name);
            AddRow("IP", a31.IPAddress);

            // The loader is hidden on the main thread on every path, because the request's
            // exceptions are caught and only leave status null.
            SimpleControl.MainPage.Loading.Start(Language.StringByID(SimpleControl.R.MyInternationalizationString.load));
            Task.Run(() =>
            {
                a31wifi status = null;
                try
                {
                    // A timeout, an unreachable player or malformed JSON all end in the catch with
                    // status null, and so does a reply that deserializes to null.
                    var reply = new Shared.Net.MyWebClient(2000).DownloadString($@"http://{a31.IPAddress}/httpapi.asp?command=getStatusEx");
                    status = JsonConvert.DeserializeObject<a31wifi>(reply);
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }
                // The task runs on a pool thread, so hiding the loader and adding rows are
                // marshalled back to the main thread.
                Application.RunOnMainThread(() =>
                {
                    SimpleControl.MainPage.Loading.Hide();
                    if (status == null)
                    {
                        SimpleControl.MainPage.AddTip(Language.StringByID(SimpleControl.R.MyInternationalizationString.MaybeDeviceOffline));
                        return;
                    }
                    // Any of these fields may be missing from the reply; AddRow shows a null value
                    // as an empty string.
                    AddRow("MAC", status.MAC);
                    AddRow("Firmware", status.firmware);
                    AddRow("Release", status.Release);
                    AddRow("Wi-Fi", status.ssid);
                    AddRow("UUID", status.uuid);
                    AddRow("Language", status.language);
                });
            });
        }

        /// <summary>
        /// A row is 100 units tall: the title, with a colon appended, sits at X 30 with width 250,
        /// so it ends exactly where the value column starts at 280 (30 + 250).
        /// </summary>
        void AddRow(string title, string value)
        {
            var row = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            verticaScrolViewLayout.AddChidren(row);
            row.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(100),
                X = Application.GetRealWidth(30),
                Width = Application.GetRealWidth(250),
                TextAlignment = TextAlignment.Left,
                Text = title + ":",
                TextColor = SkinStyle.Current.MusicTextColor
            });
            row.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(100),
                X = Application.GetRealWidth(280),
                Width = Application.GetRealWidth(340),
                TextAlignment = TextAlignment.Left,
                Text = value ?? "",
                TextColor = SkinStyle.Current.MusicArtistTextColor
            });
        }
    }
}
