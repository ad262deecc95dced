/*
 * Shows a three-speed fan control screen: a round speed dial where the tapped angle picks speed 1,
 * 2 or 3, and two linked on/off buttons. Each user action updates the FanModule's Switch and
 * WindSpeed. Send then redraws the dial image, sends SetSingleLight with the loop and value, and
 * saves the module. The static curView holds the open screen so that UpdataFan3View, given a loop
 * id and speed, can redraw it on the main thread. The back button clears curView. ShowRoomFan must
 * be called after construction to build the controls and request the current state.
 */
using System;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class User3Fan : FrameLayout
    {
        /// <summary>
        /// Only one screen is tracked; constructing a newer User3Fan replaces the previous one
        /// here.
        /// </summary>
        public static User3Fan curView;
        private FrameLayout speedView;
        private Button btnBottomSwitch;
        private Button btnSwitch;
        private FanModule fanModule;

        public User3Fan(FanModule fan)
        {
            curView = this;
            fanModule = fan;
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public void ShowRoomFan()
        {
            // Requests the device's current loop values with an empty payload before the controls
            // exist; this path returns before touching speedView, which is still null here.
            Send(true);

            var topView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
            };
            AddChidren(topView);

            var titleButton = new Button()
            {
                TextAlignment = TextAlignment.CenterHorizontal,
                Text = fanModule.Name,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1
            };
            topView.AddChidren(titleButton);

            var btnNC = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            topView.AddChidren(btnNC);

            var topBackBtn = new Button()
            {
                Height = Application.GetRealHeight(100),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            topView.AddChidren(topBackBtn);
            topBackBtn.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                var pageLayout = Parent as PageLayout;
                pageLayout.PageIndex = pageLayout.PageIndex - 1;
                // Cleared so that later UpdataFan3View calls stop updating a page that is no
                // longer shown.
                curView = null;
            };

            var contentView = new FrameLayout()
            {
                Y = topView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight) - topView.Bottom,
                BackgroundImagePath = "Fan/FanSpeedBackground.png"
            };
            AddChidren(contentView);

            // The image name is Speed3 followed by Switch, so Switch values 0 to 3 select Speed30
            // (off) to Speed33.
            speedView = new FrameLayout()
            {
                X = Application.GetRealWidth(70),
                Y = Application.GetRealHeight(100),
                Width = Application.GetMinRealAverage(500),
                Height = Application.GetMinRealAverage(500),
                BackgroundImagePath = "Fan/Speed3" + (fanModule.Switch).ToString() + ".png"
            };
            contentView.AddChidren(speedView);

            // Invisible round hit area over the dial; the tap handler treats its centre as (r, r).
            var btnPanel = new Button()
            {
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(500),
                Radius = (uint)Application.GetRealHeight(250)
            };
            speedView.AddChidren(btnPanel);

            btnSwitch = new Button()
            {
                Gravity = Gravity.CenterHorizontal,
                Width = Application.GetMinRealAverage(260),
                Height = Application.GetMinRealAverage(260),
                SelectedImagePath = "Fan/FanIconSwitchOn.png",
                UnSelectedImagePath = "Fan/FanIconSwitch.png",
                IsSelected = fanModule.Switch != 0,
            };
            speedView.AddChidren(btnSwitch);

            btnBottomSwitch = new Button()
            {
                X = Application.GetRealWidth(212),
                Y = speedView.Bottom + Application.GetRealHeight(250),
                Width = Application.GetRealWidth(215),
                Height = Application.GetRealHeight(95),
                SelectedImagePath = "Fan/FanSwitchOn.png",
                UnSelectedImagePath = "Fan/FanSwitch.png",
                IsSelected = fanModule.Switch != 0,
            };
            AddChidren(btnBottomSwitch);

            // Any tap on the dial turns both buttons on. The angle is measured clockwise from the
            // left edge (left 0, top 90, right 180, bottom 270). An angle between 90 and 210 gives
            // speed 1, between 210 and 330 gives speed 2, and above 330 or below 90 gives speed 3.
            // An angle exactly on a boundary changes nothing, but Send still resends the current
            // Switch.
            btnPanel.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                btnBottomSwitch.IsSelected = true;
                btnSwitch.IsSelected = true;
                var x = (int)e.X;
                var y = (int)e.Y;
                var r = Application.GetRealHeight(500) / 2;
                // With r = 250, a tap at (400, 100) gives 180 - 45 = 135 degrees, so speed 1.
                var jiaodu = JiaoDu(r, x, y);
                if (jiaodu > 90 && jiaodu < 210)
                {
                    fanModule.WindSpeed = fanModule.Switch = 1;
                }
                else if (jiaodu > 210 && jiaodu < 330)
                {
                    fanModule.WindSpeed = fanModule.Switch = 2;
                }
                else if ((jiaodu > 330 && jiaodu < 360) || (jiaodu > 0 && jiaodu < 90))
                {
                    fanModule.WindSpeed = fanModule.Switch = 3;
                }
                Send();
            };

            // Toggles both buttons together and is attached to their mouse-down events. Turning on
            // restores the last WindSpeed, or 1 if it is 0. Turning off zeroes only Switch, so
            // WindSpeed is kept for the next turn-on.
            EventHandler<MouseEventArgs> MouseUpEventHandler = (object sender, MouseEventArgs e) =>
            {
                btnBottomSwitch.IsSelected = btnSwitch.IsSelected = !btnSwitch.IsSelected;
                if (btnBottomSwitch.IsSelected)
                {
                    if (fanModule.WindSpeed == 0)
                        fanModule.WindSpeed = 1;
                    fanModule.Switch = fanModule.WindSpeed;
                }
                else
                    fanModule.Switch = (byte)0;
                Send();
            };

            btnBottomSwitch.MouseDownEventHandler += MouseUpEventHandler;
            btnSwitch.MouseDownEventHandler += MouseUpEventHandler;
        }

        /// <summary>
        /// Ignores the update when no fan screen is open or when the id does not match this
        /// module's CommonLoopID. A non-zero windSpeed goes straight into the image name without
        /// clamping.
        /// </summary>
        public static void UpdataFan3View(string updataFlag, byte windSpeed)
        {
            Application.RunOnMainThread(()=> {
                if (curView == null)
                    return;
                if (curView.fanModule.CommonLoopID != updataFlag)
                    return;
                if (windSpeed == 0)
                {
                    curView.btnBottomSwitch.IsSelected = false;
                    curView.btnSwitch.IsSelected = false;
                    curView.speedView.BackgroundImagePath = "Fan/Speed30.png";
                }
                else
                {
                    curView.btnBottomSwitch.IsSelected = true;
                    curView.btnSwitch.IsSelected = true;
                    curView.speedView.BackgroundImagePath = "Fan/Speed3" + (windSpeed).ToString() + ".png";
                }
            });
        }

        /// <summary>
        /// With b true, only the read request is sent. Otherwise Switch is clamped to at most 3 so
        /// the image stays within Speed30 to Speed33. The dial is then redrawn, the loop id and
        /// Switch are sent with SendCount.Three, and the module is saved under its LoopID string.
        /// </summary>
        private void Send(bool b = false)
        {
            if (b)
            {
                Control.ControlBytesSend(Command.ReadLightEquipmentAllLoopBrightness,
                    fanModule.SubnetID, fanModule.DeviceID,
                    new byte[] { }, SendCount.Three);
                return;
            }
            if (fanModule.Switch > 3)
                fanModule.Switch = 3;
            speedView.BackgroundImagePath = "Fan/Speed3" + (fanModule.Switch).ToString() + ".png";
            Control.ControlBytesSend(Command.SetSingleLight,
                fanModule.SubnetID, fanModule.DeviceID,
                new byte[] { fanModule.LoopID, fanModule.Switch }, SendCount.Three);
            FileUtils.SaveEquipmentMessage(fanModule, fanModule.LoopID.ToString());
        }

        /// <summary>
        /// Converts a tap in the dial's box to degrees around (r, r), with y growing downward. In
        /// each quadrant the atan2 result is mapped to a range: 0–90 top-left, 90–180 top-right,
        /// 180–270 bottom-right and 270–360 bottom-left. A tap at (r, 0) gives 180 - 90 = 90.
        /// </summary>
        private double JiaoDu(int r, int x, int y)
        {
            if (x < r)
            {
                if (y < r)
                    return (Math.Atan2(r - y, r - x)) * 180d / Math.PI;
                else
                    return 360d - (Math.Atan2(y - r, r - x)) * 180d / Math.PI;

            }
            else
            {
                if (y < r)
                    return 180d - (Math.Atan2(r - y, x - r)) * 180d / Math.PI;
                else
                    return 180d + (Math.Atan2(y - r, x - r)) * 180d / Math.PI;

            }
        }
    }
}
