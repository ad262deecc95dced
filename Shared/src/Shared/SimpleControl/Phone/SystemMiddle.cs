/*
 * Shows the gateway list on the system page. Saved equipment entries are read from storage and
 * drawn as rows, with a header inserted before the first row of each wireless, cable, RCU and
 * music kind. Tapping a row opens a detail page, and its delete button removes the matching files
 * after confirmation. A bottom bar opens a dialog that checks a subnet ID, device ID and
 * 16-character MAC, then saves them as a new bus entry. ShowGateWayView is the single rebuild
 * point: Init, each delete and each save call it. AddWirelessGateway builds the shared row layout
 * for every kind, and detail pages are pushed onto page views held by SystemHomePage and
 * UserMiddle.
 */
namespace Shared.SimpleControl.Phone
{
    using Newtonsoft.Json;
    using Shared;
    using Shared.IO;
    using Shared.SimpleControl.R;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Xamarin.Essentials;

    public class SystemMiddle : FrameLayout
    {
        /// <summary>
        /// Starts sized to leave room for a bar of UserMiddle.userMenuItemHeight below it;
        /// ShowGateWayView later resets the height to its own value.
        /// </summary>
        public VerticalScrolViewLayout VerticalScrolViewMiddle = new VerticalScrolViewLayout { Height = Application.GetRealHeight(936 - UserMiddle.userMenuItemHeight), BackgroundColor = SkinStyle.Current.ViewColor };
        public static string curGatewayMAC = "";
        public static string curGatewayIP = "";

        /// <summary>
        /// RemoveAll on this layout clears the scroll view and any bottom bars added earlier,
        /// before the scroll view is re-added and the list rebuilt.
        /// </summary>
        public void Init()
        {
            RemoveAll();
            VerticalScrolViewMiddle.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(VerticalScrolViewMiddle);
            ShowGateWayView();
        }

