/*
 * Shows one Yale door lock: a header with the lock's name and a back button, and a large button
 * whose image and caption follow the lock's CurrentStatus. showDoorLockRoom builds the views and
 * starts a background status read. Tapping the lock asks for confirmation, then runs a two-step
 * encrypted exchange with the device on a worker thread. Status reports from the device reach the
 * page through the static UpdateStatus, which finds the open page through curView and sets
 * OpenSuccess to end the wait in OpenDoor. The views must exist before any status refresh, and a
 * new request is refused for 15 seconds after a verified one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class DoorLockYalePage : FrameLayout
    {

        /// <summary>
        /// Static handle to the page most recently constructed. UpdateStatus reads it to route
        /// device reports, and RemoveFromParent and the back button clear it, so at most one page
        /// receives updates at a time.
        /// </summary>
        public static DoorLockYalePage curView;

        private YaleDoorLock mDoorLock;

        /// <summary>
        /// Only stores the lock and registers the page as curView; no views exist until
        /// showDoorLockRoom runs.
        /// </summary>
        public DoorLockYalePage(YaleDoorLock mDoorLock)
        {
            this.mDoorLock = mDoorLock;
            this.BackgroundColor = SkinStyle.Current.MainColor;
            curView = this;
        }

        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
            curView = null;
        }

        /// <summary>
        /// The work is posted to the main thread. It is dropped when no page is open, or when the
        /// subnet, device and physical loop do not all match this page's lock. Status 2 maps to
        /// CurrentStatus 1 (open) and also sets OpenSuccess, which ends the polling loop in
        /// OpenDoor. Any other value, for example 0 or 1, maps to 0 (closed). A tip with the new
        /// state is then shown for 3000 ms.
        /// </summary>
        public static void UpdateStatus(byte subnetID, byte deviceID, byte loopID, byte status)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null)
                {
                    return;
                }
                // Matching uses PhysicsLoopID, the same value OpenDoor puts in its command header,
                // not the LoopID that ReadDoorLockStatus sends.
                if (curView.mDoorLock.SubnetID != subnetID || curView.mDoorLock.DeviceID != deviceID
                    || curView.mDoorLock.PhysicsLoopID != loopID)
                {
                    return;
                }
                if (status == (byte)2)
                {
                    curView.mDoorLock.CurrentStatus = 1;
                    curView.OpenSuccess = true;
                }
                else
                {
                    curView.mDoorLock.CurrentStatus = 0;
                }
                curView.RefreshButtonStatus();
                MainPage.AddTip(curView.mDoorLock.CurrentStatus > 0 ? Language.StringByID(R.MyInternationalizationString.DoorlockOpen) : Language.StringByID(R.MyInternationalizationString.DoorlockClosed), 3000);
            });
        }

        /// <summary>
        /// 解锁界面
        /// </summary>
        public void showDoorLockRoom()
        {
            // Call this once after the constructor. The header comes first because
            // AddLightDoorLock writes to btnTitle, and the body comes next because
            // RefreshButtonStatus needs btnOpen and btnOpenText. The status read starts last, so
            // its result lands on views that already exist.
            FrameLayout layout2 = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(640)
            };
            AddChidren(layout2);

            btnTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = mDoorLock.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            layout2.AddChidren(btnTitle);

            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            layout2.AddChidren(btnLogo);

            Button ReturnBtn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            layout2.AddChidren(ReturnBtn);

            // Going back steps the parent PageLayout one page back instead of removing this view.
            // It also clears curView so device reports stop reaching this page. The cast assumes
            // the parent is a PageLayout.
            ReturnBtn.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout ParentLayout = Parent as PageLayout;
                ParentLayout.PageIndex -= 1;
                DoorLockYalePage.curView = null;
            };

            AddLightDoorLock(mDoorLock, layout2);
            ReadDoorLockStatus();
        }

        /// <summary>
        /// Builds the body below topView: a lock image whose selected image means open, and a
        /// caption beneath it. The first look comes from the lock's cached CurrentStatus until the
        /// device read replies.
        /// </summary>
        private void AddLightDoorLock(YaleDoorLock mmDoorLock, FrameLayout topView)
        {
            btnTitle.Text = mmDoorLock.Name;
            FrameLayout layout3 = new FrameLayout()
            {
                Height = Application.GetRealHeight(1009),
                Width = Application.GetRealWidth(640),
                Y = topView.Bottom,
                BackgroundColor = SkinStyle.Current.SysPanleDevicesBox

            };
            AddChidren(layout3);

            btnOpen = new Button()
            {
                Width = Application.GetMinRealAverage(195),
                Height = Application.GetMinRealAverage(260),
                X = Application.GetRealWidth(222),
                Y = Application.GetRealHeight(244),
                UnSelectedImagePath = "DoorLockPic/door_lock_relay_close_select.png",
                SelectedImagePath = "DoorLockPic/door_lock_relay_open_select.png",
                IsSelected = false
            };

            layout3.AddChidren(btnOpen);

            btnOpenText = new Button()
            {
                Width = Application.GetMinRealAverage(440),
                Height = Application.GetMinRealAverage(34),
                X = Application.GetRealWidth(100),
                Y = Application.GetRealHeight(527),
                TextSize = 18,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = R.MyInternationalizationString.DoorlockOpen
            };
            layout3.AddChidren(btnOpenText);

            // Runs on press rather than release and always asks to open; nothing in this page
            // calls ShowOpenDoorAlter with false.
            EventHandler<MouseEventArgs> DownEvent = (sender, e) =>
            {
                ShowOpenDoorAlter(true);
            };

            btnOpen.MouseDownEventHandler += DownEvent;
            RefreshButtonStatus();
        }

        /// <summary>
        /// UpdateStatus sets this when the lock reports status 2, and OpenDoor resets it before it
        /// starts waiting. The worker thread polls it every 100 ms.
        /// </summary>
        private bool OpenSuccess;

        /// <summary>
        /// Time of the last verified request. MinValue lets the first request pass the 15-second
        /// check in OpenDoor.
        /// </summary>
        private DateTime OPENTime = DateTime.MinValue;

        private Button btnOpen;
        private Button btnOpenText;
        private Button btnTitle;
        /// <summary>
        /// Shows the loading indicator and sends ReadDeviceLoopInfo with the lock's class and loop
        /// bytes on a pool thread. With no reply, the page marks the lock offline and shows a tip.
        /// A reply of 27 bytes or more stores byte 26 as CurrentStatus and refreshes the button. A
        /// shorter reply changes nothing. Exceptions are swallowed, and the finally block hides the
        /// indicator on every path, so on the no-reply path Hide is posted twice.
        /// </summary>
        private void ReadDoorLockStatus()
        {
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
            Task.Run(() =>
            {
                try
                {
                    byte[] SendData =
                    {
                        mDoorLock.BigClass,
                        mDoorLock.MinClass,
                        mDoorLock.LoopID
                    };
                    byte[] data = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, mDoorLock.SubnetID,
                        mDoorLock.DeviceID, SendData);
                    if (data == null)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            SetOffline();
                            MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), 3000);
                            MainPage.Loading.Hide();
                        });
                        return;
                    }
                    if (data.Length >= 27)
                    {
                        mDoorLock.CurrentStatus = data[26];
                        Application.RunOnMainThread(() =>
                        {
                            RefreshButtonStatus();
                        });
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
                    });
                }
            });
        }

        /// <summary>
        /// Must run on the main thread after AddLightDoorLock has created the buttons. The caption
        /// treats any nonzero status as open, but the selected image and wider frame are used only
        /// when the status is exactly 1. A status of 2 read from byte 26, for example, shows the
        /// open caption with the closed image at X 222 and width 195.
        /// </summary>
        private void RefreshButtonStatus()
        {
            // This reads this page's own lock, so it works whether or not curView is set.
            string status = mDoorLock.CurrentStatus > 0 ? Language.StringByID(R.MyInternationalizationString.DoorlockOpen)
                                : Language.StringByID(R.MyInternationalizationString.DoorlockClosed);

            btnOpenText.Text = Language.StringByID(R.MyInternationalizationString.CurrentStatus) + ": " + status;
            // The open image is wider (269 instead of 195) and starts further left (185 instead of
            // 222). Both frames are centred at 319.5 design units: 185 + 134.5 and 222 + 97.5.
            if (mDoorLock.CurrentStatus == (byte)1)
            {
                btnOpen.IsSelected = true;
                btnOpen.X = Application.GetRealWidth(185);
                btnOpen.Width = Application.GetRealWidth(269);
            }
            else
            {
                btnOpen.IsSelected = false;
                btnOpen.X = Application.GetRealWidth(222);
                btnOpen.Width = Application.GetRealWidth(195);
            }
        }

        /// <summary>
        /// Sets the device is offline.
        /// </summary>
        private void SetOffline()
        {
        }


        /// <summary>
        /// Builds a question from the open or closed text plus a question mark and shows it with
        /// Cancel and Confirm buttons. Only a true result from the alert calls OpenDoor; any other
        /// result sends nothing.
        /// </summary>
        void ShowOpenDoorAlter(bool bOpen)
        {
            string mMessage = "";
            if (bOpen)
            {
                mMessage = Language.StringByID(R.MyInternationalizationString.DoorlockOpen) + "?";
            }
            else
            {
                mMessage = Language.StringByID(R.MyInternationalizationString.DoorlockClosed) + "?";
            }
            Alert alert = new Alert("", mMessage, Language.StringByID(R.MyInternationalizationString.Cancel),
                 Language.StringByID(R.MyInternationalizationString.Confrim));
            alert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                    OpenDoor(bOpen);
                }
            };
            alert.Show();
        }

        /// <summary>
        /// Refuses to send within 15 seconds of the last verified request. With OPENTime at t, a
        /// tap at t+10 s shows the wait alert and a tap at t+16 s proceeds. Otherwise the exchange
        /// runs on a pool thread. CreatConnection returns a reply whose bytes 1 to 8 become the
        /// key. A 32-byte block is built and passed through Security.Encryption with that key, and
        /// the result is sent with SendEncryptionAfterConnected.
        /// </summary>
        void OpenDoor(bool bOpen)
        {
            if (OPENTime.AddSeconds(15).Ticks >= DateTime.Now.Ticks)
            {
                Alert mmAlert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.AfterFifteenSeconds),
                    Language.StringByID(R.MyInternationalizationString.Close));
                mmAlert.Show();
                return;
            }
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.Sending));
            string word = "123456";
            Task.Run(() =>
            {
                try
                {
                    // With no reply to the connection request, the page marks the lock offline and
                    // shows an alert. A reply shorter than 9 bytes makes the Array.Copy below
                    // throw, and the empty catch absorbs it; the indicator is still hidden.
                    byte[] data = Control.ControlBytesSendHasReturn(Command.CreatConnection, mDoorLock.SubnetID, mDoorLock.DeviceID, new byte[] { 1 });
                    if (data != null)
                    {
                        byte[] mKeyBytes = new byte[8];
                        Array.Copy(data, 1, mKeyBytes, 0, 8);
                        byte[] mUserBytes = new byte[word.Length];
                        for (int i = 0; i < word.Length; i++)
                        {
                            mUserBytes[i] = byte.Parse(word[i].ToString());
                        }
                        byte[] mMessageBytes = CommonPage.MyEncodingGB2312.GetBytes("RENVETO ON");
                        byte[] mHandCodeBytes = new byte[] { 0x1F, 0x56, mDoorLock.PhysicsLoopID, bOpen ? (byte)1 : (byte)2 };

                        // Block layout: bytes 0 to 3 hold the command header with the physical
                        // loop and 1 for open or 2 for close. Bytes 4 to 9 hold the six digit
                        // bytes and bytes 10 and 11 stay zero. The GB2312 message starts at byte
                        // 12, and the remaining bytes stay zero.
                        byte[] mBytes1 = new byte[32];
                        Array.Copy(mHandCodeBytes, 0, mBytes1, 0, 4);
                        Array.Copy(mUserBytes, 0, mBytes1, 4, 6);
                        Array.Copy(mMessageBytes, 0, mBytes1, 12, mMessageBytes.Length);
                        byte[] mVertiftyBytes = Security.Encryption(mKeyBytes, mBytes1);

                        byte[] dataReturn = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected, mDoorLock.SubnetID, mDoorLock.DeviceID, mVertiftyBytes);
                        if (dataReturn != null)
                        {
                            // The reply also goes through Security.Encryption with the same key.
                            // Only when byte 2 of the result equals 0xF8 does the page record
                            // OPENTime, show the unlocking message and wait. Any other value, or
                            // no reply, ends the task and just hides the indicator.
                            byte[] mReturnKeyBytes3 = Security.Encryption(mKeyBytes, dataReturn);
                            if (mReturnKeyBytes3[2] == (byte)0xF8)
                            {
                                OpenSuccess = false;
                                OPENTime = DateTime.Now;
                                Application.RunOnMainThread(() =>
                                {
                                    MainPage.LoadingStart(Language.StringByID(R.MyInternationalizationString.VertifyIsSuccess) + ". " + Language.StringByID(R.MyInternationalizationString.Unlocking));
                                });

                                // Blocks this worker thread, not the UI, checking every 100 ms.
                                // The wait ends when UpdateStatus sets OpenSuccess or when 15
                                // seconds have passed since OPENTime; either way the finally block
                                // then hides the indicator.
                                while (!OpenSuccess)
                                {
                                    if (OPENTime.AddSeconds(15).Ticks < DateTime.Now.Ticks)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Thread.Sleep(100);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Application.RunOnMainThread(() =>
                        {
                            SetOffline();
                            Alert mmAlert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.MaybeDeviceOffline),
                                Language.StringByID(R.MyInternationalizationString.Close));
                            mmAlert.Show();
                        });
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
                    });
                }
            });
        }
    }
}
