/*
 * Builds a full-screen player page for one SonosMusic device and keeps it in step with that
 * device's sonosPlayStatus. Show stores the device and starts the refresh loop in readStatus. It
 * then lays out a top bar and a middle layer holding cover art, track text, a position bar,
 * transport buttons and a volume row. Control handlers send a numbered command through eventsend,
 * and most of them also write the expected result straight into sonosPlayStatus. readStatus
 * redraws the page from sonosPlayStatus once per second on the main thread for as long as the page
 * has a parent. Each redraw ends with showSourcePage, which decides which controls can be used.
 */
using System;

using System.Xml.Serialization;



using System.Threading.Tasks;
using System.Threading;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
   /// <summary>
   /// Apart from middleFrameLayout, every widget field stays null until Show builds it, so handlers
   /// and the refresh loop depend on Show having run.
   /// </summary>
   public class SonosPlay:FrameLayout
    {
    


        /// <summary>
        /// Created with the instance rather than inside Show, because the volume button handler
        /// moves this layer after layout by changing its Y.
        /// </summary>
        FrameLayout middleFrameLayout = new FrameLayout();

        Button next;
        Button prev;
        Button btnPlay;
        /// <summary>
        /// btnMusicplayTime and btnTotalMusicTime act only as text labels, showing elapsed and
        /// total track time as mm:ss.
        /// </summary>
        Button btnMusicplayTime;

        Button btnTotalMusicTime;
        TextView title;
        Button btnMute;
        Button btnMusicvol;
        /// <summary>
        /// horizontalSeekBarVol is the volume slider (Max 100), while SeekBarVol, despite its name,
        /// is the track position bar.
        /// </summary>
        HorizontalSeekBar horizontalSeekBarVol;
        HorizontalSeekBar SeekBarVol;
        Button mode;
        Button setName;
        Button musicartist;
        Button currentsource;

        ImageView portrait;

        /// <summary>
        /// The device whose status is shown and to which every command goes; it is set once at the
        /// start of Show and read by all handlers and by the refresh loop.
        /// </summary>
        SonosMusic currentSonosMusic;


        /// <summary>
        /// Called at the end of every refresh tick, so which controls are usable follows the latest
        /// playbackState.
        /// </summary>
        void showSourcePage()
        {
            // Everything is re-enabled first; without this reset, controls disabled during one
            // tick would stay disabled after the state changes back.
            prev.Alpha = 1f;
            prev.Enable = true;
            next.Alpha = 1f;
            next.Enable = true;
            mode.Alpha = 1f;
            mode.Enable = true;
            btnPlay.Alpha = 1f;
            btnPlay.Enable = true;
            btnMute.Alpha = 1f;
            btnMute.Enable = true;
            SeekBarVol.IsCanMove = true;
            SeekBarVol.Alpha = 1f;
            // When playbackState equals 4, prev, next, mode, play, mute and the position bar are
            // dimmed to half alpha and made inert; the volume controls stay usable.
            if(currentSonosMusic.sonosPlayStatus.playbackState==4)
            {
                prev.Alpha = 0.5f;
                prev.Enable = false;
                next.Alpha = 0.5f;
                next.Enable = false;
                mode.Alpha = 0.5f;
                mode.Enable = false;
                btnPlay.Alpha = 0.5f;
                btnPlay.Enable = false;
                btnMute.Alpha = 0.5f;
                btnMute.Enable = false;
                SeekBarVol.Alpha = 0.5f;
                SeekBarVol.IsCanMove = false;


            }
        


        }


        /// <summary>
        /// Builds the page for the given device; the caller should have already added this page to
        /// a parent, because the refresh loop runs only while Parent is non-null.
        /// </summary>
        public void Show(SonosMusic sonosMusic)
        {

            currentSonosMusic = sonosMusic;
            // Started before any widget exists; the first redraw comes only after the loop's
            // one-second sleep, by which time the layout below has normally been built.
            readStatus();


            // A 30-unit strip above the 100-unit top bar, so the middle layer starts at 130.
            Button btnTop = new Button() { Height = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(btnTop);



            FrameLayout topFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };

            this.AddChidren(topFrameLayout);




            setName = new Button() { TextColor = SkinStyle.Current.MusicTextColor };
            topFrameLayout.AddChidren(setName);


            Button setBtnPlayback = new Button() { Width = Application.GetMinRealAverage(72), Height = Application.GetMinRealAverage(89), X = Application.GetRealWidth(-1), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/PlayBack.png" };
            topFrameLayout.AddChidren(setBtnPlayback);

            // Detaching the page also ends the readStatus loop, which stops within about a second
            // once Parent becomes null.
            setBtnPlayback.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                this.RemoveFromParent();
            };


            //音乐设置
            Button btnMusicset = new Button() { Width = Application.GetRealWidth(76), Height = Application.GetRealHeight(66), X = Application.GetRealWidth(550), UnSelectedImagePath = "MusicIcon/PlayMusicset.png", Gravity = Gravity.CenterVertical, Tag = currentSonosMusic };
            topFrameLayout.AddChidren(btnMusicset);

            // Opens a SonosMusicSource page for the same device on top of
            // MainPage.MainFrameLayout, leaving this page in place underneath.
            btnMusicset.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                SonosMusicSource sonosMusicSource = new SonosMusicSource();

                MainPage.MainFrameLayout.AddChidren(sonosMusicSource);

                sonosMusicSource.Show(currentSonosMusic);
            };



            middleFrameLayout.Width = LayoutParams.MatchParent;
            middleFrameLayout.Height = Application.GetRealHeight(1106);

            middleFrameLayout.Y = topFrameLayout.Bottom;
            middleFrameLayout.BackgroundImagePath = "MusicIcon/PlayBackgroun.png";
            this.AddChidren(middleFrameLayout);

            // Keeps the top bar drawn above the middle layer, which can slide up by 100 units when
            // the volume row is toggled.
            topFrameLayout.BringToFront();

            FrameLayout playSourceFrameLayout = new FrameLayout() { Y = Application.GetRealHeight(25), Height = Application.GetRealHeight(106) };
            middleFrameLayout.AddChidren(playSourceFrameLayout);


            //音乐类型
            currentsource = new Button() { Width = Application.GetRealWidth(61), Height = Application.GetRealHeight(81), X = Application.GetRealWidth(558), Gravity = Gravity.CenterVertical };
            playSourceFrameLayout.AddChidren(currentsource);



            // A radius of half the side (165 of 330, and 140 of 280 for the image) turns the
            // square frame and the portrait into circles.
            FrameLayout portraitFrameLayout = new FrameLayout() { Width = Application.GetMinRealAverage(330), Height = Application.GetMinRealAverage(330), Y = Application.GetRealHeight(160), BackgroundColor = 0x30FFFFFF, Radius = (uint)Application.GetMinRealAverage(165), Gravity = Gravity.CenterHorizontal };
            middleFrameLayout.AddChidren(portraitFrameLayout);


            portrait = new ImageView() { Width = Application.GetMinRealAverage(280), Height = Application.GetMinRealAverage(280), Radius = (uint)Application.GetMinRealAverage(140), Gravity = Gravity.Center, ImagePath = "MusicIcon/PlayPortrait.png" };
            portraitFrameLayout.AddChidren(portrait);





            FrameLayout playMD5FrameLayout = new FrameLayout() { Height = Application.GetRealHeight(103), Y = Application.GetRealHeight(600) };
            middleFrameLayout.AddChidren(playMD5FrameLayout);


            //播放模式
            mode = new Button() { Width = Application.GetRealWidth(94), Height = Application.GetRealHeight(82), X = Application.GetRealWidth(1), Gravity = Gravity.CenterVertical };
            playMD5FrameLayout.AddChidren(mode);

            mode.MouseDownEventHandler += Mode_MouseDownEventHandler;
            
            //歌曲信息
            title = new TextView() { Width = Application.GetMinRealAverage(300), Height = Application.GetMinRealAverage(60), X = Application.GetRealWidth(170), Gravity = Gravity.CenterVertical, TextSize = 15, TextColor = SkinStyle.Current.MusicTextColor };
            playMD5FrameLayout.AddChidren(title);

            //歌手
            musicartist = new Button() { Width = Application.GetMinRealAverage(300), Height = Application.GetMinRealAverage(60), X = Application.GetRealWidth(170), Y = Application.GetRealHeight(660), TextColor = SkinStyle.Current.MusicArtistTextColor };
            middleFrameLayout.AddChidren(musicartist);




            FrameLayout playTimeFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(130), Y = Application.GetRealHeight(710) };
            middleFrameLayout.AddChidren(playTimeFrameLayout);



            //播放时长
            btnMusicplayTime = new Button() { Width = Application.GetRealWidth(126), Height = Application.GetRealHeight(126), X = Application.GetRealWidth(1), Gravity = Gravity.CenterVertical };
            playTimeFrameLayout.AddChidren(btnMusicplayTime);


            //歌曲时长
            btnTotalMusicTime = new Button() { Width = Application.GetRealWidth(126), Height = Application.GetRealHeight(126), X = Application.GetRealWidth(513), Gravity = Gravity.CenterVertical };
            playTimeFrameLayout.AddChidren(btnTotalMusicTime);


            //进度条
            FrameLayout SeekbarFrameLayout = new FrameLayout() { X = Application.GetRealWidth(120), Width = Application.GetRealWidth(400), Height = Application.GetRealHeight(50), Gravity = Gravity.CenterVertical, Radius = (uint)Application.GetRealHeight(25) };
            playTimeFrameLayout.AddChidren(SeekbarFrameLayout);
            SeekBarVol = new HorizontalSeekBar() { Width = Application.GetRealWidth(374), Height = Application.GetRealHeight(50), Radius = (uint)Application.GetRealHeight(25), X = Application.GetRealWidth(13), Gravity = Gravity.CenterVertical, ProgressColor = 0xFFFE5E00, SleepTime = 1000, ThumbRadius = 3 };
            SeekbarFrameLayout.AddChidren(SeekBarVol);

            // Seeking happens on release, not while dragging, so only one position command is sent
            // per gesture.
            SeekBarVol.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // Converts the bar position back to milliseconds; for example, with Max 100,
                // Progress 50 and durationMillis 245000 this gives 122500, sent as command 10, and
                // it is also stored locally so the next redraw starts from it.
                int seek = (int)(SeekBarVol.Progress * 1f / SeekBarVol.Max * currentSonosMusic.sonosPlayStatus.durationMillis);
                currentSonosMusic.eventsend(currentSonosMusic, 10, seek);
                currentSonosMusic.sonosPlayStatus.positionMillis = seek;
            };



            FrameLayout playSetFrameLayout = new FrameLayout() { Height = Application.GetRealHeight(130), Y = Application.GetRealHeight(830) };
            middleFrameLayout.AddChidren(playSetFrameLayout);


            //上一曲
            prev = new Button() { Width = Application.GetMinRealAverage(126), Height = Application.GetMinRealAverage(126), X = Application.GetRealWidth(115), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/PlayPrve.png", SelectedImagePath = "MusicIcon/PlayPrveSelected.png" };
            playSetFrameLayout.AddChidren(prev);


            // Previous and next both send command 2, with 0 for previous and 1 for next; the
            // selected state only highlights the button between press and release.
            prev.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
             {
                 prev.IsSelected = true;
                 currentSonosMusic.eventsend(currentSonosMusic, 2, 0);

             };

            prev.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                prev.IsSelected = false;
            };



            //播放
            btnPlay = new Button() { Width = Application.GetMinRealAverage(159), Height = Application.GetMinRealAverage(127), X = Application.GetRealWidth(241), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/Playplay.png", SelectedImagePath = "MusicIcon/playmusicplaySelected.png" };
            playSetFrameLayout.AddChidren(btnPlay);

            // Toggles on the button's own selected state: a selected button sends 0 with 2 and
            // sets playbackState 2, and an unselected one sends 0 with 1 and sets playbackState 1,
            // which the redraw treats as playing.
            btnPlay.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
               {

                   if (btnPlay.IsSelected)
                   {
                       btnPlay.IsSelected = false;
                        currentSonosMusic.eventsend(currentSonosMusic, 0, 2);
                        currentSonosMusic.sonosPlayStatus.playbackState = 2;

                   }
                   else
                   {
                        btnPlay.IsSelected = true;
                        currentSonosMusic.eventsend(currentSonosMusic, 0, 1);
                        currentSonosMusic.sonosPlayStatus.playbackState = 1;
                    }
               };



            //下一曲
            next = new Button() { Width = Application.GetMinRealAverage(126), Height = Application.GetMinRealAverage(126), X = Application.GetRealWidth(400), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/PlayNext.png", SelectedImagePath = "MusicIcon/PlayNextSelected.png" };

            playSetFrameLayout.AddChidren(next);
            next.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                next.IsSelected = true;
                currentSonosMusic.eventsend(currentSonosMusic, 2, 1);

            };
            next.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                next.IsSelected = false;
            };
            //静音
            btnMute = new Button() { Width = Application.GetRealWidth(107), Height = Application.GetRealHeight(127), X = Application.GetRealWidth(1), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/PlayMute.png", SelectedImagePath = "MusicIcon/PlayMuteSelected.png" };
            playSetFrameLayout.AddChidren(btnMute);
            // The new mute flag is stored locally and sent as command 29, with value 100 when
            // muting and 111 when unmuting; the redraw later resets the button from
            // sonosPlayStatus.mute.
            btnMute.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnMute.IsSelected = !btnMute.IsSelected;
                if (btnMute.IsSelected)
                {
                    currentSonosMusic.sonosPlayStatus.mute = true;
                    currentSonosMusic.eventsend(currentSonosMusic, 29, 100);
                }
                else
                {
                    currentSonosMusic.sonosPlayStatus.mute = false;
                    currentSonosMusic.eventsend(currentSonosMusic, 29, 111);
                }
            };
            btnMusicvol = new Button() { Width = Application.GetRealWidth(107), Height = Application.GetRealHeight(127), X = Application.GetRealWidth(532), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/PlayVoice.png", SelectedImagePath = "MusicIcon/PlayVoiceSelected.png" };
            playSetFrameLayout.AddChidren(btnMusicvol);

            // Each press moves the middle layer by 100 units, up when selecting and back down when
            // deselecting, so the two offsets cancel out and repeated presses cannot drift.
            btnMusicvol.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                Button volbtn = sender as Button;
                if (volbtn.IsSelected == true)
                {
                    volbtn.IsSelected = false;
                    middleFrameLayout.Y += Application.GetRealHeight(100);

                }
                else
                {
                    volbtn.IsSelected = true;
                    middleFrameLayout.Y -= Application.GetRealHeight(100);

                }
            };



            // The volume row sits lowest in the middle layer, at 990, which is why the layer is
            // shifted up to bring it into view.
            FrameLayout volFrameLayout = new FrameLayout() { Width = LayoutParams.MatchParent, Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(990) };
            middleFrameLayout.AddChidren(volFrameLayout);




            Button redbtnMusicvol = new Button() { Width = Application.GetRealWidth(107), Height = Application.GetRealHeight(127), X = Application.GetRealWidth(1), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/redvol.png", SelectedImagePath = "MusicIcon/Selectedredvol.png" };
            volFrameLayout.AddChidren(redbtnMusicvol);
            //加
            Button addbtnMusicvo = new Button() { Width = Application.GetRealWidth(107), Height = Application.GetRealHeight(127), X = Application.GetRealWidth(532), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/addvol.png", SelectedImagePath = "MusicIcon/Selectedaddvol.png" };
            volFrameLayout.AddChidren(addbtnMusicvo);


            //进度条
            FrameLayout seekVolFrameLayout = new FrameLayout() { Width = Application.GetRealWidth(460), Height = Application.GetRealHeight(50), Gravity = Gravity.CenterVertical, X = Application.GetRealWidth(90) };
            volFrameLayout.AddChidren(seekVolFrameLayout);
            horizontalSeekBarVol = new HorizontalSeekBar() { Width = Application.GetRealWidth(434), Height = Application.GetRealHeight(50), Radius = (uint)Application.GetRealHeight(25), X = Application.GetRealWidth(13), Gravity = Gravity.CenterVertical, ProgressColor = 0xFFFE5E00, Max = 100, SleepTime = 1000, ThumbRadius = 9 };
            seekVolFrameLayout.AddChidren(horizontalSeekBarVol);



            // Any change to the slider sends command 28 with the new level and stores it as a
            // string in vol, the form the redraw parses back.
            horizontalSeekBarVol.ProgressChanged += (View sender, int e) =>
             {
                 currentSonosMusic.eventsend(currentSonosMusic, 28, horizontalSeekBarVol.Progress);
                 currentSonosMusic.sonosPlayStatus.vol = horizontalSeekBarVol.Progress.ToString();
             };

            // A static hook that is assigned, not added to, so the most recently shown page
            // replaces any earlier handler; an incoming level moves the slider, is stored, and is
            // sent as command 28.
            com.renveto.on.Volume.VolumeChange = (int volume) =>
             {
                 horizontalSeekBarVol.Progress =  volume;
                 currentSonosMusic.sonosPlayStatus.vol = horizontalSeekBarVol.Progress.ToString();
                 currentSonosMusic.eventsend(currentSonosMusic, 28, horizontalSeekBarVol.Progress);
             };




            // Steps up by one on release and clamps at 100; for example, at 100 it stays 100, but
            // the command is still sent.
            addbtnMusicvo.MouseUpEventHandler += (object sen, MouseEventArgs e) =>
            {
                addbtnMusicvo.IsSelected = false;
                int v = horizontalSeekBarVol.Progress + 1;
                if (v > 100)
                {
                    v = 100;
                }


                currentSonosMusic.eventsend(currentSonosMusic, 28, v);
                currentSonosMusic.sonosPlayStatus.vol = v.ToString();
                horizontalSeekBarVol.Progress = v;

            };

            addbtnMusicvo.MouseDownEventHandler += (object sen, MouseEventArgs e) =>
            {
                addbtnMusicvo.IsSelected = true;
            };

            // Steps down by one on release and clamps at 0, then sends, stores and shows the new
            // level in the same order as the plus button.
            redbtnMusicvol.MouseUpEventHandler += (object sen, MouseEventArgs e) =>
            {
                redbtnMusicvol.IsSelected = false;

                int v = horizontalSeekBarVol.Progress - 1;
                if (v < 0)
                {
                    v = 0;
                }

                currentSonosMusic.eventsend(currentSonosMusic, 28, v);
                currentSonosMusic.sonosPlayStatus.vol = v.ToString();
                horizontalSeekBarVol.Progress = v;


            };

            redbtnMusicvol.MouseDownEventHandler += (object sen, MouseEventArgs e) =>
            {
                redbtnMusicvol.IsSelected = true;
            };

        }

        /// <summary>
        /// Advances the play mode one step and sends it immediately, without waiting for the device
        /// to confirm.
        /// </summary>
        private void Mode_MouseDownEventHandler(object sender, MouseEventArgs e)
        {





            Button btnMode = (Button)sender;

            // Cycles 5 → 2 → 3 → 4 → 5; any other value, including an unset mode, jumps to 3. For
            // example, 4 becomes 5 and shows the matching image.
            switch (currentSonosMusic.sonosPlayStatus.playModes)
            {
                case 5:
                    currentSonosMusic.sonosPlayStatus.playModes = 2;
                    btnMode.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png";
                    btnMode.IsSelected = false;
                    break;
                case 2:
                    currentSonosMusic.sonosPlayStatus.playModes = 3;
                    btnMode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                    btnMode.IsSelected = false;
                    break;
                case 3:
                    currentSonosMusic.sonosPlayStatus.playModes = 4;
                    btnMode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                    btnMode.IsSelected = false;
                    break;
                case 4:
                    currentSonosMusic.sonosPlayStatus.playModes = 5;
                    btnMode.UnSelectedImagePath = "MusicIcon/playModesuijiplay.png";
                    btnMode.IsSelected = false;
                    break;
                default:
                    currentSonosMusic.sonosPlayStatus.playModes = 3;
                    btnMode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                    btnMode.IsSelected = false;
                    break;
            }


            // Sends command 5 with the new mode number after sonosPlayStatus has been updated, so
            // the sent value and the stored value match.
            currentSonosMusic.eventsend(currentSonosMusic, 5, currentSonosMusic.sonosPlayStatus.playModes);




        }

        /// <summary>
        /// Polling redraw: a background task sleeps one second at a time and posts each redraw to
        /// the main thread, because the widgets are touched only there.
        /// </summary>
        void readStatus()
        {
            Task.Run(() =>
            {

                // Parent is read on the background thread; once the page is removed the loop exits
                // after its current sleep.
                while (Parent != null)
                {
                    Thread.Sleep(1000);
                    Application.RunOnMainThread(() =>
                    {


                        // Any exception during a tick is swallowed by the empty catch, for example
                        // int.Parse on a vol string that is not numeric, and the next tick tries
                        // again.
                        try
                        {
                            // Cover art is cached as a file named after the song, so a file that
                            // already exists is reused without any network call.
                            string imageFilePrefix = "SonosMusicImage_";

                            if (Shared.IO.FileUtils.Exists(imageFilePrefix + currentSonosMusic.sonosPlayStatus.songName))
                            {
                                portrait.ImagePath = imageFilePrefix + currentSonosMusic.sonosPlayStatus.songName;
                            }
                            else
                            {
                                portrait.ImagePath = "MusicIcon/PlayPortrait.png";
                                // While the file is missing, the default image is shown and each
                                // tick starts another fetch; SonosMusicImage returns a path or
                                // null, and only a non-null path is applied, back on the main
                                // thread.
                                Task.Run(() =>
                                {
                                    string filepath = SonosMusic.SonosMusicImage(currentSonosMusic.sonosPlayStatus.imageUrl,currentSonosMusic.sonosPlayStatus.songName);
                                    if (filepath != null)
                                        Application.RunOnMainThread(() =>
                                        {
                                            portrait.ImagePath = filepath;
                                        });
                                });

                            }

                            // Total time is whole seconds split into zero-padded minutes and
                            // seconds; for example, 245000 ms → 245 s → "04:05", and 100 minutes
                            // or more gives three minute digits.
                            int playTime = currentSonosMusic.sonosPlayStatus.durationMillis / 1000;
                            int startSeconds_All = playTime;

                            int startMinutes_All = startSeconds_All / 60;
                            startSeconds_All = startSeconds_All % 60;

                            string minute_All = (startMinutes_All.ToString().Length < 2 ? "0" + startMinutes_All.ToString() : startMinutes_All.ToString());
                            string second_All = (startSeconds_All.ToString().Length < 2 ? "0" + startSeconds_All.ToString() : startSeconds_All.ToString());
                            string totalTime = minute_All + ":" + second_All;
                            btnTotalMusicTime.Text = totalTime;
                            title.Text = currentSonosMusic.sonosPlayStatus.songName;
                            musicartist.Text = currentSonosMusic.sonosPlayStatus.artist;



                            // The slider is reset from the stored level on every tick, and the
                            // same value is published to Volume.MusicVolume.
                            horizontalSeekBarVol.Progress = int.Parse(currentSonosMusic.sonosPlayStatus.vol);
                            com.renveto.on.Volume.MusicVolume = horizontalSeekBarVol.Progress;
                            // Uses the same mode numbers as Mode_MouseDownEventHandler, so a
                            // device-side mode change also shows up here; unknown values show the
                            // mode-3 image.
                            switch (currentSonosMusic.sonosPlayStatus.playModes)
                            {
                                case 2:
                                    mode.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png";
                                    break;
                                case 3:
                                    mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                    break;
                                case 4:
                                    mode.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                                    break;
                                case 5:
                                    mode.UnSelectedImagePath = "MusicIcon/playModesuijiplay.png";
                                    break;
                                default:
                                    mode.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                    break;
                            }

                            setName.Text = currentSonosMusic.name;

                            // The mute button always mirrors the stored flag, overriding any local
                            // toggle that was not stored.
                            if (currentSonosMusic.sonosPlayStatus.mute==true)
                            {
                                btnMute.IsSelected = true;
                            }
                            else
                            {
                                btnMute.IsSelected = false;
                            }



                            // Only playbackState 1 counts as playing; the elapsed time and the
                            // position bar are updated only in that state.
                            if (currentSonosMusic.sonosPlayStatus.playbackState == 1)
                            {
                                btnPlay.IsSelected = true;

                                int playStartTime = currentSonosMusic.sonosPlayStatus.positionMillis / 1000;
                                // Position is extrapolated from the last reported positionMillis
                                // plus the seconds since sonosPlayStatus.DateTime; for example,
                                // 30000 ms plus 12 s gives 42 s, shown as "00:42".
                                int elapsedSeconds = (int)(DateTime.Now - currentSonosMusic.sonosPlayStatus.DateTime).TotalSeconds;
                                playStartTime = playStartTime + elapsedSeconds;

                                int startSeconds = playStartTime;

                                int startMinutes = startSeconds / 60;
                                startSeconds = startSeconds % 60;

                                string minute = (startMinutes.ToString().Length < 2 ? "0" + startMinutes.ToString() : startMinutes.ToString());
                                string second = (startSeconds.ToString().Length < 2 ? "0" + startSeconds.ToString() : startSeconds.ToString());
                                string playTimestr = minute + ":" + second;
                                btnMusicplayTime.Text = playTimestr;

                                // Guards against dividing by zero when the duration is unknown;
                                // otherwise progress is a percentage, for example 42 of 245 s
                                // gives 17.
                                if (playTime == 0)
                                    SeekBarVol.Progress = 0;
                                else
                                    SeekBarVol.Progress = (int)(playStartTime * 100.0 / playTime);


                            }
                            else
                            {

                                // In any state other than playing, both labels read "00:00",
                                // replacing the total time written earlier in this tick.
                                btnPlay.IsSelected = false;
                                btnMusicplayTime.Text = "00:00";
                                btnTotalMusicTime.Text = "00:00";

                            }



                            // Runs last, after playbackState has been read for this tick, so
                            // enabling and dimming match what was just drawn.
                            showSourcePage();

                        }
                        catch { }

                    });
                }
            });
        }

    }
}
