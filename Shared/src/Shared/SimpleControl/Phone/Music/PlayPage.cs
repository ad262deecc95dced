/*
 * Builds a full-screen music player page for one MusicModel and keeps it in step with a music
 * device. Show lays out the header, artwork, title, progress bar, transport buttons and a volume
 * slider, and wires their handlers. It then relies on readStatus, a background loop that redraws
 * the controls once a second on the main thread from the shared model. Button handlers change the
 * model's fields directly and push text commands through send, so the next redraw shows the user's
 * action at once. A static field remembers the page last shown, and the loop ends once the page
 * has no parent.
 */
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// A player page that is attached to a parent, then filled by Show; the source can be switched
    /// afterwards through SourceId.
    /// </summary>
    class PlayPage : FrameLayout
    {
        //播放界面单例
        static PlayPage currentPlayMusic;
        //SDCard 音源
      
        private Button sourceName = new Button {
            Width = Application.GetRealWidth(200),
            Height = Application.GetRealHeight(60),
            X = Application.GetRealWidth(230),
            Y = Application.GetRealHeight(45)
        };
        //播放键
        private Button btnPlay = new Button
        {
            Width = Application.GetRealWidth(159),
            Height = Application.GetRealHeight(127),

            X = Application.GetRealWidth(260),

            Gravity = Gravity.CenterV,
            UnSelectedImagePath = "MusicIcon/Playplay.png",
            SelectedImagePath = "MusicIcon/playmusicplaySelected.png",
        };
        //播放时间
        private Button btnMusicplayTime = new Button
        {
            Width = Application.GetRealWidth(126),
            Height = Application.GetRealHeight(126),

            X = Application.GetRealWidth(10),
             Y= Application.GetRealHeight(690),
        };
        //结束时间
        private Button btnTotalMusicTime = new Button
        {
            Width = Application.GetRealWidth(126),
            Height = Application.GetRealHeight(126),

            X = Application.GetRealWidth(520),
            Y = Application.GetRealHeight(690)
        };
        //进度条
        private Button progressMaxButton = new Button
        {
            Height = Application.GetRealHeight(4),
            Radius = (uint)Application.GetRealHeight(2),
            Gravity = Gravity.CenterV,
            BackgroundColor = 0xff33292a,

        };
        /// <summary>
        /// The filled part of the progress bar. readStatus sets its Width as a share of
        /// progressMaxButton's width, and it starts at 0.
        /// </summary>
        private Button progressButton = new Button
        {
            Width = 0,
            Height = Application.GetRealHeight(4),
            Radius = (uint)Application.GetRealHeight(2),
            Gravity = Gravity.CenterV,
            BackgroundColor = 0xffffca00,
        };
        //播放栏
        private Button title = new Button
        {
            Width = Application.GetMinRealAverage(350),
            Height = Application.GetMinRealAverage(60),
            TextSize = 15,

            X = Application.GetRealWidth(150),
            Y = Application.GetRealHeight(617),
        };
        //静音                                                      
        private Button btnMute = new Button
        {
            Width = Application.GetRealWidth(107),
            Height = Application.GetRealHeight(127),

            X = Application.GetRealWidth(15),

            Gravity = Gravity.CenterV,
            UnSelectedImagePath = "MusicIcon/PlayMute.png",
            SelectedImagePath = "MusicIcon/PlayMuteSelected.png",
        };
        //音量滑动条
        private HorizontalSeekBar horizontalSeekBarVol = new HorizontalSeekBar
        {
            Width = Application.GetRealWidth(464),
            Height = Application.GetRealHeight(50),
            Radius = (uint)Application.GetRealHeight(25),

            X = Application.GetRealWidth(13),
            Gravity = Gravity.CenterV,
            BackgroundColor = 0xff33292a,

            ProgressColor = 0xffffca00,

            Max = 79

        };
        //循环
        Button mode = new Button
        {
            Width = Application.GetRealWidth(94),
            Height = Application.GetRealHeight(82),
            X = Application.GetRealWidth(18),
            Y = Application.GetRealHeight(602),


        };
        //喜爱
        Button like = new Button
        {
            Width = Application.GetRealWidth(106),
            Height = Application.GetRealHeight(103),

            X = Application.GetRealWidth(10),
            Y = Application.GetRealHeight(27),
            UnSelectedImagePath = "MusicIcon/PlayLike.png",
            SelectedImagePath = "MusicIcon/PlayLikeSelected.png",

        };
        //列表
        Button list = new Button
        {
            Width = Application.GetRealWidth(106),
            Height = Application.GetRealHeight(103),

            X = Application.GetRealWidth(540),
            Y = Application.GetRealHeight(597),
            UnSelectedImagePath = "MusicIcon/PlayList.png",

        };
        //上一首
        private Button prve = new Button
        {
            Width = Application.GetRealWidth(126),
            Height = Application.GetRealHeight(126),
            X = Application.GetRealWidth(127),

            Gravity = Gravity.CenterV,
            UnSelectedImagePath = "MusicIcon/PlayPrve.png",
            SelectedImagePath = "MusicIcon/PlayPrveSelected.png",
        };
        //下一首
        private Button next = new Button
        {
            Width = Application.GetRealWidth(126),
            Height = Application.GetRealHeight(126),

            X = Application.GetRealWidth(430),
            Gravity = Gravity.CenterV,
            UnSelectedImagePath = "MusicIcon/PlayNext.png",
            SelectedImagePath = "MusicIcon/PlayNextSelected.png",
        };
       

        //current Music Model
        MusicModel currentMusicModel;


        /// <summary>
        /// The volume restored when mute is turned off. Muting overwrites it with the current level
        /// first. "30" is sent only when the first tap unmutes, for example when the device already
        /// reports 79 on opening, which makes readStatus preselect the mute button.
        /// </summary>
        string beforeVol = "30";

        /// <summary>
        /// Sets the source label and enables or dims like, list, previous, next and mode for the
        /// model's SourceID. "1" and "2" enable all five buttons. "6" and "9" disable all five at
        /// half alpha. "8" keeps only previous and next. Any other ID leaves the label and buttons
        /// as they were. It is called on every refresh tick.
        /// </summary>
        void showSourcePage()
        {
            switch (currentMusicModel.SourceID)
            {
                
                case "1":
                    sourceName.TextID = R.MyInternationalizationString.SDcard;
                    like.Alpha = 1;
                    like.Enable = true;
                    list.Alpha = 1;
                    list.Enable = true;
                    prve.Alpha = 1;
                    prve.Enable = true;
                    next.Alpha = 1;
                    next.Enable = true;
                    mode.Alpha = 1;
                    mode.Enable = true;


                    break;
                case "2":
                    sourceName.TextID = R.MyInternationalizationString.NAS;
                    like.Alpha = 1;
                    like.Enable = true;
                    list.Alpha = 1;
                    list.Enable = true;
                    prve.Alpha = 1;
                    prve.Enable = true;
                    next.Alpha = 1;
                    next.Enable = true;
                    mode.Alpha = 1;
                    mode.Enable = true;
                    break;
                case "6":
                    sourceName.TextID = R.MyInternationalizationString.MusicCD;
                    like.Alpha = 0.5f;
                    like.Enable = false;
                    list.Alpha = 0.5f;
                    list.Enable = false;
                    prve.Alpha = 0.5f;
                    prve.Enable = false;
                    next.Alpha = 0.5f;
                    next.Enable = false;
                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;
                case "8":
                    sourceName.TextID = R.MyInternationalizationString.Musicbluetooth;
                    like.Alpha = 0.5f;
                    like.Enable = false;
                    list.Alpha = 0.5f;
                    list.Enable = false;
                    prve.Alpha = 1;
                    prve.Enable = true;
                    next.Alpha = 1;
                    next.Enable = true;
                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;  
                case "9":
                    sourceName.TextID = R.MyInternationalizationString.MusicFD;
                    like.Alpha = 0.5f;
                    like.Enable = false;
                    list.Alpha = 0.5f;
                    list.Enable = false;
                    prve.Alpha = 0.5f;
                    prve.Enable = false;
                    next.Alpha = 0.5f;
                    next.Enable = false;
                    mode.Alpha = 0.5f;
                    mode.Enable = false;
                    break;
             


            }



        }
        /// <summary>
        /// This property is write-only. It stores the value as a string and sends a source switch
        /// only when the value differs from the model's SourceID; for example, 2 gives "*Z1SRC2".
        /// It reads currentMusicModel, so set it only after Show.
        /// </summary>
        public int SourceId { set {if (currentMusicModel.SourceID != value.ToString()) { currentMusicModel.SourceID = value.ToString(); send("*Z1SRC" + value.ToString()); } } }
        /// <summary>
        /// The page must already be attached to a parent: readStatus starts here, and its loop
        /// returns as soon as Parent is null. playListmusic is used only by the list button, which
        /// replaces it for SD card and NAS sources.
        /// </summary>
        public void Show(MusicModel musicModel, List<KeyAndValue> playListmusic)
        {
            // This is true only when this same instance was shown before. The page then held in
            // currentPlayMusic is detached before this one registers itself.
            if (currentMusicModel != null)
            {
                currentPlayMusic.RemoveFromParent();
            }
            currentPlayMusic = this;
            currentMusicModel = musicModel;
            // The loop starts before any control is added. Its first redraw comes only after a
            // one-second sleep, by which time the layout below is built.
            readStatus();
         



            //BACKGROUND TOP
            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });//顶部
            FrameLayout sefoncTop = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };//第二导航栏
            this.AddChidren(sefoncTop);
            Button back = new Button { Width = Application.GetMinRealAverage(72), Height = Application.GetMinRealAverage(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterV, UnSelectedImagePath = "MusicIcon/PlayBack.png" };
            sefoncTop.AddChidren(back);
            // Clears the static reference and detaches the page, so the refresh loop sees no
            // parent on its next check and stops.
            back.MouseDownEventHandler += delegate
            {
                currentPlayMusic = null;
                this.RemoveFromParent();
            };
            sefoncTop.AddChidren(new Button
            {
                Width = Application.GetMinRealAverage(300),

                Height = Application.GetMinRealAverage(60),
                Text = musicModel.Name,
                TextSize = 15,
                Gravity = Gravity.CenterH,
                TextColor = SkinStyle.Current.MusicTextColor,


            }
            );
            Button set = new Button
            {
                Width = Application.GetRealWidth(76),
                Height = Application.GetRealHeight(66),
                X = Application.GetRealWidth(550),
               
                UnSelectedImagePath = "MusicIcon/PlayMusicset.png",
                Gravity = Gravity.CenterV,
                Tag = musicModel
            };
            // The settings button, source label, mode button and list button are added only for
            // MusicType 1. Their handlers are still attached for every type.
            if (musicModel.MusicType == 1)
            {
                sefoncTop.AddChidren(set);
            }
            // Opens a SourcePage on the main frame for the model stored in the button's Tag.
            set.MouseDownEventHandler += delegate
            {
                SourcePage sourcePage = new SourcePage();
                MainPage.MainFrameLayout.AddChidren(sourcePage);
                sourcePage.Show((MusicModel)set.Tag);

            };
            FrameLayout middleFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(1100), Y = sefoncTop.Bottom, BackgroundImagePath = "MusicIcon/PlayBackgroun.png" };
            this.AddChidren(middleFrameLayout);
            // sefoncTop was added before middleFrameLayout. Bringing it to the front keeps it
            // above the middle area when that area is moved up to show the volume row.
            sefoncTop.BringToFront();
            if (musicModel.MusicType == 1)
            {
                middleFrameLayout.AddChidren(sourceName);
            }
            Button btnLeft = new Button
            {
                Width = Application.GetRealWidth(392),
                Height = Application.GetRealHeight(392),
                X = Application.GetRealWidth(120),
                Y = Application.GetRealHeight(150),
                UnSelectedImagePath = "MusicIcon/PlayPortrait.png"
            };
            middleFrameLayout.AddChidren(btnLeft);

            like.Tag = musicModel;
            // Favourites are keyed by the type, list and song numbers joined as strings. Toggling
            // on adds an entry, with ".mp3" removed from the name, only if that key is absent.
            // Toggling off removes the first entry with that key.
            like.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  like.IsSelected = !(like.IsSelected);
                  string number=currentMusicModel.curTypeNumber+currentMusicModel.curListNumber+currentMusicModel.curSongNumber;
                  if (like.IsSelected)
                  {
                      if (currentMusicModel.LovePlayList.Find(song => song.number == number) == null)
                      {
                          currentMusicModel.LovePlayList.Add(new KeyAndValue { number = number,  name =currentMusicModel.curPlayMusicName.Replace(".mp3","")});
                      }
                  }
                  else
                  {
                      for (int i = 0; i < currentMusicModel.LovePlayList.Count; i++)
                      {
                          if (currentMusicModel.LovePlayList[i].number == number)
                          {
                              currentMusicModel.LovePlayList.RemoveAt(i);
                              break;
                          }

                      }
                  }
                 

                  // Saves by writing the entire current room as UTF-8 JSON to the file "Room_"
                  // followed by the room name.
                  FileUtils.WriteFileByBytes("Room_" + Room.CurrentRoom.Name, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(Room.CurrentRoom)));

              };
            if (musicModel.MusicType == 1)
            {
                middleFrameLayout.AddChidren(mode);
            }
           
            mode.MouseDownEventHandler += Mode_MouseDownEventHandler;
            middleFrameLayout.AddChidren(title);//播放欄



            list.Tag = musicModel.Name;
            if (musicModel.MusicType == 1)
            {
                middleFrameLayout.AddChidren(list);//播放列表

            }
            // Opens a ListPage over the main frame. For SD card ("1") and NAS ("2"), the list is
            // rebuilt from the full song list, keeping songs whose number starts with the current
            // type and list numbers. For other sources, the list passed to Show is used. The
            // captured parameter is reassigned, so it keeps the last filtered list.
            list.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  Button listClose = (Button)sender;
                  ListPage listPage = new ListPage
                  {
                      Width = LayoutParams.MatchParent,
                      Height = LayoutParams.MatchParent
                  };
                  MainPage.MainFrameLayout.AddChidren(listPage);
                  if (currentMusicModel.SourceID=="1")
                  {
                      playListmusic = musicModel.SDCardSongList.FindAll(song => song.number.StartsWith(musicModel.curTypeNumber + musicModel.curListNumber));

                  }else if (currentMusicModel.SourceID == "2")
                  {
                      playListmusic = musicModel.NasSongList.FindAll(song => song.number.StartsWith(musicModel.curTypeNumber + musicModel.curListNumber));


                  }
                  
                  // int.Parse throws if SourceID is not numeric.
                  listPage.Musiclist(musicModel, playListmusic, musicModel.curMusicListName, int.Parse(currentMusicModel.SourceID));
              };
            middleFrameLayout.AddChidren(btnMusicplayTime);
            middleFrameLayout.AddChidren(btnTotalMusicTime);
            // This is the track between the two time labels. progressMaxButton is the full track,
            // and progressButton is added after it so it draws on top as the filled part.
            FrameLayout progressLayout = new FrameLayout
            {
                Width = Application.GetRealWidth(374),
                Height = Application.GetRealHeight(126),

                X = Application.GetRealWidth(150),
                Y = Application.GetRealHeight(690),

            };
            middleFrameLayout.AddChidren(progressLayout);

            progressLayout.AddChidren(progressMaxButton);
            progressLayout.AddChidren(progressButton);
            FrameLayout btnLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(130),
                Y = Application.GetRealHeight(830)
            };
            middleFrameLayout.AddChidren(btnLayout);
            btnLayout.AddChidren(prve);
            // The button stays selected only while pressed, for visual feedback. The command names
            // the current source, for example "*S1PREV" for SD card.
            prve.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  prve.IsSelected = true;
                  send("*S" + currentMusicModel.SourceID + "PREV");


              };
            prve.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                prve.IsSelected = false;
            };

            btnLayout.AddChidren(btnPlay);
            // This toggles playback. MusicType 2 switches the zone with "*Z1ON" and "*Z1OFF";
            // other types send PLAY or STOP for the current source, for example "*S2PLAY".
            // PlayStatus is set locally so the next redraw shows the change, and each redraw also
            // resets this toggle from PlayStatus.
            btnPlay.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  btnPlay.IsSelected = !btnPlay.IsSelected;
                  if (btnPlay.IsSelected)
                  {
                    
                      if (musicModel.MusicType==2)
                      {
                          send("*Z1ON");
                      }
                      else { send("*S" + currentMusicModel.SourceID + "PLAY"); }
                      
                      currentMusicModel.PlayStatus = MusicModel.Status.Play;

                  }
                  else
                  {
                     
                      if (musicModel.MusicType == 2)
                      {
                          send("*Z1OFF");
                      }
                      else { send("*S" + currentMusicModel.SourceID + "STOP"); }
                      
                      currentMusicModel.PlayStatus = MusicModel.Status.Stop;
                  }
                

              };
            // Works like previous: selected while pressed, and sends, for example, "*S2NEXT".
            next.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  next.IsSelected = true;
                  send("*S" + currentMusicModel.SourceID + "NEXT");



              };
            next.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  next.IsSelected = false;
              };
            btnLayout.AddChidren(next);//下一首 

            btnLayout.AddChidren(btnMute);
            //静音 

            btnMute.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  // Mute means device level 79, which the slider shows as position 0. The level
                  // before muting is kept in beforeVol and sent back on unmute. readStatus
                  // reselects this button whenever CurVol is "79", so the toggle follows the model
                  // as well as taps.
                  btnMute.IsSelected = !btnMute.IsSelected;
                  if (btnMute.IsSelected)
                  {
                      beforeVol = currentMusicModel.CurVol;
                      send("*Z1VOL79");
                      currentMusicModel.CurVol = "79";
                  }
                  else
                  {
                      send("*Z1VOL" + beforeVol );
                      currentMusicModel.CurVol = beforeVol;
                  }


              };

            //音量 .
            Button btnMusicvol = new Button
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),

                X = Application.GetRealWidth(540),

                Gravity = Gravity.CenterV,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
                SelectedImagePath = "MusicIcon/PlayVoiceSelected.png"
            };
            btnLayout.AddChidren(btnMusicvol);
            // Moves the whole middle area up by 100 scaled pixels on one tap and back down on the
            // next. The two moves must stay paired, or the layout ends up offset.
            btnMusicvol.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
              {
                  btnMusicvol.IsSelected = !btnMusicvol.IsSelected;
                  if (btnMusicvol.IsSelected)
                  {
                      middleFrameLayout.Y -= Application.GetRealHeight(100);

                  }
                  else
                  {
                      middleFrameLayout.Y += Application.GetRealHeight(100);
                  }

              };
            // Holds the volume icon and the slider, near the bottom of the 1100-high middle area.
            FrameLayout VolLayout = new FrameLayout
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),

                Y = Application.GetRealHeight(990)
            };
            middleFrameLayout.AddChidren(VolLayout);
            Button btnVol = new Button
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),

                X = Application.GetRealWidth(15),

                Gravity = Gravity.CenterV,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
            };
            VolLayout.AddChidren(btnVol);

            FrameLayout volbackground = new FrameLayout
            {
                Width = Application.GetRealWidth(490),
                Height = Application.GetRealHeight(50),

                Gravity = Gravity.CenterV,
                X = Application.GetRealWidth(120)
            };

            VolLayout.AddChidren(volbackground);
            volbackground.AddChidren(horizontalSeekBarVol);

            horizontalSeekBarVol.ProgressChanged += delegate (View sender, int p)
              {
                  // Converts the slider position back to device volume. For example, position 49
                  // sends VOL30. The volume is kept in the model, so the readStatus refresh shows
                  // it instead of the last reported one.
                  currentMusicModel.CurVol = (79 - p).ToString();
                  send("*Z1VOL" + (79 - p) );
              }
              ;
        }

        /// <summary>
        /// Advances playMode through 1, 2, 3, 4 and back to 1; any other value jumps to 3. The icon
        /// is set to match, and this mapping must agree with the one in readStatus. The device is
        /// then sent "MODE+" for the current source, and the local value is what the next redraw
        /// draws.
        /// </summary>
        private void Mode_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button mode = (Button)sender;
            switch (currentMusicModel.playMode)
            {
                case 1:
                    currentMusicModel.playMode = 2;
                    mode.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png";
                    mode.IsSelected = false;
                    break;
                case 2:
                    currentMusicModel.playMode = 3;
                    mode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                    mode.IsSelected = false;
                    break;
                case 3:
                    currentMusicModel.playMode = 4;
                    mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                    mode.IsSelected = false;
                    break;
                case 4:
                    currentMusicModel.playMode = 1;
                    mode.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png";
                    mode.IsSelected = false;
                    break;
                default:
                    currentMusicModel.playMode = 3;
                    mode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                    mode.IsSelected = false;
                    break;


            }
            send("*S" + currentMusicModel.SourceID + "MODE+");

        }

        /// <summary>
        /// Every command from this page passes through here. It stamps MyMusic.dateTime with the
        /// current time, encodes the text with MusicModel.MusiceBytes, and sends it as a
        /// ControlMusicModel command to the model's subnet and device.
        /// </summary>
        void send(string command)
        {
            MyMusic.dateTime = DateTime.Now;
            Control.ControlBytesSend(Command.ControlMusicModel, currentMusicModel.SubnetID, currentMusicModel.DeviceID, MusicModel.MusiceBytes(command));

        }
        /// <summary>
        /// Each pass checks Parent, sleeps one second, then queues a redraw on the main thread. The
        /// check comes before the sleep, so a page detached during the sleep still gets one more
        /// redraw. The redraw only reads the model; it does not write it.
        /// </summary>
        void readStatus()
        {
           

            Task.Run(() => {
                while (true)
                {
                    if (Parent == null)
                    {
                        return;
                    }
                    Thread.Sleep(1000);
                    Application.RunOnMainThread(() =>
                   {
                       
                           try
                           {
                               showSourcePage();
                               // musicTime is in tenths of a second. For example, "2450" gives 245
                               // s, which is 4 min 5 s, shown as "04:05". Minutes above 99 simply
                               // show more digits.
                               int totalMusicTime = int.Parse(currentMusicModel.musicTime) / 10;
                               int minuteCountMusicTime= totalMusicTime / 60;
                               int seconde = totalMusicTime % 60;
                               string totalMusicTimeString = (minuteCountMusicTime.ToString().Length < 2 ? "0" + minuteCountMusicTime : minuteCountMusicTime + "") + ":" + (seconde.ToString().Length < 2 ? "0" + seconde : seconde + "");

                               btnTotalMusicTime.Text = totalMusicTimeString;
                               title.Text = currentMusicModel.curPlayMusicName.Replace(".mp3","");
                               // The slider position is the inverse of the device level: CurVol
                               // "79" gives position 0, and "0" gives 79.
                               horizontalSeekBarVol.Progress = 79-int.Parse(currentMusicModel.CurVol);

                               switch (currentMusicModel.playMode)
                               {
                                   case 1:
                                       mode.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png";
                                       break;
                                   case 2:
                                       mode.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png";
                                       break;
                                   case 3:
                                       mode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                                       break;
                                   case 4:
                                       mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                       break;
                                   default:
                                       mode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                                       break;


                               }
                               // For SD card, the heart is selected when the key built from the
                               // type, list and song numbers is in LovePlayList. Sources other
                               // than 1 and 2 leave it as it was.
                               if (currentMusicModel.SourceID=="1")
                               {
                                   KeyAndValue found = currentMusicModel.LovePlayList.Find(like => like.number == currentMusicModel.curTypeNumber + currentMusicModel.curListNumber + currentMusicModel.curSongNumber);
                                   if (found == null)
                                   {
                                       like.IsSelected = false;

                                   }
                                   else
                                   {
                                       like.IsSelected = true;

                                   }

                               }else if(currentMusicModel.SourceID=="2") {
                                   // For NAS, the heart also shows whether the current song is in
                                   // the favourites.
                                   KeyAndValue found = currentMusicModel.LovePlayList.Find(like => like.number == currentMusicModel.curTypeNumber + currentMusicModel.curListNumber + currentMusicModel.curSongNumber);
                                   if (found == null)
                                   {
                                       like.IsSelected = false;

                                   }
                                   else
                                   {
                                       like.IsSelected = true;

                                   }
                               }
                               

                               // Mute follows the model: it is selected exactly when CurVol is
                               // "79".
                               btnMute.IsSelected = currentMusicModel.CurVol=="79"? true:false;

                               

                               if (currentMusicModel.PlayStatus == MusicModel.Status.Play)
                               {
                                   btnPlay.IsSelected = true;
                                   // Elapsed time is the last reported position, in tenths of a
                                   // second, plus the whole seconds since LastDateTime, so the
                                   // clock keeps moving between reports. For example, "1200"
                                   // reported 15 s ago gives 135 s, shown as "02:15". The result
                                   // is not capped at the total.
                                   int totalMusicPlay = int.Parse(currentMusicModel.musicPalyTime) / 10+(int)(DateTime.Now-currentMusicModel.LastDateTime).TotalSeconds;
                                   int minuteCountMusicPlay = totalMusicPlay / 60;
                                   int second = totalMusicPlay % 60;
                                   string totalMusicPlayString = (minuteCountMusicPlay.ToString().Length < 2 ? "0" + minuteCountMusicPlay : minuteCountMusicPlay + "") + ":" + (second.ToString().Length < 2 ? "0" + second : second + "");

                                   btnMusicplayTime.Text = totalMusicPlayString;

                                   if (totalMusicTime == 0)
                                   {
                                       progressButton.Width = 0;
                                   }
                                   else
                                   {
                                       // The bar fills the fraction of the full track width that
                                       // has played; 135 of 270 s fills half of progressMaxButton.
                                       // A zero total would divide by zero, so the bar is left
                                       // empty instead.
                                       progressButton.Width = (int)((totalMusicPlay * 1.0 / totalMusicTime) * progressMaxButton.Width);
                                   }
                               }
                               else
                               {
                                   // When not playing, both times show 00:00 and the bar is
                                   // emptied.
                                   btnPlay.IsSelected = false;


                                   progressButton.Width = 0;
                                   btnMusicplayTime.Text = "00:00";
                                   btnTotalMusicTime.Text = "00:00";
                               }

                           }
                           catch
                           {

                           }
                       


                       // This runs after the try block even when parsing failed, because any
                       // exception inside it is caught and ignored. For sources 8, 6 and 9, the
                       // title and times are overwritten on every tick and the bar is emptied.
                       if (currentMusicModel.SourceID == "8"|| currentMusicModel.SourceID=="6"|| currentMusicModel.SourceID == "9")
                       {
                           title.Text = "UnKown";
                           progressButton.Width = 0;
                           btnMusicplayTime.Text = "00:00";
                           btnTotalMusicTime.Text = "00:00";
                       }
                   });

                   
                }
            });

        }


    }
}
