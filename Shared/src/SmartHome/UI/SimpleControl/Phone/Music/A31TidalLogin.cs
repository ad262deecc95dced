/*
 * Shows the TIDAL login form and, once the Airable login call succeeds, swaps itself for
 * A31TidalHomePage. Show builds the header and form and prefills the fields from the TidalConfig
 * file; the login button checks that neither trimmed field is blank and then calls login. login
 * sends the request on a background task, records the login on Tidal.CurrentTidal and stores the
 * credentials as JSON in TidalConfig.FileName. Its finally block hides the loading overlay on the
 * main thread and navigates only when Tidal.CurrentTidal reports IsLogin.
 */
using System;

using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31TidalLogin : FrameLayout
    {
        /// <summary>
        /// The edit fields are kept as members so the login handler reads their current text at tap
        /// time.
        /// </summary>
        EditText password;
        EditText username;
        /// <summary>
        /// Holds the model passed to Show.
        /// </summary>
        A31MusicModel currentMusiceA31;
        /// <summary>
        /// Callers add the page to MainPage.MainFrameLayout and then call Show with
        /// A31MusicModel.Current.
        /// </summary>
        public  void Show(A31MusicModel a31)
        {
            currentMusiceA31 = a31;
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            FrameLayout topAndroid12 = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(topAndroid12);
            Button title = new Button
            {
                Text = "TIDAL LOGIN",
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topAndroid12.AddChidren(title);
            Button menuButton = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Right | Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"

            };

            topAndroid12.AddChidren(menuButton);
            menuButton.MouseDownEventHandler += (s, e) =>
            {
                RemoveFromParent();
            };
            // A plain FrameLayout, so the form uses fixed Y positions: 180 and 300 for the fields
            // and 460 for the button.
            FrameLayout myScrolViewLayout = new FrameLayout()
            {
                Y = topAndroid12.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 136),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };

            AddChidren(myScrolViewLayout);


            username = new EditText
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(180),
                TextAlignment = TextAlignment.Left | TextAlignment.CenterY,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.Youremail),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                Radius = 2
            };
            myScrolViewLayout.AddChidren(username);


            password = new EditText
            {
                Width = Application.GetRealWidth(580),
                Height = Application.GetRealHeight(80),
                X = Application.GetRealWidth(30),
                Y = Application.GetRealHeight(300),
                TextAlignment = TextAlignment.Left | TextAlignment.CenterY,
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.Yourpassword),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 2,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                Radius = 2
            };

            myScrolViewLayout.AddChidren(password);
            // Runs after both fields exist, so the saved user name and password can be written
            // into them. The file is written by login below.
            TidalConfig tidalConfig = JsonConvert.DeserializeObject<TidalConfig>(Encoding.UTF8.GetString(FileUtils.ReadFile(TidalConfig.FileName)));
            if (tidalConfig != null)
            {
                username.Text = tidalConfig.UserName;
                password.Text = tidalConfig.Passwrod;
            }


            Button loginBtn = new Button
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(100),
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(460),
                BackgroundColor = 0xFF656565,
                Text = "Login",
                TextSize = 18,
                Radius = (uint)Application.GetRealHeight(16)
            };
            // Restores the idle colour set at MouseDown, then rejects input that is empty or only
            // whitespace with an alert.
            loginBtn.MouseUpEventHandler += (s, e) =>
            {
                loginBtn.BackgroundColor = 0xFF656565;
                if (username.Text.Trim() == "" || password.Text.Trim() == "")
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipPleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                // Trimmed values are sent, so " user1 " logs in as "user1".
                login(username.Text.Trim(), password.Text.Trim());
                
            };
            loginBtn.MouseDownEventHandler += (s, e) =>
            {
                loginBtn.BackgroundColor = 0xFFFE5E00;

            };
            myScrolViewLayout.AddChidren(loginBtn);
        }
        void login(string userName, string passWord)
        {
            // The overlay started here is hidden only in the finally block below. That block runs
            // on every exit path of the task, including the early returns and the swallowed
            // exception.
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
            Task.Run(() =>
            {
                try
                {
                    Tidal.InitTokenTime();
                    // Without a current Tidal object the task stops here; finally then hides the
                    // overlay and leaves the form open.
                    if (Tidal.CurrentTidal == null)
                    {
                        return;
                    }
                    // The base URL comes from the AirableUrl app setting, with a default. Both
                    // credentials are escaped with Uri.EscapeDataString, so characters such as &
                    // or + stay inside their query values.
                    string Result = Tidal.GetResult(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/tidal/login?username=" + Uri.EscapeDataString(userName) + "&password=" + Uri.EscapeDataString(passWord));
                    Airable airable = JsonConvert.DeserializeObject<Airable>(Result);
                    // A reply whose title is not "TIDAL" counts as rejected credentials: an alert
                    // is posted to the main thread and nothing is saved.
                    if (airable.title != "TIDAL")
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Accountorpassworderro), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        }));

                        return;
                    }
                    // Login state is saved through Tidal.CurrentTidal before the credentials file
                    // is written.
                    Tidal.CurrentTidal.IsLogin = true;
                    Tidal.CurrentTidal.Save();
                    string json = JsonConvert.SerializeObject(new TidalConfig
                    {
                        UserName = userName,
                        Passwrod = passWord
                    });
                    byte[] content = Encoding.UTF8.GetBytes(json);
                    FileUtils.WriteFileByBytes(TidalConfig.FileName, content);
                }
                catch
                {
                    // Any exception ends the task without a message; the finally block still runs.
                    return;
                }
                finally
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        // Navigation goes by Tidal.CurrentTidal.IsLogin as it stands when this
                        // action runs.
                        if (Tidal.CurrentTidal==null||!Tidal.CurrentTidal.IsLogin)
                        {
                            return;
                        }
                        // Removes the login page before adding the home page, so only the home
                        // page remains.
                        RemoveFromParent();
                        A31TidalHomePage homePage = new A31TidalHomePage();
                        MainPage.MainFrameLayout.AddChidren(homePage);
                        homePage.Show();
                    }));

                }

            });


        }
    }
}
