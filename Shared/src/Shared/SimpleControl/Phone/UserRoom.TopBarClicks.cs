/*
 * Runs the top-bar actions of the phone room page: leaving the page, editing which scenes and
 * devices the room holds, switching between homes, and a loop that polls lights for energy
 * readings. Switching homes fetches the home list on a background task when none is cached, then
 * builds a picker dialog on the main thread. Picking another home moves the current home's local
 * files into that home's backup folder, clears the root, restores the chosen home's folder, saves
 * the new current region and reloads the rooms. Network calls and file moves run off the main
 * thread, and their UI updates are posted back through Application.RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl;

namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        /// <summary>
        /// Static, so this and the fields below are shared by every UserRoom instance rather than
        /// held per page.
        /// </summary>
        static UserRoom curView = null;
        static string AirQCity = "";
        static string AirQTemp = "";
       
        static string AirQHumidityIcon = "";
        static string AirQHumidity = "";
        static string AirQAirIcon = "";
        static string AirQAirPM25 = "";
        static string AirQAirPM25Icon = "";

        /// <summary>
        /// Only detaches this page from its parent layout; nothing is saved here.
        /// </summary>
        private void ClickBack(object sender, MouseEventArgs e)
        {
            this.RemoveFromParent();
        }

        /// <summary>
        /// Opens the device list page for this room and hands it two callbacks: one rebuilds this
        /// view, the other writes the edited scene and device lists back to the room.
        /// </summary>
        private void ClickEdit(object sender, MouseEventArgs e)
        {
            UserDeviceListPage page = new UserDeviceListPage(room,showList, roomFilePath);
            page.Show();

            Action UpdateView = () =>
            {
                InitRoomView(roomFilePath);
            };
            // The lists are cleared before AddRange, so the edited lists replace the old ones:
            // entries removed on the edit page disappear and kept entries are not doubled.
            Action<List<string>,List<string>> UpdateRoom = (roomSceneFilePathList,roomDeviceFilePathList) =>
            {
                room.SceneFilePathList.Clear();
                room.SceneFilePathList.AddRange(roomSceneFilePathList);

                room.DeviceFilePathList.Clear();
                room.DeviceFilePathList.AddRange(roomDeviceFilePathList);

                // The room is saved to its file first; the in-memory copy is then updated from the
                // same path, and every room is reinitialised so other pages see the change.
                room.Save(room.RoomFilePath);
                Room.UpdateMemorry(room.RoomFilePath);
                Room.InitAllRoom();
            };

            page.ShowPage(UpdateView, UpdateRoom);
        }
        /// <summary>
        /// The loading indicator starts on the main thread, and the possible network request runs
        /// on a Task so the UI stays responsive.
        /// </summary>
        private void ClickChange(object sender, MouseEventArgs e)
        {
            MainPage.Loading.Start();
            new Task(() =>
            {
                //网络请求获取家的列表
                if (UserConfig.Instance.HomeLists.Count == 0)
                {
                    // The request is made only when no homes are cached. Any exception is
                    // swallowed, so the dialog still opens with whatever list exists, possibly
                    // empty.
                    try
                    {
                        GetHomePagerObj getHomePagerObj = new GetHomePagerObj();
                        getHomePagerObj.ReqDto.LoginAccessToken = MainPage.LoginUser.LoginTokenString;

                        string jsonStr = JsonConvert.SerializeObject(getHomePagerObj);
                        ResponsePackNew response = MainPage.RequestHttpsNew(API.GetHomePager, jsonStr, "", 10, "POST");
                        // The state code is upper-cased, so "success" in any case counts. Only
                        // then is the page data stored as HomeLists and the config saved; any
                        // other code leaves the cache unchanged.
                        if (response.StateCode.ToUpper() == "SUCCESS")
                        {
                            ResidenceRes residenceRes = JsonConvert.DeserializeObject<ResidenceRes>(response.ResponseData.ToString());
                            UserConfig.Instance.HomeLists = residenceRes.PageData;
                            UserConfig.Instance.SaveUserConfig();
                        }
                    }
                    catch
                    {
                    }
                }

                // The dialog touches controls, so it is built on the main thread after the fetch
                // finishes.
                Application.RunOnMainThread(() =>
                {                    
                    MainPage.Loading.Hide();
                    Dialog dialog = new Dialog();
                    FrameLayout bodyView = new FrameLayout();
                    dialog.AddChidren(bodyView);


                    // Tapping the dialog's background layout closes the dialog without switching
                    // homes.
                    bodyView.MouseUpEventHandler += (sender, e) =>
                    {
                        dialog.Close();
                    };

                    VerticalScrolViewLayout empty = new VerticalScrolViewLayout()
                    {
                        Y = Application.GetRealHeight(126),
                        Gravity = Gravity.CenterHorizontal,
                        Width = Application.GetRealWidth(500),
                        Height = Application.GetRealHeight(360),
                        BackgroundColor = SkinStyle.Current.MainColor,
                        Radius = 5,
                        BorderColor = SkinStyle.Current.Transparent,
                        BorderWidth = 0
                    };
                    bodyView.AddChidren(empty);

                    // Each home gets one 110-high row in the scroll view. A 3-high line at Y 107
                    // acts as the row's separator.
                    foreach (RegionInfoRes homeTemp in UserConfig.Instance.HomeLists)
                    {
                        FrameLayout body = new FrameLayout()
                        {
                            Height = Application.GetRealHeight(110),
                        };
                        empty.AddChidren(body);

                        
                        Button button0 = new Button()
                        {
                            Y = Application.GetRealHeight(107),
                            Height = Application.GetRealHeight(3),
                            BackgroundColor = SkinStyle.Current.Black50Transparent
                        };
                        body.AddChidren(button0);

                        // The dot is shown only for homes other than the current one; the current
                        // home's row gets the check icon further down instead.
                        Button signPoint = new Button()
                        {
                            Width = Application.GetRealWidth(10),
                            Height = Application.GetRealHeight(10),
                            X = Application.GetRealWidth(50),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "Item/Point.png",
                            SelectedImagePath = "Item/Point.png",
                            Visible = homeTemp.Id != UserConfig.Instance.CurrentRegion.Id,
                        };
                        body.AddChidren(signPoint);

                        Button button1 = new Button()
                        {
                            Width = Application.GetRealWidth(550),
                            Text = homeTemp.Name,
                            TextAlignment = TextAlignment.Left,
                            X = Application.GetRealWidth(90),
                            TextColor = SkinStyle.Current.TextColor1,
                        };
                        body.AddChidren(button1);
                        // Tapping the current home does nothing; any other home starts the switch.
                        button1.MouseUpEventHandler += (sender, e) =>
                        {
                            if (UserConfig.Instance.CurrentRegion.Id == homeTemp.Id)
                            {
                                return;
                            }
                            MainPage.Loading.Start("");
                            // The switch does file I/O, so it runs on its own thread. IsBackground
                            // means that thread does not keep the process alive on exit.
                            Thread t = new Thread(new ThreadStart(() =>
                            {
                                try
                                {
                                    // Names from ReadFiles are relative to FileUtils.RootPath, as
                                    // the FileInfo path below shows.
                                    var backuplist = FileUtils.ReadFiles(true);
                                    int index = 0;

                                    // The current home's backup folder is emptied first, so after
                                    // the loop it holds only the files moved in this pass.
                                    string targetFolder = FileUtils.CreateRegionBackup(UserConfig.Instance.CurrentRegion.Id.ToString());
                                    FileUtils.DeleteRegionFiles(targetFolder);

                                    foreach (string file in backuplist)
                                    {
                                        // The account-wide files stay in the root for every home.
                                        if (file == "linphonerc" || file == "AccountListDB")
                                        {
                                            continue;
                                        }
                                        // Files that no longer exist are skipped but still
                                        // counted, so progress still reaches the end of its range.
                                        System.IO.FileInfo fi = new System.IO.FileInfo(FileUtils.RootPath + file);
                                        if (fi.Exists)
                                        {
                                            fi.MoveTo(targetFolder + file);
                                            Utlis.WriteLine($"move file : {file}");
                                        }
                                        index++;
                                        // Moving files fills only the first half of the progress
                                        // range. For example, with 20 files, after the 5th move it
                                        // shows 5 / 20 * 50 = 12.5, truncated to "12%".
                                        Application.RunOnMainThread(() =>
                                        {
                                            int number = (int)((double)index / (double)backuplist.Count * 50.0);
                                            MainPage.Loading.Text = number + "%";
                                        });
                                    }
                                    // With the old home's files moved out, the root is cleared and
                                    // the chosen home's backup folder is restored into it.
                                    FileUtils.DeleteAllFile();
                                    FileUtils.RestoreRegionFiles(FileUtils.CreateRegionBackup(homeTemp.Id.ToString()));
                                    // CurrentRegion is set after the refresh and then saved, so
                                    // the saved config names the chosen home; the login info is
                                    // saved as well.
                                    UserConfig.Instance.RefreshUserConfig();
                                    UserConfig.Instance.CurrentRegion = homeTemp;
                                    UserConfig.Instance.SaveUserConfig();
                                    MainPage.LoginUser.SaveUserInfo();

                                    // Rooms are reloaded from the restored files before the view
                                    // is redrawn on the main thread.
                                    Room.InitAllRoom();
                                    Application.RunOnMainThread(() =>
                                    {
                                        Alert alert = new Alert(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Tip), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.SwitchRegionSuccessfully), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close));
                                        alert.Show();
                                        InitRoomView(roomFilePath);
                                        EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
                                    });
                                }
                                catch(Exception exc)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        Alert alert = new Alert("Tips", Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.OperationFailed), Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Close));
                                        alert.Show();
                                    });
                                    Utlis.WriteLine(exc.Message);
                                }
                                finally
                                {
                                    // Success and failure both end here, so the loading indicator
                                    // is hidden and the picker closed either way.
                                    Application.RunOnMainThread(() =>
                                    {
                                        MainPage.Loading.Hide();
                                        dialog.Close();
                                    });
                                }

                            }));
                            t.IsBackground = true;
                            t.Start();

                        };
                        //如果是当前Page 则显示图标
                        if (homeTemp.Id == UserConfig.Instance.CurrentRegion.Id)
                        {
                            // Only the current home's row gets the check icon and the backup
                            // button.
                            Button button2 = new Button()
                            {
                                X = Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(25),
                                Width = Application.GetRealWidth(72),
                                Height = Application.GetRealHeight(61),
                                UnSelectedImagePath = "Skin/Check.png"
                            };
                            body.AddChidren(button2);

                            Button button3 = new Button()
                            {
                                X = Application.GetRealWidth(400),
                                Gravity = Gravity.CenterVertical,
                                Width = Application.GetRealWidth(75),
                                Height = Application.GetRealHeight(75),
                                UnSelectedImagePath = "AccountSettings/Backup.png"
                            };
                            body.AddChidren(button3);
                            // The backup page is added as the last child of FavoritePageView, and
                            // PageIndex is set to ChildrenCount - 1 to show it.
                            button3.MouseUpEventHandler += (sender, e) => {
                                Databackup databackup = new Databackup();
                                UserMiddle.FavoritePageView.AddChidren(databackup);
                                databackup.DatabackupShow();
                                UserMiddle.FavoritePageView.PageIndex = UserMiddle.FavoritePageView.ChildrenCount - 1;
                                dialog.Close();
                            };
                        }
                    }
                    dialog.Show();
                   

                });
            }).Start();
        }

        /// <summary>
        /// Loops forever and never returns, so it must run on its own thread. Every 10 seconds it
        /// sends ReadAnalogValue to each light in EnergtLightList, with 0x0A and the light's LoopID
        /// as payload. The parameter is not read.
        /// </summary>
        private void ReadLightEnergy(object obj)
        {
            while (true)
            {
                foreach (Common light in EnergtLightList)
                {
                    Control.ControlBytesSend(Command.ReadAnalogValue, light.SubnetID, light.DeviceID, new byte[] { 0x0A, light.LoopID }, SendCount.Zero, null);
                }
                Thread.Sleep(1000 * 10);
            }
        }

    }
}
