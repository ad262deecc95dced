/*
 * Lets the user pick or type a new name for the speaker described by a31 and sends it to the
 * device. show builds a header with complete and back buttons, a custom row, and a row for each
 * preset room name plus the current name. One shared handler keeps a single row highlighted and
 * remembers its button in selecteButton. The custom row opens a dialog that adds a new name and
 * selects it. Complete copies the selected text into a31.Name, sends a setDeviceName command in
 * the background, and closes this page together with the three views beneath it.
 */
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
    class A31Rename : FrameLayout
    {
        /// <summary>
        /// Name button of the highlighted row; it is null until a row is selected, and while it is
        /// null complete does nothing.
        /// </summary>
        Button selecteButton;
        public void show(A31MusicModel a31)
        {
            this.AddChidren(new Button() { Height = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout });
            FrameLayout top = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(36), BackgroundColor = SkinStyle.Current.MusicTopFrameLayout };
            this.AddChidren(top);
            Button name = new Button() { TextID = MyInternationalizationString.radiolistName, TextColor = SkinStyle.Current.MusicTextColor };
            top.AddChidren(name);
            Button complete = new Button() { Width = Application.GetRealWidth(110), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(530), Gravity = Gravity.CenterVertical, TextID = MyInternationalizationString.complete, TextColor = SkinStyle.Current.MusicTextColor };
            top.AddChidren(complete);
            complete.MouseUpEventHandler += (sender, e) =>
            {
                if (selecteButton == null)
                {
                    return;
                }
                a31.Name = selecteButton.Text;
                // The request runs on a worker thread, and its result and errors are ignored.
                // a31.Name is already updated, so the local name changes even if the device call
                // fails. The name is URL-escaped, and null is sent as empty.
                Task.Run(() =>
                {
                    try
                    {
                        MyWebClient wc = new MyWebClient();
                        wc.DownloadData("http://" + a31.IPAddress + "/httpapi.asp?command=setDeviceName:" + Uri.EscapeDataString(a31.Name ?? ""));
                    }
                    catch
                    {
                    }
                });
                // Removes the three views under this page, then the page itself. Example: with
                // [.., A, B, C, this] and count n, RemoveAt(n-4) drops A; the count falls to n-1,
                // so Count-3 points to B, and then Count-2 points to C. The parent must hold at
                // least three views below this page.
                this.Parent.RemoveAt(this.Parent.ChildrenCount - 4);
                this.Parent.RemoveAt(this.Parent.ChildrenCount - 3);
                this.Parent.RemoveAt(this.Parent.ChildrenCount - 2);
                this.RemoveFromParent();
            };
            Button back = new Button() { Width = Application.GetRealWidth(82), Height = Application.GetRealHeight(89), X = Application.GetRealWidth(10), Gravity = Gravity.CenterVertical, UnSelectedImagePath = "MusicIcon/HomepageBack.png" };
            top.AddChidren(back);
            // Back closes only this page and sends nothing, whatever row is highlighted.
            back.MouseUpEventHandler += (sender, e) =>
            {
                this.RemoveFromParent();
            };
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = top.Bottom;
            // The list fills the screen below the 36-unit strip and the 100-unit bar, hence
            // DesignHeight - 136.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 136);
            middle.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(middle);
            RowLayout check = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
            middle.AddChidren(check);
            Button customname = new Button { Height = Application.GetRealHeight(100), X = Application.GetRealWidth(30), TextAlignment = TextAlignment.LeftCenter, TextID = MyInternationalizationString.custom, TextColor = SkinStyle.Current.MusicTextColor };
            check.AddChidren(customname);
            Button next = new Button { Width = Application.GetRealWidth(87), Height = Application.GetRealHeight(100), UnSelectedImagePath = "MusicIcon/Next.png", SelectedImagePath = "MusicIcon/NextSelecte.png", X = Application.GetRealWidth(550) };
            check.AddChidren(next);
            // Clears the previous row's background before taking sender as the new selection, so
            // at most one row is highlighted. The handler expects to be attached only to buttons
            // that sit directly in a row.
            EventHandler<MouseEventArgs> eventButton = (sender, e) =>
            {
                if (this.selecteButton != null)
                {
                    this.selecteButton.Parent.BackgroundColor = 0;
                }
                this.selecteButton = sender as Button;
                this.selecteButton.Parent.BackgroundColor = SkinStyle.Current.MusicselecteButtonColcor;
            };
            List<string> deviceName = new List<string>();
            deviceName.AddRange(new string[] { Language.StringByID(MyInternationalizationString.Bedroom), Language.StringByID(MyInternationalizationString.Studyroom), Language.StringByID(MyInternationalizationString.Office), Language.StringByID(MyInternationalizationString.Livingroom), Language.StringByID(MyInternationalizationString.Meetingroom), Language.StringByID(MyInternationalizationString.Kitchen), Language.StringByID(MyInternationalizationString.Bathroom) });
            // A current name that is not one of the presets is appended, so it still gets a row
            // and can be preselected below.
            if (!deviceName.Contains(a31.Name))
            {
                deviceName.Add(a31.Name);
            }
            foreach (string name1 in deviceName)
            {
                RowLayout customish = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                middle.AddChidren(customish);
                Button customname1 = new Button { Height = Application.GetRealHeight(100), X = Application.GetRealWidth(30), TextAlignment = TextAlignment.LeftCenter, Text = name1, TextColor = SkinStyle.Current.MusicTextColor };
                customish.AddChidren(customname1);
                customname1.MouseUpEventHandler += eventButton;
                // Calling the handler directly preselects the current name, so complete works
                // without any tap.
                if (name1 == a31.Name)
                {
                    eventButton.Invoke(customname1, new MouseEventArgs());
                }
            }
            customname.MouseUpEventHandler += (sender, e) =>
            {
                Dialog window = new Dialog();
                window.Show();
                FrameLayout frame = new FrameLayout { Width = Application.GetRealWidth(580), Height = Application.GetRealHeight(300), X = Application.GetRealWidth(30), Y = Application.GetRealHeight(330), BackgroundColor = 0xFFFFFFFF };
                window.AddChidren(frame);
                Button tip = new Button { Width = Application.GetRealWidth(580), Height = Application.GetRealHeight(80), TextID = MyInternationalizationString.Modifyname, Y = Application.GetRealHeight(10), TextColor = SkinStyle.Current.MusicTipTextColor, TextSize = 20 };
                frame.AddChidren(tip);
                EditText devicename = new EditText { Width = Application.GetRealWidth(540), Height = Application.GetRealHeight(80), Y = Application.GetRealHeight(80), X = Application.GetRealWidth(20), Gravity = Gravity.CenterVertical, BackgroundColor = SkinStyle.Current.MusicTipBackgroundColor, Radius = 1, BorderWidth = 1, BorderColor = SkinStyle.Current.MusicEditBorderColor, TextColor = SkinStyle.Current.MusicTipTextColor };
                frame.AddChidren(devicename);
                Button tipLine = new Button { Height = Application.GetRealHeight(2), Y = Application.GetRealHeight(218), BackgroundColor = 0xFF666666 };
                frame.AddChidren(tipLine);
                // Cancel and confirm each take 289 units on either side of a 2-unit divider,
                // filling the 580-unit frame.
                RowLayout cancelTotal = new RowLayout { Y = Application.GetRealHeight(220), Height = Application.GetRealHeight(80), Width = Application.GetRealWidth(289), BackgroundColor = 0xFFCCCCCC };
                frame.AddChidren(cancelTotal);
                Button cancel = new Button { TextID = MyInternationalizationString.cancel, TextSize = 18, TextColor = SkinStyle.Current.MusicTipTextColor };
                cancelTotal.AddChidren(cancel);
                cancel.MouseUpEventHandler += (sender1, e1) =>
                {
                    window.Close();
                };
                Button tipLine1 = new Button { Y = Application.GetRealHeight(220), Height = Application.GetRealHeight(80), Width = Application.GetRealWidth(2), X = Application.GetRealHeight(289), BackgroundColor = 0xFF666666 };
                frame.AddChidren(tipLine1);
                RowLayout ok = new RowLayout { Y = Application.GetRealHeight(220), X = Application.GetRealWidth(291), Height = Application.GetRealHeight(80), Width = Application.GetRealWidth(289), BackgroundColor = 0xFFCCCCCC };
                frame.AddChidren(ok);
                Button okTip = new Button { TextID = MyInternationalizationString.confirm, TextSize = 18, TextColor = SkinStyle.Current.MusicTipTextColor };
                ok.AddChidren(okTip);
                okTip.MouseUpEventHandler += (sender1, e1) =>
                {
                    // Empty text or a name already listed does nothing and leaves the dialog open.
                    // Otherwise the name joins deviceName, so it cannot be added twice, gets its
                    // own row and becomes the selection. It reaches the device only when complete
                    // is pressed.
                    if (devicename.Text != "" && !deviceName.Contains(devicename.Text))
                    {
                        deviceName.Add(devicename.Text);
                        RowLayout customish = new RowLayout() { Height = Application.GetRealHeight(100), LineColor = SkinStyle.Current.MusicRowLayoutLineColor };
                        middle.AddChidren(customish);
                        Button customname1 = new Button { Height = Application.GetRealHeight(100), X = Application.GetRealWidth(30), TextAlignment = TextAlignment.LeftCenter, Text = devicename.Text };
                        customish.AddChidren(customname1);
                        customname1.MouseUpEventHandler += eventButton;
                        eventButton.Invoke(customname1, new MouseEventArgs());
                        window.Close();
                    }
                };
            };
        }
    }
}
