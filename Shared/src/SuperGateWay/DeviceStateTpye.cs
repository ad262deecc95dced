/*
 * Builds a full-screen picker page that lists the gateway's devices, optionally filtered by type.
 * Tapping a device's row opens a SelectedDeviceState page for it. Show is called once after
 * construction and does all the work: it lays out a 30-unit spacer, a 100-unit title bar with a
 * back button, and a scrolling list, then adds one row for each matching entry of
 * superGateWay.Commons. The back button removes this page from its parent. The detail page is
 * added to MainPage.MainFrameLayout rather than to this page, so it stacks on top.
 */
using Shared;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class DeviceStateTpye : FrameLayout
    {
        public DeviceStateTpye()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// deviceTypelist filters the rows by common.Type. An empty list means no filter, so every
        /// device in superGateWay.Commons gets a row. name is appended to the localized "selects"
        /// text in the title.
        /// </summary>
        public void Show(List<DeviceType> deviceTypelist, string name, GateWay superGateWay)
        {
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button
            {
                Height = Application.GetRealHeight(30)
            });
            var title = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),

            };
            AddChidren(title);//标题
            var btnTitle = new Button
            {
                TextSize = 17,
                Text = Language.StringByID(R.MyInternationalizationString.selects) + name,
            };
            title.AddChidren(btnTitle);
            var btnBck = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            title.AddChidren(btnBck);

            // This fires on mouse down rather than mouse up, so the page closes as soon as the
            // back icon is pressed.
            btnBck.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            var topRowLayout = new FrameLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(100),
            };
            //顶部行
            var btnTop = new Button
            {
                Text = Language.StringByID(R.MyInternationalizationString.selects) + name,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            topRowLayout.AddChidren(btnTop);
            // The list starts at title.Bottom (30 + 100 = 130 units) with a height of DesignHeight
            // - 130, so it reaches the bottom of the design canvas.
            var verticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130),
                BackgroundColor = 0xFF323232,
            };
            AddChidren(verticalScrolViewLayout);
            //垂直列表
            foreach (var common in superGateWay.Commons)
            {
                if (deviceTypelist.Count == 0 || deviceTypelist.Contains(common.Type))
                {
                    var rowLayout = new RowLayout
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor = 0xFF323232,
                    };
                    verticalScrolViewLayout.AddChidren(rowLayout);
                    var btnRow = new Button
                    {
                        Gravity = Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterVertical,
                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        Text = common.Name,
                    };
                    rowLayout.AddChidren(btnRow);
                    var btnNext = new Button
                    {
                        Width = Application.GetRealWidth(87),
                        Height = Application.GetRealHeight(100),
                        UnSelectedImagePath = "MusicIcon/Next.png",
                        SelectedImagePath = "MusicIcon/NextSelecte.png",
                        X = Application.GetRealWidth(550),

                    };
                    rowLayout.AddChidren(btnNext);
                    // foreach gives each iteration its own common variable, so each row's handler
                    // opens the device of that row rather than the last device in the list.
                    EventHandler<MouseEventArgs> btnMouseUpEventHandler = (sender, e) =>
                      {
                          var selectedDeviceState = new SelectedDeviceState();
                          MainPage.MainFrameLayout.AddChidren(selectedDeviceState);
                          selectedDeviceState.Show(common, superGateWay);
                      };

                    // The same handler is attached to the row and to both of its buttons, so a tap
                    // on the label, the arrow or the background of the row has the same effect.
                    rowLayout.MouseUpEventHandler += btnMouseUpEventHandler;
                    btnRow.MouseUpEventHandler += btnMouseUpEventHandler;
                    btnNext.MouseUpEventHandler += btnMouseUpEventHandler;
                }
            }

        }
    }
}
