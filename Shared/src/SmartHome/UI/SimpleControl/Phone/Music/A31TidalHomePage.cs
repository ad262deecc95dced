/*
 * Builds the TIDAL home screen as a full-screen frame: a header with a title, a search button and
 * a back button, then a scrolling list of category rows and an account row. Four category rows
 * call Tidal.ReadPlayList with a catalogue path and two callbacks. Through those callbacks the
 * page either replaces itself with a fresh A31TidalLogin, or opens a list page on top using the
 * string the callback receives. The my-music row opens its page directly. The account row shows
 * the user name saved in TidalConfig, and its logout button deletes Tidal.fileName and clears
 * Tidal.CurrentTidal.IsLogin.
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
    /// <summary>
    /// The page stays in MainPage.MainFrameLayout beneath any list or search page it opens. The
    /// back button, the login-redirect callbacks and logout remove it.
    /// </summary>
    class A31TidalHomePage : FrameLayout
    {
        /// <summary>
        /// Builds every child in one pass. All handlers are closures over this page, so
        /// RemoveFromParent inside them removes the home page itself, not the row or button that
        /// was tapped.
        /// </summary>
        public void Show()
        {

            // A 36-unit strip above the header, in the header colour. With the 100-unit header
            // starting at Y 36, the whole top area spans 136 design units.
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            // Header bar below the top strip, holding the title, the search button and the back
            // button.
            FrameLayout topAndroid12 = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            AddChidren(topAndroid12);
            Button title = new Button
            {
                Text = "TIDAL",
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topAndroid12.AddChidren(title);
            // Sized with GetMinRealAverage rather than separate width and height scaling, and
            // placed at X 535 near the right edge of the header.
            Button searchButton = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(535),
                Gravity = Gravity.Right | Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            topAndroid12.AddChidren(searchButton);
            // Opens the search page on top of MainPage.MainFrameLayout and leaves the home page
            // underneath.
            searchButton.MouseUpEventHandler += (s, e) =>
            {
                A31TidalSearchTrackPage searchPage = new A31TidalSearchTrackPage();
                MainPage.MainFrameLayout.AddChidren(searchPage);
                searchPage.Show();
            };
            // Back button at X 10 on the left of the header.
            Button menuButton = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Right | Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"

            };


            topAndroid12.AddChidren(menuButton);
            // Back closes on finger down, while the other buttons on this page react on MouseUp.
            menuButton.MouseDownEventHandler += (s, e) =>
            {
                RemoveFromParent();
            };
            

            VerticalScrolViewLayout myScrolViewLayout = new VerticalScrolViewLayout();
            // The scroll view starts at the header's bottom edge, so the header's Y and Height
            // must be set before this line reads Bottom.
            myScrolViewLayout.Y = topAndroid12.Bottom;
            // 136 is the top strip plus the header (36 + 100), so the scroll view fills the rest
            // of the design height. For example, a design height of 1136 leaves 1000 units.
            myScrolViewLayout.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            myScrolViewLayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            AddChidren(myScrolViewLayout);

        


            // Rows go into the scroll view in this order: new releases, rising, playlists, genres,
            // my music, then the account row. Each category row has a dot icon, a label and an
            // arrow, and all three share one tap handler.
            RowLayout newreleasesrow = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(newreleasesrow);

            // Dot icon at X 30 on the left of the row.
            Button jt = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            newreleasesrow.AddChidren(jt);

            // Label starting at X 130 with localized text. It is tappable just like the icons.
            Button NewReleases = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.News,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            newreleasesrow.AddChidren(NewReleases);



            // Arrow icon at X 550 on the right of the row.
            Button JT1 = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Right | Gravity.CenterY
            };
            newreleasesrow.AddChidren(JT1);
            // Tidal.ReadPlayList gets the new-tracks path and two callbacks. The first replaces
            // the home page with a new login page for A31MusicModel.Current. The second hides the
            // loading overlay and opens A31NewPage with the string it receives and the localized
            // title.
            EventHandler<MouseEventArgs> click = (s, e) =>
            {
                Tidal.ReadPlayList("tidal/new/tracks", new Action(() =>
                {
                    // UI work is wrapped in RunOnMainThread so it runs on the UI thread, whichever
                    // thread invokes the callback.
                    Application.RunOnMainThread(new Action(() =>
                    {
                        // The home page is removed before the login page is added, so only the
                        // login page remains on screen.
                        RemoveFromParent();
                        A31TidalLogin newReleases = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(newReleases);
                        newReleases.Show(A31MusicModel.Current);
                    }));
                }), new Action<string>((path) =>
                {
                    // In this branch the home page is kept, and the list page is stacked above it.
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        A31NewPage newReleases = new A31NewPage();
                        MainPage.MainFrameLayout.AddChidren(newReleases);
                        newReleases.Show(path, Language.StringByID(R.MyInternationalizationString.News));
                    }));
                }));
            };
            // The same delegate instance is attached to the dot, the label and the arrow, so a tap
            // anywhere on the row does the same thing.
            jt.MouseUpEventHandler += click;
            NewReleases.MouseUpEventHandler += click;
            JT1.MouseUpEventHandler += click;






            // Rising row, with the same layout as the new-releases row; only the label text and
            // the handler differ.
            RowLayout RisingOrStaff = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(RisingOrStaff);

            Button jt1 = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            RisingOrStaff.AddChidren(jt1);

            Button RisingOrStaff1 = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.TIDALRising,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            RisingOrStaff.AddChidren(RisingOrStaff1);

            Button JT3 = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Right | Gravity.CenterY
            };
            RisingOrStaff.AddChidren(JT3);
            // Same pattern as the new-releases handler, using the rising path and
            // A31TidalRisingPage.
            EventHandler<MouseEventArgs> click1 = (s, e) =>
            {
                Tidal.ReadPlayList("tidal/rising/tracks", new Action(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        RemoveFromParent();
                        A31TidalLogin risingOrStaff = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(risingOrStaff);
                        risingOrStaff.Show(A31MusicModel.Current);
                    }));
                }), new Action<string>((path) =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        A31TidalRisingPage risingOrStaff = new A31TidalRisingPage();
                        MainPage.MainFrameLayout.AddChidren(risingOrStaff);
                        risingOrStaff.Show(path, Language.StringByID(R.MyInternationalizationString.TIDALRising));
                    }));
                }));
            };
            jt1.MouseUpEventHandler += click1;
            RisingOrStaff1.MouseUpEventHandler += click1;
            JT3.MouseUpEventHandler += click1;























            // Playlists row, with the same three-button layout.
            RowLayout playLists = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(playLists);
           
            Button jt2 = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            playLists.AddChidren(jt2);

            Button Playlists = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.Playlists,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            playLists.AddChidren(Playlists);

            Button JT5 = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Right | Gravity.CenterY
            };
            playLists.AddChidren(JT5);
            // Same pattern for the playlists path, opening A31PlayListPage.
            EventHandler<MouseEventArgs> click3 = (s, e) =>
            {
                Tidal.ReadPlayList("tidal/playlists", new Action(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        RemoveFromParent();
                        A31TidalLogin playListLogin = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(playListLogin);
                        playListLogin.Show(A31MusicModel.Current);
                    }));
                }), new Action<string>((path) =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        A31PlayListPage playListPage = new A31PlayListPage();
                        MainPage.MainFrameLayout.AddChidren(playListPage);
                        playListPage.Show(path, Language.StringByID(R.MyInternationalizationString.Playlists));
                    }));
                }));
            };
            jt2.MouseUpEventHandler += click3;
            Playlists.MouseUpEventHandler += click3;
            JT5.MouseUpEventHandler += click3;




            // Genres row, with the same three-button layout.
            RowLayout genres = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(genres);

            Button jt3 = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            genres.AddChidren(jt3);

            Button Genres = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.Genres,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            genres.AddChidren(Genres);

            Button JT7 = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Right | Gravity.CenterY
            };
            genres.AddChidren(JT7);
            // Same pattern for the genres path, opening A31GenresListPage.
            EventHandler<MouseEventArgs> click4 = (s, e) =>
            {
                Tidal.ReadPlayList("tidal/genres", new Action(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        RemoveFromParent();
                        A31TidalLogin genresLogin = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(genresLogin);
                        genresLogin.Show(A31MusicModel.Current);
                    }));
                }), new Action<string>((path) =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        A31GenresListPage genresPage = new A31GenresListPage();
                        MainPage.MainFrameLayout.AddChidren(genresPage);
                        genresPage.Show(path,Language.StringByID(R.MyInternationalizationString.Genres));
                    }));
                }));
            };
            jt3.MouseUpEventHandler += click4;
            Genres.MouseUpEventHandler += click4;
            JT7.MouseUpEventHandler += click4;




            // My-music row, with the same three-button layout.
            RowLayout mymusicrow = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(mymusicrow);

            Button jt4 = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            mymusicrow.AddChidren(jt4);

            Button Mymuisc= new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.Mymuisc,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(130),
                TextColor = SkinStyle.Current.MusicTextColor
            };
            mymusicrow.AddChidren(Mymuisc);

            Button JT9 = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Right | Gravity.CenterY
            };
            mymusicrow.AddChidren(JT9);
            // My music does not call Tidal.ReadPlayList. It starts the loading overlay, and
            // Task.Run only posts straight back to the main thread, which hides the overlay and
            // opens A31TidalMymusic above the home page.
            EventHandler<MouseEventArgs> click5 = (s, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        MainPage.Loading.Hide();
                        A31TidalMymusic mymuisc = new A31TidalMymusic();
                        MainPage.MainFrameLayout.AddChidren(mymuisc);
                        mymuisc.Show(Language.StringByID(R.MyInternationalizationString.Mymuisc));

                    }));
                  
                });
            };
            jt4.MouseUpEventHandler += click5;
            Mymuisc.MouseUpEventHandler += click5;
            JT9.MouseUpEventHandler += click5;



            // Account row: a dot, the saved user name if there is one, and the logout button at X
            // 520.
            RowLayout loginrow = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            myScrolViewLayout.AddChidren(loginrow);

            Button jt5 = new Button
            {
                Width = Application.GetRealWidth(36),
                Height = Application.GetRealHeight(36),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(30),
                UnSelectedImagePath = "MusicIcon/radius.png",
                Gravity = Gravity.Right | Gravity.CenterY
            };
            loginrow.AddChidren(jt5);
            // Reads the credentials that A31TidalLogin writes after a successful login. The login
            // page reads the same file to prefill its form.
            TidalConfig tidalConfig = JsonConvert.DeserializeObject<TidalConfig>(Encoding.UTF8.GetString(FileUtils.ReadFile(TidalConfig.FileName)));
            // When deserialization yields no config, the row shows only the dot and the logout
            // button.
            if (tidalConfig != null)
            {
                // Display only; no handler is attached to the user name.
                Button UserName = new Button
                {
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(100),
                    Text = tidalConfig.UserName,
                    TextAlignment = TextAlignment.CenterY,
                    X = Application.GetRealWidth(130),
                    TextColor = SkinStyle.Current.MusicTextColor
                };
                loginrow.AddChidren(UserName);
            }

            Button Logout = new Button
            {
                Width = Application.GetRealWidth(120),
                Height = Application.GetRealHeight(100),
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(520),
                TextID = R.MyInternationalizationString.logout,
                Gravity = Gravity.Right | Gravity.CenterY,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            loginrow.AddChidren(Logout);
            // Logout deletes the file named by Tidal.fileName and clears IsLogin, but leaves
            // TidalConfig.FileName in place. The login page opened next is therefore prefilled
            // with the stored user name and password.
            Logout.MouseUpEventHandler += (s, e) =>
            {
                FileUtils.DeleteFile(Tidal.fileName);
                Tidal.CurrentTidal.IsLogin = false;
                // Gives the row the same background value the login button uses while it is
                // pressed.
                loginrow.BackgroundColor = 0xFFFE5E00;

                // Task.Run only defers the swap: the main-thread action removes the home page and
                // shows a new login page for A31MusicModel.Current.
                Task.Run(new Action(() =>
                {
                    Application.RunOnMainThread(new Action(() =>
                    {
                        RemoveFromParent();
                        A31TidalLogin login1 = new A31TidalLogin();
                        MainPage.MainFrameLayout.AddChidren(login1);
                        login1.Show(A31MusicModel.Current);
                    }));
                }));
            };
        }
       
    }
}
