/*
 * Lists every mobile-detection sensor of one room as a row showing its name and current status,
 * and opens a detail page when a row is tapped. ShowUserSensorPage builds the header and scroll
 * view, InitView fills both the rows and mSensorBaseList, and ReadSensorList then queries each
 * sensor on its own thread and saves the results. Each row's Tag holds the device's CommonLoopID,
 * and the status button carries the Tag "Sen". The static UpdateStatus relies on both tags to
 * update the open page held in curView. The static readAllStatus sends read requests for stale
 * sensors in every room without needing a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Shared.IO;
using Shared.SimpleControl;

namespace Shared.SimpleControl.Phone
{
    public class ValsanixSensorListPage : BaseFrameLayout
    {
        #region Parameter  
        /// <summary>
        /// The Body view.
        /// </summary>
        VerticalScrolViewLayout bodyView;
        /// <summary>
        /// The room.
        /// </summary>
        Room mRoom;

        /// <summary>
        /// InitView fills this in row order. An entry is null when a device is not a
        /// SenMobileDetection, and ReadSensorList counts such entries off without reading them.
        /// </summary>
        List<SenMobileDetection> mSensorBaseList = new List<SenMobileDetection>();

        /// <summary>
        /// Guards mSendCount, which the launcher thread and every worker thread decrement.
        /// </summary>
        readonly object SendLocker = new object();

        /// <summary>
        /// Set by the constructor and cleared in RemoveFromParent; UpdateStatus does nothing while
        /// it is null.
        /// </summary>
        static ValsanixSensorListPage curView;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Shared.SimpleControl.Phone.ValsanixSensorListPage"/> class.
        /// </summary>
        public ValsanixSensorListPage()
        {
            curView = this;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes from parent.
        /// </summary>
        public override void RemoveFromParent()
        {
            // Hides the indicator and tries to stop the read launcher before detaching.
            // Thread.Abort throws PlatformNotSupportedException on .NET Core and later; the
            // exception is caught, and there the launcher keeps running. Worker threads that were
            // already started are not aborted.
            MainPage.Loading.Hide();
            if (ReadThread != null)
            {
                try { ReadThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            base.RemoveFromParent();
            curView = null;
        }

        /// <summary>
        /// Posted to the main thread. Walks the rows of the open page and looks only at children
        /// whose exact type is RowLayout and whose Tag string equals common.CommonLoopID. In a
        /// matching row, the first Button with a non-null Tag ends the search, and its text is set
        /// only if that Tag is "Sen". In rows built by InitView the icon and name buttons have no
        /// Tag, so the first tagged button is the status button. common is cast to
        /// SenMobileDetection to read its Status.
        /// </summary>
        public static void UpdateStatus(Common common)
        {
            Application.RunOnMainThread(() =>
            {
                if (curView == null || curView.bodyView == null)
                {
                    return;
                }
                for (int i = 0; i < curView.bodyView.ChildrenCount; i++)
                {
                    if (curView.bodyView.GetChildren(i).GetType() == typeof(RowLayout))
                    {
                        RowLayout mRow = (RowLayout)curView.bodyView.GetChildren(i);
                        if (mRow.Tag != null)
                        {
                            if (mRow.Tag.ToString() == common.CommonLoopID)
                            {
                                for (int j = 0; j < mRow.ChildrenCount; j++)
                                {
                                    if (mRow.GetChildren(j).GetType() == typeof(Button))
                                    {
                                        Button button = (Button)mRow.GetChildren(j);
                                        if (button.Tag != null)
                                        {
                                            SenMobileDetection mDetection = common as SenMobileDetection;
                                            if (button.Tag.ToString() == "Sen")
                                            {
                                                button.Text = Utlis.GetSensorCurrentStatusString(mDetection.Status);
                                            }
                                            break;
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
        /// Stores the room and builds the header and a 1010-unit scroll view. InitView must run
        /// before ReadSensorList, because the read works from mSensorBaseList, which InitView
        /// fills, and the rows must exist for status updates to land on.
        /// </summary>
        public void ShowUserSensorPage(Room room)
        {
            mRoom = room;
            FrameLayout layout2 = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(layout2);

            Button btnTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            layout2.AddChidren(btnTitle);

            Button ReturnBtn = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            layout2.AddChidren(ReturnBtn);

            ReturnBtn.MouseUpEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };
            bodyView = new VerticalScrolViewLayout
            {
                Y = layout2.Bottom,
                Height = Application.GetRealHeight(1010),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(bodyView);
            InitView();
            ReadSensorList();
        }

        #region 读取网络

        /// <summary>
        /// The read thread.
        /// </summary>
        Thread ReadThread;
        /// <summary>
        /// Returns without showing the indicator when the list is empty. Otherwise it tries to
        /// abort any running launcher and starts a background thread. That thread launches one
        /// worker per sensor, 200 ms apart, waits for all of them, and then hides the indicator.
        /// </summary>
        void ReadSensorList()
        {
            if (mSensorBaseList == null || mSensorBaseList.Count == 0)
            {
                return;
            }
            if (this.ReadThread != null)
            {
                try { this.ReadThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
            this.ReadThread = new Thread(() =>
            {
                try
                {
                    // Countdown of outstanding reads. With 3 entries of which one is null, the
                    // null entry and the two workers each take one off, and the wait loop below
                    // exits once the count reaches 0.
                    int mSendCount = mSensorBaseList.Count;
                    foreach (SenMobileDetection mSensor in mSensorBaseList)
                    {
                        if (mSensor == null)
                        {
                            lock (SendLocker)
                            {
                                mSendCount--;
                                continue;
                            }
                        }
                        Thread.Sleep(200);
                        new Thread(() =>
                        {
                            try
                            {
                                // Each worker sends ReadDryContactStatus for the sensor's loop. A
                                // reply sets Status from byte 2. With no reply, Status becomes -1
                                // and the row is refreshed through UpdateStatus; this is the only
                                // path here that calls UpdateStatus. The sensor is then saved
                                // under its loop ID, and the finally block decrements the counter
                                // even when a step throws.
                                byte[] ReserveData = { 1, mSensor.LoopID }; //选择 ，对应  响应数量
                                byte[] data = Control.ControlBytesSendHasReturn(Command.ReadDryContactStatus, mSensor.SubnetID, mSensor.DeviceID, ReserveData);
                                if (data != null)
                                {
                                    mSensor.Status = data[2];
                                }
                                else
                                {
                                    mSensor.Status = -1;
                                    UpdateStatus(mSensor);
                                }

                                FileUtils.SaveEquipmentMessage(mSensor, mSensor.LoopID.ToString());
                            }
                            catch
                            {

                            }
                            finally
                            {
                                lock (SendLocker)
                                {
                                    mSendCount--;
                                }
                            }
                        })
                        { IsBackground = true }.Start();
                    }

                    //等待线程结束
                    while (mSendCount > 0)
                    {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Utlis.WriteLine(ex.Message);
                }
                finally
                {
                    // Clearing the field lets the next call start without trying to abort this
                    // finished thread. The indicator is hidden on the main thread whether or not a
                    // read threw.
                    this.ReadThread = null;
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            })
            { IsBackground = true };
            this.ReadThread.Start();
        }

        /// <summary>
        /// Starts a thread that calls ReadmSensor for each non-null sensor, 200 ms apart. It shows
        /// no indicator and does not wait for the reads it launches, so ReadThread is cleared as
        /// soon as the last one has been started.
        /// </summary>
        void ReadSensorListOld()
        {
            if (mSensorBaseList == null || mSensorBaseList.Count == 0)
            {
                return;
            }
            if (this.ReadThread != null)
            {
                try { this.ReadThread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            this.ReadThread = new Thread(() =>
            {
                try
                {
                    foreach (SenMobileDetection mSensor in mSensorBaseList)
                    {
                        if (mSensor != null)
                        {
                            Thread.Sleep(200);
                            ReadmSensor(mSensor);
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    this.ReadThread = null;
                }
            })
            { IsBackground = true };
            this.ReadThread.Start();
        }

        /// <summary>
        /// Runs one read on its own background thread, with the same request, status handling and
        /// save as a ReadSensorList worker but without the counter.
        /// </summary>
        void ReadmSensor(SenMobileDetection mSensor)
        {
            new Thread(() =>
            {
                byte[] ReserveData = { 1, mSensor.LoopID }; //选择 ，对应  响应数量
                byte[] data = Control.ControlBytesSendHasReturn(Command.ReadDryContactStatus, mSensor.SubnetID, mSensor.DeviceID, ReserveData);
                if (data != null)
                {
                    mSensor.Status = data[2];
                }
                else
                {
                    mSensor.Status = -1;
                    UpdateStatus(mSensor);
                }

                FileUtils.SaveEquipmentMessage(mSensor, mSensor.LoopID.ToString());
            })
            { IsBackground = true }.Start();
        }

        #endregion


        /// <summary>
        /// Inits the view.
        /// </summary>
        public void InitView()
        {
            // Clears the list and the rows first, so a repeat call rebuilds from the room's
            // current devices without duplicates. Only devices of type SensorMobileDetection get
            // rows. A null entry returns at once, so later devices get no row. Any exception is
            // swallowed, and the rows built so far stay.
            mSensorBaseList.Clear();
            bodyView.RemoveAll();
            bodyView.Height = Application.GetRealHeight(1010);
            try
            {
                List<Common> mCommonList = mRoom.DeviceList.FindAll(obj => obj.Type == DeviceType.SensorMobileDetection);
                if (mCommonList == null || mCommonList.Count == 0)
                {
                    return;
                }
                foreach (Common mSensor in mCommonList)
                {
                    if (mSensor == null)
                    {
                        return;
                    }
                    mSensorBaseList.Add(mSensor as SenMobileDetection);
                    RowLayout row = new RowLayout();
                    row.Height = (Application.GetRealHeight(93));
                    // UpdateStatus compares this Tag with CommonLoopID to find the row.
                    row.Tag = mSensor.CommonLoopID;
                    bodyView.AddChidren(row);

                    // Width also uses GetRealHeight, so the icon stays square.
                    Button btnIcon = new Button
                    {
                        Width = Application.GetRealHeight(60),
                        Height = Application.GetRealHeight(60),
                        X = Application.GetRealWidth(30),
                        Gravity = Gravity.CenterVertical,

                    };
                    row.AddChidren(btnIcon);

                    Button btnName = new Button()
                    {
                        Width = Application.GetRealWidth(342),
                        Height = LayoutParams.MatchParent,
                        Text = mSensor.Name,
                        TextAlignment = TextAlignment.Left,
                        X = btnIcon.X + btnIcon.Width + Application.GetRealWidth(10),
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    row.AddChidren(btnName);

                    Button btnContent = new Button
                    {
                        X = Application.GetRealWidth(300),
                        Width = Application.GetRealWidth(270),
                        TextAlignment = TextAlignment.Right,
                        TextColor = SkinStyle.Current.TextColor1,
                        TextSize = 11

                    };
                    // The "Sen" Tag marks the status button for UpdateStatus. It has to be the
                    // first tagged button in the row, because the search stops at the first Button
                    // with any Tag.
                    btnContent.Tag = "Sen";
                    row.AddChidren(btnContent);

                    Button btnIsOut = new Button
                    {
                        X = Application.GetRealWidth(580),
                        Width = Application.GetRealWidth(28),
                        Height = Application.GetRealHeight(40),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "Item/Right.png",
                        SelectedImagePath = "Item/RightSelected.png",
                    };
                    row.AddChidren(btnIsOut);

                    // Every tap target in the row opens the same detail page, which receives the
                    // sensor and the name button. The page is added to UserMiddle.DevicePageView,
                    // and PageIndex is set to the last child, which is the page just added.
                    // Exceptions are ignored, so a failed open leaves the list as it is.
                    EventHandler<MouseEventArgs> OpenEvent = (sender, e) =>
                    {
                        try
                        {
                            ValsanixSensorPage mSensorPage = new ValsanixSensorPage(mSensor as SenMobileDetection, btnName);
                            UserMiddle.DevicePageView.AddChidren(mSensorPage);
                            mSensorPage.ShowUserSensorPage();
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        }
                        catch { }
                    };

                    btnIsOut.MouseUpEventHandler += OpenEvent;
                    btnName.MouseUpEventHandler += OpenEvent;
                    row.MouseUpEventHandler += OpenEvent;
                    btnContent.MouseUpEventHandler += OpenEvent;

                    btnIcon.UnSelectedImagePath = "Sensor/SensorDualInfrared.png";
                    btnIcon.SelectedImagePath = "Sensor/SensorDualInfrared.png";
                    // The text starts from the cached Status and changes later only when
                    // UpdateStatus matches this row.
                    btnContent.Text = Utlis.GetSensorCurrentStatusString((mSensor as SenMobileDetection).Status);
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// The thread.
        /// </summary>
        static Thread thread;
        /// <summary>
        /// Reads all status.
        /// </summary>
        public static void readAllStatus(bool isRead = false)
        {
            // With isRead true, every sensor's LastUpdateTime is first reset to MinValue, so all
            // sensors count as stale in the filter below.
            if (isRead)
            {
                foreach (Room mRoom in Room.Lists)
                {
                    if (mRoom != null)
                    {
                        List<Common> mCommonList = mRoom.DeviceList.FindAll(obj => obj.Type == DeviceType.SensorMobileDetection);
                        foreach (Common mCommon in mCommonList)
                        {
                            mCommon.LastUpdateTime = DateTime.MinValue;
                        }
                    }
                }
            }
            // Tries to abort a running poll before starting a new one. Where Abort is unsupported,
            // the exception is caught and the old thread keeps running alongside the new one.
            if (ValsanixSensorListPage.thread != null)
            {
                try { ValsanixSensorListPage.thread.Abort(); } catch (System.PlatformNotSupportedException) { }
            }
            thread = new Thread(() =>
            {
                try
                {
                    List<string> mList = new List<string>();
                    foreach (Room mRoom in Room.Lists)
                    {
                        // A sensor is stale when LastUpdateTime plus Common.Time minutes is not
                        // later than now. For example, with Common.Time at 5, a sensor last
                        // updated 6 minutes ago is read again and one updated 3 minutes ago is
                        // skipped.
                        List<Common> mCommonList = mRoom.DeviceList.FindAll(obj => obj.LastUpdateTime.AddMinutes(Common.Time) <= DateTime.Now && obj.Type == DeviceType.SensorMobileDetection);
                        foreach (Common mCommon in mCommonList)
                        {
                            // The key joins type, subnet, device and loop, so a sensor listed in
                            // two rooms is queried only once per run. Requests go out 200 ms apart
                            // through ControlBytesSend with SendCount.Three, and no reply is read
                            // here.
                            string mkey = mCommon.Type.ToString() + "_" + mCommon.SubnetID.ToString() + "_" + mCommon.DeviceID.ToString() + "_" + mCommon.LoopID.ToString();
                            if (mList.Contains(mkey) == false)
                            {
                                mList.Add(mkey);
                                byte[] DATA = { 1, mCommon.LoopID };
                                Thread.Sleep(200);
                                Control.ControlBytesSend(Command.ReadDryContactStatus, mCommon.SubnetID, mCommon.DeviceID, DATA, SendCount.Three, null);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Clears the static field only if it still refers to this thread, so a newer
                    // poll started in the meantime keeps its reference.
                    Interlocked.CompareExchange(ref ValsanixSensorListPage.thread, null, Thread.CurrentThread);
                }
            });
            ValsanixSensorListPage.thread.Start();
        }
    }

}
