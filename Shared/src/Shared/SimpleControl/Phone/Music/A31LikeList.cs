/*
 * Builds a favourites page for an A31MusicModel and, when a row is tapped, tells the player to
 * play from that row. Show lays out a header with a back button and two tabs. The first tab lists
 * LoveMusicInfoList and the second lists CnLoveRadioInfoList in a scroll view. Each row has a
 * right-side delete view that removes the entry from the model list and saves the model. Tapping a
 * row swaps this page for an A31PlayMusicPage, then on a pool thread calls pushList or CnpushList.
 * These send two SOAP POSTs to the player: CreateQueue with the playlist, then PlayQueueWithIndex
 * to start it. A background task fills in missing cover art and stops once the back button sets
 * isExited.
 */
using System;
using Shared.SimpleControl.R;
using Shared.IO;
using System.Collections.Generic;
using com.renveto.on;
using System.Text;
using Android.Views;
using Shared.SimpleControl;
using Shared.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// A FrameLayout page whose content exists only after Show has run. The mylike, mycn and
    /// isExited fields are set there and read by the event handlers and the background task that
    /// Show creates.
    /// </summary>
    class A31LikeList : FrameLayout
    {
        /// <summary>
        /// Builds the whole page in one pass: header, tab bar, scroll view and the first tab's
        /// rows. It then starts the cover-art download for rows that had no local image. The tab
        /// handlers rebuild the rows later from the same a31 instance, so it must stay alive for as
        /// long as the page does.
        /// </summary>
        public void Show(A31MusicModel a31)
        {
            // A 36-unit strip at the very top. The 100-unit header sits below it at Y 36, and the
            // scroll view height below accounts for both.
            Button topButton = new Button();
            topButton.Height = Application.GetRealHeight(36);
            topButton.BackgroundColor = SkinStyle.Current.MusicTopFrameLayout;
            this.AddChidren(topButton);

            // The header holds the centred title, the logo and the back button.
            FrameLayout topFrameLayout = new FrameLayout();
            topFrameLayout.Height = Application.GetRealHeight(100);
            topFrameLayout.Y = Application.GetRealHeight(36);
            topFrameLayout.BackgroundColor = SkinStyle.Current.MusicTopFrameLayout;
            this.AddChidren(topFrameLayout);

            Button titleButton = new Button();
            titleButton.TextID = MyInternationalizationString.Musiclike;
            titleButton.TextColor = SkinStyle.Current.MusicTextColor;
            topFrameLayout.AddChidren(titleButton);

            Button logoButton = new Button();
            logoButton.Width = Application.GetRealWidth(154);
            logoButton.Height = Application.GetRealHeight(90);
            logoButton.X = Application.GetRealWidth(486);
            logoButton.Gravity = Gravity.CenterVertical;
            logoButton.UnSelectedImagePath = MainPage.LogoString;
            topFrameLayout.AddChidren(logoButton);

            Button backButton = new Button();
            backButton.Width = Application.GetRealWidth(82);
            backButton.Height = Application.GetRealHeight(89);
            backButton.X = Application.GetRealWidth(10);
            backButton.Gravity = Gravity.CenterVertical;
            backButton.UnSelectedImagePath = "MusicIcon/HomepageBack.png";
            topFrameLayout.AddChidren(backButton);
            // Back removes only this page and raises isExited so the cover-art loop stops before
            // its next download. Any download already in progress still finishes and may set an
            // image on a detached button.
            backButton.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
                isExited = true;
            };

            // The tab bar: the left RowLayout holds the liked-music tab and the right one holds
            // the second tab, with a 2-unit divider between them.
            FrameLayout middleFrameLayout = new FrameLayout();
            middleFrameLayout.Height = Application.GetRealHeight(100);
            middleFrameLayout.Y = Application.GetRealHeight(130);
            middleFrameLayout.BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor;
            this.AddChidren(middleFrameLayout);

            RowLayout likeRowLayout = new RowLayout();
            likeRowLayout.Height = Application.GetRealHeight(100);
            likeRowLayout.Width = Application.GetRealWidth(319);
            middleFrameLayout.AddChidren(likeRowLayout);

            // Kept in a field so both tab handlers can swap the highlight colour between the two
            // tabs. It starts in the orange selected colour because the first tab's rows are built
            // below.
            mylike = new Button();
            mylike.TextID = MyInternationalizationString.likemusic;
            mylike.TextColor = 0xFFFE5E00;
            likeRowLayout.AddChidren(mylike);

            Button lineButton = new Button();
            lineButton.Height = Application.GetRealHeight(100);
            lineButton.Width = Application.GetRealWidth(2);
            lineButton.X = Application.GetRealHeight(320);
            lineButton.BackgroundColor = SkinStyle.Current.MusicLineColor;
            middleFrameLayout.AddChidren(lineButton);

            RowLayout cnRowLayout = new RowLayout();
            cnRowLayout.Height = Application.GetRealHeight(100);
            cnRowLayout.X = Application.GetRealWidth(320);
            cnRowLayout.Width = Application.GetRealWidth(321);
            middleFrameLayout.AddChidren(cnRowLayout);

            // Starts in the normal text colour, because the second tab is not selected when the
            // page opens.
            mycn = new Button();
            mycn.TextID = MyInternationalizationString.likecn;
            mycn.TextColor = SkinStyle.Current.MusicTextColor;
            cnRowLayout.AddChidren(mycn);

            VerticalScrolViewLayout musiclayout = new VerticalScrolViewLayout();
            // Fills the rest of the design height below the three bands of 36, 100 and 100. For
            // example, a design height of 1136 gives 1136 - 236 = 900 design units before scaling.
            musiclayout.Height = Application.GetRealHeight(Application.DesignHeight - 100 - 100 - 36);
            musiclayout.Y = middleFrameLayout.Bottom;
            musiclayout.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(musiclayout);


            // Collects the cover buttons that found no local image file. The 100 is only an
            // initial capacity, not a limit. The task at the end of Show reads this list off the
            // UI thread.
            List<Button> buttonList = new List<Button>(100);
            // One 100-unit row per liked track, in list order. An empty list leaves the scroll
            // view empty.
            for (int i = 0; i < a31.LoveMusicInfoList.Count; i++)
            {
                MusicInfo musicInfo = a31.LoveMusicInfoList[i];
                RowLayout likemusic = new RowLayout();
                likemusic.Height = Application.GetRealHeight(100);
                likemusic.LineColor = SkinStyle.Current.MusicRowLayoutLineColor;
                musiclayout.AddChidren(likemusic);

                Button pictureButton = new Button();
                pictureButton.Width = Application.GetRealWidth(61);
                pictureButton.Height = Application.GetRealHeight(61);
                pictureButton.X = Application.GetRealWidth(20);
                pictureButton.Gravity = Gravity.CenterVertical;
                pictureButton.Radius = (uint)Application.GetRealHeight(4);
                pictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                likemusic.AddChidren(pictureButton);

                // Cover files are stored per device type, with the album or artist name appended
                // to a fixed prefix.
                string dirPath = "";
                if (Application.IsPad)
                {
                    dirPath = "Pad/MusicImage/AlbumArtistImage_";
                }
                else
                {
                    dirPath = "Phone/MusicImage/AlbumArtistImage_";
                }
                // Looks up the album image first, then the artist image. For example, a phone
                // track with album "X" checks Phone/MusicImage/AlbumArtistImage_X before the file
                // named after the artist.
                if (FileUtils.Exists(dirPath + musicInfo.Album))
                {
                    pictureButton.UnSelectedImagePath = dirPath + musicInfo.Album;
                }
                else if (FileUtils.Exists(dirPath + musicInfo.Artist))
                {
                    pictureButton.UnSelectedImagePath = dirPath + musicInfo.Artist;
                }
                else
                {
                    // When neither file exists, the placeholder stays and the album and artist go
                    // into tags. The background task reads those tags to ask for an image, so both
                    // tags are needed for a download.
                    pictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                    pictureButton.AddTag("Album", musicInfo.Album);
                    pictureButton.AddTag("Artist", musicInfo.Artist);
                    buttonList.Add(pictureButton);
                }

                // The upper text line (title), aligned to the bottom. The album/artist line is
                // placed at its Bottom so the two lines stack.
                Button songmker = new Button();
                songmker.Width = Application.GetRealWidth(400);
                songmker.Height = Application.GetRealHeight(50);
                songmker.TextAlignment = TextAlignment.BottomLeft;
                songmker.X = Application.GetRealWidth(100);
                songmker.Text = a31.LoveMusicInfoList[i].Title;
                // The MusicInfo is attached to the text buttons so the tap handler can pass the
                // exact object to pushList. pushList then finds it by reference.
                songmker.Tag = musicInfo;
                songmker.TextColor = SkinStyle.Current.MusicTextColor;
                likemusic.AddChidren(songmker);

                Button albumartist = new Button();
                albumartist.Width = Application.GetRealWidth(400);
                albumartist.Height = Application.GetRealHeight(40);
                albumartist.TextAlignment = TextAlignment.TopLeft;
                albumartist.X = Application.GetRealWidth(100);
                albumartist.Y = songmker.Bottom;
                // Shown as "Artist-Album". A null field concatenates as empty, so the line can
                // start or end with the hyphen.
                albumartist.Text = musicInfo.Artist + "-" + musicInfo.Album;
                albumartist.Tag = musicInfo;
                albumartist.TextColor = SkinStyle.Current.MusicArtistTextColor;
                likemusic.AddChidren(albumartist);


                // The red delete view revealed on the row's right side. Its Tag holds the same
                // MusicInfo instance shown in the row.
                Button del = new Button();
                del.TextID = MyInternationalizationString.Musicdel;
                del.BackgroundColor = 0xffff0000;
                del.Tag = musicInfo;
                // Removes the entry from the model, drops only this row from the scroll view and
                // persists the model. Because List.Remove matches the first equal item, the other
                // rows and their captured objects are not affected.
                del.MouseUpEventHandler += (sender1, e1) =>
                {
                    a31.LoveMusicInfoList.Remove(del.Tag as MusicInfo);
                    likemusic.RemoveFromParent();
                    A31MusicModel.Save();
                };
                // Attaches the delete button as the row's right-side view instead of adding it as
                // a normal child.
                likemusic.AddRightView(del);

                // One handler shared by both text lines, so a tap on either line starts playback
                // of that row's track.
                EventHandler<MouseEventArgs> mouseupHandle = (sender, e) =>
                {
                    // Highlights the row first. The 50 ms pause on a pool thread lets the
                    // highlight show before the page is torn down on the main thread.
                    likemusic.BackgroundColor = 0xFFFE5E00;
                    Task.Run(() =>
                    {
                        System.Threading.Thread.Sleep(50);
                        // Changes to the view tree must run on the main thread, so the page swap
                        // and the new page's setup are posted there.
                        Application.RunOnMainThread(() =>
                        {
                            // This page is expected to be the last child of its parent. Removing
                            // index count-3 and then count-2 drops the two pages directly beneath
                            // it: with 5 children, index 2 goes first, then the old index 3, which
                            // is now at 2. After that the page removes itself, and the
                            // player page takes the place of all three.
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                            this.RemoveFromParent();
                            // The play page is added to MainPage.MainFrameLayout, not to this
                            // page's former parent, and it receives the whole liked list.
                            A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                            MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                            a31PlayMusicPage.Show(a31.LoveMusicInfoList);

                            // Sets the player status title from the row's displayed text before
                            // the device has been told anything.
                            a31.A31PlayStatus.Title = songmker.Text;

                            // pushList makes two blocking HTTP requests, so it runs on a pool
                            // thread. The queue name is the localised liked-music label.
                            Task.Run(() =>
                            {
                                pushList(a31, songmker.Tag as MusicInfo, Language.StringByID(MyInternationalizationString.likemusic));
                            });
                        });
                    });
                };
                // Both text buttons share the handler. A tap anywhere on the row's text area acts
                // the same.
                songmker.MouseUpEventHandler += mouseupHandle;
                albumartist.MouseUpEventHandler += mouseupHandle;

            }

            // Selects the first tab: swaps the tab colours, clears the scroll view and rebuilds
            // every liked-track row with the same cover lookup, delete and tap handling as the
            // rows first built above.
            mylike.MouseUpEventHandler += (sender, e) =>
            {
                mylike.TextColor = 0xFFFE5E00;
                mycn.TextColor = SkinStyle.Current.MusicTextColor;
                // Clears the current rows before rebuilding, so switching tabs repeatedly does not
                // stack duplicate rows.
                musiclayout.RemoveAll();
                for (int i = 0; i < a31.LoveMusicInfoList.Count; i++)
                {
                    MusicInfo musicInfo = a31.LoveMusicInfoList[i];
                    RowLayout likemusic = new RowLayout();
                    likemusic.Height = Application.GetRealHeight(100);
                    likemusic.LineColor = SkinStyle.Current.MusicRowLayoutLineColor;
                    musiclayout.AddChidren(likemusic);

                    Button pictureButton = new Button();
                    pictureButton.Width = Application.GetRealWidth(61);
                    pictureButton.Height = Application.GetRealHeight(61);
                    pictureButton.X = Application.GetRealWidth(20);
                    pictureButton.Gravity = Gravity.CenterVertical;
                    pictureButton.Radius = (uint)Application.GetRealHeight(4);
                    pictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                    likemusic.AddChidren(pictureButton);

                    string dirPath = "";
                    if (Application.IsPad)
                    {
                        dirPath = "Pad/MusicImage/AlbumArtistImage_";
                    }
                    else
                    {
                        dirPath = "Phone/MusicImage/AlbumArtistImage_";
                    }
                    if (FileUtils.Exists(dirPath + musicInfo.Album))
                    {
                        pictureButton.UnSelectedImagePath = dirPath + musicInfo.Album;
                    }
                    else if (FileUtils.Exists(dirPath + musicInfo.Artist))
                    {
                        pictureButton.UnSelectedImagePath = dirPath + musicInfo.Artist;
                    }
                    else
                    {
                        pictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                        pictureButton.AddTag("Album", musicInfo.Album);
                        pictureButton.AddTag("Artist", musicInfo.Artist);
                        buttonList.Add(pictureButton);
                    }

                    Button songmker = new Button();
                    songmker.Width = Application.GetRealWidth(400);
                    songmker.Height = Application.GetRealWidth(50);
                    songmker.Text = a31.LoveMusicInfoList[i].Title;
                    songmker.TextAlignment = TextAlignment.BottomLeft;
                    songmker.X = Application.GetRealWidth(100);
                    songmker.Tag = musicInfo;
                    songmker.TextColor = SkinStyle.Current.MusicTextColor;
                    likemusic.AddChidren(songmker);

                    Button albumartist = new Button();
                    albumartist.Width = Application.GetRealWidth(400);
                    albumartist.Height = Application.GetRealHeight(50);
                    albumartist.TextAlignment = TextAlignment.TopLeft;
                    albumartist.X = Application.GetRealWidth(100);
                    albumartist.Y = songmker.Bottom;
                    albumartist.Text = musicInfo.Artist + "-" + musicInfo.Album;
                    albumartist.Tag = musicInfo;
                    albumartist.TextColor = SkinStyle.Current.MusicArtistTextColor;
                    likemusic.AddChidren(albumartist);

                    Button del = new Button();
                    del.TextID = MyInternationalizationString.Musicdel;
                    del.BackgroundColor = 0xffff0000;
                    del.Tag = musicInfo;
                    del.MouseUpEventHandler += (sender1, e1) =>
                    {
                        a31.LoveMusicInfoList.Remove(del.Tag as MusicInfo);
                        likemusic.RemoveFromParent();
                        A31MusicModel.Save();
                    };
                    likemusic.AddRightView(del);

                    // Same highlight, pause and page swap as the initial rows, followed by the
                    // same pushList call.
                    EventHandler<MouseEventArgs> mouseupHandle = (sender1, e1) =>
                    {
                        likemusic.BackgroundColor = 0xFFFE5E00;
                        Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(50);
                            Application.RunOnMainThread(() =>
                            {
                                this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                                this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                                this.RemoveFromParent();
                                A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                                MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                                a31PlayMusicPage.Show(a31.LoveMusicInfoList);

                                a31.A31PlayStatus.Title = songmker.Text;

                                Task.Run(() =>
                                {
                                    pushList(a31, songmker.Tag as MusicInfo, Language.StringByID(MyInternationalizationString.likemusic));
                                });
                            });
                        });
                    };
                    songmker.MouseUpEventHandler += mouseupHandle;
                    albumartist.MouseUpEventHandler += mouseupHandle;
                }

            };

            // Selects the second tab and fills the scroll view from CnLoveRadioInfoList. These
            // rows have no cover lookup and a single text line.
            mycn.MouseUpEventHandler += (sender, e) =>
            {
                mylike.TextColor = SkinStyle.Current.MusicTextColor;
                mycn.TextColor = 0xFFFE5E00;
                musiclayout.RemoveAll();
                for (int i = 0; i < a31.CnLoveRadioInfoList.Count; i++)
                {
                    MusicInfo musicInfo = a31.CnLoveRadioInfoList[i];
                    RowLayout cnrow = new RowLayout();
                    cnrow.Height = Application.GetRealHeight(100);
                    cnrow.LineColor = SkinStyle.Current.MusicRowLayoutLineColor;
                    musiclayout.AddChidren(cnrow);


                    // Radio rows always keep the placeholder image and never join buttonList.
                    Button pictureButton = new Button();
                    pictureButton.Width = Application.GetRealWidth(61);
                    pictureButton.Height = Application.GetRealHeight(61);
                    pictureButton.X = Application.GetRealWidth(20);
                    pictureButton.Gravity = Gravity.CenterVertical;
                    pictureButton.Radius = (uint)Application.GetRealHeight(4);
                    pictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                    cnrow.AddChidren(pictureButton);
                    
                    // A single full-height title line, centred vertically, since radio entries
                    // have no artist/album line.
                    Button cnsongmker = new Button();
                    cnsongmker.Width = Application.GetRealWidth(400);
                    cnsongmker.Height = Application.GetRealWidth(100);
                    cnsongmker.Text = musicInfo.Title;
                    cnsongmker.TextAlignment = TextAlignment.CenterLeft;
                    cnsongmker.X = Application.GetRealWidth(100);
                    cnsongmker.Tag = musicInfo;
                    cnsongmker.TextColor = SkinStyle.Current.MusicTextColor;
                    cnrow.AddChidren(cnsongmker);

                    Button del = new Button();
                    del.TextID = MyInternationalizationString.Musicdel;
                    del.BackgroundColor = 0xffff0000;
                    del.Tag = musicInfo;
                    // Removes the entry from CnLoveRadioInfoList and saves the model. The
                    // liked-music list is untouched.
                    del.MouseUpEventHandler += (sender1, e1) =>
                    {
                        a31.CnLoveRadioInfoList.Remove(del.Tag as MusicInfo);
                        cnrow.RemoveFromParent();
                        A31MusicModel.Save();
                    };
                    cnrow.AddRightView(del);

                    // Unlike music rows, only the title button starts playback here.
                    cnsongmker.MouseUpEventHandler += (sender2, e2) =>
                    {
                        cnrow.BackgroundColor = 0xFFFE5E00;
                        Task.Run(() =>
                        {
                            System.Threading.Thread.Sleep(50);
                            Application.RunOnMainThread(() =>
                            {
                                this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                                this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                                this.RemoveFromParent();
                                A31PlayMusicPage a31PlayMusicPage = new A31PlayMusicPage();
                                MainPage.MainFrameLayout.AddChidren(a31PlayMusicPage);
                                // The play page receives the whole radio list, while CnpushList
                                // sends the device only the tapped entry.
                                a31PlayMusicPage.Show(a31.CnLoveRadioInfoList);

                                a31.A31PlayStatus.Title = cnsongmker.Text;

                                Task.Run(() =>
                                {
                                    // CnpushList builds a one-track radio queue. It returns
                                    // without sending anything when the entry has no URL.
                                    CnpushList(a31, cnsongmker.Tag as MusicInfo, Language.StringByID(MyInternationalizationString.likecn));
                                });
                            });
                        });
                    };
                }
            };

            // Downloads cover art one button at a time on a pool thread. Each button is handled on
            // its own so a failure only skips that button.
            Task.Run(() =>
            {
                for (int i = 0; i < buttonList.Count; i++)
                {
                    try
                    {
                        // Checked before each download. Once back is pressed, no further requests
                        // start.
                        if (isExited)
                        {
                            break;
                        }

                        Button button = buttonList[i];

                        // Both tags are set together when a button joins buttonList. A missing one
                        // skips the button.
                        object album = button.GetTagByKey("Album");
                        object artist = button.GetTagByKey("Artist");
                        if (album == null || artist == null)
                        {
                            continue;
                        }

                        // A null result keeps the placeholder image. Any exception is swallowed by
                        // the empty catch and the loop moves on to the next button.
                        string image = FileUtils.DownLoadImageFormBaidu(album.ToString(), artist.ToString());
                        if (image != null)
                        {
                            // The image path is a UI property, so it is set on the main thread
                            // with the captured button and path.
                            Application.RunOnMainThread(() =>
                            {
                                button.UnSelectedImagePath = image;
                            });
                        }
                    }
                    catch
                    {
                    }
                }

            });
        }
        /// <summary>
        /// The two tab headers. Each tab's handler recolours both of them.
        /// </summary>
        Button mylike;
        Button mycn;

        /// <summary>
        /// Written by the back button on the UI thread and read by the cover-art task on a pool
        /// thread.
        /// </summary>
        bool isExited = false;

        /// <summary>
        /// Sends the player a queue of up to 51 tracks around musicInfo, then asks it to play from
        /// musicInfo's position within that queue. The two requests are sent in order on the
        /// calling thread and block it. Any network failure is ignored.
        /// </summary>
        public void pushList(A31MusicModel a31, MusicInfo musicInfo, string listName)
        {
            // Window size. A track near the end of the list takes the else branch, which yields
            // count + 1 tracks when the list is long enough.
            int count = 50;
            // Searches by reference, so musicInfo must be the same object that is stored in the
            // list. If it is not found, the result is -1.
            int start = a31.LoveMusicInfoList.FindIndex(obj => { return obj == musicInfo; });

            // Example with 120 tracks. Track 30 gives remain 90 > 50, so start 30, end 79 and 50
            // tracks. Track 100 gives remain 20, so start 120 - 51 = 69, end 119 and 51 tracks.
            int remain = a31.LoveMusicInfoList.Count - start;
            int end = 0;
            if (count < remain)
            {
                end = start + count - 1;
            }
            else
            {
                start = a31.LoveMusicInfoList.Count - count - 1;
                end = a31.LoveMusicInfoList.Count - 1;
            }

            // Short lists push start below zero. For example, 10 tracks give 10 - 51 = -41,
            // clamped to 0, so the whole list 0..9 is sent.
            if (start < 0)
            {
                start = 0;
            }

            StringBuilder sb = new StringBuilder();
            // This outer XML carries the SOAP envelope; everything inside QueueContext is a second
            // XML document sent as escaped text, and each track's Metadata is a third document
            // escaped once more, hence &amp;lt; there.
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb.AppendLine("<s:Body>");
            sb.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            sb.AppendLine("<QueueContext>&lt;?xml version=\"1.0\"?&gt;");
            sb.AppendLine("&lt;PlayList&gt;");
            // The queue name is inserted without escaping. It must match the QueueName sent in the
            // second request, because that request refers to the queue by name.
            sb.AppendLine("&lt;ListName&gt;" + listName + "&lt;/ListName&gt;");
            sb.AppendLine("&lt;ListInfo&gt;");
            sb.AppendLine("&lt;MarkSearch&gt;0&lt;/MarkSearch&gt;");
            // Derived from the window. For example, start 69 and end 119 give 51.
            sb.AppendLine("&lt;TrackNumber&gt;" + (end - start + 1).ToString() + "&lt;/TrackNumber&gt;");
            sb.AppendLine("&lt;Quality&gt;0&lt;/Quality&gt;");
            sb.AppendLine("&lt;UpdateTime&gt;5367&lt;/UpdateTime&gt;");
            sb.AppendLine("&lt;LastPlayIndex&gt;2&lt;/LastPlayIndex&gt;");
            sb.AppendLine("&lt;SwitchPageMode&gt;0&lt;/SwitchPageMode&gt;");
            sb.AppendLine("&lt;CurrentPage&gt;0&lt;/CurrentPage&gt;");
            sb.AppendLine("&lt;TotalPages&gt;0&lt;/TotalPages&gt;");
            sb.AppendLine("&lt;/ListInfo&gt;");
            sb.AppendLine("&lt;Tracks&gt;");

            // The 1-based position of musicInfo in the sent window, used as the play index. It
            // stays 1 if no track in the window is the same object.
            int index = 1;
            // i walks the source list while j numbers the tracks from 1. This gives the Track1,
            // Track2 and so on element names and the play index.
            for (int i = start, j = 1; i <= end; i++, j++)
            {
                MusicInfo music = a31.CurrentPlayMusicInfoList[i];
                // Compares by reference, matching the FindIndex above.
                if (musicInfo == music)
                {
                    index = j;
                }

                // Local tracks get a URL pointing at this device's IP and the in-app server's
                // port, with the track ID as the path, so the player can fetch the file. This
                // overwrites URL on the shared MusicInfo object.
                if (music.SourceType == "Local")
                {
                    music.URL = "http://" + new Shared.Net.NetWiFi().IpAddress + ":" + com.renveto.on.Server.Port + "/" + music.ID;
                }
                
                sb.AppendLine("&lt;Track" + j.ToString() + "&gt;");
                // The URL passes through two escaped layers. An & written as &amp;amp; becomes
                // &amp; after the envelope is parsed and & after the playlist is parsed. A null
                // URL gives an empty element.
                sb.AppendLine("&lt;URL&gt;" + (music.URL ?? "").Replace("&", "&amp;amp;") + "&lt;/URL&gt;");
                
                // Each track's Metadata holds a DIDL-Lite item, the UPnP media description. It is
                // escaped one level deeper than the playlist.
                sb.AppendLine("&lt;Metadata&gt;&amp;lt;?xml version=&amp;quot;1.0&amp;quot; encoding=&amp;quot;UTF-8&amp;quot;?&amp;gt;");
                sb.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
                sb.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
                sb.AppendLine("&amp;lt;item id=&amp;quot;0&amp;quot;&amp;gt;");

                sb.AppendLine("&amp;lt;song:subid&amp;gt;&amp;lt;/song:subid&amp;gt;");
                sb.AppendLine("&amp;lt;song:description&amp;gt;unknown&amp;lt;/song:description&amp;gt;");
                sb.AppendLine("&amp;lt;song:skiplimit&amp;gt;6&amp;lt;/song:skiplimit&amp;gt;");
                sb.AppendLine("&amp;lt;song:id&amp;gt;" + music.ID + "&amp;lt;/song:id&amp;gt;");
                sb.AppendLine("&amp;lt;song:like&amp;gt;0&amp;lt;/song:like&amp;gt;");
                sb.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
                sb.AppendLine("&amp;lt;song:albumid&amp;gt;" + music.AlbumId + "&amp;lt;/song:albumid&amp;gt;");
                // The res element repeats the track URL inside the Metadata layer, escaped by
                // escapeMetadata for the three layers.
                sb.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;0:0:0.0&amp;quot;&amp;gt;" + escapeMetadata(music.URL) + "&amp;lt;/res&amp;gt;");
                sb.AppendLine("&amp;lt;dc:title&amp;gt;" + escapeMetadata(music.Title) + "&amp;lt;/dc:title&amp;gt;");
                sb.AppendLine("&amp;lt;dc:creator&amp;gt;DJ Sanny J&amp;lt;/dc:creator&amp;gt;");
                sb.AppendLine("&amp;lt;upnp:artist&amp;gt;" + escapeMetadata(music.Artist) + "&amp;lt;/upnp:artist&amp;gt;");
                sb.AppendLine("&amp;lt;upnp:album&amp;gt;" + escapeMetadata(music.Album) + "&amp;lt;/upnp:album&amp;gt;");
                sb.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;unknown&amp;lt;/upnp:albumArtURI&amp;gt;");

                sb.AppendLine("&amp;lt;/item&amp;gt;");
                sb.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");


                sb.AppendLine("&lt;/Metadata&gt;");

                sb.AppendLine("&lt;Id&gt;" + music.ID + "&lt;/Id&gt;");
                sb.AppendLine("&lt;Source&gt;STATION-NETWORK&lt;/Source&gt;");
                // Key carries the same two-layer-escaped URL as the URL element.
                sb.AppendLine("&lt;Key&gt;" + (music.URL ?? "").Replace("&", "&amp;amp;") + "&lt;/Key&gt;");
                
                sb.AppendLine("&lt;/Track" + j.ToString() + "&gt;");
            }



            sb.AppendLine("&lt;/Tracks&gt;");
            sb.AppendLine("&lt;/PlayList&gt;");
            sb.AppendLine("</QueueContext>");
            sb.AppendLine("</u:CreateQueue>");
            sb.AppendLine("</s:Body>");
            sb.AppendLine("</s:Envelope>");

            // CreateQueue must go first, because the following PlayQueueWithIndex names this queue
            // by listName.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", sb.ToString());

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb1.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb1.AppendLine("<s:Body>");
            sb1.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            sb1.AppendLine("<QueueName>" + listName + "</QueueName>");
            // The 1-based index computed in the loop. For example, track 100 in a window starting
            // at 69 gives index 32.
            sb1.AppendLine("<Index>" + index.ToString() + "</Index>");
            sb1.AppendLine("</u:PlayQueueWithIndex>");
            sb1.AppendLine("</s:Body>");
            sb1.AppendLine("</s:Envelope>");

            // Sent only after CreateQueue has returned or failed. A failed CreateQueue does not
            // stop this request.
            play(a31.IPAddress, a31.Port, sb1.ToString());

        }

        /// <summary>
        /// Escapes text for the Metadata document, which sits inside two further escaped layers.
        /// </summary>
        private static string escapeMetadata(string text)
        {
            // A missing field becomes an empty element.
            if (text == null)
            {
                return "";
            }
            // First XML-escapes &, < and >, then turns every & into &amp;amp; so the text survives
            // three parses. For example, "a<b" becomes "a&lt;b", then "a&amp;amp;lt;b". Parsing
            // the envelope, the playlist and the metadata in turn gives "a&amp;lt;b", then
            // "a&lt;b", then "a<b".
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("&", "&amp;amp;");
        }

        /// <summary>
        /// POSTs a SOAP body to the player's PlayQueue control URL, with the action name added to
        /// the SOAPACTION header. It blocks until the player responds. Any exception is swallowed
        /// and the method returns nothing, so callers cannot tell success from failure.
        /// </summary>
        private void sendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            MyWebClient request = new MyWebClient();
            // The SOAPACTION header must name the service and the action separated by #, wrapped
            // in quotes, matching the u: element in the body.
            request.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            request.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            
            try
            {
                var responseData = request.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                var res1 = Encoding.UTF8.GetString(responseData, 0, responseData.Length);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same POST as sendMusicLists, but the SOAP action is fixed to PlayQueueWithIndex.
        /// Failures are swallowed in the same way.
        /// </summary>
        private void play(string ip, int port, string info)
        {
            MyWebClient request = new MyWebClient();
            request.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            request.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

            try
            {
                var responseData = request.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                var res1 = Encoding.UTF8.GetString(responseData, 0, responseData.Length);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Sends the player a one-track radio queue for musicInfo and then plays index 1 of it. The
        /// queue is named by listName, so both requests must use the same name. It sends nothing
        /// when the entry has no URL.
        /// </summary>
        public void CnpushList(A31MusicModel a31, MusicInfo musicInfo, string listName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            sb.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb.AppendLine("<s:Body>");
            sb.AppendLine("<u:CreateQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            // Here the inner playlist document starts on its own line inside QueueContext.
            // Everything up to the closing QueueContext is escaped text.
            sb.AppendLine("<QueueContext>");
            sb.AppendLine("&lt;?xml version=&quot;1.0&quot; ?&gt;");
            sb.AppendLine("&lt;PlayList&gt;");
            sb.AppendLine("&lt;ListName&gt;" + listName + "&lt;/ListName&gt;");
            sb.AppendLine("&lt;ListInfo&gt;");
            // Marks the list as radio. The queue always declares exactly one track.
            sb.AppendLine("&lt;Radio&gt;1&lt;/Radio&gt;");
            sb.AppendLine("&lt;SourceName&gt;TuneIn&lt;/SourceName&gt;");
            sb.AppendLine("&lt;TrackNumber&gt;1&lt;/TrackNumber&gt;");
            sb.AppendLine("&lt;SearchUrl&gt;http://opml.radiotime.com/Tune.ashx?id=s112201&amp;amp;partnerId=YOUR_PARTNER_ID&lt;/SearchUrl&gt;");
            sb.AppendLine("&lt;Quality&gt;3&lt;/Quality&gt;");
            sb.AppendLine("&lt;RealIndex&gt;0&lt;/RealIndex&gt;");
            sb.AppendLine("&lt;SrcParent&gt;&lt;/SrcParent&gt;");
            sb.AppendLine("&lt;PicUrl&gt;&lt;/PicUrl&gt;");
            sb.AppendLine("&lt;/ListInfo&gt;");
            sb.AppendLine("&lt;Tracks&gt;");

            string URL = musicInfo.URL;
            if (URL != null)
            {
                // The URL goes into both escaped layers. Writing & as &amp;amp; makes it a plain &
                // once the envelope and then the playlist are parsed. Trailing newlines are
                // trimmed from the stored URL first.
                URL = URL.TrimEnd('\n').Replace("&", "&amp;amp;");
            }
            else
            {
                // Returning here skips both requests, so the player keeps whatever it was playing.
                return;
            }

            // The only track, so it is always Track1 and the play index below is 1.
            sb.AppendLine("&lt;Track" + 1.ToString() + "&gt;");
            sb.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
            sb.AppendLine("&lt;URL&gt;" + URL + "&lt;/URL&gt;");
            sb.AppendLine("&lt;Source&gt;TuneIn&lt;/Source&gt;");
            sb.AppendLine("&lt;Id&gt;0&lt;/Id&gt;");
            sb.AppendLine("&lt;Key&gt;http://so.ard.iyyin.com/s/song_with_out?q=%E8%8A%B1%E9%83%BD%E7%94%B5%E5%8F%B0+100.5+%28%E6%B5%81%E8%A1%8C%E9%9F%B3%E4%B9%90%E5%89%8D40%29%20TuneIn&amp;amp;size=50&amp;amp;page=1&lt;/Key&gt;");
            sb.AppendLine("&lt;Metadata&gt;");
            sb.AppendLine("&amp;lt;DIDL-Lite xmlns:dc=&amp;quot;http://purl.org/dc/elements/1.1/&amp;quot; xmlns:upnp=&amp;quot;urn:schemas-upnp-org:metadata-1-0/upnp/&amp;quot; xmlns:song=&amp;quot;www.wiimu.com/song/&amp;quot; xmlns=&amp;quot;urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/&amp;quot;&amp;gt;");
            sb.AppendLine("&amp;lt;upnp:class&amp;gt;object.item.audioItem.musicTrack&amp;lt;/upnp:class&amp;gt;");
            sb.AppendLine("&amp;lt;item&amp;gt;");
            sb.AppendLine("&amp;lt;song:bitrate&amp;gt;0&amp;lt;/song:bitrate&amp;gt;");
            sb.AppendLine("&amp;lt;song:id&amp;gt;0&amp;lt;/song:id&amp;gt;");
            sb.AppendLine("&amp;lt;song:singerid&amp;gt;0&amp;lt;/song:singerid&amp;gt;");
            sb.AppendLine("&amp;lt;song:albumid&amp;gt;0&amp;lt;/song:albumid&amp;gt;");
            // Reuses the already-escaped URL inside the Metadata layer.
            sb.AppendLine("&amp;lt;res protocolInfo=&amp;quot;http-get:*:audio/mpeg:DLNA.ORG_PN=MP3;DLNA.ORG_OP=01;&amp;quot; duration=&amp;quot;1000&amp;quot;&amp;gt;" + URL + "&amp;lt;/res&amp;gt;");
            // The title is escaped for the three layers, while the album art URI below is inserted
            // as stored.
            sb.AppendLine("&amp;lt;dc:title&amp;gt;" + escapeMetadata(musicInfo.Title) + "&amp;lt;/dc:title&amp;gt;");
            sb.AppendLine("&amp;lt;upnp:artist&amp;gt;TuneIn&amp;lt;/upnp:artist&amp;gt;");
            sb.AppendLine("&amp;lt;upnp:album&amp;gt;&amp;lt;/upnp:album&amp;gt;");
            sb.AppendLine("&amp;lt;upnp:albumArtURI&amp;gt;" + musicInfo.Image + "&amp;lt;/upnp:albumArtURI&amp;gt;");
            sb.AppendLine("&amp;lt;/item&amp;gt;");
            sb.AppendLine("&amp;lt;/DIDL-Lite&amp;gt;");
            sb.AppendLine("&lt;/Metadata&gt;");
            sb.AppendLine("&lt;/Track" + 1.ToString() + "&gt;");

            sb.AppendLine("&lt;/Tracks&gt;");
            sb.AppendLine("&lt;/PlayList&gt;");
            sb.AppendLine("</QueueContext>");
            sb.AppendLine("</u:CreateQueue>");
            sb.AppendLine("</s:Body>");
            sb.AppendLine("</s:Envelope>");
            // CreateQueue first, then PlayQueueWithIndex, in the same order as pushList.
            sendMusicLists(a31.IPAddress, a31.Port, "CreateQueue", sb.ToString());

            StringBuilder sb1 = new StringBuilder();
            sb1.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            sb1.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb1.AppendLine("<s:Body>");
            sb1.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            sb1.AppendLine("<QueueName>" + listName + "</QueueName>");
            // Always index 1, because the queue holds a single track.
            sb1.AppendLine("<Index>" + 1.ToString() + "</Index>");
            sb1.AppendLine("</u:PlayQueueWithIndex>");
            sb1.AppendLine("</s:Body>");
            sb1.AppendLine("</s:Envelope>");
            play(a31.IPAddress, a31.Port, sb1.ToString());

        }

        private void CnsendMusicLists(string ip, int port, string soapAction, string listInfo)
        {
            MyWebClient request = new MyWebClient();
            request.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#" + soapAction + "\"");
            request.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

            try
            {
                var responseData = request.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(listInfo));
                var res1 = Encoding.UTF8.GetString(responseData, 0, responseData.Length);
            }
            catch
            {
            }
        }
        private void Cnplay(string ip, int port, string info)
        {
            MyWebClient request = new MyWebClient();
            request.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            request.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");

            try
            {
                var responseData = request.UploadData(new Uri("http://" + ip + ":" + port.ToString() + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(info));
                var res1 = Encoding.UTF8.GetString(responseData, 0, responseData.Length);
            }
            catch
            {
            }

        }

        private string readRadioList(string url)
        {
            MyWebClient request = new MyWebClient();
            request.Proxy = null;
            request.Headers.Add("Content-type", "plain/text; charset=UTF-8");
            request.Headers.Add("Accept-Language", "zh-cn");
            try
            {
                var responseData = request.DownloadData(new Uri(url));
                return Encoding.UTF8.GetString(responseData, 0, responseData.Length);
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
