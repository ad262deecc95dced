/*
 * Lists one tappable row for each named room that holds sensor devices, and opens that room's
 * sensor page when its row is tapped. The constructor stores the instance in a static slot so that
 * the static Refresh can rebuild it: other code sets hasModify, and Refresh redraws once and
 * clears the flag. ShowAllSensor builds the header and scroll area and calls InitView to fill the
 * rows. Leaving through the back button empties the slot, so later Refresh calls do nothing.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserDeviceToSensor : FrameLayout
    {
        private VerticalScrolViewLayout bodyScrolView;

        private FrameLayout LongPressFrameLayout = new FrameLayout();
        private Button beforeClickButton = new Button();

        public UserDeviceToSensor()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
            // Only the most recently constructed instance is kept in the slot, so an earlier
            // instance is no longer refreshed.
            UserDeviceToSensor.curView = this;
        }
        private static UserDeviceToSensor curView = null;
        public static bool hasModify = false;
        /// <summary>
        /// Rebuilds only when a view is registered and hasModify is set, then clears the flag;
        /// several changes flagged before one call cause a single redraw.
        /// </summary>
        public static void Refresh()
        {
            if (UserDeviceToSensor.curView == null)
            {
                return;
            }
            if (hasModify)
            {
                UserDeviceToSensor.curView.ShowAllSensor();
                hasModify = false;
            }
        }
        public void ShowAllSensor()
        {
            // Every child is removed first, so each rebuild from Refresh replaces the page instead
            // of stacking a second copy.
            this.RemoveAll();

            FrameLayout DialogForgetPassword = new FrameLayout { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90) };
            this.AddChidren(DialogForgetPassword);

            Button textView = new Button { TextAlignment = TextAlignment.Center, TextID = MyInternationalizationString.Environmental, TextSize = 19, TextColor = SkinStyle.Current.TextColor1 };
            DialogForgetPassword.AddChidren(textView);

            Button btnLogo = new Button { Width = Application.GetRealWidth(154), Height = Application.GetRealHeight(90), X = Application.GetRealWidth(486), UnSelectedImagePath = MainPage.LogoString };
            DialogForgetPassword.AddChidren(btnLogo);

            Button btnBack = new Button { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png" };
            DialogForgetPassword.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout page = this.Parent as PageLayout;
                page.PageIndex--;
                // Emptying the slot stops Refresh from rebuilding a page that is no longer shown.
                UserDeviceToSensor.curView = null;
            };

            // The body fills the design height minus the 126-unit header and starts just below it.
            FrameLayout bodyFrameLayout = new FrameLayout { Width = LayoutParams.MatchParent, Height = Application.GetRealHeight(Application.DesignHeight - 126), Y = Application.GetRealHeight(126), BackgroundColor = SkinStyle.Current.ViewColor };
            this.AddChidren(bodyFrameLayout);

            bodyScrolView = new VerticalScrolViewLayout();
            bodyFrameLayout.AddChidren(bodyScrolView);

            InitView();
        }

        private void InitView()
        {
            // Clears the old rows so that each call rebuilds the list from Room.Lists as it is
            // now.
            bodyScrolView.RemoveAll();

            foreach (Room room in Room.Lists)
            {
                if (room == null || string.IsNullOrEmpty(room.Name))
                {
                    continue;
                }
                // Sensor devices are chosen by name: a device counts when the text of its Type
                // contains the text of DeviceType.Sensor, so a type such as SensorTemperature
                // matches. A room with no such device gets no row.
                List<Common> roomListDevice = room.DeviceList.FindAll(obj => obj.Type.ToString().Contains(DeviceType.Sensor.ToString()));
                if (roomListDevice == null || roomListDevice.Count == 0)
                {
                    continue;
                }
                FrameLayout fl1 = new FrameLayout { Height = Application.GetRealHeight(130) };
                bodyScrolView.AddChidren(fl1);
                
                Button textViewRoom = new Button { X = Application.GetRealWidth(40), TextAlignment = TextAlignment.Left, Text = room.Name, TextColor = SkinStyle.Current.TextColor1, Enable = false };
                fl1.AddChidren(textViewRoom);

                Button imageView1 = new Button { Width = Application.GetRealWidth(28), Height = Application.GetRealHeight(40), Gravity = Gravity.Left, X = Application.GetRealWidth(580), UnSelectedImagePath = "Item/Right.png", SelectedImagePath = "Item/RightSelected.png" };
                fl1.AddChidren(imageView1);

                Button btnLine = new Button { Y = Application.GetRealHeight(127), Height = Application.GetRealHeight(3), BackgroundColor = SkinStyle.Current.MainColor,SelectedBackgroundColor=SkinStyle.Current.MainColor };//底部的线
                fl1.AddChidren(btnLine);
                
                // One handler per room, shared by every control in the row. Each loop pass
                // captures its own room, so a tap opens the page for that row's room. The page is
                // built on the main thread, DevicePageView switches to page 2, and the finally
                // block hides the loading indicator.
                EventHandler<MouseEventArgs> hd = (sender, e) =>
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            Application.RunOnMainThread(() =>
                            {
                                UserSensorPage userDevicePage = new UserSensorPage();
                                UserMiddle.DevicePageView.AddChidren(userDevicePage);
                                userDevicePage.ShowUserSensorPage(room);
                                UserMiddle.DevicePageView.PageIndex = 2;
                            });
                        }
                        catch {}
                        finally
                        {
                            Application.RunOnMainThread(() =>{MainPage.Loading.Hide();});
                        }
                    });
                };
                imageView1.MouseUpEventHandler += hd;
                fl1.MouseUpEventHandler += hd;
                textViewRoom.MouseUpEventHandler += hd;
                btnLine.MouseUpEventHandler += hd;
                // An empty button with no settings is added last and wired to the same handler.
                Button btn = new Button { };
                fl1.AddChidren(btn);
                btn.MouseUpEventHandler += hd;
            }
        }
    }
}
