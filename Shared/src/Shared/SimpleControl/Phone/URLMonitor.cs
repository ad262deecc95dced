/*
 * Lists saved URL cameras and lets the user add, edit, delete and play them. ShowVideoMonitoring
 * loads a MonitorInfo for each path in MonitorInfo.FilePathList and builds a card for it: the name
 * comes from the path, plus an edit icon and a play button. The play button moves a UrlMonitor
 * view into a Dialog and starts it. addURLMonitor opens a form dialog, filled from the stored
 * entry when a path is given. Saving validates the input, checks for name clashes with
 * FileUtils.Exists, stores the entry through Add or ReEdit, then calls back into
 * ShowVideoMonitoring. Entries are keyed as "MonitorInfo_" plus the trimmed name.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;
using Application = Shared.Application;

namespace Shared.SimpleControl.Phone
{
    public class URLMonitor : FrameLayout
    {
        /// <summary>
        /// Written into each saved entry's Type field when the form is saved.
        /// </summary>
        private String type = "URL";
        public URLMonitor()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Both the add button and each edit icon pass this method itself as the callback. Saving
        /// or deleting in the form runs it again.
        /// </summary>
        public void ShowVideoMonitoring()
        {
            // Head
            FrameLayout URLMonitoringHead = new FrameLayout() { Height = Application.GetRealHeight(126), BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(URLMonitoringHead);

            Button URLMonitoringTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.VideoMonitoring),
                TextSize = 19,
                Y = Application.GetRealHeight(10),
                TextColor = SkinStyle.Current.TextColor1,
            };
            URLMonitoringHead.AddChidren(URLMonitoringTitle);

            Button URLMonitoringHeadBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Y = Application.GetRealHeight(35)
            };
            URLMonitoringHead.AddChidren(URLMonitoringHeadBack);
            URLMonitoringHeadBack.MouseUpEventHandler += (sender, e) =>
            {
                // Back detaches this layout from its parent. It does not change any page index.
                this.RemoveFromParent();
            };

            Button URLMonitoringAdd = new Button()
            {
                Width = Application.GetRealWidth(55),
                Height = Application.GetRealHeight(55),
                UnSelectedImagePath = "Item/+.png",
                SelectedImagePath = "Item/+.png",
                Y = Application.GetRealHeight(55),
                X = Application.GetRealWidth(560),
            };
            URLMonitoringHead.AddChidren(URLMonitoringAdd);
            URLMonitoringAdd.MouseUpEventHandler += (sender, e) =>
            {
                // A null path opens the form in add mode: no delete button, and the title keeps
                // URLCameraInfomation.
                addURLMonitor(ShowVideoMonitoring, null);
            };

            VerticalScrolViewLayout URLMonitoringListBody = new VerticalScrolViewLayout()
            {
                Y = URLMonitoringHead.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(URLMonitoringListBody);
            // A path whose GetMonitorByFilePath returns null is skipped and gets no card.
            foreach (var monitorFilePath in MonitorInfo.FilePathList)
            {
                MonitorInfo monitor = MonitorInfo.GetMonitorByFilePath(monitorFilePath);
                if (monitor != null)
                {

                    FrameLayout URLMonitoringItem = new FrameLayout() { Height = Application.GetRealHeight(355), BackgroundImagePath = "Monitor/Monitor_door.png" };
                    URLMonitoringListBody.AddChidren(URLMonitoringItem);

                    FrameLayout URLMonitoringSplitLine = new FrameLayout() { Y = URLMonitoringItem.Bottom, BackgroundColor = SkinStyle.Current.Black50Transparent, Height = Application.GetRealHeight(5) };
                    URLMonitoringListBody.AddChidren(URLMonitoringSplitLine);

                    // The card label is the piece of the path after the first underscore. Example:
                    // "MonitorInfo_Door" shows "Door", and "MonitorInfo_Front_Door" shows "Front".
                    Button URLMonitoringName = new Button()
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(70),
                        Text = monitorFilePath.Split('_')[1],
                        TextAlignment = TextAlignment.CenterLeft,
                        X = Application.GetRealWidth(35),
                    };
                    URLMonitoringItem.AddChidren(URLMonitoringName);

                    Button URLMonitoringEditIcon = new Button()
                    {
                        Width = Application.GetRealWidth(43),
                        Height = Application.GetRealHeight(43),
                        UnSelectedImagePath = "Monitor/Monitor_edit.png",
                        SelectedImagePath = "Monitor/Monitor_edit_on.png",
                        Y = Application.GetRealHeight(16),
                        X = Application.GetRealWidth(568),
                    };
                    URLMonitoringItem.AddChidren(URLMonitoringEditIcon);
                    // Passing this card's path opens the form in edit mode, prefilled from the
                    // stored entry.
                    URLMonitoringEditIcon.MouseUpEventHandler += (sender1, e1) =>
                    {
                        addURLMonitor(ShowVideoMonitoring, monitorFilePath);
                    };

                    // One UrlMonitor per card is created when the list is built and reused on
                    // every play. It holds the credentials and URL that the entry had at build
                    // time.
                    UrlMonitor urlMonitor = new UrlMonitor()
                    {
                        UserName = monitor.UserName,
                        Password = monitor.Password,
                        URL = monitor.URL
                    };

                   
                        Button monitorPlay = new Button()
                        {
                            Width = Application.GetRealHeight(139),
                            Height = Application.GetRealHeight(139),
                            UnSelectedImagePath = "Monitor/Monitor_play.png",
                            SelectedImagePath = "Monitor/Monitor_play_on.png",
                            X = Application.GetRealWidth(251),
                            Y = Application.GetRealHeight(130),
                        };
                        URLMonitoringItem.AddChidren(monitorPlay);
                      
                        // Mouse-down only highlights the button. The player opens on mouse-up,
                        // which also clears the highlight.
                        monitorPlay.MouseDownEventHandler += (sender, e) =>
                        {
                            monitorPlay.IsSelected = true;
                        };
                        monitorPlay.MouseUpEventHandler += (sender, e) =>
                        {
                            monitorPlay.IsSelected = false;

                            // The same UrlMonitor instance is reused, so it is detached from any
                            // earlier parent before being added to the new dialog.
                            urlMonitor.RemoveFromParent();
                            // Create dialog
                            Dialog diaLog = new Dialog();
                            // The dialog is shown first. The player view and close control are
                            // then added to it, and Start runs last.
                            diaLog.Show();
                            diaLog.AddChidren(urlMonitor);

                            // Back button
                            FrameLayout tempBackFrame = new FrameLayout()
                            {
                                Width = Application.GetRealWidth(39),
                                Height = Application.GetRealHeight(50),
                                BackgroundColor = 0x22FF0000,
                                X = Application.GetRealWidth(75),
                                Y = Application.GetRealHeight(1054),
                            };
                            diaLog.AddChidren(tempBackFrame);

                            Button tempBack = new Button()
                            {
                                Width = Application.GetRealWidth(39),
                                Height = Application.GetRealHeight(50),
                                UnSelectedImagePath = "Monitor/Monitor_close.png",
                                SelectedImagePath = "Monitor/Monitor_close_on.png",
                                X = Application.GetRealWidth(1),
                                Y = Application.GetRealHeight(1)
                            };
                            tempBackFrame.AddChidren(tempBack);
                            // The dialog closes on mouse-down of the close button, not on
                            // mouse-up.
                            tempBack.MouseDownEventHandler += (o, ev) =>
                            {
                                tempBack.IsSelected = true;
                                diaLog.Close();
                            };
                            tempBack.MouseUpEventHandler += (o, ev) =>
                            {
                                tempBack.IsSelected = false;
                            };
                            urlMonitor.Start();


                        };
                                    

                }
            }

        }

        /// <summary>
        /// monitorFilePath picks the form mode. A path that resolves to a stored entry prefills the
        /// fields and, when non-empty, adds a delete button. A lookup that returns null falls back
        /// to a new empty MonitorInfo.
        /// </summary>
        private void addURLMonitor(Action showMonitorList, String monitorFilePath = "")
        {
            // The loaded entry's Name, URL, UserName and Password fill the edit boxes below.
            MonitorInfo monitorInfo = MonitorInfo.GetMonitorByFilePath(monitorFilePath);
            if (monitorInfo == null)
            {
                monitorInfo = new MonitorInfo();
            }
            Dialog visoDialog = new Dialog();
            FrameLayout visoDialogBody = new FrameLayout()
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(550),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.SubtitleView,
                Gravity = Gravity.Center_Horizontal
            };
            visoDialog.AddChidren(visoDialogBody);

            Button addVideoMonitoringDialogboxTitle = new Button()
            {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = MyInternationalizationString.URLCameraInfomation,
                TextAlignment = TextAlignment.Center
            };
            visoDialogBody.AddChidren(addVideoMonitoringDialogboxTitle);

            FrameLayout middleFrame = new FrameLayout()
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(390),
                Y = addVideoMonitoringDialogboxTitle.Bottom
            };
            visoDialogBody.AddChidren(middleFrame);

            Button monitorName = new Button()
            {
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(20),
                Y = Application.GetRealHeight(20),
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor,
                TextID = MyInternationalizationString.PleaseEnterMonitorName
            };
            middleFrame.AddChidren(monitorName);

            EditText etName = new EditText()
            {
                Y = monitorName.Y,
                X = monitorName.Right + Application.GetRealWidth(10),
                Width = Application.GetRealWidth(340),
                Height = Application.GetRealHeight(60),
                Radius = 3,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                BorderWidth = 1,
                Text = monitorInfo.Name,
                TextAlignment = TextAlignment.Center

            };
            middleFrame.AddChidren(etName);

            Button monitorURL = new Button()
            {
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(20),
                Y = etName.Bottom + Application.GetRealHeight(20),
                TextID = MyInternationalizationString.URL,
                TextAlignment = TextAlignment.CenterLeft,
                TextColor = SkinStyle.Current.TextColor
            };
            middleFrame.AddChidren(monitorURL);

            EditText etURL = new EditText()
            {
                Y = monitorURL.Y,
                X = monitorURL.Right + Application.GetRealWidth(10),
                Width = Application.GetRealWidth(340),
                Height = Application.GetRealHeight(110),
                Radius = 3,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                BorderWidth = 1,
                TextAlignment = TextAlignment.Center,
                Text = monitorInfo.URL
            };
            middleFrame.AddChidren(etURL);

            #region 
            Button UserName = new Button()
            {
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(20),
                Y = etURL.Bottom + Application.GetRealHeight(20),
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 13,
                TextColor = SkinStyle.Current.TextColor,
                TextID = MyInternationalizationString.EmailAccout
            };
            middleFrame.AddChidren(UserName);

            EditText UsernameEdit = new EditText()
            {
                Y = UserName.Y,
                X = UserName.Right + Application.GetRealWidth(10),
                Width = Application.GetRealWidth(340),
                Height = Application.GetRealHeight(60),
                Radius = 3,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                BorderWidth = 1,
                TextAlignment = TextAlignment.Center,
                Text = monitorInfo.UserName,
            };
            middleFrame.AddChidren(UsernameEdit);

            Button Password = new Button()
            {
                Width = Application.GetRealWidth(110),
                Height = Application.GetRealHeight(60),
                X = Application.GetRealWidth(20),
                Y = UserName.Bottom + Application.GetRealHeight(20),
                TextAlignment = TextAlignment.CenterLeft,
                TextSize = 13,
                TextColor = SkinStyle.Current.TextColor,
                TextID = MyInternationalizationString.PASSWORD,
            };
            middleFrame.AddChidren(Password);

            EditText PasswordEdit = new EditText()
            {
                Y = Password.Y,
                X = Password.Right + Application.GetRealWidth(10),
                Width = Application.GetRealWidth(340),
                Height = Application.GetRealHeight(60),
                Radius = 3,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                BorderWidth = 1,
                TextAlignment = TextAlignment.Center,
                Text = monitorInfo.Password,
            };
            middleFrame.AddChidren(PasswordEdit);
            #endregion

            // Placed 89 units above the bottom of the 550-high body, so the 90-high footer fills
            // its bottom edge.
            FrameLayout dialogboxFooterLayout = new FrameLayout()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = visoDialogBody.Height - Application.GetRealHeight(89)
            };
            visoDialogBody.AddChidren(dialogboxFooterLayout);

            Button cancel = new Button()
            {
                Width = Application.GetRealWidth(119),
                Height = LayoutParams.MatchParent,
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                SelectedImagePath = "Item/PositioningDialogBack.png"
            };
            dialogboxFooterLayout.AddChidren(cancel);
            cancel.MouseUpEventHandler += (sender1, e1) =>
            {
                visoDialog.Close();

            };
            Button seperatorLine = new Button()
            {
                Width = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = cancel.Right
            };
            dialogboxFooterLayout.AddChidren(seperatorLine);
            //确认
            Button sure = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = LayoutParams.MatchParent,
                X = seperatorLine.Right,
                TextID = MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.Center,
                Radius = 1
            };

            dialogboxFooterLayout.AddChidren(sure);
            // In edit mode the SAVE button shrinks from 400 to 200 wide to make room for a
            // separator and delete button. The footer then sums to 119 + 1 + 200 + 1 + 199 = 520,
            // the body width.
            if (!String.IsNullOrEmpty(monitorFilePath))
            {
                addVideoMonitoringDialogboxTitle.TextID = MyInternationalizationString.ChangeInformation;
                sure.Width = Application.GetRealWidth(200);
                Button seperatorLine2 = new Button()
                {
                    Width = 1,
                    Height = LayoutParams.MatchParent,
                    BackgroundColor = SkinStyle.Current.White20Transparent,
                    X = sure.Right
                };
                dialogboxFooterLayout.AddChidren(seperatorLine2);

                Button delete = new Button()
                {
                    Width = Application.GetRealWidth(199),
                    Height = cancel.Height,
                    X = seperatorLine2.Right,
                    Y = cancel.Y,
                    TextID = MyInternationalizationString.Delete,
                    TextAlignment = TextAlignment.Center
                };
                dialogboxFooterLayout.AddChidren(delete);
                delete.MouseUpEventHandler += (sender, e) =>
                {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipDeleteRoomMessage)
                                            , Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                    // Only a confirmed alert (e2 true) removes the stored entry, rebuilds the list
                    // and closes the form. Cancelling leaves the form open.
                    alert.ResultEventHandler += (sender2, e2) =>
                    {
                        if (e2)
                        {

                            MonitorInfo.Remove(monitorFilePath);
                            showMonitorList.Invoke();
                            visoDialog.Close();
                        }
                    };
                    alert.Show();
                };

            }
            sure.MouseUpEventHandler += (sender1, e1) =>
            {
                // Name and URL must be non-blank after trimming. User name and password may be
                // left empty.
                if (String.IsNullOrEmpty(etName.Text.Trim()) || String.IsNullOrEmpty(etURL.Text.Trim()))
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseWriteTheCompleteContent), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }

                // The storage key comes from the trimmed name. Example: a name of " Door " gives
                // "MonitorInfo_Door".
                String monitorFileNameFilePath = typeof(MonitorInfo).Name + "_" + etName.Text.Trim();
                    // The trimmed fields are copied into monitorInfo before the clash check.
                    // Nothing is stored unless Add or ReEdit is reached.
                    monitorInfo.Name = etName.Text.Trim();
                    monitorInfo.URL = etURL.Text.Trim();
                    monitorInfo.Type = type;
                    monitorInfo.UserName = UsernameEdit.Text.Trim();
                    monitorInfo.Password = PasswordEdit.Text.Trim();
                    // Add mode: any existing file with the same key is rejected as a duplicate.
                    if (String.IsNullOrEmpty(monitorFilePath))
                    {
                        if (FileUtils.Exists(monitorFileNameFilePath))
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.HaveTheSame), Language.StringByID(MyInternationalizationString.Close)).Show();
                            return;
                        }
                    monitorInfo.Add(monitorFileNameFilePath);
                        // The callback re-runs ShowVideoMonitoring, so the new card appears.
                        showMonitorList();
                    }

                    else
                    {

                        // Edit mode counts a clash only when the name changed. Keeping the same
                        // name passes identical old and new paths to ReEdit.
                        if (monitorFilePath != monitorFileNameFilePath && FileUtils.Exists(monitorFileNameFilePath))
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.HaveTheSame), Language.StringByID(MyInternationalizationString.Close)).Show();
                            return;
                        }
                    monitorInfo.ReEdit(monitorFilePath, monitorFileNameFilePath);
                        showMonitorList();
                    }
                    // The form closes only after a successful save. The empty-field and duplicate
                    // alerts return early and leave it open.
                    visoDialog.Close();
                
            };

            visoDialog.Show();
        }


    }
}
