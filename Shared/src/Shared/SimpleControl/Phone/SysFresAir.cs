/*
 * Shows a phone page for one fresh-air loop. SysFresAirShow reads the loop's current state from
 * the bus on a worker thread, and sysFreshAirShow then builds the page on the main thread from
 * that state. The page has a header with back and rename controls, a row with indoor and outdoor
 * temperature and a power switch, four air-quality readings, and mode and wind-speed selectors.
 * Every control handler edits the shared FreshAir object in place and hands the whole object to
 * the FreshAirBLL instance to send. SysFresAirShow must run first, because it creates that
 * FreshAirBLL and sysFreshAirShow uses it while building the page.
 */
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;
using System;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A FrameLayout page. Its fields keep the controls that handlers update after creation, and
    /// the FreshAirBLL that maps mode and speed values to icons and text IDs and sends control
    /// commands.
    /// </summary>
    public class SysFresAir : FrameLayout
    {
        /// <summary>
        /// 室内温度
        /// </summary>
        private Button btnIndoorTemp;

        /// <summary>
        /// 室外温度
        /// </summary>
        private Button btnOutdoorTemp;

        /// <summary>
        /// 主机风机开关
        /// </summary>
        private Button btnSwitch;

        /// <summary>
        /// PM2.5
        /// </summary>
        private Button btnContent;

        /// <summary>
        /// TVOC
        /// </summary>
        private Button btnContent0;

        /// <summary>
        /// CO2
        /// </summary>
        private Button btnContent1;

        /// <summary>
        /// 湿度
        /// </summary>
        private Button btnContent2;

        /// <summary>
        /// 当前模式-21
        /// </summary>
        private Button btnContent3;

        /// <summary>
        /// 模式左调节按钮
        /// </summary>
        private Button btnACModeLeft;

        /// <summary>
        /// 模式右调节按钮
        /// </summary>
        private Button btnACModeRight;

        /// <summary>
        /// 模式名称
        /// </summary>
        private Button btnModeName;

        /// <summary>
        /// 模式ICON
        /// </summary>
        private Button btnModeIcon;

        /// <summary>
        /// 模式显示
        /// </summary>
        private Button btnModeText;

        /// <summary>
        /// 风速左调节按钮
        /// </summary>
        private Button btnACWindLeft;

        /// <summary>
        /// 风速右调节按钮
        /// </summary>
        private Button btnACWindRight;

        /// <summary>
        /// 风速名称
        /// </summary>
        private Button btnWindName;

        /// <summary>
        /// 风速ICON
        /// </summary>
        private Button btnWindIcon;

        /// <summary>
        /// 风速文本
        /// </summary>
        private Button btnWindText;

        /// <summary>
        /// BLL
        /// </summary>
        private FreshAirBLL bLL;

        /// <summary>
        /// Entry point: reads the state, then builds the page. The loading indicator starts here
        /// and is hidden only in the main-thread callback, so it stays up for the whole blocking
        /// read.
        /// </summary>
        public void SysFresAirShow(FreshAir fresAir, Common faDevice)
        {
            // Created before the read so it exists when sysFreshAirShow and its handlers call it;
            // each call to this method replaces the previous instance.
            bLL = new FreshAirBLL();

            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));

            // The read waits for a reply, so it runs off the main thread, and the UI work is
            // posted back once it finishes.
            Task.Run(() =>
            {
                // Sends FreshAirRead to the loop's subnet and device, with the loop ID as the only
                // data byte; null means no reply arrived.
                byte[] faBytes = Control.ControlBytesSendHasReturn(Command.FreshAirRead, fresAir.SubnetID, fresAir.DeviceID, new byte[] { fresAir.LoopID });
                // With no reply the page is still built, showing whatever values fresAir already
                // held.
                if (faBytes != null)
                {
                    try
                    {
                        // After a reply, the loop's state is taken from it (laid out as CommonPage
                        // reads FreshAirReadACK). A short reply keeps the rest of the passed-in object.
                        fresAir.SwitchStatus = faBytes[1];
                        // Byte 0 is not read here; bytes 1, 2 and 3 give switch, wind speed and
                        // mode, and bytes 4 and 5 are skipped.
                        fresAir.WindSpeed = faBytes[2];
                        fresAir.SetPattern = faBytes[3];
                        // From byte 6 on, each reading takes four consecutive bytes combined by
                        // CommonPage.floatChange: indoor 6–9, outdoor 10–13, humidity 14–17, PM2.5
                        // 18–21, TVOC 22–25, CO2 26–29, so a full reply has at least 30 bytes.
                        fresAir.InTemp = CommonPage.floatChange(faBytes[6], faBytes[7], faBytes[8], faBytes[9]);
                        fresAir.OutTemp = CommonPage.floatChange(faBytes[10], faBytes[11], faBytes[12], faBytes[13]);
                        fresAir.Humidity = CommonPage.floatChange(faBytes[14], faBytes[15], faBytes[16], faBytes[17]);
                        fresAir.PM25 = CommonPage.floatChange(faBytes[18], faBytes[19], faBytes[20], faBytes[21]);
                        fresAir.TVOC = CommonPage.floatChange(faBytes[22], faBytes[23], faBytes[24], faBytes[25]);
                        fresAir.CO2 = CommonPage.floatChange(faBytes[26], faBytes[27], faBytes[28], faBytes[29]);
                    }
                    catch { }
                }

                // Hiding the loader and building the controls happen on the main thread, in that
                // order, after the read has finished or failed.
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();

                    sysFreshAirShow(fresAir, faDevice);
                });
            });
        }

        /// <summary>
        /// Builds the whole page from freshAir's current values and wires handlers that keep
        /// freshAir and the shown controls in step. It must run on the main thread and after bLL is
        /// set.
        /// </summary>
        private void sysFreshAirShow(FreshAir freshAir, Common faDevice)
        {
            //添加标题View
            var SysPanelListShow_TOP = new RowLayout() { Height = Application.GetRealHeight(100), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
            // The header is 100 high; the content layout below starts at Y 100 so the two do not
            // overlap.
            AddChidren(SysPanelListShow_TOP);

            //添加返回按钮
            var back = new Button()
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            // Goes back one page by lowering the parent PageLayout's index; this relies on the
            // page having been added to a PageLayout.
            back.MouseUpEventHandler += (sender, e) =>
            {
                //隐藏自己
                var pageLayout = Parent as PageLayout;
                pageLayout.PageIndex--;
            };
            SysPanelListShow_TOP.AddChidren(back);

            //设置名字的按钮
            var textButton = new EditText()
            {
                X = Application.GetRealWidth(20) + back.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = (freshAir.Name),
                Gravity = Gravity.Left,
                TextAlignment = TextAlignment.FarEdge,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextColor = SkinStyle.Current.TextColor1
            };
            // The name field starts disabled and is enabled only while the editor button is
            // selected.
            SysPanelListShow_TOP.AddChidren(textButton);

            //添加编辑的按钮
            var editor = new Button()
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.Left
            };
            SysPanelListShow_TOP.AddChidren(editor);
            // Two-state toggle: the first press selects the editor button and unlocks the name
            // field, and the next press locks it again and saves.
            editor.MouseUpEventHandler += (sender, e) =>
            {
                if (editor.IsSelected)  //保存按钮被点击时
                {
                    // Everything is deselected and disabled before saving, so a failed save still
                    // leaves the field read-only.
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    MainPage.LoadingStart("");
                    // The trimmed text is written as the loop's remark, and a false result is
                    // reported as the device not being online. The save runs on the UI thread,
                    // between LoadingStart and LoadingHide.
                    if (!freshAir.EditRemark(textButton.Text.Trim()))
                    {
                        MainPage.DeviceNotOnline();
                    }
                    MainPage.LoadingHide();
                    // Returns so the save press does not fall through and re-enter edit mode.
                    return;
                }
                //编辑按钮被点击
                textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
            };

            //添加环境参数
            var liyChildren = new FrameLayout() { Y = Application.GetRealHeight(100), Height = Application.GetRealHeight(700), Width = LayoutParams.MatchParent };
            // Children of this layout stack by Y: top row 110 high, readings 180, mode panel 203,
            // a 1-high line, then the wind panel 230.
            AddChidren(liyChildren);

            //上
            var layTop = new FrameLayout() { Height = Application.GetRealHeight(110), BackgroundColor = SkinStyle.Current.ViewColor };
            liyChildren.AddChidren(layTop);

            // Each temperature is a localized label followed by a value button; the value's X is
            // the label's Right, so positions chain from left to right.
            var labInTemp = new Button()
            {
                X = Application.GetRealWidth(30),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical,
                TextID = MyInternationalizationString.ACInterior
            };
            layTop.AddChidren(labInTemp);
            //室内温度
            btnIndoorTemp = new Button()
            {
                X = labInTemp.Right,
                Width = Application.GetRealWidth(60),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical,
                Text = freshAir.InTemp + "°"
            };
            layTop.AddChidren(btnIndoorTemp);

            // A thin vertical divider between the indoor and outdoor readings, 10 units right of
            // the indoor value.
            var line = new Button()
            {
                X = btnIndoorTemp.Right + Application.GetRealWidth(10),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(2),
                Height = Application.GetRealHeight(20),
                BackgroundColor = SkinStyle.Current.TextColor1
            };
            layTop.AddChidren(line);

            var labOut = new Button()
            {
                X = line.Right + Application.GetRealWidth(20),
                Width = Application.GetRealWidth(100),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical,
                TextID = MyInternationalizationString.OutTemp
            };
            layTop.AddChidren(labOut);
            //室外温度
            btnOutdoorTemp = new Button()
            {
                X = labOut.Right,
                Width = Application.GetRealWidth(60),
                Height = Application.GetRealHeight(65),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterVertical,
                Text = freshAir.OutTemp + "°"
            };
            layTop.AddChidren(btnOutdoorTemp);

            //主机风机开关
            btnSwitch = new Button()
            {
                Width = Application.GetMinRealAverage(115),
                Height = Application.GetMinRealAverage(115),
                X = Application.GetRealWidth(520),
                UnSelectedImagePath = "FH/FH_Switch.png",
                SelectedImagePath = "FH/FH_Switch_on.png",
                IsSelected = freshAir.SwitchStatus == 1,
            };
            // The switch shows on only when SwitchStatus is exactly 1; any other value read from
            // the device shows it off.
            layTop.AddChidren(btnSwitch);
            btnSwitch.MouseUpEventHandler += (s, e) =>
            {
                // The selection is flipped first and then becomes the new state as 1 or 0; the
                // whole freshAir object is sent, current mode and speed included.
                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                if (btnSwitch.IsSelected)
                    freshAir.SwitchStatus = 1;
                else
                    freshAir.SwitchStatus = 0;
                bLL.ControlFreshAir(freshAir);
            };

            //下
            var layBottom = new FrameLayout() { Y = layTop.Bottom, Height = Application.GetRealHeight(180) };
            // Four readings in columns 160 wide at X 0, 160, 320 and 480, filling 640. Each column
            // stacks label, value and unit, 60 high each, so 3 × 60 = 180 matches this layout's
            // height.
            liyChildren.AddChidren(layBottom);


            var btnContent4 = new Button()
            {
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                Text = "PM2.5",
                TextSize = 16
            };
            layBottom.AddChidren(btnContent4);

            // Only the value buttons are kept in fields; the label and unit buttons are locals.
            btnContent = new Button()
            {
                Y = btnContent4.Bottom,
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextSize = 20,
                Text = freshAir.PM25.ToString(),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterHorizontal,
            };
            layBottom.AddChidren(btnContent);

            var btnContent6 = new Button()
            {
                Y = btnContent.Bottom,
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 16,
                Text = "μg/m³"
            };
            layBottom.AddChidren(btnContent6);

            var btnContent7 = new Button()
            {
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 16,
                Text = "TVOC"
            };
            layBottom.AddChidren(btnContent7);

            btnContent0 = new Button()
            {
                Y = btnContent7.Bottom,
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.TVOC.ToString(),
                TextAlignment = TextAlignment.CenterHorizontal,
            };
            layBottom.AddChidren(btnContent0);

            var btnContent9 = new Button()
            {
                TextColor = SkinStyle.Current.TextColor1,
                Y = btnContent0.Bottom,
                X = Application.GetRealWidth(160),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 16,
                Text = "ppm"
            };
            layBottom.AddChidren(btnContent9);

            var btnContent10 = new Button()
            {
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 16,
                Text = "CO2",
                TextColor = SkinStyle.Current.TextColor1
            };
            layBottom.AddChidren(btnContent10);

            btnContent1 = new Button()
            {
                Y = btnContent10.Bottom,
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.CO2.ToString(),
                TextAlignment = TextAlignment.CenterHorizontal,
            };
            layBottom.AddChidren(btnContent1);

            var btnContent12 = new Button()
            {
                Y = btnContent1.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                X = Application.GetRealWidth(320),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 16,
                Text = "ppm"
            };
            layBottom.AddChidren(btnContent12);

            // Only the humidity label is localized through a TextID; the other labels and units
            // are fixed strings.
            var btnContent13 = new Button()
            {
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 16,
                TextID = MyInternationalizationString.SensorHumidity
            };
            layBottom.AddChidren(btnContent13);

            btnContent2 = new Button()
            {
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                Y = btnContent13.Bottom,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 20,
                Text = freshAir.Humidity.ToString(),
                TextAlignment = TextAlignment.CenterHorizontal,
            };
            layBottom.AddChidren(btnContent2);

            var btnContent15 = new Button()
            {
                Y = btnContent2.Bottom,
                X = Application.GetRealWidth(480),
                Width = Application.GetRealWidth(160),
                Height = Application.GetRealHeight(60),
                TextColor = SkinStyle.Current.TextColor1,
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 16,
                Text = "%"
            };
            layBottom.AddChidren(btnContent15);

            //添加模式控制
            var modelCtrl = new FrameLayout()
            {
                Height = Application.GetRealHeight(203),
                Width = Application.GetRealWidth(640),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = layBottom.Bottom
            };
            // The mode panel holds left and right step buttons around a name, an icon and a text
            // for SetPattern.
            liyChildren.AddChidren(modelCtrl);

            //模式左控制按钮
            btnACModeLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png"
            };
            modelCtrl.AddChidren(btnACModeLeft);

            //模式名称
            btnModeName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(25),
                TextID = MyInternationalizationString.Mode,
                TextColor = SkinStyle.Current.ButtonColor
            };
            modelCtrl.AddChidren(btnModeName);

            //模式ICON
            btnModeIcon = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                Gravity = Gravity.Center,
                Y = btnModeName.Bottom + Application.GetRealHeight(10),
                UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern)
            };
            // Icon and text both come from bLL for the current SetPattern, so they change together
            // whenever the mode changes.
            modelCtrl.AddChidren(btnModeIcon);

            //模式文本
            btnModeText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                TextID = bLL.GetModeTextID(freshAir.SetPattern),
                Gravity = Gravity.Top,
                Y = btnModeIcon.Bottom - Application.GetRealHeight(20),
                TextColor = SkinStyle.Current.TextColor1
            };
            modelCtrl.AddChidren(btnModeText);

            //模式右控制按钮
            btnACModeRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(481),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png"
            };
            modelCtrl.AddChidren(btnACModeRight);
            // Pressing highlights the arrow and releasing clears it and does the work, so the
            // highlight lasts only while the arrow is held.
            btnACModeRight.MouseDownEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = true;
            };
            btnACModeRight.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeRight.IsSelected = false;

                // Mode steps forward through 0–3 and wraps: from 3 the increment gives 4, which is
                // reset to 0.
                freshAir.SetPattern++;
                if (freshAir.SetPattern == 4)
                {
                    freshAir.SetPattern = 0;
                }

                // The change is sent first; the icon and text are then refreshed from the new
                // SetPattern no matter what the send returns.
                bLL.ControlFreshAir(freshAir);

                btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
                btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
            };

            btnACModeLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnACModeLeft.IsSelected = true;
            };
            btnACModeLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnACModeLeft.IsSelected = false;
                // Stepping back from 0 first jumps to 4 so that the decrement lands on 3; from 2
                // it simply gives 1.
                if (freshAir.SetPattern == 0)
                {
                    freshAir.SetPattern = 4;
                }
                freshAir.SetPattern--;

                bLL.ControlFreshAir(freshAir);

                btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
                btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
            };



            //灰色线条
            var line1 = new Button()
            {
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
                Y = modelCtrl.Bottom
            };
            // A 1-high line in the main colour separates the mode panel from the wind panel below
            // it.
            liyChildren.AddChidren(line1);


            //风速层
            var windLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(230),
                Width = Application.GetRealWidth(640),
                Y = line1.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            liyChildren.AddChidren(windLayout);

            //风速左控制按钮
            btnACWindLeft = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = Application.GetRealWidth(30),
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_left.png",
                SelectedImagePath = "AC/ACLeftSelected.png"
            };
            windLayout.AddChidren(btnACWindLeft);

            //风速名称
            btnWindName = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(30),
                Gravity = Gravity.Top,
                Y = Application.GetRealHeight(21),
                TextID = MyInternationalizationString.Speed,
                TextColor = SkinStyle.Current.ButtonColor
            };
            windLayout.AddChidren(btnWindName);

            //风速ICON
            btnWindIcon = new Button()
            {
                Width = Application.GetMinRealAverage(110),
                Height = Application.GetMinRealAverage(112),
                X = Application.GetRealWidth(262),
                Y = Application.GetMinRealAverage(44),
                UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed)
            };
            // The wind icon uses a fixed X of 262, while the mode icon is centred by Gravity.
            windLayout.AddChidren(btnWindIcon);

            //风速文本
            btnWindText = new Button()
            {
                Width = Application.GetRealWidth(200),
                Height = Application.GetRealHeight(50),
                Gravity = Gravity.Top,
                TextColor = SkinStyle.Current.TextColor1,
                Y = btnWindIcon.Bottom - Application.GetRealHeight(16),
                TextID= bLL.GetWindTextID(freshAir.WindSpeed)
            };
            windLayout.AddChidren(btnWindText);

            //风速右控制按钮
            btnACWindRight = new Button()
            {
                Width = Application.GetMinRealAverage(129),
                Height = Application.GetMinRealAverage(129),
                X = btnACModeRight.X,
                Gravity = Gravity.Left,
                UnSelectedImagePath = "AC/ac_right.png",
                SelectedImagePath = "AC/ACRightSelected.png"
            };
            btnACWindLeft.MouseDownEventHandler += (sender, e) =>
            {
                btnACWindLeft.IsSelected = true;
            };
            btnACWindLeft.MouseUpEventHandler += (sender, e) =>
            {
                btnACWindLeft.IsSelected = false;

                // The left wind arrow steps speed up, the reverse of the mode arrows: 1 becomes 2,
                // and 3 becomes 4, which wraps to 0.
                freshAir.WindSpeed++;
                if (freshAir.WindSpeed == 4)
                {
                    freshAir.WindSpeed = 0;
                }

                bLL.ControlFreshAir(freshAir);

                btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
                btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
            };
            // The right wind arrow is added after the left arrow's handlers; it takes the mode
            // arrow's X so the two right arrows line up.
            windLayout.AddChidren(btnACWindRight);
            btnACWindRight.MouseDownEventHandler += (sender, e) =>
            {
                btnACWindRight.IsSelected = true;
            };
            btnACWindRight.MouseUpEventHandler += (sender, e) =>
            {
                btnACWindRight.IsSelected = false;
                // The right wind arrow steps speed down: from 0 it jumps to 4 and lands on 3, and
                // from 3 it gives 2.
                if (freshAir.WindSpeed == 0)
                {
                    freshAir.WindSpeed = 4;
                }
                freshAir.WindSpeed--;

                // As with the mode arrows, the change is sent before the wind icon and text are
                // refreshed from the new WindSpeed.
                bLL.ControlFreshAir(freshAir);

                btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
                btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
            };

            //设置显示
            btnModeIcon.UnSelectedImagePath = bLL.GetModeIcon(freshAir.SetPattern);
            btnModeText.TextID = bLL.GetModeTextID(freshAir.SetPattern);
            btnWindIcon.UnSelectedImagePath = bLL.GetWindIcon(freshAir.WindSpeed);
            btnWindText.TextID = bLL.GetWindTextID(freshAir.WindSpeed);
        }
    }
}
