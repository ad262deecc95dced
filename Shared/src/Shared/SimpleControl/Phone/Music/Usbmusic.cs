/*
 * Builds three full-screen music list pages for a networked player and wires each row to a
 * playback or edit action. Usbmusic lists search results. Tapping a row sends a playLocalList HTTP
 * command with the row's 1-based position, then replaces the page with a fresh A31PlayMusicPage.
 * A31Usbmusic lists MusicInfo entries with cover art and an add-to-list button, and plays a tapped
 * entry by posting a SOAP PlayQueueWithIndex request. Rows without a local cover are queued for a
 * background download loop that stops once the back button sets isExited. ListPage shows a named
 * playlist, plays songs through Control.ControlBytesSend and deletes songs from the model's SD
 * card or NAS list.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Shared.IO;
using Shared.Net;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// Page listing songs found on the player, where tapping a title starts playback by list
    /// position and opens the now-playing page.
    /// </summary>
    class Usbmusic : FrameLayout
    {
        /// <summary>
        /// 显示音乐列表
        /// </summary>
        /// <param name="a31"></param>
        /// <param name="infolist"></param>
        public void show(A31MusicModel a31, List<A31serarchSong> infolist)
        {
            #region  第一行
            // Header bar 130 design units tall; the scroll list below is positioned from its
            // Bottom, so it must be added and sized first.
            FrameLayout topframeLayout = new FrameLayout();
            topframeLayout.Width = LayoutParams.MatchParent;
            topframeLayout.Height = Application.GetRealHeight(130);
            topframeLayout.BackgroundColor = SkinStyle.Current.MainColor;
            this.AddChidren(topframeLayout);

            Button btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topframeLayout.AddChidren(btnBack);
            // Removing the page on mouse down returns to whatever view lies beneath it in the
            // parent.
            btnBack.MouseDownEventHandler += Back_MouseDownEventHandler;

            Button label = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(150),
                TextID = R.MyInternationalizationString.SDcard,
                TextSize = 15,

                X = Application.GetRealWidth(200),
                Gravity = Gravity.CenterVertical,
            };

            topframeLayout.AddChidren(label);

            #endregion

            #region  第二行
            VerticalScrolViewLayout row2 = new VerticalScrolViewLayout();
            row2.Y = topframeLayout.Bottom;
            // Fills the rest of the screen below the 130-unit header, so the two rows together
            // cover the whole design height.
            row2.Height = Application.GetRealHeight(Application.DesignHeight - 130);
            row2.BackgroundColor = 0xff2f2f2f;
            this.AddChidren(row2);

            // The counter is raised before each row is built, so the first song gets 1, the second
            // 2, and so on; the player expects this 1-based position.
            int count = 0;
            foreach (var v in infolist)
            {
                count++;
                RowLayout rowsong = new RowLayout()
                {
                    LineColor = 0x62818181,
                    Height = Application.GetRealHeight(100),


                };
                row2.AddChidren(rowsong);

                Button sdPlayMusicpicBtn = new Button()
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(10),
                    Gravity = Gravity.CenterVertical,
                    UnSelectedImagePath = "MusicIcon/PlayMusic.png",
                };
                rowsong.AddChidren(sdPlayMusicpicBtn);



                Button btnSdSongName = new Button()
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(100),
                    Text = v.Title,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(120),

                };
                // The tag carries the row's 1-based position. Example: the third entry in infolist
                // gets Tag 3, and tapping it requests playLocalList:3.
                btnSdSongName.Tag = count;
                var usbmusic = btnSdSongName;
                rowsong.AddChidren(usbmusic);
                usbmusic.MouseUpEventHandler += (sender, e) =>//播放音乐
                {
                    // The request runs on a worker thread because it blocks until the player
                    // answers or the request throws.
                    var songTag = usbmusic.Tag;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        serarchSong(a31.IPAddress, songTag);
                    });
                    // The page leaves the screen right away, without waiting for the player's
                    // reply; the new play page starts with an empty list.
                    this.RemoveFromParent();
                    A31PlayMusicPage page = new A31PlayMusicPage();
                    MainPage.MainFrameLayout.AddChidren(page);
                    page.Show(new List<MusicInfo>());

                };
            }


            #endregion


        }
        /// <summary>
        /// Sends a GET to the player's httpapi.asp with setPlayerCmd:playLocalList followed by the
        /// given position, and returns the UTF-8 reply text. The first argument is used as the host
        /// part of the URL. Any exception from the request or decoding yields an empty string
        /// instead of propagating to the worker task.
        /// </summary>
        private string serarchSong(string id,object Tag)
        {
            MyWebClient mwc = new MyWebClient();
            try
            {
                byte[] resByte = mwc.DownloadData(new Uri("http://" + id + "/httpapi.asp?command=setPlayerCmd:playLocalList:"+(Tag!=null?Tag.ToString():null)));


                string s = System.Text.Encoding.UTF8.GetString(resByte, 0, resByte.Length);

                return s;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Back button handler; detaches this page from its parent, which is all closing takes.
        /// </summary>
        private void Back_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            this.RemoveFromParent();
        }
    }
    /// <summary>
    /// Page listing MusicInfo entries with cover art. Tapping a title or subtitle plays it through
    /// the player's USB disk queue, and the add button passes a copy of the entry to A31MyList.
    /// </summary>
    class A31Usbmusic : FrameLayout
    {
        /// <summary>
        /// Declared for the selected row button; the code here only declares it.
        /// </summary>
        Button seletcedbutton;

        /// <summary>
        /// Set by the back button and polled by the background cover download loop, so that the
        /// loop stops fetching images for a page that is gone.
        /// </summary>
        bool isExited = false;
        public void show(A31MusicModel a31, List<MusicInfo> musicInfoList)
        {

            #region  第一行
            // A 36-unit strip in the header color sits above the 90-unit title bar, which is
            // placed at Y 36 to start right below it.
            this.AddChidren(new Button() {  Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout});

            FrameLayout topframeLayout = new FrameLayout();
            topframeLayout.Height = Application.GetRealHeight(90);
            topframeLayout.Y = Application.GetRealHeight(36);
            topframeLayout.BackgroundColor = SkinStyle.Current.MusicTopFrameLayout;
            this.AddChidren(topframeLayout);

            Button label = new Button()
            {

                TextID = R.MyInternationalizationString.SDcard,
                TextColor = SkinStyle.Current.MusicTextColor,

            };

            topframeLayout.AddChidren(label);

            Button logoButton = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),

                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = MainPage.LogoString
            };
            topframeLayout.AddChidren(logoButton);

            Button btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topframeLayout.AddChidren(btnBack);
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
                isExited = true;
            };
            #endregion 第一行
            #region  第二行
            VerticalScrolViewLayout row2 = new VerticalScrolViewLayout();
            row2.Y = topframeLayout.Bottom;
            // Height is the design height minus 136, roughly the 126 units of strip and title bar
            // above it plus a small margin.
            row2.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            row2.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(row2);

            int count = 0;
            // Collects the cover buttons still showing the placeholder image; the download loop
            // works through them after all rows are built.
            List<Button> buttonList = new List<Button>(100);
            if (musicInfoList != null)
            {
                foreach (MusicInfo musicInfo in musicInfoList)
                {



                    count++;
                    RowLayout usbrowL = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                    };
                    row2.AddChidren(usbrowL);


                    Button usbpictureButton = new Button()
                    {
                        Width = Application.GetRealWidth(61),
                        Height = Application.GetRealHeight(61),
                        X = Application.GetRealWidth(20),
                        Gravity = Gravity.CenterVertical,
                        Radius = (uint)Application.GetRealHeight(4)
                    };


                    usbrowL.AddChidren(usbpictureButton);

                    // Local cover files use a device-specific folder prefix, with the album or
                    // artist name appended as the file name.
                    string PhotoFilePath = "";
                    if (Application.IsPad)
                    {
                        PhotoFilePath = "Pad/MusicImage/AlbumArtistImage_";
                    }
                    else
                    {
                        PhotoFilePath = "Phone/MusicImage/AlbumArtistImage_";
                    }

                    // Album art wins over artist art. Example: if both the album file and the
                    // artist file exist, the album file is shown.
                    if (FileUtils.Exists(PhotoFilePath + musicInfo.Album))
                    {
                        usbpictureButton.UnSelectedImagePath = PhotoFilePath + musicInfo.Album;
                    }
                    else if (FileUtils.Exists(PhotoFilePath + musicInfo.Artist))
                    {
                        usbpictureButton.UnSelectedImagePath = PhotoFilePath + musicInfo.Artist;
                    }
                    else
                    {
                        // With no local file, the placeholder is shown and the album and artist
                        // are stored as tags, so the download loop can look them up later without
                        // the MusicInfo object.
                        usbpictureButton.UnSelectedImagePath = "MusicIcon/musicplay1.png";
                        usbpictureButton.AddTag("Album", musicInfo.Album);
                        usbpictureButton.AddTag("Artist", musicInfo.Artist);
                        buttonList.Add(usbpictureButton);
                    }



                    Button buttonadd = new Button()
                    {
                        Width = Application.GetRealWidth(72),
                        Height = Application.GetRealHeight(58),
                        X = Application.GetRealWidth(560),
                        UnSelectedImagePath = "MusicIcon/add.png",
                        Gravity = Gravity.CenterVertical,

                    };
                    usbrowL.AddChidren(buttonadd);

                    // Opens A31MyList on the main frame with a new MusicInfo that copies the five
                    // fields shown, so the list page gets its own object rather than this entry.
                    buttonadd.MouseUpEventHandler += (sender, e) =>
                    {
                        A31MyList myList = new A31MyList();
                        MainPage.MainFrameLayout.AddChidren(myList);
                        myList.Show(new MusicInfo()
                        {
                            SourceType = musicInfo.SourceType,
                            Title = musicInfo.Title,
                            URL = musicInfo.URL,
                            Artist = musicInfo.Artist,
                            Album = musicInfo.Album,
                        });
                    };
                    // Tag is the 1-based row position (first entry 1). The play handler passes it
                    // as the queue index.
                    Button btnMusicName = new Button()
                    {
                        Width = Application.GetRealWidth(400),
                        Height = Application.GetRealHeight(50),

                        TextAlignment = TextAlignment.BottomLeft,

                        X = Application.GetRealWidth(100),

                        Text = musicInfo.Title,
                        Tag = count,


                    };
                    btnMusicName.TextColor = SkinStyle.Current.MusicTextColor;
                    usbrowL.AddChidren(btnMusicName);
                    Button btn = new Button()
                    {
                        Width = Application.GetRealWidth(400),
                        Height = Application.GetRealHeight(50),
                        TextAlignment = TextAlignment.TopLeft,
                        X = Application.GetRealWidth(100),
                        Y = btnMusicName.Bottom,
                        Text = musicInfo.Artist + "-" + musicInfo.Album,
                        Tag = count,
                    };
                    btn.TextColor = SkinStyle.Current.MusicArtistTextColor;
                    usbrowL.AddChidren(btn);
                    // Shared by the title and the artist/album line, so tapping either text plays
                    // the same song.
                    EventHandler<MouseEventArgs> OnClickMouseDownEventHandler = (sender, e) =>//播放音乐
                {
                    usbrowL.BackgroundColor = 0xfffe5e00;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // The 50 ms pause on a worker thread lets the orange highlight show before
                        // the views are torn down on the main thread.
                        System.Threading.Thread.Sleep(50);
                        Application.RunOnMainThread(() =>
                        {
                            // Removes the view just below this page in the parent as well as the
                            // page itself. Any A31PlayMusicPage already on the main frame is
                            // dropped by tag, so only one play page exists after the new one is
                            // added.
                            this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                            this.RemoveFromParent();
                            MainPage.MainFrameLayout.RemoveViewByTag("A31PlayMusicPage");
                            A31PlayMusicPage page = new A31PlayMusicPage();
                            MainPage.MainFrameLayout.AddChidren(page);
                            page.Show(new List<MusicInfo>());
                            // The title is set on the shared play status before the request is
                            // sent, so the new play page can show it right away.
                            a31.A31PlayStatus.Title = btnMusicName.Text;
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                // The SOAP request runs on its own worker task, so the main thread
                                // is not held while the player answers.
                                playstrinfg(a31.IPAddress, a31.Port, btnMusicName.Tag);
                            });

                        });
                    });



                };

                    btnMusicName.MouseUpEventHandler += OnClickMouseDownEventHandler;
                    btn.MouseUpEventHandler += OnClickMouseDownEventHandler;

                }
            }

            // Runs after all rows exist. It fetches each missing cover in list order and posts
            // every image change back to the main thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < buttonList.Count; i++)
                {
                    try
                    {
                        // Checked before each download, so leaving the page stops the loop at the
                        // next item rather than mid-request.
                        if (isExited)
                        {
                            break;
                        }
                        Button button = buttonList[i];
                        var album = button.GetTagByKey("Album");
                        var artist = button.GetTagByKey("Artist");
                        if (album != null && artist != null)
                        {

                            // A null path means no image was obtained, and the placeholder stays.
                            // The try around each item lets one failing download skip only that
                            // row.
                            string filePath = FileUtils.DownLoadImageFormBaidu(album.ToString(), artist.ToString());
                            if (filePath != null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    button.UnSelectedImagePath = filePath;
                                });
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            });





            #endregion


        }
        /// <summary>
        /// 切歌
        /// 因为只要切歌就调用这个方法那么点击那首歌就起哦难么长的字符串 进行问题解决
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="Port"></param>
        private void playstrinfg(string ip, int Port,object tag)
        {
            // Builds a SOAP envelope asking the player to play the USBDiskQueue at the given
            // index. Example: tag 4 gives <Index>4</Index>.
            System.Text.StringBuilder playSteing = new System.Text.StringBuilder();
            playSteing.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");

            playSteing.AppendLine("<s:Body>");
            playSteing.AppendLine("<u:PlayQueueWithIndex xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            playSteing.AppendLine("<QueueName>USBDiskQueue</QueueName>");
            playSteing.AppendLine("<Index>" + (tag!=null?tag.ToString():null)+ "</Index>");
            playSteing.AppendLine("</u:PlayQueueWithIndex>");

            playSteing.AppendLine("</s:Body>");
            playSteing.AppendLine("</s:Envelope>");
            // Sends the finished XML through paly, on the calling thread.
            paly(ip, Port, playSteing.ToString());

        }
        /// <summary>
        /// POSTs the SOAP body as UTF-8 to /upnp/control/PlayQueue1 on the given port. The
        /// SOAPACTION header names PlayQueueWithIndex, so it must match the body built by
        /// playstrinfg. Any failure is swallowed, and the call ends without a result.
        /// </summary>
        private void paly(string ip, int port, string s)
        {
            MyWebClient mwc = new MyWebClient();
            mwc.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#PlayQueueWithIndex\"");
            mwc.Headers.Add("CONTENT-TYPE", "text/xml;charset=\"utf-8\"");


            try
            {
                byte[] resByte = mwc.UploadData(new Uri("http://" + ip + ":" + port + "/upnp/control/PlayQueue1"), "POST", System.Text.Encoding.UTF8.GetBytes(s));


                string str = System.Text.Encoding.UTF8.GetString(resByte, 0, resByte.Length);


            }
            catch
            {

            }

        }

        /// <summary>
        /// Same playLocalList GET as Usbmusic.serarchSong: returns the UTF-8 reply, or an empty
        /// string on any exception.
        /// </summary>
        private string playSong(string ip, object Tag)
        {
            MyWebClient mwc = new MyWebClient();
            try
            {
                byte[] resByte = mwc.DownloadData(new Uri("http://" + ip + "/httpapi.asp?command=setPlayerCmd:playLocalList:"+(Tag!=null?Tag.ToString():null)));

                string s = System.Text.Encoding.UTF8.GetString(resByte, 0, resByte.Length);

                return s;

            }
            catch
            {
                return "";
            }
        }



        /// <summary>
        /// Fire-and-forget setPlayerCmd call. The command text is appended after "setPlayerCmd:",
        /// the request runs on a worker task, and its exceptions are swallowed.
        /// </summary>
        private void sendCommand(string ip, string coutn)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                MyWebClient mwc = new MyWebClient();
                try
                {
                    mwc.DownloadData(new Uri("http://" + ip + "/httpapi.asp?command=setPlayerCmd:" + coutn));

                }
                catch (Exception)
                {

                }
            });
        }
    }
    /// <summary>
    /// Page showing one named playlist. Each row plays its song through a control-byte command or
    /// deletes it from the model's source list.
    /// </summary>
    class ListPage : FrameLayout
    {
        /// <summary>
        /// playListmusic supplies a display name and a number per song. sourceID selects the source
        /// in the play command, and on delete it picks the SD card list (1) or the NAS list (2).
        /// </summary>
        public void Musiclist(MusicModel musicModel, List<KeyAndValue> playListmusic, string Listname, int sourceID)
        {
            this.AddChidren(new Button() {  Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout});


            FrameLayout topframeLayout = new FrameLayout();
            topframeLayout.Height = Application.GetRealHeight(100);
            topframeLayout.Y = Application.GetRealHeight(36);
            topframeLayout.BackgroundColor = SkinStyle.Current.MusicTopFrameLayout;
            this.AddChidren(topframeLayout);

            Button btnBack = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayBack.png",
            };
            topframeLayout.AddChidren(btnBack);
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            Button label = new Button()
            {

                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(200),
                Gravity = Gravity.CenterHorizontal,
                Text = Listname,
                TextColor = SkinStyle.Current.MusicTextColor,
            };

            topframeLayout.AddChidren(label);

            // The list is placed at Y 130 with a fixed height of 1000 design units instead of
            // being derived from the header's Bottom.
            VerticalScrolViewLayout row2 = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(1000),
                Y = Application.GetRealHeight(130),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            this.AddChidren(row2);

            for (int i = 0; i < playListmusic.Count; i++)
            {
                RowLayout rowsong = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor,
                };
                row2.AddChidren(rowsong);

                Button sdPlayMusicpicBtn = new Button()
                {
                    Width = Application.GetRealWidth(80),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(10),
                    Gravity = Gravity.CenterVertical,
                    UnSelectedImagePath = "MusicIcon/PlayMusic.png",
                };
                rowsong.AddChidren(sdPlayMusicpicBtn);

                // The tag holds the song's number from the playlist entry, not its row position;
                // both play and delete key on it.
                Button btnSdSongName = new Button()
                {
                    Text = playListmusic[i].name,
                    TextAlignment = TextAlignment.CenterLeft,
                    X = Application.GetRealWidth(120),
                    Tag = playListmusic[i].number,

                };
                btnSdSongName.TextColor = SkinStyle.Current.MusicTextColor;
                var song = btnSdSongName;
                rowsong.AddChidren(song);

                // Highlights the row, waits 200 ms on a worker thread so the highlight can show,
                // then closes the page and sends the play command on the main thread.
                song.MouseUpEventHandler += (sender, e) =>//播放音乐
                {
                    rowsong.BackgroundColor = 0xfffe5e00;
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        System.Threading.Thread.Sleep(200);
                        Application.RunOnMainThread(() =>
                        {
                            this.RemoveFromParent();
                            // Example: sourceID 1 and song number 5 give the text *Z011SONG52,
                            // which MusicModel.MusiceBytes turns into the payload for the model's
                            // subnet and device.
                            Control.ControlBytesSend(Command.ControlMusicModel2,
                            musicModel.SubnetID, musicModel.DeviceID,
                            MusicModel.MusiceBytes("*Z01" + (sourceID).ToString() + "SONG" + song.Tag + "2"),
                            SendCount.Zero, null);
                        });
                    });



                };
                // The delete button is attached as the row's right view, separate from the play
                // button.
                Button btndel = new Button()
                {
                    Text = "删除",
                    BackgroundColor = 0xffff0000
                };
                btndel.Tag = playListmusic[i].number;
                var del = btndel;
                rowsong.AddRightView(del);
                del.MouseUpEventHandler += (sender, e) =>//删除歌单中的歌曲
                {
                    // Only the first list entry whose number equals the row's tag is removed, and
                    // the loop stops there. For a sourceID other than 1 or 2 no model list
                    // changes, and only the row disappears.
                    if (sourceID == 1)
                    {
                        for (int p = 0; p < musicModel.SDCardSongList.Count; p++)
                        {
                            if (musicModel.SDCardSongList[p].number == del.Tag.ToString())
                            {
                                musicModel.SDCardSongList.RemoveAt(p);
                                break;
                            }
                        }
                    }
                    else if (sourceID == 2)
                    {
                        for (int p = 0; p < musicModel.NasSongList.Count; p++)
                        {
                            if (musicModel.NasSongList[p].number == del.Tag.ToString())
                            {
                                musicModel.NasSongList.RemoveAt(p);
                                break;
                            }
                        }
                    }
                    // The row is removed from the screen even when no matching entry was found in
                    // the model.
                    rowsong.RemoveFromParent();
                };
            }

        }
    }

}
