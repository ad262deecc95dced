/*
 * Builds a full-screen page for one YIPanel with two menu rows: one opens PanelDeviceType and the
 * other opens YiPanelSceneList. At the same time it starts a background read of the panel's device
 * table. Show calls read first. read clears yipanel.DeviceTypeList, sends a ReadDeviceModul
 * request carrying two random bytes, and listens on Shared.Packet.ReceviceAllDadaAction for up to
 * three seconds. The first matching reply fills the list in place. The page is built without
 * waiting for the read, so DeviceTypeList can still be empty while the page is on screen or when
 * the device row is tapped.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared;
using static Shared.SimpleControl.MainPage;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class CurrentYiPanel : FrameLayout
    {


        /// <summary>
        /// name becomes the title text. yipanel is the object whose DeviceTypeList the read refills
        /// and whose yIPanelSceneList the scene row empties. read is called before any control is
        /// built, so the list is cleared right away, but it is filled later on another thread.
        /// </summary>
        public void Show(YIPanel yipanel,string name)
        {
            //读取YiPanel本机设备列表
            read(yipanel);

            // A plain strip 36 units tall in the top bar colour; the title bar sits directly below
            // it at Y 36.
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor= SkinStyle.Current.MusicTopFrameLayout,
            });
            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };

            AddChidren(topFrameLayout);

            Button btntitle = new Button()
            {
                Text = name,
                TextColor = SkinStyle.Current.MusicTextColor,
                TextSize = 17,

            };
            topFrameLayout.AddChidren(btntitle);

            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(btnBack);
            // Back only detaches this page from its parent. The read thread started by Show keeps
            // running until its own three-second window ends or a reply arrives.
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();

            };

            Button btnOpenSceneList = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical
            };
            topFrameLayout.AddChidren(btnOpenSceneList);

            // A fixed frame starting at the bottom of the title bar, 1010 units tall, holds the
            // scroll view that the menu rows are added to.
            var VerticalScrolViewLayout = new FrameLayout
            {
                Y = topFrameLayout.Bottom,

                Height = Application.GetRealHeight(1010),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };

            AddChidren(VerticalScrolViewLayout);

            Shared.VerticalScrolViewLayout vsc = new Shared.VerticalScrolViewLayout();
            VerticalScrolViewLayout.AddChidren(vsc);

            var MusicChoice = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor            };
            vsc.AddChidren(MusicChoice);


            var btnMusicSystem = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.device,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(20),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            MusicChoice.AddChidren(btnMusicSystem);

            var btnMusicSystemImage = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550)
            };
            MusicChoice.AddChidren(btnMusicSystemImage);




            // The row, its label and its arrow all share this handler, so a tap anywhere on the
            // row opens the page. The loading overlay starts here and is hidden on the main thread
            // just before PanelDeviceType is created, added to MainFrameLayout and shown for the
            // same yipanel.
            EventHandler<MouseEventArgs> MusicButtonClick = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));
                Task.Run(() =>
                    {
                        Application.RunOnMainThread(() => {
                            MainPage.Loading.Hide();
                            var dvt = new PanelDeviceType();
                            MainFrameLayout.AddChidren(dvt);
                            dvt.Show(yipanel);
                        });
                    });
              
                return;
            };
            MusicChoice.MouseUpEventHandler += MusicButtonClick;
            btnMusicSystemImage.MouseUpEventHandler += MusicButtonClick;
            btnMusicSystem.MouseUpEventHandler += MusicButtonClick;

            var DateChoice = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                LineColor = SkinStyle.Current.MusicRowLayoutLineColor
            };
            vsc.AddChidren(DateChoice);
            var btnscene = new Button
            {
                Height = Application.GetRealHeight(100),
                TextID = R.MyInternationalizationString.scene,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(20),
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            DateChoice.AddChidren(btnscene);

            var DateChoiceImage = new Button
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(550)
            };
            DateChoice.AddChidren(DateChoiceImage);


            // Works like the device row, except that it empties yipanel.yIPanelSceneList before
            // opening YiPanelSceneList, so that page starts with no scenes selected. The row's
            // localized label text is passed as the second argument.
            EventHandler<MouseEventArgs> btnClickEvent = (sender, e) =>
            {
                MainPage.Loading.Start(Language.StringByID(R.MyInternationalizationString.load));

                Task.Run(() =>
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            yipanel.yIPanelSceneList.Clear();
                            YiPanelSceneList cysl = new YiPanelSceneList();
                            MainFrameLayout.AddChidren(cysl);
                            cysl.Show(yipanel, btnscene.Text);
                        });
                    });
            };
            DateChoice.MouseUpEventHandler += btnClickEvent;
            DateChoiceImage.MouseUpEventHandler += btnClickEvent;
            btnscene.MouseUpEventHandler += btnClickEvent;
        }


        /// <summary>
        /// read returns at once. It clears DeviceTypeList on the caller's thread and does the
        /// request and the wait on a background thread, which does not keep the process alive.
        /// </summary>
        private void read(YIPanel yipanel)
        {
            yipanel.DeviceTypeList.Clear();
            new Thread(() =>
            {
                try
                {
                    // b1 and b2 are random bytes sent as the request payload. A reply is accepted
                    // only if its first two useful bytes echo them, which separates this request's
                    // answer from other ReadDeviceModulACK traffic from the same device.
                    var b1 = (byte)new Random().Next(0, 255);
                    var b2 = (byte)new Random().Next(0, 255);
                    // now marks the start of the three-second wait. Once a reply is parsed, the
                    // handler resets it to DateTime.MinValue, which makes the elapsed time huge
                    // and ends the wait loop at its next check, at most about 100 ms later.
                    var now = DateTime.Now;
                    var re = new Action<byte, byte, int, Shared.Command, byte, byte, byte[], System.Net.IPEndPoint>((subnetID, deviceID, deviceType, command, targetSubnetID, targetDeviceID, usefulBytes, remoteEndPoint) =>
                    {
                        // Replies shorter than 25 bytes are dropped before any other check,
                        // because the device entries start at index 25.
                        if (usefulBytes == null || usefulBytes.Length < 25)
                        {
                            return;
                        }
                        if (command == Shared.Command.ReadDeviceModulACK && subnetID == yipanel.SubnetID && deviceID == yipanel.DeviceID && b1 == usefulBytes[0] && b2 == usefulBytes[1])
                        {
                            // Only the first accepted reply fills the list; later matching replies
                            // return here once it has entries. A reply of exactly 25 bytes adds
                            // nothing, so a later reply can still fill the list.
                            if (0 < yipanel.DeviceTypeList.Count)
                            {
                                return;
                            }
                            // From index 25 on, each group of three bytes becomes one DeviceIfon:
                            // large class, subclass and channel number. Example: a 31-byte reply
                            // gives z = 0 and z = 3, so bytes 25–27 and 28–30 make two entries.
                            for (int z = 0; z < usefulBytes.Length - 25; z += 3)
                            {
                                DeviceIfon deviceifon = new DeviceIfon();
                                deviceifon.largeclass = usefulBytes[25 + z];
                                deviceifon.subclass = usefulBytes[25 + z + 1];
                                deviceifon.channelnumber = usefulBytes[25 + z + 2];
                                yipanel.DeviceTypeList.Add(deviceifon);
                            }
                            now = DateTime.MinValue;
                        }
                    });
                    // The handler is attached before the request goes out so that an early reply
                    // is not missed, and it is detached once the wait ends.
                    Shared.Packet.ReceviceAllDadaAction += re;
                    // SubnetID and DeviceID are turned into text and parsed as bytes. A value
                    // outside 0–255 throws, the empty catch below swallows it, no request is sent,
                    // and the list stays as cleared.
                    Shared.Control.ControlBytesSend(Shared.Command.ReadDeviceModul, byte.Parse(yipanel.SubnetID + ""), byte.Parse(yipanel.DeviceID + ""), new byte[] { b1, b2 }, Shared.SendCount.Three);
                    // Polls every 100 ms instead of blocking on the reply. With no matching reply,
                    // the thread ends after about three seconds and the list is left empty.
                    while ((DateTime.Now - now).TotalMilliseconds < 3000)
                    {
                        Thread.Sleep(100);
                    }
                    Shared.Packet.ReceviceAllDadaAction -= re;

                }
                catch
                {

                }
            })
            { IsBackground = true }.Start();
        }
    }
}
