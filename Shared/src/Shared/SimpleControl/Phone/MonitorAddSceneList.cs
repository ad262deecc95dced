/*
 * Lets the user pick which scenes are linked to one camera, identified by the Id of the
 * MonitorData passed to showVideoMonitoring. The list of scenes is built from the global scene
 * index file plus each named room's scene paths. Each scene that resolves becomes a row with a
 * check mark. Tapping a row adds or removes a matching entry in
 * EZMonitor.CommonList.MonitorScenePathList in memory. Both the back and save buttons call Save
 * and then CameraList before closing the view, so edits are written out whichever way the page is
 * left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Shared.IO;
using Shared.SimpleControl.R;
using Debug = System.Diagnostics.Debug;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// Full-screen page that is added to a parent by the caller; it removes itself once the user
    /// leaves.
    /// </summary>
    public class MonitorAddSceneList:FrameLayout
    {
        /// <summary>
        /// Set as a side effect of a tap. It holds the ControlType label of the last entry added,
        /// not of any particular row.
        /// </summary>
        public string SceneType;
        public MonitorAddSceneList()
        {
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        /// <summary>
        /// Builds the whole page in one pass, so it should be called once per instance. Calling it
        /// again adds a second set of controls on top of the first.
        /// </summary>
        public void showVideoMonitoring(MonitorData data)
        {
            FrameLayout nav = new FrameLayout() { Height = Application.GetRealHeight(136) };
            AddChidren(nav);

            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.EZVIZ),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
                Y = Application.GetRealHeight(10)
            };
            nav.AddChidren(btnTitle);

            Button btnBack = new Button();
            btnBack.Height = Application.GetRealHeight(90);
            btnBack.Width = Application.GetRealWidth(85);
            btnBack.UnSelectedImagePath = "Item/Back.png";
            btnBack.SelectedImagePath = "Item/BackSelected.png";
            btnBack.Y = Application.GetRealHeight(30);
            nav.AddChidren(btnBack);
            // Persists the list and refreshes the camera data before closing, the same steps as
            // the save button.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                EZMonitor.CommonList.Save();
                EZMonitor.CommonList.CameraList();

                this.RemoveFromParent();
            };


            VerticalScrolViewLayout bodyListView = new VerticalScrolViewLayout();
            // The list fills the space between the navigation bar and the 98-unit bottom bar.
            bodyListView.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 98);
            bodyListView.Y =  nav.Bottom;
            bodyListView.BackgroundColor = SkinStyle.Current.ViewColor;
            AddChidren(bodyListView);




            // The global scenes come first, followed by each room's scenes in Room.Lists order. A
            // path that appears in both gets two rows.
            List<string> sceneFilePaths = new List<string>();
            var userCustomSceneString = FileUtils.ReadFile(Scene.GlobalSceneFilePath);
            // The index file holds a JSON array of scene file paths. A null result, such as from a
            // literal "null", leaves only room scenes.
            var userCustomScene = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(Encoding.UTF8.GetString(userCustomSceneString));
            if (userCustomScene != null) sceneFilePaths.AddRange(userCustomScene);
            //摄像头是按照房间分类的  从房间获取场景
            foreach (var room in Room.Lists)
            {
                // Rooms with an empty name are skipped, so their scenes get no row.
                if (room.Name=="") continue;
                sceneFilePaths.AddRange(room.SceneFilePathList);
            }

            foreach (var sceneFilePathsType in sceneFilePaths)
            {
                var scene = Scene.GetSceneByFilePath(sceneFilePathsType);

                // Paths that do not resolve to a scene are dropped silently.
                if (scene != null)
                {
                    RowLayout sceneItem = new RowLayout() { Height = Application.GetRealHeight(93) };
                    bodyListView.AddChidren(sceneItem);

                    Button btnSceneName = new Button()
                    {
                        Width = Application.GetRealWidth(342),
                        Height = LayoutParams.MatchParent,
                        Text = scene.Name,
                        TextAlignment = TextAlignment.CenterLeft,
                        X = Application.GetRealWidth(40),

                    };
                    sceneItem.AddChidren(btnSceneName);

                    Button btnCheck = new Button()
                    {
                        X = Application.GetRealWidth(540),
                        Gravity = Gravity.CenterVertical,
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(80),
                        UnSelectedImagePath = "Item/Check.png",
                        SelectedImagePath = "Item/CheckSelected.png",
                        Tag = sceneFilePathsType

                    };
                    var Check = btnCheck;
                    sceneItem.AddChidren(Check);

                    // A row starts checked only if an entry matches both this scene path and this
                    // camera's Id. The same scene linked to a different camera does not count.
                    // With an empty list the button keeps its default state.
                    if (EZMonitor.CommonList.MonitorScenePathList.Count > 0)
                    {
                        for (int i = 0; i < EZMonitor.CommonList.MonitorScenePathList.Count; i++)
                        {
                            var paths = EZMonitor.CommonList.MonitorScenePathList[i];
                            if (paths.FileName == sceneFilePathsType&&paths.Id==data.Id)
                            {
                                Check.IsSelected =  true;

                                break;
                            }
                            else
                            {
                                Check.IsSelected = false;
                            }
                        }
                    }
                    // Toggles list membership for this scene and camera pair. If a matching entry
                    // exists, the check is forced on and then the else-free branch below removes
                    // the entry and clears the check. If none exists and the check is off, a new
                    // entry is added. The check's visual state is therefore driven by the list
                    // rather than by the previous tap.
                    EventHandler<MouseEventArgs> mouseEvent=(sender, e) =>
                    {
                        int defaultIndex = -1;
                        for (int i = 0; i < EZMonitor.CommonList.MonitorScenePathList.Count; i++)
                        {
                            var paths = EZMonitor.CommonList.MonitorScenePathList[i];
                            if (paths.FileName == sceneFilePathsType && paths.Id == data.Id)
                            {
                                Check.IsSelected = true;
                                defaultIndex = i;
                                break;
                            }
                        }
                        // This branch is reached when a match was found, or when the check was
                        // already on without a match. In the second case only the check is
                        // cleared.
                        if (Check.IsSelected)
                        {
                            if (defaultIndex != -1)
                            {
                                EZMonitor.CommonList.MonitorScenePathList.RemoveAt(defaultIndex);
                            }


                            Check.IsSelected = false;
                        }
                        else
                        {
                            // This guard stops the same scene and camera pair from being added
                            // twice.
                            if (defaultIndex == -1)
                            {
                                // The ControlType label is chosen by a substring of the path. A
                                // path containing "RoomLightScene" gets the room lighting label. A
                                // path containing "GlobalScene" gets the global label. Anything
                                // else gets the room scene label.
                                if (sceneFilePathsType.Contains("RoomLightScene"))
                                {
                                    SceneType = "房间灯光场景";
                                }
                                else if (sceneFilePathsType.Contains("GlobalScene"))
                                {
                                    SceneType = "全局场景";
                                }
                                else
                                {
                                    SceneType = "房间场景";
                                }
                                EZMonitor.CommonList.MonitorScenePathList.Add(new MonitorData()
                                {
                                    Remark = scene.Name,
                                    ControlType = SceneType,
                                    FileName = sceneFilePathsType,
                                    Type = data.Type,
                                    Id = data.Id
                                });
                            }

                            Check.IsSelected = true;
                        }
                    };
                    // The row reacts on mouse down, while the name and check buttons react on
                    // mouse up. All three share one handler.
                    sceneItem.MouseDownEventHandler += mouseEvent;
                    btnSceneName.MouseUpEventHandler += mouseEvent;
                    Check.MouseUpEventHandler += mouseEvent;
                }
            }


            FrameLayout bottomContainer = new FrameLayout();
            bottomContainer.Height = Application.GetRealHeight(98);
            bottomContainer.Y = Application.GetRealHeight(Application.DesignHeight - 98);
            AddChidren(bottomContainer);

            Button btnSend = new Button()
            {
                Height = Application.GetRealHeight(97),

                TextID = MyInternationalizationString.SAVE,
                TextSize = 15,
                BackgroundColor = SkinStyle.Current.TitileView,
            };
            bottomContainer.AddChidren(btnSend);
            btnSend.MouseUpEventHandler += (sender, e) =>
            {
               
                // Saving and refreshing the camera list happen before the view is removed, so the
                // parent sees the updated data.
                EZMonitor.CommonList.Save();

                EZMonitor.CommonList.CameraList();
                this.RemoveFromParent();

            };
        }
    }
}
