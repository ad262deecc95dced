/*
 * Shows the form that moves a player onto the home Wi-Fi. Show must run before Init, because Init
 * and AddField place their controls in middle, which Show creates. Init pre-fills the SSID and
 * password from the saved WifiConfig JSON, leaving them empty when the file is missing, empty or
 * unreadable. Connect checks the input, saves it back to that file, and then on a pool thread
 * sends wlanConnectApEx to the current player with the SSID hex-encoded and the password
 * URL-escaped. Success only means the HTTP request returned; the page closes then and stays open
 * otherwise.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using SmartHome.UI.SimpleControl.Phone.Music;
using SimpleControl = Shared.SimpleControl;

namespace SmartHome
{
    /// <summary>
    /// Wi-Fi set-up of a player, opened by WiFiSet when the phone is on the player's own hotspot (RENVETO***).
    /// Show builds the frame, Init the form: the home Wi-Fi's name and password (kept in WifiConfig), which the
    /// Connect button hands to the player (A31MusicModel.Current) so that it joins that Wi-Fi.
    /// </summary>
    class A31Wifi : FrameLayout
    {
        /// <summary>
        /// Content area below the header; null until Show runs.
        /// </summary>
        FrameLayout middle;

        public void Show()
        {
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            FrameLayout title = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(title);
            title.AddChidren(new Button
            {
                Text = "Wi-Fi",
                TextColor = SkinStyle.Current.MusicTextColor,
            });
            Button backbt = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.VCenter,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            title.AddChidren(backbt);
            backbt.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            // Starts at title.Bottom, which is 36 + 100 = 136 design units, so a height of
            // DesignHeight - 136 reaches the bottom of the screen.
            middle = new FrameLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(middle);
        }

        public void Init()
        {
            WifiConfig config = null;
            // Any read or parse error is swallowed, leaving config null so that the form still
            // opens with empty fields.
            try
            {
                var bytes = FileUtils.ReadFile(WifiConfig.FileName);
                if (bytes != null && bytes.Length > 0)
                {
                    config = JsonConvert.DeserializeObject<WifiConfig>(Encoding.UTF8.GetString(bytes));
                }
            }
            catch { }

            // Labels sit at 70 and 230 and their boxes 60 lower, at 130 and 290, each 80 tall;
            // this keeps them clear of the Connect button at 420.
            var ssid = AddField(Application.GetRealHeight(70), SimpleControl.R.MyInternationalizationString.WirelessLANinterface, config?.UserName, false);
            var password = AddField(Application.GetRealHeight(230), SimpleControl.R.MyInternationalizationString.Password, config?.Passwrod, true);

            Button connect = new Button
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(420),
                TextID = SimpleControl.R.MyInternationalizationString.Makeconnection,
                TextSize = 20,
                BackgroundColor = 0xFF656565,
                Radius = (uint)Application.GetRealHeight(16)
            };
            middle.AddChidren(connect);
            connect.MouseUpEventHandler += (sender, e) =>
            {
                // Only the SSID is trimmed; spaces at either end of the password are sent as
                // typed.
                string name = ssid.Text.Trim();
                string pwd = password.Text;
                // The player is captured at click time, so the task keeps targeting it even if
                // Current changes while the request runs.
                var player = A31MusicModel.Current;
                // In this case nothing is saved or sent; the user only gets the tip.
                if (name == "" || player == null || string.IsNullOrEmpty(player.IPAddress))
                {
                    SimpleControl.MainPage.AddTip(Language.StringByID(SimpleControl.R.MyInternationalizationString.PleaseWriteTheCompleteContent));
                    return;
                }
                // The values are written before the request, so what was typed is offered again by
                // the next Init even if the connection fails.
                FileUtils.WriteFileByBytes(WifiConfig.FileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new WifiConfig { UserName = name, Passwrod = pwd })));
                SimpleControl.MainPage.Loading.Start(Language.StringByID(SimpleControl.R.MyInternationalizationString.load));
                Task.Run(() =>
                {
                    // The SSID goes as uppercase hex, two digits a character, as MyMusic sends it with ConnectMasterAp.
                    var hex = new StringBuilder();
                    // "X2" sets a minimum width, so "Ab" becomes "4162", while a character above
                    // 0xFF such as U+4E2D gives four digits ("4E2D").
                    foreach (var c in name)
                    {
                        hex.Append(((int)c).ToString("X2"));
                    }
                    // Stays null only when the request throws; any returned body counts as
                    // success, because the reply text is never inspected.
                    string result = null;
                    try
                    {
                        // An empty password selects an open network and any other picks
                        // WPA2PSK/AES; for example, "a b" is sent as "a%20b".
                        var auth = pwd == "" ? "auth=OPEN:encry=NONE" : "auth=WPA2PSK:encry=AES";
                        result = new Shared.Net.MyWebClient(5000).DownloadString($@"http://{player.IPAddress}/httpapi.asp?command=wlanConnectApEx:ssid={hex}:ch=0:{auth}:pwd={Uri.EscapeDataString(pwd)}:chext=0");
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.Message);
                    }
                    Application.RunOnMainThread(() =>
                    {
                        SimpleControl.MainPage.Loading.Hide();
                        SimpleControl.MainPage.AddTip(Language.StringByID(result == null ? SimpleControl.R.MyInternationalizationString.ConfigurationFailed : SimpleControl.R.MyInternationalizationString.ConfigurationSucceeded));
                        // On failure the page stays open, so the user can correct the fields and
                        // press Connect again.
                        if (result != null)
                        {
                            RemoveFromParent();
                        }
                    });
                });
            };
        }

        /// <summary>
        /// y is already in real pixels, so only the 60-unit gap to the edit box is converted here.
        /// The returned EditText is what the Connect handler reads.
        /// </summary>
        EditText AddField(int y, int titleId, string text, bool secure)
        {
            middle.AddChidren(new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(560),
                X = Application.GetRealWidth(30),
                Y = y,
                TextAlignment = TextAlignment.CenterLeft,
                TextID = titleId,
                TextColor = SkinStyle.Current.MusicTextColor,
            });
            var edit = new EditText
            {
                Height = Application.GetRealHeight(80),
                Width = Application.GetRealWidth(580),
                X = Application.GetRealWidth(30),
                Y = y + Application.GetRealHeight(60),
                Text = text ?? "",
                TextColor = SkinStyle.Current.MusicTextColor,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                BorderWidth = 1,
                SecureTextEntry = secure,
            };
            middle.AddChidren(edit);
            return edit;
        }
    }
}
