/*
 * Shows a control page for a music model's radio source and turns button presses into text
 * commands sent to the model's device. Show keeps at most one page attached through a static
 * reference. It starts a background loop that refreshes the display from the model every second,
 * then builds the header, the frequency and station labels, the transport buttons and a volume row
 * with a seek bar. Every command goes through send, which also stamps a shared timestamp and adds
 * a source command when the model's SourceID is not "5". The read loop runs only while the page
 * has a parent, so the back button, which detaches the page, ends it.
 */
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone.Music;
using System;
using System.Threading.Tasks;
using R = Shared.SimpleControl.R;
namespace SmartHome.UI.SimpleControl.Phone.Music
{
    internal class RadioPage: FrameLayout
    {

        #region 变量
        private Button btnPlay;
        private Button btnMute;
        private Button btnMusicvol;
        private HorizontalSeekBar horizontalSeekBarVol;
        private Button channel;
        private Button Range;
        /// <summary>
        /// Shared by all instances: the page most recently shown. Show removes the previous page,
        /// so only one radio page stays attached; the back button clears it.
        /// </summary>
        private static RadioPage currentPage;
        /// <summary>
        /// Model whose values the read loop displays and whose subnet and device IDs send uses. It
        /// is set at the start of Show, before any widget that reads it is built.
        /// </summary>
        private MusicModel currentMusiceModel;
        #endregion
        #region 主控制面板
        /// <summary>
        /// readStatus is started before the widgets below exist. Its first update comes after a
        /// one-second sleep, and it checks Parent on each pass, so it keeps running only while this
        /// page is attached.
        /// </summary>
        public void Show(MusicModel musiceModel)
        {
            if (currentPage != null)
            {
                // Detaching the previous page also ends its read loop, which stops once its Parent
                // is null.
                currentPage.RemoveFromParent();
            }
            currentPage = this;
            this.currentMusiceModel = musiceModel;
            readStatus();



                AddChidren((new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout

            }));

            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };

            AddChidren((topFrameLayout));

