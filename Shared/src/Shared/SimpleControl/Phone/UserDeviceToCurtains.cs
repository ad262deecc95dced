/*
 * Lists every curtain device across all named rooms, lets the user send open, stop and close
 * commands to each one or to all at once, and keeps the row buttons and a shared curtain count in
 * step with status reports. showAllRoomCurtain builds the page and stores it in the static
 * curView. UpdateStata reads curView on the main thread to find a row by its tag and reselect its
 * buttons, and the back button clears curView again. The readAllStatus methods walk Room.Lists and
 * send a status read for each distinct curtain address; the public one runs on a replaceable
 * thread with a half-second pause between sends. UpdateBrighingCount recounts curtains that are
 * open or in Init state and pushes the total to UserDeviceView only when it has changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A page built on FrameLayout. Its static members serve whichever instance is on screen, and
    /// its instance members build that page.
    /// </summary>
    public class UserDeviceToCurtains : FrameLayout
    {
        /// <summary>
        /// The page instance now shown, or null. It is set only as the last step of
        /// showAllRoomCurtain and cleared by the back button, so UpdateStata drops row updates when
        /// no page is visible. Because it is static, a page built later replaces the earlier one
        /// here.
        /// </summary>
        private static UserDeviceToCurtains curView;

        /// <summary>
        /// Holds one row per curtain. Each row is a plain FrameLayout whose Tag is the device's
        /// CommonLoopID as text, which is the key UpdateStata matches on. It stays null until
        /// showAllRoomCurtain runs.
        /// </summary>
        private VerticalScrolViewLayout equipmentListScrolView;

        /// <summary>
        /// Counts curtains in named rooms whose Status is Open or Init. The three curtain types are
        /// checked separately because each must be cast to its own class to read Status. Close and
        /// any other status are not counted. Example: one model Open, one roller Init and one
        /// Trietex curtain Close give a count of 2.
        /// </summary>
        public static void UpdateBrighingCount()
        {
            int count = 0;
            foreach (var room in Room.Lists)
            {
                // Rooms that are null or have a null or empty name are skipped, the same name rule
                // the page list and controlAllCurtain use.
                if (room != null && !string.IsNullOrEmpty(room.Name))
                {
                    foreach (var device in room.DeviceList)
                    {
                        if (device.Type == DeviceType.CurtainModel)
                        {
                            // The direct cast relies on Type matching the concrete class; a
                            // mismatch throws InvalidCastException and ends the count.
                            if (((CurtainModel) device).Status == CurtainStatus.Open || ((CurtainModel) device).Status == CurtainStatus.Init)
                            {
                                count++;
                            }
                        }
                        else if (device.Type == DeviceType.CurtainRoller)
                        {
                            if (((CurtainRoller) device).Status == CurtainStatus.Open || ((CurtainRoller) device).Status == CurtainStatus.Init)
                            {
                                count++;
                            }
                        }
                        else if (device.Type == DeviceType.CurtainTrietex)
                        {
                            if (((CurtainTrietex) device).Status == CurtainStatus.Open || ((CurtainTrietex) device).Status == CurtainStatus.Init)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            // The total is pushed only when it differs from UserDeviceView.CurtainCount, so
            // repeated calls with no change cause no UI update. The logged value is the old count,
            // from before the update.
            if (UserDeviceView.CurtainCount != count)
            {
                Utlis.WriteLine($"UserDeviceView.CurtainCount : {UserDeviceView.CurtainCount}");
                UserDeviceView.UpdataDeviceCountNumber(count,MyInternationalizationString.Curtain);
            }

        }

        /// <summary>
        /// Sends a status read to each curtain in every non-null room, including rooms with an
        /// empty name, on a new thread that replaces any pass still running. With isRead true, each
        /// collected device's LastUpdateTime is first set to DateTime.MinValue, so any later check
        /// against the current time treats it as due. Callers outside the class reach this
        /// overload. Inside the class, a call with no arguments binds to the private parameterless
        /// readAllStatus, because C# prefers the overload that needs no default values.
        /// </summary>
        public static void readAllStatus(bool isRead = false)
        {
            // The device list is built once on the calling thread and captured by the worker, so
            // devices added to rooms after this call are not read in this pass.
            var commons = new List<Common>();
            foreach (var room in Room.Lists)
            {
                if (room != null)
                {
                    commons.AddRange(room.DeviceList.FindAll(obj =>
                        obj.Type == DeviceType.CurtainModel || obj.Type == DeviceType.CurtainRoller ||
                        obj.Type == DeviceType.CurtainTrietex));
                }
            }

            if (isRead)
            {
                foreach (var common in commons)
                {
                    common.LastUpdateTime = DateTime.MinValue;
                }
            }
            // Stops an earlier pass so that two passes do not interleave their sends. Where the
            // runtime cannot abort threads, Abort throws PlatformNotSupportedException, which is
            // swallowed here, and the old pass then runs to its end beside the new one.
            if (thread != null)
            {
                try { thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }

            // IsBackground is not set, so this is a foreground thread, unlike the short 300 ms
            // timers started by the row Stop buttons.
            thread = new Thread(() =>
            {
                try
                {
                    // Holds the addresses already read in this pass. Two entries with the same
                    // type, subnet, device and loop, for example the same curtain listed in two
                    // rooms, get only one read.
                    List<string> ids = new List<string>();
                    foreach (var common in commons)
                    {
                        // Example key: type CurtainRoller, subnet 1, device 20 and loop 3 give
                        // "CurtainRoller_1_20_3".
                        string id = common.Type +"_"+common.SubnetID + "_" + common.DeviceID + "_" + common.LoopID;
                        if (!ids.Contains(id))
                        {
                            ids.Add(id);
                            // The half-second pause comes before every distinct send, so a pass
                            // over N distinct curtains takes about N × 0.5 s; six curtains take
                            // about three seconds before the last read goes out. Duplicate entries
                            // skip both the pause and the send.
                            Thread.Sleep(500);
                            // Model curtains are read with their LoopID unchanged. The else branch
                            // covers the only other collected types, rollers and Trietex curtains,
                            // which are read with LoopID plus 16.
                            if (common.Type == DeviceType.CurtainModel)
                            {
                                Control.ControlBytesSend(Command.ReadCurtainStatus, common.SubnetID, common.DeviceID,
                                    new byte[] {common.LoopID}, SendCount.Three, null);
                            }
                            else
                            {
                                // The sum is cast to a byte, so loop 3 sends 19. In an unchecked
                                // context a loop of 240 or more wraps past 255; for example, 250
                                // gives 266, which becomes 10.
                                Control.ControlBytesSend(Command.ReadCurtainStatus, common.SubnetID, common.DeviceID,
                                    new byte[] {(byte) (common.LoopID + 16)}, SendCount.Three, null);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Clear the shared field, if it still holds this thread, whether the pass ends
                    // normally, throws or is aborted, so the next call does not try to abort a
                    // finished thread.
                    Interlocked.CompareExchange(ref thread, null, Thread.CurrentThread);
                }
            });
            // Start runs only after the field holds this thread, so the worker's finally compares
            // against the right object. If Start ran first, a very fast pass could finish before
            // the assignment and leave the field pointing at a finished thread.
            thread.Start();
        }

        /// <summary>
        /// The one status-read pass started by the public readAllStatus, or null when none is
        /// running. The caller writes it when starting a pass, and the worker's finally clears it
        /// only if it still holds that worker.
        /// </summary>
        private static Thread thread=null;
        /// <summary>
        /// Takes a curtain whose status changed. All work runs on the main thread because it
        /// touches views. It refreshes the count, then, if the page is showing, finds each row
        /// whose Tag equals the curtain's CommonLoopID text and reselects that row's buttons. obj5
        /// picks the button: 1 selects Open, 2 selects Close, and any other value, including 0,
        /// selects Stop. Example: obj5 of 2 leaves only Close selected in that row.
        /// </summary>
        public static void UpdateStata(Common curtain)
        {
            Application.RunOnMainThread(() =>
            {
                // The count is refreshed before the curView check, so the total stays current in
                // UserDeviceView even when this page is not shown.
                UpdateBrighingCount();
                if(curView==null)
                    return;
                for (int i = 0; i < curView.equipmentListScrolView.ChildrenCount; i++)
                {
                    // Comparing GetType() for equality matches only plain FrameLayout children,
                    // not subclasses. Rows are created as plain FrameLayout, so they match.
                    if (curView.equipmentListScrolView.GetChildren(i).GetType() == typeof(FrameLayout))
                    {
                        var view = (FrameLayout) curView.equipmentListScrolView.GetChildren(i);
                        var tag = view.Tag;
                        // Every row with a matching tag is updated, so if two devices share a
                        // CommonLoopID, both rows show the same state.
                        if (tag != null && tag.ToString() == curtain.CommonLoopID.ToString())
                        {
                            for (int j = 0; j < view.ChildrenCount; j++)
                            {
                                if (view.GetChildren(j).GetType() == typeof(Button))
                                {
                                    var button = (Button) view.GetChildren(j);
                                    // Each Button child is cleared first, including the name,
                                    // image and bottom-line buttons, which have no Tag. As a
                                    // result only one of the three tagged buttons ends up
                                    // selected.
                                    button.IsSelected = false;
                                    if (button.Tag != null)
                                    {
                                        var tagString = button.Tag.ToString();
                                        if (curtain.obj5 == 1)
                                        {
                                            if (tagString == "Open")
                                            {
                                                button.IsSelected = true;
                                            }
                                        }
                                        else if (curtain.obj5 == 2)
                                        {
                                            if (tagString == "Close")
                                            {
                                                button.IsSelected = true;
                                            }
                                        }
                                        else
                                        {
                                            if (tagString == "Stop")
                                            {
                                                button.IsSelected = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Only sets the background; showAllRoomCurtain builds the content. The back button it
        /// creates later expects Parent to be a PageLayout.
        /// </summary>
        public UserDeviceToCurtains()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Builds the whole page. It adds a 90-high header at Y 36 with title, logo and back
        /// button, a 110-high bar with All ON and All OFF, and a scrolling list below. It then adds
        /// one row for each CurtainModel, CurtainRoller and CurtainTrietex in a room with a
        /// non-empty name. Rows send commands on mouse down and open the single-curtain page on
        /// mouse up. Calling this twice adds a second set of views on top of the first.
        /// </summary>
        public void showAllRoomCurtain()
        {
            // Sizes and positions are given in design units and scaled by
            // Application.GetRealHeight and GetRealWidth, so the layout follows the device screen.
            FrameLayout topView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            AddChidren(topView);
            Button title = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(R.MyInternationalizationString.Curtains),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            topView.AddChidren(title);
            Button buttonAppImage = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            topView.AddChidren(buttonAppImage);
            Button return_btn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            topView.AddChidren(return_btn);
            // Steps the parent PageLayout back one page and clears curView, so UpdateStata stops
            // touching this page. This is the only place curView is cleared, so leaving the page
            // any other way keeps it set. If Parent is not a PageLayout, the as cast gives null
            // and the decrement throws NullReferenceException.
            return_btn.MouseUpEventHandler += (sender, e) =>
            {
                var temp = (Parent as PageLayout);
                temp.PageIndex--;
                curView = null;
            };
            FrameLayout lightControlTop = new FrameLayout()
            {
                Height = Application.GetRealHeight(110),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = topView.Bottom,
            };
            AddChidren(lightControlTop);

            // All ON and All OFF are each 320 wide and sit side by side. The 1-wide button placed
            // at btnAllON.Right draws the divider between them.
            Button btnAllON = new Button()
            {
                Width = Application.GetRealWidth(320),
                TextSize = 16,
                TextID = MyInternationalizationString.ALLON,
                TextColor = SkinStyle.Current.TextColor1,
            };
            lightControlTop.AddChidren(btnAllON);



            Button btnAllOff = new Button()
            {
                Width = Application.GetRealWidth(320),
                X = btnAllON.Right,
                TextSize = 16,
                TextID = MyInternationalizationString.ALLOFF,
                TextColor = SkinStyle.Current.TextColor1
            };
            Button buttonSegmentation = new Button()
            {
                Width = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnAllON.Right,
            };
            lightControlTop.AddChidren(buttonSegmentation);

            // Highlights All ON and resets All OFF as soon as it is tapped, before the user
            // answers the alert, so the highlight stays even if the alert is cancelled. Only a
            // true result from the alert sends state 1 to every curtain through controlAllCurtain.
            btnAllON.MouseUpEventHandler += (sender, e) =>
            { 
                btnAllON.TextColor = SkinStyle.Current.SelectedColor;
                btnAllOff.TextColor = SkinStyle.Current.TextColor1;
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                    Language.StringByID(MyInternationalizationString.SureOpenAllCurtian),
                    Language.StringByID(MyInternationalizationString.Cancel),
                    Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        controlAllCurtain(1);
                    }
                };
            };
            lightControlTop.AddChidren(btnAllOff);

            // Mirrors All ON: it highlights itself, resets All ON and, when the alert reports
            // true, sends state 2 to every curtain.
            btnAllOff.MouseUpEventHandler += (sender, e) =>
            {
                btnAllON.TextColor = SkinStyle.Current.TextColor1;
                btnAllOff.TextColor = SkinStyle.Current.SelectedColor;
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip),
                    Language.StringByID(MyInternationalizationString.SureCloseAllCurtian),
                    Language.StringByID(MyInternationalizationString.Cancel),
                    Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        controlAllCurtain(2);
                    }
                };
            };
            // The list height is the design height minus the header offset 36, the header 90 and
            // the bar 110, so it fills the screen below the bar. If DesignHeight were 1136, that
            // would be 900 design units before scaling.
            equipmentListScrolView = new VerticalScrolViewLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 110),
                Y = lightControlTop.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(equipmentListScrolView);


            // Rooms whose Name is null or empty get no rows. Each device is tested against three
            // separate type checks, so it gets at most one row, and devices of other types are
            // ignored.
            foreach (var room in Room.Lists)
            {
                if (!string.IsNullOrEmpty(room.Name))
                {
                    foreach (var device in room.DeviceList)
                    {
                        if (device.Type == DeviceType.CurtainModel)
                        {
                            var curtainmodel = device as CurtainModel;
                            // Shared by the row frame, the name and the image, so a tap on any of
                            // them opens the single-curtain page for this device and room at page
                            // index 2 of UserMiddle.DevicePageView. Each tap creates and adds a
                            // new UserCurtainPage.
                            EventHandler<MouseEventArgs> openRommPage = (button, mouseEventArgs) =>
                            {
                                UserCurtainPage page = new UserCurtainPage(curtainmodel, room);
                                UserMiddle.DevicePageView.AddChidren(page);
                                UserMiddle.DevicePageView.PageIndex = 2;
                                page.showCurtainsRoom();
                            };
                            // The Tag is the key UpdateStata compares with
                            // CommonLoopID.ToString(), so both sides must keep the same text form
                            // for status updates to reach this row.
                            FrameLayout itemFrameLayout = new FrameLayout()
                            {
                                Height = Application.GetRealHeight(130),
                                Tag = device.CommonLoopID.ToString(),
                            };
                            var itemChildView = itemFrameLayout;
                            equipmentListScrolView.AddChidren(itemChildView);
                            itemChildView.MouseUpEventHandler += openRommPage;
                            Button itemBottomLine = new Button()
                            {
                                Y = Application.GetRealHeight(127),
                                Height = Application.GetRealHeight(3),
                                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                                BackgroundColor = SkinStyle.Current.MainColor,
                            };
                            itemChildView.AddChidren(itemBottomLine);
                            Button itemName = new Button()
                            {
                                X = Application.GetRealWidth(30),
                                Height = Application.GetRealHeight(60),
                                TextAlignment = TextAlignment.CenterVertical,
                                Text = room.Name + "-" + device.Name,
                                TextColor = SkinStyle.Current.TextColor1
                            };
                            itemChildView.AddChidren(itemName);
                            itemName.MouseUpEventHandler += openRommPage;
                            Button itemimage = new Button()
                            {
                                X = Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(40),
                                Width = Application.GetMinRealAverage(105),
                                Height = Application.GetMinRealAverage(105),
                                UnSelectedImagePath = "Curtain/curtain1.png",
                            };
                            itemChildView.AddChidren(itemimage);
                            itemimage.MouseUpEventHandler += openRommPage;


                            // Open, Stop and Close sit at X 280, 400 and 520 and carry the Tags
                            // "Open", "Stop" and "Close" that UpdateStata looks for. Renaming a
                            // Tag stops status highlighting for that button.
                            Button btnOpenCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(280),
                                Y = Application.GetRealHeight(35),
                                Tag = "Open",
                                Gravity = Gravity.CenterVertical,
                                UnSelectedImagePath = "Curtain/CurtainOpen.png",
                                SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                            };
                            itemChildView.AddChidren(btnOpenCurtain);
                            Button btnStopCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(400),
                                Y = Application.GetRealHeight(35),
                                Tag = "Stop",
                                Gravity = Gravity.CenterVertical,
                                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",
                            };
                            itemChildView.AddChidren(btnStopCurtain);
                            Button btnCloseCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(520),
                                Y = Application.GetRealHeight(35),
                                Tag = "Close",
                                Gravity = Gravity.CenterVertical,
                                UnSelectedImagePath = "Curtain/CurtainClose.png",
                                SelectedImagePath = "Curtain/CurtainCloseSelected.png",
                            };
                            itemChildView.AddChidren(btnCloseCurtain);
                            // A model curtain shows Close or Open selected to match its last known
                            // Status. Any other status, such as Init, leaves all three buttons
                            // unselected. Rollers and Trietex curtains instead select Open for
                            // every status except Close.
                            if (curtainmodel.Status == CurtainStatus.Close)
                            {
                                btnCloseCurtain.IsSelected = true;
                            }
                            else if (curtainmodel.Status == CurtainStatus.Open)
                            {
                                btnOpenCurtain.IsSelected = true;
                            }
                            // Each control button sends UpdataCurtainModelStutas with the loop and
                            // a state byte: Close sends 2, Open sends 1 and Stop sends 0, the same
                            // values UpdateStata maps from obj5. The sends use SendCount.Three,
                            // and the buttons are reselected at once without waiting for any
                            // reply.
                            btnCloseCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainmodel.SubnetID,
                                    curtainmodel.DeviceID,
                                    new byte[] { curtainmodel.LoopID, 2 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnOpenCurtain.IsSelected = false;
                                btnStopCurtain.IsSelected = false;

                            };
                            btnOpenCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainmodel.SubnetID,
                                    curtainmodel.DeviceID,
                                    new byte[] { curtainmodel.LoopID, 1 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnCloseCurtain.IsSelected = false;
                                btnStopCurtain.IsSelected = false;

                            };
                            btnStopCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainmodel.SubnetID,
                                    curtainmodel.DeviceID,
                                    new byte[] { curtainmodel.LoopID, 0 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnCloseCurtain.IsSelected = false;
                                btnOpenCurtain.IsSelected = false;
                                // After Stop, a short background thread waits 300 ms and then, on
                                // the main thread, moves the selection from Stop to Open. A
                                // stopped curtain therefore shows Open until a status report calls
                                // UpdateStata.
                                new Thread(() =>
                                {
                                    Thread.Sleep(300);
                                    Application.RunOnMainThread(() =>
                                    {
                                        (sender3 as Button).IsSelected = false;
                                        btnOpenCurtain.IsSelected = true;
                                        btnCloseCurtain.IsSelected = false;
                                    });
                                }){IsBackground = true}.Start();
                            };
                        }

                        // Roller rows repeat the model layout with roller images and the same
                        // command bytes. The image is sized with GetRealWidth and GetRealHeight
                        // rather than GetMinRealAverage, and the initial selection differs.
                        if (device.Type == DeviceType.CurtainRoller)
                        {
                            var curtainRoller = device as CurtainRoller;
                            EventHandler<MouseEventArgs> openRommPage = (button, mouseEventArgs) =>
                            {
                                UserCurtainPage page = new UserCurtainPage(curtainRoller, room);
                                UserMiddle.DevicePageView.AddChidren(page);
                                UserMiddle.DevicePageView.PageIndex = 2;
                                page.showCurtainsRoom();
                            };
                            FrameLayout itemFrameLayout = new FrameLayout()
                            {
                                Height = Application.GetRealHeight(130),
                                Tag = device.CommonLoopID.ToString(),
                            };
                            var itemChildView = itemFrameLayout;
                            equipmentListScrolView.AddChidren(itemChildView);
                            itemChildView.MouseUpEventHandler += openRommPage;
                            Button itemBottomLine = new Button()
                            {
                                Y = Application.GetRealHeight(127),
                                Height = Application.GetRealHeight(3),
                                BackgroundColor = SkinStyle.Current.MainColor,
                                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                            };
                            itemChildView.AddChidren(itemBottomLine);
                            Button itemName = new Button()
                            {
                                X = Application.GetRealWidth(30),
                                Height = Application.GetRealHeight(60),
                                TextAlignment = TextAlignment.CenterVertical,
                                Text = room.Name + "-" + device.Name,
                                TextColor = SkinStyle.Current.TextColor1
                            };
                            itemChildView.AddChidren(itemName);
                            itemName.MouseUpEventHandler += openRommPage;
                            Button itemimage = new Button()
                            {
                                X = Application.GetRealWidth(25),
                                Y = Application.GetRealHeight(40),
                                Width = Application.GetRealWidth(105),
                                Height = Application.GetRealHeight(105),
                                UnSelectedImagePath = "Curtain/rollerCurtain.png",
                            };
                            itemChildView.AddChidren(itemimage);
                            itemimage.MouseUpEventHandler += openRommPage;


                            Button btnOpenCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(280),
                                Y = Application.GetRealHeight(35),
                                Tag = "Open",
                                UnSelectedImagePath = "Curtain/CurtainRollerUp.png",
                                SelectedImagePath = "Curtain/CurtainRollerUpOn.png",
                            };
                            itemChildView.AddChidren(btnOpenCurtain);
                            Button btnStopCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(400),
                                Y = Application.GetRealHeight(35),
                                Tag = "Stop",
                                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",
                            };
                            itemChildView.AddChidren(btnStopCurtain);
                            Button btnCloseCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(520),
                                Y = Application.GetRealHeight(35),
                                Tag = "Close",
                                UnSelectedImagePath = "Curtain/CurtainRollerDown.png",
                                SelectedImagePath = "Curtain/CurtainRollerDownOn.png",
                         };
                            itemChildView.AddChidren(btnCloseCurtain);
                            // Any status other than Close, including Init, shows Open selected.
                            if (curtainRoller.Status == CurtainStatus.Close)
                            {
                                btnCloseCurtain.IsSelected = true;
                            }
                            else
                            {
                                btnOpenCurtain.IsSelected = true;
                            }
                            btnCloseCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID,
                                    curtainRoller.DeviceID,
                                    new byte[] { curtainRoller.LoopID, 2 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnOpenCurtain.IsSelected = false;
                                btnStopCurtain.IsSelected = false;

                            };
                            btnOpenCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID,
                                    curtainRoller.DeviceID,
                                    new byte[] { curtainRoller.LoopID, 1 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnStopCurtain.IsSelected = false;
                                btnCloseCurtain.IsSelected = false;

                            };
                            // Works like the model Stop button: it sends state 0, then after 300
                            // ms moves the selection from Stop to Open.
                            btnStopCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainRoller.SubnetID,
                                    curtainRoller.DeviceID,
                                    new byte[] { curtainRoller.LoopID, 0 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnOpenCurtain.IsSelected = false;
                                btnCloseCurtain.IsSelected = false;
                                new Thread(() =>
                                {
                                    Thread.Sleep(300);
                                    Application.RunOnMainThread(() =>
                                    {
                                        (sender3 as Button).IsSelected = false;
                                        btnOpenCurtain.IsSelected = true;
                                        btnCloseCurtain.IsSelected = false;
                                    });
                                }){IsBackground = true}.Start();
                            };
                        }

                        // Trietex rows match the model layout, except that the name label has no
                        // tap handler of its own; only the frame and the image open the
                        // single-curtain page.
                        if (device.Type == DeviceType.CurtainTrietex)
                        {
                            var curtainTrietex = device as CurtainTrietex;
                            EventHandler<MouseEventArgs> openRommPage = (button, mouseEventArgs) =>
                            {
                                UserCurtainPage page = new UserCurtainPage(curtainTrietex, room);
                                UserMiddle.DevicePageView.AddChidren(page);
                                UserMiddle.DevicePageView.PageIndex = 2;
                                page.showCurtainsRoom();
                            };
                            FrameLayout itemFrameLayout = new FrameLayout()
                            {
                                Height = Application.GetRealHeight(130),
                                Tag = device.CommonLoopID.ToString(),
                            };
                            var itemChildView = itemFrameLayout;
                            equipmentListScrolView.AddChidren(itemChildView);
                            itemChildView.MouseUpEventHandler += openRommPage;
                            Button itemBottomLine = new Button()
                            {
                                Y = Application.GetRealHeight(127),
                                Height = Application.GetRealHeight(3),
                                BackgroundColor = SkinStyle.Current.MainColor,
                                SelectedBackgroundColor = SkinStyle.Current.MainColor,
                            };
                            itemChildView.AddChidren(itemBottomLine);
                            Button itemName = new Button()
                            {
                                X = Application.GetRealWidth(30),
                                Height = Application.GetRealHeight(60),
                                TextAlignment = TextAlignment.CenterVertical,
                                Text = room.Name + "-" + device.Name,
                                TextColor = SkinStyle.Current.TextColor1
                            };
                            itemChildView.AddChidren(itemName);
                            Button itemimage = new Button()
                            {
                                X = Application.GetRealWidth(22),
                                Y = Application.GetRealHeight(40),
                                Width = Application.GetRealWidth(105),
                                Height = Application.GetRealHeight(105),
                                UnSelectedImagePath = "Curtain/curtain1.png",
                        };
                            itemChildView.AddChidren(itemimage);
                            itemimage.MouseUpEventHandler += openRommPage;
                            Button btnOpenCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(280),
                                Y = Application.GetRealHeight(35),
                                Tag = "Open",
                                UnSelectedImagePath = "Curtain/CurtainOpen.png",
                                SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                               };
                            itemChildView.AddChidren(btnOpenCurtain);
                            Button btnStopCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(400),
                                Y = Application.GetRealHeight(35),
                                Tag = "Stop",
                                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png",
                                 };
                            itemChildView.AddChidren(btnStopCurtain);
                            Button btnCloseCurtain = new Button()
                            {
                                Width = Application.GetMinRealAverage(100),
                                Height = Application.GetMinRealAverage(100),
                                X = Application.GetRealWidth(520),
                                Y = Application.GetRealHeight(35),
                                Tag = "Close",
                                UnSelectedImagePath = "Curtain/CurtainClose.png",
                                SelectedImagePath = "Curtain/CurtainCloseSelected.png",
                            };
                            itemChildView.AddChidren(btnCloseCurtain);
                            // As with rollers, every status except Close shows Open selected.
                            if (curtainTrietex.Status == CurtainStatus.Close)
                            {
                                btnCloseCurtain.IsSelected = true;
                            }
                            else 
                            {
                                btnOpenCurtain.IsSelected = true;
                            }
                            btnCloseCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID,
                                    curtainTrietex.DeviceID,
                                    new byte[] { curtainTrietex.LoopID, 2 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnOpenCurtain.IsSelected = false;
                                btnStopCurtain.IsSelected = false;

                            };
                            btnOpenCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID,
                                    curtainTrietex.DeviceID,
                                    new byte[] { curtainTrietex.LoopID, 1 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnStopCurtain.IsSelected = false;
                                btnCloseCurtain.IsSelected = false;

                            };
                            // Sends state 0 and, after the same 300 ms delay, moves the selection
                            // back to Open.
                            btnStopCurtain.MouseDownEventHandler += (sender3, e3) =>
                            {
                                Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID,
                                    curtainTrietex.DeviceID,
                                    new byte[] { curtainTrietex.LoopID, 0 }, SendCount.Three);
                                (sender3 as Button).IsSelected = true;
                                btnOpenCurtain.IsSelected = false;
                                btnCloseCurtain.IsSelected = false;
                                new Thread(() =>
                                {
                                    Thread.Sleep(300);
                                    Application.RunOnMainThread(() =>
                                    {
                                        (sender3 as Button).IsSelected = false;
                                        btnOpenCurtain.IsSelected = true;
                                        btnCloseCurtain.IsSelected = false;
                                    });
                                }){IsBackground = true}.Start();
                            };
                        }
                    }
                }
            }

            // Set last, after every row is in the list, so UpdateStata never walks a half-built
            // list or a null equipmentListScrolView.
            curView = this;
        }

        /// <summary>
        /// Sends UpdataCurtainModelStutas with the given state byte to every curtain in every
        /// non-null, named room, off the UI thread through Task.Run. Callers pass 1 from All ON and
        /// 2 from All OFF. Devices are handled one after another in room order with
        /// ControlBytesSendHasReturn. Unlike the reads, there is no de-duplication, so a curtain
        /// listed twice receives the command twice. No view changes here; rows change only when
        /// status reports reach UpdateStata.
        /// </summary>
        private void controlAllCurtain(byte status)
        {
            Task.Run(() =>
            {
                foreach (var room in Room.Lists)
                {
                    if (room != null && !string.IsNullOrEmpty(room.Name))
                    {
                        foreach (var device in room.DeviceList)
                        {
                            if (device.Type == DeviceType.CurtainModel)
                            {
                                var curtainmodel = device as CurtainModel;

                                // The command carries the plain LoopID for all three curtain
                                // types, as the per-row buttons do.
                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas,
                                    curtainmodel.SubnetID,
                                    curtainmodel.DeviceID, new byte[] { curtainmodel.LoopID, status });

                            }
                            else if (device.Type == DeviceType.CurtainRoller)
                            {
                                var curtainmodel = device as CurtainRoller;

                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas,
                                    curtainmodel.SubnetID,
                                    curtainmodel.DeviceID, new byte[] { curtainmodel.LoopID, status });

                            }
                            else if (device.Type == DeviceType.CurtainTrietex)
                            {
                                var curtainmodel = device as CurtainTrietex;

                                Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas,
                                    curtainmodel.SubnetID,
                                    curtainmodel.DeviceID, new byte[] { curtainmodel.LoopID, status });

                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Reads status only for curtains whose LastUpdateTime plus Common.Time minutes is at or
        /// before now, so recently updated curtains are skipped. A device reset to
        /// DateTime.MinValue by the public overload counts as due for any ordinary Common.Time.
        /// This runs as a pool task with no pause between sends and no stored handle, so the public
        /// overload's Abort does not reach it. Rooms are not checked for null or for an empty name
        /// here.
        /// </summary>
        private static void readAllStatus()
        {
            Task.Run(() =>
            {
                List<string> ids = new List<string>();
                foreach (var room in Room.Lists)
                {
                    foreach (var device in room.DeviceList.FindAll(obj =>
                        obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && (obj.Type == DeviceType.CurtainModel||obj.Type==DeviceType.CurtainRoller||obj.Type==DeviceType.CurtainTrietex)))
                    {
                        // Uses the same address key as the public pass. The key is built from
                        // LoopID even though rollers and Trietex curtains are read with
                        // ProgressLoopID.
                        var id = device.Type.ToString()+"_"+device.SubnetID + "_" + device.DeviceID + "_" + device.LoopID;
                        if (!ids.Contains(id))
                        {
                            if (device.Type == DeviceType.CurtainModel)
                            {
                                var curtainmodel = device as CurtainModel;
                                ids.Add(id);
                                // Model curtains are read with LoopID. Rollers and Trietex
                                // curtains are read with ProgressLoopID, whereas the public
                                // overload sends LoopID plus 16 for them.
                                Control.ControlBytesSend(Command.ReadCurtainStatus, curtainmodel.SubnetID,
                                    curtainmodel.DeviceID,
                                    new byte[] {curtainmodel.LoopID}, SendCount.Three);
                            }

                            if (device.Type == DeviceType.CurtainRoller)
                            {
                                var roller = device as CurtainRoller;
                                ids.Add(id);
                                Control.ControlBytesSend(Command.ReadCurtainStatus, roller.SubnetID,
                                    roller.DeviceID,
                                    new byte[] {roller.ProgressLoopID}, SendCount.Three);
                            }

                            if (device.Type == DeviceType.CurtainTrietex)
                            {
                                var tritex = device as CurtainTrietex;
                                ids.Add(id);
                                Control.ControlBytesSend(Command.ReadCurtainStatus, tritex.SubnetID,
                                    tritex.DeviceID,
                                    new byte[] {tritex.ProgressLoopID}, SendCount.Three);

                            }
                        }

                    }
                }
            });
        }
    }
}
