/*
 * Builds and runs a phone page that controls one curtain in a room. The page has a title bar with
 * back and settings, the room picture, and a control panel whose layout depends on whether the
 * device is a CurtainModel, CurtainTrietex or CurtainRoller. The constructor only stores state and
 * sets the static curView; showCurtainsRoom then builds the controls and asks the device for its
 * status. Outside status reports go through the static UpdateStatus. While the background thread
 * in th is set, UpdateStatus does not move the seek bar. Clearing curView ends every background
 * loop.
 */
using System;
using Shared.SimpleControl;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Each newly constructed page replaces the previous one in curView. The back button sets
    /// curView to null.
    /// </summary>
    public class UserCurtainPage : FrameLayout
    {
        /// <summary>
        /// Created in showCurtainsRoom before any type-specific panel, because each panel takes
        /// this frame's Bottom as its own Y.
        /// </summary>
        private FrameLayout roomBackgroundImage;

        /// <summary>
        /// Shared by the static UpdateStatus, the back handler and every background loop. The loops
        /// run only while it is non-null, so setting it to null is what stops them.
        /// </summary>
        public static UserCurtainPage curView;

        /// <summary>
        /// The device this page controls. Its Type decides which panel is built and which of its
        /// LoopID or ProgressLoopID each command goes to.
        /// </summary>
        Common curtain;
        /// <summary>
        /// The open, stop and close buttons are assigned by whichever Add method runs, so
        /// UpdateStatus reaches the buttons actually on screen.
        /// </summary>
        Button btnCloseCurtain;

        Button btnOpenCurtain;

        //停止
        Button btnStopCurtain;

        //电动窗帘当前状态
        Button btnCurrentStatus;
        //标题
        Button btnTitle;
        /// <summary>
        /// Created, together with btnCurrentStatus, only by AddCurtainTrietex and AddCurtainRoller.
        /// For a CurtainModel page both stay null.
        /// </summary>
        HorizontalSeekBar horizontalSeekBar;

        /// <summary>
        /// Supplies the title text, the background picture and the key under which a new picture is
        /// saved.
        /// </summary>
        Room room;
        /// <summary>
        /// Stores the curtain and room and registers this page as curView. The page has no controls
        /// until showCurtainsRoom is called.
        /// </summary>
        public UserCurtainPage(Common curtain, Room Room)
        {
            this.curtain = curtain;
            BackgroundColor = SkinStyle.Current.MainColor;
            this.room = Room;
            // From here on, UpdateStatus targets this page for this curtain.
            curView = this;

        }

        /// <summary>
        /// Refreshes the visible controls from the values already stored on the curtain object. The
        /// work is posted to the main thread, so callers may be on any thread. Each branch skips
        /// the refresh while th is non-null. During a button animation, or the 20-second hold after
        /// a slider release, a device report therefore cannot pull the bar back.
        /// </summary>
        public static void UpdateStatus(Common curtain)
        {
            Application.RunOnMainThread(() =>
            {
                // Returns without doing anything when no curtain page is open, or when the open
                // page belongs to a different curtain.
                if (curView == null || curView.curtain != curtain)
                    return;
                else if (curView.curtain.Type == DeviceType.CurtainTrietex)
                {
                    // The cast relies on Type matching the object's class, which every branch here
                    // assumes.
                    CurtainTrietex curtainTrietex = curView.curtain as CurtainTrietex;
                    if (curView.th == null)
                    {


                        // The label and the slider show the same CurtainProress value. For
                        // example, 40 gives the text "40%" and puts the thumb at 40.
                        curView.btnCurrentStatus.Text = curtainTrietex.CurtainProress.ToString() + "%";
                        curView.horizontalSeekBar.Progress = curtainTrietex.CurtainProress;
                    }
                }
                else if (curView.curtain.Type == DeviceType.CurtainRoller)
                {
                    // Same refresh as the Trietex branch, for a roller.
                    CurtainRoller curtainRoller = curView.curtain as CurtainRoller;
                    if (curView.th == null)
                    {
                        curView.btnCurrentStatus.Text = curtainRoller.CurtainProress.ToString() + "%";
                        curView.horizontalSeekBar.Progress = curtainRoller.CurtainProress;
                    }
                }

                else if (curView.curtain.Type == DeviceType.CurtainModel)
                {
                    // addCurtainModeul creates no slider or percentage label, so this branch only
                    // chooses which of the three buttons is highlighted.
                    CurtainModel curtainMode = curView.curtain as CurtainModel;
                    if (curView.th == null)
                    {
                        switch (curtainMode.Status)
                        {
                            // A status other than Stop, Open or Close leaves the highlights as
                            // they are.
                            default:
                                break;
                            case CurtainStatus.Stop:
                                curView.btnStopCurtain.IsSelected = true;
                                curView.btnOpenCurtain.IsSelected = false;
                                curView.btnCloseCurtain.IsSelected = false;
                                break;
                            case CurtainStatus.Open:
                                curView.btnStopCurtain.IsSelected = false;
                                curView.btnOpenCurtain.IsSelected = true;
                                curView.btnCloseCurtain.IsSelected = false;
                                break;
                            case CurtainStatus.Close:
                                curView.btnStopCurtain.IsSelected = false;
                                curView.btnOpenCurtain.IsSelected = false;
                                curView.btnCloseCurtain.IsSelected = true;
                                break;
                        }
                    }
                }
            });
        }


        /// <summary>
        /// Builds the page in a fixed order. The title bar and room picture come first, because
        /// each type-specific panel sets btnTitle.Text and positions itself below
        /// roomBackgroundImage. At the end it sends ReadCurtainStatus for the curtain's LoopID,
        /// with SendCount.Three.
        /// </summary>
        public void showCurtainsRoom()
        {


            // Copy of the stored RunTime that the settings dialog shows divided by ten. It stays
            // at 50 when the type matches none of the three branches.
            double runTime = 50;
            // Captured by the dialog's Save handler, which parses the text box into it.
            double enteredSeconds = 0;


            // For each type, a RunTime of zero or less is replaced by 50 on the device object
            // before being copied. The dialog therefore first opens with a positive value.
            if (curtain.Type == DeviceType.CurtainModel)
            {

                var curtainModel = curtain as CurtainModel;
                if (curtainModel.RunTime <= 0)
                {
                    curtainModel.RunTime = 50;

                }
                runTime = curtainModel.RunTime;

            }
            else if (curtain.Type == DeviceType.CurtainTrietex)
            {

                var curtainTrietex = curtain as CurtainTrietex;
                if (curtainTrietex.RunTime <= 0)
                {
                    curtainTrietex.RunTime = 50;

                }
                runTime = curtainTrietex.RunTime;

            }
            else if (curtain.Type == DeviceType.CurtainRoller)
            {

                var curtainRoller = curtain as CurtainRoller;
                if (curtainRoller.RunTime <= 0)
                {
                    curtainRoller.RunTime = 50;


                }
                runTime = curtainRoller.RunTime;

            }

            // Title bar across the top: back button on the left, centred title, logo on the right.
            FrameLayout fltitle = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640)
            };
            AddChidren(fltitle);

            // Starts as the room name. Each Add method then overwrites it with the curtain's own
            // Name.
            btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            fltitle.AddChidren(btnTitle);
            // A long press on this logo opens the run-time settings dialog.
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            fltitle.AddChidren(btnLogo);
            // Builds a new dialog on every long press. It reads runTime at that moment, so a value
            // saved earlier on this page is shown again.
            btnLogo.MouseLongEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                Dialog dialog = new Dialog();
                FrameLayout frameLayout = new FrameLayout()
                {
                    Gravity = Gravity.Center,
                    Width = Application.GetRealWidth(500),
                    Height = Application.GetRealHeight(500),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = 0,
                };
                dialog.AddChidren(frameLayout);
                Button btnMenu = new Button()
                {
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                    TextAlignment = TextAlignment.Center,
                    TextID = R.MyInternationalizationString.Setting,
                    TextColor = SkinStyle.Current.DialogTextColor,
                };
                frameLayout.AddChidren(btnMenu);
                Button btnTime = new Button()
                {
                    Gravity = Gravity.CenterHorizontal,
                    Y = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(80),
                    TextID = R.MyInternationalizationString.CurtainRunTime,
                    TextAlignment = TextAlignment.CenterVertical,
                    TextColor = SkinStyle.Current.TextColor,
                };
                frameLayout.AddChidren(btnTime);
                // Shows the value divided by ten. For example, a stored 50 appears as "5" and 125
                // appears as "12.5".
                EditText etMaxout = new EditText()
                {
                    Gravity = Gravity.CenterHorizontal,
                    Y = btnTime.Bottom,
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(80),
                    TextAlignment = TextAlignment.Center,
                    Radius = 5,
                    BorderColor = SkinStyle.Current.BorderColor,
                    Text = (runTime / 10).ToString(),
                    BorderWidth = 1,
                    TextColor = SkinStyle.Current.TextColor
                };
                frameLayout.AddChidren(etMaxout);
                // Enter only hides the keyboard. Nothing is stored until Save is pressed.
                etMaxout.EditorEnterAction += (obj) =>
                {

                    Application.HideSoftInput();
                };
                FrameLayout flBottom = new FrameLayout()
                {
                    Y = Application.GetRealHeight(420),
                    Height = Application.GetRealHeight(85),
                    BackgroundColor = SkinStyle.Current.DialogTitle
                };
                frameLayout.AddChidren(flBottom);
                Button btnClose = new Button()
                {
                    Width = Application.GetRealWidth(249),
                    TextID = R.MyInternationalizationString.Close,
                    TextAlignment = TextAlignment.Center
                };
                flBottom.AddChidren(btnClose);
                // Closes without storing anything typed.
                btnClose.MouseUpEventHandler += (sender2, e2) =>
                {
                    dialog.Close();
                };

                // One-pixel divider between Close and Save. Each X is chained from the previous
                // button's Right.
                Button btnPublic = new Button()
                {
                    X = btnClose.Right,
                    Width = 1,
                    BackgroundColor = SkinStyle.Current.Black50Transparent
                };
                flBottom.AddChidren(btnPublic);
                Button btnSave = new Button()
                {
                    X = btnPublic.Right,
                    Width = Application.GetRealWidth(249),
                    TextID = R.MyInternationalizationString.SAVE,
                    TextAlignment = TextAlignment.Center
                };
                flBottom.AddChidren(btnSave);
                // Parses the text, multiplies by ten and truncates to a whole number. For example,
                // 12.34 becomes 123. Unparsable text, or a result outside 0 to 3600 (an entry
                // below 0 or above 360.09), throws into the catch. The catch shows an alert and
                // returns before dialog.Close, so the dialog stays open for a corrected entry.
                btnSave.MouseUpEventHandler += (sender2, e2) =>
                {
                    try
                    {
                        if (Double.TryParse(etMaxout.Text, out enteredSeconds))
                        {
                            runTime = (int)(enteredSeconds * 10);
                            if (runTime < 0 || runTime > 3600)
                            {
                                throw new Exception();
                            }
                            else
                            {
                                // Writes the value into whichever of the three types the curtain
                                // is. For any other type no RunTime is set, but the save below
                                // still runs.
                                if (curtain.Type == DeviceType.CurtainModel)
                                {
                                    (curtain as CurtainModel).RunTime = runTime;
                                }
                                else if (curtain.Type == DeviceType.CurtainTrietex)
                                {
                                    (curtain as CurtainTrietex).RunTime = runTime;
                                }
                                else if (curtain.Type == DeviceType.CurtainRoller)
                                {
                                    (curtain as CurtainRoller).RunTime = runTime;
                                }

                                // Persists the device object, passing its LoopID as text. For
                                // example, loop 3 is passed as "3".
                                FileUtils.SaveEquipmentMessage(curtain, curtain.LoopID.ToString());
                            }
                        }
                        else throw new Exception();
                    }
                    catch
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        return;
                    }
                    // Reached only after a successful save, because the catch returns first.
                    dialog.Close();
                };

                dialog.Show();
            });

            // Back arrow with a pressed-state image, on the left of the title bar.
            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            fltitle.AddChidren(btnBack);
            // Steps the parent PageLayout back one page. The cast requires this page to sit in a
            // PageLayout. Clearing curView makes UpdateStatus ignore later reports and ends each
            // while (curView != null) loop at its next check.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                var pageLayout = Parent as PageLayout;
                pageLayout.PageIndex--;
                curView = null;
            };

            // Room picture strip. Its height comes from MainPage.GetDesignHeight rather than
            // GetRealHeight.
            roomBackgroundImage = new FrameLayout()
            {
                Y = fltitle.Bottom,
                Height = MainPage.GetDesignHeight(360)
            };
            AddChidren(roomBackgroundImage);
            roomBackgroundImage.BackgroundImagePath = room.BackGroundImage;
            // A long press lets the user pick a new picture for the room. A null path leaves the
            // current image untouched.
            roomBackgroundImage.MouseLongEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                Camera.SelectPicture(delegate (string obj)
                {
                    if (obj != null)
                    {
                        room.BackGroundImage = obj;
                        roomBackgroundImage.BackgroundImagePath = obj;
                        // The save key is the class name plus the room name. For example, a room
                        // called Kitchen is saved as "Room_Kitchen".
                        room.Save(typeof(Room).Name + "_" + room.Name);
                    }
                }, room.Name, false);
            });

            // Chooses the panel from the curtain's Type. For a type matching none of the three,
            // only the title bar and picture exist, and the status read below is still sent.
            if (curtain.Type == DeviceType.CurtainModel)
            {
                var curtainMode = curtain as CurtainModel;
                if (curtainMode.RunTime == 0)
                {
                    curtainMode.RunTime = 10;
                }
                addCurtainModeul(curtain as CurtainModel);
            }
            else if (curtain.Type == DeviceType.CurtainTrietex)
            {
                var curtainTrietex = curtain as CurtainTrietex;
                if (curtainTrietex.RunTime == 0)
                {
                    curtainTrietex.RunTime = 10;
                }
                AddCurtainTrietex(curtain as CurtainTrietex);
            }
            else if (curtain.Type == DeviceType.CurtainRoller)
            {
                var curtainRoller = curtain as CurtainRoller;
                if (curtainRoller.RunTime == 0)
                {
                    curtainRoller.RunTime = 10;
                }
                AddCurtainRoller(curtain as CurtainRoller);
            }
            // Requests the curtain's current state on LoopID, sending the request three times.
            Control.ControlBytesSend(Command.ReadCurtainStatus, curtain.SubnetID, curtain.DeviceID, new byte[] { curtain.LoopID }, SendCount.Three, null);
        }

        /// <summary>
        /// Builds the panel for a curtain with only open, stop and close states: three image
        /// buttons, each with a caption below. A press sets Status locally and sends
        /// UpdataCurtainModelStutas with the LoopID and a code: 1 for open, 2 for close, 0 for
        /// stop. It then highlights only that button. Finally, the button matching the current
        /// Status is highlighted, and any status other than Close or Open counts as stop.
        /// </summary>
        private void addCurtainModeul(CurtainModel curtainMode)
        {
            btnTitle.Text = curtainMode.Name;
            FrameLayout flBottom = new FrameLayout()
            {
                Height = Application.GetRealHeight(400),
                Width = Application.GetRealWidth(640),
                Y = roomBackgroundImage.Bottom,
            };
            AddChidren(flBottom);
            // The three buttons share a size and a row. Their X positions of 80, 258 and 436
            // design units spread them across the 640-wide frame.
            btnOpenCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(80),
                Y = Application.GetRealHeight(50),
                UnSelectedImagePath = "Curtain/CurtainOpen.png",
                SelectedImagePath = "Curtain/CurtainOpenSelected.png"
            };
            flBottom.AddChidren(btnOpenCurtain);
            btnStopCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(258),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
            };
            flBottom.AddChidren(btnStopCurtain);
            btnCloseCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(436),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainClose.png",
                SelectedImagePath = "Curtain/CurtainCloseSelected.png"
            };
            flBottom.AddChidren(btnCloseCurtain);

            // Captions sit 5 design units under the buttons and reuse each button's X.
            Button btnTxtOpenCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnOpenCurtain.X,
                Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                TextID = R.MyInternationalizationString.Open,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnTxtOpenCurtain);
            Button btnText = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnStopCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Stop,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnText);
            Button btnTxtCloseCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnCloseCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Close2,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnTxtCloseCurtain);


            btnCloseCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                curtainMode.Status = CurtainStatus.Close;
                // The payload is the loop number followed by the command code. Status is set
                // before sending, so the stored state reflects the press even before any device
                // report arrives.
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainMode.SubnetID, curtainMode.DeviceID, new byte[] { curtainMode.LoopID, 2 }, SendCount.Three);

                (sender3 as Button).IsSelected = true;
                btnOpenCurtain.IsSelected = false;
                btnStopCurtain.IsSelected = false;
            });
            btnOpenCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                curtainMode.Status = CurtainStatus.Open;
                // Open uses code 1.
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainMode.SubnetID, curtainMode.DeviceID, new byte[] { curtainMode.LoopID, 1 }, SendCount.Three);
                (sender3 as Button).IsSelected = true;
                btnCloseCurtain.IsSelected = false;
                btnStopCurtain.IsSelected = false;
            });
            btnStopCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                curtainMode.Status = CurtainStatus.Stop;
                // Stop uses code 0.
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainMode.SubnetID, curtainMode.DeviceID, new byte[] { curtainMode.LoopID, 0 }, SendCount.Three);
                (sender3 as Button).IsSelected = true;
                btnOpenCurtain.IsSelected = false;
                btnCloseCurtain.IsSelected = false;
            });


            // These handlers use = rather than +=, so each replaces any earlier MouseUp handler.
            // Clearing the highlight on release means a press highlights its button only until the
            // finger lifts, unless UpdateStatus sets it again.
            btnStopCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnStopCurtain.IsSelected = false;
            });
            btnOpenCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnOpenCurtain.IsSelected = false;
            });
            btnCloseCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                btnCloseCurtain.IsSelected = false;
            });

            // Initial highlight, taken from the Status the page was opened with.
            if (curtainMode.Status == CurtainStatus.Close)
            {
                btnCloseCurtain.IsSelected = true;
            }
            else if (curtainMode.Status == CurtainStatus.Open)
            {
                btnOpenCurtain.IsSelected = true;
            }
            else
            {
                btnStopCurtain.IsSelected = true;
            }
        }
        /// <summary>
        /// Builds the panel for a curtain that reports a position: icon and caption, a seek bar
        /// with a percentage label, and open, stop and close buttons. Dragging the bar changes
        /// CurtainProress and, on release, sends the position to ProgressLoopID. The buttons send
        /// their command to LoopID and animate the bar locally. The method ends by starting
        /// statrtReadProgress.
        /// </summary>
        private void AddCurtainTrietex(CurtainTrietex curtainTrietex)
        {
            btnTitle.Text = curtainTrietex.Name;
            FrameLayout flSushiCurtain = new FrameLayout()
            {
                Height = Application.GetRealHeight(320),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Width = Application.GetRealWidth(640),
                Y = roomBackgroundImage.Bottom
            };
            AddChidren(flSushiCurtain);

            Button btnCurtain = new Button()
            {
                X = Application.GetRealWidth(20),
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(105),
                Height = Application.GetRealHeight(105),
                UnSelectedImagePath = "Curtain/curtain1.png",
            };
            flSushiCurtain.AddChidren(btnCurtain);
            Button btnCurrentLearn = new Button()
            {
                X = btnCurtain.Right,
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(105),
                TextID = R.MyInternationalizationString.CurrentStatus,
                TextAlignment = TextAlignment.CenterVertical
            };
            flSushiCurtain.AddChidren(btnCurrentLearn);
            FrameLayout frameLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(480),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(60),
                Y = Application.GetRealHeight(150)
            };
            flSushiCurtain.AddChidren(frameLayout);
            // Starts at the stored CurtainProress, so the bar shows the last known position before
            // any report arrives.
            horizontalSeekBar = new HorizontalSeekBar()
            {
                Progress = curtainTrietex.CurtainProress,
                ThumbColor = SkinStyle.Current.ThumbColor,
                ProgressColor = SkinStyle.Current.SelectedColor
            };
            frameLayout.AddChidren(horizontalSeekBar);
            // Percentage label to the right of the bar, aligned to the bar frame's Y.
            btnCurrentStatus = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(60),
                X = frameLayout.Right,
                Y = frameLayout.Y,
                Text = curtainTrietex.CurtainProress.ToString() + "%",
                TextColor = SkinStyle.Current.TextColor1
            };
            flSushiCurtain.AddChidren(btnCurrentStatus);
            Button btnOpenSushiCurtain = new Button()
            {
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(60),
                X = frameLayout.Right,
                Y = Application.GetRealHeight(210),
                TextID = R.MyInternationalizationString.Open,
                TextColor = SkinStyle.Current.TextColor1
            };
            flSushiCurtain.AddChidren(btnOpenSushiCurtain);
            // Keeps the label and the stored CurtainProress in step with the bar. The cast to byte
            // keeps only the low eight bits, so positions are expected to stay within 0 to 255.
            horizontalSeekBar.ProgressChanged += new Action<View, int>((sender, e) =>
            {
                btnCurrentStatus.Text = e.ToString() + "%";
                curtainTrietex.CurtainProress = (byte)e;
            });
            // Pressing the bar cancels any running animation, so it cannot move the thumb while
            // the user drags.
            horizontalSeekBar.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
           {
               stop();
           });
            // On release, sends the bar position as one byte to ProgressLoopID. Convert.ToByte
            // throws for values outside 0 to 255. It then starts a thread that only sleeps 20
            // seconds and clears th. During that time UpdateStatus leaves the bar and label alone.
            horizontalSeekBar.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.ProgressLoopID, Convert.ToByte(horizontalSeekBar.Progress) }, SendCount.Three, null);
                btnCurrentStatus.Text = curtainTrietex.CurtainProress.ToString() + "%";
                th = new System.Threading.Thread(left =>
                {
                    System.Threading.Thread.Sleep(20000);
                    th = null;
                });
                th.Start();
            });

            FrameLayout flBottom = new FrameLayout()
            {
                Height = Application.GetRealHeight(350),
                Y = flSushiCurtain.Bottom + Application.GetRealHeight(3),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(flBottom);

            btnOpenCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(50),
                UnSelectedImagePath = "Curtain/CurtainOpen.png",
                SelectedImagePath = "Curtain/CurtainOpenSelected.png"
            };
            flBottom.AddChidren(btnOpenCurtain);
            btnStopCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(258),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
            };
            flBottom.AddChidren(btnStopCurtain);
            btnCloseCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(476),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainClose.png",
                SelectedImagePath = "Curtain/CurtainCloseSelected.png"
            };
            flBottom.AddChidren(btnCloseCurtain);

            Button btnTxtOpenCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnOpenCurtain.X,
                Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                TextID = R.MyInternationalizationString.Open,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnTxtOpenCurtain);
            Button btnText = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnStopCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Stop,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnText);
            Button btnTxtCloseCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnCloseCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Close2,
                TextColor = SkinStyle.Current.TextColor1
            };
            flBottom.AddChidren(btnTxtCloseCurtain);

            // Close sends code 2 to LoopID and cancels any running animation. With a positive
            // Speed it then starts a thread that lowers a local copy of the bar value by Speed * 2
            // every 200 ms and copies it into the bar and label on the main thread. For example,
            // with Speed 5 and the bar at 30, the bar shows 20, 10, 0 over about 600 ms.
            btnCloseCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.LoopID, 2 }, SendCount.Three);
                stop();
                // Captured per press, so each animation starts from wherever the bar is when the
                // button goes down.
                double CurProgress = horizontalSeekBar.Progress;

                // With Speed zero or less no animation runs, and the bar changes only through
                // reports or dragging.
                if (curtainTrietex.Speed > 0)
                {
                    th = new System.Threading.Thread(left =>
                   {
                       // Ends early when the page is left, because the back handler sets curView
                       // to null.
                       while (curView != null)
                       {
                           System.Threading.Thread.Sleep(200);
                           CurProgress -= curtainTrietex.Speed * 2;
                           // Clamping at 0 keeps the bar and label from going negative when Speed
                           // * 2 does not divide the start value. For example, 25 with a step of
                           // 10 gives 15, 5, then 0 instead of -5.
                           CurProgress = CurProgress < 0 ? 0 : CurProgress;
                           Application.RunOnMainThread(() =>
                           {
                               horizontalSeekBar.Progress = (int)CurProgress;
                               btnCurrentStatus.Text = ((int)CurProgress).ToString() + "%";
                           });


                           if (CurProgress <= 0)
                               break;
                       }
                       // After the loop, th stays non-null for two more seconds, so reports
                       // arriving just after the animation do not move the bar yet.
                       System.Threading.Thread.Sleep(2000);
                       th = null;
                   });
                    th.Start();
                }
            });
            // Open mirrors close: it sends code 1 and raises the value by Speed * 2 per 200 ms
            // tick, clamped at 100. For example, with Speed 3 a bar at 88 goes to 94, then 100.
            btnOpenCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.LoopID, 1 }, SendCount.Three);
                stop();
                double CurProgress = horizontalSeekBar.Progress;

                if (curtainTrietex.Speed > 0)
                {
                    th = new System.Threading.Thread(left =>
                   {
                       while (curView != null)
                       {
                           System.Threading.Thread.Sleep(200);
                           CurProgress += curtainTrietex.Speed * 2;
                           CurProgress = CurProgress > 100 ? 100 : CurProgress;
                           Application.RunOnMainThread(() =>
                           {
                               horizontalSeekBar.Progress = (int)CurProgress;
                               btnCurrentStatus.Text = ((int)CurProgress).ToString() + "%";
                           });


                           if (CurProgress >= 100)
                               break;
                       }
                       System.Threading.Thread.Sleep(2000);
                       th = null;
                   });
                    th.Start();
                }
            });
            // Stop sends code 0 and cancels the animation, leaving the bar where it was. Since
            // stop() clears th, the next UpdateStatus call can move the bar straight away.
            btnStopCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.LoopID, 0 }, SendCount.Three);
                stop();
            });
            btnStopCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnStopCurtain.IsSelected = false;
            });
            btnOpenCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnOpenCurtain.IsSelected = false;
            });
            btnCloseCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                btnCloseCurtain.IsSelected = false;
            });


            // Starts the position poll for this page, once the bar and label it relies on exist.
            statrtReadProgress();
        }
        /// <summary>
        /// The single background thread this page tracks. It is either an animation thread after an
        /// open or close press, or a 20-second hold after a slider release. UpdateStatus treats a
        /// non-null value as "do not refresh". Each thread sets th to null when it finishes, and
        /// stop() aborts and clears it.
        /// </summary>
        System.Threading.Thread th;
        /// <summary>
        /// Called before starting a new animation and when the bar is pressed, so at most one
        /// tracked thread drives the bar at a time. Any exception from Abort is caught and ignored.
        /// </summary>
        void stop()
        {
            try
            {
                if (th != null)
                {
                    th.Abort();
                    th = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same structure and behaviour as AddCurtainTrietex, but for a roller. It uses up and down
        /// images and captions in place of open and close, and centres the stop button with
        /// Gravity. It does not call statrtReadProgress. Up sends 1, down 2 and stop 0 to LoopID;
        /// the slider sends its position to ProgressLoopID.
        /// </summary>
        private void AddCurtainRoller(CurtainRoller curtainRoller)
        {
            btnTitle.Text = curtainRoller.Name;
            FrameLayout flCurtainRoller = new FrameLayout()
            {
                Height = Application.GetRealHeight(320),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = roomBackgroundImage.Bottom
            };
            AddChidren(flCurtainRoller);

            Button btnCurtain = new Button()
            {
                X = Application.GetRealWidth(20),
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(105),
                Height = Application.GetRealHeight(105),
                UnSelectedImagePath = "Curtain/rollerCurtain.png",
            };
            flCurtainRoller.AddChidren(btnCurtain);
            Button btnCurrentLearn = new Button()
            {
                X = btnCurtain.Right,
                Y = Application.GetRealHeight(20),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(105),
                TextID = R.MyInternationalizationString.CurrentStatus,
                TextAlignment = TextAlignment.CenterVertical
            };
            flCurtainRoller.AddChidren(btnCurrentLearn);

            FrameLayout frameLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(480),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(60),
                Y = Application.GetRealHeight(150)
            };
            flCurtainRoller.AddChidren(frameLayout);
            // The bar fills the frame's height and is centred vertically. It starts at the stored
            // CurtainProress.
            horizontalSeekBar = new HorizontalSeekBar()
            {
                Height = LayoutParams.MatchParent,
                Gravity = Gravity.CenterVertical,

                Progress = curtainRoller.CurtainProress,
                ThumbColor = SkinStyle.Current.ThumbColor
            };

            frameLayout.AddChidren(horizontalSeekBar);
            btnCurrentStatus = new Button()
            {
                Width = Application.GetRealWidth(90),
                Height = Application.GetRealHeight(60),
                X = frameLayout.Right,
                Y = frameLayout.Y,
                Text = curtainRoller.CurtainProress.ToString() + "%",
                TextColor = SkinStyle.Current.TextColor1
            };
            flCurtainRoller.AddChidren(btnCurrentStatus);
            // As on the Trietex panel, the byte cast keeps only the low eight bits of the bar
            // value.
            horizontalSeekBar.ProgressChanged += new Action<View, int>((sender, e) =>
            {

                btnCurrentStatus.Text = e.ToString() + "%";
                curtainRoller.CurtainProress = (byte)e;
            });
            horizontalSeekBar.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
           {
               stop();
           });
            // On release, sends the position to ProgressLoopID and holds off UpdateStatus for 20
            // seconds through th.
            horizontalSeekBar.MouseUpEventHandler += new EventHandler<MouseEventArgs>((sender, e) =>
            {
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.ProgressLoopID, Convert.ToByte(horizontalSeekBar.Progress) }, SendCount.Three, null);

                btnCurrentStatus.Text = curtainRoller.CurtainProress.ToString() + "%";
                th = new System.Threading.Thread(left =>
                {
                    System.Threading.Thread.Sleep(20000);
                    th = null;
                });
                th.Start();
            });

            FrameLayout frameLayout1 = new FrameLayout()
            {
                Y = flCurtainRoller.Bottom + Application.GetRealHeight(3),
                Height = Application.GetRealHeight(350),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            // Tags the button panel with subnet, device and loop IDs joined as text. For example,
            // 1, 20 and 3 give "1203".
            frameLayout1.AddTag("UpdataKey", curtainRoller.SubnetID.ToString() + curtainRoller.DeviceID.ToString() + curtainRoller.LoopID.ToString());
            AddChidren(frameLayout1);

            btnOpenCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(40),
                Y = Application.GetRealHeight(50),
                UnSelectedImagePath = "Curtain/CurtainRollerUp.png",
                SelectedImagePath = "Curtain/CurtainRollerUpOn.png"
            };
            frameLayout1.AddChidren(btnOpenCurtain);
            btnStopCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                Gravity = Gravity.CenterHorizontal,
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
            };
            frameLayout1.AddChidren(btnStopCurtain);
            btnCloseCurtain = new Button()
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(476),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainRollerDown.png",
                SelectedImagePath = "Curtain/CurtainRollerDownOn.png"
            };
            frameLayout1.AddChidren(btnCloseCurtain);

            Button btnTxtOpenCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnOpenCurtain.X,
                Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                TextID = R.MyInternationalizationString.Up,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameLayout1.AddChidren(btnTxtOpenCurtain);
            Button btnText = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnStopCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Stop,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameLayout1.AddChidren(btnText);
            Button btnTxtCloseCurtain = new Button()
            {
                Width = Application.GetRealWidth(124),
                Height = Application.GetRealHeight(30),
                X = btnCloseCurtain.X,
                Y = btnTxtOpenCurtain.Y,
                TextID = R.MyInternationalizationString.Down,
                TextColor = SkinStyle.Current.TextColor1
            };
            frameLayout1.AddChidren(btnTxtCloseCurtain);

            // Down sends code 2 to LoopID and then animates the bar toward 0 by Speed * 2 every
            // 200 ms, as on the Trietex panel.
            btnCloseCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 2 }, SendCount.Three);
                stop();
                double CurProgress = horizontalSeekBar.Progress;

                if (curtainRoller.Speed > 0)
                {
                    th = new System.Threading.Thread(left =>
                   {
                       while (curView != null)
                       {
                           System.Threading.Thread.Sleep(200);
                           CurProgress -= curtainRoller.Speed * 2;
                           CurProgress = CurProgress < 0 ? 0 : CurProgress;
                           Application.RunOnMainThread(() =>
                           {
                               horizontalSeekBar.Progress = (int)CurProgress;
                               btnCurrentStatus.Text = ((int)CurProgress).ToString() + "%";
                           });

                           if (CurProgress <= 0)
                               break;
                       }
                       // Keeps th set for two seconds after the animation so reports do not move
                       // the bar at once.
                       System.Threading.Thread.Sleep(2000);
                       th = null;
                   });
                    th.Start();
                }
            });
            // Up sends code 1 and animates the bar toward 100 in the same steps.
            btnOpenCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 1 }, SendCount.Three);
                stop();
                double CurProgress = horizontalSeekBar.Progress;

                if (curtainRoller.Speed > 0)
                {
                    th = new System.Threading.Thread(left =>
                   {
                       while (curView != null)
                       {
                           System.Threading.Thread.Sleep(200);
                           CurProgress += curtainRoller.Speed * 2;
                           CurProgress = CurProgress > 100 ? 100 : CurProgress;
                           Application.RunOnMainThread(() =>
                           {
                               horizontalSeekBar.Progress = (int)CurProgress;
                               btnCurrentStatus.Text = ((int)CurProgress).ToString() + "%";
                           });

                           if (CurProgress >= 100)
                               break;
                       }
                       System.Threading.Thread.Sleep(2000);
                       th = null;
                   });
                    th.Start();
                }
            });
            // Stop sends code 0 and cancels any running animation, leaving the bar in place.
            btnStopCurtain.MouseDownEventHandler += new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                (sender3 as Button).IsSelected = true;
                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.LoopID, 0 }, SendCount.Three);
                stop();
            });
            btnStopCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnStopCurtain.IsSelected = false;
            });
            btnOpenCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender, e) =>
            {
                btnOpenCurtain.IsSelected = false;
            });
            btnCloseCurtain.MouseUpEventHandler = new EventHandler<MouseEventArgs>((sender3, e3) =>
            {
                btnCloseCurtain.IsSelected = false;
            });

        }
        /// <summary>
        /// Runs on a pool task. It first reads the position on ProgressLoopID three times, then
        /// checks every 300 ms while curView is non-null. The poll is active only while
        /// readProgressDateTime is not DateTime.MaxValue. Each change of CurtainProress resets the
        /// timestamp to now. While the last change is under a second old, another read is sent with
        /// SendCount.Zero. After a full second without change, the timestamp returns to MaxValue.
        /// </summary>
        private void statrtReadProgress()
        {
            // Last position the loop has seen. It starts at 0, so a first reading of 0 does not
            // count as a change.
            int endProgress = 0;
            System.Threading.Tasks.Task.Run(() =>
            {
                if (curtain.Type == DeviceType.CurtainRoller)
                {
                    CurtainRoller curtainRoller = curtain as CurtainRoller;
                    Control.ControlBytesSend(Command.ReadCurtainStatus, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.ProgressLoopID }, SendCount.Three, null);
                }
                else if (curtain.Type == DeviceType.CurtainTrietex)
                {
                    CurtainTrietex CurtainTrietex = curtain as CurtainTrietex;
                    Control.ControlBytesSend(Command.ReadCurtainStatus, CurtainTrietex.SubnetID, CurtainTrietex.DeviceID, new byte[] { CurtainTrietex.ProgressLoopID }, SendCount.Three, null);
                }

                while (curView != null)
                {
                    System.Threading.Thread.Sleep(300);
                    // Without this check, the timestamp could stay at MaxValue with an unchanged
                    // position. DateTime.Now minus MaxValue is negative, so it is always under
                    // 1000 ms and reads would be sent on every tick.
                    if (readProgressDateTime != DateTime.MaxValue)
                    {
                        if (curtain.Type == DeviceType.CurtainRoller)
                        {
                            CurtainRoller curtainRoller = curtain as CurtainRoller;
                            // Example readings at 300 ms steps: 10, 25, 25, 25, 25. The 25 resets
                            // the time, the next two 25s (about 300 and 600 ms later) still send
                            // reads, and the last (about 900 ms later) does too. The tick after
                            // that, about 1.2 s after the change, sets MaxValue.
                            if (curtainRoller.CurtainProress != endProgress)
                            {
                                endProgress = curtainRoller.CurtainProress;
                                readProgressDateTime = DateTime.Now;
                            }

                            if ((DateTime.Now - readProgressDateTime).TotalMilliseconds < 1000)
                            {
                                // Repeat reads use SendCount.Zero, while the opening read uses
                                // Three.
                                Control.ControlBytesSend(Command.ReadCurtainStatus, curtainRoller.SubnetID, curtainRoller.DeviceID, new byte[] { curtainRoller.ProgressLoopID }, SendCount.Zero, null);
                            }
                            else
                            {
                                readProgressDateTime = DateTime.MaxValue;
                            }
                        }
                        else if (curtain.Type == DeviceType.CurtainTrietex)
                        {
                            CurtainTrietex CurtainTrietex = curtain as CurtainTrietex;
                            // Same change tracking as the roller branch, using the Trietex
                            // object's position.
                            if (CurtainTrietex.CurtainProress != endProgress)
                            {
                                endProgress = CurtainTrietex.CurtainProress;
                                readProgressDateTime = DateTime.Now;
                            }

                            if ((DateTime.Now - readProgressDateTime).TotalMilliseconds < 1000)
                            {
                                Control.ControlBytesSend(Command.ReadCurtainStatus, CurtainTrietex.SubnetID, CurtainTrietex.DeviceID, new byte[] { CurtainTrietex.ProgressLoopID }, SendCount.Zero, null);
                            }
                            else
                            {
                                readProgressDateTime = DateTime.MaxValue;
                            }
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Time of the last position change seen by statrtReadProgress, or DateTime.MaxValue when
        /// the poll is idle. It starts idle.
        /// </summary>
        System.DateTime readProgressDateTime = DateTime.MaxValue;

    }
}
