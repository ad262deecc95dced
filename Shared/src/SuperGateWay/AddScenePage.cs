/*
 * Lets the user pick one of the gateway's scenes and add it to the logic being edited. When the
 * gateway holds no scenes, or when the search button is tapped, the list is reloaded from Control
 * on a background task, sorted by file name. It is then drawn as a scroll list of selectable rows.
 * Tapping a row stores that scene in the field scene and moves the highlight to its button. The
 * bottom button writes the chosen scene's sid into an output, adds that output to
 * Logic.CurrentLogic and opens LogicCommunalPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class AddScenePage : FrameLayout
    {
        /// <summary>
        /// Starts as a detached dummy button, so the first row tap has something to deselect
        /// without a null check. After that it holds the currently highlighted row button.
        /// </summary>
        Button beforeClickButton = new Button();
        /// <summary>
        /// The scene chosen by the last row tap, or null when nothing is chosen. The search button
        /// resets it to null.
        /// </summary>
        Scene scene;
        GateWay gateWay;
        public AddScenePage()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// Stores the gateway for the helper methods, builds the view, fills the scene list and
        /// then wires the search and complete buttons.
        /// </summary>
        public void Show(GateWay gateWay)
        {
            this.gateWay = gateWay;
            #region 页面  
            BackgroundColor = 0xFF1F1F1F;
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(30)
            });
            var HeadTabFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
            };
            AddChidren(HeadTabFrameLayout);

            var BlockschooseLabel = new Button()
            {
                TextID = MyInternationalizationString.addscene,
                TextSize = 17
            };
            HeadTabFrameLayout.AddChidren(BlockschooseLabel);


            var backFHomePageBtn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };

            HeadTabFrameLayout.AddChidren(backFHomePageBtn);
            backFHomePageBtn.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
            {
               RemoveFromParent();
            };


            var searchDeviceButton = new Button()
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical,

                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };


            HeadTabFrameLayout.AddChidren(searchDeviceButton);

            var middleTitleFrameLayout = new FrameLayout
            {
                Y = HeadTabFrameLayout.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F
            };
            AddChidren(middleTitleFrameLayout);

            var titleLabel = new Button
            {
                Width = Application.GetRealWidth(200),
                TextID = MyInternationalizationString.selectscene,
                TextSize = 16,
                TextAlignment = TextAlignment.Left,
                X = Application.GetRealWidth(40),
            };
            middleTitleFrameLayout.AddChidren(titleLabel);

            var middle = new VerticalScrolViewLayout();
            middle.Y = middleTitleFrameLayout.Bottom;
            // The scroll area fills what is left after the 30-unit strip and 100-unit header
            // (130), the 100-unit title bar and the 80-unit bottom button. The bottom button is
            // placed at this area's Bottom.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            middle.BackgroundColor = 0xFF2F2F2F;
            AddChidren(middle);

            var bottomButton = new Button()
            {
                Y = middle.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = MyInternationalizationString.complete,
                TextSize = 16,
            };
            AddChidren(bottomButton);

            #endregion

            // Scenes are fetched from Control only when the gateway has none loaded. Otherwise the
            // rows are drawn from the existing list at once.
            if (gateWay.Scenes.Count == 0)
            {
                middle.RemoveAll();
                this.refreshscenelist(() =>
                {
                    refreshsceneView(middle);
                });
            }
            else
            {
                refreshsceneView(middle);
            }


            #region 事件
            // Clears the rows and the current choice before reloading, so an old choice cannot
            // refer to a scene that is no longer listed.
            searchDeviceButton.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
             {
                 middle.RemoveAll();
                 scene = null;
                 this.refreshscenelist(() => {
                     refreshsceneView(middle);
                 });
             };

            // One Output holding one object with "value" set to 1 is built per Show. Each
            // successful tap on the complete button writes the current scene's sid into that same
            // object before adding it.
            var outputifon = new Output();
            var outputObject = new Dictionary<string, object>();
            outputifon.objects.Add(outputObject);
            outputObject.Add("value", 1);
            bottomButton.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
             {
                // With no scenes loaded or none chosen, an alert is shown and nothing is added.
                if (gateWay.Scenes.Count==0||scene==null)
                 {
                    Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Prompt), Language.StringByID(MyInternationalizationString.selectlogicscene), Language.StringByID(MyInternationalizationString.OK));
                    alert.Show();
                }
                 else{
                    outputObject["sid"] = scene.sid;

                    Logic.CurrentLogic.AddOutput(outputifon);
                    LogicCommunalPage logicCommunal = new LogicCommunalPage();
                    MainPage.MainFrameLayout.AddChidren(logicCommunal);
                    logicCommunal.Show(gateWay, () =>
                    {
                    });
                }

             };
            #endregion

        }

        /// <summary>
        /// This is async void, so completion is signalled only through the action. The gateway's
        /// scene list is cleared before the background fetch.
        /// </summary>
        async void refreshscenelist(Action action)
        {
            gateWay.Scenes.Clear();
            MainPage.Loading.Start();
            await Task.Run(() =>
            {
                try
                {
                    var UIDs = Control.getSceneList();
                    if (UIDs == null) return;
                    var strings = UIDs.ToArray();
                    // The scene file names are sorted with Array.Sort so the rows appear in name
                    // order. For example, "a.json" comes before "b.json".
                    Array.Sort(strings);
                    foreach (var uid in strings)
                    {
                        try
                        {
                            // A missing scene is skipped, and an exception on any single scene is
                            // swallowed, so the others still load.
                            var s = Control.getSceneByUID(uid.Replace(".json", ""));
                            if (s == null) continue;
                            var scene = JsonConvert.DeserializeObject<Scene>(s);
                            if (scene != null)
                            {
                                // SidToDevice is called on each scene before it is stored in the
                                // gateway.
                                scene.SidToDevice();
                                gateWay.Scenes.Add(scene);
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            });
            MainPage.Loading.Hide();
            // The action runs after the loading indicator is hidden, even when the fetch returned
            // early or failed.
            action();
        }

        /// <summary>
        /// Adds one row per scene to the given scroll view without clearing it first, so callers
        /// empty the view before calling it.
        /// </summary>
        void refreshsceneView(VerticalScrolViewLayout middle)
        {
            foreach (var item in gateWay.Scenes)
            {
                var tempScene = item;
                var TitleButtonFrameLayout = new RowLayout
                {
                    Height = Application.GetRealHeight(100)
                };
                middle.AddChidren(TitleButtonFrameLayout);



                var button = new Button
                {
                    Height = Application.GetRealHeight(100),
                    Width = LayoutParams.MatchParent,
                    SelectedBackgroundColor = 0xFFFE5E00,
                };
                TitleButtonFrameLayout.AddChidren(button);


                var titleLabel = new Button
                {
                    Width = Application.GetRealWidth(200),
                    Text = tempScene.name,
                    TextAlignment = TextAlignment.Left,
                    X = Application.GetRealWidth(40),
                };
                TitleButtonFrameLayout.AddChidren(titleLabel);
                // The row, its full-width background button and its label share one handler. Each
                // tap on any of them clears the highlight on the previous button, selects this
                // row's button and records this scene.
                EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
                {
                    scene = tempScene;
                    beforeClickButton.IsSelected = false;
                    beforeClickButton = button;
                    button.IsSelected = true;
                };
                TitleButtonFrameLayout.MouseUpEventHandler += eventHandler;
                button.MouseUpEventHandler += eventHandler;
                titleLabel.MouseUpEventHandler += eventHandler;
            }
        }
    }
}
