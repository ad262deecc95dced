/*
 * Shows a phone page listing each panel in YIPanel.yIPaneList, where every row can be opened,
 * renamed or deleted. Show builds a header with a back button and a scrolling area, then
 * RefreshView fills that area with one row per panel. A rename checks the new name for emptiness
 * and duplicates, stores it on the panel, sends it to the device on a background task, then builds
 * and shows a fresh page on the main thread. A delete removes the panel's saved file and its list
 * entry, then redraws the rows in place.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
namespace SmartHome.UI.SimpleControl.Phone
{
    using Shared;
    using System;

    /// <summary>
    /// A full-page FrameLayout. Callers add it to a parent before calling Show, as the rename path
    /// does at its end.
    /// </summary>
    public class PanelListPage : FrameLayout
    {
        /// <summary>
        /// Builds the fixed layout once and then fills the rows. A second call would stack a second
        /// header and list on top of the first.
        /// </summary>
        public void Show()
        {
            BackgroundColor = SkinStyle.Current.MusicTopFrameLayout;
            FrameLayout topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            // The header is added and sized before the list area, because the list area takes its
            // Y from the header's Bottom.
            AddChidren(topFrameLayout);

            Button titleButton = new Button()
            {

                TextID = MyInternationalizationString.panellist,
                TextColor = SkinStyle.Current.MusicTextColor,
                TextSize = 17f,
            };
            topFrameLayout.AddChidren(titleButton);


            Button backButton = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(backButton);
            // Going back only detaches this page from its parent. Any panel changes already sit in
            // the shared list, so nothing else is saved here.
            backButton.MouseDownEventHandler += delegate (object sender,MouseEventArgs e)
            {
                RemoveFromParent();
            };

            Button rightbutton = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
            };
            topFrameLayout.AddChidren(rightbutton);

            // Placed directly under the header, whose bottom is at real height 36 + 90 = 126
            // units.
            FrameLayout middleFrameLayout = new FrameLayout()
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(1010),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout,
            };
            AddChidren(middleFrameLayout);
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middleFrameLayout.AddChidren(middle);
            RefreshView(middle);
        }
        /// <summary>
        /// Rebuilds every row from the shared panel list. Show calls it on first display, and each
        /// delete calls it again so the rows match the list.
        /// </summary>
        private void RefreshView(VerticalScrolViewLayout middle)
        {
            // Without clearing first, a redraw after a delete would append a second copy of every
            // remaining row.
            middle.RemoveAll();

            for (int i = 0; i < YIPanel.yIPaneList.Count; i++)
            {
                // Copied into a local on each pass because the handlers below capture it. If they
                // used i instead, every handler would see the final value of i, which equals Count
                // and lies outside the list.
                YIPanel yipanel = YIPanel.yIPaneList[i];
                RowLayout linerA = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                };
                middle.AddChidren(linerA);
                Button panelname = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Height = Application.GetRealHeight(100),
                    X = Application.GetRealWidth(20),
                    Gravity = Gravity.CenterVertical,
                    Text = yipanel.Name,
                    TextAlignment = TextAlignment.CenterLeft,
                };
                linerA.AddChidren(panelname);

                Button renameButton = new Button()
                {
                    Height = Application.GetRealHeight(90),
                    Width = Application.GetRealWidth(70),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png",
                    Gravity = Gravity.CenterVertical,
                    X = Application.GetRealWidth(525),
                };
                linerA.AddChidren(renameButton);

                renameButton.MouseUpEventHandler += delegate (object sender,MouseEventArgs e)
                {
                    // The layout is stacked top to bottom: an 80-unit title bar, the text box 55
                    // units below it, and an 80-unit button bar fixed to the bottom edge.
                    Dialog dialog = new Dialog()
                    {
                        Height = Application.GetRealHeight(350),
                        Width = Application.GetRealWidth(520),
                        BackgroundColor = 0xffffffff,
                    };

                    Button t1 = new Button()
                    {
                        Gravity = Gravity.CenterHorizontal,
                        Width = Application.GetRealWidth(520),
                        Height = Application.GetRealHeight(80),
                        TextID = MyInternationalizationString.thename,
                        TextSize=16,
                        BackgroundColor=0xff838383,
                    };
                    dialog.AddChidren(t1);


                    // Starts with the panel's current name, so the user edits it rather than
                    // retyping it.
                    EditText yipanelTextBox = new EditText()
                    {
                        Y = t1.Bottom+ Application.GetRealHeight(55),
                        Width = Application.GetRealWidth(460),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Radius = (uint)Application.GetRealHeight(2),
                        Text = yipanel.Name,
                        BorderWidth = 1,
                        BorderColor = 0xff838383,
                        TextColor = 0xff838383,
                        TextAlignment = TextAlignment.Center,

                    };
                    dialog.AddChidren(yipanelTextBox);

                    FrameLayout flagA = new FrameLayout()
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(80),
                        Y = dialog.Height - Application.GetRealHeight(80)
                    };
                    dialog.AddChidren(flagA);
                    Button buttonDialogCancel = new Button()
                    {
                        TextID = MyInternationalizationString.cancel,
                        TextSize=16,
                        Width = Application.GetRealWidth(259),
                        Height = Application.GetRealHeight(80),
                        BackgroundColor=0xff838383,
                    };
                    flagA.AddChidren(buttonDialogCancel);
                    buttonDialogCancel.MouseUpEventHandler += delegate (object sender1,MouseEventArgs e1)
                    {
                        dialog.Close();
                    };

                    // A thin 2-unit divider between Cancel and OK. OK takes its X from this
                    // divider's Right, so changing Cancel's width moves both.
                    Button lineButton = new Button()
                    {
                        Width = Application.GetRealWidth(2),
                        Height = Application.GetRealHeight(80),
                        X = buttonDialogCancel.Right,
                    };
                    flagA.AddChidren(lineButton);

                    Button buttonDialogOK = new Button()
                    {
                        X = lineButton.Right,
                        TextID = MyInternationalizationString.confirm,
                        TextSize=16,
                        BackgroundColor=0xff838383,
                        Width = Application.GetRealWidth(260),
                        Height = Application.GetRealHeight(80),

                    };
                    flagA.AddChidren(buttonDialogOK);
                    buttonDialogOK.MouseUpEventHandler += delegate (object sender1,MouseEventArgs e1)
                    {
                        // Trimmed, so input made only of spaces counts as empty and triggers the
                        // alert below.
                        string Name = yipanelTextBox.Text.Trim();
                        if (string.IsNullOrEmpty(Name) == true)
                        {
                            Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterLogicName), Language.StringByID(MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                        // The search covers every panel, this one included. Confirming without
                        // changing the name therefore shows the Rename alert, and the dialog stays
                        // open.
                        if (YIPanel.yIPaneList.Find(yIPanel => yIPanel.Name == Name) != null)
                        {
                            Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.Rename), Language.StringByID(MyInternationalizationString.Close));
                            alert.Show();
                            return;
                        }
                        // The name is set before the task starts so the background send encodes
                        // the new name. Only this panel object is updated; the label on this row
                        // is not.
                        yipanel.Name = Name;
                        dialog.Close();
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                // The name goes into a fixed 20-byte field. "Hall" fills 4 bytes
                                // and leaves 16 zeros. A name that encodes to 25 bytes is cut to
                                // its first 20 bytes, which can split a multi-byte character.
                                byte[] buffer = new byte[20];
                                byte[] strByte = Encoding.UTF8.GetBytes(yipanel.Name);
                                Array.Copy(strByte, 0, buffer, 0, strByte.Length > 20 ? 20 : strByte.Length);
                                // Sends to the panel addressed by its subnet and device IDs,
                                // passing SendCount.Three and no extra argument.
                                Control.ControlBytesSend(Command.YIPanelName, yipanel.SubnetID, yipanel.DeviceID, buffer, SendCount.Three, null);
                            }
                            catch
                            {

                            }
                            finally
                            {
                                // Runs whether or not the send threw, so the list is rebuilt every
                                // time. The UI work is moved to the main thread because this code
                                // runs on a pool thread.
                                Application.RunOnMainThread(() =>
                                {
                                    // Sets DevicePageView to index 0, adds and shows a new
                                    // PanelListPage, then sets index 1. The new page reads the
                                    // list afresh, so its rows show the updated name.
                                    Shared.SimpleControl.Phone.UserMiddle.DevicePageView.PageIndex = 0;
                                    PanelListPage panelListPage = new PanelListPage();
                                    Shared.SimpleControl.Phone.UserMiddle.DevicePageView.AddChidren(panelListPage);
                                    panelListPage.Show();
                                    Shared.SimpleControl.Phone.UserMiddle.DevicePageView.PageIndex = 1;
                                });
                            }
                        });
                    };
                    Button lineButtonOK = new Button()
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(2),
                        BackgroundColor = 0xff121212,
                    };
                    flagA.AddChidren(lineButtonOK);

                    dialog.Show();
                };
                // One handler is attached to both the row and its label, so a tap on either opens
                // the panel. YIPanel.Current is set before Show, and the label's text is passed
                // on, which is the name as it was when the row was built.
                EventHandler<MouseEventArgs> openPanel = (sender, e) =>
                {
                    YIPanel.Current = yipanel;
                    CurrentYiPanel currentYiPanel = new CurrentYiPanel();
                    MainPage.MainFrameLayout.AddChidren(currentYiPanel);
                    currentYiPanel.Show(yipanel, panelname.Text);
                };
                linerA.MouseUpEventHandler += openPanel;
                panelname.MouseUpEventHandler += openPanel;

                Button delbtn = new Button()
                {
                    BackgroundColor = 0xffff0000,
                    Text = Language.StringByID(MyInternationalizationString.del),
                };
                // Attached as the row's right-side view rather than as a normal child, unlike the
                // other buttons.
                linerA.AddRightView(delbtn);
                delbtn.MouseUpEventHandler += delegate (object sender,MouseEventArgs e)
                {

                    // The file name joins the two IDs. Subnet 1 and device 12 give
                    // "Equipment_YIPanel_1_12". The file is removed first, then the list entry,
                    // then the rows are redrawn.
                    Shared.IO.FileUtils.DeleteFile("Equipment_YIPanel_" + yipanel.SubnetID.ToString() + "_" + yipanel.DeviceID.ToString());
                    YIPanel.yIPaneList.Remove(yipanel);
                    // Redraws into the same scroll view passed in, so the page stays open and only
                    // its rows change.
                    RefreshView(middle);

                };
            }
        }
    }
}
