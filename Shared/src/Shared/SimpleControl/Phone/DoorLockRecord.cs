/*
 * Builds a phone screen that reads a door lock's unlock and alarm log over the control bus and
 * lists it, with filters by date, user and event type. Show lays out a title bar, a filter bar, a
 * banner that starts at zero height, the scrolling record list and a refresh bar, then starts a
 * background read of 10 entries; the refresh button reads 100. ReadRecord refills
 * doorLock.stateAndAlarmList, the one store that every filter reads, and then draws it unfiltered
 * on the main thread through GetCurrentList and UpdateRecordList. Each of the three search dialogs
 * filters that store in memory, writes a caption into the banner, moves the list below the banner
 * and redraws it. Show must run before any other method, since they all use the views it creates.
 */
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Full-screen layout for one lock. The constructor creates no child views, so Show must be
    /// called after construction. The instance keeps state between dialog uses, such as the picked
    /// date and the last chosen remark.
    /// </summary>
    public class DoorLockRecord : FrameLayout
    {
        /// <summary>
        /// Lock that supplies the address for every request (SubnetID, DeviceID, PhysicsLoopID) and
        /// holds the data shown here. Its stateAndAlarmList is cleared and refilled by this screen.
        /// Its fingerprintList, passwordList and proximityCarList are only read, to look up remarks
        /// in IDSearch.
        /// </summary>
        private DoorLock doorLock;

        /// <summary>
        /// Row of three filter buttons under the title. Its Bottom is the Y that both the banner
        /// and the record list start at, and the list goes back to that Y on refresh.
        /// </summary>
        private FrameLayout searchView;
        /// <summary>
        /// Scrolling record list. UpdateRecordList empties it before drawing, but
        /// showRecordTypeList only appends, so callers of showRecordTypeList empty it first. It is
        /// 812 real units high with no banner, and 732 when the 80-unit banner sits above it.
        /// </summary>
        private VerticalScrolViewLayout middleVerticalScrolViewLayout;
        /// <summary>
        /// Scratch value that is rewritten for each row drawn. It only decides whether that row's
        /// status icon is shown in its selected (alarm) state.
        /// </summary>
        private string noticeType;
        /// <summary>
        /// Date parts picked in TimeSearch, kept as strings in the same unpadded decimal form as
        /// the record fields, so a record matches by plain string equality. Year is the picked year
        /// minus 2000.
        /// </summary>
        private string Year;
        /// <summary>
        /// Month compared with DoorLockMonth. TimeSearch derives it differently on Web than on
        /// other devices.
        /// </summary>
        private string Month;
        private string Day;
        /// <summary>
        /// Remark text of the row last tapped in IDSearch. It is only used to build the banner
        /// caption.
        /// </summary>
        private string inputUserId;
        private string btnPasswordName;
        private string btnProximityName;
        /// <summary>
        /// Banner that shows the active filter's caption. It has height 0 until a filter sets it,
        /// and it shares its Y with the record list, so every filter moves the list down to the
        /// banner's Bottom after opening it.
        /// </summary>
        private FrameLayout diplayTextView;
        /// <summary>
        /// Only stores the lock and sets the background colour. Nothing is drawn or read until Show
        /// is called.
        /// </summary>
        public DoorLockRecord(DoorLock doorLock)
        {
            this.doorLock = doorLock;

            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Reads log entries 0 to number - 1 from the lock, replaces the contents of
        /// doorLock.stateAndAlarmList with them and then shows the whole list. Each index is one
        /// request and reply. An entry from a fingerprint, password or card (types 1 to 3) triggers
        /// a second request for that user's remark. Reading stops early after two missed replies in
        /// a row, and the loading indicator stays up for the whole run.
        /// </summary>
        private void ReadRecord(DoorLock door_lock, int number)
        {
            // The device requests wait for a reply, so the whole loop runs on a worker thread.
            // Only the loading indicator and the final drawing are sent back to the main thread.
            Task.Run(() =>
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                });

                try
                {

                    // The list is cleared before any reply arrives, so a failed read leaves an
                    // empty or partial list, never old entries mixed with new ones. This clear and
                    // the later adds happen on the worker thread.
                    doorLock.stateAndAlarmList.Clear();

                    // readCounter is both the loop counter and the entry index sent to the lock.
                    int readCounter = 0;
                    // Counts missed replies in a row only; any reply sets it back to 0.
                    int faildCounter = 0;

                    for (; readCounter < number; readCounter++)
                    {
                        // The payload is the loop ID followed by the entry index cast to a byte.
                        // The cast wraps above 255, so indexes stay distinct only while number is
                        // at most 256.
                        byte[] temp = Control.ControlBytesSendHasReturn(Command.ReadDoorLockStateAndAlarm,door_lock.SubnetID,door_lock.DeviceID,new byte[] { door_lock.PhysicsLoopID,(byte)readCounter });

                        // A null reply counts as a miss for this index, and nothing is added to
                        // the list for it.
                        if (temp == null)
                        {
                            faildCounter++;
                        }
                        else
                        {
                            // Example with number 10: if indexes 3 and 4 both return null, the
                            // loop breaks after index 4 having sent 5 requests. If index 3 returns
                            // null but index 4 replies, the count resets here and reading goes on
                            // to index 9.
                            faildCounter = 0;

                            DoorLockStateAndAlarmInfo doorStateInfo = new DoorLockStateAndAlarmInfo();

                            // Reply layout used: byte 2 is the event type, byte 3 the user ID, and
                            // bytes 4 to 9 are year, month, day, hour, minute and second. Each
                            // date part is stored as its unpadded decimal string, so a byte of 7
                            // becomes "7". The reply must hold at least 10 bytes; a shorter one
                            // throws, and the catch below then ends the read.
                            doorStateInfo.DoorLockType = temp[2];
                            doorStateInfo.UserID = temp[3];
                            //get last 6 byre

                            doorStateInfo.DoorLockYear = temp[4].ToString();
                            doorStateInfo.DoorLockMonth = temp[5].ToString();
                            doorStateInfo.DoorLockDay = temp[6].ToString();
                            doorStateInfo.DoorLockHour = temp[7].ToString();
                            doorStateInfo.DoorLockMinute = temp[8].ToString();
                            doorStateInfo.DoorLockSec = temp[9].ToString();
                            // Only event types 1, 2 and 3 carry a user whose remark is fetched.
                            // The three branches differ only in the category byte (1, 2 or 3) sent
                            // along with the user ID.
                            if (doorStateInfo.DoorLockType == 1)
                            {
                                // Second request for this entry, with payload loop ID, category 1
                                // and user ID. A null reply leaves Remark unset and does not count
                                // toward faildCounter.
                                byte[] temp2 = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark,doorLock.SubnetID,doorLock.DeviceID,new byte[] {doorLock.PhysicsLoopID,0x01,(byte)doorStateInfo.UserID });                        
                                if (temp2 != null)
                                {
                                    // The remark is 20 bytes starting at reply offset 3, decoded
                                    // as GB2312, with trailing NUL characters removed.
                                    doorStateInfo.Remark = CommonPage.MyEncodingGB2312.GetString(temp2, 3, 20).TrimEnd('\0');
                                    // A remark equal to the fixed filler literal, or one that is
                                    // empty after trimming, is replaced with a localized default
                                    // text.
                                    if (doorStateInfo.Remark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || string.IsNullOrEmpty(doorStateInfo.Remark))
                                    {
                                        doorStateInfo.Remark = Language.StringByID(MyInternationalizationString.AddFingerprintUser);
                                    }
                                }
                            }
                            else if (doorStateInfo.DoorLockType == 2)
                            {
                                // Same remark read with category byte 2, using the same decoding
                                // and the same default text.
                                byte[] temp2 = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 0x02, (byte)doorStateInfo.UserID });
                                if (temp2 != null)
                                {
                                    doorStateInfo.Remark = CommonPage.MyEncodingGB2312.GetString(temp2, 3, 20).TrimEnd('\0');
                                    if (doorStateInfo.Remark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || string.IsNullOrEmpty(doorStateInfo.Remark))
                                    {
                                        doorStateInfo.Remark = Language.StringByID(MyInternationalizationString.AddFingerprintUser);
                                    }
                                }
                            }
                            else if (doorStateInfo.DoorLockType == 3)
                            {
                                // Same remark read with category byte 3, using the same decoding
                                // and the same default text.
                                byte[] temp2 = Control.ControlBytesSendHasReturn(Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 0x03, (byte)doorStateInfo.UserID });
                                if (temp2 != null)
                                {
                                    doorStateInfo.Remark = CommonPage.MyEncodingGB2312.GetString(temp2, 3, 20).TrimEnd('\0');
                                    if (doorStateInfo.Remark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ" || string.IsNullOrEmpty(doorStateInfo.Remark))
                                    {
                                        doorStateInfo.Remark = Language.StringByID(MyInternationalizationString.AddFingerprintUser);
                                    }
                                }
                            }
                            // Entries are added in index order, so the list keeps the lock's entry
                            // order. Entries of other types are added without a remark.
                            doorLock.stateAndAlarmList.Add(doorStateInfo);
                        }

                        // Checked after every index, whether it replied or not, so only two misses
                        // in a row end the read.
                        if (faildCounter >= 2)
                        {
                            break;
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs whether the loop finished, broke early or threw. The loading indicator
                    // is always hidden, and whatever entries were collected are drawn without any
                    // filter.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();

                        // Code 0 returns doorLock.stateAndAlarmList itself rather than a copy.
                        List<DoorLockStateAndAlarmInfo> cur_use = GetCurrentList(0);
                        // Only the rows are replaced here. The banner and the list's height and Y
                        // are left as they are, which is why the refresh handler resets them
                        // before it calls ReadRecord.
                        UpdateRecordList(cur_use);

                    });
                }
            });
        }
        /// <summary>
        /// Builds every child view, wires the handlers and then starts the first read of 10
        /// entries. From the top: a 90-unit title bar at Y 36, the 90-unit filter bar right below
        /// it, the banner and the 812-unit record list both at the filter bar's Bottom, and a
        /// 98-unit refresh bar placed 100 design units above the bottom edge.
        /// </summary>
        public void Show()
        {
            FrameLayout searchLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(searchLayout);

            Button topTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.UnlockRecord,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            searchLayout.AddChidren(topTitle);

            // Logo image at X 486 on the title bar, aligned left inside its own 154-unit box.
            Button mainLogoButton = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left,
            };
            searchLayout.AddChidren(mainLogoButton);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left,
            };
            searchLayout.AddChidren(btnBack);

            // Back detaches this screen from its parent. A read that is already running is not
            // stopped, and it still calls back into these views when it finishes.
            btnBack.MouseUpEventHandler += (s, e) =>
              {
                  RemoveFromParent();

              };
            // Filter bar holding three 212-unit buttons for date, user and type, from left to
            // right, with 1-unit separator lines between them. Each button's X is taken from the
            // Right of the view before it, so they must be created in this order.
            searchView = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.TitileView,
                Y = searchLayout.Bottom
            };
            AddChidren(searchView);
            //time search
            Button btnSearchTimeSearch = new Button()
            {
                Width = Application.GetRealWidth(212),
                TextID = MyInternationalizationString.Date,
                UnSelectedImagePath = "DoorLockPic/door_lock_user.png",
                SelectedImagePath = "DoorLockPic/door_lock_user_on.png",
                Padding = new Padding(0, 0, 0, 25),
                TextColor = SkinStyle.Current.TextColor1,
            };

            searchView.AddChidren(btnSearchTimeSearch);

            // Separator inset by 1 unit at the top and bottom, hence a height of 90 - 2 real
            // units.
            Button btnSearchTimeThinLine = new Button()
            {
                X = btnSearchTimeSearch.Right,
                Y = 1,
                Width = 1,
                Height = Application.GetRealHeight(90) - 2,
                BackgroundColor = SkinStyle.Current.White20Transparent,
            };
            searchView.AddChidren(btnSearchTimeThinLine);

            Button btnSearchIdSearch = new Button()
            {
                X = btnSearchTimeThinLine.Right,
                Width = Application.GetRealWidth(212),
                TextID = MyInternationalizationString.DoorLockUser,
                UnSelectedImagePath = "DoorLockPic/door_lock_user.png",
                SelectedImagePath = "DoorLockPic/door_lock_user_on.png",
                Padding = new Padding(0, 0, 0, 25),
                TextColor = SkinStyle.Current.TextColor1,
            };

            searchView.AddChidren(btnSearchIdSearch);

            Button btnSearchIdThinLine = new Button()
            {
                X = btnSearchIdSearch.Right,
                Y = 1,
                Width = 1,
                Height = Application.GetRealHeight(90) - 2,
                BackgroundColor = SkinStyle.Current.White20Transparent,
            };
            searchView.AddChidren(btnSearchIdThinLine);
            //type search

            Button btnSearchTypeSearch = new Button()
            {
                X = btnSearchIdThinLine.Right,
                Width = Application.GetRealWidth(212),
                TextID = MyInternationalizationString.DoorLockSearch,
                UnSelectedImagePath = "DoorLockPic/door_lock_user.png",
                SelectedImagePath = "DoorLockPic/door_lock_user_on.png",
                Padding = new Padding(0, 0, 0, 25),
                TextColor = SkinStyle.Current.TextColor1,
            };

            searchView.AddChidren(btnSearchTypeSearch);
            // Created with height 0 at the same Y as the record list, so it takes no space until a
            // filter sets its height.
            diplayTextView = new FrameLayout()
            {
                Height = 0,
                Y = searchView.Bottom,
                BackgroundColor = 0xff6a6a6a
            };
            AddChidren(diplayTextView);
            // 812 units fill the space between the filter bar and the refresh bar. Filters shrink
            // it to 732, which is 812 - 80, to make room for the banner.
            middleVerticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(812),
                Y = searchView.Bottom,
            };
            AddChidren(middleVerticalScrolViewLayout);

            // Y is DesignHeight - 100, so the 98-unit bar ends 2 design units above the bottom
            // edge.
            FrameLayout bottomLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(98),
                Y = Application.GetRealHeight(Application.DesignHeight - 100),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            AddChidren(bottomLayout);

            Button btnRefresh = new Button()
            {
                Height = Application.GetRealHeight(97),
                TextID = MyInternationalizationString.ReFresh,
                TextSize = 15,
                TextColor = SkinStyle.Current.TextColor1
            };
            bottomLayout.AddChidren(btnRefresh);
            
            // Refresh discards the loaded log, clears any active filter (banner height 0, list
            // back to full height at the filter bar's Bottom) and reads a larger batch of 100
            // entries.
            btnRefresh.MouseUpEventHandler += (s, e) =>
            {
                // Cleared here at once as well as inside ReadRecord, so a filter opened before the
                // worker starts already finds an empty list.
                doorLock.stateAndAlarmList.Clear();
                middleVerticalScrolViewLayout.RemoveAll();
                diplayTextView.Height = 0;
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(812);
                middleVerticalScrolViewLayout.Y = searchView.Bottom;
                //1.reading data from door_lock
                ReadRecord(doorLock,100);
            };
            //time
            btnSearchTimeSearch.MouseUpEventHandler += (s, e) =>
              {
                  TimeSearch();
              };
            //ID
            btnSearchIdSearch.MouseUpEventHandler += (s, e) =>
              {
                  IDSearch();
              };
            //type
            btnSearchTypeSearch.MouseUpEventHandler += (s, e) =>
              {
                  TypeSearch();
              };

            // The first read fetches only 10 entries, and a longer history comes from the refresh
            // button. It is started last because its completion callback draws into
            // middleVerticalScrolViewLayout, which must exist by then.
            ReadRecord(doorLock, 10);
        }


        /// <summary>
        /// Replaces the list's rows with one 110-unit row per entry of curList, in list order. Each
        /// row shows a dot, the date and time, the user ID, a type text and a status icon, with the
        /// text and icon chosen from DoorLockType as described below. curList must not be null; an
        /// empty list leaves the view empty. Every caller here runs it on the main thread.
        /// </summary>
        void UpdateRecordList(List<DoorLockStateAndAlarmInfo> curList)
        {
            //clear middleVerticalScrolViewLayout
            middleVerticalScrolViewLayout.RemoveAll();

            for (int i = 0; i < curList.Count; i++)
            {
                DoorLockStateAndAlarmInfo record = curList[i];

                // One row per entry. Columns are placed left to right, each X taken from the Right
                // of the column before it.
                RowLayout render = new RowLayout()
                {
                    Height = Application.GetRealHeight(110)
                };
                middleVerticalScrolViewLayout.AddChidren(render);

                Button render_point = new Button()
                {
                    Width = Application.GetRealHeight(0),
                    Height = Application.GetRealHeight(13),
                     X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Left
                };
                render.AddChidren(render_point);

                Button render_time = new Button()
                {
                    X = Application.GetRealWidth(40 + 8),
                    Width = Application.GetRealWidth(206),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    TextColor = SkinStyle.Current.TextColor1
                };
                render.AddChidren(render_time);

                // User ID printed as a plain number for every entry type.
                Button render_user_id = new Button()
                {
                    Width = Application.GetRealWidth(66),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = render_time.Right + Application.GetRealWidth(10),
                    TextSize = 14,
                    Text = record.UserID.ToString(),
                    TextColor = SkinStyle.Current.TextColor1
                };
                render.AddChidren(render_user_id);

                Button render_type = new Button()
                {
                    Width = Application.GetRealWidth(250),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = render_user_id.Right + Application.GetRealWidth(5),
                    TextSize = 14,
                    TextColor = SkinStyle.Current.TextColor1
                };
                render.AddChidren(render_type);

                // Status icon: the unselected image marks a notice and the selected image an
                // alarm. It is disabled so it does not react to taps.
                Button render_alarm = new Button()
                {
                    X = Application.GetRealWidth(562),
                    Gravity = Gravity.Left,
                    Width = Application.GetRealWidth(71),
                    Height = Application.GetRealHeight(71),
                    UnSelectedImagePath = "DoorLockPic/door_lock_notice.png",
                    SelectedImagePath = "DoorLockPic/door_lock_alarm.png",
                    Enable=false
                };
                render.AddChidren(render_alarm);

                // Shows a zeroed date only when both day and minute are null. Entries added by
                // ReadRecord always have both set.
                if ((record.DoorLockDay == null) && (record.DoorLockMinute == null))
                {
                    render_time.Text = "00/00/00"+"  "+ "00:00";
                }
                else
                {
                    // Seconds are read but not shown, and no part is zero padded. Example: year
                    // 24, month 3, day 7, hour 9, minute 5 gives "24/3/7  9:5".
                    render_time.Text = record.DoorLockYear + "/" + record.DoorLockMonth + "/" +
                        record.DoorLockDay + "  " + record.DoorLockHour + ":" + record.DoorLockMinute;
                }

                // Types below 0x07 get the first literal, meaning notice, and all others,
                // including 0xff, get the second, meaning alarm.
                if (record.DoorLockType < 0x07)
                    noticeType = "通知";

                else
                    noticeType = "警报";

                // Only rows with the alarm literal show the selected image.
                render_alarm.IsSelected = noticeType == "警报" ? true : false;
                // Type 0xff is treated as an alarm above, but its selected image path is emptied,
                // so it shows no alarm image.
                if (record.DoorLockType == 0xff)
                {
                    render_alarm.SelectedImagePath = "";
                }
                // Types 1, 2, 3 and 5 replace the notice image with their own icon. Types 4 and 6
                // keep the plain notice image.
                if (record.DoorLockType == 0x01)
                {
                    render_alarm.UnSelectedImagePath = "DoorLockPic/door_lock_fingerprint.png";
                }
                else if (record.DoorLockType == 0x02)
                {
                    render_alarm.UnSelectedImagePath = "DoorLockPic/door_lock_password.png";
                }
                else if (record.DoorLockType == 0x03)
                {
                    render_alarm.UnSelectedImagePath = "DoorLockPic/door_lock_proximity_card.png";
                }
                else if(record.DoorLockType == 0x05)
                {
                    render_alarm.UnSelectedImagePath = "DoorLockPic/door_lock_remote.png";
                }

                // Type text: 4, 5 and 6 map to fixed texts, and after them the high nibble picks
                // the alarm kind. For example, 0x23 & 0xf0 = 0x20 gives the door-not-closed alarm.
                // Types 1 to 3, 7 to 0x0f, 0x80 and above, and 0xff all fall through to the remark
                // text, which may be null.
                if (record.DoorLockType == 0x04)
                {
                    render_type.TextID = MyInternationalizationString.KeyUnlock;
                }
                else if ( record.DoorLockType == 0x05)
                {
                    render_type.TextID = MyInternationalizationString.RemoteUnlock;
                }
                else if(record.DoorLockType == 0x06)
                {
                    render_type.TextID = MyInternationalizationString.TemporaryPassword;
                }
                else if ((record.DoorLockType & 0xf0) == 0x10)
                {
                    render_type.TextID = MyInternationalizationString.PasswordUnlockErrorAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x20)
                {
                    render_type.TextID = MyInternationalizationString.DoorUncloseAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x30)
                {
                    render_type.TextID = MyInternationalizationString.HijackAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x40)
                {
                    render_type.TextID = MyInternationalizationString.TamperResistantAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x50)
                {
                    render_type.TextID = MyInternationalizationString.LowBatteryAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x60)
                {
                    render_type.TextID = MyInternationalizationString.FingerprintErrorAlarm;
                }
                else if ((record.DoorLockType & 0xf0) == 0x70)
                {
                    render_type.TextID = MyInternationalizationString.ProximityCardErrorAlarm;
                }
                else
                {
                    // Fingerprint, password and card entries end up here and show the remark
                    // fetched in ReadRecord.
                    render_type.Text = record.Remark;
                }
            }
        }

        /// <summary>
        /// Returns the entries of doorLock.stateAndAlarmList that match a filter code. Code 0
        /// returns the stored list itself, so later changes to the store show through it. Codes 1,
        /// 2, 3 and 5 keep entries of exactly that type, and code 6 keeps types above 6 except
        /// 0xff. Filtered results are new lists in store order. Example: types [1, 0x12, 2, 0xff]
        /// give [0x12] with code 6 and [2] with code 2.
        /// </summary>
        List<DoorLockStateAndAlarmInfo> GetCurrentList(int curType = 0)
        {
            // Starts as a new empty list, so any code without a case, such as 4, returns an empty
            // list rather than null.
            List<DoorLockStateAndAlarmInfo> cur_use = new List<DoorLockStateAndAlarmInfo>();
            switch (curType)
            {
                case 0:
                    cur_use = doorLock.stateAndAlarmList;
                    break;
                case 1:
                    for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                    {
                        if (doorLock.stateAndAlarmList[i].DoorLockType == 0x01)
                        {
                            cur_use.Add(doorLock.stateAndAlarmList[i]);
                        }
                    }
                    break;
                case 2:
                    for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                    {
                        if (doorLock.stateAndAlarmList[i].DoorLockType == 0x02)
                        {
                            cur_use.Add(doorLock.stateAndAlarmList[i]);
                        }
                    }
                    break;
                case 3:
                    for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                    {
                        if (doorLock.stateAndAlarmList[i].DoorLockType == 0x03)
                        {
                            cur_use.Add(doorLock.stateAndAlarmList[i]);
                        }
                    }
                    break;
                case 5:
                    for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                    {
                        if (doorLock.stateAndAlarmList[i].DoorLockType == 0x05)
                        {
                            cur_use.Add(doorLock.stateAndAlarmList[i]);
                        }
                    }
                    break;
                case 6:
                    for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                    {
                        // 0xff is left out of this filter even though UpdateRecordList shows it in
                        // the alarm state, so it never appears under the alarm filter.
                        if ((doorLock.stateAndAlarmList[i].DoorLockType > 6) && (doorLock.stateAndAlarmList[i].DoorLockType != 0xff))
                        {
                            cur_use.Add(doorLock.stateAndAlarmList[i]);
                        }
                    }
                    break;
                default:
                    break;
            }
            

            // For filtered codes the caller gets a list of its own, and adding to it or clearing
            // it does not touch the store.
            return cur_use;
        }


        /// <summary>
        /// Opens a dialog with five type buttons (fingerprint, password, card, remote and alarm)
        /// that map to GetCurrentList codes 1, 2, 3, 5 and 6. Pressing one highlights it, writes a
        /// "Type: name" caption into the banner, opens the banner, moves the list below it at 732
        /// units, redraws the list with the filtered entries and closes the dialog. Only the
        /// entries already loaded are filtered; nothing is read from the lock.
        /// </summary>
        void TypeSearch()
        {
            Dialog dialog = new Dialog();
            // Centered 400 by 610 panel: an 80-unit title, a 440-unit button area starting at the
            // title's Bottom, and a 90-unit close button at Y 522.
            FrameLayout typeSearchLayout = new FrameLayout()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(610),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.Center
            };
            dialog.AddChidren(typeSearchLayout);
            Button typeTextButton = new Button()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.DoorLockSearch,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            typeSearchLayout.AddChidren(typeTextButton);


            FrameLayout typeContentLayout = new FrameLayout()
            {
                Y = typeTextButton.Bottom,
                Height = Application.GetRealHeight(440),
            };
            typeSearchLayout.AddChidren(typeContentLayout);

            // Buttons are 70 units high and stacked with 10-unit gaps from Y 25. Each sits at X
            // 70, so the 260-unit buttons are centered in the 400-unit panel (70 + 260 + 70).
            Button btnFingerprintNotice = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextAlignment = TextAlignment.Center,
                Radius = 5,
                TextID = MyInternationalizationString.FingerprintRecord,
                Y = Application.GetRealHeight(25),
                X = Application.GetRealWidth(70),
                TextColor = SkinStyle.Current.TextColor1,
            };

            typeContentLayout.AddChidren(btnFingerprintNotice);

            Button btnPasswordNotice = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextAlignment = TextAlignment.Center,
                Radius = 5,
                TextID = MyInternationalizationString.PasswordRecord,
                Y = btnFingerprintNotice.Bottom + Application.GetRealHeight(10),
                X = Application.GetRealWidth(70),
                TextColor = SkinStyle.Current.TextColor1,
            };

            typeContentLayout.AddChidren(btnPasswordNotice);


            Button btnProximityNotice = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                TextID = MyInternationalizationString.ProximityRecord,
                Y = btnPasswordNotice.Bottom + Application.GetRealHeight(10),
                X = Application.GetRealWidth(70)
            };

            typeContentLayout.AddChidren(btnProximityNotice);

            Button btnRemoteNotice = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                TextID = MyInternationalizationString.RemoteRecord,
                Y = btnProximityNotice.Bottom + Application.GetRealHeight(10),
                X = Application.GetRealWidth(70)
            };
            typeContentLayout.AddChidren(btnRemoteNotice);

            Button btnAlarm = new Button()
            {
                Width = Application.GetRealWidth(260),
                Height = Application.GetRealHeight(70),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                SelectedBackgroundColor = SkinStyle.Current.SelectedColor,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                Radius = 5,
                Y = btnRemoteNotice.Bottom + Application.GetRealHeight(10),
                X = Application.GetRealWidth(70),
                TextID = MyInternationalizationString.AlarmNotice,
            };

            typeContentLayout.AddChidren(btnAlarm);

            Button typeCloseButton = new Button()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(522),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = MyInternationalizationString.Close,
                TextColor = SkinStyle.Current.DialogTextColor
            };


            typeSearchLayout.AddChidren(typeCloseButton);

            // Close leaves the list and banner exactly as they were.
            typeCloseButton.MouseUpEventHandler += (s, e) =>
            {
                dialog.Close();
            };


            // The filter runs on press, not on release, and the release handler below only clears
            // the highlight.
            btnFingerprintNotice.MouseDownEventHandler += (sender1, e1) =>
            {
                btnFingerprintNotice.IsSelected = !btnFingerprintNotice.IsSelected;
                // The other four buttons are cleared, so only the pressed button is highlighted.
                btnProximityNotice.IsSelected = false;
                btnFingerprintNotice.IsSelected = true;
                btnPasswordNotice.IsSelected = false;
                btnRemoteNotice.IsSelected = false;
                btnAlarm.IsSelected = false;

                // The banner is emptied before the new caption is added, so only one caption is
                // ever shown.
                diplayTextView.RemoveAll();
                // The banner must be opened before the list is moved, because the list's new Y is
                // read from diplayTextView.Bottom a few lines below.
                diplayTextView.Height = Application.GetRealWidth(80);
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Type) + ":" + Language.StringByID(MyInternationalizationString.FingerprintRecord)
                };
                diplayTextView.AddChidren(wordText);
                // Emptied before redrawing and resized from 812 to 732 units, so the list fits
                // between the banner and the refresh bar.
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                // Code 1 keeps only entries of type exactly 1.
                List<DoorLockStateAndAlarmInfo> fingerprintList = GetCurrentList(0x01);
                UpdateRecordList(fingerprintList);
                // The dialog closes as soon as the filtered list is drawn, so one press applies
                // one filter.
                dialog.Close();
            };

            // Release only clears the highlight; the press handler has already closed the dialog
            // by then.
            btnFingerprintNotice.MouseUpEventHandler += (sender1, e1) =>
            {
                btnFingerprintNotice.IsSelected = false;
            };

            // Same steps as the fingerprint button, with the password caption and code 2.
            btnPasswordNotice.MouseDownEventHandler += (sender1, e1) =>
            {
                btnPasswordNotice.IsSelected = !btnPasswordNotice.IsSelected;
                btnFingerprintNotice.IsSelected = false;
                btnPasswordNotice.IsSelected = true;
                btnProximityNotice.IsSelected = false;
                btnRemoteNotice.IsSelected = false;
                btnAlarm.IsSelected = false;

                diplayTextView.RemoveAll();
                diplayTextView.Height = Application.GetRealWidth(80);
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Type) +":"+Language.StringByID(MyInternationalizationString.PasswordRecord)
                };
                diplayTextView.AddChidren(wordText);
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height=Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y =diplayTextView.Bottom;
                // Code 2 keeps only entries of type exactly 2.
                List<DoorLockStateAndAlarmInfo> passwordList = GetCurrentList(0x02);
                UpdateRecordList(passwordList);
                dialog.Close();
            };

            btnPasswordNotice.MouseUpEventHandler += (sender1, e1) =>
            {
                btnPasswordNotice.IsSelected = false;

            };
            // Same steps with the card caption and code 3.
            btnProximityNotice.MouseDownEventHandler += (sender1, e1) =>
            {
                btnProximityNotice.IsSelected = !btnProximityNotice.IsSelected;
                btnFingerprintNotice.IsSelected = false;
                btnPasswordNotice.IsSelected = false;
                btnProximityNotice.IsSelected = true;
                btnRemoteNotice.IsSelected = false;
                btnAlarm.IsSelected = false;

                diplayTextView.RemoveAll();
                diplayTextView.Height = Application.GetRealWidth(80);
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Type) + ":" + Language.StringByID(MyInternationalizationString.ProximityRecord)
                };
                diplayTextView.AddChidren(wordText);
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                // Code 3 keeps only entries of type exactly 3.
                List<DoorLockStateAndAlarmInfo> proximityList = GetCurrentList(0x03);
                UpdateRecordList(proximityList);
                dialog.Close();
            };

            btnProximityNotice.MouseUpEventHandler += (sender1, e1) =>
            {
                btnProximityNotice.IsSelected = false;

            };

            // Same steps with the remote caption and code 5.
            btnRemoteNotice.MouseDownEventHandler += (sender1, e1) =>
            {
                btnRemoteNotice.IsSelected = !btnRemoteNotice.IsSelected;
                btnFingerprintNotice.IsSelected = false;
                btnPasswordNotice.IsSelected = false;
                btnProximityNotice.IsSelected = false;
                btnRemoteNotice.IsSelected = true;
                btnAlarm.IsSelected = false;

                diplayTextView.RemoveAll();
                diplayTextView.Height = Application.GetRealWidth(80);
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Type) + ":" + Language.StringByID(MyInternationalizationString.RemoteRecord)
                };
                diplayTextView.AddChidren(wordText);
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                // Remote entries are type 5, so code 5 is passed.
                List<DoorLockStateAndAlarmInfo> proximityList = GetCurrentList(0x05);
                UpdateRecordList(proximityList);
                dialog.Close();
            };

            btnRemoteNotice.MouseUpEventHandler += (sender1, e1) =>
            {
                btnRemoteNotice.IsSelected = false;

            };

            // Same steps with the alarm caption and code 6.
            btnAlarm.MouseDownEventHandler += (sender1, e1) =>
            {
                btnAlarm.IsSelected = !btnAlarm.IsSelected;
                btnFingerprintNotice.IsSelected = false;
                btnPasswordNotice.IsSelected = false;
                btnProximityNotice.IsSelected = false;
                btnRemoteNotice.IsSelected = false;
                btnAlarm.IsSelected = true;

                diplayTextView.RemoveAll();
                diplayTextView.Height = Application.GetRealWidth(80);
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Type) + ":" + Language.StringByID(MyInternationalizationString.AlarmNotice)
                };
                diplayTextView.AddChidren(wordText);
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                // Code 6 keeps every type above 6 except 0xff; see GetCurrentList.
                List<DoorLockStateAndAlarmInfo> alarmList = GetCurrentList(0x06);
                UpdateRecordList(alarmList);
                dialog.Close();
            };

            btnAlarm.MouseUpEventHandler += (sender1, e1) =>
            {
                btnAlarm.IsSelected = false;
            };

            // A tap on the record list behind the dialog also closes it. This handler is added on
            // every TypeSearch call and stays attached to the list afterwards.
            middleVerticalScrolViewLayout.MouseUpEventHandler += (sender2, e2) =>
            {

                dialog.Close();
            };

            // Shown only after all handlers are attached.
            dialog.Show();
        }

        /// <summary>
        /// Opens a dialog that lists each user ID found in the loaded entries, once per method
        /// (fingerprints, then passwords, then cards), next to the remark registered for it on the
        /// lock. Entries are first grouped by UserID and then split by type into one dictionary per
        /// method. Tapping a row's remark writes it into the banner, moves the list below the
        /// banner and lists only that user's entries for that method. Only entries already loaded
        /// are used, and nothing is read from the device.
        /// </summary>
        void IDSearch()
        {
            Dialog dialog = new Dialog();
            FrameLayout userIDLayout = new FrameLayout()
            {
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(420),
                Height = Application.GetRealHeight(480),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.Transparent,

            };
            dialog.AddChidren(userIDLayout);

            Button btnUserIdName = new Button()
            {
                Width = Application.GetRealWidth(420),
                Height = Application.GetRealHeight(80),
                TextID = MyInternationalizationString.UserIDName,
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center
            };
            userIDLayout.AddChidren(btnUserIdName);
            // Scrolls once the user rows need more than 325 units.
            VerticalScrolViewLayout userIdButtonLayout = new VerticalScrolViewLayout()
            {
                Width = Application.GetRealWidth(425),
                Height = Application.GetRealHeight(325),
                Y = btnUserIdName.Bottom
            };
            userIDLayout.AddChidren(userIdButtonLayout);

            // Close sits at Y 400, just below the scroll area that starts at the title's Bottom.
            Button btnClose = new Button()
            {
                Width = Application.GetRealWidth(420),
                Height = Application.GetRealHeight(82),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = MyInternationalizationString.Close,
                Y = Application.GetRealHeight(400),
                TextColor = SkinStyle.Current.DialogTextColor
            };

            userIDLayout.AddChidren(btnClose);

            btnClose.MouseUpEventHandler += (sender1, e1) =>
            {
                dialog.Close();
            };

            // Groups all loaded entries by UserID, adding repeats to the existing list in store
            // order. Example: entries (user 3, type 1), (user 3, type 2) and (user 5, type 1) give
            // user 3 two entries and user 5 one entry.
            Dictionary<int,List<DoorLockStateAndAlarmInfo>> dateRecordDis = new Dictionary<int, List<DoorLockStateAndAlarmInfo>>();
            foreach (DoorLockStateAndAlarmInfo item in doorLock.stateAndAlarmList)
            {
                if (dateRecordDis.ContainsKey(item.UserID))
                {
                    dateRecordDis[item.UserID].Add(item);
                }
                else
                {
                    dateRecordDis.Add(item.UserID, new List<DoorLockStateAndAlarmInfo>() { item });
                }
            }
            // One dictionary per method, keyed by UserID. In the example, fingerprintBox holds
            // users 3 and 5 and passwordBox holds user 3, so user 3 gets two rows in the dialog.
            Dictionary<int,List<DoorLockStateAndAlarmInfo>> fingerprintBox = new Dictionary<int, List<DoorLockStateAndAlarmInfo>>();
            Dictionary<int,List<DoorLockStateAndAlarmInfo>> passwordBox = new Dictionary<int, List<DoorLockStateAndAlarmInfo>>();
            Dictionary<int, List<DoorLockStateAndAlarmInfo>> remoteControlBox = new Dictionary<int, List<DoorLockStateAndAlarmInfo>>();
            Dictionary<int,List<DoorLockStateAndAlarmInfo>> proximityBox = new Dictionary<int, List<DoorLockStateAndAlarmInfo>>();
            foreach (KeyValuePair<int, List<DoorLockStateAndAlarmInfo>> doorLockStateAndAlarmInfoDictionary in dateRecordDis)
            {
                for (int i = 0; i < doorLockStateAndAlarmInfoDictionary.Value.Count; i++)
                {
                    DoorLockStateAndAlarmInfo recordBox = doorLockStateAndAlarmInfoDictionary.Value[i];
                    // Entries of any other type, including all alarms, are dropped here, so a user
                    // who only has alarm entries gets no row.
                    if (recordBox.DoorLockType == 0x01)
                    {
                        // The outer key equals recordBox.UserID, so checking under one and adding
                        // under the other use the same key.
                        if (fingerprintBox.ContainsKey(doorLockStateAndAlarmInfoDictionary.Key))
                        {
                            fingerprintBox[doorLockStateAndAlarmInfoDictionary.Key].Add(recordBox);
                        }
                        else
                        {
                            fingerprintBox.Add(recordBox.UserID, new List<DoorLockStateAndAlarmInfo>() { recordBox });
                        }
                    }
                    else if (recordBox.DoorLockType == 0x02)
                    {
                        if (passwordBox.ContainsKey(doorLockStateAndAlarmInfoDictionary.Key))
                        {
                            passwordBox[doorLockStateAndAlarmInfoDictionary.Key].Add(recordBox);
                        }
                        else
                        {
                            passwordBox.Add(recordBox.UserID, new List<DoorLockStateAndAlarmInfo>() { recordBox });
                        }
                    }
                    else if (recordBox.DoorLockType == 0x06)
                    {
                        if (remoteControlBox.ContainsKey(doorLockStateAndAlarmInfoDictionary.Key))
                        {
                            remoteControlBox[doorLockStateAndAlarmInfoDictionary.Key].Add(recordBox);
                        }
                        else
                        {
                            remoteControlBox.Add(recordBox.UserID, new List<DoorLockStateAndAlarmInfo>() { recordBox });
                        }
                    }
                    else if (recordBox.DoorLockType == 0x03)
                    {
                        if (proximityBox.ContainsKey(doorLockStateAndAlarmInfoDictionary.Key))
                        {
                            proximityBox[doorLockStateAndAlarmInfoDictionary.Key].Add(recordBox);
                        }
                        else
                        {
                            proximityBox.Add(recordBox.UserID, new List<DoorLockStateAndAlarmInfo>() { recordBox });
                        }
                    }
                }
            }
            // One row per fingerprint user, with the remark taken from the matching entry in
            // doorLock.fingerprintList.
            foreach (KeyValuePair<int, List<DoorLockStateAndAlarmInfo>> doorLockStateAndAlarmInfoDictionary in fingerprintBox)
            {
                // Looked up by ID in the lock's fingerprint list. An ID that is not found there
                // gets a placeholder entry with the remark "Unknown", so every grouped user still
                // gets a row.
                DoorLockFingerprintInfo fingerprintInfocs = doorLock.fingerprintList.Find(obj => (obj.userFingerprintID == doorLockStateAndAlarmInfoDictionary.Key));
                if (fingerprintInfocs == null)
                {
                    fingerprintInfocs = new DoorLockFingerprintInfo()
                    {
                        userFingerprintID = doorLockStateAndAlarmInfoDictionary.Key,
                        fingerprintRemark = "Unknown"
                    };
                }


                // Fingerprint rows are 90 units high, while password and card rows use 110.
                RowLayout renderFingerprintInfo = new RowLayout()
                {
                    Height = Application.GetRealHeight(90),
                    Width = Application.GetRealWidth(420),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                };
                userIdButtonLayout.AddChidren(renderFingerprintInfo);

                // Holds the numeric ID and is passed on, together with the remark button, to
                // showRecordTypeList.
                Button btnId = new Button()
                {
                    Width = Application.GetRealWidth(0),
                    Height = Application.GetRealHeight(0),
                    Gravity = Gravity.Left,
                    Text = fingerprintInfocs.userFingerprintID.ToString(),
                    TextColor = SkinStyle.Current.TextColor1
                };

                renderFingerprintInfo.AddChidren(btnId);

                Button btnRemark = new Button()
                {
                    X = btnId.Right + Application.GetRealWidth(4),
                    TextAlignment = TextAlignment.Center,
                    Text = fingerprintInfocs.fingerprintRemark,
                    TextColor = SkinStyle.Current.TextColor
                };

                renderFingerprintInfo.AddChidren(btnRemark);

                // The filter runs on tapping the remark button, not the row. The lambda captures
                // this user's group, so each row lists its own user's entries for this method.
                btnRemark.MouseUpEventHandler += (sender2, e2) =>
                {
                    // The banner caption shows the remark text, not the numeric ID, so every
                    // unregistered user is captioned "Unknown".
                    inputUserId = btnRemark.Text;
                    diplayTextView.RemoveAll();
                    diplayTextView.Height = Application.GetRealWidth(80);
                    Button wordText = new Button()
                    {
                        Height = LayoutParams.MatchParent,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(40),
                        Text = Language.StringByID(MyInternationalizationString.DoorLockUserType) + ":" + inputUserId
                    };
                    diplayTextView.AddChidren(wordText);
                    // Emptied first because showRecordTypeList only appends rows; then resized to
                    // 732 and moved below the banner as in the other filters.
                    middleVerticalScrolViewLayout.RemoveAll();
                    middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                    middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                    // One appended row per entry of this user and method, in store order.
                    foreach (DoorLockStateAndAlarmInfo item in doorLockStateAndAlarmInfoDictionary.Value)
                    {
                        showRecordTypeList(item, btnRemark, btnId);
                    }

                    // Closes after the rows are drawn, so one tap applies one filter.
                    dialog.Close();
                };
            }

            // Password rows use the same layout and tap behaviour, with remarks from
            // doorLock.passwordList matched on userPasswordID.
            foreach (KeyValuePair<int, List<DoorLockStateAndAlarmInfo>> doorLockStateAndAlarmInfoDictionary in passwordBox)
            {
                // An ID not found in the password list gets a placeholder with the remark
                // "Unknown", as for fingerprints.
                DoorLockPasswrodInfo passwordInfocs = doorLock.passwordList.Find(obj => (obj.userPasswordID == doorLockStateAndAlarmInfoDictionary.Key));
                if (passwordInfocs == null)
                {
                    passwordInfocs = new DoorLockPasswrodInfo()
                    {
                        userPasswordID = doorLockStateAndAlarmInfoDictionary.Key,
                        passwordRemark = "Unknown"
                    };
                }


                RowLayout renderFingerprintInfo = new RowLayout()
                {
                    Height = Application.GetRealHeight(110),
                    Width = Application.GetRealWidth(420),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                };
                userIdButtonLayout.AddChidren(renderFingerprintInfo);

                Button btnId = new Button()
                {
                    Width = Application.GetRealWidth(0),
                    Height = Application.GetRealHeight(0),
                    Gravity = Gravity.Left,
                    Text = passwordInfocs.userPasswordID.ToString()
                };

                renderFingerprintInfo.AddChidren(btnId);

                Button btnRemark = new Button()
                {
                    X = btnId.Right + Application.GetRealWidth(4),
                    TextAlignment = TextAlignment.Center,
                    Text = passwordInfocs.passwordRemark,
                    TextColor = SkinStyle.Current.TextColor
                };

                renderFingerprintInfo.AddChidren(btnRemark);

                // Same as the fingerprint tap: caption with the remark, clear the list, move it
                // below the banner, append this user's password entries and close.
                btnRemark.MouseUpEventHandler += (sender2, e2) =>
                {
                    inputUserId = btnRemark.Text;
                    diplayTextView.RemoveAll();
                    diplayTextView.Height = Application.GetRealWidth(80);
                    Button wordText = new Button()
                    {
                        Height = LayoutParams.MatchParent,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(40),
                        Text = Language.StringByID(MyInternationalizationString.DoorLockUserType) + ":" + inputUserId
                    };
                    diplayTextView.AddChidren(wordText);
                    middleVerticalScrolViewLayout.RemoveAll();
                    middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                    middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                    foreach (DoorLockStateAndAlarmInfo item in doorLockStateAndAlarmInfoDictionary.Value)
                    {
                        showRecordTypeList(item, btnRemark, btnId);
                    }

                    dialog.Close();
                };
            }

            // Card rows use the same layout, with remarks from doorLock.proximityCarList matched
            // on proximityCardID.
            foreach (KeyValuePair<int, List<DoorLockStateAndAlarmInfo>> doorLockStateAndAlarmInfoDictionary in proximityBox)
            {
                DoorLockProximityCardInfo proximityInfocs = doorLock.proximityCarList.Find(obj => (obj.proximityCardID == doorLockStateAndAlarmInfoDictionary.Key));
                // An ID not found in the card list gets a placeholder with the remark "Unknown".
                if (proximityInfocs == null)
                {
                    proximityInfocs = new DoorLockProximityCardInfo()
                    {
                        proximityCardID = doorLockStateAndAlarmInfoDictionary.Key,
                        proximityCardRemark = "Unknown"
                    };
                }


                RowLayout renderFingerprintInfo = new RowLayout()
                {
                    Height = Application.GetRealHeight(110),
                    Width = Application.GetRealWidth(420),
                    BackgroundColor = SkinStyle.Current.DialogColor,
                };
                userIdButtonLayout.AddChidren(renderFingerprintInfo);

                Button btnId = new Button()
                {
                    Width = Application.GetRealWidth(0),
                    Height = Application.GetRealHeight(0),
                    Gravity = Gravity.Left,
                    Text = proximityInfocs.proximityCardID.ToString()
                };

                renderFingerprintInfo.AddChidren(btnId);

                Button btnRemark = new Button()
                {
                    X = btnId.Right + Application.GetRealWidth(4),
                    TextAlignment = TextAlignment.Center,
                    Text = proximityInfocs.proximityCardRemark,
                    TextColor = SkinStyle.Current.TextColor
                };

                renderFingerprintInfo.AddChidren(btnRemark);

                // Same as the other taps, listing this user's card entries.
                btnRemark.MouseUpEventHandler += (sender2, e2) =>
                {
                    inputUserId = btnRemark.Text;
                    diplayTextView.RemoveAll();
                    diplayTextView.Height = Application.GetRealWidth(80);
                    Button wordText = new Button()
                    {
                        Height = LayoutParams.MatchParent,
                        TextAlignment = TextAlignment.Left,
                        X = Application.GetRealWidth(40),
                        Text = Language.StringByID(MyInternationalizationString.DoorLockUserType) + ":" + inputUserId
                    };
                    diplayTextView.AddChidren(wordText);
                    middleVerticalScrolViewLayout.RemoveAll();
                    middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                    middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                    foreach (DoorLockStateAndAlarmInfo item in doorLockStateAndAlarmInfoDictionary.Value)
                    {
                        showRecordTypeList(item, btnRemark, btnId);
                    }

                    dialog.Close();
                };
            }

            // Shown after every row and handler exists. If no loaded entry has type 1, 2 or 3, the
            // dialog opens with an empty list.
            dialog.Show();
        }
        
        /// <summary>
        /// Appends one 110-unit row for a single entry to the record list. It uses the same columns
        /// and type rules as UpdateRecordList, except that the status icon sits at X 550 and there
        /// is no zeroed-date fallback. It does not clear the list, so callers empty it first and
        /// call it once per entry.
        /// </summary>
        void showRecordTypeList(DoorLockStateAndAlarmInfo userType,Button btnRemark,Button btnID)
        {
            RowLayout renderFingerprintInfo = new RowLayout()
            {
                Height = Application.GetRealHeight(110)
            };
            middleVerticalScrolViewLayout.AddChidren(renderFingerprintInfo);

            Button renderFingerprintInfo_Point = new Button()
            {
                Width = Application.GetRealHeight(0),
                Height = Application.GetRealHeight(13),
                X = Application.GetRealWidth(40),
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/PointSelected.png",
                Gravity = Gravity.Left
            };
            renderFingerprintInfo.AddChidren(renderFingerprintInfo_Point);

            // Date and time built as in UpdateRecordList, without seconds or padding. A null part
            // is joined as an empty string.
            Button renderFingerprintInfo_Time = new Button()
            {
                X = Application.GetRealWidth(40 + 8),
                Width = Application.GetRealWidth(206),
                Height = LayoutParams.MatchParent,
                TextAlignment = TextAlignment.Left,
                Text = userType.DoorLockYear+"/"+userType.DoorLockMonth+"/"+userType.DoorLockDay
                +"  "+userType.DoorLockHour+":"+userType.DoorLockMinute,
                TextColor = SkinStyle.Current.TextColor1
            };
            renderFingerprintInfo.AddChidren(renderFingerprintInfo_Time);

            Button renderFingerprintInfo_Id = new Button()
            {
                Width = Application.GetRealWidth(66),
                Height = LayoutParams.MatchParent,
                TextAlignment = TextAlignment.Left,
                X = renderFingerprintInfo_Time.Right + Application.GetRealWidth(10),
                TextSize = 14,
                Text = userType.UserID.ToString(),
                TextColor = SkinStyle.Current.TextColor1
            };
            renderFingerprintInfo.AddChidren(renderFingerprintInfo_Id);

            Button renderFingerprintInfo_UserId = new Button()
            {
                Width = Application.GetRealWidth(250),
                Height = LayoutParams.MatchParent,
                TextAlignment = TextAlignment.Left,
                X = renderFingerprintInfo_Id.Right + Application.GetRealWidth(5),
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1
            };
            renderFingerprintInfo.AddChidren(renderFingerprintInfo_UserId);

            // Disabled status icon using the same notice and alarm images as UpdateRecordList.
            Button renderFingerprintInfo_Warn = new Button()
            {
                X = Application.GetRealWidth(550),
                Gravity = Gravity.Left,
                Width = Application.GetRealWidth(71),
                Height = Application.GetRealHeight(71),
                UnSelectedImagePath = "DoorLockPic/door_lock_notice.png",
                SelectedImagePath = "DoorLockPic/door_lock_alarm.png",
                TextColor = SkinStyle.Current.TextColor1,
                Enable = false
            };
            renderFingerprintInfo.AddChidren(renderFingerprintInfo_Warn);

            // Same split as UpdateRecordList: below 0x07 is a notice, anything else an alarm.
            if (userType.DoorLockType < 0x07)
                noticeType = "通知";
            else
                noticeType = "警报";

            renderFingerprintInfo_Warn.IsSelected = noticeType == "警报" ? true : false;
            // 0xff stays in the alarm state but has its alarm image removed.
            if (userType.DoorLockType == 0xff)
            {
                renderFingerprintInfo_Warn.SelectedImagePath = "";
            }
            // Types 1, 2, 3 and 5 get their own unselected icon; 4 and 6 keep the plain notice
            // image.
            if (userType.DoorLockType == 0x01)
            {
                renderFingerprintInfo_Warn.UnSelectedImagePath = "DoorLockPic/door_lock_fingerprint.png";
            }
            else if (userType.DoorLockType == 0x02)
            {
                renderFingerprintInfo_Warn.UnSelectedImagePath = "DoorLockPic/door_lock_password.png";
            }
            else if (userType.DoorLockType == 0x03)
            {
                renderFingerprintInfo_Warn.UnSelectedImagePath = "DoorLockPic/door_lock_proximity_card.png";
            }
            else if (userType.DoorLockType == 0x05)
            {
                renderFingerprintInfo_Warn.UnSelectedImagePath = "DoorLockPic/door_lock_remote.png";
            }

            // Same type text rules as UpdateRecordList. For example, 0x54 & 0xf0 = 0x50 gives the
            // low battery alarm.
            if (userType.DoorLockType == 0x04)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.KeyUnlock;
            }
            else if (userType.DoorLockType == 0x05)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.RemoteUnlock;
            }
            else if(userType.DoorLockType == 0x06)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.TemporaryPassword;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x10)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.PasswordUnlockErrorAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x20)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.DoorUncloseAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x30)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.HijackAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x40)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.TamperResistantAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x50)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.LowBatteryAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x60)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.FingerprintErrorAlarm;
            }
            else if ((userType.DoorLockType & 0xf0) == 0x70)
            {
                renderFingerprintInfo_UserId.TextID = MyInternationalizationString.ProximityCardErrorAlarm;
            }
            else
            {
                // Types 1 to 3 and any unmatched value show the remark read with the entry.
                renderFingerprintInfo_UserId.Text = userType.Remark;
            }
        }


        /// <summary>
        /// Opens a date picker dialog. Confirming keeps only the loaded entries whose year, month
        /// and day strings equal the picked date, shows the date in the banner and redraws the list
        /// below it. Hour, minute and second are not compared, so every entry from that day
        /// matches. Cancel closes without changing anything, and as in TypeSearch a tap on the
        /// record list closes the dialog too.
        /// </summary>
        void TimeSearch()
        {
            Dialog dialog = new Dialog();
            // Centered 500 by 600 panel holding a 520-unit picker and an 82-unit button bar right
            // below it.
            FrameLayout actionSheet = new FrameLayout()
            {
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(600),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.Transparent,

            };
            dialog.AddChidren(actionSheet);

            DateView btnSearchTimeDatePicker = new DateView()
            {
                Height = Application.GetRealHeight(520)
            };

            actionSheet.AddChidren(btnSearchTimeDatePicker);

            FrameLayout btnSearchButtonLayout = new FrameLayout()
            {
                Y = btnSearchTimeDatePicker.Bottom,
                Height = Application.GetRealHeight(82),
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            actionSheet.AddChidren(btnSearchButtonLayout);

            Button btnSearchTimeCancel = new Button()
            {
                Width = Application.GetRealWidth(250),
                TextID = MyInternationalizationString.cancel,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor1
            };
            btnSearchButtonLayout.AddChidren(btnSearchTimeCancel);

            btnSearchTimeCancel.MouseUpEventHandler += (s, e) =>
            {
                dialog.Close();
            };

            // One-unit divider between the two 250-unit buttons.
            Button btnSearchTimeLineMiddle = new Button()
            {
                X = btnSearchTimeCancel.Right,
                Width = 1,
                BackgroundColor = SkinStyle.Current.LineColor
            };
            btnSearchButtonLayout.AddChidren(btnSearchTimeLineMiddle);

            Button btnSearchTimeOK = new Button()
            {
                X = btnSearchTimeLineMiddle.Right,
                Width = Application.GetRealWidth(250),
                BackgroundColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.confirm
            };
            btnSearchButtonLayout.AddChidren(btnSearchTimeOK);

            // Confirm: rebuild the picked date as strings, caption it, filter the store and
            // redraw.
            btnSearchTimeOK.MouseUpEventHandler += (sender2, e2) =>
            {
                middleVerticalScrolViewLayout.RemoveAll();

                // Year is stored relative to 2000 to match the single year byte in the records, so
                // a picked 2024 becomes "24" and 2005 becomes "5".
                Year = (btnSearchTimeDatePicker.Year - 2000).ToString();
                // On Web the picker month is used as it is; on other devices 1 is added, so a
                // picker month of 2 becomes "3". Either way the result must equal DoorLockMonth as
                // the lock sent it.
                if (Application.DeviceType == Device.Web)
                {
                    Month = btnSearchTimeDatePicker.Month.ToString();
                }
                else
                {
                    Month = (btnSearchTimeDatePicker.Month + 1).ToString();
                }
                // Day is used unpadded, like DoorLockDay.
                Day = btnSearchTimeDatePicker.Day.ToString();
                diplayTextView.RemoveAll();
                diplayTextView.Height = Application.GetRealWidth(80);
                // Caption shows the date as year.month.day in the same short form, for example
                // "24.3.7".
                Button wordText = new Button()
                {
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                    Text = Language.StringByID(MyInternationalizationString.Date) + ":" + Year + "." + Month + "." + Day
                };
                diplayTextView.AddChidren(wordText);
                middleVerticalScrolViewLayout.RemoveAll();
                middleVerticalScrolViewLayout.Height = Application.GetRealHeight(732);
                middleVerticalScrolViewLayout.Y = diplayTextView.Bottom;
                // A fresh list, so filtering never changes the store.
                List<DoorLockStateAndAlarmInfo> cur_use = new List<DoorLockStateAndAlarmInfo>();
                for (int i = 0; i < doorLock.stateAndAlarmList.Count; i++)
                {
                    // Plain string equality. Both sides are unpadded decimal strings, so "3"
                    // matches "3" and would not match "03".
                    if ((doorLock.stateAndAlarmList[i].DoorLockYear == Year.ToString()) && (doorLock.stateAndAlarmList[i].DoorLockMonth == Month.ToString())
                        && (doorLock.stateAndAlarmList[i].DoorLockDay == Day.ToString()))
                    {

                        cur_use.Add(doorLock.stateAndAlarmList[i]);

                    }
                }
                // An empty result leaves the list empty while the date banner stays shown.
                UpdateRecordList(cur_use);
                dialog.Close();


            };

            // As in TypeSearch, a tap on the list closes the dialog, and this handler stays
            // attached after the dialog closes.
            middleVerticalScrolViewLayout.MouseUpEventHandler += (sender1, e1) =>
            {
                dialog.Close();
            };

            dialog.Show();
        }
    }
}
