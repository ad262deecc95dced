/*
 * Builds a phone page that shows and controls an FM radio source on a networked player described
 * by an A31MusicModel. Show lays out a title bar, a frequency display, channel-scan,
 * previous/next, play, mute and volume controls, and wires each control to a handler. The handlers
 * send player commands through sendCommand, which issues a fire-and-forget HTTP GET to the device
 * at the model's IPAddress. In the other direction, readStatus polls the same model once a second
 * and copies its fields back onto the controls on the main thread. A static field keeps at most
 * one page of this type attached at a time.
 */
using Shared;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using SmartHome.UI;

namespace SmartHome.UI.SimpleControl.Phone
{
    /// <summary>
    /// Radio control page; all state it shows comes from the model passed to Show, and all changes
    /// it makes go out as HTTP commands.
    /// </summary>
    class A31RadioPage : FrameLayout
    {
        /// <summary>
        /// Holds the whole body below the title bar; it is a field rather than a local because the
        /// volume button shifts its Y to slide the volume row into view.
        /// </summary>
        FrameLayout middleFrameLayout = new FrameLayout()
        {
            Height = Application.GetRealHeight(1106),
            BackgroundImagePath = "MusicIcon/PlayBackgroun.png"
        };
        Button btnPlay;
        Button btnMute;
        Button btnMusicvol;
        HorizontalSeekBar horizontalSeekBarVol;
        Button channel;
        Button Range;
        /// <summary>
        /// The page currently on screen; Show detaches the previous one so a second Show never
        /// stacks two pages.
        /// </summary>
        static A31RadioPage currentPage;
        /// <summary>
        /// Source of every value the poll loop displays and target of the play and volume state
        /// this page writes back.
        /// </summary>
        A31MusicModel currentMusiceModel;
        /// <summary>
        /// Must be called after the page is attached to a parent, because readStatus loops only
        /// while Parent is non-null and would exit at once otherwise.
        /// </summary>
        public void Show( A31MusicModel a31musiceModel)
        {
            if (currentPage != null)
            {
                currentPage.RemoveFromParent();
            }
            currentPage = this;
            this.currentMusiceModel = a31musiceModel;
            // Polling starts before the controls exist; this works only because the loop sleeps a
            // second before its first UI update, and its catch absorbs any access to a still-null
            // field.
            readStatus();
            // Thin strip of height 30 at the top; the title bar below starts at Y 30 to sit right
            // under it.
            this.AddChidren(new Button { Height = Application.GetRealHeight(30), BackgroundColor = 0xFF262626 });
            var titleFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xFF121212
            };
            this.AddChidren(titleFrameLayout);
            var player_state_back = new Button()
            {
                Width = Application.GetMinRealAverage(72),
                Height = Application.GetMinRealAverage(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayBack.png"
            };
            titleFrameLayout.AddChidren(player_state_back);
            // Clearing currentPage keeps the next Show from detaching a page that is already gone;
            // detaching also ends the poll loop once Parent is null.
            player_state_back.MouseDownEventHandler += delegate {
                currentPage = null;
                RemoveFromParent();
            };
            titleFrameLayout.AddChidren(new Button()
            {
                Width = Application.GetMinRealAverage(300),
                Height = Application.GetMinRealAverage(60),
                Text=currentMusiceModel.Name,
                Gravity= Gravity.Center | Gravity.VCenter
            });
            var set = new Button()
            {
                Width = Application.GetRealWidth(76),
                Height = Application.GetRealHeight(66),
                X=Application.GetRealWidth(550),
                UnSelectedImagePath = "MusicIcon/PlayMusicset.png",
                Gravity = Gravity.Center | Gravity.Bottom

            };
            // The model rides on Tag so the handler below opens the source page for the same
            // device.
            set.Tag = currentMusiceModel;
            titleFrameLayout.AddChidren(set);
            set.MouseDownEventHandler += delegate (object sender, MouseEventArgs e) {
                // The source page is added to the main frame before its Show runs, the same
                // attach-then-Show order this page relies on.
                var a31MusicSourcePage = new Shared.SimpleControl.Phone.Music.A31MusicSourcePage();
                Shared.SimpleControl.MainPage.MainFrameLayout.AddChidren(a31MusicSourcePage);
                a31MusicSourcePage.Show((A31MusicModel)set.Tag);
            };
            // The body starts where the title bar ends.
            middleFrameLayout.Y = titleFrameLayout.Bottom ;
            this.AddChidren(middleFrameLayout);
            // The title bar is drawn over the body so that when the volume button moves the body
            // up by 100, the title bar stays visible on top.
            titleFrameLayout.BringToFront();
            var FM = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(60),
                TextID = Shared.SimpleControl.R.MyInternationalizationString.MusicFM,
                TextSize=15,
                X = Application.GetRealWidth(230),
                Y = Application.GetRealHeight(45),
            };
            middleFrameLayout.AddChidren(FM);
            var audioImage = new Button()
            {
                Height = Application.GetRealHeight(248),
                Y = Application.GetRealHeight(250),
                UnSelectedImagePath= "MusicIcon/Radioaudio.png"
            };
            middleFrameLayout.AddChidren(audioImage);
            var radio = new Button()
            {
                Width = Application.GetRealWidth(319),
                Height = Application.GetRealHeight(315),
                X= Application.GetRealWidth(170),
                Y= Application.GetRealHeight(230),
                UnSelectedImagePath = "MusicIcon/Radiogarden.png"
            };
            middleFrameLayout.AddChidren(radio);
            // Frequency label; the poll loop fills it from curMusicListName with "MHz" removed,
            // since the fixed MHz label below supplies the unit.
            Range = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(80),
                TextSize = 25,
                X = Application.GetRealWidth(145),
                Y = Application.GetRealHeight(300),
            };
            middleFrameLayout.AddChidren(Range);
            var MHz = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(60),
                Text = "MHz",
                TextSize = 20,
                X = Application.GetRealWidth(150),
                Y = Application.GetRealHeight(380),
            };
            middleFrameLayout.AddChidren(MHz);
            var Rdown = new Button()
            {
                Width = Application.GetRealWidth(103),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(18),
                Y = Application.GetRealHeight(709),
                UnSelectedImagePath = "MusicIcon/Radiodown.png",
                SelectedImagePath="MusicIcon/RadiodownSelected.png"
            };
            middleFrameLayout.AddChidren(Rdown);
            // The left button is wired to the Down handlers, which send the next-channel scan
            // command.
            Rdown.MouseDownEventHandler += Down_MouseDownEventHandler;
            Rdown.MouseUpEventHandler += Down_MouseUpEventHandler;

            // Channel name label, refreshed by the poll loop from curPlayMusicName.
            channel = new Button()
            {
                Width = Application.GetMinRealAverage(350),
                Height = Application.GetMinRealAverage(60),
                X = Application.GetRealWidth(150),
                Y = Application.GetRealHeight(717),
            };
            middleFrameLayout.AddChidren(channel);
            var Rupward = new Button()
            {
                Width = Application.GetRealWidth(103),
                Height = Application.GetRealHeight(103),
                X = Application.GetRealWidth(540),
                Y = Application.GetRealHeight(697),
                UnSelectedImagePath = "MusicIcon/Radioupward.png",
                SelectedImagePath = "MusicIcon/RadioupwardSelected.png"
            };
            Rupward.Tag = currentMusiceModel.Name;
            middleFrameLayout.AddChidren(Rupward);
            // The right button is wired to the Upward handlers, which send the previous-channel
            // scan command.
            Rupward.MouseDownEventHandler += Upward_MouseDownEventHandler;
            Rupward.MouseUpEventHandler += Upward_MouseUpEventHandler;
            //底部
            var buttomFrameLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(130),
                Y = Application.GetRealHeight(830)
            };
            middleFrameLayout.AddChidren(buttomFrameLayout);
            var state_prve = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(127),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayPrve.png",
                SelectedImagePath = "MusicIcon/PlayPrveSelected.png"
            };
            state_prve.MouseDownEventHandler += Prve_MouseDownEventHandler;
            state_prve.MouseUpEventHandler += Prve_MouseUpEventHandler;
            buttomFrameLayout.AddChidren(state_prve);

            btnPlay = new Button()
            {
                Width = Application.GetRealWidth(159),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(260),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/Playplay.png",
                SelectedImagePath = "MusicIcon/PlayplaySelected.png"
            };
            buttomFrameLayout.AddChidren(btnPlay);
            // Play has only a down handler because it toggles; the poll loop later resets its
            // selected state from the model's PlayStatus.
            btnPlay.MouseDownEventHandler += Play_MouseDownEventHandler;

            var state_next = new Button()
            {
                Width = Application.GetRealWidth(126),
                Height = Application.GetRealHeight(126),
                X = Application.GetRealWidth(430),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayNext.png",
                SelectedImagePath = "MusicIcon/PlayNextSelected.png"
            };
            state_next.MouseDownEventHandler += Next_MouseDownEventHandler;
            state_next.MouseUpEventHandler += Next_MouseUpEventHandler;
            buttomFrameLayout.AddChidren(state_next);

            btnMute = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(15),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayMute.png",
                SelectedImagePath = "MusicIcon/PlayMuteSelected.png"
            };
            buttomFrameLayout.AddChidren(btnMute);
            // Mute also toggles on press, and its state is overwritten each second from CurVol.
            btnMute.MouseDownEventHandler += BtnMute_MouseDownEventHandler;
            btnMusicvol = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(540),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png",
                SelectedImagePath = "MusicIcon/PlayVoiceSelected.png"
            };
            buttomFrameLayout.AddChidren(btnMusicvol);
            // The volume button toggles whether the body is shifted up to reveal the volume row.
            btnMusicvol.MouseDownEventHandler += BtnMusicvol_MouseDownEventHandler;

            // Volume row at Y 990 in the 1106-high body; BtnMusicvol moves the body up by 100 to
            // bring it into view.
            var volFrameLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(990)
            };
            middleFrameLayout.AddChidren(volFrameLayout);
            var volIcon = new Button()
            {
                Width = Application.GetRealWidth(107),
                Height = Application.GetRealHeight(127),
                X = Application.GetRealWidth(15),
                Gravity = Gravity.Center | Gravity.Bottom,
                UnSelectedImagePath = "MusicIcon/PlayVoice.png"
            };
            volFrameLayout.AddChidren(volIcon);
            var seekBarFrameLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(490),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.Center | Gravity.Bottom,
                X = 150
            };
            volFrameLayout.AddChidren(seekBarFrameLayout);
            // Progress runs from 0 to 100 and is sent to the device as the vol value unchanged.
            horizontalSeekBarVol = new HorizontalSeekBar()
            {
                Width = Application.GetRealWidth(464),
                Height = Application.GetRealHeight(50),
                Radius = (uint)Application.GetRealHeight(25),
                X = Application.GetRealWidth(13),
                Gravity = Gravity.Center | Gravity.Bottom,
                Max = 100,
                BackgroundColor = 0xFF525252
            };
            seekBarFrameLayout.AddChidren(horizontalSeekBarVol);
            horizontalSeekBarVol.ProgressChanged += HorizontalSeekBarVol_ProgressChanged;
        }
        /// <summary>
        /// The up and down pairs give momentary buttons: selected while pressed, plain again on
        /// release.
        /// </summary>
        private void Upward_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = false;
        }
        /// <summary>
        /// Sends the command as soon as the button is pressed; release only clears the highlight.
        /// </summary>
        private void Upward_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = true;
            sendCommand("*S5PREVCHANNELSCAN");
        }
        private void Down_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = false;
        }
        private void Down_MouseDownEventHandler(object sender,MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = true;
            sendCommand("*S5NEXTCHANNELSCAN");
        }
        private void Next_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = true;
            sendCommand("next");
        }
        private void Prve_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = true;
            sendCommand("prev");
        }

        private void Prve_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = false;
        }
        private void Next_MouseUpEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            but.IsSelected = false;
        }
        /// <summary>
        /// Chooses the command from the button's own state: a selected button is unmuted with
        /// mute:0, otherwise mute:1 is sent; only the device is told, the model is not updated
        /// here.
        /// </summary>
        private void BtnMute_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            if (btnMute.IsSelected)
            {
                btnMute.IsSelected = false;
                sendCommand("mute:0");
            }
            else
            {
                btnMute.IsSelected = true;
                sendCommand("mute:1");
            }
        }
        /// <summary>
        /// Each press moves the body by GetRealHeight(100) in the opposite direction of the last
        /// press, so two presses return it to where it started.
        /// </summary>
        private void BtnMusicvol_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button but = sender as Button;
            if (but.IsSelected)
            {
                but.IsSelected = false;
                middleFrameLayout.Y += Application.GetRealHeight(100);
            }
            else
            {
                but.IsSelected = true;
                middleFrameLayout.Y -= Application.GetRealHeight(100);
            }
        }
        /// <summary>
        /// Each progress change sends e.g. vol:35 and stores "35" in the model, so the next poll
        /// tick reads back the same value instead of snapping the bar to an older one.
        /// </summary>
        private void HorizontalSeekBarVol_ProgressChanged(object sender, int e)
        {
            sendCommand("vol:" + horizontalSeekBarVol.Progress.ToString());
            currentMusiceModel.A31PlayStatus.vol = horizontalSeekBarVol.Progress.ToString();
        }
        /// <summary>
        /// Writes the new status string into the model as well as sending it; the poll loop reads
        /// PlayStatus instead, so the button can change back on the next tick if the model's
        /// PlayStatus does not follow.
        /// </summary>
        private void Play_MouseDownEventHandler(object sender, MouseEventArgs e)
        {
            Button but = (Button)sender;
            if (but.IsSelected)
            {
                but.IsSelected = false;
                sendCommand("pause");
                currentMusiceModel.A31PlayStatus.status = "pause";
            }
            else
            {
                but.IsSelected = true;
                sendCommand("resume");
                currentMusiceModel.A31PlayStatus.status = "play";
            }
        }
        /// <summary>
        /// Each call runs on its own Task.Run, so successive commands are not queued against each
        /// other and may reach the device in any order.
        /// </summary>
        private void sendCommand(string coutn)
        {
            Task.Run(() =>
            {
                var mywebClient = new Shared.Net.MyWebClient();
                try
                {
                    var uri = new Uri("http://" + currentMusiceModel.IPAddress + "/httpapi.asp?command=setPlayerCmd:" + coutn);
                    // The response is ignored; failures such as an unreachable device are
                    // swallowed, so the UI gets no feedback that a command was lost.
                    mywebClient.DownloadData(uri);
                }
                catch (Exception)
                {

                }
            });
        }
        /// <summary>
        /// Polls only the in-memory model and never queries the device, so the display is only as
        /// current as whatever updates currentMusiceModel.
        /// </summary>
        private void readStatus()
        {
            Task.Run(() =>
            {
                // The loop ends on the first check after the page is detached, so up to one more
                // tick can still be posted after removal.
                while (Parent != null)
                {
                    Thread.Sleep(1000);
                    // Controls may be touched only on the UI thread, so each tick hands its
                    // updates to the main thread.
                    Application.RunOnMainThread(() =>
                    {
                        try
                        {

                            // Strips units for display, e.g. "98.5MHz" becomes "98.5" and
                            // "news.mp3" becomes "news".
                            Range.Text = currentMusiceModel.curMusicListName.Replace("MHz", "");
                            channel.Text = currentMusiceModel.curPlayMusicName.Replace(".mp3", "");
                            // If vol is not a valid integer, Parse throws, the catch below ends
                            // this tick, and the mute and play updates that follow are skipped
                            // until a later tick succeeds.
                            horizontalSeekBarVol.Progress = int.Parse(currentMusiceModel.A31PlayStatus.vol);
                            // A current volume of the string "0" is shown as muted, whatever the
                            // mute button was last set to.
                            btnMute.IsSelected = currentMusiceModel.CurVol == "0" ? true : false;
                            if (currentMusiceModel.PlayStatus == A31Status.mPlaying)
                            {
                                btnPlay.IsSelected = true;
                            }
                            else
                            {
                                btnPlay.IsSelected = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                        );
                }
            }
            );
        }
    }
}
