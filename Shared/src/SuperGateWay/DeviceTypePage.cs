/*
 * Builds a full-screen page listing the gateway's devices, optionally limited to certain types,
 * where tapping a row opens DeviceStatePage for that device. Show is called once after
 * construction and builds everything: the spacer, a title bar whose back button removes the page,
 * and a scrolling list with one row for each matching entry of gateWay.Commons. The state page is
 * added to MainPage.MainFrameLayout and receives both the chosen device and the same gateway.
 */
using Shared;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class DeviceTypePage : FrameLayout
    {
        public DeviceTypePage()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// When deviceTypelist is empty, all devices are listed. Otherwise only entries whose Type
        /// is in the list get a row. name follows the localized "selects" prefix in the title.
        /// </summary>
        public void Show(List<DeviceType> deviceTypelist,string name, GateWay gateWay)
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
                Text= Language.StringByID(R.MyInternationalizationString.selects)+name,
                TextSize = 17,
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
            // The back button reacts on mouse down and simply detaches this page. The page does
            // not keep the list or any other state once it is removed.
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
                Text=Language.StringByID(R.MyInternationalizationString.selects)+name,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40)
            };
            topRowLayout.AddChidren(btnTop);
            // The list is placed at title.Bottom (130 units), and its height of DesignHeight - 130
            // stretches it to the bottom edge of the design canvas.
            var verticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Y = title.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130),
                BackgroundColor=0xFF323232,
            };
            AddChidren(verticalScrolViewLayout);
            //垂直列表
          foreach(var common in gateWay.Commons)
            {
                if (deviceTypelist.Count==0||deviceTypelist.Contains(common.Type))
                {
                    var rowLayout = new RowLayout
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor= 0xFF323232,
                    };
                    verticalScrolViewLayout.AddChidren(rowLayout);
                    var btnRow = new Button
                    {
                        Gravity= Gravity.CenterVertical,
                        TextAlignment = TextAlignment.CenterVertical,
                        X=Application.GetRealWidth(40),
                        Width= Application.GetRealWidth(300),
                        Text = common.Name,
                    };
                    rowLayout.AddChidren(btnRow);
                    var btnNext = new Button
                    {
                        Width = Application.GetRealWidth(87),
                        Height = Application.GetRealHeight(100),
                        UnSelectedImagePath = "MusicIcon/Next.png",
                        SelectedImagePath = "MusicIcon/NextSelecte.png",
                        X=Application.GetRealWidth(550),
                        
                    };
                    rowLayout.AddChidren(btnNext);
                    // Each loop pass has its own common variable, so this closure opens the state
                    // page for the device shown in this row, together with the shared gateway.
                    EventHandler<MouseEventArgs> btnMouseUpEventHandler = (sender, e) =>
                      {
                          var deviceStatePage=new DeviceStatePage();
                          MainPage.MainFrameLayout.AddChidren(deviceStatePage);
                          deviceStatePage.Show(common,gateWay);
                          
                      };

                    // The handler is attached to the row and to both of its buttons, so tapping
                    // the name, the arrow or the blank part of the row has the same effect.
                    rowLayout.MouseUpEventHandler += btnMouseUpEventHandler;
                    btnRow.MouseUpEventHandler += btnMouseUpEventHandler;
                    btnNext.MouseUpEventHandler += btnMouseUpEventHandler;
               }
            }
        }
    }
}
