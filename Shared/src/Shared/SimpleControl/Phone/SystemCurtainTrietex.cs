/*
 * Builds the screen for one curtain loop inside this frame. It has a header with a back button and
 * a rename field, a button that asks for a curtain-width check, and open, stop and close buttons.
 * Renaming reads the loop's info from the device, patches a fixed 20-byte name into that reply and
 * writes it back. Only after the device answers are the new name and file saved. The open, stop
 * and close buttons call UpdataStatus on background tasks. SystemCurtainTrietexShow adds every
 * child each time it runs, so one call per instance gives one set of controls.
 */
using System;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class SystemCurtainTrietex : FrameLayout
    {
        public SystemCurtainTrietex()
        {
        }

        /// <summary>
        /// Everything is created here, and the open, stop or close highlight starts from
        /// curtainTrietex.Status.
        /// </summary>
        public void SystemCurtainTrietexShow(CurtainTrietex curtainTrietex, Common common)
        {
            RowLayout control = new RowLayout() { Height = Application.GetRealHeight(100), Width = LayoutParams.MatchParent, BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(control);

            Button btn = new Button() { X = Application.GetRealWidth(0), Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png", Gravity = Gravity.Left | Gravity.CenterVertical };
            btn.MouseUpEventHandler += delegate
            {
                // Going back lowers the parent's page index by one, so this frame must sit
                // directly inside a PageLayout.
                PageLayout parent = this.Parent as PageLayout;
                parent.PageIndex--;
            };
            control.AddChidren(btn);

            // The name field starts disabled and is made editable only by the editor button below.
            EditText textButton = new EditText() { X = Application.GetRealWidth(30) + btn.Right, Height = Application.GetRealHeight(50), Width = Application.GetRealWidth(400), Text = curtainTrietex.Name, Gravity = Gravity.Left | Gravity.CenterVertical, TextAlignment = TextAlignment.Left, BackgroundColor = SkinStyle.Current.Transparent, SelectedBackgroundColor = SkinStyle.Current.SysEditBox, TextColor = SkinStyle.Current.TextColor1, Enable = false };
            control.AddChidren(textButton);

            //编辑
            Button editor = new Button() { X = Application.GetRealWidth(520), Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(70), UnSelectedImagePath = "Item/Editor.png", SelectedImagePath = "Item/EditorSelected.png", Gravity = Gravity.Left | Gravity.CenterVertical };
            control.AddChidren(editor);
            editor.MouseUpEventHandler += delegate
            {
                // The editor button works as a toggle: the first tap makes the field editable, and
                // a tap while it is selected commits the name.
                if (editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    // Editing is switched off before the text is encoded, so the bytes sent match
                    // the text that is later saved as the name.
                    editor.IsSelected = textButton.IsSelected = textButton.Enable = false;
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // The current loop info is read first so the write-back can resend every
                        // other field as the device reported it. The request carries big class,
                        // min class and loop ID.
                        byte[] read = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.BigClass, curtainTrietex.MinClass, curtainTrietex.LoopID });
                        if (read == null)
                        {
                            // If the read gets no reply, nothing is written, the alert is shown
                            // and the loading indicator is hidden.
                            Application.RunOnMainThread(() => { new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show(); MainPage.Loading.Hide(); });
                            return;
                        }

                        // The name occupies exactly 20 bytes. A 6-byte name fills bytes 0–5 and
                        // leaves 6–19 as zero, while a 25-byte name keeps only its first 20 bytes.
                        byte[] nameBytes = new byte[20];
                        Array.Copy(remakeBytes, 0, nameBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // The padded name replaces bytes 3 to 22 of the read reply. The first
                        // three bytes and anything after byte 22 are resent unchanged.
                        Array.Copy(nameBytes, 0, read, 3, 20 < nameBytes.Length ? 20 : nameBytes.Length);
                        // The model's Name and the saved file change only when the device
                        // acknowledges the write. On failure the model keeps its old name even
                        // though the field still shows the edited text.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, curtainTrietex.SubnetID, curtainTrietex.DeviceID, read) != null)
                            Application.RunOnMainThread(() => { curtainTrietex.Name = textButton.Text.Trim(); FileUtils.SaveEquipmentMessage(curtainTrietex, curtainTrietex.LoopID.ToString()); MainPage.Loading.Hide(); });
                        else
                            Application.RunOnMainThread(() => { new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show(); MainPage.Loading.Hide(); });
                    });
                }
                else
                    textButton.IsSelected = editor.IsSelected = textButton.Enable = true;
            };

            //检查布幕宽度
            FrameLayout frameLayout = new FrameLayout() { Y = Application.GetRealHeight(100), Height = Application.GetRealHeight(700), Width = LayoutParams.MatchParent };
            this.AddChidren(frameLayout);
            Button btnCheckCurtainWidth = new Button() { Width = Application.GetRealHeight(500), Height = Application.GetRealHeight(60), X = Application.GetRealWidth(70), Y = Application.GetRealHeight(60), Radius = 5, BorderWidth = 2, BorderColor = SkinStyle.Current.White20Transparent, TextID = R.MyInternationalizationString.CheckCurtianWidth, TextAlignment = TextAlignment.Center | TextAlignment.Middle };
            frameLayout.AddChidren(btnCheckCurtainWidth);
            btnCheckCurtainWidth.MouseUpEventHandler += delegate
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.ConfirmCheckCurtianWidth), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                alert.Show();
                // The alert's buttons are Cancel and then Confirm, and only a true result sends
                // the command.
                alert.ResultEventHandler += delegate (Alert sender_alert, bool e_alert)
                {
                    if (e_alert)
                    {
                        // The payload uses ProgressLoopID, not LoopID, followed by 0xEE. It is
                        // sent with SendCount.Three and a null callback, so no reply is handled
                        // and the screen does not change.
                        Control.ControlBytesSend(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.ProgressLoopID, 0xEE }, SendCount.Three, null);
                    }
                };
            };

            //测试布幕
            Button btnCriminalizeNet = new Button() { Width = Application.GetRealWidth(394), Height = Application.GetRealHeight(64), X = Application.GetRealWidth(30), Y = btnCheckCurtainWidth.Bottom + Application.GetRealHeight(40), TextID = R.MyInternationalizationString.CurtainTest, TextAlignment = TextAlignment.Left | TextAlignment.Middle };
            frameLayout.AddChidren(btnCriminalizeNet);
            
            Button btnOpenCurtain = new Button() { Width = Application.GetMinRealAverage(124), Height = Application.GetMinRealAverage(124), X = Application.GetRealWidth(50), Y = btnCriminalizeNet.Bottom, UnSelectedImagePath = "Curtain/CurtainOpen.png", SelectedImagePath = "Curtain/CurtainOpenSelected.png" };
            frameLayout.AddChidren(btnOpenCurtain);
            Button btnStopCurtain = new Button() { Width = Application.GetMinRealAverage(124), Height = Application.GetMinRealAverage(124), X = Application.GetRealWidth(258), Y = btnOpenCurtain.Y, UnSelectedImagePath = "Curtain/CurtainTimeOut.png", SelectedImagePath = "Curtain/CurtainTimeOutSelected.png" };
            frameLayout.AddChidren(btnStopCurtain);
            // The close button's X is GetRealWidth(640) minus the open button's right edge. Its
            // own right edge therefore lands at GetRealWidth(640) − GetRealWidth(50), mirroring
            // the open button's left margin.
            Button btnCloseCurtain = new Button() { Width = Application.GetMinRealAverage(124), Height = Application.GetMinRealAverage(124), X = Application.GetRealWidth(640) - btnOpenCurtain.Right, Y = btnOpenCurtain.Y, UnSelectedImagePath = "Curtain/CurtainClose.png", SelectedImagePath = "Curtain/CurtainCloseSelected.png" };
            frameLayout.AddChidren(btnCloseCurtain);

            // The three labels reuse their icons' X positions and share one Y just below the open
            // button.
            Button titleOpenCurtain = new Button() { Width = Application.GetRealWidth(124), Height = Application.GetRealHeight(30), X = btnOpenCurtain.X, Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5), TextID = R.MyInternationalizationString.Open, TextColor = SkinStyle.Current.TextColor1 };
            frameLayout.AddChidren(titleOpenCurtain);
            Button titleStopCurtain = new Button() { Width = Application.GetRealWidth(124), Height = Application.GetRealHeight(30), X = btnStopCurtain.X, Y = titleOpenCurtain.Y, TextID = R.MyInternationalizationString.Stop, TextColor = SkinStyle.Current.TextColor1 };
            frameLayout.AddChidren(titleStopCurtain);
            Button titleCloseCurtain = new Button() { Width = Application.GetRealWidth(124), Height = Application.GetRealHeight(30), X = btnCloseCurtain.X, Y = titleOpenCurtain.Y, TextID = R.MyInternationalizationString.Close2, TextColor = SkinStyle.Current.TextColor1 };
            frameLayout.AddChidren(titleCloseCurtain);

            // The three buttons act as a radio group: each handler selects itself and clears the
            // other two.
            btnOpenCurtain.MouseUpEventHandler += delegate
            {
                // The highlight changes at once and is not undone if UpdataStatus later shows the
                // not-online alert.
                btnOpenCurtain.IsSelected = true;
                btnStopCurtain.IsSelected = false;
                btnCloseCurtain.IsSelected = false;
                // The blocking send runs on a pool thread so the UI thread is not held while
                // waiting for the device's reply.
                System.Threading.Tasks.Task.Run(() => UpdataStatus(curtainTrietex, (byte)CurtainStatus.Open));
            };
            btnStopCurtain.MouseUpEventHandler += delegate
            {
                btnStopCurtain.IsSelected = true;
                btnCloseCurtain.IsSelected = false;
                btnOpenCurtain.IsSelected = false;
                System.Threading.Tasks.Task.Run(() => UpdataStatus(curtainTrietex, (byte)CurtainStatus.Stop));
            };
            btnCloseCurtain.MouseUpEventHandler += delegate
            {
                btnCloseCurtain.IsSelected = true;
                btnStopCurtain.IsSelected = false;
                btnOpenCurtain.IsSelected = false;
                System.Threading.Tasks.Task.Run(() => UpdataStatus(curtainTrietex, (byte)CurtainStatus.Close));
            };

            // Any status other than these three leaves all three buttons unselected.
            switch (curtainTrietex.Status)
            {
                case CurtainStatus.Open:
                    btnOpenCurtain.IsSelected = true;
                    break;
                case CurtainStatus.Close:
                    btnCloseCurtain.IsSelected = true;
                    break;
                case CurtainStatus.Stop:
                    btnStopCurtain.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// Runs on the calling thread and blocks until the device replies or the send gives up.
        /// The status is a CurtainStatus value as a byte: it is sent as is and, once the device
        /// confirms, stored back as CurtainStatus.
        /// </summary>
        private static void UpdataStatus(CurtainTrietex curtainTrietex, byte status)
        {
            // The payload is the loop ID followed by the status byte. A null reply only shows the
            // alert, and the model's Status is left unchanged.
            if (Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainTrietex.SubnetID, curtainTrietex.DeviceID, new byte[] { curtainTrietex.LoopID, status }) == null)
                Application.RunOnMainThread(() =>
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                });
            else
            {
                // The model is updated and saved on the main thread, the same way the rename path
                // does it, so both writers touch curtainTrietex from one thread.
                Application.RunOnMainThread(() =>
                {
                    curtainTrietex.Status = (CurtainStatus)status;
                    FileUtils.SaveEquipmentMessage(curtainTrietex, curtainTrietex.LoopID.ToString());
                });
            }
        }
    }
}