            var rtnBtn = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(10),

                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayBack.png",
            };
            topFrameLayout.AddChidren(rtnBtn);
            // Clearing the static reference first means the next Show has nothing to remove;
            // detaching this page ends its read loop.
            rtnBtn.MouseDownEventHandler += delegate
            {
                currentPage = null;
                this.RemoveFromParent();
            };
            topFrameLayout.AddChidren(new Button()
            {
                Width = Application.GetMinRealAverage(300),
                Height = Application.GetMinRealAverage(60),
                Text = currentMusiceModel.Name,
                Gravity = Gravity.Center,
                TextColor = SkinStyle.Current.MusicTextColor,
            });

            // The model is stored in Tag and cast back on tap to open a SourcePage, which is added
            // to the main frame layout.
            var set = new Button()
            {
                Width = Application.GetRealWidth(76),
                Height = Application.GetRealHeight(66),
                X = Application.GetRealWidth(550),
                UnSelectedImagePath = "MusicIcon/PlayMusicset.png",

                Gravity = Gravity.CenterY | Gravity.Left,
                Tag =  currentMusiceModel 
            };
            topFrameLayout.AddChidren(set);
            set.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
                var page = new SourcePage();
                MainPage.MainFrameLayout.AddChidren(page);
                page.Show((MusicModel)set.Tag);
            };

            // middleFrameLayout is a field built with the instance; here it is placed just under
            // the header, at 36 + 100 design units.
            middleFrameLayout.Y = topFrameLayout.Bottom;
            AddChidren(middleFrameLayout);
            // Keeps the header above the middle layout, whose top would otherwise cover it when
            // the volume button slides the middle layout up by 100.
            topFrameLayout.BringToFront();

          var fmtxt= new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = R.MyInternationalizationString.MusicFM,
                X = Application.GetRealWidth(230),
                Y = Application.GetRealHeight(45),
            };
            middleFrameLayout.AddChidren(fmtxt);


            var audio = new Button()
            {

                Height = Application.GetRealHeight(248),
                Y = Application.GetRealHeight(250),
                UnSelectedImagePath = "MusicIcon/Radioaudio.png",
            };
            middleFrameLayout.AddChidren(audio);

            var garden = new Button()
            {
                Width = Application.GetRealWidth(319),
                Height = Application.GetRealHeight(315),
                X = Application.GetRealWidth(170),
                Y = Application.GetRealHeight(230),
                UnSelectedImagePath = "MusicIcon/Radiogarden.png",
            };
            middleFrameLayout.AddChidren(garden);

            // Range shows the frequency and channel shows the station name; both texts are set
            // only by the read loop.
            Range = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(80),
                TextSize = 25,
                X = Application.GetRealWidth(145),
                Y = Application.GetRealHeight(300),
            };
            middleFrameLayout.AddChidren(Range);

            var mhz = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(60),
                Text = "MHz",
                TextSize = 20,
                X = Application.GetRealWidth(150),
                Y = Application.GetRealHeight(380),
            };
            middleFrameLayout.AddChidren(mhz);

           var dwon = new Button()
            {
                Width = Application.GetRealWidth(103),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(18),
                Y = Application.GetRealHeight(709),
                UnSelectedImagePath = "MusicIcon/Radiodown.png",
                SelectedImagePath = "MusicIcon/RadiodownSelected.png",
            };
            middleFrameLayout.AddChidren(dwon);
            // Each arrow button shows its pressed image on press and clears it on release; its
            // command is sent once, on press.
            dwon.MouseDownEventHandler += Down_MouseDownEventHandler;
            dwon.MouseUpEventHandler += Down_MouseUpEventHandler;

            channel = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(60),
                TextSize = 15,
                X = Application.GetRealWidth(150),
                Y = Application.GetRealHeight(717),
            };
            middleFrameLayout.AddChidren(channel);


            var upward = new Button()
            {
                Width = Application.GetRealWidth(103),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(540),
                Y = Application.GetRealHeight(697),
                UnSelectedImagePath = "MusicIcon/Radioupward.png",
                SelectedImagePath = "MusicIcon/RadioupwardSelected.png",
                Tag = currentMusiceModel.Name,
            };
            middleFrameLayout.AddChidren(upward);

            upward.MouseDownEventHandler += Upward_MouseDownEventHandler;
            upward.MouseUpEventHandler += Upward_MouseUpEventHandler;

            var buttons = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(130),
                Y = Application.GetRealHeight(830),
            };
            middleFrameLayout.AddChidren(buttons);

            var prev = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(127),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayPrve.png",
                SelectedImagePath = "MusicIcon/PlayPrveSelected.png",
            };
            prev.MouseDownEventHandler += Prve_MouseDownEventHandler;
            prev.MouseUpEventHandler += Prve_MouseUpEventHandler;
            buttons.AddChidren(prev);




            btnPlay = new Button()
            {
                Width = Application.GetRealWidth(159),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(260),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/Playplay.png",
                SelectedImagePath = "MusicIcon/playmusicplaySelected.png"

            };
            buttons.AddChidren(btnPlay);
            // Play has no release handler. Its selection toggles on each press and is then
            // overwritten every second by the read loop from PlayStatus.
            btnPlay.MouseDownEventHandler += Play_MouseDownEventHandler;




            var ext = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(430),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayNext.png",
                SelectedImagePath = "MusicIcon/PlayNextSelected.png",
            };
            ext.MouseDownEventHandler += Next_MouseDownEventHandler;
            ext.MouseUpEventHandler += Next_MouseUpEventHandler;
            buttons.AddChidren(ext);




            btnMute = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(15),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayMute.png",
                SelectedImagePath = "MusicIcon/PlayMuteSelected.png"
            };
            buttons.AddChidren(btnMute);
            btnMute.MouseDownEventHandler += BtnMute_MouseDownEventHandler;


            btnMusicvol = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(540),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
                SelectedImagePath = "MusicIcon/PlayVoiceSelected.png"
            };
            buttons.AddChidren(btnMusicvol);
            btnMusicvol.MouseDownEventHandler += BtnMusicvol_MouseDownEventHandler;


            var voice = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(990),
            };
            middleFrameLayout.AddChidren(voice);
            

            var btnvop2 = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(15),
                Gravity = Gravity.CenterY | Gravity.Left,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
            };
            voice.AddChidren(btnvop2);

            var seekBarFrameLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(490),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.CenterY | Gravity.Left,
                X = Application.GetRealWidth(100),
            };
            voice.AddChidren(seekBarFrameLayout);


            // Progress 0 to 79 is the inverse of the device volume. The handler sends 79 minus
            // progress and the read loop sets progress to 79 minus CurVol, so both directions
            // agree.
            horizontalSeekBarVol = new HorizontalSeekBar()
            {
                Width = Application.GetRealWidth(464),
                Height = Application.GetRealHeight(50),
                Radius = (uint)Application.GetRealHeight(25),
                X = Application.GetRealWidth(13),
                Gravity = Gravity.CenterY | Gravity.Left,
                Max = 79,
                BackgroundColor = 0xFF525252,
                ProgressColor = 0xFFFE5E00,

            };
            seekBarFrameLayout.AddChidren(horizontalSeekBarVol);

            horizontalSeekBarVol.ProgressChanged += HorizontalSeekBarVol_ProgressChanged;


        }

        /// <summary>
        /// Release handlers only clear the pressed image; the matching press handlers send the
        /// commands.
        /// </summary>
        private void Upward_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = false;
        }

        private void Upward_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = true;
            send("*S5PREVCHANNELSCAN");//上一频
        }

        private void Down_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = false;
        }

        private void Down_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = true;
            send("*S5NEXTCHANNELSCAN");//下一频
        }

        private void Next_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = true;
            send("*S5NEXTCHANNEL");//下一条
        }

        private void Prve_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = true;
            send("*S5PREVCHANNEL");//上一条
        }

        private void Prve_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = false;
        }

        private void Next_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            ((Button)sender).IsSelected = false;
        }

        /// <summary>
        /// Muting saves the model's CurVol in beforeVol and sends volume 79, the value the read
        /// loop shows as muted. Unmuting sends the saved value. If this page never muted, for
        /// example because the read loop selected the button after reading a CurVol of 79, the
        /// field's default "30" is sent.
        /// </summary>
        private void BtnMute_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            if (btnMute.IsSelected)
            {
                btnMute.IsSelected = false;
                send("*Z1VOL" + beforeVol);
            }
            else
            {
                beforeVol = currentMusiceModel.CurVol;
                btnMute.IsSelected = true;
                send("*Z1VOL79");
            }
        }


        /// <summary>
        /// Only moves the middle layout and sends no command. Selecting shifts it up by 100
        /// real-height units and deselecting moves it back, so two presses return it to where it
        /// started.
        /// </summary>
        private void BtnMusicvol_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            var senderBtn = sender as Button;
            if (senderBtn.IsSelected)
            {
                senderBtn.IsSelected = false;

                middleFrameLayout.Y += Application.GetRealHeight(100);
            }
            else
            {
                senderBtn.IsSelected = true;

                middleFrameLayout.Y -= Application.GetRealHeight(100);
            }
        }

        /// <summary>
        /// Worked example: progress 60 sends *Z1VOL19, and progress 0 sends *Z1VOL79, the same
        /// value mute uses.
        /// </summary>
        private void HorizontalSeekBarVol_ProgressChanged(object sender, int e)
        {
            var newVol = 79 - e;
            send("*Z1VOL" + newVol.ToString());
        }


     
        private void Play_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            var senderBtn = sender as Button;
            if (senderBtn.IsSelected)
            {
                senderBtn.IsSelected = false;
            }
            else
            {
                senderBtn.IsSelected = true;
            }
            send("*S5PLAYSTOP");
        }

        #endregion


        #region 方法
        /// <summary>
        /// Every command first refreshes MyMusic.dateTime. When the model's SourceID is not "5",
        /// *Z1SRC5 is sent ahead of the given command, so one press can produce two sends, each
        /// with SendCount.Three. MusicModel.MusiceBytes turns the text into the bytes sent.
        /// </summary>
        private void send(string command)
        {
            MyMusic.dateTime = DateTime.Now;
            if (currentMusiceModel.SourceID != "5")
            {
                Control.ControlBytesSend(Command.ControlMusicModel, currentMusiceModel.SubnetID, currentMusiceModel.DeviceID, MusicModel.MusiceBytes("*Z1SRC5"), SendCount.Three);
            }
            Control.ControlBytesSend(Command.ControlMusicModel, currentMusiceModel.SubnetID, currentMusiceModel.DeviceID, MusicModel.MusiceBytes(command), SendCount.Three);
        }


        /// <summary>
        /// 我正在通过以下设置进行读数
        /// </summary>
        private void readStatus()
        {
            // Runs on a worker task, sleeping one second per pass and handing each update to the
            // main thread through RunOnMainThread.
            Task.Run(() =>
            {
                while (Parent != null)
                {
                    System.Threading.Thread.Sleep(1000);

                    Application.RunOnMainThread(() =>
                    {
                        // The whole update sits in one try, so a failure such as int.Parse on a
                        // non-numeric CurVol skips the rest of that pass, including the mute and
                        // play states, until the next second.
                        try
                        {
                            // Strips "MHz" from the list name because a separate MHz label is
                            // drawn, and ".mp3" from the track name.
                            Range.Text = currentMusiceModel.curMusicListName.Replace("MHz", "");
                            channel.Text = currentMusiceModel.curPlayMusicName.Replace(".mp3", "");
                            horizontalSeekBarVol.Progress = 79-int.Parse(currentMusiceModel.CurVol);
                            // Mute shows as selected whenever the device volume is exactly "79",
                            // whether or not this page sent it.
                            btnMute.IsSelected = currentMusiceModel.CurVol == "79";
                            // A PlayStatus of Play shows the play button as selected. Any other value
                            // shows it unselected.
                            if (currentMusiceModel.PlayStatus == MusicModel.Status.Play)
                                btnPlay.IsSelected = true;
                            else
                                btnPlay.IsSelected = false;
                        }
                        catch
                        {

                        }
                       
                    });



                    

                }
            });
        }
        #endregion


        #region 变量

        /// <summary>
        /// Built once per instance by this field initializer and reused; Show sets its Y and adds
        /// it to the page.
        /// </summary>
        private FrameLayout middleFrameLayout = new FrameLayout()
        {
            Height = Application.GetRealHeight(1100),
            BackgroundImagePath = "MusicIcon/PlayBackgroun.png"


        };
        /// <summary>
        /// Volume text sent by unmute; it is kept as the string placed in the command, not as a
        /// number.
        /// </summary>
        private string beforeVol = "30";

        #endregion
    }

}
