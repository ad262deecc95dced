/*
 * Builds a full-screen Wi-Fi setup panel that walks the user onto a speaker's "RENVETO" hotspot.
 * Show must run before Init, because Show creates the title bar and the middle container that Init
 * fills. Init picks one of three states from WiimuUPnP.SSID: already on the hotspot, Wi-Fi off, or
 * on some other network. In the first state it hands over to an A31Wifi panel. The static
 * refreshView delegate lets outside code rebuild the panel; the back button and each rebuild clear
 * it so stale handlers do not pile up.
 */
using System;
using System.Threading.Tasks;
using Shared;
using ZXing.Mobile;
using SimpleControl = Shared.SimpleControl;

namespace SmartHome
{
    class WiFiSet : FrameLayout
    {
        /// <summary>
        /// Shared by every instance because it is static; each Show appends a handler with +=, so
        /// the delegate must be cleared before a fresh panel registers its own.
        /// </summary>
        public static Action refreshView;
        /// <summary>
        /// Content area created in Show and filled in Init; Init throws on a null reference if Show
        /// has not run first.
        /// </summary>
        FrameLayout middle;

        public void Show()
        {
            // A 36-unit strip in the top-bar colour; the 100-unit title sits under it, giving 136
            // units of header in total.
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
            Button titleTxt = new Button
            {
                TextID = SimpleControl.R.MyInternationalizationString.Setting,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            title.AddChidren(titleTxt);

            Button titleIcon = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),

                X = Application.GetRealWidth(486),
                Gravity = Gravity.VCenter,
                UnSelectedImagePath = SimpleControl.MainPage.LogoString
            };
            title.AddChidren(titleIcon);

            Button backbt = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),