        /// <summary>
        /// The bar is added to this layout at the Y where the initial scroll view height ends, so
        /// it sits below the list. As a child of this layout rather than of the scroll view, it is
        /// not removed by VerticalScrolViewMiddle.RemoveAll; only RemoveAll on this layout, as in
        /// Init, clears it.
        /// </summary>
        private void InitBottomButton()
        {
            FrameLayout f = new FrameLayout
            {
                Y = Application.GetRealHeight(936 - UserMiddle.userMenuItemHeight),
                Height = Application.GetRealHeight(UserMiddle.userMenuItemHeight + 3),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(f);
        
            Button button = new Button
            {
                Height = Application.GetRealHeight(90),
                TextID = MyInternationalizationString.AddGateway,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            f.AddChidren(button);
            // Called with no argument, so the dialog opens in its default add mode with the SAVE
            // caption.
            button.MouseUpEventHandler += (sender, e) =>
            {
                ShowAddGatewayDialog();
            };
        }

        /// <summary>
        /// 显示网关的列表
        /// </summary>
        public void ShowGateWayView()
        {
            VerticalScrolViewMiddle.RemoveAll();
            VerticalScrolViewMiddle.Height = Application.GetRealHeight(846);

            InitBottomButton();
            // Each flag starts true and is cleared when its kind's header is drawn, so each header
            // appears at most once per rebuild, just before the first row of its kind. Rows still
            // follow file order, so kinds can interleave. For files read as wireless, bus,
            // wireless, the second wireless row ends up under the cable header.
            bool wirelessItem = true,
                musicItem = true,
                cableItem = true,
                rscItem = true;
               
            try
            {
                // Names split on '_' must have exactly four parts with "Equipment" first. The
                // second part is compared with DeviceType names to choose a branch. The third and
                // fourth are compared with SubnetID and DeviceID by the delete handler in
                // AddWirelessGateway.
                List<string> list = FileUtils.ReadFiles(true).FindAll(obj => obj.Split('_').Length == 4 && obj.Split('_')[0] == "Equipment");
                foreach (string item in list)
                {
                    string[] strEquipments = item.Split('_');
                    // Repeats the filter's checks, so both conditions hold for every name taken
                    // from the list.
                    if (strEquipments.Length == 4)
                    {
                        if (strEquipments[0] == "Equipment")
                        {
                            byte[] datas = FileUtils.ReadFile(item);
                            // The text is decoded once as UTF-8. It is parsed first as Common to
                            // read obj1, then parsed again inside the chosen branch as that
                            // branch's own type.
                            string strdatas = Encoding.UTF8.GetString(datas);
                            Common common = JsonConvert.DeserializeObject<Common>(strdatas);
                            // A null result skips just this file. A parse exception instead leaves
                            // the loop through the outer catch.
                            if (common == null)
                            {
                                continue;
                            }
                            // Entries with obj1 == 1 are the ones saved by the add dialog. For the
                            // three listed types they are drawn with no header, and a tap opens the
                            // gateway's one-key MQTT setup.
                            if (common.obj1 == 1 && (strEquipments[1].ToString() == DeviceType.OnePortWirelessFR.ToString() || strEquipments[1].ToString() == DeviceType.SuperWireless.ToString() || strEquipments[1].ToString() == DeviceType.OnePortBus.ToString()))
                            {
                                RowLayout rowLayout = new RowLayout { Height = Application.GetRealHeight(93), BackgroundColor = SkinStyle.Current.ViewColor };
                                VerticalScrolViewMiddle.AddChidren(rowLayout);
                                // The plain Common object is passed here. Its tap handler opens
                                // the MQTT setting page on UserMiddle.SettingPageView rather than
                                // a page on the gateway page view.
                                AddWirelessGateway(common, (sender, e) => GotoSystemMqttGatewaySetting(common), rowLayout);
                            }
                            else if (strEquipments[1].ToString() == DeviceType.OnePortWirelessFR.ToString() || strEquipments[1].ToString() == DeviceType.SuperWireless.ToString())
                            {
                                // SuperWireless names are also parsed as OnePortWirelessFR and
                                // open the same wireless detail page.
                                OnePortWirelessFR onePortWirelessFR = JsonConvert.DeserializeObject<OnePortWirelessFR>(strdatas);
                                if (onePortWirelessFR == null)
                                {
                                    continue;
                                }
                                // The header is drawn here, right before the row, so a kind with
                                // no parsable entries gets no header.
                                if (wirelessItem)
                                {
                                    FrameLayout frameWirelessLabel = new FrameLayout { Height = Application.GetRealHeight(98), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
                                    VerticalScrolViewMiddle.AddChidren(frameWirelessLabel);
                                    wirelessItem = false;

                                    Button buttonWirelessLabel = new Button
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/Wireless.png",
                                        SelectedImagePath = "Item/WirelessSelected.png",
                                        Gravity = Gravity.Botton,
                                    };
                                    frameWirelessLabel.AddChidren(buttonWirelessLabel);

                                    Button buttonWirelessMessage = new Button
                                    {
                                        X = buttonWirelessLabel.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.WirelessGateWay,
                                        Gravity = Gravity.Botton,
                                        TextAlignment = TextAlignment.CenterLeft,
                                        TextColor = SkinStyle.Current.TextColor1,
                                    };
                                    frameWirelessLabel.AddChidren(buttonWirelessMessage);
                                }
                                RowLayout gatewayFrame = new RowLayout { Height = Application.GetRealHeight(93), BackgroundColor = SkinStyle.Current.ViewColor };
                                VerticalScrolViewMiddle.AddChidren(gatewayFrame);
                                // The detail page is added to the page view first, so
                                // ChildrenCount - 1 is its index when PageIndex switches to it.
                                // Each tap adds another page.
                                AddWirelessGateway(onePortWirelessFR, (sender, e) =>
                                {
                                    SystemWirelessGateway systemWirelessGateway = new SystemWirelessGateway();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(systemWirelessGateway);
                                    systemWirelessGateway.ShowWirelessGateway(onePortWirelessFR);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, gatewayFrame);
                            }
                            else if (strEquipments[1].ToString() == DeviceType.OnePortBus.ToString())
                            {
                                // A bus entry with obj1 equal to 1 never reaches this branch,
                                // since the first branch claims it.
                                OnePortBus onePortBus = JsonConvert.DeserializeObject<OnePortBus>(strdatas);
                                if (onePortBus == null)
                                {
                                    continue;
                                }
                                if (cableItem)
                                {
                                    FrameLayout frameCableLabel = new FrameLayout { Height = Application.GetRealHeight(98), BackgroundColor = SkinStyle.Current.MainColor };
                                    VerticalScrolViewMiddle.AddChidren(frameCableLabel);
                                    cableItem = false;

                                    Button buttonCableLabel = new Button
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/OnePort.png",
                                        SelectedImagePath = "Item/OnePortSelected.png",
                                        Gravity = Gravity.Botton,
                                    };
                                    frameCableLabel.AddChidren(buttonCableLabel);

                                    Button buttonCableMessage = new Button
                                    {
                                        X = buttonCableLabel.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.CableGateWay,
                                        Gravity = Gravity.Botton,
                                        TextAlignment = TextAlignment.CenterLeft,
                                        TextColor = SkinStyle.Current.TextColor1,
                                    };
                                    frameCableLabel.AddChidren(buttonCableMessage);
                                }
                                RowLayout gatewayFrame = new RowLayout { Height = Application.GetRealHeight(93), BackgroundColor = SkinStyle.Current.ViewColor };
                                VerticalScrolViewMiddle.AddChidren(gatewayFrame);
                                // Opens the bus detail page with the same add-then-switch order as
                                // the wireless rows.
                                AddWirelessGateway(onePortBus, (sender, e) =>
                                {
                                    SystemOnePortBus systemOnePortBus = new SystemOnePortBus();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(systemOnePortBus);
                                    systemOnePortBus.ShowOnePortBus(onePortBus);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, gatewayFrame);
                            }
                            else if (strEquipments[1].ToString() == DeviceType.RCU.ToString())
                            {
                                RCU RCU_Devcie = JsonConvert.DeserializeObject<RCU>(strdatas);
                                if (RCU_Devcie == null)
                                {
                                    continue;
                                }
                                // RCU entries whose LinkNetworkLine is false are skipped before
                                // the header check, so a list holding only such RCUs shows no RCU
                                // header.
                                if (RCU_Devcie.LinkNetworkLine == false)
                                {
                                    continue;
                                }
                                if (rscItem)
                                {
                                    // Reuses the cable icons, with a fixed "RCU" caption instead
                                    // of a translated text ID.
                                    FrameLayout frameCableLabel = new FrameLayout { Height = Application.GetRealHeight(98), BackgroundColor = SkinStyle.Current.MainColor };
                                    VerticalScrolViewMiddle.AddChidren(frameCableLabel);
                                    rscItem = false;

                                    Button buttonCableLabel = new Button
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/OnePort.png",
                                        SelectedImagePath = "Item/OnePortSelected.png",
                                        Gravity = Gravity.Botton,
                                    };
                                    frameCableLabel.AddChidren(buttonCableLabel);

                                    Button buttonCableMessage = new Button
                                    {
                                        X = buttonCableLabel.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        Text = "RCU",
                                        Gravity = Gravity.Botton,
                                        TextAlignment = TextAlignment.CenterLeft,
                                        TextColor = SkinStyle.Current.TextColor1,
                                    };
                                    frameCableLabel.AddChidren(buttonCableMessage);
                                }
                                RowLayout gatewayFrame = new RowLayout { Height = Application.GetRealHeight(93), BackgroundColor = SkinStyle.Current.ViewColor };
                                VerticalScrolViewMiddle.AddChidren(gatewayFrame);
                                // Opens the RCU detail page with the same add-then-switch order as
                                // the other rows.
                                AddWirelessGateway(RCU_Devcie, (sender, e) =>
                                {
                                    SystemRCU systemRCU = new SystemRCU();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(systemRCU);
                                    systemRCU.ShowRCU(RCU_Devcie);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, gatewayFrame);
                            }
                            else if (strEquipments[1].ToString() == DeviceType.MusicModel.ToString() || strEquipments[1].ToString() == DeviceType.MusicA31.ToString())
                            {
                                MusicModel musicModel = JsonConvert.DeserializeObject<MusicModel>(strdatas);
                                if (musicModel == null)
                                {
                                    continue;
                                }
                                if (musicItem)
                                {
                                    FrameLayout frameMuisicLabel = new FrameLayout { Height = Application.GetRealHeight(98), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
                                    VerticalScrolViewMiddle.AddChidren(frameMuisicLabel);
                                    musicItem = false;

                                    Button buttonMusicLabel = new Button
                                    {
                                        X = Application.GetRealWidth(15),
                                        Height = Application.GetRealHeight(66),
                                        Width = Application.GetRealWidth(66),
                                        UnSelectedImagePath = "Item/Music.png",
                                        SelectedImagePath = "Item/Music.png",
                                        Gravity = Gravity.Botton,
                                    };
                                    frameMuisicLabel.AddChidren(buttonMusicLabel);

                                    Button buttonMusicMessage = new Button
                                    {
                                        X = buttonMusicLabel.Right,
                                        Height = Application.GetRealHeight(41),
                                        Width = Application.GetRealWidth(400),
                                        TextID = MyInternationalizationString.MusicModel,
                                        Gravity = Gravity.Botton,
                                        TextAlignment = TextAlignment.CenterLeft,
                                        TextColor = SkinStyle.Current.TextColor1,
                                    };
                                    frameMuisicLabel.AddChidren(buttonMusicMessage);
                                }
                                // Music rows are 98 units tall; the other rows are 93.
                                RowLayout musicFrame = new RowLayout { Height = Application.GetRealHeight(98), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.ViewColor };
                                VerticalScrolViewMiddle.AddChidren(musicFrame);
                                AddWirelessGateway(musicModel, (sender, e) =>
                                {
                                    SystemMusicModel systemMusicModel = new SystemMusicModel();
                                    SystemHomePage.sysMiddleGatewayPageView.AddChidren(systemMusicModel);
                                    systemMusicModel.ShowMusicModel(musicModel);
                                    SystemHomePage.sysMiddleGatewayPageView.PageIndex = SystemHomePage.sysMiddleGatewayPageView.ChildrenCount - 1;
                                }, musicFrame);
                            }
                        }
                    }
                }
                // Runs once after the loop, so the loading indicator is hidden even when no file
                // passed the filter.
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                });
            }
            catch (Exception ex)
            {
                // Any exception from reading or parsing is written out with Utlis.WriteLine and
                // ends the rebuild. Rows after the failing file are not drawn, and the loading
                // hide after the loop is not reached.
                Utlis.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Builds one gateway row with a delete button, an icon, a "MAC:" label and an arrow, and
        /// wires one tap handler to the row, label and arrow. eHandler may be null.
        /// </summary>
        private void AddWirelessGateway(Common common, EventHandler<MouseEventArgs> eHandler, RowLayout wirelessView)
        {
            // SubnetID is copied into a local when the row is built. DeviceID is read from common
            // only when a delete runs.
            int subnetId = common.SubnetID;
            // The label shows the MAC exactly as stored, with "MAC:" in front; only the long-press
            // copy strips dots.
            string device = "MAC:" + common.MAC;
            Button buttonDel = new Button
            {
                TextID = MyInternationalizationString.Del,
                BackgroundColor = SkinStyle.Current.DelColor
            };
            buttonDel.MouseUpEventHandler += (sender, e) =>
            {
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipDeleteEquipmentMessage), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                alert.ResultEventHandler += (sender1, e1) =>
                {
                    if (e1)
                    {
                        // Matches on the subnet and device parts only, not on the type part. Every
                        // stored entry with the same pair is deleted: for subnet 1 and device 0,
                        // both Equipment_OnePortBus_1_0 and Equipment_RCU_1_0 would go.
                        List<string> list = FileUtils.ReadFiles(true).FindAll(w => w.Split('_').Length == 4 && w.Split('_')[0] == "Equipment" && w.Split('_')[2] == subnetId.ToString() && w.Split('_')[3] == common.DeviceID.ToString());
                        for (int i = 0; i < list.Count; i++)
                        {
                            FileUtils.DeleteFile(list[i]);
                        }
                        // Rebuilds from storage so the deleted rows disappear.
                        ShowGateWayView();
                    }
                };
            };
            wirelessView.AddRightView(buttonDel);

            Button imgBtn = new Button
            {
                X = Application.GetRealWidth(15),
                Height = Application.GetRealHeight(66),
                Width = Application.GetRealWidth(66),
                UnSelectedImagePath = "Item/OnePort.png",
                SelectedImagePath = "Item/OnePortSelected.png",
                Gravity = Gravity.Botton,
            };
            wirelessView.AddChidren(imgBtn);
            // Rows start with the cable icon and switch to the wireless icon only for these two
            // types. SuperWireless, RCU and music rows keep the cable icon.
            if (common.Type == DeviceType.OnePortWirelessFR || common.Type == DeviceType.OnePortMqttFR)
            {
                imgBtn.UnSelectedImagePath = "Item/Wireless.png";
                imgBtn.SelectedImagePath = "Item/WirelessSelected.png";
            }
            // The label is placed 20 units right of the icon's Right edge, so moving the icon
            // moves the text.
            Button label = new Button
            {
                Width = Application.GetRealWidth(600),
                Height = LayoutParams.MatchParent,
                Text = device,
                TextAlignment = TextAlignment.CenterLeft,
                X = imgBtn.Right + Application.GetRealWidth(20),
                TextColor = SkinStyle.Current.TextColor1,
            };
            wirelessView.AddChidren(label);
             
            Button rightImage = new Button
            {
                X = Application.GetRealWidth(550),
                Width = Application.GetRealWidth(28),
                Height = Application.GetRealHeight(40),
                Gravity = Gravity.Botton,
                UnSelectedImagePath = "Item/Right.png",
                SelectedImagePath = "Item/RightSelected.png",
            };

            rightImage.MouseUpEventHandler += eHandler;
            wirelessView.MouseUpEventHandler += eHandler;
            label.MouseUpEventHandler += eHandler;
            label.MouseLongEventHandler += (sender, e) =>
            {
                // A row with no MAC ignores the long press. Otherwise dots are stripped and
                // letters upper-cased before copying, so "ab.cd.ef.01.23.45.67.89" becomes
                // "ABCDEF0123456789", and the alert shows that copied text.
                if (!string.IsNullOrEmpty(common.MAC))
                {
                    string mac = common.MAC.Replace(".", "").ToUpper();
                    CopyToClipboard(mac);
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.CopiedToClipboard), mac, Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                }
            };
        }

        /// <summary>
        /// Starts the Xamarin.Essentials clipboard write and returns without awaiting the returned
        /// task.
        /// </summary>
        public void CopyToClipboard(string text)
        {
            Clipboard.SetTextAsync(text);  
        }

        /// <summary>
        /// Pushes the setting page onto UserMiddle.SettingPageView, adding it before switching
        /// PageIndex so that the last index is the new page.
        /// </summary>
        private void GotoSystemMqttGatewaySetting(Common common)
        {
            SystemMqttGatewaySetting systemMqttGatewaySetting = new SystemMqttGatewaySetting();
            UserMiddle.SettingPageView.AddChidren(systemMqttGatewaySetting);
            systemMqttGatewaySetting.ShowView(common);
            UserMiddle.SettingPageView.PageIndex = UserMiddle.SettingPageView.ChildrenCount - 1;
        }

        /// <summary>
        /// isNew only picks the confirm caption, SAVE or Change. The fields start the same either
        /// way: subnet and MAC empty, device ID prefilled with "0".
        /// </summary>
        private void ShowAddGatewayDialog(bool isNew = true)
        {
            Dialog dialog = new Dialog();
            FrameLayout fLayout = new FrameLayout
            {
                Gravity = Gravity.Center,
                Width = Application.GetRealWidth(500),
                Height = Application.GetRealHeight(600),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                BackgroundColor = SkinStyle.Current.DialogColor
            };
            dialog.AddChidren(fLayout);
            Button buttonTitle = new Button
            {
                Height = Application.GetRealHeight(80),
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.AddGateway,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            fLayout.AddChidren(buttonTitle);

            // Labels and inputs are stacked top to bottom, each placed 10 units below the Bottom
            // of the control above it.
            Button buttonSubnetID = new Button
            {
                X = Application.GetRealWidth(50),
                Y = buttonTitle.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor,
                Text = Language.StringByID(MyInternationalizationString.SubnetID) + ":"
            };
            fLayout.AddChidren(buttonSubnetID);
            // The number keyboard is only an input hint; the save handler still parses and
            // range-checks the text.
            EditText etSubnetIDName = new EditText
            {
                X = Application.GetRealWidth(50),
                Y = buttonSubnetID.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(70),

                TextColor = SkinStyle.Current.TextColor,
                TextAlignment = TextAlignment.Center,

                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 2,
                IsNumberKeyboardType = true
            };
            fLayout.AddChidren(etSubnetIDName);

            Button buttonDeviceID = new Button
            {
                X = Application.GetRealWidth(50),
                Y = etSubnetIDName.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor,
                Text = Language.StringByID(MyInternationalizationString.DeviceID) + ":"
            };
            fLayout.AddChidren(buttonDeviceID);
            EditText etDeviceIDName = new EditText
            {
                X = Application.GetRealWidth(50),
                Y = buttonDeviceID.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(70),

                TextColor = SkinStyle.Current.TextColor,
                TextAlignment = TextAlignment.Center,

                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 2,
                IsNumberKeyboardType = true,
                Text = "0"
            };
            fLayout.AddChidren(etDeviceIDName);

            Button buttonZoneMAC = new Button
            {
                X = Application.GetRealWidth(50),
                Y = etDeviceIDName.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(310),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor,
                Text = Language.StringByID(MyInternationalizationString.GatewayMAC) + ":"
            };
            fLayout.AddChidren(buttonZoneMAC);
            // This field has no number keyboard; its text is only length-checked, after dots are
            // removed.
            EditText etZoneMAC = new EditText
            {
                X = Application.GetRealWidth(50),
                Y = buttonZoneMAC.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(70),

                TextAlignment = TextAlignment.Center,

                TextColor = SkinStyle.Current.TextColor,
                Radius = 5,
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 2,
            };
            fLayout.AddChidren(etZoneMAC);

            // The button bar sits at a fixed Y inside the dialog, not relative to the MAC field
            // above.
            FrameLayout buttonFrame = new FrameLayout
            {
                Y = Application.GetRealHeight(512),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.Black50Transparent
            };
            fLayout.AddChidren(buttonFrame);
            Button buttonClose = new Button
            {
                Width = Application.GetRealWidth(250),
                TextID = MyInternationalizationString.Close,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            buttonFrame.AddChidren(buttonClose);
            // Closing discards the entered values without saving anything.
            buttonClose.MouseUpEventHandler += (sender, e) =>
            {
                dialog.Close();
            };
            // Placed 2 units right of Close; both buttons are 250 units wide.
            Button buttonPositive = new Button
            {
                X = buttonClose.Right + Application.GetRealWidth(2),
                Width = Application.GetRealWidth(250),
                TextID = isNew ? MyInternationalizationString.SAVE : MyInternationalizationString.Change,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            buttonFrame.AddChidren(buttonPositive);
            // Checks run in field order, subnet, then device, then MAC, so only the first problem
            // is reported.
            buttonPositive.MouseUpEventHandler += (sender, e) =>
            {
                // Each failed check shows an alert and returns, leaving the dialog open with the
                // entered text.
                if (etSubnetIDName.Text.Trim() == "")
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterSubnetID), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }
                // Text that is not a number, or too large for int, leaves subnetId at 0 and is
                // rejected below with an alert.
                int.TryParse(etSubnetIDName.Text.Trim(), out int subnetId);
                // Accepted subnet IDs are 1 to 254, so the later byte cast cannot wrap. "0", "255"
                // and "abc" are all rejected.
                if (subnetId <= 0 || subnetId >= 255)
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterSubnetID), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }
                if (etDeviceIDName.Text.Trim() == "")
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterDeviceID), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }
                // Non-numeric text becomes -1 so that it fails the range check. Valid device IDs
                // are 0 to 254; 0 is allowed here, unlike for the subnet.
                if (!int.TryParse(etDeviceIDName.Text.Trim(), out int deviceId))
                {
                    deviceId = -1;
                }
                if (deviceId < 0 || deviceId >= 255)
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterDeviceID), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }
                // Dots are removed before the length test, so "12.34.56.78.9A.BC.DE.F0" counts as
                // 16 characters and passes, while a 12-character entry is rejected. The characters
                // themselves are not checked.
                string strZoneMAC = etZoneMAC.Text.Trim().Replace(".", "");
                if (strZoneMAC.Length != 16)
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEntryMACLenght), Language.StringByID(MyInternationalizationString.Close));
                    alert.Show();
                    return;
                }

                try
                {
                    // The dot-free 16-character text goes through Utlis.DelMacString, and the
                    // result is stored as the MAC.
                    string newMAC = Utlis.DelMacString(strZoneMAC);
                    // Saved with obj1 = 1, which marks the entry as user-added and makes the list
                    // draw it without a header, opening the one-key MQTT setup.
                    FileUtils.SaveEquipmentMessage(new OnePortBus
                    {
                        SubnetID = (byte)subnetId,
                        DeviceID = (byte)deviceId,
                        MAC = newMAC,
                        Remote_IP1 = "203.0.113.10",
                        Remote_IP1_Prot = "9999",
                        Name = "OnePortBus",
                        obj1 = 1
                    }, "");
                    // The list is rebuilt straight after saving, before the remote-link check
                    // below runs.
                    ShowGateWayView();

                    // Passed the current internet status from UserConfig together with true, and
                    // run only after the save and rebuild have finished.
                    EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                }
                catch
                {

                }
                // An exception from saving, rebuilding or the link check is swallowed by the empty
                // catch, and the dialog still closes here.
                dialog.Close();
            };
            dialog.Show();
        }
    }
}
