/*
 * Merges data from a temporary home backup folder into the app's homes, decides from the MAC
 * recorded with that data which home receives it, and then offers to upload a cloud backup of the
 * result. CheckUploadRegionData reads the folder's HomeInfo and picks a path: overwrite the
 * current home, switch to another owned home, rebind the current home to a new gateway, or create
 * a new home. Every restore path runs SetRoomSceneList, then RestoreRegionFilesNEW from the
 * temporary folder, then RestoreConfiguration, then reloads rooms. Pending gateway, create and
 * upload steps are saved as UploadConfig flags so CheckUploadRegionDataWhenOpenAPP can resume them
 * on the next start. File and network work runs in Task.Run, and dialogs and loading text are
 * posted to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl
{
    /// <summary>
    /// Shared through the lazily created Current instance; SocketList and GlobalSceneList hold
    /// entries that are merged into the user config and the global scene file during a restore.
    /// </summary>
    public class TemporaryHomeFileUtils
    {
        /// <summary>
        /// Backing field for Current; it stays null until the first read of Current and then keeps
        /// that one instance.
        /// </summary>
        private static TemporaryHomeFileUtils m_Current;
        /// <summary>
        /// Creates the instance on first access and returns the same object afterwards, so
        /// SocketList and GlobalSceneList persist across calls.
        /// </summary>
        public static TemporaryHomeFileUtils Current
        {
            get
            {
                if (m_Current == null)
                {
                    m_Current = new TemporaryHomeFileUtils();
                }
                return m_Current;
            }
        }
        /// <summary>
        /// Entries here are added to UserConfig.Instance.SocketList by SetSocketListList; entries
        /// already in the config are skipped, so repeats do not duplicate.
        /// </summary>
        public List<string> SocketList = new List<string>();
        /// <summary>
        /// Entries here are added to the list stored at Scene.GlobalSceneFilePath by
        /// SetGlobalSceneList, skipping names the file already contains.
        /// </summary>
        public List<string> GlobalSceneList = new List<string>();

        /// <summary>
        /// Reads "RoomList" from the temporary home as a JSON list of room file names, loads each
        /// room, and for a room whose Name matches one in Room.Lists unions the scene file paths:
        /// the loaded room's list first, then incoming paths it lacks. Example: current [A, B] and
        /// incoming [B, C] give [A, B, C]. Any exception ends the whole loop silently, so rooms
        /// after the failing one are left unmerged.
        /// </summary>
        private void SetRoomSceneList()
        {
            try
            {
                // A null deserialized list skips all rooms; an unreadable file throws into the
                // empty catch below.
                byte[] fileRes = FileUtils.ReadFileTemporaryHome("RoomList");
                string jsonRes = Encoding.UTF8.GetString(fileRes);
                var roomNameList = JsonConvert.DeserializeObject<List<string>>(jsonRes);
                //local sceneFileNamelist
                if (roomNameList != null)
                {
                    foreach (string roomName in roomNameList)
                    {
                        // Names are trimmed before use as file names, so stray spaces in the
                        // RoomList entries do not break the lookup.
                        byte[] fileRoomNameBytes = FileUtils.ReadFileTemporaryHome(roomName.Trim());
                        Room newRoom = JsonConvert.DeserializeObject<Room>(Encoding.UTF8.GetString(fileRoomNameBytes));
                        if (newRoom != null)
                        {
                            // Matches on Name only and takes the first room with that name in the
                            // currently loaded Room.Lists.
                            Room currentRoom = Room.Lists.Find(obj => obj.Name == newRoom.Name);
                            if (currentRoom != null)
                            {
                                List<string> scennelist = currentRoom.SceneFilePathList;
                                // When the loaded room has no scenes, nothing is written for it
                                // and the incoming room file keeps its own list unchanged.
                                if (scennelist != null && scennelist.Count > 0)
                                {
                                    foreach (string sceneRoomName in newRoom.SceneFilePathList)
                                    {
                                        if (!scennelist.Contains(sceneRoomName))
                                        {
                                            // scennelist is the loaded room's own list, so this
                                            // also adds the path to that room in memory.
                                            scennelist.Add(sceneRoomName);
                                        }
                                    }
                                    //add
                                    newRoom.SceneFilePathList.Clear();
                                    // newRoom was deserialized separately, so clearing its list
                                    // does not empty scennelist; the merged list is copied in
                                    // afterwards.
                                    newRoom.SceneFilePathList.AddRange(scennelist);

                                    string backupPath = FileUtils.CreateRegionBackupTemporaryHome();
                                    // Writes the merged room JSON to newRoom.RoomFilePath with the
                                    // temporary home folder as the path argument, which is the
                                    // same folder that every caller restores from right after this
                                    // method.
                                    FileUtils.WriteFileByBytesWithPath(newRoom.RoomFilePath, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(newRoom)), backupPath);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Global scenes are merged before sockets; each merge catches its own errors, so a failure
        /// in one does not stop the other.
        /// </summary>
        private void RestoreConfiguration()
        {
            SetGlobalSceneList();
            SetSocketListList();
        }

        /// <summary>
        /// Adds every SocketList entry missing from UserConfig.Instance.SocketList and saves the
        /// config. Example: config [s1], SocketList [s1, s2] gives [s1, s2]. When SocketList is
        /// empty nothing is saved at all.
        /// </summary>
        public void SetSocketListList()
        {
            try
            {
                var socketList = UserConfig.Instance.SocketList;
                if (socketList == null)
                {
                    // A null config list is replaced by a local empty list that only becomes the
                    // config's list once an entry is actually added below.
                    socketList = new List<string>();
                }
                if (SocketList.Count > 0)
                {
                    for (int j = 0; j < SocketList.Count; j++)
                    {
                        if (!socketList.Contains(SocketList[j]))
                        {
                            socketList.Add(SocketList[j]);
                            // Assigned inside the loop so a new list created above is stored on
                            // the first addition; assigning the same list again is harmless.
                            UserConfig.Instance.SocketList = socketList;
                        }
                    }
                    // Saved once per call whenever SocketList has entries, even if every entry was
                    // already present.
                    UserConfig.Instance.SaveUserConfig();
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the global scene file as a JSON list of names, adds each GlobalSceneList entry it
        /// lacks and writes the list back. If reading or parsing throws, for example when the file
        /// is missing, nothing is written.
        /// </summary>
        public void SetGlobalSceneList()
        {
            try
            {
                byte[] configData = FileUtils.ReadFile(Scene.GlobalSceneFilePath);
                var deviceList = JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(configData));
                // A file holding JSON null starts the merge from an empty list instead of failing.
                if (deviceList == null)
                {
                    deviceList = new List<string>();
                }
                for (int j = 0; j < GlobalSceneList.Count; j++)
                {
                    if (!deviceList.Contains(GlobalSceneList[j]))
                    {
                        deviceList.Add(GlobalSceneList[j]);
                    }
                }
                // The file is rewritten even when no entry was added.
                FileUtils.WriteFileByBytes(Scene.GlobalSceneFilePath, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(deviceList)));
            }
            catch { }
        }

        public void InitAll()
        {
        }

        /// <summary>
        /// Returns the HomeInfo stored in the temporary home folder, or null when the file cannot
        /// be read or parsed. The file name is appended directly to the folder path, so that path
        /// must end with a separator.
        /// </summary>
        public HomeInfo ReadRegionInfoRes()
        {
            try
            {
                byte[] bytes = FileUtils.ReadFile(FileUtils.CreateRegionBackupTemporaryHome() + "HomeInfo");
                return JsonConvert.DeserializeObject<HomeInfo>(Encoding.UTF8.GetString(bytes));
            }
            catch
            {
                return null;
            }
        }

        //检测是否有未上传成功的数据
        public void CheckUploadRegionDataWhenOpenAPP()
        {
            // Resumes at most one pending step per call, in a fixed priority order: gateway
            // rebind, then home creation, then cloud upload; each branch returns so later steps
            // wait for a later start. Nothing is shown without a logged-in user or when
            // internetStatus is 0.
            if (MainPage.LoginUser == null || MainPage.LoginUser.IsLogin == false)
            {
                return;
            }

            // internetStatus 0 is treated as offline throughout this class, and pending flags
            // simply stay set.
            if (UserConfig.Instance.internetStatus == 0)
            {
                return;
            }
            //1. check bind
            if (UploadConfig.Instance.IfNeedChangeGateway)
            {
                // ShowIfBindGatewayAlter shows nothing when the pending HomeID is not the current
                // home, yet this return still skips the create and upload checks for this start.
                ShowIfBindGatewayAlter();
                return;
            }

            //2. check creat 
            if (UploadConfig.Instance.IfNeedCreateHome)
            {
                // Passes bFirst false, so declining clears the pending create flag while
                // confirming goes straight to the name dialog without re-recording it.
                ShowCreateHomeAlter(UploadConfig.Instance.HomeID, UploadConfig.Instance.HomeMac, false);
                return;
            }

            //3. check if need upload to server
            if (UploadConfig.Instance.IfNeedUploadDataToCloud)
            {
                // ShowAutomaticBackupAlter sets and saves the upload flag again before asking.
                ShowAutomaticBackupAlter();
                return;

            }
        }

        /// <summary>
        /// Reads HomeInfo from the temporary folder on the calling thread, then decides on the main
        /// thread: null does nothing, an empty MAC or a MAC equal to the current home's overwrites
        /// the current home, a home shared by another account discards the data, a matching owned
        /// home in HomeLists is offered for switching, and any other MAC leads to the gateway
        /// rebind prompt.
        /// </summary>
        public void CheckUploadRegionData()
        {
            HomeInfo mHomeInfo = ReadRegionInfoRes();

            Application.RunOnMainThread(() =>
            {
                //1.解压下来的文件中没有记录区域码
                if (mHomeInfo == null)
                {
                    // With no HomeInfo the temporary data is neither restored nor deleted.
                    return;
                }
                if (string.IsNullOrEmpty(mHomeInfo.MAC))
                {
                    // Data recorded without a MAC is put into the current home without asking.
                    OverwriteCurrentRegionExistingData();
                    return;
                }
                try
                {
                    // Removes dots and colons and upper-cases, so "aa:bb.cc" becomes "AABBCC";
                    // stored MACs are compared as they are, so they match only if already kept in
                    // this form.
                    mHomeInfo.MAC = mHomeInfo.MAC.Replace(".", "").ToUpper();
                    mHomeInfo.MAC = mHomeInfo.MAC.Replace(":", "").ToUpper();
                    //2 判断当前MAC，直接覆盖
                    if (mHomeInfo.MAC == UserConfig.Instance.CurrentRegion.MAC)
                    {
                        OverwriteCurrentRegionExistingData();
                        return;
                    }
                    //3 看是否是分享家庭
                    if (UserConfig.Instance.CurrentRegion.IsOthreShare == true)
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // When the current home is shared from another account, the incoming
                            // data is deleted after this alert rather than offered for restore.
                            string MACErrorNotReceiveData = Language.StringByID(MyInternationalizationString.MACErrorNotReceiveData);
                            new Alert(Language.StringByID(MyInternationalizationString.MACError), MACErrorNotReceiveData, Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                        // 删除掉
                        DeleteTemporaryHomeData();
                        return;
                    }
                   
                    //3 判断是否有已存储MAC
                    RegionInfoRes mMatchRegionInfoRes = UserConfig.Instance.HomeLists.Find(obj => obj.MAC == mHomeInfo.MAC && obj.IsOthreShare == false);
                    if (mMatchRegionInfoRes != null)
                    {
                        //4. 弹框确认是否切换到对应家庭，并且覆盖数据
                        ShowDifferentHomeOverwriteAlter(mMatchRegionInfoRes);
                        // The switch prompt restores into that home on confirm and deletes the
                        // temporary data on cancel.
                        return;
                    }

                    //提示input MAC or QR
                    ShowChangeGatewayAlter(mHomeInfo);
                }
                catch
                {
                }

            });
        }

        /// <summary>
        /// Deletes the temporary home folder on a thread-pool task and returns at once; the try
        /// only covers starting the task, so callers cannot wait for or see the deletion's outcome.
        /// </summary>
        public void DeleteTemporaryHomeData()
        {
            try
            {
                Task.Run(() =>
                {
                    FileUtils.DeleteRegionFiles(FileUtils.CreateRegionBackupTemporaryHome());
                });
            }
            catch
            {
            }
        }
        //覆盖已有家庭
        public void OverwriteCurrentRegionExistingData()
        {
            // Restores the temporary data into the current home on a worker task, then offers a
            // cloud backup; any exception shows a failure alert, and the loading view is hidden in
            // every case by the finally block.
            MainPage.LoadingStart("");
            Task.Run(() =>
            {
                try
                {
                    // Reads Room.Lists of the home still loaded, so it must run before the restore
                    // and InitAllRoom replace the room files and lists.
                    SetRoomSceneList();
                    FileUtils.RestoreRegionFilesNEW(FileUtils.CreateRegionBackupTemporaryHome());
                    RestoreConfiguration();
                    UserConfig.Instance.SaveUserConfig();
                    // Reloads rooms so Room.Lists reflects the files just restored.
                    Room.InitAllRoom();
                    Application.RunOnMainThread(() =>
                    {
                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus);
                    });
                    MainPage.LoginUser.SaveUserInfo();
                    // Called from the worker task; it posts its alert to the main thread itself
                    // and marks the upload as pending first.
                    ShowAutomaticBackupAlter();
                }
                catch (Exception)
                {
                    ShowFailAlert();
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Adds the home only when no entry in HomeLists has the same Id, so repeated calls do not
        /// duplicate it; the config is not saved here.
        /// </summary>
        private void AddToHomeLists(RegionInfoRes mTemporaryHome)
        {
            RegionInfoRes mRegionInfoRes = UserConfig.Instance.HomeLists.Find(obj => obj.Id == mTemporaryHome.Id);
            if (mRegionInfoRes == null)
            {
                UserConfig.Instance.HomeLists.Add(mTemporaryHome);
            }
        }

        /// <summary>
        /// Posts the alert to the main thread, so it can be called from worker tasks.
        /// </summary>
        private void ShowFailAlert()
        {
            Application.RunOnMainThread(() =>
            {
                string message0 = Language.StringByID(MyInternationalizationString.FailureToModify);
                new Alert(Language.StringByID(MyInternationalizationString.Tip), message0, Language.StringByID(MyInternationalizationString.Close)).Show();
            });
        }

        /// <summary>
        /// Confirm restores the temporary data into the current home the same way as
        /// OverwriteCurrentRegionExistingData and then rebinds the current home to the incoming
        /// MAC; cancel asks instead whether to create a new home for that MAC.
        /// </summary>
        public void ShowChangeGatewayAlter(HomeInfo mHomeInfo)
        {
            string message0 = Language.StringByID(MyInternationalizationString.IfBindGatewayToHome);
            Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), message0, Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            mAlert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                    MainPage.LoadingStart("");
                    Task.Run(() =>
                    {
                        try
                        {
                            SetRoomSceneList();
                            FileUtils.RestoreRegionFilesNEW(FileUtils.CreateRegionBackupTemporaryHome());
                            RestoreConfiguration();
                            UserConfig.Instance.SaveUserConfig();
                            Room.InitAllRoom();
                            MainPage.LoginUser.SaveUserInfo();
                            // The MAC comes from CheckUploadRegionData already stripped of
                            // separators and upper-cased.
                            ChangeHomeMACByHomeId(UserConfig.Instance.CurrentRegion.Id, mHomeInfo.MAC);
                        }
                        catch (Exception)
                        {
                            ShowFailAlert();
                        }
                        finally
                        {
                            Application.RunOnMainThread(() =>
                            {
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
                else
                {
                    //不绑定 再选择是否创建新家庭
                    ShowCreateHomeAlter(UserConfig.Instance.CurrentRegion.Id, mHomeInfo.MAC);
                }
            };
            mAlert.Show();
        }


        //提示：切换家庭
        public void ShowDifferentHomeOverwriteAlter(RegionInfoRes mRegionInfoRes)
        {
            // Confirm switches to the matching owned home and restores the temporary data into it;
            // cancel discards the temporary data.
            Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.IfSwitchToHome), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            mAlert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                    SwitchAndOverwriteCurrentRegionExistingData(mRegionInfoRes);
                }
                else
                {
                    //删除temporahome
                    DeleteTemporaryHomeData();
                }
            };
            mAlert.Show();
        }

        /// <summary>
        /// Parks the current home's root files in its own backup folder, restores the target home's
        /// backup into the root, merges the temporary data into it and makes it the current home.
        /// File progress fills 0 to 50 percent of the loading text; any exception shows a failure
        /// alert.
        /// </summary>
        public void SwitchAndOverwriteCurrentRegionExistingData(RegionInfoRes mRegionInfoRes, bool bAddHome = false)
        {
            MainPage.LoadingStart("");
            Task.Run(() =>
            {
                try
                {
                    // The root file list is taken before anything moves, and it also sets the
                    // denominator of the progress text.
                    List<string> backuplist = FileUtils.ReadFiles(true);
                    int index = 0;
                    if (string.IsNullOrEmpty(UserConfig.Instance.CurrentRegion.Name))
                    {
                        // A current home without a name falls back to the first saved home; an
                        // empty HomeLists throws here and ends in the failure alert.
                        UserConfig.Instance.CurrentRegion = UserConfig.Instance.HomeLists[0];
                    }

                    var currentFilePath = FileUtils.CreateRegionBackup(UserConfig.Instance.CurrentRegion.Id.ToString());

                    // The current home's backup folder is cleared first so it ends up holding only
                    // the files moved next.
                    FileUtils.DeleteRegionFiles(currentFilePath);
                    foreach (var fileNamestring in backuplist)
                    {
                        // These two files stay in the root and are left out of the progress count,
                        // so the text can stop below 50: 100 files including both give 98 counted
                        // and 49 percent.
                        if (fileNamestring != "linphonerc" && fileNamestring != "AccountListDB")
                        {
                            System.IO.FileInfo mFile = new System.IO.FileInfo(FileUtils.RootPath + fileNamestring);
                            if (mFile.Exists)
                            {
                                mFile.MoveTo(currentFilePath + fileNamestring);

                                Utlis.WriteLine("move file : " + fileNamestring);
                            }
                            // The posted lambda reads index when it runs, not when posted, so the
                            // text can show a later count than the file just moved.
                            index++;
                            Application.RunOnMainThread(() =>
                            {
                                // Example: 10 counted files of 40 listed give (10 / 40) * 50 =
                                // 12.5, shown as 12 percent after truncation.
                                int percentage = (int)((index * 1.0 / backuplist.Count) * 50);
                                MainPage.Loading.Text = percentage.ToString() + "%";
                            });
                        }
                    }
                    // The root is emptied so the target home's files are restored into a clean
                    // root.
                    FileUtils.DeleteAllFile();
                    FileUtils.RestoreRegionFiles(FileUtils.CreateRegionBackup(mRegionInfoRes.Id.ToString()));
                    // SetRoomSceneList reads Room.Lists, so the rooms of the target home are
                    // loaded before this merge runs.
                    Room.InitAllRoom();
                    SetRoomSceneList();
                    FileUtils.RestoreRegionFilesNEW(FileUtils.CreateRegionBackupTemporaryHome());
                    RestoreConfiguration();

                    // CurrentRegion changes only after every file step above has succeeded; an
                    // earlier exception leaves it on the previous home even though its files may
                    // already have moved.
                    UserConfig.Instance.CurrentRegion = mRegionInfoRes;
                    UserConfig.Instance.SaveUserConfig();
                    // Rooms are reloaded again now that the current home and config are final.
                    Room.InitAllRoom();
                    Application.RunOnMainThread(() =>
                    {
                        // Config refresh and the remote-link check run on the main thread.
                        UserConfig.Instance.RefreshUserConfig();
                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus);
                    });
                    MainPage.LoginUser.SaveUserInfo();

                    // The success text is prefixed to the upload question in the alert.
                    ShowAutomaticBackupAlter(Language.StringByID(MyInternationalizationString.SwitchRegionSuccessfully));
                }
                catch (Exception)
                {
                    ShowFailAlert();
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Marks a cloud upload as pending and saves that before any check, so going offline or
        /// lacking a home Id leaves the upload for the next app start. Confirm opens the backup
        /// dialog and leaves the flag set; cancel clears it.
        /// </summary>
        public void ShowAutomaticBackupAlter(string mesStr = "")
        {
            UploadConfig.Instance.IfNeedUploadDataToCloud = true;
            UploadConfig.Instance.SaveUserConfig();
            if (UserConfig.Instance.internetStatus == 0)
            {
                return;
            }
            // A current home without an Id gets no prompt, but the pending flag stays saved.
            if (UserConfig.Instance.CurrentRegion.Id == null)
            {
                return;
            }
            // Strings are joined with no separator, so mesStr must carry its own spacing; the
            // default empty string leaves only the question.
            var title = mesStr + Language.StringByID(MyInternationalizationString.IfUploadBackup);
            Application.RunOnMainThread(() =>
            {
                Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), title, Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                mAlert.ResultEventHandler += (sender2, e2) =>
                {
                    if (e2)
                    {
                        UploadToAutomaticBackup();
                    }
                    else
                    {
                        UploadConfig.Instance.IfNeedUploadDataToCloud = false;
                        UploadConfig.Instance.SaveUserConfig();
                    }
                };
                mAlert.Show();
            });
        }

        /// <summary>
        /// Shows the GatewayIsBound text followed directly by the account string from the server
        /// response.
        /// </summary>
        private void ShowGatewayIsBoundBy(string acountString)
        {
            Application.RunOnMainThread(() =>
            {
                string info = Language.StringByID(MyInternationalizationString.GatewayIsBound) + acountString;
                new Alert("", info, Language.StringByID(MyInternationalizationString.Close)).Show();

            });
        }
        /// <summary>
        /// 根据Id修改网关Mac
        /// </summary>
        /// <param name="homeId"></param>
        /// <param name="macString"></param>
        private void ChangeHomeMACByHomeId(string homeId, string macString)
        {
            // Records the rebind as pending before doing anything else, so an offline state,
            // server error or exception leaves it for ShowIfBindGatewayAlter to retry on the next
            // start. Offline returns early, and the loading view is still hidden by finally.
            MainPage.LoadingStart("");
            Task.Run(() =>
            {
                try
                {
                    UploadConfig.Instance.IfNeedChangeGateway = true;
                    UploadConfig.Instance.HomeID = homeId;
                    UploadConfig.Instance.HomeMac = macString;
                    UploadConfig.Instance.SaveUserConfig();

                    if (UserConfig.Instance.internetStatus == 0)
                    {
                        return;
                    }

                    string sendJson = JsonConvert.SerializeObject(new EditHomeMacObj
                    {
                        LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                        HomeId = homeId,
                        Mac = macString
                    });
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.EditHomeMac, sendJson);
                    // Success is matched case-insensitively; a null StateCode throws here and ends
                    // in FailureToServer.
                    if (pack.StateCode.ToUpper() == "SUCCESS")
                    {
                        Application.RunOnMainThread(() =>
                        {
                            // Only on success is the gateway MAC stored and the pending flag
                            // cleared, followed by a link check and the upload offer.
                            UserConfig.Instance.GatewayMAC = macString;
                            UserConfig.Instance.SaveUserConfig();
                            UploadConfig.Instance.IfNeedChangeGateway = false;
                            UploadConfig.Instance.SaveUserConfig();
                            EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus);
                            ShowAutomaticBackupAlter(Language.StringByID(MyInternationalizationString.BindingSuccess));
                        });
                    }
                    else
                    {
                        // "GatewayYesBind" is compared exactly; its response data carries the
                        // account shown in the alert.
                        if (pack.StateCode == "GatewayYesBind")
                        {
                            EditHomeMacORes mEditHomeMacORes = JsonConvert.DeserializeObject<EditHomeMacORes>(pack.ResponseData.ToString());
                            ShowGatewayIsBoundBy(mEditHomeMacORes.Account);
                        }
                        else
                        {
                            // Any other state code goes to the shared error alert for that API.
                            IMessageCommon.Current.ShowErrorInfoAlter(API.EditHomeMac, pack.StateCode);
                        }
                    }
                }
                catch
                {
                    // Network or parse errors show the server failure message; the pending rebind
                    // flag stays set.
                    MainPage.FailureToServer();
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        //创建家庭
        public void ShowCreateHomeAlter(string homeId, string macString, bool bFirst = true)
        {
            // Confirm moves on to creating a home for the MAC. Cancel deletes the temporary data
            // and, only when resumed at app start (bFirst false), also clears the pending create
            // flag; a first-time cancel leaves the flags untouched.
            string message0 = Language.StringByID(MyInternationalizationString.IsCreateHomeBindGateway);
            Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), message0, Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            mAlert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                    CreateHomeMACByHomeId(homeId, macString, bFirst);
                }
                else
                {
                    DeleteTemporaryHomeData();

                    if (!bFirst)
                    {
                        UploadConfig.Instance.IfNeedCreateHome = false;
                        UploadConfig.Instance.SaveUserConfig();
                    }
                }
            };
            mAlert.Show();
        }
        /// <summary>
        /// 根据Id创建网关Mac
        /// </summary>
        /// <param name="homeId"></param>
        /// <param name="macString"></param>
        private void CreateHomeMACByHomeId(string homeId, string macString, bool bFirst)
        {
            // A first request records the create as pending so it can be resumed; offline then
            // stops before the name dialog. A resumed request already has the flags stored and
            // opens the dialog directly.
            if (bFirst)
            {
                UploadConfig.Instance.IfNeedCreateHome = true;
                UploadConfig.Instance.HomeID = homeId;
                UploadConfig.Instance.HomeMac = macString;
                UploadConfig.Instance.SaveUserConfig();

                if (UserConfig.Instance.internetStatus == 0)
                {
                    return;
                }
            }
            ShowAddHomeDialog(homeId, macString);
        }

        /// <summary>
        /// Creates a home on the server with the entered name and the MAC, then adds it to
        /// HomeLists and switches into it so the temporary data is restored there. A failed or
        /// rejected request keeps the create pending.
        /// </summary>
        private void StratCreateHomeMACByHomeId(string homeId, string macString, string homeName)
        {
            MainPage.LoadingStart("");
            Task.Run(() =>
            {
                try
                {
                    AddHomeAndBindMacObj sendObj = new AddHomeAndBindMacObj
                    {
                        HomeName = homeName,
                        Mac = macString,
                        LoginAccessToken = MainPage.LoginUser.LoginTokenString
                    };
                    string sendJson = JsonConvert.SerializeObject(sendObj);
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.AddHomeAndBindMac, sendJson);
                    // A null StateCode throws here and ends in FailureToServer with the create
                    // still pending.
                    if (pack.StateCode.ToUpper() != "SUCCESS")
                    {
                        if (pack.StateCode == "GatewayYesBind")
                        {
                            EditHomeMacORes mEditHomeMacORes = JsonConvert.DeserializeObject<EditHomeMacORes>(pack.ResponseData.ToString());
                            ShowGatewayIsBoundBy(mEditHomeMacORes.Account);
                        }
                        else
                        {
                            IMessageCommon.Current.ShowErrorInfoAlter(API.EditHomeMac, pack.StateCode);
                        }
                        return;
                    }

                    // The pending create is cleared only after the server reports success.
                    UploadConfig.Instance.IfNeedCreateHome = false;
                    UploadConfig.Instance.SaveUserConfig();

                    // The new home's Id comes from the response; name and MAC come from what was
                    // sent.
                    EditHomeMacORes mORes = JsonConvert.DeserializeObject<EditHomeMacORes>(pack.ResponseData.ToString());
                    RegionInfoRes mRegionInfoRes = new RegionInfoRes();
                    mRegionInfoRes.Id = mORes.HomeId;
                    mRegionInfoRes.MAC = macString;
                    mRegionInfoRes.IsOthreShare = false;
                    mRegionInfoRes.Name = sendObj.HomeName;
                    UserConfig.Instance.HomeLists.Add(mRegionInfoRes);
                    UserConfig.Instance.SaveUserConfig();
                    // The switch starts its own worker task and loading view and moves the current
                    // home's files into its backup before the new home becomes current.
                    SwitchAndOverwriteCurrentRegionExistingData(mRegionInfoRes, true);
                }
                catch
                {
                    MainPage.FailureToServer();
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }


        //上传
        public void UploadToAutomaticBackup()
        {
            // Builds a dialog asking for a backup name; Save needs a non-blank trimmed name and a
            // logged-in user, then starts the upload and closes the dialog. Close just dismisses
            // it and leaves the upload flag as it is.
            Dialog mDialog = new Dialog();
            FrameLayout mFrameLayout = new FrameLayout();
            mFrameLayout.Gravity = Gravity.Center;
            mFrameLayout.Width = Application.GetRealWidth(500);
            mFrameLayout.Height = Application.GetRealHeight(500);
            mFrameLayout.BackgroundColor = SkinStyle.Current.DialogColor;
            mFrameLayout.Radius = 5;
            mFrameLayout.BorderColor = SkinStyle.Current.Transparent;
            mFrameLayout.BorderWidth = 0;
            mDialog.AddChidren(mFrameLayout);

            Button mButton = new Button();
            mButton.Height = Application.GetRealHeight(80);
            mButton.BackgroundColor = SkinStyle.Current.DialogTitle;
            mButton.TextAlignment = TextAlignment.Center;
            mButton.TextID = MyInternationalizationString.Backup;
            mButton.TextColor = SkinStyle.Current.DialogTextColor;
            mFrameLayout.AddChidren(mButton);

            Button mButtonRemark = new Button();
            mButtonRemark.Gravity = Gravity.CenterHorizontal;
            mButtonRemark.Y = Application.GetRealHeight(100);
            mButtonRemark.Width = Application.GetRealWidth(400);
            mButtonRemark.Height = Application.GetRealHeight(80);
            mButtonRemark.TextID = MyInternationalizationString.Remark;
            mButtonRemark.TextAlignment = TextAlignment.CenterLeft;
            mButtonRemark.TextColor = SkinStyle.Current.TextColor;
            mFrameLayout.AddChidren(mButtonRemark);

            EditText etBackupRemark = new EditText();
            etBackupRemark.Gravity = Gravity.CenterHorizontal;
            etBackupRemark.Width = Application.GetRealWidth(400);
            etBackupRemark.Height = Application.GetRealHeight(80);
            etBackupRemark.Y = mButtonRemark.Bottom;
            etBackupRemark.TextAlignment = TextAlignment.Center;
            etBackupRemark.Radius = 5;
            etBackupRemark.BorderColor = SkinStyle.Current.BorderColor;
            etBackupRemark.BorderWidth = 1;
            etBackupRemark.TextColor = SkinStyle.Current.TextColor;
            mFrameLayout.AddChidren(etBackupRemark);
            etBackupRemark.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
            };

            FrameLayout mFrameLayoutBtn = new FrameLayout();
            // The button bar sits at 500 - 80 = 420 in the same units as the 500-high frame and is
            // 85 high.
            mFrameLayoutBtn.Y = Application.GetRealHeight(500 - 80);
            mFrameLayoutBtn.Height = Application.GetRealHeight(85);
            mFrameLayoutBtn.BackgroundColor = SkinStyle.Current.DialogTitle;
            mFrameLayout.AddChidren(mFrameLayoutBtn);

            Button mButtonClose = new Button();
            mButtonClose.Width = Application.GetRealWidth(249);
            mButtonClose.TextID = MyInternationalizationString.Close;
            mButtonClose.TextAlignment = TextAlignment.Center;
            mFrameLayoutBtn.AddChidren(mButtonClose);
            mButtonClose.MouseUpEventHandler += (sender, e) =>
            {
                mDialog.Close();
            };

            Button mButtonLine = new Button();
            // Close, a 1-wide divider and Save are placed left to right, each at the Right edge of
            // the one before.
            mButtonLine.X = mButtonClose.Right;
            mButtonLine.Width = 1;
            mButtonLine.BackgroundColor = SkinStyle.Current.Black50Transparent;
            mFrameLayoutBtn.AddChidren(mButtonLine);

            Button mButtonSave = new Button();
            mButtonSave.X = mButtonLine.Right;
            mButtonSave.Width = Application.GetRealWidth(249);
            mButtonSave.TextID = MyInternationalizationString.SAVE;
            mButtonSave.TextAlignment = TextAlignment.Center;
            mFrameLayoutBtn.AddChidren(mButtonSave);
            mButtonSave.MouseUpEventHandler += (sender2, e2) =>
            {
                // The name is trimmed first, so a name of only spaces counts as blank.
                if (etBackupRemark.Text.Trim() == "")
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.InputNewBakeUpFilesName), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                if (MainPage.LoginUser == null)
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseLoginSystem), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // The dialog closes right away; the upload continues on a worker task with its own
                // loading text.
                userBakeupFile(etBackupRemark.Text.Trim());
                mDialog.Close();
            };
            mDialog.Show();
        }

        /// <summary>
        /// Creates a named backup folder on the server for the current home, then uploads the local
        /// files into the returned BackupClassId, all on one worker task. When the request object
        /// reports IsOtherAccountCtrl, the master account's base URL and token are used instead.
        /// </summary>
        private void userBakeupFile(string groupName)
        {
            MainPage.LoadingStart(Language.StringByID(MyInternationalizationString.Uploading));
            Task.Run(() =>
            {
                try
                {
                    var upData = new AddHomeAppGatewayNameObj
                    {
                        HomeId = UserConfig.Instance.CurrentRegion.Id,
                        BackupName = groupName,
                        LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                    };
                    string urlHead = MainPage.RequestHttpsHostZigbee;

                    if (upData.IsOtherAccountCtrl)
                    {
                        urlHead = UserConfig.Instance.MasterAccountRequestBaseUrl;
                        upData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                    }

                    string sendJson = JsonConvert.SerializeObject(upData);
                    ResponsePackNew pack = MainPage.RequestHttpsNew(API.AddHomeAppGatewayName, sendJson, urlHead);
                    if (pack.StateCode.ToUpper() == "SUCCESS")
                    {
                        string folderName = JsonConvert.DeserializeObject<AddBackupNameResult>(pack.ResponseData.ToString()).BackupClassId;
                        // Runs synchronously on this task, so the finally below hides the loading
                        // view only after the upload ends.
                        UpLoadBackupFileNEW(folderName);
                    }
                    else
                    {
                        IMessageCommon.Current.ShowErrorInfoAlter(API.AddHomeAppGatewayName, pack.StateCode);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown during the file upload, shows the
                    // check-internet alert and logs the message.
                    Application.RunOnMainThread(() =>
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.CheckInternet), Language.StringByID(MyInternationalizationString.Close)).Show();
                        Utlis.WriteLine(ex.Message);
                    });
                }
                finally
                {
                    Application.RunOnMainThread(() =>
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Asks the server to delete a partly uploaded backup folder, using the master account URL
        /// and token when the request object reports IsOtherAccountCtrl. The response is ignored
        /// and errors are swallowed; the loading view is hidden either way.
        /// </summary>
        private void DeleteFolderDataAfterUploadFailed(string folderID)
        {
            try
            {
                var delData = new DelHomeAppGatewayNameObj
                {
                    BackupClassId = folderID,
                    HomeId = UserConfig.Instance.CurrentRegion.Id,
                    LoginAccessToken = MainPage.LoginUser.LoginTokenString,
                };
                string urlHead = MainPage.RequestHttpsHostZigbee;

                if (delData.IsOtherAccountCtrl)
                {
                    urlHead = UserConfig.Instance.MasterAccountRequestBaseUrl;
                    delData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                }

                string sendJson = JsonConvert.SerializeObject(delData);
                MainPage.RequestHttpsNew(API.DelHomeAppGatewayName, sendJson, urlHead);
            }
            catch
            {
            }
            finally
            {
                Application.RunOnMainThread(() =>
                {
                    MainPage.Loading.Hide();
                });
            }
        }

        public void ShowIfBindGatewayAlter()
        {
            // The prompt is only for the home the pending rebind was recorded for; for other homes
            // nothing is shown.
            if (UploadConfig.Instance.HomeID != UserConfig.Instance.CurrentRegion.Id)
            {
                return;
            }
            string message0 = Language.StringByID(MyInternationalizationString.GatewayNotBound);
            Alert mAlert = new Alert(Language.StringByID(MyInternationalizationString.Tip), message0, Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
            mAlert.ResultEventHandler += (sender2, e2) =>
            {
                if (e2)
                {
                        // Retries with the stored HomeID and HomeMac; cancel does nothing, so the
                        // prompt returns on the next start.
                        ChangeHomeMACByHomeId(UploadConfig.Instance.HomeID, UploadConfig.Instance.HomeMac);
                }
            };
            mAlert.Show();
        }

        /// <summary>
        /// Builds the same layout as the backup dialog but asks for a home name; Save needs a
        /// non-blank trimmed name and a logged-in user, then starts the create request and closes
        /// the dialog.
        /// </summary>
        public void ShowAddHomeDialog(string homeId, string macString)
        {
            Dialog mDialog = new Dialog();
            FrameLayout mFrameLayout = new FrameLayout();
            mFrameLayout.Gravity = Gravity.Center;
            mFrameLayout.Width = Application.GetRealWidth(500);
            mFrameLayout.Height = Application.GetRealHeight(500);
            mFrameLayout.BackgroundColor = SkinStyle.Current.DialogColor;
            mFrameLayout.Radius = 5;
            mFrameLayout.BorderColor = SkinStyle.Current.Transparent;
            mFrameLayout.BorderWidth = 0;
            mDialog.AddChidren(mFrameLayout);

            Button mButton = new Button();
            mButton.Height = Application.GetRealHeight(80);
            mButton.BackgroundColor = SkinStyle.Current.DialogTitle;
            mButton.TextAlignment = TextAlignment.Center;
            mButton.TextID = MyInternationalizationString.HonseManagement;
            mButton.TextColor = SkinStyle.Current.DialogTextColor;
            mFrameLayout.AddChidren(mButton);

            Button mButtonZoneName = new Button();
            mButtonZoneName.Gravity = Gravity.CenterHorizontal;
            mButtonZoneName.Y = Application.GetRealHeight(100);
            mButtonZoneName.Width = Application.GetRealWidth(400);
            mButtonZoneName.Height = Application.GetRealHeight(80);
            mButtonZoneName.TextID = MyInternationalizationString.ResidentialName;
            mButtonZoneName.TextAlignment = TextAlignment.CenterLeft;
            mButtonZoneName.TextColor = SkinStyle.Current.TextColor;
            mFrameLayout.AddChidren(mButtonZoneName);

            EditText etZoneName = new EditText();
            etZoneName.Gravity = Gravity.CenterHorizontal;
            etZoneName.Width = Application.GetRealWidth(400);
            etZoneName.Height = Application.GetRealHeight(80);
            etZoneName.Y = mButtonZoneName.Bottom;
            etZoneName.TextAlignment = TextAlignment.Center;
            etZoneName.Radius = 5;
            etZoneName.BorderColor = SkinStyle.Current.BorderColor;
            etZoneName.BorderWidth = 1;
            etZoneName.TextColor = SkinStyle.Current.TextColor;
            mFrameLayout.AddChidren(etZoneName);
            etZoneName.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
            };

            FrameLayout mFrameLayoutBtn = new FrameLayout();
            mFrameLayoutBtn.Y = Application.GetRealHeight(500 - 80);
            mFrameLayoutBtn.Height = Application.GetRealHeight(85);
            mFrameLayoutBtn.BackgroundColor = SkinStyle.Current.DialogTitle;
            mFrameLayout.AddChidren(mFrameLayoutBtn);

            Button mButtonClose = new Button();
            mButtonClose.Width = Application.GetRealWidth(249);
            mButtonClose.TextID = MyInternationalizationString.Close;
            mButtonClose.TextAlignment = TextAlignment.Center;
            mFrameLayoutBtn.AddChidren(mButtonClose);
            mButtonClose.MouseUpEventHandler += (sender, e) =>
            {
                mDialog.Close();
            };

            Button mButtonLine = new Button();
            mButtonLine.X = mButtonClose.Right;
            mButtonLine.Width = 1;
            mButtonLine.BackgroundColor = SkinStyle.Current.Black50Transparent;
            mFrameLayoutBtn.AddChidren(mButtonLine);

            Button mButtonSave = new Button();
            mButtonSave.X = mButtonLine.Right;
            mButtonSave.Width = Application.GetRealWidth(249);
            mButtonSave.TextID = MyInternationalizationString.SAVE;
            mButtonSave.TextAlignment = TextAlignment.Center;
            mFrameLayoutBtn.AddChidren(mButtonSave);
            mButtonSave.MouseUpEventHandler += (sender2, e2) =>
            {
                // Trimmed first, so a name of only spaces is rejected.
                if (etZoneName.Text.Trim() == "")
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterZoneName), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                if (MainPage.LoginUser == null)
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseLoginSystem), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                StratCreateHomeMACByHomeId(homeId, macString, etZoneName.Text.Trim());
                mDialog.Close();
            };
            mDialog.Show();
        }

        /// <summary>
        /// Uploads fileList[startIndex1..endIndex1], both inclusive. Files over 10240 bytes go one
        /// at a time and their results are only logged; all smaller files go together in one final
        /// request, whose result alone decides the return value. Example: sizes 5000, 20000, 300
        /// send the 20000-byte file alone, then a batch of two.
        /// </summary>
        private bool UploadDataBackupNew(UploadHomeAppGatewaySubFilesObj upData, string mUrlHead, List<string> fileList, int startIndex1, int endIndex1)
        {
            try
            {
                List<FileInfoData> fileContentList = new List<FileInfoData>();

                for (int i = startIndex1; i <= endIndex1; i++)
                {
                    var mFileInfoData = new FileInfoData();
                    mFileInfoData.BackupFileName = fileList[i];
                    mFileInfoData.BackupFileContent = FileUtils.ReadFile(fileList[i]);
                    // The 10240-byte threshold picks single uploads; exactly 10240 bytes still
                    // goes in the batch.
                    if (mFileInfoData.BackupFileContent.Length > 10240)
                    {
                        if (fileList[i].Contains("_"))
                        {
                            // upData is shared by all requests, so its file list is overwritten
                            // here and replaced again before the batch request.
                            upData.UploadSubFileLists = new List<FileInfoData> { mFileInfoData };
                            string sendJson11 = JsonConvert.SerializeObject(upData);
                            ResponsePackNew pack11 = MainPage.RequestHttpsNew(API.UploadHomeAppGatewaySubFiles, sendJson11, mUrlHead);
                            if (pack11.StateCode.ToUpper() == "SUCCESS")
                            {
                                Utlis.WriteLine("Big上传成功2：" + mFileInfoData.BackupFileName);

                            }
                            else
                            {
                                Utlis.WriteLine("Big上传失败2：" + mFileInfoData.BackupFileName);

                            }
                        }
                        else
                        {
                            // Names without "_" are sent as raw bytes through RequestHttpsNewBig,
                            // with the metadata copied from upData.
                            UploadHomeAppGatewaySubFilesBigObj mUploadHomeAppGatewaySubFilesBigObj = new UploadHomeAppGatewaySubFilesBigObj();
                            mUploadHomeAppGatewaySubFilesBigObj.RequestVersion = upData.RequestVersion;
                            mUploadHomeAppGatewaySubFilesBigObj.HomeId = upData.HomeId;
                            mUploadHomeAppGatewaySubFilesBigObj.BackupClassId = upData.BackupClassId;
                            mUploadHomeAppGatewaySubFilesBigObj.FileName = fileList[i];
                            mUploadHomeAppGatewaySubFilesBigObj.IsOtherAccountCtrl = upData.IsOtherAccountCtrl;
                            ResponsePackNew pack = MainPage.RequestHttpsNewBig(API.UploadHomeAppGatewaySingleSubFile, mFileInfoData.BackupFileContent, mUploadHomeAppGatewaySubFilesBigObj, mUrlHead);
                            if (pack.StateCode.ToUpper() == "SUCCESS")
                            {
                                Utlis.WriteLine("Big上传成功：" + mUploadHomeAppGatewaySubFilesBigObj.FileName);

                            }
                            else
                            {
                                Utlis.WriteLine("Big上传失败：" + mUploadHomeAppGatewaySubFilesBigObj.FileName);

                            }
                        }
                    }
                    else
                    {
                        fileContentList.Add(mFileInfoData);
                    }
                }

                // The batch request is sent even when every file in the range was large, with an
                // empty list.
                upData.UploadSubFileLists = fileContentList;
                string sendJson = JsonConvert.SerializeObject(upData);
                ResponsePackNew pack2 = MainPage.RequestHttpsNew(API.UploadHomeAppGatewaySubFiles, sendJson, mUrlHead);
                if (pack2.StateCode.ToUpper() == "SUCCESS")
                {
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                // A read failure or a null StateCode counts the whole range as failed.
                return false;
            }

        }

        /// <summary>
        /// Uploads every root file except config, login, account and MQTT files and entries named
        /// "null", in ranges of maxThreads files sent one after another on the calling thread.
        /// Failed ranges are counted; any failure deletes the server backup folder and reports
        /// failure. An empty file list does nothing and shows no alert.
        /// </summary>
        public void UpLoadBackupFileNEW(string mBackupClassId, int maxThreads = 20)
        {
            List<string> fileList = FileUtils.ReadFiles(true).FindAll(obj => obj != "null" && obj != UserConfig.configFile && obj != UserInfo.GlobalRegisterFile && obj != "AccountListDB" && obj != MqttInfoConfig.ConfigFile);
            if (fileList.Count > 0)
            {
                if (maxThreads > fileList.Count)
                {
                    // Capping at the file count keeps resultCount at least 1 whenever there are
                    // files.
                    maxThreads = fileList.Count;
                }

                int index = 0;
                int index1 = 0;
                // Integer division; the last range takes the remainder. Example: 45 files and 20
                // give 2 ranges, 0..19 and 20..44, so the last holds 25 files.
                int resultCount = fileList.Count / maxThreads;
                #region AddHomeAppGatewaySubFiles
                UploadHomeAppGatewaySubFilesObj upData = new UploadHomeAppGatewaySubFilesObj();
                upData.HomeId = UserConfig.Instance.CurrentRegion.Id;
                upData.BackupClassId = mBackupClassId;
                upData.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                string urlHead = MainPage.RequestHttpsHostZigbee;

                // Same master account switch as the folder request, decided by the request object.
                if (upData.IsOtherAccountCtrl)
                {
                    urlHead = UserConfig.Instance.MasterAccountRequestBaseUrl;
                    upData.LoginAccessToken = UserConfig.Instance.MasterAccountToken;
                }


                #endregion

                for (int i = 1; i <= resultCount; i++)
                {
                    #region SENDdATA
                    var startIndex1 = (i - 1) * maxThreads;
                    int endIndex1 = maxThreads * i - 1;
                    // The last range runs to the final file so the remainder is not dropped.
                    if (i == resultCount)
                    {
                        endIndex1 = fileList.Count - 1;
                    }
                    int startIndex = startIndex1;
                    int endIndex = endIndex1;
                    var mResult = UploadDataBackupNew(upData, urlHead, fileList, startIndex, endIndex);
                    if (mResult == true)
                    {
                        index++;
                        // Progress is successful ranges over all ranges; the lambda reads index
                        // when it runs, so it can show a later count.
                        Application.RunOnMainThread(() =>
                        {
                            int percentage = (int)((index * 1.0 / resultCount) * 100);
                            MainPage.Loading.Text = percentage.ToString() + "%";
                        });
                    }
                    index1++;

                    #endregion
                }
                Utlis.WriteLine("上传完成");
                // A single failed range discards the whole backup on the server.
                if (index != resultCount)
                {
                    //delete
                    DeleteFolderDataAfterUploadFailed(mBackupClassId);
                    Application.RunOnMainThread(() =>
                    {
                        new Alert("", Language.StringByID(MyInternationalizationString.FailedToBackupFile), Language.StringByID(MyInternationalizationString.Close)).Show();
                        MainPage.Loading.Hide();
                    });
                }
                else
                {
                    // The loading view is not hidden here on success; the caller's finally block
                    // hides it.
                    Application.RunOnMainThread(() =>
                    {
                        new Alert("", Language.StringByID(MyInternationalizationString.BackupFileIsSuccessful), Language.StringByID(MyInternationalizationString.Close)).Show();
                    });
                }

            }
        }
    }
}
