/*
 * Sensor pages for a phone view: a base layout with alert helpers, a single-sensor status page,
 * and a list of rooms that hold mobile-detection sensors. ValsanixSensorPage and
 * UserDeviceToValsanixSensor each keep their most recently constructed instance in a static
 * curView. Static calls from other code (UpdateStatus, Refresh) reach the open page through it,
 * and it is cleared when the page is removed or its back button is tapped. The status page sends a
 * read command on a worker task, stores the result, and redraws on the main thread while the
 * loading indicator shows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// FrameLayout subclass used by the sensor status page; its alert helpers are private, so only
    /// code inside this class can call them.
    /// </summary>
    public class BaseFrameLayout : FrameLayout
    {
        public BaseFrameLayout() : base()
        {

        }

        private void ShowAlert(int mesID)
        {
            // Looks up the message text by id and shows it through the string overload.
            ShowAlert(Language.StringByID(mesID));
        }

        private void ShowAlert(string mesStr)
        {
            // The title and button label are localized, while the message is shown exactly as
            // given.
            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), mesStr, Language.StringByID(R.MyInternationalizationString.Close)).Show();
        }
    }

    public class ValsanixSensorPage : BaseFrameLayout
    {
        private Button btnSensorName;
        private Button btnStatus;
        private Button btnTitle;
        private SenMobileDetection mSensor;
        /// <summary>
        /// Most recently constructed page; UpdateStatus reaches only this one, and it becomes null
        /// after RemoveFromParent.
        /// </summary>
        private static ValsanixSensorPage curView;

        public ValsanixSensorPage(SenMobileDetection mSensor, Button nameButton) : base()
        {
            this.mSensor = mSensor;
            ValsanixSensorPage.curView = this;
        }

        /// <summary>
        /// Also hides the loading indicator, then clears curView so that later UpdateStatus calls
        /// are ignored.
        /// </summary>
        public override void RemoveFromParent()
        {
            MainPage.Loading.Hide();
            base.RemoveFromParent();
            curView = null;
        }

        /// <summary>
        /// Applies a pushed status on the main thread only when subnet, device and loop ids all
        /// match the shown sensor; a mismatch or a closed page drops the update.
        /// </summary>
        public static void UpdateStatus(byte subnetID, byte deviceID, byte loopID, byte status)
        {
            Application.RunOnMainThread(delegate
            {
                if (curView == null)
                {
                    return;
                }
                if (curView.mSensor.SubnetID != subnetID || curView.mSensor.DeviceID != deviceID || curView.mSensor.LoopID != loopID)
                {
                    return;
                }
                curView.mSensor.Status = status;
                curView.RefreshButton(curView.mSensor.Status);
            });
        }

        /// <summary>
        /// Builds the page and starts the first read; btnStatus has to exist before
        /// ReadSensorStatus posts RefreshButton.
        /// </summary>
        public void ShowUserSensorPage()
        {
            FrameLayout titleView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(titleView);

            btnTitle = new Button()
            {
                Width = Application.GetRealWidth(400),
                TextAlignment = TextAlignment.CENTER,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
                Height = Application.GetMinReal(90),
                SelectedTextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CENTER_HORIZONTAL,
            };
            titleView.AddChidren(btnTitle);

            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            titleView.AddChidren(btnBack);

            btnBack.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                RemoveFromParent();
            };

            // Body height is the design height minus the 36-unit top offset, the 90-unit title bar
            // and the 90-unit refresh button; the refresh button takes the last 90 units.
            FrameLayout bodyView = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90 - 90),
                Y = titleView.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(bodyView);

            Button btnRefresh = new Button()
            {
                Y = Application.GetRealHeight(Application.DesignHeight - 90),
                Height = Application.GetRealHeight(90),
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor,
                TextID = R.MyInternationalizationString.ReFresh,
                TextAlignment = TextAlignment.CENTER,
            };
            AddChidren(btnRefresh);

            btnRefresh.MouseUpEventHandler += delegate
            {
                ReadSensorStatus();
            };

            btnSensorName = new Button
            {
                X = Application.GetRealWidth(143),
                Y = Application.GetRealHeight(75),
                Height = Application.GetRealHeight(38),
                Width = Application.GetRealWidth(354),
                TextColor = SkinStyle.Current.TextColor1,
                Text = mSensor.Name,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 14,
            };
            bodyView.AddChidren(btnSensorName);

            Button btnStatusTitle = new Button
            {
                X = Application.GetRealWidth(143),
                Y = btnSensorName.Bottom + Application.GetRealHeight(20),
                Height = Application.GetRealHeight(38),
                Width = Application.GetRealWidth(354),
                TextColor = SkinStyle.Current.TextColor1,
                TextID = R.MyInternationalizationString.DeviceStatus,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 14
            };
            bodyView.AddChidren(btnStatusTitle);

            btnStatus = new Button
            {
                X = Application.GetRealWidth(191),
                Y = btnStatusTitle.Bottom + Application.GetRealHeight(55),
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(258),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CENTER,
                TextSize = 14,
                BorderWidth = 1,
                BorderColor = 0xFFEB1919,
                Radius = (uint)Application.GetRealWidth(50)
            };
            bodyView.AddChidren(btnStatus);

            btnTitle.Text = mSensor.Name;
            ReadSensorStatus();
        }

        /// <summary>
        /// Maps -1 to offline, 0 to online and 1 to triggered, each with its own border colour. Any
        /// other value, such as 2 taken from a reply byte, leaves the text empty with the
        /// TextColor1 border.
        /// </summary>
        private void RefreshButton(int Status)
        {
            String text = "";
            uint borderColor = SkinStyle.Current.TextColor1;
            switch (Status)
            {
                case -1:
                    text = Language.StringByID(R.MyInternationalizationString.NotOnline);
                    borderColor = 0xFFEB5C19;
                    break;
                case 0:
                    text = Language.StringByID(R.MyInternationalizationString.Online);
                    borderColor = 0xFF20C874;
                    break;
                case 1:
                    text = Language.StringByID(R.MyInternationalizationString.Triggered);
                    borderColor = 0xFFEB1919;
                    break;

            }
            btnStatus.Text = text;
            btnStatus.BorderColor = borderColor;
        }

        /// <summary>
        /// Starts the loading indicator, then on a worker sends ReadDryContactStatus with payload
        /// {1, LoopID} and waits for a reply. Byte 2 of the reply becomes Status, and no reply sets
        /// -1. The status is saved, keyed by the loop id as text, before the UI update.
        /// </summary>
        private void ReadSensorStatus()
        {
            MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
            Task.Run(delegate
            {
                try
                {
                    byte[] backBytes = Control.ControlBytesSendHasReturn(Command.ReadDryContactStatus, mSensor.SubnetID, mSensor.DeviceID, new byte[] { 1, mSensor.LoopID });
                    if (backBytes != null)
                    {
                        mSensor.Status = backBytes[2];
                    }
                    else
                    {
                        mSensor.Status = -1;
                    }

                    FileUtils.SaveEquipmentMessage(mSensor,mSensor.LoopID + "");

                    // With a reply only this page redraws; with no reply the offline state is also
                    // pushed to the sensor list page and the room view.
                    Application.RunOnMainThread(delegate
                    {
                        if (backBytes != null)
                        {
                            RefreshButton(mSensor.Status);
                        }
                        else
                        {
                            RefreshButton(mSensor.Status);
                            ValsanixSensorListPage.UpdateStatus(mSensor);
                            UserRoom.UpdataDeviceStatus(mSensor);
                        }
                    });
                }
                catch
                {

                }
                finally
                {
                    // Runs whether the read returned data, returned nothing or threw, so the
                    // indicator is always hidden.
                    Application.RunOnMainThread(delegate
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }
    }

    public class UserDeviceToValsanixSensor : FrameLayout
    {
        VerticalScrolViewLayout bodyScrolView;
        static UserDeviceToValsanixSensor curView;
        /// <summary>
        /// Refresh rebuilds the page only while this is true and then sets it back to false, so
        /// repeated calls with no change do nothing.
        /// </summary>
        public static bool hasModify = false;

        public UserDeviceToValsanixSensor() : base()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
            curView = this;
        }

        /// <summary>
        /// Does nothing while no page is open (curView is null).
        /// </summary>
        public static void Refresh()
        {
            if (curView == null)
            {
                return;
            }
            if (hasModify)
            {
                curView.ShowAllSensor();
                hasModify = false;
            }
        }

        /// <summary>
        /// RemoveAll runs first, so a rebuild from Refresh replaces the old views instead of
        /// stacking new ones on top of them.
        /// </summary>
        public void ShowAllSensor()
        {
            RemoveAll();

            FrameLayout topLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(topLayout);

            Button titlButton = new Button()
            {
                TextAlignment = TextAlignment.CENTER,
                TextID = R.MyInternationalizationString.Sensor,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            topLayout.AddChidren(titlButton);


            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            topLayout.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
            {
                // The parent is expected to be a PageLayout, which is stepped back one page;
                // curView is cleared so that Refresh stops reaching this view.
                var page = Parent as PageLayout;
                page.PageIndex--;
                curView = null;
            };
            FrameLayout mainView = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(Application.DesignHeight - 36 - 90),
                Y = Application.GetRealHeight(36 + 90),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(mainView);

            bodyScrolView = new VerticalScrolViewLayout();
            mainView.AddChidren(bodyScrolView);
            InitView();
        }

        /// <summary>
        /// Adds one row per room that has a name and at least one SensorMobileDetection device;
        /// rooms without such sensors get no row.
        /// </summary>
        private void InitView()
        {
            bodyScrolView.RemoveAll();

            List<string> usedRooms = new List<string>();
            foreach (var room in Room.Lists)
            {
                if (room != null && !string.IsNullOrEmpty(room.Name) )
                {
                    var list = room.DeviceList.FindAll(obj =>
                    {
                        return obj.Type == DeviceType.SensorMobileDetection;
                    });
                    if (list == null || list.Count == 0)
                    {
                        continue;
                    }
                    FrameLayout roomItemView = new FrameLayout()
                    {
                        Height = Application.GetRealHeight(130),
                    };
                    bodyScrolView.AddChidren(roomItemView);

                    Button btnName = new Button()
                    {
                        X = Application.GetRealWidth(40),
                        TextAlignment = TextAlignment.TEXT_START,
                        Text = room.Name,
                        TextColor = SkinStyle.Current.TextColor1,
                        Enable = false,
                    };
                    roomItemView.AddChidren(btnName);

                    Button btnRight = new Button()
                    {
                        Width = Application.GetRealWidth(28),
                        Height = Application.GetRealHeight(40),
                        Gravity = Gravity.LEFT,
                        X = Application.GetRealWidth(580),
                        UnSelectedImagePath = "Item/Right.png",
                        SelectedImagePath = "Item/RightSelected.png",
                    };
                    roomItemView.AddChidren(btnRight);

                    Button btnLine = new Button()
                    {
                        Y = Application.GetRealHeight(130 - 3),
                        Height = Application.GetRealHeight(3),
                        BackgroundColor = SkinStyle.Current.MainColor,
                        SelectedBackgroundColor = SkinStyle.Current.MainColor,
                    };
                    roomItemView.AddChidren(btnLine);
                    // Opens the sensor list for the captured room as a new child of
                    // UserMiddle.DevicePageView, then jumps to page index 2.
                    EventHandler<MouseEventArgs> handler = delegate (object sender, MouseEventArgs e)
                    {
                        ValsanixSensorListPage page = new ValsanixSensorListPage();
                        UserMiddle.DevicePageView.AddChidren(page);
                        page.ShowUserSensorPage(room);
                        UserMiddle.DevicePageView.PageIndex = 2;
                    };
                    btnRight.MouseUpEventHandler += handler;
                    roomItemView.MouseUpEventHandler += handler;
                    btnName.MouseUpEventHandler += handler;
                    btnLine.MouseUpEventHandler += handler;

                    // An extra Button with default settings, added last, also forwards taps to the
                    // same handler.
                    Button btnClick = new Button();
                    roomItemView.AddChidren(btnClick);
                    btnClick.MouseUpEventHandler += handler;
                }
            }
        }
    }
}
