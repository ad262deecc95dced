/*
 * Manages a home's data backups on a mobile settings page. It lists the server-side backups for
 * the current home, creates a named backup, deletes or restores one, and switches between homes by
 * swapping the local files. Each network action runs on a background task and sends its JSON
 * request to one of two base URLs. When the request object reports other-account control, the
 * master account's URL and token replace the logged-in user's. UI changes are posted back through
 * Application.RunOnMainThread. DatabackupShow must build the page before any list refresh, because
 * the refresh fills the scroll view that DatabackupShow creates. A restore first fetches the
 * backup's file list, then clears the local files and downloads the backup on several threads,
 * reporting progress through the shared loading overlay.
 */
using Shared;
using Shared.IO;
using Newtonsoft.Json;
using Shared.SimpleControl;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A full-screen page whose contents are rebuilt by DatabackupShow. The constructor only sets
    /// the background colour, so nothing appears until DatabackupShow is called.
    /// </summary>
    public class Databackup : FrameLayout
    {
        /// <summary>
        /// The scroll list that holds one row per server backup. DatabackupShow creates it,
        /// GetHomeDataBackupList clears it, and AddRowView appends to it, so it is null until
        /// DatabackupShow has run.
        /// </summary>
        private VerticalScrolViewLayout VerticalScrolViewMiddle;
        /// <summary>
        /// Guards indexCount in MultiThreadDownload, the count of files each worker thread has
        /// finished trying, whether or not the try succeeded.
        /// </summary>
        private readonly object SendLocker = new object();
        /// <summary>
        /// Guards index in MultiThreadDownload, the count of files that downloaded and were written
        /// successfully.
        /// </summary>
        private readonly object DownloadLocker = new object();
        public Databackup()
        {
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }
        public override void RemoveFromParent()
        {
            base.RemoveFromParent();
        }

        public void DatabackupShow()
        {
            // Clears every child first, so calling this again after an upload or a region switch
            // replaces the page instead of stacking a second copy on top.
            this.RemoveAll();
            FrameLayout titleBar = new FrameLayout();
            titleBar.Y = Application.GetRealHeight(36);
            titleBar.Height = Application.GetRealHeight(90);
            titleBar.BackgroundColor = SkinStyle.Current.MainColor;
            this.AddChidren(titleBar);

             Button btnTitle = new Button();
            btnTitle.TextAlignment = TextAlignment.Center;
            // The title combines the current region's name with the localized backup label, so
            // rebuilding the page after a region switch shows the new region's name.
            btnTitle.Text = UserConfig.Instance.CurrentRegion.Name+" "+Language.StringByID(MyInternationalizationString.Backup);
            btnTitle.TextSize = 19;
            btnTitle.Width = Application.GetRealWidth(400);
            btnTitle.TextColor = SkinStyle.Current.TextColor1;
            btnTitle.Gravity = Gravity.CenterHorizontal;
            titleBar.AddChidren(btnTitle);
            // Tapping the title opens a dialog that lists every home in UserConfig.HomeLists so
            // the user can switch to another region.
            btnTitle.MouseUpEventHandler += (sender, e) =>
            {
                Dialog dialog = new Dialog();
                FrameLayout dialogBackground = new FrameLayout();
                dialog.AddChidren(dialogBackground);
                // The full-screen background under the list catches taps outside the list and
                // closes the dialog without switching.
                dialogBackground.MouseUpEventHandler += (sender1, e1) =>
                {
                    dialog.Close();
                };
                VerticalScrolViewLayout dialogFrame = new VerticalScrolViewLayout();
                // 126 design units is the title bar's Y of 36 plus its height of 90, so the list
                // starts just below the title bar.
                dialogFrame.Y = Application.GetRealHeight(126);
                dialogFrame.Gravity = Gravity.CenterHorizontal;
                dialogFrame.Width = Application.GetRealWidth(500);
                dialogFrame.Height = Application.GetRealHeight(360);

                dialogFrame.BackgroundColor = SkinStyle.Current.MainColor;
                dialogFrame.Radius = 5;
                dialogFrame.BorderColor = SkinStyle.Current.Transparent;
                dialogFrame.BorderWidth = 0;
                dialogBackground.AddChidren(dialogFrame);

                
                // Builds one row per home. Each row's tap handler captures its own homeTemp, which
                // is the region that row switches to.
                foreach (var homeTemp in UserConfig.Instance.HomeLists)
                {
                    RowLayout backgroundView = new RowLayout();
                    backgroundView.Height = Application.GetRealHeight(110);
                    dialogFrame.AddChidren(backgroundView);

                    Button bottomLine1 = new Button();
                    bottomLine1.Y = Application.GetRealHeight(107);
                    bottomLine1.Height = Application.GetRealHeight(3);
                    bottomLine1.BackgroundColor = SkinStyle.Current.Black50Transparent;
                    backgroundView.AddChidren(bottomLine1);

                    Button homeImage = new Button();
                    homeImage.Width = Application.GetRealWidth(10);
                    homeImage.Height = Application.GetRealHeight(10);
                    homeImage.X = Application.GetRealWidth(50);
                    homeImage.Gravity = Gravity.CenterVertical;
                    homeImage.UnSelectedImagePath = "Item/Point.png";
                    homeImage.SelectedImagePath = "Item/Point.png";
                    // The bullet point is shown only for homes other than the current one. The
                    // current home gets the check image added below instead, matched by Id.
                    homeImage.Visible = (homeTemp.Id != UserConfig.Instance.CurrentRegion.Id);
                    backgroundView.AddChidren(homeImage);

                    Button homeName = new Button();
                    homeName.Width = Application.GetRealWidth(550);
                    homeName.Text =homeTemp.Name;
                    homeName.TextAlignment = TextAlignment.Left;
                    homeName.X = Application.GetRealWidth(90);
                    homeName.TextColor = SkinStyle.Current.TextColor1;
                  
                    backgroundView.AddChidren(homeName);
                    if (homeTemp.Id == UserConfig.Instance.CurrentRegion.Id)
                    {
                        Button select_check = new Button();

                        select_check.X = Application.GetRealWidth(20);
                        select_check.Y = Application.GetRealHeight(25);
                        select_check.Width = Application.GetRealWidth(72);
                        select_check.Height = Application.GetRealHeight(61);

                        select_check.UnSelectedImagePath = "Skin/Check.png";

                        backgroundView.AddChidren(select_check);
                    }

                    // When the tapped entry is the same object as CurrentRegion, the dialog just
                    // closes. Otherwise the local files are swapped on a background task while the
                    // loading overlay is shown.
                    homeName.MouseUpEventHandler += (sender1, e1) =>
                    {
                        if (UserConfig.Instance.CurrentRegion == homeTemp)
                        {
                            dialog.Close();
                        }
                        else
                        {
                            MainPage.Loading.Start("");
                            Task.Run(() =>
                            {
                                try
                                {
                                    // Takes the list of local file names before anything is moved.
                                    // The progress below is measured against this list's count.
                                    List<string> backuplist = FileUtils.ReadFiles(true);

                                    int index = 0;

                                    // CreateRegionBackup returns the folder path for the current
                                    // region's Id. Each file name is appended directly to that
                                    // path when the file is moved.
                                    string mBackupClassId = FileUtils.CreateRegionBackup(UserConfig.Instance.CurrentRegion.Id.ToString());
                                    // The folder is cleared before the current files move into it,
                                    // so it ends up holding only what is on disk now.
                                    FileUtils.DeleteRegionFiles(mBackupClassId);

                                    foreach (var backup in backuplist)
                                    {
                                        // These two files are not moved into the region folder.
                                        // They stay where they are through the delete and restore
                                        // steps that follow.
                                        if (backup == "linphonerc") continue;
                                        if (backup == "AccountListDB") continue;

                                        FileInfo file = new FileInfo(FileUtils.RootPath + backup);
                                        // Names in the list with no file on disk are skipped for
                                        // the move but still counted toward progress.
                                        if (file.Exists)
                                        {
                                            file.MoveTo(mBackupClassId + backup);
                                            Utlis.WriteLine("move file : " + backup);
                                        }

                                        index++;
                                        Application.RunOnMainThread(() =>
                                        {
                                            // The move phase fills only the first half of the bar.
                                            // For example, with 10 listed files, the 5th one shows
                                            // (5/10)*50 = 25%. The lambda reads index when it runs
                                            // on the main thread, so the text can lag or jump
                                            // ahead of the loop.
                                            int percent = (int)(((double)index / backuplist.Count) * 50);
                                            MainPage.Loading.Text = percent.ToString() + "%";
                                        });

                                    }

                                    // Clears the remaining local files, which have already been
                                    // moved into the current region's folder, before the target
                                    // region's saved files are restored.
                                    FileUtils.DeleteAllFile();

                                    // Restores the files saved for the chosen home from that
                                    // home's region folder, the same folder this code fills when
                                    // switching away from it.
                                    FileUtils.RestoreRegionFiles(FileUtils.CreateRegionBackup(homeTemp.Id.ToString()));

                                    // RefreshUserConfig runs after the restore and before
                                    // CurrentRegion is assigned. The new region is then saved, so
                                    // the assignment is the last word on which region is current.
                                    UserConfig.Instance.RefreshUserConfig();
                                    UserConfig.Instance.CurrentRegion = homeTemp;
                                    UserConfig.Instance.SaveUserConfig();
                                    // Rooms are rebuilt from the restored files before the success
                                    // callback rebuilds the page.
                                    Room.InitAllRoom();
                                    Application.RunOnMainThread(() =>
                                    {
                                        SwitchRegionSuccess();
                                    });
                                    // Runs on the background thread after the success callback has
                                    // been posted, so it may run before or after the page is
                                    // rebuilt.
                                    MainPage.LoginUser.SaveUserInfo();

                                }
                                catch (Exception ex)
                                {
                                    // Any exception during the swap, including a file move
                                    // failing, is reported with the same check-internet message
                                    // and written to the log.
                                    Application.RunOnMainThread(() =>
                                    {
                                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    });
                                    Utlis.WriteLine(ex.Message);
                                }
                                finally
                                {
                                    // Runs on both success and failure, so the overlay is always
                                    // hidden and the region dialog always closed once the task
                                    // ends.
                                    Application.RunOnMainThread(() =>
                                    {
                                        MainPage.Loading.Hide();
                                        dialog.Close();
                                    });
                                }
                            });
                        }
                    };
                }
                dialog.Show();
            };

            Button btnAdd = new Button();
            btnAdd.Width = Application.GetRealWidth(55);
            btnAdd.Height = Application.GetRealHeight(55);
            btnAdd.UnSelectedImagePath = "Item/+.png";
            btnAdd.SelectedImagePath = "Item/+.png";
            btnAdd.Y = Application.GetRealHeight(15);
            btnAdd.X = Application.GetRealWidth(560);
            titleBar.AddChidren(btnAdd);

            // The add button opens a dialog that asks for a remark, which becomes the new backup's
            // name on the server.
            btnAdd.MouseUpEventHandler += (sender, e) =>
            {
                Dialog dialog = new Dialog();

                FrameLayout dialogFrame = new FrameLayout();
                dialogFrame.Gravity = Gravity.Center;
                dialogFrame.Width = Application.GetRealWidth(500);
                dialogFrame.Height = Application.GetRealHeight(500);
                dialogFrame.BackgroundColor = SkinStyle.Current.DialogColor;
                dialogFrame.Radius = 5;
                dialogFrame.BorderColor = SkinStyle.Current.Transparent;
                dialogFrame.BorderWidth = 0;
                dialog.AddChidren(dialogFrame);

                Button groupText = new Button();
                groupText.Height = Application.GetRealHeight(80);
                groupText.BackgroundColor = SkinStyle.Current.DialogTitle;
                groupText.TextAlignment = TextAlignment.Center;
                groupText.TextID = MyInternationalizationString.Backup;
                groupText.TextColor = SkinStyle.Current.DialogTextColor;
                dialogFrame.AddChidren(groupText);

                Button content = new Button();
                content.Gravity = Gravity.CenterHorizontal;
                content.Y = Application.GetRealHeight(100);
                content.Width = Application.GetRealWidth(400);
                content.Height = Application.GetRealHeight(80);
                content.TextID = MyInternationalizationString.Remark;
                content.TextAlignment = TextAlignment.Left;
                content.TextColor = SkinStyle.Current.TextColor;
                dialogFrame.AddChidren(content);

                EditText etBackupRemark= new EditText();
                etBackupRemark.Gravity = Gravity.CenterHorizontal;
                etBackupRemark.Y = content.Bottom;
                etBackupRemark.Width = Application.GetRealWidth(400);
                etBackupRemark.Height = Application.GetRealHeight(80);
                etBackupRemark.TextAlignment = TextAlignment.Center;
                etBackupRemark.Radius = 5;
                etBackupRemark.BorderColor = SkinStyle.Current.BorderColor; 
                etBackupRemark.BorderWidth = 1;
                etBackupRemark.TextColor = SkinStyle.Current.TextColor;
                dialogFrame.AddChidren(etBackupRemark);
                // Pressing enter only hides the soft keyboard. Saving still requires the save
                // button.
                etBackupRemark.EditorEnterAction += (v) =>
                {
                    Application.HideSoftInput();
                };

                FrameLayout bottom = new FrameLayout();
                // The button bar sits at Y 420 with a height of 85 inside the 500-high dialog, so
                // it overlaps the dialog's bottom edge by 5 design units.
                bottom.Y = Application.GetRealHeight(420);
                bottom.Height = Application.GetRealHeight(85);
                bottom.BackgroundColor = SkinStyle.Current.DialogTitle;
                dialogFrame.AddChidren(bottom);

                Button btnclose = new Button();
                btnclose.Width = Application.GetRealWidth(249);
                btnclose.TextID = MyInternationalizationString.Close;
                btnclose.TextAlignment = TextAlignment.Center;
                bottom.AddChidren(btnclose);
                btnclose.MouseUpEventHandler += (sender1, e1) =>
                {
                    dialog.Close();
                };

                Button line = new Button();
                // A 1-unit divider is placed at the close button's right edge, and the save button
                // starts at the divider's right edge.
                line.X = btnclose.Right;
                line.Width = 1;
                line.BackgroundColor = SkinStyle.Current.Black50Transparent;
                bottom.AddChidren(line);

                Button btnagree = new Button();
                btnagree.X = line.Right;
                btnagree.Width = Application.GetRealWidth(249);
                btnagree.TextID = MyInternationalizationString.SAVE;
                btnagree.TextAlignment = TextAlignment.Center;
                bottom.AddChidren(btnagree);
                btnagree.MouseUpEventHandler += (sender2, e2) =>
                {
                    // A blank or whitespace-only remark is rejected with an alert. The dialog
                    // stays open so the user can type a name.
                    if (etBackupRemark.Text.Trim() == "")
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.InputNewBakeUpFilesName), Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }
                    
                    // Every request sends MainPage.LoginUser's token, so without a logged-in user
                    // the upload is refused here.
                    if (MainPage.LoginUser == null)
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseLoginSystem), Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }
                    
                    // The trimmed remark is passed as the backup name. The dialog closes at once
                    // while the upload continues behind the loading overlay.
                    userBakeupFile(etBackupRemark.Text.Trim());
                    dialog.Close();
                };
                dialog.Show();
            };

            Button btnGroupListBack = new Button();
            btnGroupListBack.Height = Application.GetRealHeight(90);
            btnGroupListBack.Width = Application.GetRealWidth(85);
            btnGroupListBack.UnSelectedImagePath = "Item/Back.png";
            btnGroupListBack.Gravity = Gravity.CenterVertical;
            titleBar.AddChidren(btnGroupListBack);
            btnGroupListBack.MouseUpEventHandler += (sender, e) =>
            {
                // Going back requires this page to sit inside a PageLayout. It moves that layout
                // one page down instead of removing this view.
                PageLayout parentPage = this.Parent as PageLayout;

                parentPage.PageIndex = parentPage.PageIndex - 1;
            };

             FrameLayout titleContent = new FrameLayout();
            titleContent.Width = LayoutParams.MatchParent;
            // The content area starts at titleBar.Bottom, which is 36 + 90 = 126 design units.
            // Subtracting 126 from the design height makes it fill the rest of the screen.
            titleContent.Height = Application.GetRealHeight(Application.DesignHeight - 126);
            titleContent.Y = titleBar.Bottom;
            titleContent.BackgroundColor = SkinStyle.Current.ViewColor;

            this.AddChidren(titleContent);
            VerticalScrolViewMiddle = new VerticalScrolViewLayout();
            VerticalScrolViewMiddle.RemoveAll();
            titleContent.AddChidren(VerticalScrolViewMiddle);

            // Fetches the backup list as the last step, because it fills VerticalScrolViewMiddle,
            // which is created just above.
            GetHomeDataBackupList();

        }

        

        /// <summary>
        /// Fetches the current home's backup list on a background task and rebuilds the scroll list
        /// with one row per backup. DeleteFolderData and DatabackupShow both call it.
        /// </summary>
        private void GetHomeDataBackupList()
        {
            Task.Run(() => {
                try
                {
                    // Clearing the list and starting the overlay are posted to the main thread.
                    // The HTTP request then runs on this task without waiting for them.
                    Application.RunOnMainThread(() => {
                        VerticalScrolViewMiddle.RemoveAll();
                        MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    });

                    GetHomeDataBackupPaggerObj objData = new GetHomeDataBackupPaggerObj();

                    objData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                    objData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                    string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                    // When the request object reports other-account control, the master account's
                    // base URL and token replace the logged-in user's.
                    if (objData.IsOtherAccountCtrl)
                    {
                        mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                        objData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                    }

                    string str = JsonConvert.SerializeObject(objData);
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.GetHomeDataBackupPagger, str, mBaseUrl, 10, "POST");
                    // The state code is compared without regard to case. Only SUCCESS counts as a
                    // success.
                    if (pack.StateCode.ToUpper() == "SUCCESS")
                    {
                        var mResult = JsonConvert.DeserializeObject<GetBackupListResult>(pack.ResponseData.ToString());
                        // A null deserialized result ends the task with an empty list and no
                        // alert. The finally block still hides the overlay.
                        if (mResult == null) return;
                        // Rows are added on the main thread, in the order the server returns them
                        // in PageData.
                        Application.RunOnMainThread(() => {
                            foreach(var backups in mResult.PageData)
                            {
                                AddRowView(backups.BackupName, backups.Id);
                            }
                        });
                    }
                    else
                    {
                        // When a master-account request fails for any reason other than
                        // NetworkError, the master token is checked before the error is shown.
                        if (objData.IsOtherAccountCtrl && pack.StateCode != "NetworkError")
                        {
                            UserConfig.Instance.CheckIfNeedGetMasterAccountToken();
                        }
                        IMessageCommon.Current.ShowErrorInfoAlter(API.GetHomeDataBackupPagger, pack.StateCode);
                    }
                    return;
                }
                catch
                {
                    // Any exception, including a null response or failed deserialization, is shown
                    // as a check-internet alert.
                    Application.RunOnMainThread(() => {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                    return;
                }
                finally
                {
                    // Runs for every exit, including the early return on a null result, so the
                    // overlay does not stay up.
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }


        /// <summary>
        /// Adds one backup row to VerticalScrolViewMiddle: the name on the left, a delete action on
        /// the right, and a restore icon. folderID is the server's backup class Id, which both
        /// delete and restore send back.
        /// </summary>
        private void AddRowView(string groupName, string folderID)
        {
            RowLayout deviceTypeRow = new RowLayout();
            deviceTypeRow.Height = Application.GetRealHeight(110);
            VerticalScrolViewMiddle.AddChidren(deviceTypeRow);

            Button bottomLine1 = new Button();
            bottomLine1.Y = Application.GetRealHeight(107);
            bottomLine1.Height = Application.GetRealHeight(3);
            bottomLine1.BackgroundColor = SkinStyle.Current.Black50Transparent;
            deviceTypeRow.AddChidren(bottomLine1);

            Button deletebtn = new Button();
            deletebtn.TextID = MyInternationalizationString.Del;
            deletebtn.BackgroundColor = SkinStyle.Current.DelColor;
            // Delete asks for confirmation first. Only a confirm result calls DeleteFolderData
            // with this row's folderID.
            deletebtn.MouseUpEventHandler += (sender, e) =>
            {
                Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.AreYouSureToDeleteFile), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                alert.ResultEventHandler += (Alert sender2, bool e2) =>
                {
                    if (e2)
                    {
                        DeleteFolderData(folderID);
                    }
                };
                alert.Show();
            };

            // The delete button is attached through AddRightView rather than as an ordinary child,
            // so it is not placed with the X/Y values used for the other buttons.
            deviceTypeRow.AddRightView(deletebtn);

            Button bulletPoints = new Button();
            bulletPoints.Width = Application.GetRealWidth(10);
            bulletPoints.Height = Application.GetRealHeight(10);
            bulletPoints.X = Application.GetRealWidth(25);
            bulletPoints.Gravity = Gravity.CenterVertical;
            bulletPoints.UnSelectedImagePath = "Item/Point.png";
            bulletPoints.SelectedImagePath = "Item/Point.png";

            deviceTypeRow.AddChidren(bulletPoints);

            Button backupFileName = new Button();
            backupFileName.Width = Application.GetRealWidth(342);
            backupFileName.Height = LayoutParams.MatchParent;
            // The name is trimmed for display only. folderID, not the name, identifies the backup
            // in later requests.
            backupFileName.Text = groupName.Trim();
            backupFileName.TextAlignment = TextAlignment.Left;
            backupFileName.X = Application.GetRealWidth(50);
            backupFileName.TextColor = SkinStyle.Current.TextColor1;

            deviceTypeRow.AddChidren(backupFileName);

            // This button has no text or image here. Its right edge positions the restore icon:
            // 452 + 72 + 20 design units.
            Button backupFileTime = new Button();
            backupFileTime.Width = Application.GetRealWidth(72);
            backupFileTime.Height =  Application.GetRealHeight(57);
            backupFileTime.X = Application.GetRealWidth(452);
            deviceTypeRow.AddChidren(backupFileTime);

            Button Backup_restores = new Button();
            Backup_restores.Width = Application.GetMinRealAverage(56);
            Backup_restores.Height = Application.GetMinRealAverage(57);
            Backup_restores.X = backupFileTime.Right+Application.GetRealWidth(20);
            Backup_restores.UnSelectedImagePath = "Register/Backup_ restores.png";
            Backup_restores.SelectedImagePath = "Register/Backup_ restores.png";
            Backup_restores.Gravity = Gravity.CenterVertical;
            deviceTypeRow.AddChidren(Backup_restores);

            // Selects the icon while the finger is down and clears the selection on release, so
            // the icon shows a pressed state.
            Backup_restores.MouseDownEventHandler += (sender, e) =>
            {
                Backup_restores.IsSelected = true;
            };

            Backup_restores.MouseUpEventHandler += (sender, e) =>
            {
                Backup_restores.IsSelected = false;
                // Releasing the icon starts the confirm-then-restore flow for this row's backup.
                UserBakeupFileDetailedInformation(folderID);
            };


        }
        /// <summary>
        /// Creates a named backup on the server, then hands the returned BackupClassId to
        /// TemporaryHomeFileUtils.Current.UpLoadBackupFileNEW together with the value 20.
        /// </summary>
        private void userBakeupFile(string groupName)
        {
            // The overlay is started on the calling thread, which is the save button's handler.
            // The request itself runs on the background task below.
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.Uploading));
            Task.Run(() =>
            {
                try
                {
                    AddHomeAppGatewayNameObj objData = new AddHomeAppGatewayNameObj();
                    objData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                    objData.BackupName = groupName;
                    objData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                    string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                    // When the request object reports other-account control, the master account's
                    // URL and token are used here too, as in every request in this class.
                    if (objData.IsOtherAccountCtrl)
                    {
                        mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                        objData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                    }

                    string str = JsonConvert.SerializeObject(objData);
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.AddHomeAppGatewayName, str, mBaseUrl, 10, "POST");
                    if (pack.StateCode.ToUpper() == "SUCCESS")
                    {
                        var mResult = JsonConvert.DeserializeObject<AddBackupNameResult>(pack.ResponseData.ToString());
                        // BackupClassId from the create response is the Id that the file upload is
                        // attached to. The result is used without a null check.
                        string mBackupClassId = mResult.BackupClassId;
                        
                        TemporaryHomeFileUtils.Current.UpLoadBackupFileNEW(mBackupClassId, 20);
                    }
                    else
                    {
                        // A failed create shows the server's state code through the shared error
                        // alert, and no files are uploaded.
                        IMessageCommon.Current.ShowErrorInfoAlter(API.AddHomeAppGatewayName, pack.StateCode);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    Application.RunOnMainThread(() => {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                        Utlis.WriteLine(ex.Message);
                    });
                    return;
                }finally
                {
                    // Runs on every exit. It hides the overlay and rebuilds the whole page, which
                    // fetches the list again so a new backup shows up.
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                        DatabackupShow();
                    });
                }
            });
        }
        /// <summary>
        /// Uploads local files one at a time to the backup class given by mBackupClassId and stops
        /// at the first upload that does not return SUCCESS. If it stops early, it asks the server
        /// to delete the incomplete backup.
        /// </summary>
        private void UpLoadBackupFileToDB(string mBackupClassId)
        {

            List<string> backuplist = FileUtils.ReadFiles(true);

            int index = 0;

            foreach (var backup in backuplist)
            {
                // index counts every list entry reached, including the skipped ones, so progress
                // is measured against the full list.
                index++;

                // These three local files are not sent with the backup. ReadFilesAndDelete and
                // MultiThreadDownload leave out the same files.
                if (backup == UserInfo.GlobalRegisterFile) continue;
                if (backup == UserConfig.configFile) continue;
                if (backup == MqttInfoConfig.ConfigFile) continue;

                FileInfoData fileInfo = new FileInfoData();
                fileInfo.BackupFileName = backup;
                fileInfo.BackupFileContent = FileUtils.ReadFile(backup);

                List<FileInfoData> fileInfoList = new List<FileInfoData>();
                fileInfoList.Add(fileInfo);

                UploadHomeAppGatewaySubFilesObj upData = new UploadHomeAppGatewaySubFilesObj();
                upData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                upData.BackupClassId = mBackupClassId;
                upData.UploadSubFileLists = fileInfoList;
                upData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                if (upData.IsOtherAccountCtrl)
                {
                    mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                    upData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                }

                string str = JsonConvert.SerializeObject(upData);
                // Each request carries a one-item UploadSubFileLists, so every file is a separate
                // POST.
                ResponsePackNew pack = MainPage.RequestHttpsNew(API.UploadHomeAppGatewaySubFiles, str, mBaseUrl, 10, "POST");
                if (pack.StateCode.ToUpper() == "SUCCESS")
                {
                    Application.RunOnMainThread(() =>
                    {
                        // For example, with 40 listed files, the 10th reached file shows
                        // (10/40)*100 = 25%.
                        int percent = (int)(((double)index / backuplist.Count) * 100);
                        MainPage.Loading.Text = percent.ToString() + "%";
                    });
                }
                else
                {
                    // Stops at the first failed upload, so later files are not tried.
                    break;
                }
            }

            // A break before the last entry leaves index below the list count. In that case the
            // server-side backup is deleted and a failure alert is shown.
            if (index != backuplist.Count)
            {
                DeleteFolderDataAfterUploadFailed(mBackupClassId);

                Application.RunOnMainThread(() =>
                {
                    new Alert("",
                        Language.StringByID(
                            MyInternationalizationString.FailedToBackupFile),
                        Language.StringByID(MyInternationalizationString.Close)).Show();
                    MainPage.Loading.Hide();
                });
            }
        }

        /// <summary>
        /// Deletes every local file except the same three files that are left out of uploads. A
        /// restore uses it to clear the way before downloading, and a failed download uses it to
        /// discard partial results.
        /// </summary>
        private void ReadFilesAndDelete()
        {
            List<string> backuplist2 = FileUtils.ReadFiles(true);
            foreach (var backup in backuplist2)
            {
                if (backup == UserInfo.GlobalRegisterFile) continue;
                if (backup == UserConfig.configFile) continue;
                if (backup == MqttInfoConfig.ConfigFile) continue;
                FileUtils.DeleteFile(backup);
            }
        }

        /// <summary>
        /// Asks for confirmation and then restores the backup with this Id. It fetches the backup's
        /// file list, clears the local files, and downloads the files on several threads. The
        /// overlay is hidden only after the downloads have finished.
        /// </summary>
        public void UserBakeupFileDetailedInformation(string BackupClassId)
        {
            Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SureToRestoreFileInformation), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            alert.ResultEventHandler += (Alert sender2, bool e2) => {
                if (e2)
                {
                    MainPage.Loading.Start("Download...");
                    Task.Run(() =>
                    {
                        try
                        {
                            GetHomeDataBackupUploadListPaggerObj objData = new GetHomeDataBackupUploadListPaggerObj();
                            objData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                            objData.BackupClassId = BackupClassId;
                            // A page size of 999999 on page 1 requests the whole file list in one
                            // response, so no further pages are fetched.
                            objData.PageSetting.PageSize = 999999;
                            objData.PageSetting.Page = 1;
                            objData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                            string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                            if (objData.IsOtherAccountCtrl)
                            {
                                mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                                objData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                            }

                            string str = JsonConvert.SerializeObject(objData);
                            ResponsePackNew pack = MainPage.RequestHttpsNew(API.GetHomeDataBackupUploadListPagger, str, mBaseUrl, 10, "POST");
                            if (pack.StateCode.ToUpper() == "SUCCESS")
                            {
                                var mResult = JsonConvert.DeserializeObject<LoadBackInfoResult>(pack.ResponseData.ToString());
                          
                                // Each entry's BackupFileName is the local name the downloaded
                                // bytes are written to.
                                List<LoadBackupFileNameInfo> LoadBackupFileList = mResult.PageData;


                                // One download request object is shared by all download threads.
                                // DownloadSomeDataBackup locks it while it sets the file name and
                                // serializes it.
                                DownloadSomeDataBackupObj mDownLoad = new DownloadSomeDataBackupObj();
                                mDownLoad.HomeId = UserConfig.Instance.CurrentRegion.Id;
                                mDownLoad.BackupClassId = BackupClassId;
                                mDownLoad.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                                // The URL and token for the download are resolved separately from
                                // the list request, from the download object's own
                                // IsOtherAccountCtrl.
                                string mBaseUrlNew = MainPage.RequestHttpsHostZigbee;
                                if (mDownLoad.IsOtherAccountCtrl)
                                {
                                    mBaseUrlNew = UserConfig.Instance.MasterAccountRequestBaseUrl;
                                    mDownLoad.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                                }

                                // Local files are cleared only once the file list has been fetched.
                                ReadFilesAndDelete();

                                // Blocks this task until every download thread has finished, so
                                // the finally block below hides the overlay only after the restore
                                // has ended.
                                MultiThreadDownload(LoadBackupFileList, mDownLoad, mBaseUrlNew, 5);
                            }
                            else
                            {
                                // A failed list request leaves the local files untouched, because
                                // the delete step runs only on success.
                                IMessageCommon.Current.ShowErrorInfoAlter(API.GetHomeDataBackupUploadListPagger, pack.StateCode);
                            }
                        }
                        catch (Exception ex)
                        {
                            Application.RunOnMainThread(() => {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                            Utlis.WriteLine(ex.ToString());

                        }
                        finally
                        {
                            // Runs for both outcomes. On success, MultiThreadDownload has already
                            // rebuilt the UI by this point.
                            Application.RunOnMainThread(() => {
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
            };
            alert.Show();
        }

        /// <summary>
        /// Deletes the server backup with this Id on a background task and, on success, reloads the
        /// list so its row disappears.
        /// </summary>
        private void DeleteFolderData(string folderID)
        {
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            Task.Run(() =>
            {
                try
                {
                    DelHomeAppGatewayNameObj objData = new DelHomeAppGatewayNameObj();
                    objData.BackupClassId = folderID;
                    objData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                    objData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                    string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                    if (objData.IsOtherAccountCtrl)
                    {
                        mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                        objData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                    }

                    string str = JsonConvert.SerializeObject(objData);
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.DelHomeAppGatewayName, str, mBaseUrl, 10, "POST");
                    // On success the list is refreshed through GetHomeDataBackupList, which starts
                    // a task and a loading overlay of its own.
                    if (pack.StateCode.ToUpper() == "SUCCESS")
                    {
                        GetHomeDataBackupList();
                    }
                    else
                    {
                        IMessageCommon.Current.ShowErrorInfoAlter(API.DelHomeAppGatewayName, pack.StateCode);
                    }
                    return;
                }
                catch
                {
                    // Any exception ends the task with no alert. Only the overlay is hidden.
                    return;
                }
                finally
                {
                    Application.RunOnMainThread(() => {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Deletes the backup with this Id synchronously on the calling thread, so it is meant for
        /// code that already runs off the UI thread. Whatever the result, nothing is reported to
        /// the user.
        /// </summary>
        private void DeleteFolderDataAfterUploadFailed(string folderID)
        {
            // The "Please wait..." overlay is posted to the main thread, and the request goes
            // ahead without waiting for it to appear.
            Application.RunOnMainThread(() =>
            {
                MainPage.Loading.Start("Please wait...");
            });
            try
            {
                DelHomeAppGatewayNameObj objData = new DelHomeAppGatewayNameObj();
                objData.BackupClassId = folderID;
                objData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                objData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;
                string mBaseUrl = MainPage.RequestHttpsHostZigbee;
                if (objData.IsOtherAccountCtrl)
                {
                    mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                    objData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                }
                string str = JsonConvert.SerializeObject(objData);
                ResponsePackNew pack = MainPage.RequestHttpsNew(API.DelHomeAppGatewayName, str, mBaseUrl, 10, "POST");
                // Both outcomes return without further action, so the caller cannot tell whether
                // the server deleted the backup.
                if (pack.StateCode.ToUpper() == "SUCCESS")
                {
                    return;
                }
                else
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            finally
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                });
            }
        }

        /// <summary>
        /// Downloads one backup file and writes it under its own name. It returns true only when
        /// the name passes IsInsideRootPath and the request returns bytes that are then written.
        /// Worker threads in MultiThreadDownload call it in parallel.
        /// </summary>
        private bool DownloadSomeDataBackup(DownloadSomeDataBackupObj mmDownLoad, string mUrlHead, LoadBackupFileNameInfo file)
        {
            
            // Names that resolve outside the root folder are rejected before any request is made.
            // The caller counts this as a failed file.
            if (!IsInsideRootPath(file.BackupFileName))
            {
                return false;
            }
            string str2;
            // The request object is shared by all download threads. Setting the name and
            // serializing under one lock keeps another thread's file name out of this request's
            // JSON.
            lock (mmDownLoad)
            {
                mmDownLoad.BackupFileName = file.BackupFileName;
                str2 = JsonConvert.SerializeObject(mmDownLoad);
            }
            // A null result counts as a failure. The file is not written, and the success count
            // stays short of the total.
            byte[] backMsg = MainPage.RequestHttpsReturnByte(API.DownloadSomeDataBackup, str2, false, mUrlHead);
            if (backMsg != null)
            {
                FileUtils.WriteFileByBytes(file.BackupFileName, backMsg);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Resolves fileName against FileUtils.RootPath and returns true only when the result lies
        /// strictly inside the resolved root folder. For example, with root "/data/app/", "Room/a"
        /// gives "/data/app/Room/a" and returns true, while "../x" gives "/data/x" and returns
        /// false.
        /// </summary>
        private static bool IsInsideRootPath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return false;
            string rootPath = FileUtils.RootPath ?? "";
            // A null or empty RootPath is resolved as ".", which makes the current working
            // directory the root.
            string root = Path.GetFullPath(rootPath.Length == 0 ? "." : rootPath);
            // Appending a separator stops a sibling folder whose name merely extends the root,
            // such as "/data/apple" against "/data/app", from passing the prefix test.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // The name is joined to RootPath by plain string concatenation, the same way the rest
            // of this class builds file paths.
            string fullPath = Path.GetFullPath(rootPath + fileName);
            // The comparison is ordinal and so case-sensitive. The length check rejects a name
            // that resolves to the root folder itself.
            return fullPath.StartsWith(root, StringComparison.Ordinal) && fullPath.Length > root.Length;
        }

        /// <summary>
        /// Downloads the filtered file list on up to maxThreads background threads, each working
        /// through one contiguous slice. It blocks until every file has been tried, then either
        /// discards the partial result or rebuilds the app from the restored files.
        /// </summary>
        private void MultiThreadDownload(List<LoadBackupFileNameInfo> dataList, DownloadSomeDataBackupObj mDownLoad, string mUrlHead, int maxThreads = 5)
        {

            // Entries named "null", the kept local configuration files, and AccountListDB are
            // skipped, so the files kept by ReadFilesAndDelete are not overwritten.
            List<LoadBackupFileNameInfo> mFileList = dataList.FindAll(obj =>
                                   obj.BackupFileName != "null" &&
                                   obj.BackupFileName != UserConfig.configFile &&
                                   obj.BackupFileName != UserInfo.GlobalRegisterFile &&
                                   obj.BackupFileName != "AccountListDB" &&
                                   obj.BackupFileName != MqttInfoConfig.ConfigFile);

            int index = 0;
            int indexCount = 0;

            // The thread count is clamped to the file count, so no thread gets an empty slice. For
            // example, 3 files with maxThreads 5 use 3 threads.
            if (maxThreads > mFileList.Count)
            {
                maxThreads = mFileList.Count;
            }

            // This check comes after the clamp, so an empty list, which would set maxThreads to 0,
            // returns here before the division. In that case no alert is shown.
            if (mFileList.Count <= 0) return;
            // resultCount is the slice size. For example, 12 files on 5 threads gives 12/5 = 2.
            int resultCount = mFileList.Count / maxThreads;


            for (int i = 1; i <= maxThreads; i++)
            {
                int j = i;

                // Thread j takes indices (j-1)*resultCount through j*resultCount-1. With 12 files
                // on 5 threads, threads 1 to 4 take 0-1, 2-3, 4-5 and 6-7.
                int startIndex1 = ((j - 1)* resultCount);
                int endIndex1 = (resultCount * j) - 1;


                // The last thread takes everything left over after the even slices. In the 12-file
                // example, thread 5 takes indices 8-11.
                if (j == maxThreads)
                {
                    endIndex1 = mFileList.Count - 1;
                }

                // Each thread is a background thread. startIndex1 and endIndex1 are declared
                // inside the loop, so each thread keeps its own range.
                new Thread(() =>
                {
                    for (int w = startIndex1; w <= endIndex1; w++)
                    {
                        try
                        {
                            // index counts only successful downloads. A false return or an
                            // exception leaves it unchanged.
                            if (DownloadSomeDataBackup(mDownLoad, mUrlHead, mFileList[w]))
                            {
                                lock (DownloadLocker)
                                {
                                    index++;
                                }

                                Application.RunOnMainThread(() =>
                                {
                                    // The percentage is based on the filtered count. For example,
                                    // 6 of 12 files gives 50%.
                                    int percent = (int)(((double)index / mFileList.Count) * 100);
                                    MainPage.Loading.Text = percent.ToString() + "%";
                                });
                            }

                            
                        }
                        catch
                        {

                        }
                        finally
                        {
                            // indexCount goes up in finally, so every file tried, whether it
                            // succeeded, failed or threw, counts toward the wait loop ending.
                            lock(SendLocker)
                            {
                                indexCount++;
                            }
                        }
                    }
                })
                { IsBackground = true }.Start();
                // Threads are started 100 ms apart, so the calling task spends about maxThreads
                // tenths of a second starting them.
                Thread.Sleep(100);
            }

            //等到按任务分配下去的文件传输完毕时
            while (indexCount < mFileList.Count) 
            {
                Thread.Sleep(200);
            }

            Utlis.WriteLine("下载完成");
            // A single failed file fails the whole restore. The files already downloaded are
            // deleted, and the kept configuration files stay in place.
            if (index != mFileList.Count)
            {
                ReadFilesAndDelete();
                Application.RunOnMainThread(() =>
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.DownloadFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                });
            }
            else
            {
                // After a full restore, user info is saved and rooms are rebuilt on the background
                // thread before the UI is replaced.
                MainPage.LoginUser.SaveUserInfo();
                Room.InitAllRoom();
                Application.RunOnMainThread(() =>
                {
                    // This page is removed, and the main UI is initialised again from the restored
                    // data before the remote link check and the success alert.
                    this.RemoveFromParent();
                    UserMiddle.Init();
                    EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.RestoreFileIsSuccessfull), Language.StringByID(MyInternationalizationString.Close)).Show();
                });
            }
        }



        /// <summary>
        /// Uploads the files at indices startIndex1 through endIndex1, inclusive, as one POST. It
        /// returns true only when the state is SUCCESS. Each call replaces UploadSubFileLists on
        /// the passed object, so calls are made one after another.
        /// </summary>
        private bool UploadDataBackup3(UploadHomeAppGatewaySubFilesObj upData, string mUrlHead, List<string> fileList, int startIndex1, int endIndex1)
        {
            try
            {
                List<FileInfoData> fileInfoList = new List<FileInfoData>();

                for (int i = startIndex1; i <= endIndex1; i++)
                {
                    FileInfoData fileInfo = new FileInfoData();
                    fileInfo.BackupFileName = fileList[i];
                    fileInfo.BackupFileContent = FileUtils.ReadFile(fileList[i]);

                    fileInfoList.Add(fileInfo);
                }

                // The shared request object gets this batch's file list. Its other fields are set
                // once by the caller.
                upData.UploadSubFileLists = fileInfoList;

                string str = JsonConvert.SerializeObject(upData);
                ResponsePackNew pack = MainPage.RequestHttpsNew(API.UploadHomeAppGatewaySubFiles, str, mUrlHead, 10, "POST");
                if (pack.StateCode.ToUpper() == "SUCCESS")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception, such as an index out of range or a failed file read, is reported
                // as a failed batch and not rethrown.
                return false;
            }
        }

        /// <summary>
        /// Uploads the filtered files in consecutive batches of maxThreads files, one batch after
        /// another on the calling thread. If any batch fails, it deletes the server backup.
        /// </summary>
        private void UpLoadBackupFileToDB3(string mBackupClassId, int maxThreads = 20)
        {
            List<string> backuplist = FileUtils.ReadFiles(true).FindAll(obj =>
                                   obj != "null" &&
                                   obj != UserConfig.configFile &&
                                   obj != UserInfo.GlobalRegisterFile &&
                                   obj != "AccountListDB" &&
                                   obj != MqttInfoConfig.ConfigFile);

            // An empty filtered list returns before the division below, with no request and no
            // alert.
            if (backuplist.Count <= 0) return;

            if (maxThreads > backuplist.Count)
            {
                maxThreads = backuplist.Count;
            }

            int index = 0;
            int indexCount = 0;

            // Despite the parameter name, maxThreads is the batch size, and resultCount is the
            // number of batches. For example, 45 files with a size of 20 gives 2 batches.
            int resultCount = backuplist.Count / maxThreads;

            UploadHomeAppGatewaySubFilesObj upData = new UploadHomeAppGatewaySubFilesObj();
            upData.HomeId = UserConfig.Instance.CurrentRegion.Id;
            upData.BackupClassId = mBackupClassId;
            upData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

            string mBaseUrl = MainPage.RequestHttpsHostZigbee;
            if (upData.IsOtherAccountCtrl)
            {
                mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                upData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
            }

            // Batch i covers indices (i-1)*maxThreads through maxThreads*i-1. For 45 files, batch
            // 1 is 0-19.
            for (int i = 1; i <= resultCount; i++)
            {
                int index1 = (i - 1) * maxThreads;
                int index2 = maxThreads * i - 1;

                // The last batch stretches to the end of the list, so batch 2 of the 45-file
                // example covers indices 20-44, which is 25 files.
                if (i == resultCount)
                {
                    index2 = backuplist.Count - 1;
                }

                int startIndex1 = index1;
                int endIndex1 = index2;

                if (UploadDataBackup3(upData, mBaseUrl, backuplist, startIndex1, endIndex1))
                {
                    index++;

                    Application.RunOnMainThread(() =>
                    {
                        // Progress counts batches, not files. For example, after 1 of 2 successful
                        // batches it shows 50%.
                        int percent = (int)(((double)index / resultCount) * 100);
                        MainPage.Loading.Text = percent.ToString() + "%";
                    });
                }

                indexCount++;
            }
            Utlis.WriteLine("上传完成");
            // Every batch must succeed. Otherwise the incomplete server backup is deleted and the
            // failure alert is shown.
            if (index != resultCount)
            {
                DeleteFolderDataAfterUploadFailed(mBackupClassId);

                Application.RunOnMainThread(() =>
                {
                    new Alert("", Language.StringByID(MyInternationalizationString.FailedToBackupFile), Language.StringByID(MyInternationalizationString.Close)).Show();
                    MainPage.Loading.Hide();
                });
            }
            else
            {
                Application.RunOnMainThread(() =>
                {
                    new Alert("", Language.StringByID(MyInternationalizationString.BackupFileIsSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                });
            }
        }


        /// <summary>
        /// Uploads the filtered files one at a time, each as raw bytes through the single-file
        /// endpoint. index counts the successful uploads.
        /// </summary>
        private void UpLoadBackupFileToDB5(string mBackupClassId, int maxThreads = 30)
        {
            List<string> backuplist = FileUtils.ReadFiles(true);
            List<string> mFileList = backuplist.FindAll(obj =>
                                   obj != "null" &&
                                   obj != UserConfig.configFile &&
                                   obj != UserInfo.GlobalRegisterFile &&
                                   obj != "AccountListDB" &&
                                   obj != MqttInfoConfig.ConfigFile);

            if (mFileList.Count <= 0) return;
            // One request object is reused for every file. UploadDataBackup5 replaces its FileName
            // before each send.
            UploadHomeAppGatewaySubFilesBigObj upData = new UploadHomeAppGatewaySubFilesBigObj();
            upData.HomeId = UserConfig.Instance.CurrentRegion.Id;
            upData.BackupClassId = mBackupClassId;
            upData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

            string mBaseUrl = MainPage.RequestHttpsHostZigbee;
            if (upData.IsOtherAccountCtrl)
            {
                mBaseUrl = UserConfig.Instance.MasterAccountRequestBaseUrl;
                upData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
            }


            int index = 0;
            // The loop keeps going after a failed file. Here index only drives the progress text.
            for (int i = 0; i < mFileList.Count; i++)
            {
                if (UploadDataBackup5(upData, mBaseUrl, mFileList[i]))
                {
                    index++;

                    Application.RunOnMainThread(() =>
                    {
                        // For example, with 30 files the 15th successful upload shows 50%.
                        int percent = (int)(((double)index / mFileList.Count) * 100);
                        MainPage.Loading.Text = percent.ToString() + "%";
                    });
                }
            }
            Utlis.WriteLine("上传完成");
            Application.RunOnMainThread(() =>
            {
                new Alert("", Language.StringByID(MyInternationalizationString.BackupFileIsSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
            });
        }



        /// <summary>
        /// Sends one local file's bytes together with the metadata object through
        /// RequestHttpsNewBig. It returns true only for a SUCCESS state code, and any exception
        /// gives false.
        /// </summary>
        private bool UploadDataBackup5(UploadHomeAppGatewaySubFilesBigObj upData, string mUrlHead, string fileName)
        {
            try
            {
                // FileName is set on the shared object before the read, so the metadata names the
                // file whose bytes follow.
                upData.FileName = fileName;

                byte[] mBtyes = FileUtils.ReadFile(fileName);

                ResponsePackNew pack = MainPage.RequestHttpsNewBig(API.UploadHomeAppGatewaySingleSubFile, mBtyes, upData, mUrlHead, 10, "POST");
                if (pack.StateCode.ToUpper() == "SUCCESS")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the main thread after a region switch. It shows the success alert, rebuilds the
        /// page so the title and list reflect the new current region, and checks the remote link
        /// again.
        /// </summary>
        private void SwitchRegionSuccess()
        {
            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.SwitchRegionSuccessfully), Language.StringByID(MyInternationalizationString.Close)).Show();
            DatabackupShow();
            EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
        }
    }
}
