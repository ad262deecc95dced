/*
 * Shows the now-playing screen for the device held in A31MusicModel.Current and turns taps into
 * playback, seek, volume, loop-mode and like actions. Show builds the whole layout, wires the
 * handlers and starts timerUpdateStatus, a background thread that once a second posts a UI refresh
 * from A31MusicModel.Current.A31PlayStatus. That refresh ends with showSourcePage, which enables
 * or dims controls for the active source. Commands go out through the model, through sendCommand
 * as a plain HTTP GET, or through getCurrentPlayList as a SOAP POST. RemoveFromParent stops the
 * loop, clears the static page reference and unhooks the Volume.VolumeChange callback.
 */
using com.renveto.on;
using Shared.IO;
using Shared.Net;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone.Music
{
    public class A31PlayMusicPage : FrameLayout
    {
        /// <summary>
        /// Created with the field rather than in Show because the volume toggle handler shifts this
        /// frame up and down after layout.
        /// </summary>
        FrameLayout middleFrameLayout = new FrameLayout();
        Button a31sourceName;
        Button next;
        Button prev;
        Button btnPlay;
        Button btnMusicplayTime;
        Button btnTotalMusicTime;
        TextView title;
        Button btnMute;
        Button btnMusicvol;
        HorizontalSeekBar horizontalSeekBarVol;
        HorizontalSeekBar SeekBarVol;
        Button mode;
        Button list;
        Button like;
        Button setName;
        Button musicartist;
        Button currentsource;
        ImageView portrait;
        /// <summary>
        /// Set by Show and cleared by RemoveFromParent, so it is non-null only while a page is
        /// open.
        /// </summary>
        static A31PlayMusicPage currentPlayMusic;
        public A31PlayMusicPage()
        {
            // Tag holds the class name, "A31PlayMusicPage", so the page can be found by type name
            // among the main layout's children.
            Tag = GetType().Name;
        }
        /// <summary>
        /// Recomputes which transport controls are usable from the current Source string; the
        /// polling loop calls it at the end of every tick, so these settings are reapplied each
        /// second. Every control is first reset to enabled and full opacity, then each case dims
        /// (Alpha 0.5) and disables what that source does not offer. Without the reset, a control
        /// disabled for one source would stay disabled after switching to another.
        /// </summary>
        void showSourcePage()
        {
            like.Alpha = 1;
            like.Enable = true;

            list.Alpha = 1;
            list.Enable = true;

            prev.Alpha = 1;
            prev.Enable = true;
            next.Alpha = 1;
            next.Enable = true;

            mode.Alpha = 1;
            mode.Enable = true;

            // Seeking is allowed by default; several cases below clear IsCanMove again.
            SeekBarVol.IsCanMove = true;

            // A Source that matches no case, including null, falls to default, which shows the
            // dlna icon and disables like, list, prev, next, mode and seeking.
            switch (A31MusicModel.Current.A31PlayStatus.Source)
            {
                case "QPLAY":
                    currentsource.UnSelectedImagePath = "MusicIcon/qqmusic1.png";
                    like.Alpha = 0.5f;
                    like.Enable = false;
                    break;
                case "AIRPLAY":
                    currentsource.UnSelectedImagePath = "MusicIcon/kumusic.png";
                    like.Alpha = 0.5f;
                    like.Enable = false;
                    SeekBarVol.IsCanMove = false;
                    break;
                case "SONGLIST-NETWORK":
                    currentsource.UnSelectedImagePath = "MusicIcon/musicMusic1.png";
                    break;
                case "SONGLIST-LOCAL":
                    currentsource.UnSelectedImagePath = "MusicIcon/USB1.png";
                    break;
                // A network radio stream keeps like and list but disables prev, next, mode and
                // seeking.
                case "RADIO-NETWORK":
                    SeekBarVol.IsCanMove = false;
                    currentsource.UnSelectedImagePath = "MusicIcon/local1.png";

                    list.Alpha = 1;
                    list.Enable = true;

                    prev.Alpha = 0.5f;
                    prev.Enable = false;
                    next.Alpha = 0.5f;
                    next.Enable = false;

                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;
                // A station source keeps next and list usable; like, prev, mode and seeking are
                // disabled.
                case "STATION-NETWORK":
                    SeekBarVol.IsCanMove = false;
                    currentsource.UnSelectedImagePath = "MusicIcon/pandora1.png";

                    like.Alpha = 0.5f;
                    like.Enable = false;

                    prev.Alpha = 0.5f;
                    prev.Enable = false;
                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;
                // BLUETOOTH and LINE-IN disable every transport control except play and mute, the
                // same as the default case, and differ only in icon.
                case "BLUETOOTH":
                    currentsource.UnSelectedImagePath = "MusicIcon/bluetooth1.png";
                    SeekBarVol.IsCanMove = false;

                    like.Alpha = 0.5f;
                    like.Enable = false;

                    list.Alpha = 0.5f;
                    list.Enable = false;

                    prev.Alpha = 0.5f;
                    prev.Enable = false;

                    next.Alpha = 0.5f;
                    next.Enable = false;

                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;
                case "LINE-IN":
                    currentsource.UnSelectedImagePath = "MusicIcon/muiscline1.png";
                    SeekBarVol.IsCanMove = false;

                    like.Alpha = 0.5f;
                    like.Enable = false;

                    list.Alpha = 0.5f;
                    list.Enable = false;

                    prev.Alpha = 0.5f;
                    prev.Enable = false;

                    next.Alpha = 0.5f;
                    next.Enable = false;

                    mode.Alpha = 0.5f;
                    mode.Enable = false;

                    break;
                default:
                    currentsource.UnSelectedImagePath = "MusicIcon/dlna.png";

                    SeekBarVol.IsCanMove = false;

                    like.Alpha = 0.5f;
                    like.Enable = false;

                    list.Alpha = 0.5f;
                    list.Enable = false;

                    prev.Alpha = 0.5f;
                    prev.Enable = false;
                    next.Alpha = 0.5f;
                    next.Enable = false;

                    mode.Alpha = 0.5f;
                    mode.Enable = false;

                    break;
            }
            // Checked after the switch so that these two playSource values override whatever icon
            // the Source case chose; the enable states set above are kept.
            if (A31MusicModel.Current.A31PlayStatus.playSource == "UPnPServer")
            {
                currentsource.UnSelectedImagePath = "MusicIcon/dlna.png";
            }
            else if (A31MusicModel.Current.A31PlayStatus.playSource == "Tidal")
            {
                currentsource.UnSelectedImagePath = "MusicIcon/Tidal1.png";
            }
        }
        /// <summary>
        /// Written on the UI thread by RemoveFromParent and read by the polling thread as its loop
        /// condition.
        /// </summary>
        bool isExit = false;
        /// <summary>
        /// Tears the page down: isExit is set before the thread abort so the polling loop still
        /// ends at its next check on runtimes where Thread.Abort throws
        /// PlatformNotSupportedException, which is swallowed here. Clearing Volume.VolumeChange
        /// stops outside volume events from driving this removed page's slider.
        /// </summary>
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            currentPlayMusic = null;
            isExit = true;
            try { timerThread?.Abort(); } catch (System.PlatformNotSupportedException) { }

            Volume.VolumeChange = null;
        }
        /// <summary>
        /// Entry point after the page is added to a parent: stores the track list on the model,
        /// starts polling, then builds every view and handler. Polling starts before the views
        /// exist, but its first tick runs inside a try on the main thread, so a tick that hits an
        /// unbuilt view is simply skipped.
        /// </summary>
        public void Show(List<MusicInfo> musicInfoList)
        {
            currentPlayMusic = this;

            A31MusicModel.Current.CurrentPlayMusicInfoList = musicInfoList;
            timerUpdateStatus();

            // A plain 30-unit strip in the top bar color fills the space above the 100-unit top
            // bar, which starts at Y 30.
            this.AddChidren(new Button()
            {
                Height = Application.GetRealHeight(30),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });

            FrameLayout topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(topFrameLayout);
            // Its text is filled by the polling loop with the device Name.
            setName = new Button()
            {
                TextColor = SkinStyle.Current.MusicTextColor
            };
            topFrameLayout.AddChidren(setName);
            Button playBack = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(-1),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayBack.png"
            };
            topFrameLayout.AddChidren(playBack);
            // The back button closes the page through RemoveFromParent, which also stops polling.
            playBack.MouseDownEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            // Tag stores the model that is current while Show runs, and the click handler passes
            // that stored model to A31MusicSourcePage.
            Button set = new Button()
            {
                Width = Application.GetRealWidth(76),
                Height = Application.GetRealHeight(66),
                X = Application.GetRealWidth(550),
                UnSelectedImagePath = "MusicIcon/PlayMusicset.png",
                Gravity = Gravity.CenterVertical,
                Tag = A31MusicModel.Current
            };
            topFrameLayout.AddChidren(set);
            set.MouseDownEventHandler += (sender, e) =>
            {
                A31MusicSourcePage musicsource = new A31MusicSourcePage();
                MainPage.MainFrameLayout.AddChidren(musicsource);
                musicsource.Show((A31MusicModel)set.Tag);
            };

            middleFrameLayout.Width = LayoutParams.MatchParent;
            middleFrameLayout.Height = Application.GetRealHeight(1106);
            // The middle area starts right below the top bar, at Y 130 in scaled units.
            middleFrameLayout.Y = topFrameLayout.Bottom;
            middleFrameLayout.BackgroundImagePath = "MusicIcon/PlayBackgroun.png";
            this.AddChidren(middleFrameLayout);
            // The middle frame is added after the top bar and would draw over it; bringing the top
            // bar forward keeps it visible when the volume toggle moves the middle frame up by
            // 100.
            topFrameLayout.BringToFront();

            FrameLayout name_source = new FrameLayout()
            {
                Y = Application.GetRealHeight(25),
                Height = Application.GetRealHeight(106)
            };
            middleFrameLayout.AddChidren(name_source);

            like = new Button()
            {
                Width = Application.GetRealWidth(106),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(-2),
                UnSelectedImagePath = "MusicIcon/PlayLike.png",
                SelectedImagePath = "MusicIcon/PlayLikeSelected.png",
                Gravity = Gravity.CenterVertical
            };
            name_source.AddChidren(like);
            // The like handler picks one of three favourite lists: CnLoveRadioInfoList when Source
            // is RADIO-NETWORK, TidalLikelist for that playSource value, and LoveMusicInfoList
            // otherwise. It toggles the selection, adds the track only when no entry with the same
            // URL exists, or removes every entry with that URL, then saves.
            like.MouseDownEventHandler += (sender, e) =>
            {
                // URL, album and artist are read once at tap time, so a track change during the
                // handler cannot mix fields from two tracks.
                string url = A31MusicModel.Current.A31PlayStatus.TrackURL;
                string album = A31MusicModel.Current.A31PlayStatus.Album;
                string artist = A31MusicModel.Current.A31PlayStatus.Artist;

                if (A31MusicModel.Current.A31PlayStatus.Source == "RADIO-NETWORK")
                {
                    like.IsSelected = !like.IsSelected;
                    if (like.IsSelected)
                    {
                        if (A31MusicModel.Current.CnLoveRadioInfoList.Find(musicInfo => url == musicInfo.URL) == null)
                        {
                            A31MusicModel.Current.CnLoveRadioInfoList.Add(new MusicInfo()
                            {
                                Title = title.Text,
                                URL = url
                            });
                        }

                    }
                    else
                    {
                        A31MusicModel.Current.CnLoveRadioInfoList.RemoveAll(musicInfo => url == musicInfo.URL);
                    }

                    A31MusicModel.Save();
                }
                else if (A31MusicModel.Current.A31PlayStatus.playSource == "Tidal")
                {
                    like.IsSelected = !like.IsSelected;
                    if (like.IsSelected)
                    {
                        if (A31MusicModel.Current.TidalLikelist.Find(musicInfo => url == musicInfo.URL) == null)
                        {
                            A31MusicModel.Current.TidalLikelist.Add(new MusicInfo()
                            {
                                Title = title.Text,
                                URL = url,
                                Artist = artist
                            });
                        }

                    }
                    else
                    {
                        A31MusicModel.Current.TidalLikelist.RemoveAll(musicInfo => url == musicInfo.URL);
                    }

                    A31MusicModel.Save();
                }
                else
                {
                    // In this branch the model is saved only when an entry is actually added or
                    // after a removal; a duplicate add skips the save.
                    like.IsSelected = !like.IsSelected;
                    if (like.IsSelected)
                    {
                        if (A31MusicModel.Current.LoveMusicInfoList.Find(musicInfo => url == musicInfo.URL) == null)
                        {
                            A31MusicModel.Current.LoveMusicInfoList.Add(new MusicInfo()
                            {
                                Title = title.Text,
                                URL = url,
                                Artist = artist,
                                Album = album
                            });
                            A31MusicModel.Save();
                        }
                    }
                    else
                    {
                        A31MusicModel.Current.LoveMusicInfoList.RemoveAll(musicInfo => musicInfo.URL == url);
                        A31MusicModel.Save();
                    }
                }
                // After every like tap the whole current model is also serialized to JSON and
                // written to a file named "A31_" plus the device IP address.
                FileUtils.WriteFileByBytes("A31_" + A31MusicModel.Current.IPAddress, CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(A31MusicModel.Current)));
            };
            // Placed in the name row between the like button and the source icon; nothing in this
            // file sets its text.
            a31sourceName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(230),
                Gravity = Gravity.CenterVertical
            };
            name_source.AddChidren(a31sourceName);
            // Its image is chosen on every poll tick by showSourcePage.
            currentsource = new Button()
            {
                Width = Application.GetRealWidth(61),
                Height = Application.GetRealHeight(81),
                X = Application.GetRealWidth(558),
                Gravity = Gravity.CenterVertical
            };
            name_source.AddChidren(currentsource);

            // Radius 165 is half of the 330 width and height, so the translucent frame draws as a
            // circle; the portrait inside uses 280 and 140 the same way.
            FrameLayout portraitFrame = new FrameLayout()
            {
                Width = Application.GetMinRealAverage(330),
                Height = Application.GetMinRealAverage(330),
                Y = Application.GetRealHeight(160),
                BackgroundColor = 0x30FFFFFF,
                Radius = (uint)Application.GetMinRealAverage(165),
                Gravity = Gravity.CenterHorizontal
            };
            middleFrameLayout.AddChidren(portraitFrame);

            portrait = new ImageView()
            {
                Width = Application.GetMinRealAverage(280),
                Height = Application.GetMinRealAverage(280),
                Radius = (uint)Application.GetMinRealAverage(140),
                Gravity = Gravity.Center,
                ImagePath = "MusicIcon/PlayPortrait.png"
            };
            portraitFrame.AddChidren(portrait);
            FrameLayout modelFrameLayot = new FrameLayout()
            {
                Height = Application.GetRealHeight(103),
                Y = Application.GetRealHeight(600)
            };
            middleFrameLayout.AddChidren(modelFrameLayot);
            mode = new Button()
            {
                Width = Application.GetRealWidth(94),
                Height = Application.GetRealHeight(82),
                X = Application.GetRealWidth(1),
                Gravity = Gravity.CenterVertical
            };
            modelFrameLayot.AddChidren(mode);
            mode.MouseDownEventHandler += Mode_MouseDownEventHandler;
            // Filled by the polling loop; the like handlers also store its current text as the
            // track Title.
            title = new TextView()
            {
                Width = Application.GetMinRealAverage(300),
                Height = Application.GetMinRealAverage(60),
                X = Application.GetRealWidth(170),
                Gravity = Gravity.CenterVertical,
                TextSize = 15,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            modelFrameLayot.AddChidren(title);

            musicartist = new Button()
            {
                Width = Application.GetMinRealAverage(300),
                Height = Application.GetMinRealAverage(60),
                X = Application.GetRealWidth(170),
                Y = Application.GetRealHeight(660),
                TextColor = SkinStyle.Current.MusicArtistTextColor
            };
            middleFrameLayout.AddChidren(musicartist);

            list = new Button()
            {
                Width = Application.GetRealWidth(106),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(533),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayList.png",
                Tag = A31MusicModel.Current.Name
            };
            modelFrameLayot.AddChidren(list);
            // Opens the queue page at once with a loading indicator, then fetches and parses the
            // device's current queue on a worker thread. The finally block hides the loader and
            // calls Musiclist on the main thread in every case, including the early returns and
            // swallowed errors, so the page always leaves the loading state.
            list.MouseUpEventHandler += (sender, e) =>
            {
                A31PlayList listMusic = new A31PlayList();
                MainPage.MainFrameLayout.AddChidren(listMusic);
                listMusic.InitFace();

                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    // Stays "List" unless the queue response is parsed far enough to read
                    // ListName.
                    string PlayListName = "List";
                    try
                    {
                        // These two sources clear the list and skip the device request; the list
                        // page then opens with an empty queue titled "List".
                        if (A31MusicModel.Current.A31PlayStatus.Source == "STATION-NETWORK")
                        {
                            A31MusicModel.Current.CurrentPlayMusicInfoList = new List<MusicInfo>();
                            return;
                        }
                        if (A31MusicModel.Current.A31PlayStatus.Source == "AIRPLAY")
                        {
                            A31MusicModel.Current.CurrentPlayMusicInfoList = new List<MusicInfo>();
                            return;
                        }
                        // getCurrentPlayList returns null on any network error; the parse that
                        // follows then fails, and the catch leaves an empty list.
                        string nowPlaymusicList = getCurrentPlayList();
                        // The list is replaced before parsing, so a failure partway leaves only
                        // the tracks added so far.
                        A31MusicModel.Current.CurrentPlayMusicInfoList = new List<MusicInfo>();
                        SecurityElement securityElement = Shared.SecurityElementParser.FromString(nowPlaymusicList);
                        // Walks down the first child at each level until it reaches a node with no
                        // children; that leaf's Text holds the queue as a nested XML document,
                        // which is parsed again for ListName and Tracks.
                        while (securityElement.Children != null)
                        {
                            securityElement = securityElement.Children[0] as SecurityElement;
                        }

                        PlayListName = Shared.SecurityElementParser.FromString(securityElement.Text).SearchForChildByTag("ListName").Text;
                        String sourceName = Shared.SecurityElementParser.FromString(securityElement.Text).SearchForChildByTag("ListInfo").SearchForTextOfTag("SourceName");

                        foreach (SecurityElement item in Shared.SecurityElementParser.FromString(securityElement.Text).SearchForChildByTag("Tracks").Children)
                        {
                            MusicInfo m = new MusicInfo();
                            m.URL = item.SearchForTextOfTag("URL").Replace("&", "&amp;amp;");
                            // Tracks whose Metadata is null or empty are skipped and never added
                            // to the list.
                            string Metadata = item.SearchForTextOfTag("Metadata");
                            m.SourceName = item.SearchForTextOfTag("Source");
                            if (!string.IsNullOrEmpty(Metadata))
                            {
                                // Metadata comes in two shapes: JSON, read into A31QQSong with
                                // album, title and creator, or an XML item whose dc:title,
                                // upnp:artist, upnp:album, res and song:albumid tags fill the
                                // matching fields.
                                if (A31MusicModel.IsJson(Metadata))
                                {
                                    A31QQSong songInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<A31QQSong>(Metadata);
                                    m.Album = songInfo.album;
                                    m.Title = songInfo.title;
                                    m.Artist = songInfo.creator;
                                }
                                else
                                {
                                    // The XML declaration is stripped and ampersands replaced
                                    // before the metadata text is handed to the parser.
                                    Metadata = Metadata.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "").Replace("&", "&amp;amp;");
                                    SecurityElement itemTracks = Shared.SecurityElementParser.FromString(Metadata).SearchForChildByTag("item");
                                    m.Title = itemTracks.SearchForTextOfTag("dc:title");
                                    m.Artist = itemTracks.SearchForTextOfTag("upnp:artist");
                                    m.Album = itemTracks.SearchForTextOfTag("upnp:album");
                                    m.Duration = itemTracks.SearchForTextOfTag("res");
                                    m.AlbumId = itemTracks.SearchForTextOfTag("song:albumid");
                                }
                                A31MusicModel.Current.CurrentPlayMusicInfoList.Add(m);

                            }
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            listMusic.Musiclist(PlayListName);
                        });
                    }
                });
            };
            FrameLayout playFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(130),
                Y = Application.GetRealHeight(710)
            };
            middleFrameLayout.AddChidren(playFrameLayout);
            // Shows elapsed time as mm:ss, written by the polling loop while status is "play".
            btnMusicplayTime = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(1),
                Gravity = Gravity.CenterVertical
            };
            playFrameLayout.AddChidren(btnMusicplayTime);
            btnTotalMusicTime = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(513),
                Gravity = Gravity.CenterVertical
            };
            playFrameLayout.AddChidren(btnTotalMusicTime);
            FrameLayout seekBarVolBackFrameLayout = new FrameLayout()
            {
                X = Application.GetRealWidth(120),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterVertical,
                Radius = (uint)Application.GetRealHeight(25)
            };
            playFrameLayout.AddChidren(seekBarVolBackFrameLayout);
            // The playback progress bar; the polling loop sets Progress as a percentage of the
            // track, and a finger release seeks the device.
            SeekBarVol = new HorizontalSeekBar()
            {
                Width = Application.GetRealWidth(374),
                Height = Application.GetRealHeight(50),
                Radius = (uint)Application.GetRealHeight(25),
                X = Application.GetRealWidth(13),
                Gravity = Gravity.CenterVertical,
                ProgressColor = 0xFFFE5E00,
                SleepTime = 1000,
                ThumbRadius = 3
            };
            seekBarVolBackFrameLayout.AddChidren(SeekBarVol);
            // Converts the release position into a seek time. Seconds equal Progress / Max *
            // totlen / 1000, with totlen in milliseconds. For example, Progress 50, Max 100 and
            // totlen "240000" give 120 s, which is minute 2 and second 0, sent as "00:02:00".
            // curpos is then set locally to 120000 ms so the next tick shows the new position
            // before the device reports it.
            SeekBarVol.MouseUpEventHandler += (sender, e) =>
            {
                int musictotlen = (int)(SeekBarVol.Progress * 1f / SeekBarVol.Max * int.Parse(A31MusicModel.Current.A31PlayStatus.totlen) / 1000f);
                int minute = musictotlen / 60;
                int second = musictotlen % 60;
                // Minutes and seconds are left-padded to two digits and prefixed with a zero hour
                // field to form hh:mm:ss.
                string result = "00:" + (minute.ToString().Length < 2 ? "0" + minute.ToString() : minute.ToString()) + ":" + (second.ToString().Length < 2 ? "0" + second.ToString() : second.ToString());
                A31MusicModel.Current.Seek(result);
                A31MusicModel.Current.A31PlayStatus.curpos = (DateTime.Parse(result) - DateTime.Parse("00:00:00")).TotalMilliseconds.ToString();
            };
            FrameLayout btnFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(130),
                Y = Application.GetRealHeight(830)
            };
            middleFrameLayout.AddChidren(btnFrameLayout);
            prev = new Button()
            {
                Width = Application.GetMinRealAverage(126),
                Height = Application.GetMinRealAverage(126),
                X = Application.GetRealWidth(115),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayPrve.png",
                SelectedImagePath = "MusicIcon/PlayPrveSelected.png"
            };
            btnFrameLayout.AddChidren(prev);
            // prev and next are highlighted only while pressed: selected on mouse down, cleared on
            // mouse up.
            prev.MouseDownEventHandler += (sender, e) =>
            {
                prev.IsSelected = true;
                A31MusicModel.Current.Previous();
            };
            prev.MouseUpEventHandler += (sender, e) =>
            {
                prev.IsSelected = false;
            };
            btnPlay = new Button()
            {
                Width = Application.GetMinRealAverage(159),
                Height = Application.GetMinRealAverage(127),
                X = Application.GetRealWidth(241),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/Playplay.png",
                SelectedImagePath = "MusicIcon/playmusicplaySelected.png"
            };
            btnFrameLayout.AddChidren(btnPlay);
            // Toggles play and pause from the button's own selected state and writes status
            // locally, so the next poll tick shows the new state without waiting for the device.
            btnPlay.MouseDownEventHandler += (sender, e) =>
            {
                if (btnPlay.IsSelected)
                {
                    btnPlay.IsSelected = false;
                    A31MusicModel.Current.Pause();
                    A31MusicModel.Current.A31PlayStatus.status = "pause";
                }
                else
                {
                    btnPlay.IsSelected = true;
                    A31MusicModel.Current.Play();
                    A31MusicModel.Current.A31PlayStatus.status = "play";
                }

            };
            next = new Button()
            {
                Width = Application.GetMinRealAverage(126),
                Height = Application.GetMinRealAverage(126),
                X = Application.GetRealWidth(400),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayNext.png",
                SelectedImagePath = "MusicIcon/PlayNextSelected.png"
            };
            btnFrameLayout.AddChidren(next);
            next.MouseDownEventHandler += (sender, e) =>
            {
                next.IsSelected = true;
                A31MusicModel.Current.Next();
            };
            next.MouseUpEventHandler += (sender, e) =>
            {
                next.IsSelected = false;
            };
            btnMute = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(1),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayMute.png",
                SelectedImagePath = "MusicIcon/PlayMuteSelected.png"
            };
            btnFrameLayout.AddChidren(btnMute);
            // Local captured by the mute handler, so it survives between presses; it starts at 30,
            // which is the level restored if unmute happens without a mute through this button
            // first.
            int beforVol = 30;
            // Muting first saves the slider position and then sends volume 0; unmuting sends the
            // saved value back. The poll loop drives the slider to 0 while IsMute is reported.
            btnMute.MouseDownEventHandler += (sender, e) =>
            {
                btnMute.IsSelected = !btnMute.IsSelected;
                if (btnMute.IsSelected)
                {
                    A31MusicModel.Current.A31PlayStatus.vol = "0";
                    beforVol = horizontalSeekBarVol.Progress;
                    A31MusicModel.Current.ControlVolume(0);
                }
                else
                {
                    A31MusicModel.Current.A31PlayStatus.vol = beforVol.ToString();
                    A31MusicModel.Current.ControlVolume(beforVol);
                }
            };
            btnMusicvol = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(532),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
                SelectedImagePath = "MusicIcon/PlayVoiceSelected.png"
            };
            btnFrameLayout.AddChidren(btnMusicvol);
            // Shows or hides the volume row by moving the whole middle frame up 100 scaled units
            // when selected and back down when cleared.
            btnMusicvol.MouseDownEventHandler += (sender, e) =>
            {
                Button button = sender as Button;
                if (button.IsSelected)
                {
                    button.IsSelected = false;
                    middleFrameLayout.Y += Application.GetRealHeight(100);
                }
                else
                {
                    button.IsSelected = true;
                    middleFrameLayout.Y -= Application.GetRealHeight(100);
                }
            };

            // Volume row at Y 990 inside the middle frame, with minus and plus buttons around the
            // volume slider.
            FrameLayout volFrameLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(990)
            };
            middleFrameLayout.AddChidren(volFrameLayout);
            Button redbtnMusicvol = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(1),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/redvol.png",
                SelectedImagePath = "MusicIcon/Selectedredvol.png"
            };
            volFrameLayout.AddChidren(redbtnMusicvol);

            Button addbtnMusicvo = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(532),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/addvol.png",
                SelectedImagePath = "MusicIcon/Selectedaddvol.png"
            };
            volFrameLayout.AddChidren(addbtnMusicvo);
            FrameLayout seekBarVolFrameLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(460),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(90)
            };
            volFrameLayout.AddChidren(seekBarVolFrameLayout);
            // Volume slider with Max 100; the polling loop keeps it in step with the reported vol
            // and mute state.
            horizontalSeekBarVol = new HorizontalSeekBar()
            {
                Width = Application.GetRealWidth(434),
                Height = Application.GetRealHeight(50),
                Radius = (uint)Application.GetRealHeight(25),
                X = Application.GetRealWidth(13),
                Gravity = Gravity.CenterVertical,
                ProgressColor = 0xFFFE5E00,
                Max = 100,
                SleepTime = 1000,
                ThumbRadius = 9
            };
            seekBarVolFrameLayout.AddChidren(horizontalSeekBarVol);
            // Every change, whether dragged or set from code, sends the new level to the device
            // and mirrors it into the status vol string.
            horizontalSeekBarVol.ProgressChanged += (sender, e) =>
            {
                A31MusicModel.Current.ControlVolume(horizontalSeekBarVol.Progress);
                A31MusicModel.Current.A31PlayStatus.vol = horizontalSeekBarVol.Progress.ToString();
            };
            // Static hook for volume changes from outside this page; it moves the slider and sends
            // the level. On a phone it ignores changes while the source is BLUETOOTH.
            // RemoveFromParent resets it to null.
            Volume.VolumeChange = (volume) =>
            {
                if (Application.DeviceType == Device.Phone && A31MusicModel.Current.A31PlayStatus.Source == "BLUETOOTH")
                    return;
                horizontalSeekBarVol.Progress = volume;
                A31MusicModel.Current.ControlVolume(horizontalSeekBarVol.Progress);
                A31MusicModel.Current.A31PlayStatus.vol = horizontalSeekBarVol.Progress.ToString();
            };
            // Each release raises the volume by 1, clamped to 100. At 100, 100 + 1 = 101 becomes
            // 100, so the device is sent 100 again. The minus button below mirrors this with a
            // floor of 0.
            addbtnMusicvo.MouseUpEventHandler += (sender, e) =>
            {
                addbtnMusicvo.IsSelected = false;
                int i = horizontalSeekBarVol.Progress + 1;
                if (i > 100)
                {
                    i = 100;
                }
                A31MusicModel.Current.ControlVolume(i);
                A31MusicModel.Current.A31PlayStatus.vol = i.ToString();
                horizontalSeekBarVol.Progress = i;

            };
            addbtnMusicvo.MouseDownEventHandler += (sender, e) =>
            {
                addbtnMusicvo.IsSelected = true;
            };
            redbtnMusicvol.MouseUpEventHandler += (sender, e) =>
            {
                redbtnMusicvol.IsSelected = false;
                int i = horizontalSeekBarVol.Progress - 1;
                if (i < 0)
                {
                    i = 0;
                }
                A31MusicModel.Current.ControlVolume(i);
                A31MusicModel.Current.A31PlayStatus.vol = i.ToString();
                horizontalSeekBarVol.Progress = i;
            };
            redbtnMusicvol.MouseDownEventHandler += (sender, e) =>
            {
                redbtnMusicvol.IsSelected = true;
            };
        }
        /// <summary>
        /// Posts a SOAP BrowseQueue request for "CurrentQueue" to /upnp/control/PlayQueue1 at the
        /// device's IP address and Port, and returns the response body decoded as UTF-8. Any
        /// exception from the request or decode gives null.
        /// </summary>
        string getCurrentPlayList()
        {

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\"encoding=\"utf-8\"?>");
            sb.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
            sb.AppendLine("<s:Body>");
            sb.AppendLine("<u:BrowseQueue xmlns:u=\"urn:schemas-wiimu-com:service:PlayQueue:1\">");
            sb.AppendLine("<QueueName>CurrentQueue</QueueName>");
            sb.AppendLine("</u:BrowseQueue>");
            sb.AppendLine("</s:Body>");
            sb.AppendLine("</s:Envelope>");



            MyWebClient client = new MyWebClient();
            // The SOAPACTION header names the same service and action as the envelope body; the
            // receiving service uses it to dispatch the call.
            client.Headers.Add("SOAPACTION", "\"urn:schemas-wiimu-com:service:PlayQueue:1#BrowseQueue\"");
            client.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
            try
            {
                byte[] response = client.UploadData(new Uri("http://" + A31MusicModel.Current.IPAddress + ":" + A31MusicModel.Current.Port + "/upnp/control/PlayQueue1"), "POST", Encoding.UTF8.GetBytes(sb.ToString()));
                return Encoding.UTF8.GetString(response, 0, response.Length);
            }
            catch
            {

            }
            return null;

        }


        /// <summary>
        /// Cycles loop mode 0 to 1 to 2 and back to 0, and maps any other value to 0. It updates
        /// the status field and icon at once, then sends "loopmode:" with the new value. The
        /// polling loop reapplies the icon from loop every second, so the button and status stay in
        /// step.
        /// </summary>
        private void Mode_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;
            switch (A31MusicModel.Current.A31PlayStatus.loop)
            {
                case "0":
                    A31MusicModel.Current.A31PlayStatus.loop = "1";
                    button.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png";
                    button.IsSelected = false;
                    break;
                case "1":
                    A31MusicModel.Current.A31PlayStatus.loop = "2";
                    button.UnSelectedImagePath = "MusicIcon/playModesuijiplay.png";
                    button.IsSelected = false;
                    break;
                case "2":
                    A31MusicModel.Current.A31PlayStatus.loop = "0";
                    button.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                    button.IsSelected = false;
                    break;
                default:
                    A31MusicModel.Current.A31PlayStatus.loop = "0";
                    button.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                    button.IsSelected = false;
                    break;
            }
            // Sent after the switch so the command carries the new mode; for example, loop "2"
            // becomes "0" and sends "loopmode:0".
            sendCommand("loopmode:" + A31MusicModel.Current.A31PlayStatus.loop);
        }

        /// <summary>
        /// Polling loop that runs once a second on a background thread until the page is left
        /// (isExit). All UI work is posted to the main thread, and any exception in a tick is
        /// swallowed so the loop keeps going.
        /// </summary>
        void timerUpdateStatus()
        {
            // album and artist below are local to the thread and hold the last values seen, so the
            // portrait lookup runs only when either changes, not on every tick.
            timerThread = new Thread((obj) =>
            {
                string album = null;
                string artist = null;
                while (!isExit)
                {
                    // While the app is in the background the loop only sleeps, posting no UI work,
                    // and resumes when IsBackground clears.
                    if (SharedMethod.SharedMethod.IsBackground)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    // The whole refresh runs on the main thread inside one try; the first failure,
                    // such as an unparsable totlen, vol or curpos, skips the rest of that tick's
                    // updates.
                    Application.RunOnMainThread(() =>
                    {
                        try
                        {
                            if (A31MusicModel.Current.A31PlayStatus.Album != album || A31MusicModel.Current.A31PlayStatus.Artist != artist)
                            {
                                album = A31MusicModel.Current.A31PlayStatus.Album;
                                artist = A31MusicModel.Current.A31PlayStatus.Artist;
                                // A cached image is tried first under this prefix plus the album,
                                // then plus the artist. If neither file exists, the default
                                // portrait is shown and a download runs on a worker; its path is
                                // applied on the main thread only when non-null.
                                string dirPath = "MusicImage/AlbumArtistImage_";


                                if (FileUtils.Exists(dirPath + A31MusicModel.Current.A31PlayStatus.Album))
                                {
                                    portrait.ImagePath = dirPath + A31MusicModel.Current.A31PlayStatus.Album;
                                }
                                else if (FileUtils.Exists(dirPath + A31MusicModel.Current.A31PlayStatus.Artist))
                                {
                                    portrait.ImagePath = dirPath + A31MusicModel.Current.A31PlayStatus.Artist;
                                }
                                else
                                {
                                    portrait.ImagePath = "MusicIcon/PlayPortrait.png";
                                    Task.Run(() =>
                                    {
                                        string imagePath = FileUtils.DownLoadImageFormBaidu(album, artist);
                                        if (imagePath != null)
                                        {
                                            Application.RunOnMainThread(() =>
                                            {
                                                portrait.ImagePath = imagePath;
                                            });
                                        }
                                    });
                                }

                            }
                            //总时长 
                            int totlen = int.Parse(A31MusicModel.Current.A31PlayStatus.totlen) / 1000;

                            int totalminute = totlen / 60;
                            int totalsecond = totlen % 60;
                            string totalmusictimeresult = (totalminute.ToString().Length < 2 ? "0" + totalminute.ToString() : totalminute.ToString()) + ":" + (totalsecond.ToString().Length < 2 ? "0" + totalsecond.ToString() : totalsecond.ToString());
                            btnTotalMusicTime.Text = totalmusictimeresult;
                            //设备名
                            setName.Text = A31MusicModel.Current.Name;

                            switch (A31MusicModel.Current.A31PlayStatus.loop)
                            {
                                case "1":
                                    mode.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png";
                                    break;
                                case "2":
                                    mode.UnSelectedImagePath = "MusicIcon/playModesuijiplay.png";
                                    break;
                                case "0":
                                    mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                    break;
                                default:
                                    mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                    break;
                            }

                            // Re-derives the like state each tick from the same list choice as the
                            // like handler, but matches on Title rather than URL, so a track whose
                            // Title matches an entry shows as liked even when its URL differs.
                            if (A31MusicModel.Current.A31PlayStatus.Source == "RADIO-NETWORK")
                            {
                                if (A31MusicModel.Current.CnLoveRadioInfoList.Find(like => like.Title == title.Text) != null)
                                {
                                    this.like.IsSelected = true;
                                }
                                else
                                {
                                    this.like.IsSelected = false;
                                }
                            }
                            else if (A31MusicModel.Current.A31PlayStatus.playSource == "Tidal")
                            {
                                if (A31MusicModel.Current.TidalLikelist.Find(like => like.Title == title.Text) != null)
                                {
                                    this.like.IsSelected = true;
                                }
                                else
                                {
                                    this.like.IsSelected = false;
                                }
                            }
                            else
                            {
                                if (A31MusicModel.Current.LoveMusicInfoList.Find(like => like.Title == title.Text) != null)
                                {
                                    this.like.IsSelected = true;
                                }
                                else
                                {
                                    this.like.IsSelected = false;
                                }
                            }

                            // A reported mute forces the slider to 0; setting Progress raises
                            // ProgressChanged, which also sends volume 0.
                            if (A31MusicModel.Current.A31PlayStatus.IsMute)
                            {
                                btnMute.IsSelected = true;
                                horizontalSeekBarVol.Progress = 0;
                            }
                            else
                            {

                                btnMute.IsSelected = false;
                                // The reported volume is applied only when more than 1000 ms have
                                // passed since A31MusicModel.ProgressDateTime; within that second
                                // the slider keeps its own value.
                                if ((DateTime.Now - A31MusicModel.ProgressDateTime).TotalMilliseconds > 1000)
                                {
                                    horizontalSeekBarVol.Progress = int.Parse(A31MusicModel.Current.A31PlayStatus.vol);
                                }
                            }
                            // Publishes the slider level through the static Volume.MusicVolume
                            // after each refresh.
                            Volume.MusicVolume = horizontalSeekBarVol.Progress;
                            Utlis.WriteLine(A31MusicModel.Current.Name + "播放音量：============" + A31MusicModel.Current.A31PlayStatus.vol);

                            // curpos is in milliseconds like totlen. For example, curpos 60 s of a
                            // 240 s track gives 60 * 100 / 240 = 25 on the progress bar. A totlen
                            // of 0 sets progress to 0 instead of dividing by zero.
                            int curpos = int.Parse(A31MusicModel.Current.A31PlayStatus.curpos) / 1000;
                            int minute = curpos / 60;
                            int second = curpos % 60;
                            string result = (minute.ToString().Length < 2 ? "0" + minute.ToString() : minute.ToString()) + ":" + (second.ToString().Length < 2 ? "0" + second.ToString() : second.ToString());
                            if (A31MusicModel.Current.A31PlayStatus.status == "play")
                            {
                                btnPlay.IsSelected = true;
                                btnMusicplayTime.Text = result;
                                if (totlen == 0)
                                {
                                    SeekBarVol.Progress = 0;
                                }
                                else
                                {
                                    SeekBarVol.Progress = (int)(curpos * 100.0 / totlen);
                                }
                            }
                            else
                            {
                                // When the status is anything but "play", the elapsed time shows
                                // "00:00" and the progress bar is left where it was.
                                btnPlay.IsSelected = false;
                                btnMusicplayTime.Text = "00:00";
                            }
                            title.Text = A31MusicModel.Current.A31PlayStatus.Title == null ? "Unkown" : A31MusicModel.Current.A31PlayStatus.Title;
                            musicartist.Text = A31MusicModel.Current.A31PlayStatus.Artist == null ? "Unkown" : A31MusicModel.Current.A31PlayStatus.Artist.Trim();
                            // Runs last so the source-based enable states are applied after the
                            // like, mute and play selections of this tick.
                            showSourcePage();
                        }
                        catch
                        {

                        }
                    });
                    Thread.Sleep(1000);
                }
            })
            { IsBackground = true };
            timerThread.Start();
        }
        /// <summary>
        /// Assigned by timerUpdateStatus and aborted by RemoveFromParent; it stays null until Show
        /// runs, and the null check in RemoveFromParent covers that.
        /// </summary>
        Thread timerThread;
        /// <summary>
        /// Fire-and-forget player command: a worker sends an HTTP GET to
        /// /httpapi.asp?command=setPlayerCmd: plus the argument on the device's IP address. No port
        /// is given, so HTTP's default port is used, unlike getCurrentPlayList. The response and
        /// any exception are dropped.
        /// </summary>
        void sendCommand(string coutn)
        {

            Task.Run(() =>
            {
                MyWebClient client = new MyWebClient();
                try
                {
                    client.DownloadData(new Uri("http://" + A31MusicModel.Current.IPAddress + "/httpapi.asp?command=setPlayerCmd:" + coutn));
                }
                catch (Exception)
                {

                }
            });
        }
    }
}
