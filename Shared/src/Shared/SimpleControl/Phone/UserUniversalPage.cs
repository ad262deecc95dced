/*
 * Shows one room's universal devices, each with switch buttons that send a SetCommonSwitch command
 * to the device's subnet and device ID. The header's back button steps the parent PageLayout back
 * one page. Below it, a scrollable area holds the room's background image, which can be replaced
 * with a long press and is saved with the room, followed by one row per UniversalDevice. The
 * device's ActionType decides the button labels and values: 0 shows an ON button that sends 255, 1
 * shows an OFF button that sends 0, and 2 shows both. Pressing a button highlights its border and
 * its row; releasing it clears the highlight.
 */
using System;
using Newtonsoft.Json;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserUniversalPage : FrameLayout
    {
        /// <summary>
        /// Static reference to the latest instance: the constructor sets it and the back button
        /// clears it.
        /// </summary>
        private static UserUniversalPage curView;
        private VerticalScrolViewLayout lightListView;
        private Room room;

        /// <summary>
        /// Stores the room that ShowUniversalRoom reads for its title, background and device list.
        /// </summary>
        public UserUniversalPage(Room Room)
        {
            curView = this;
            this.room = Room;
            this.BackgroundColor = SkinStyle.Current.ViewColor;
        }

        public void ShowUniversalRoom()
        {
            var up = new FrameLayout
            {
                Y = Application.GetRealHeight(0 + 36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            this.AddChidren(up);

            var tvTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19,
            };
            up.AddChidren(tvTitle);

            var logoBtn = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            up.AddChidren(logoBtn);

            var back = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            up.AddChidren(back);
            back.MouseUpEventHandler += (sender, e) =>
            {
                // This assumes the parent is a PageLayout; any other parent makes the cast yield
                // null.
                var pageLayout = (this.Parent) as PageLayout;
                pageLayout.PageIndex--;
                curView = null;
            };
            // The scroll area runs from the bottom of the header to the bottom of the screen.
            VerticalScrolViewLayout rollingView = new VerticalScrolViewLayout
            {
                Height = Application.GetRealHeight(Application.DesignHeight) - up.Bottom,
                Y = up.Bottom
            };
            this.AddChidren(rollingView);
            var roomBackGround = new FrameLayout
            {
                Height = Application.GetRealHeight(360),
            };
            rollingView.AddChidren(roomBackGround);
            roomBackGround.BackgroundImagePath = room.BackGroundImage;
            // A long press opens the picture picker. A null result leaves the background
            // unchanged; otherwise the image is applied and the room is saved under the key
            // "Room_" plus the room name.
            roomBackGround.MouseLongEventHandler += (sender, e) =>
            {
                Camera.SelectPicture(delegate (string obj)
                {
                    if (null != obj)
                    {
                        room.BackGroundImage = obj;
                        roomBackGround.BackgroundImagePath = obj;
                        room.Save(typeof(Room).Name + "_" + room.Name);
                    }
                }, room.Name, false);
            };
            // The device list sits below the 360-tall background and is given the same height as
            // the scroll area that contains it.
            lightListView = new VerticalScrolViewLayout
            {
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = roomBackGround.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight) - up.Bottom
            };
            lightListView.Y = roomBackGround.Bottom;
            rollingView.AddChidren(lightListView);
            // Devices are filtered by their Type value and then cast to UniversalDevice to read
            // their switch settings.
            var upList = room.DeviceList.FindAll(obj => obj.Type == DeviceType.UniversalDevice);
            foreach (var device in upList)
            {
                var udDevice = device as UniversalDevice;
                // The row border stays transparent at rest and takes the selected color while one
                // of its buttons is held down.
                var lightView = new FrameLayout
                {
                    Height = Application.GetRealHeight(130),
                    Radius = 1,
                    BorderColor = SkinStyle.Current.Transparent,
                    BorderWidth = (uint)Application.GetMinRealAverage(5),
                };
                // The row carries the device's CommonLoopID under the "UpdataKey" tag.
                lightView.AddTag("UpdataKey", udDevice.CommonLoopID);
                lightListView.AddChidren(lightView);
                var topButton = new Button
                {
                    Y = Application.GetRealHeight(127),
                    Height = Application.GetRealHeight(3),
                    BackgroundColor = SkinStyle.Current.MainColor,
                    SelectedBackgroundColor = SkinStyle.Current.MainColor
                };
                lightView.AddChidren(topButton);
                var textView = new Button
                {
                    X = Application.GetRealWidth(20),
                    TextAlignment = TextAlignment.Left,
                    Text = udDevice.Name,
                    Enable = false,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1,
                };
                lightView.AddChidren(textView);
                // Main button on the right. Its label and the value it sends depend on ActionType.
                var tempSiwtch = new Button
                {
                    Width = Application.GetRealWidth(110),
                    Height = Application.GetRealHeight(70),
                    X = Application.GetRealWidth(510),
                    Gravity = Gravity.Middle,
                    Radius = 2,
                    BorderColor = SkinStyle.Current.BorderColor,
                    TextColor = SkinStyle.Current.TextColor1,
                    SelectedTextColor = SkinStyle.Current.TextColor1,
                    BorderWidth = 2
                };
                lightView.AddChidren(tempSiwtch);
                // Type 0 labels the main button with ON_Text and type 1 with OFF_Text. Any other
                // value gets no label but still has the press handlers.
                if (udDevice.ActionType == 0)
                {
                    tempSiwtch.Text = udDevice.ON_Text;
                }
                else if (udDevice.ActionType == 1)
                {
                    tempSiwtch.Text = udDevice.OFF_Text;
                }
                else if (udDevice.ActionType == 2)
                {
                    // Type 2 makes the main button OFF and adds a separate ON button to its left,
                    // at design X 370.
                    tempSiwtch.Text = udDevice.OFF_Text;
                    var tempON = new Button
                    {
                        Width = Application.GetRealWidth(110),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(370),
                        Gravity = Gravity.Middle,
                        Radius = 2,
                        BorderColor = SkinStyle.Current.BorderColor,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                        BorderWidth = 2,
                        Text = udDevice.ON_Text
                    };
                    lightView.AddChidren(tempON);
                    tempON.MouseUpEventHandler += (sender3, e3) =>
                    {
                        // A command is sent only for UniversalType 57372; for any other type the
                        // release just clears the highlight.
                        if (udDevice.UniversalType == 57372)
                        {
                            // The payload is the device's first SendBytes byte followed by 255.
                            // This throws if SendBytes is empty.
                            Control.ControlBytesSend(Command.SetCommonSwitch,
                                udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 255 }, SendCount.Zero);
                        }
                        tempON.BorderColor = SkinStyle.Current.Transparent;
                        lightView.BorderColor = SkinStyle.Current.Transparent;
                    };
                    tempON.MouseDownEventHandler += (sender3, e3) =>
                    {
                        tempON.BorderColor = SkinStyle.Current.SelectedColor;
                        lightView.BorderColor = SkinStyle.Current.SelectedColor;
                    };
                }

                // On release the value depends on ActionType: 0 sends 255, 1 and 2 send 0, and any
                // other value sends nothing.
                tempSiwtch.MouseUpEventHandler += (sender3, e3) =>
                {
                    if (udDevice.UniversalType == 57372)
                    {
                        if (udDevice.ActionType == 0)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch,
                                udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 255 }, SendCount.Zero);
                        }
                        else if (udDevice.ActionType == 1)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch,
                                udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0 }, SendCount.Zero);
                        }
                        else if (udDevice.ActionType == 2)
                        {
                            Control.ControlBytesSend(Command.SetCommonSwitch,
                                udDevice.SubnetID, udDevice.DeviceID, new byte[] { udDevice.SendBytes[0], 0 }, SendCount.Zero);
                        }
                    }
                    // The borders are reset after any release, whether or not a command was sent.
                    tempSiwtch.BorderColor = SkinStyle.Current.Transparent;
                    lightView.BorderColor = SkinStyle.Current.Transparent;
                };
                // The highlight is set on press, and the matching release handler clears it.
                tempSiwtch.MouseDownEventHandler += (sender3, e3) =>
                {
                    tempSiwtch.BorderColor = SkinStyle.Current.SelectedColor;
                    lightView.BorderColor = SkinStyle.Current.SelectedColor;
                };
            }
        }
    }
}
