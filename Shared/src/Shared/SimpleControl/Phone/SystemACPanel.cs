/*
 * Builds the settings page for the AC loop of a button panel. ShowPanelLoop, which other panel
 * loop pages also use, adds the header and body to a given page. The header holds back, the loop
 * name and an edit button; the body holds the panel label and the Test caption. It returns the
 * body and the Y below the caption, where the caller adds its own test switch. Renaming takes two
 * taps: the second reads the loop record from the device, patches its 20-byte name field and
 * writes it back, and the local loop is updated and saved only when the device replies.
 */
using System;
using System.Threading.Tasks;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 面板空调 信息页面: the AC loop of a button panel. Shows the panel it sits on, lets the loop name be
    /// edited (written to the panel as SystemACHost does) and tests the AC with a power switch.
    /// </summary>
    public class SystemACPanel : FrameLayout
    {
        /// <summary>
        /// Sends the AC command behind this page's test switch.
        /// </summary>
        ACMethod acM = new ACMethod();

        public void ShowSystemACPanel(ACPanel acPanel, ButtonPanel buttonKey)
        {
            int switchY;
            // ShowPanelLoop adds the header and body to this page and sets switchY, so it has to
            // run before the switch is placed.
            FrameLayout body = ShowPanelLoop(this, acPanel, buttonKey, out switchY);
            // The switch starts selected only when Power is exactly 1; any other value shows as
            // off.
            Button btnSwitch = new Button
            {
                X = Application.GetRealWidth(60),
                Y = switchY,
                Width = Application.GetMinRealAverage(94),
                Height = Application.GetMinRealAverage(94),
                UnSelectedImagePath = "AC/ACClose.png",
                SelectedImagePath = "AC/ACCloseSelected.png",
                IsSelected = acPanel.Power == 1
            };
            body.AddChidren(btnSwitch);
            // Only the power key goes to the panel; mode, fan and temperature stay as they are.
            btnSwitch.MouseUpEventHandler += (sender, e) =>
            {
                // The button flips first and Power follows its new state, so the value sent
                // matches what is shown.
                btnSwitch.IsSelected = !btnSwitch.IsSelected;
                acPanel.Power = (byte)(btnSwitch.IsSelected ? 1 : 0);
                // ControlAC runs on a worker task, so the tap handler returns at once.
                Task.Run(() => acM.ControlAC(acPanel, true));
            };
        }

        /// <summary>
        /// The part every panel loop page shares: a header with back and the loop name, which the edit button
        /// writes to the panel, and a body naming the panel. Returns the body; switchY is where the test switch goes.
        /// </summary>
        internal static FrameLayout ShowPanelLoop(FrameLayout page, Common loop, ButtonPanel buttonKey, out int switchY)
        {
            RowLayout header = new RowLayout
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            // The header is added first because the body takes its Y from header.Bottom.
            page.AddChidren(header);
            Button backBtn = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical
            };
            backBtn.MouseUpEventHandler += (sender, e) =>
            {
                // The page must sit directly in a PageLayout: otherwise the as-cast gives null and
                // the next line throws.
                var pl = page.Parent as PageLayout;
                // Stepping back one index shows the previous page, e.g. index 3 becomes 2.
                pl.PageIndex = pl.PageIndex - 1;
            };
            header.AddChidren(backBtn);
            // The name box starts disabled; only the edit button's first tap makes it editable.
            EditText textButton = new EditText
            {
                X = Application.GetRealWidth(30) + backBtn.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = loop.Name,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.CenterLeft,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor = SkinStyle.Current.SysEditBox,
                Enable = false,
                TextSize = 15,
                TextColor = SkinStyle.Current.TextColor1
            };
            header.AddChidren(textButton);
            Button editor = new Button
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.CenterVertical
            };
            header.AddChidren(editor);
            editor.MouseUpEventHandler += (sender, e) =>
            {
                // First tap: enters edit mode and sends nothing.
                if (!editor.IsSelected)
                {
                    textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
                    return;
                }
                // Second tap: leaves edit mode and saves; Loading stays up until the main-thread
                // callback hides it.
                editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                MainPage.Loading.Start();
                // The text is trimmed and encoded on the UI thread, before the worker starts.
                string name = textButton.Text.Trim();
                byte[] nameBytes = CommonPage.MyEncodingGB2312.GetBytes(name);
                Task.Run(() =>
                {
                    // The loop record is read back and only its 20 name bytes (from offset 3) are replaced.
                    byte[] loopInfo = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, loop.SubnetID, loop.DeviceID, new byte[] { loop.BigClass, loop.MinClass, loop.LoopID });
                    bool saved = false;
                    // 23 is the 3 bytes before the name plus the 20 name bytes; a missing or
                    // shorter reply leaves saved false.
                    if (loopInfo != null && loopInfo.Length >= 23)
                    {
                        // The new array is zero-filled, so a shorter name is padded: a 6-byte name
                        // leaves bytes 6 to 19 as zeros, and a name longer than 20 bytes is cut to
                        // its first 20.
                        byte[] nameField = new byte[20];
                        Array.Copy(nameBytes, 0, nameField, 0, Math.Min(20, nameBytes.Length));
                        Array.Copy(nameField, 0, loopInfo, 3, 20);
                        // The whole record goes back with only the name changed; any non-null
                        // reply counts as saved.
                        saved = Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, loop.SubnetID, loop.DeviceID, loopInfo) != null;
                    }
                    // Controls and the local loop are touched only on the main thread.
                    Application.RunOnMainThread(() =>
                    {
                        if (saved)
                        {
                            // The name is kept in memory and saved to the file keyed by the loop
                            // ID only after the device has answered the write.
                            loop.Name = name;
                            Shared.IO.FileUtils.SaveEquipmentMessage(loop, loop.LoopID.ToString());
                        }
                        else
                        {
                            // On failure the box shows the old name again and an offline alert is
                            // shown.
                            textButton.Text = loop.Name;
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        }
                        // Runs on both outcomes and ends the Loading started by the second tap.
                        MainPage.Loading.Hide();
                    });
                });
            };

            FrameLayout body = new FrameLayout
            {
                Y = header.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 226),
                Width = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            page.AddChidren(body);
            // The panel this loop belongs to.
            Button btnPanel = new Button
            {
                X = Application.GetRealWidth(60),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(53),
                Text = Language.StringByID(R.MyInternationalizationString.PanelDevice) + ": " + (buttonKey == null ? "" : buttonKey.Name) + " (" + loop.SubnetID + "-" + loop.DeviceID + ")",
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            // The label reads, for example, "…: name (1-12)" for subnet 1, device 12; a null
            // buttonKey leaves the name empty.
            body.AddChidren(btnPanel);
            Button btnTest = new Button
            {
                X = Application.GetRealWidth(60),
                Y = btnPanel.Bottom + Application.GetRealHeight(30),
                Width = Application.GetRealWidth(203),
                Height = Application.GetRealHeight(53),
                TextID = R.MyInternationalizationString.Test,
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor1
            };
            body.AddChidren(btnTest);
            // The switch position is 30 scaled units below the Test caption; both callers place
            // their switch there.
            switchY = btnTest.Bottom + Application.GetRealHeight(30);
            return body;
        }
    }
}
