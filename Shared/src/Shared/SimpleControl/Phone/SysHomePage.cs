/*
 * Builds the system home page: a top bar with back navigation, a scrolling list of saved gateway
 * and module records, and a bottom button that searches the local network for gateways. The list
 * is rebuilt from "Equipment_" files by ShowGateWayView; rows whose kind has a detail page open it
 * by pushing a new page onto SystemHomePage.sysMiddleGatewayPageView. The search runs on a
 * background task and uses CommonPage flags and GateWayList as shared state. It sends repeated
 * ReadGateway requests until the found list stops growing, saves the results under certain
 * conditions, and then redraws the list on the main thread.
 */
namespace Shared.SimpleControl.Phone
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Shared.IO;
    using Shared.Net;
    using Shared.SimpleControl.R;

    /// <summary>系统首页</summary>
    public class SysHomePage : FrameLayout
    {
        /// <summary>初始化</summary>
        public void Init()
        {
            // The order matters here: sysMiddleInit sizes its scroll view from this.Height, so the
            // page's height must already be set when Init is called.
            this.BackgroundColor = SkinStyle.Current.MainColor;
            this.InitTop();
            this.sysMiddleInit();
        }

        /// <summary>头部</summary>
        private void InitTop()
        {
            // The top bar is 126 design units tall once scaled; sysMiddleInit places its divider
            // and scroll view at the same 126 offset, so the two values must change together.
            FrameLayout topView = new()
            {
                Height = Application.GetRealHeight(126)
            };
            this.AddChidren(topView);

            Button Back = new()
            {
                Y = Application.GetRealHeight(35),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            topView.AddChidren(Back);
            // Going back only lowers the parent's page index. This assumes the page was added
            // directly to a PageLayout; with any other parent the cast yields null and the handler
            // throws.
            Back.MouseUpEventHandler += (sender, e) =>
            {
                PageLayout father = this.Parent as PageLayout;
                father.PageIndex -= 1;
            };

            // The title is centred across the page width and uses a localized string ID instead of
            // fixed text.
            Button chaozhou_text = new()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                TextID = MyInternationalizationString.GateWay,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Shared.Gravity.CenterHorizontal,
                TextAlignment = Shared.TextAlignment.Center,
                Y = Application.GetRealHeight(30),
                TextSize = 20
            };
            topView.AddChidren(chaozhou_text);

            // The logo sits on the right of the bar at X 486 (scaled) and takes its image from
            // MainPage.LogoString.
            Button logo_img = new()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Y = Application.GetRealHeight(36),
                UnSelectedImagePath = MainPage.LogoString
            };
            topView.AddChidren(logo_img);
        }

        /// <summary>初始化网关</summary>
        public void sysMiddleInit()
        {
            // A one-pixel line in the view colour directly under the 126-unit top bar. The scroll
            // view starts 1 below it, so the two do not overlap.
            Button middleShadow = new()
            {
                Y = Application.GetRealHeight(126),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Height = 1
            };
            this.AddChidren(middleShadow);
            // The height leaves room for the top bar, the 90-unit bottom button and the 1-pixel
            // line. With a scale of 1 and a page height of 1920, Y is 127 and Height is 1920 - 216
            // - 1 = 1703, so the bottom is 1830 and the 90-unit button ends exactly at 1920.
            VerticalScrolViewLayout VerticalScrolViewMiddle = new()
            {
                Y = Application.GetRealHeight(126) + 1,
                Height = this.Height - Application.GetRealHeight(126 + 90) - 1,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(VerticalScrolViewMiddle);

            // The first fill comes from files already saved on the phone; the search handler below
            // calls the same method again after it finishes.
            this.ShowGateWayView(VerticalScrolViewMiddle);

            // Placed at the scroll view's Bottom, so it moves if the scroll height formula above
            // changes.
            Button bottomButton = new()
            {
                Y = VerticalScrolViewMiddle.Bottom,
                Height = Application.GetRealHeight(90),
                TextID = MyInternationalizationString.AddSystemEquipment,
                TextAlignment = Shared.TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            this.AddChidren(bottomButton);
            // The search blocks on Thread.Sleep between rounds, so it runs in Task.Run; every UI
            // change inside it is posted back with Application.RunOnMainThread.
            bottomButton.MouseUpEventHandler += (s, e) =>
            {
                MainPage.Loading.Start();

                Task.Run(() =>
                {
                    // Set only on the two save paths; the finally block reads it to decide whether
                    // to run the link check after hiding the loading indicator.
                    bool saved = false;
                    try
                    {
                        // These CommonPage flags are set before the first request goes out and
                        // cleared after the loop. GateWayList is cleared here, so every round's
                        // count starts from this search alone.
                        CommonPage.LocalPhoneFindDevice = true;
                        // Random.Next(255) returns 0 to 254. The two bytes become the first two
                        // bytes of every request payload in this search.
                        CommonPage.RandomHigh = (byte)new Random().Next(255);  //记录是哪部手机发出的。防止干扰
                        CommonPage.RandomLow = (byte)new Random().Next(255);
                        CommonPage.GateWayList.Clear();
                        CommonPage.FindGateway = true;

                        // Counts down from 2, so at least two rounds run. When a round finds
                        // something new, i is set to 3 and the loop's i-- brings it back to 2, so
                        // two more rounds follow. The search stops only after two rounds in a row
                        // in which the list did not grow.
                        for (int i = 2; i > 0; i--)   //用于检测是否有多个网关在局域网中
                        {
                            // The payload is rebuilt in each round so it always lists the gateways
                            // found so far.
                            MemoryStream memoryStream = new();
                            memoryStream.WriteByte(CommonPage.RandomHigh); //高位随机
                            memoryStream.WriteByte(CommonPage.RandomLow);   //低位随机

                            List<Common> commonList = CommonPage.GateWayList;
                            // Snapshot taken before this round's sends; it is compared with the
                            // list size after the 800 ms wait.
                            int GateWayCount = commonList.Count;
                            // Each pair is wrapped in ";" delimiters so the Contains check matches
                            // whole pairs only. With found pairs (1,100), (1,100), (1,10),
                            // MacString becomes ";1:100;1:10;". ";1:10;" is not a substring of
                            // ";1:100;", so both distinct pairs are written. The payload is then 2
                            // random bytes plus 1,100,1,10, which is 6 bytes.
                            string MacString = ";";
                            for (int j = 0; j < commonList.Count; j++)
                            {
                                Common c = commonList[j];
                                if (!MacString.Contains(";" + c.SubnetID + ":" + c.DeviceID + ";"))
                                {
                                    MacString = MacString + c.SubnetID + ":" + c.DeviceID + ";";
                                    memoryStream.WriteByte(c.SubnetID);
                                    memoryStream.WriteByte(c.DeviceID);
                                }
                            }

                            Utlis.WriteLine("搜索网关，搜索地址是:" + CommonPage.EndPoint + "    " + CommonPage.GateWayList.Count);
                            Control control = new();

                            // A ReadGateway request addressed to subnet and device 0xff, sent to
                            // CommonPage.EndPoint with the same payload that goes to the broadcast
                            // address below.
                            control.Send(new Target
                            {
                                IPEndPoint = CommonPage.EndPoint,
                                Command = Command.ReadGateway,
                                SubnetID = 0xff,
                                DeviceID = 0xff,
                                AddData = memoryStream.ToArray()
                            }, SendCount.Zero, false, true, true, false);

                            // Also sent to the Wi-Fi broadcast address on port 6000, so gateways
                            // not reached through EndPoint can still answer.
                            control.Send(new Target
                            {
                                IPEndPoint = new IPEndPoint(new NetWiFi().BroadcastIpAddress, 6000),
                                Command = Command.ReadGateway,
                                SubnetID = 0xff,
                                DeviceID = 0xff,
                                AddData = memoryStream.ToArray()
                            }, SendCount.Zero, false, true, true, false);

                            // Gives replies time to arrive. This handler does not add to
                            // GateWayList itself; the count check below only sees what other code
                            // added during this wait.
                            System.Threading.Thread.Sleep(800);

                            // Any change in size, not only growth, restarts the two-round
                            // countdown.
                            if (GateWayCount != CommonPage.GateWayList.Count)
                            {
                                i = 3;//发现了新网关，再继续找
                            }
                        }
                        // Turned off once the loop ends, before the results are checked.
                        CommonPage.FindGateway = false;
                        if (CommonPage.GateWayList.Count > 0)
                        {
                            bool isCurrentDeviceExist = false;
                            // Dots are removed from each found MAC before the comparison, so a
                            // found MAC written as 12.34.56 matches a stored GatewayMAC of 123456.
                            if (CommonPage.GateWayList.Find(obj => UserConfig.Instance.GatewayMAC == obj.MAC.Replace(".", "")) != null)
                            {
                                isCurrentDeviceExist = true;
                            }
                            if (isCurrentDeviceExist)
                            {
                                // Once one found gateway matches the configured MAC, every gateway
                                // found in this search is saved, not only the matching one.
                                foreach (Common common in CommonPage.GateWayList)
                                {
                                    FileUtils.SaveEquipmentMessage(common, "");
                                }
                                saved = true;
                            }
                            else if (MainPage.LoginUser.AccountString == "test.account@mail.example")
                            {
                                // For this one fixed account string, all found gateways are saved
                                // even when none matches the configured MAC.
                                foreach (Common common in CommonPage.GateWayList)
                                {
                                    //兼容方便测试用
                                    FileUtils.SaveEquipmentMessage(common, "");
                                }
                                saved = true;
                            }
                            else
                            {
                                //不是已经添加的产品
                                //这里不添加到列表里面
                                Application.RunOnMainThread(() =>
                                {
                                    // Nothing is saved on this path, so saved stays false and the
                                    // link check in finally is skipped. The list is still redrawn
                                    // from the files already on the phone.
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                        Language.StringByID(MyInternationalizationString.TipHasNotInListMAC),
                                        Language.StringByID(MyInternationalizationString.confirm)
                                        ).Show();
                                });

                            }
                        }

                        // Cleared only when the search finishes without throwing. The redraw is
                        // posted to the main thread because it replaces UI children.
                        CommonPage.LocalPhoneFindDevice = false;
                        Application.RunOnMainThread(() =>
                        {
                            this.ShowGateWayView(VerticalScrolViewMiddle);
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any failure is only logged; the finally block below still hides the
                        // loading indicator.
                        Utlis.WriteLine(ex.ToString());
                    }
                    finally
                    {
                        // Runs after success or failure. The loading indicator is hidden first;
                        // the remote link check starts only when gateways were saved, and it shows
                        // its own loading indicator.
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                            // As "Add gateway" does after its save: the link check, with its own loading indicator.
                            if (saved)
                                EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                        });
                    }
                });
            };
        }

        /// <summary>显示中间页面</summary>
        public void ShowGateWayView(VerticalScrolViewLayout VerticalScrolViewMiddle)
        {
            // Clears the previous rows first, so calling this method again after a search does not
            // duplicate the list.
            VerticalScrolViewMiddle.RemoveAll();
            // Each flag makes sure a section header is added only once per rebuild. A header is
            // inserted just before the first row of its kind, so rows appear in file order, and a
            // row of one kind can end up under another kind's header.
            bool needWircelessLine = true;
            bool needMusicModel = true;
            bool needOnePortBus = true;
            bool needNetListSmatHomeGateway = true;     //智能家具的RCU
            bool needRCUGateway = true;
            try
            {
                // Only file names with exactly four "_" parts that start with "Equipment" are
                // kept. Part 1 is compared with DeviceType names to choose a branch, and the
                // delete handler compares part 2 with a subnet ID.
                List<string> equipmentList = FileUtils.ReadFiles(true).FindAll(obj => obj.Split('_').Length == 4 && obj.Split('_')[0] == "Equipment");
                // The loading-hide post at the end of this loop body runs once for each file that
                // gets there, including files whose parse threw. A continue for a null or unlinked
                // record skips it for that file, and when no file matches, no hide is posted.
                foreach (string str in equipmentList)
                {
                    string[] s = str.Split('_');
                    if (s.Length == 4 && s[0] == "Equipment")
                    {
                        try
                        {
                        // The file is read as UTF-8 JSON and first parsed as the base Common type
                        // to read obj1. Branches that need a specific type parse the same string
                        // again.
                        string jsonString = Encoding.UTF8.GetString(FileUtils.ReadFile(str));
                        Common common = Newtonsoft.Json.JsonConvert.DeserializeObject<Common>(jsonString);  //取公有数据

                        // An empty or "null" JSON body gives null here, and the file is skipped
                        // with no row.
                        if (common == null)
                        {
                            continue;
                        }
                        // Records marked with obj1 == 1 and of a wireless or single-port bus kind
                        // are listed under their own header. They get no click handler, so their
                        // rows do not open a detail page.
                        if (common.obj1 == 1    //智能家具
                            && (s[1].ToString() == DeviceType.OnePortWirelessFR.ToString() || s[1].ToString() == DeviceType.SuperWireless.ToString() || s[1].ToString() == DeviceType.OnePortBus.ToString()))
                        {
                            // The header for this group uses the TitileView colour, while the
                            // other headers use MainColor.
                            if (needNetListSmatHomeGateway)
                            {
                                FrameLayout ButtonView = new()
                                {
                                    Height = Application.GetRealHeight(110),
                                    Width = LayoutParams.MatchParent,
                                    BackgroundColor = SkinStyle.Current.TitileView
                                };
                                VerticalScrolViewMiddle.AddChidren(ButtonView);
                                needNetListSmatHomeGateway = false;

                                Button img = new()
                                {
                                    X = Application.GetRealWidth(15),
                                    Height = Application.GetRealHeight(66),
                                    Width = Application.GetRealWidth(66),
                                    UnSelectedImagePath = "Item/Wireless.png",
                                    SelectedImagePath = "Item/WirelessSelected.png",
                                    Gravity = Shared.Gravity.Left         //放在左边
                                };
                                ButtonView.AddChidren(img);

                                Button text = new()
                                {
                                    X = img.Right,
                                    Height = Application.GetRealHeight(41),
                                    Width = Application.GetRealWidth(400),
                                    TextID = MyInternationalizationString.OfflineDevice,
                                    Gravity = Shared.Gravity.Left,       //放在左边
                                    TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                                    TextColor = SkinStyle.Current.TextColor1
                                };
                                ButtonView.AddChidren(text);
                            }
                            RowLayout rowView = new()
                            {
                                Height = Application.GetRealHeight(110),
                                BackgroundColor = SkinStyle.Current.ViewColor
                            };
                            VerticalScrolViewMiddle.AddChidren(rowView);
                            // Passing null means nothing is attached to the row's mouse-up events.
                            this.AddWirelessGateway(common, null, rowView);
                        }
                        else
                        {
                            // Both wireless kinds are parsed as OnePortWirelessFR and share one
                            // header and one detail page type.
                            if (s[1].ToString() == DeviceType.OnePortWirelessFR.ToString() || s[1].ToString() == DeviceType.SuperWireless.ToString())
                            {
                                // The second parse uses the specific type so the detail page gets
                                // its extra fields.
                                OnePortWirelessFR obj = Newtonsoft.Json.JsonConvert.DeserializeObject<OnePortWirelessFR>(jsonString);  //取公有数据

                                if (obj == null)
                                {
                                    continue;
                                }
                                if (needWircelessLine)
                                {
                                    FrameLayout ButtonView = new()
                                    {
                                        Height = Application.GetRealHeight(110),
                                        Width = LayoutParams.MatchParent,
                                        BackgroundColor = SkinStyle.Current.MainColor
                                    };
                                    VerticalScrolViewMiddle.AddChidren(ButtonView);
                                    needWircelessLine = false;

                                    Button img = new()
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/Wireless.png",
                                        SelectedImagePath = "Item/WirelessSelected.png",
                                        Gravity = Shared.Gravity.Left         //放在左边
                                    };
                                    ButtonView.AddChidren(img);

                                    Button text = new()
                                    {
                                        X = img.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.WirelessGateWay,
                                        Gravity = Shared.Gravity.Left,       //放在左边
                                        TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                                        TextColor = SkinStyle.Current.TextColor1
                                    };
                                    ButtonView.AddChidren(text);
                                }
                                RowLayout rowView = new()
                                {
                                    Height = Application.GetRealHeight(110),
                                    BackgroundColor = SkinStyle.Current.ViewColor
                                };
                                VerticalScrolViewMiddle.AddChidren(rowView);
                                // Tapping the row, its name or its arrow creates a new detail page
                                // each time. The page is added to the shared pager, filled, and
                                // then shown.
                                this.AddWirelessGateway(obj, (sender, e) =>
                                {
                                    SystemWirelessGateway sysWirelessGateway = new();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(sysWirelessGateway);
                                    sysWirelessGateway.ShowWirelessGateway(obj);
                                    // The index is set after AddChidren, so ChildrenCount - 1
                                    // points at the page just added.
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, rowView);
                            }
                            else if (s[1].ToString() == DeviceType.OnePortBus.ToString())
                            {
                                // Single-port bus records use the same pattern: parse the specific
                                // type, add a header once, then add a row that opens a
                                // SystemOnePortBus page.
                                OnePortBus obj = Newtonsoft.Json.JsonConvert.DeserializeObject<OnePortBus>(jsonString);  //取公有数据

                                if (obj == null)
                                {
                                    continue;
                                }
                                if (needOnePortBus)
                                {
                                    FrameLayout ButtonView = new()     //有线的分栏
                                    {
                                        Height = Application.GetRealHeight(110),
                                        BackgroundColor = SkinStyle.Current.MainColor
                                    };
                                    VerticalScrolViewMiddle.AddChidren(ButtonView);
                                    needOnePortBus = false;

                                    Button img = new()
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/OnePort.png",
                                        SelectedImagePath = "Item/OnePortSelected.png",
                                        Gravity = Shared.Gravity.Left         //放在左边
                                    };
                                    ButtonView.AddChidren(img);

                                    Button text = new()
                                    {
                                        X = img.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.CableGateWay,
                                        Gravity = Shared.Gravity.Left,       //放在左边
                                        TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                                        TextColor = SkinStyle.Current.TextColor1
                                    };
                                    ButtonView.AddChidren(text);
                                }
                                RowLayout rowView = new()
                                {
                                    Height = Application.GetRealHeight(110),
                                    BackgroundColor = SkinStyle.Current.ViewColor
                                };
                                VerticalScrolViewMiddle.AddChidren(rowView);
                                this.AddWirelessGateway(obj, (sender, e) =>
                                {
                                    SystemOnePortBus sysOnePortBus = new();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(sysOnePortBus);
                                    sysOnePortBus.ShowOnePortBus(obj);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, rowView);
                            }
                            else if (s[1].ToString() == DeviceType.RCU.ToString())
                            {
                                // RCU records are parsed as RCU. The header text is the fixed
                                // string "RCU" instead of a localized ID.
                                RCU RCU_Devcie = Newtonsoft.Json.JsonConvert.DeserializeObject<RCU>(jsonString);  //取公有数据

                                if (RCU_Devcie == null)
                                {
                                    continue;
                                }
                                // RCUs with LinkNetworkLine false are not listed. Because this
                                // check comes before the header, an RCU that is not listed does
                                // not use up the one-time header either.
                                if (RCU_Devcie.LinkNetworkLine == false)
                                {
                                    continue;
                                }
                                if (needRCUGateway)
                                {
                                    FrameLayout ButtonView = new()
                                    {
                                        Height = Application.GetRealHeight(110),
                                        BackgroundColor = SkinStyle.Current.MainColor
                                    };
                                    VerticalScrolViewMiddle.AddChidren(ButtonView);
                                    needRCUGateway = false;

                                    Button img = new()
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/OnePort.png",
                                        SelectedImagePath = "Item/OnePortSelected.png",
                                        Gravity = Shared.Gravity.Left         //放在左边
                                    };
                                    ButtonView.AddChidren(img);

                                    Button text = new()
                                    {
                                        X = img.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        Text = "RCU",
                                        Gravity = Shared.Gravity.Left,       //放在左边
                                        TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                                        TextColor = SkinStyle.Current.TextColor1
                                    };
                                    ButtonView.AddChidren(text);
                                }
                                RowLayout rowView = new()
                                {
                                    Height = Application.GetRealHeight(110),
                                    BackgroundColor = SkinStyle.Current.ViewColor
                                };
                                VerticalScrolViewMiddle.AddChidren(rowView);
                                this.AddWirelessGateway(RCU_Devcie, (sender, e) =>
                                {
                                    SystemRCU sysRCU = new();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(sysRCU);
                                    sysRCU.ShowRCU(RCU_Devcie);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, rowView);
                            }
                            else if (s[1].ToString() == DeviceType.MusicModel.ToString() || s[1].ToString() == DeviceType.MusicA31.ToString())//暂时显示外接音乐的
                            {
                                // Both music kinds are parsed as MusicModel and open a
                                // SystemMusicModel page.
                                MusicModel MusicModel_Devcie = Newtonsoft.Json.JsonConvert.DeserializeObject<MusicModel>(jsonString);  //取公有数据
                                if (MusicModel_Devcie == null)
                                {
                                    continue;
                                }
                                if (needMusicModel)
                                {
                                    FrameLayout ButtonView = new()
                                    {
                                        Height = Application.GetRealHeight(110),
                                        Width = LayoutParams.MatchParent,
                                        BackgroundColor = SkinStyle.Current.MainColor
                                    };
                                    VerticalScrolViewMiddle.AddChidren(ButtonView);
                                    needMusicModel = false;

                                    Button img = new()
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/Music.png",
                                        SelectedImagePath = "Item/Music.png",
                                        Gravity = Shared.Gravity.Left         //放在左边
                                    };
                                    ButtonView.AddChidren(img);

                                    Button text = new()
                                    {
                                        X = img.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.MusicModel,
                                        Gravity = Shared.Gravity.Left,       //放在左边
                                        TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                                        TextColor = SkinStyle.Current.TextColor1
                                    };
                                    ButtonView.AddChidren(text);
                                }
                                RowLayout rowView = new()
                                {
                                    Height = Application.GetRealHeight(110),
                                    Width = LayoutParams.MatchParent,
                                    BackgroundColor = SkinStyle.Current.ViewColor
                                };
                                VerticalScrolViewMiddle.AddChidren(rowView);
                                this.AddWirelessGateway(MusicModel_Devcie, (sender, e) =>
                                {
                                    SystemMusicModel sysMusicModel = new();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(sysMusicModel);
                                    sysMusicModel.ShowMusicModel(MusicModel_Devcie);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, rowView);
                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            // A bad file is logged and skipped, so one unreadable record does not
                            // stop the rest of the list from being built.
                            Utlis.WriteLine(ex.ToString());
                        }

                    }
                    // This hides the loading indicator after a normal rebuild. If reading the file
                    // list throws, it is only logged and this line is not reached.
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }

            }
            catch (Exception ex)
            {
                // Reached when reading the file list itself fails. The rows added so far stay, and
                // no loading hide is posted from this path.
                Utlis.WriteLine(ex.ToString());
            }
        }

        /// <summary>显示网关信息</summary>
        private void AddWirelessGateway(Common common, EventHandler<MouseEventArgs> eHandler, RowLayout rowView)
        {

            // Copied into locals before the closures, so the delete handler uses the subnet and
            // name as they were when the row was built.
            int gateWaySubnetID = common.SubnetID;
            string Name = common.Name;

            Button delView2 = new()
            {
                TextID = MyInternationalizationString.Del,
                BackgroundColor = SkinStyle.Current.DelColor
            };
            // Deletion asks for confirmation first. The result handler is attached after Show, and
            // only a true result (confirm) deletes anything.
            delView2.MouseUpEventHandler += (sender, e) =>
            {
                Alert a = new(Language.StringByID(MyInternationalizationString.Tip),
                    Language.StringByID(MyInternationalizationString.TipDeleteEquipmentMessage),
                    Language.StringByID(MyInternationalizationString.Cancel),
                    Language.StringByID(MyInternationalizationString.Confrim)
                    );
                a.Show();
                a.ResultEventHandler += (Alert sender1, bool e1) =>
                {
                    if (e1)     //点确定后处理
                    {
                        List<string> list = FileUtils.ReadFiles(true);
                        // Deletes every Equipment file whose third part equals this subnet ID,
                        // whatever its type. For subnet 3, both "Equipment_RCU_3_1" and
                        // "Equipment_MusicModel_3_9" would go.
                        List<string> item = list.FindAll(w => w.Split('_')[0] == "Equipment" && w.Split('_')[2] == gateWaySubnetID.ToString());
                        for (int d = 0; d < item.Count; d++)
                        {
                            FileUtils.DeleteFile(item[d]);//删除不要的文件
                        }
                        // Only this row leaves the screen; other rows for the deleted files and
                        // the section headers stay until the list is rebuilt.
                        rowView.RemoveFromParent();
                    }
                };
            };
            // The delete button goes into the row's right-side view instead of its normal
            // children.
            rowView.AddRightView(delView2);

            // Width and height both use GetRealHeight(13), so the dot stays square whatever the
            // width scale.
            Button eqUIpmentImgView = new()
            {
                Width = Application.GetRealHeight(13),
                Height = Application.GetRealHeight(13),
                X = Application.GetRealWidth(60),
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/PointSelected.png",
                Gravity = Shared.Gravity.Left         //放在左边
            };
            rowView.AddChidren(eqUIpmentImgView);
            // Placed 20 scaled units to the right of the dot and shows the record's Name as stored
            // in the file.
            Button TextView = new()
            {
                Width = Application.GetRealWidth(342),
                Height = LayoutParams.MatchParent,
                Text = Name,
                TextAlignment = Shared.TextAlignment.UnTop | Shared.TextAlignment.LeftOrTop,
                X = eqUIpmentImgView.Right + Application.GetRealWidth(20),
                TextColor = SkinStyle.Current.TextColor1
            };
            rowView.AddChidren(TextView);
            // The arrow sits at X 550 (scaled), past the 342-wide name text.
            Button btn_Right = new()
            {
                X = Application.GetRealWidth(550),
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Shared.Gravity.Left,       //放在左边
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png"
            };
            rowView.AddChidren(btn_Right);

            // The same handler goes on the arrow, the row and the name text, so a tap on any of
            // them opens the detail page. With a null handler, nothing is added.
            btn_Right.MouseUpEventHandler += eHandler;
            rowView.MouseUpEventHandler += eHandler;
            TextView.MouseUpEventHandler += eHandler;
        }

        /// <summary>
        /// Static, so one value is shared by every SysHomePage instance; both strings start empty.
        /// </summary>
        public static string curGatewayMAC = "";
        public static string curGatewayIP = "";
    }
}
