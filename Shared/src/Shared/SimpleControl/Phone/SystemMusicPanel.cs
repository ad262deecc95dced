/*
 * Builds a settings page for one music panel. Its header holds a name field that can be edited and
 * written to the device, and its body lists saved music models that the panel can be bound to or
 * unbound from. Renaming reads the loop info block from the device, patches the name into it,
 * writes it back and saves the new name locally. Binding and unbinding send a shared setting
 * buffer and then clear and rebuild the whole page. The rebuild reads the current binding in the
 * background and marks the bound model's button as selected. Device calls run on worker tasks, and
 * the UI changes that follow them go through Application.RunOnMainThread.
 */
using Newtonsoft.Json;
using Shared.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Shared.SimpleControl.CommonPage;

namespace Shared.SimpleControl.Phone
{
    public class SystemMusicPanel : FrameLayout
    {
        /// <summary>
        /// The back button expects this layout's parent to be a PageLayout when pressed. musicPanel
        /// gives the SubnetID and DeviceID used by every command here, and bp is only handed on
        /// when the page rebuilds itself.
        /// </summary>
        public void ShowSystemMusicPanel(MusicPanel musicPanel, Common bp)
        {
            RowLayout headView = new RowLayout();
            headView.Height = Application.GetRealHeight(100);
            headView.Width = LayoutParams.MatchParent;
            headView.BackgroundColor = SkinStyle.Current.MainColor;
            this.AddChidren(headView);

            Button buttonReturn = new Button();
            buttonReturn.Height = Application.GetRealHeight(90);
            buttonReturn.Width = Application.GetRealWidth(85);
            buttonReturn.UnSelectedImagePath = "Item/Back.png";
            buttonReturn.SelectedImagePath = "Item/BackSelected.png";
            buttonReturn.Gravity = Gravity.CenterVertical;
            buttonReturn.MouseUpEventHandler += delegate
            {
                PageLayout pageLayout = this.Parent as PageLayout;
                pageLayout.PageIndex--;
            };
            headView.AddChidren(buttonReturn);

            EditText textButton = new EditText();
            textButton.X = Application.GetRealWidth(30) + buttonReturn.Right;
            textButton.Height = Application.GetRealHeight(50);
            textButton.Width = Application.GetRealWidth(400);
            textButton.Text = musicPanel.Name;
            textButton.Gravity = Gravity.CenterVertical;
            textButton.TextAlignment = TextAlignment.Left;
            textButton.TextColor = SkinStyle.Current.TextColor1;
            textButton.SelectedBackgroundColor = SkinStyle.Current.SysEditBox;
            // The name field starts read-only, and the editor button switches it between editing
            // and saving.
            textButton.Enable = false;
            textButton.TextSize = 15;
            textButton.IsSelected = false;
            headView.AddChidren(textButton);

            Button editor = new Button();
            editor.X = Application.GetRealWidth(0);
            editor.Height = Application.GetRealHeight(90);
            editor.Width = Application.GetRealWidth(70);
            editor.UnSelectedImagePath = "Item/Editor.png";
            editor.SelectedImagePath = "Item/EditorSelected.png";
            editor.Gravity = Gravity.CenterVertical;
            editor.MouseUpEventHandler += delegate
            {
                // A selected editor means the user was editing, so this press saves: it locks the
                // field, shows loading and writes the name to the device. An unselected editor
                // only unlocks the field.
                if (editor.IsSelected)
                {
                    editor.IsSelected = textButton.IsSelected = ((View)textButton).Enable = false;
                    MainPage.Loading.Start();


                    // The trimmed name is encoded to GB2312 bytes here, on the UI thread, before
                    // the worker task starts.
                    byte[] remakeBytes = MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    Task.Run(() =>
                    {
                        // The current loop info block is read first, so the write below sends the
                        // device's own bytes back with only the name region changed. A null reply
                        // is reported as the device being offline.
                        byte[] reInfos = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, musicPanel.SubnetID, musicPanel.DeviceID, new byte[] { musicPanel.BigClass, musicPanel.MinClass, musicPanel.LoopID });
                        if (reInfos == null)
                        {
                            Application.RunOnMainThread(delegate
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }

                        // The name is fitted into a fixed 20-byte field: longer encodings are cut
                        // at 20 bytes and shorter ones are padded with zeros. Example: a 6-byte
                        // name fills bytes 0 to 5 and leaves bytes 6 to 19 zero.
                        byte[] tempNewBytes = new byte[20];
                        Array.Copy(remakeBytes, 0, tempNewBytes, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // The padded field overwrites reInfos from index 3, so bytes 3 to 22 carry
                        // the name and the bytes around them go back unchanged.
                        Array.Copy(tempNewBytes, 0, reInfos, 3, 20 < tempNewBytes.Length ? 20 : tempNewBytes.Length);
                        // Only a non-null reply counts as success. The local model then takes the
                        // new name and is saved through SaveEquipmentMessage with its LoopID as
                        // text.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, musicPanel.SubnetID, musicPanel.DeviceID, reInfos) != null)
                        {
                            Application.RunOnMainThread(delegate
                            {
                                musicPanel.Name = textButton.Text.Trim();
                                Shared.IO.FileUtils.SaveEquipmentMessage(musicPanel, musicPanel.LoopID + "");
                                MainPage.Loading.Hide();
                            });
                        }
                        else
                        {
                            // On failure the field keeps the typed text while musicPanel.Name
                            // keeps the old name.
                            Application.RunOnMainThread(delegate
                            {
                                new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
                else
                {
                    editor.IsSelected = textButton.IsSelected = ((View)textButton).Enable = true;
                }
            };
            headView.AddChidren(editor);

            // sendData is the 25-byte setting payload shared by every row's handlers on this build
            // of the page. Only bytes 0 to 2 are set below, so the rest go out as zeros. acBytes
            // is replaced by the device reply in the read at the end.
            byte[] sendData = new byte[25];
            byte[] acBytes = new byte[26];
            Button labAC = new Button();
            labAC.Width = Application.GetRealWidth(303);
            labAC.Height = Application.GetRealHeight(50);
            labAC.X = Application.GetRealWidth(60);
            labAC.Y = Application.GetRealHeight(100);
            labAC.TextID = R.MyInternationalizationString.MusicModel;
            labAC.TextAlignment = TextAlignment.Left;
            this.AddChidren(labAC);

            VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout();
            verticalScrolView.Width = Application.GetRealWidth(508);
            verticalScrolView.Height = Application.GetRealHeight(700);
            verticalScrolView.Y = labAC.Bottom + Application.GetRealHeight(5);
            verticalScrolView.Gravity = Gravity.CenterHorizontal;
            verticalScrolView.BackgroundColor = SkinStyle.Current.SysSubtitleView;
            this.AddChidren(verticalScrolView);

            // Keeps saved files whose names contain "Equipment_" and the name of either music
            // model type, and that split into exactly five parts on '_'.
            List<string> fileNames = FileUtils.ReadFiles(true).FindAll((fileName) =>
            {
                if (fileName.Contains("Equipment_"))
                {
                    if (fileName.Contains(DeviceType.MusicModel.ToString()) || fileName.Contains(DeviceType.A31MusicModel.ToString()))
                    {
                        string[] arr = fileName.Split('_');
                        if (arr.Length == 5)
                        {
                            return true;
                        }
                    }
                }
                return false;
            });
            int index = 0;
            foreach (string var in fileNames)
            {
                byte[] bytes = FileUtils.ReadFile(var);
                // Each matching file is read as UTF-8 JSON into a MusicModel. Its Name labels the
                // button, and the model is kept in Tag for the bind handler and the selection
                // pass.
                MusicModel musicModel = JsonConvert.DeserializeObject<MusicModel>(MyEncodingUTF8.GetString(bytes));
                Button btnEquipment = new Button();
                btnEquipment.Width = LayoutParams.MatchParent;
                btnEquipment.Height = Application.GetRealHeight(90);
                btnEquipment.TextAlignment = TextAlignment.Center;
                btnEquipment.Text = musicModel.Name;
                btnEquipment.Tag = musicModel;
                btnEquipment.BackgroundColor = SkinStyle.Current.ButtonColor;
                btnEquipment.SelectedBackgroundColor = SkinStyle.Current.SelectedColor;
                btnEquipment.Gravity = Gravity.CenterHorizontal;
                verticalScrolView.AddChidren(btnEquipment);
                // Rows start 10 design units down and are spaced by the button height plus 30. In
                // design units, index 2 starts at 10 + 2 × (90 + 30) = 250.
                btnEquipment.Y = Application.GetRealHeight(10) + index * (btnEquipment.Height + Application.GetRealHeight(30));
                index++;
                btnEquipment.MouseUpEventHandler += delegate
                {
                    // The selected state, set by the read at the end, decides the action. A
                    // selected button is the bound model, so pressing it offers to unbind; any
                    // other button offers to bind.
                    if (btnEquipment.IsSelected)
                    {
                        var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.CancelBinding), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                        alert.Show();
                        alert.ResultEventHandler += delegate (Alert sender2, bool e2) {
                            if (e2)
                            {
                                // Unbinding sends 255, 255 in place of a subnet and device
                                // address, with byte 0 as 0.
                                sendData[0] = 0;
                                sendData[1] = 255;
                                sendData[2] = 255;
                                Task.Run(() => {
                                    byte[] reFalg = Control.ControlBytesSendHasReturn(Command.SetMusicPanelSetting, musicPanel.SubnetID, musicPanel.DeviceID, sendData);
                                    Application.RunOnMainThread(delegate {
                                        // A null reply shows a failure alert, a first byte of 0xF8
                                        // shows a success alert, and any other reply shows none.
                                        // The page is rebuilt in all three cases.
                                        if (reFalg == null)
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        }
                                        else if (reFalg[0] == 0xF8)
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        }
                                        // Clears this layout and builds the panel again, so the
                                        // binding is read again.
                                        this.RemoveAll();
                                        ShowSystemMusicPanel(musicPanel, bp);
                                    });
                                });
                            }
                        };
                    }
                    else
                    {
                        var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.SureBindDevice), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                        alert.Show();
                        alert.ResultEventHandler += delegate (Alert sender2, bool e2) {
                            if (e2)
                            {
                                // The Tag set when the row was built is read as Common to get the
                                // chosen model's SubnetID and DeviceID for bytes 1 and 2.
                                Common selectedCommon = (Common)btnEquipment.Tag;
                                sendData[0] = 0;
                                sendData[1] = selectedCommon.SubnetID;
                                sendData[2] = selectedCommon.DeviceID;
                                Task.Run(() => {
                                    // An enable command with 1, 1, 0 goes out before the setting.
                                    // Its reply is not checked; only the setting reply decides the
                                    // alert.
                                    Control.ControlBytesSendHasReturn(Command.SetMusicPanelEnable, musicPanel.SubnetID, musicPanel.DeviceID, new byte[] { 1, 1, 0 });
                                    byte[] reFalg = Control.ControlBytesSendHasReturn(Command.SetMusicPanelSetting, musicPanel.SubnetID, musicPanel.DeviceID, sendData);
                                    Application.RunOnMainThread(delegate
                                    {
                                        if (reFalg == null)
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.OperationFailed), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        }
                                        else if (reFalg[0] == 0xF8)
                                        {
                                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.ThePerationWasSuccessful), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                                        }
                                        this.RemoveAll();
                                        ShowSystemMusicPanel(musicPanel, bp);
                                    });
                                });
                            }
                        };
                    }
                };

                Button lineBottom = new Button();
                lineBottom.Width = LayoutParams.MatchParent;
                lineBottom.Height = 1;
                lineBottom.BackgroundColor = SkinStyle.Current.MainColor;
                verticalScrolView.AddChidren(lineBottom);
            }
            Task.Run(() =>
            {
                // This runs after the list is built, so every model button already exists when the
                // reply is applied. It sends one zero byte, and reply bytes 2 and 3 are matched as
                // the bound address.
                acBytes = Control.ControlBytesSendHasReturn(Command.ReadMusicPanelSetting, musicPanel.SubnetID, musicPanel.DeviceID, new byte[1]);
                Application.RunOnMainThread(delegate
                {
                    // Only children whose exact type is Button and whose Tag is set are checked,
                    // which skips the untagged separator lines. A button whose SubnetID and
                    // DeviceID equal reply bytes 2 and 3 is selected. A null reply leaves every
                    // button unselected, so each press then offers to bind.
                    for (int i = 0; i < verticalScrolView.ChildrenCount; i++)
                    {
                        if (verticalScrolView.GetChildren(i).GetType() == typeof(Button))
                        {
                            Button button = (Button)verticalScrolView.GetChildren(i);
                            if (button.Tag != null)
                            {
                                Common common = (Common)button.Tag;
                                if (acBytes != null)
                                {
                                    if (acBytes[2] == common.SubnetID && acBytes[3] == common.DeviceID)
                                    {
                                        button.IsSelected = true;
                                    }
                                }
                            }
                        }
                    }
                });
            });
        }
    }
}