                X = Application.GetRealWidth(10),
                Gravity = Gravity.VCenter,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            title.AddChidren(backbt);
            // Closing the panel also drops refreshView, so a later refresh call cannot rebuild a
            // panel the user has left.
            backbt.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                refreshView = null;
            };

            // Height is DesignHeight minus the 36 + 100 header units, so the middle area fills the
            // rest of the design height below the title.
            middle = new FrameLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };
            AddChidren(middle);

            // Rebuild handler that swaps this panel for a new WiFiSet and re-runs Init, so the
            // SSID check is made again.
            refreshView += () =>
            {
                // Cleared before the new panel's Show runs, because that Show adds its own handler
                // to refreshView; without this step the old handler would stay attached and fire
                // on the next refresh.
                refreshView = null;
                RemoveFromParent();
                WiFiSet newWiFiset = new WiFiSet();
                SimpleControl.MainPage.MainFrameLayout.AddChidren(newWiFiset);
                newWiFiset.Show();
                SimpleControl.MainPage.Loading.Start(Language.StringByID(SimpleControl.R.MyInternationalizationString.load));
                // Init is posted back to the main thread from a worker task, so it runs on a later
                // main-thread pass after Loading.Start has been called, and the spinner is hidden
                // just before Init.
                Task.Run(() =>
                {
                    Application.RunOnMainThread(() =>
                    {
                        SimpleControl.MainPage.Loading.Hide();
                        newWiFiset.Init();
                    });
                });


            };
        }

        public void Init()
        {

            //左边小圆
            Button leftRound = new Button
            {
                Width = Application.GetRealWidth(50),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Y = Application.GetRealHeight(73)
            };
            middle.AddChidren(leftRound);

            
            // buttonOne and rightRound share position (70, 70), and buttonTwo and secondRight
            // share (70, 120). Each SSID branch below writes text into only one of these sets, so
            // the two sets do not overlap on screen.
            Button buttonOne = new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(560),
                TextAlignment = TextAlignment.Left,

                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(70),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            middle.AddChidren(buttonOne);

            Button buttonTwo = new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(500),
                TextAlignment = TextAlignment.Left,

                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(120),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            middle.AddChidren(buttonTwo);

            Button rightRound = new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(560),
                TextAlignment = TextAlignment.Left,
                Y = Application.GetRealHeight(70),
                X = Application.GetRealWidth(70),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            middle.AddChidren(rightRound);
            
            Button secondRight = new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(560),
                TextAlignment = TextAlignment.Left,
                Y = Application.GetRealHeight(120),
                X = Application.GetRealWidth(70),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            middle.AddChidren(secondRight);
            Button thirdRight = new Button
            {
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(560),
                TextAlignment = TextAlignment.Left,
                Y = Application.GetRealHeight(170),
                X = Application.GetRealWidth(70),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            middle.AddChidren(thirdRight);


            // Large illustration below the text lines, from y = 200 to y = 737; its image depends
            // on the platform.
            Button button = new Button
            {
                Height = Application.GetRealHeight(537),
                Width = Application.GetRealWidth(535),
                Y = Application.GetRealHeight(200),
                X = Application.GetRealWidth(45),
                
                TextColor = SkinStyle.Current.MusicTextColor
            };
            middle.AddChidren(button);

            if (Application.DeviceType == Device.Android)
            {
                button.UnSelectedImagePath = "MusicIcon/androidwifi.png";
            }
            else
            {
                button.UnSelectedImagePath = "MusicIcon/iossetwifi.png";
            }
            //wifi setting
            Button back = new Button
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                Text = Language.StringByID(SimpleControl.R.MyInternationalizationString.Setting) + "Wi-Fi",
                TextSize = 20,
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(820),
                BackgroundColor = 0xFF656565,
                Radius = (uint)Application.GetRealHeight(16)
            };
            middle.AddChidren(back);
            // Android opens the system Wi-Fi settings intent action, and iOS opens the App-Prefs
            // URL. The branch only chooses which string is passed to CommonClass.OpenAction.
            back.MouseUpEventHandler += (sender, e) =>
            {
                if (Application.DeviceType == Device.Android)
                {

                    CommonClass.OpenAction("android.settings.WIFI_SETTINGS");
                }
                else
                {
                    CommonClass.OpenAction("App-Prefs:root=WIFI");
                }
            };
            try
            {
                // An SSID starting with "RENVETO" means the phone is already on the device
                // hotspot, so this screen is replaced by A31Wifi setup instead of showing
                // instructions.
                if (WiimuUPnP.SSID != null && WiimuUPnP.SSID.StartsWith("RENVETO"))
                {
                    // refreshView is cleared here too, because this panel is removed and replaced
                    // by A31Wifi; a later refresh would otherwise rebuild a WiFiSet over it.
                    refreshView = null;
                    RemoveFromParent();
                    A31Wifi newA31WiFiset = new A31Wifi();
                    SimpleControl.MainPage.MainFrameLayout.AddChidren(newA31WiFiset);
                    newA31WiFiset.Show();
                    SimpleControl.MainPage.Loading.Start(Language.StringByID(SimpleControl.R.MyInternationalizationString.load));
                    // Same deferral pattern as the refresh handler: the loading indicator is
                    // started, then hidden, and Init on the new A31Wifi panel runs on a later
                    // main-thread pass.
                    Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            SimpleControl.MainPage.Loading.Hide();
                            newA31WiFiset.Init();
                        });
                    });
                    
                    
                }
                else if (WiimuUPnP.SSID == null)
                {
                    // English text is written out in two lines. Other languages use one resource
                    // string on buttonOne, and buttonTwo stays empty.
                    if (Language.CurrentLanguage == "English")
                    {
                        buttonOne.Text = "Your cellphone hasn't open the Wi-Fi yet,";
                        buttonTwo.Text = "please open it and search again .";
                    }
                    else
                    {
                        buttonOne.TextID = SimpleControl.R.MyInternationalizationString.searchwifi;
                    }

                }
                else
                {
                    // For English, the instruction is split across three rows. Otherwise two
                    // resource strings are used and thirdRight stays empty.
                    if (Language.CurrentLanguage == "English")
                    {
                        rightRound.Text = "Go to the wireless LAN interface of cellphone.";
                        secondRight.Text = "Select the Wi-Fi which is named RENVETO*** as";
                        thirdRight.Text = "beginning to connect.";

                    }
                    else
                    {
                        rightRound.TextID = SimpleControl.R.MyInternationalizationString.WirelessLANinterface;
                        secondRight.TextID = SimpleControl.R.MyInternationalizationString.Makeconnection;
                    }
                }
            }
            catch { }

        }
    }

    /// <summary>
    /// This class and the two after it declare no members, and nothing in WiFiSet refers to them.
    /// </summary>
    public class UserSecurityAreaView
    {
    }

    public class UserSecurityView
    {
    }

    public class CounterPage
    {
    }
}
