/*
 * Lists the gateway's saved logics, lets the user pick one, and opens SelectedLogicState for it.
 * When the page opens it draws whatever gateWay.Logics already holds. The search button clears the
 * rows and the selection, reloads Logics in the background from the logic files the Control layer
 * lists, and then redraws. Row handlers write the picked logic and the highlighted button into
 * fields that the complete button reads.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class LogicListPage : FrameLayout
    {
        GateWay gateWay;
        /// <summary>
        /// Logic picked by the last row tap. It is null until then and is cleared when search
        /// starts a reload.
        /// </summary>
        Logic logicIfon;
        /// <summary>
        /// Button of the last highlighted row. It begins as a detached placeholder so the first tap
        /// has something to deselect.
        /// </summary>
        Button beforeClickButton = new Button();
        public LogicListPage()
        {
            Tag = "Logic";
        }

        public void Show(GateWay gateWay)
        {
            this.gateWay = gateWay;

            BackgroundColor = 0xFF1F1F1F;

            #region add title
            AddChidren(new Button() { Height = Application.GetRealHeight(30) });
            FrameLayout frameLayout = new FrameLayout() { Height = Application.GetRealHeight(100), Y = Application.GetRealHeight(30) };
            AddChidren(frameLayout);
            Button title = new Button()
            {
                TextID = R.MyInternationalizationString.automation,
                TextSize = 17
            };

            frameLayout.AddChidren(title);

            Button backbottn = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };

            frameLayout.AddChidren(backbottn);

            backbottn.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
            };

            Button search = new Button
            {
                Width = Application.GetMinRealAverage(60),
                Height = Application.GetMinRealAverage(80),
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterY,
                UnSelectedImagePath = "MusicIcon/seekdevice.png"
            };
            frameLayout.AddChidren(search);
            #endregion


            #region  select devive title

            FrameLayout headerLayout = new FrameLayout()
            {
                Y = frameLayout.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xFF0F0F0F
            };

            AddChidren(headerLayout);

            Button selectTitle = new Button()
            {
                Width = Application.GetRealWidth(400),
                TextID = R.MyInternationalizationString.selectsavedautomation,
                TextSize = 16,
                TextAlignment = TextAlignment.CenterY,
                X = Application.GetRealWidth(40)
            };

            headerLayout.AddChidren(selectTitle);

            #endregion





            #region  device all kind
            VerticalScrolViewLayout middle = new VerticalScrolViewLayout();
            middle.Y = headerLayout.Bottom;
            // Room left after the 130 units above the header, the 100-unit header and the 80-unit
            // complete button.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            middle.BackgroundColor = 0xFF2F2F2F;
            AddChidren(middle);
            #endregion

            Button save = new Button()
            {
                Y = middle.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.complete,
                TextSize = 16
            };
            AddChidren(save);


            // First draw uses the current gateWay.Logics without reloading.
            refreshlogicView(middle);

            search.MouseUpEventHandler += (sender, e) =>
            {
                // Old rows and the selection are cleared before the reload, so complete is refused
                // until a new row is tapped.
                middle.RemoveAll();
                logicIfon = null;
                refreshlogiclist(() => 
                {
                    refreshlogicView(middle);
                });
            };

            save.MouseUpEventHandler += (sender, e) =>
            {
                // Requires a tapped logic; an empty list also gets the prompt.
                if (gateWay.Logics.Count == 0 || logicIfon == null)
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Prompt),
                        Language.StringByID(R.MyInternationalizationString.selectlogic),
                        Language.StringByID(R.MyInternationalizationString.OK)
                    ).Show();
                    return;
                }

                SelectedLogicState selectedLogicState = new SelectedLogicState();
                MainPage.MainFrameLayout.AddChidren(selectedLogicState);
                selectedLogicState.Show(gateWay, logicIfon);
            };

        }

        /// <summary>
        /// Empties gateWay.Logics, then fills it on a background task from each file the Control
        /// layer lists. Each file is fetched by UID (its name minus .json) and deserialized as a
        /// Logic. Files are handled in sorted name order, so a.json loads before b.json and the
        /// rows follow that order. A file that is missing or fails to parse is skipped, and a
        /// failure of the whole load is swallowed. Loading is hidden and action runs after the task
        /// ends in every case, including the early return on a null list.
        /// </summary>
        async void refreshlogiclist(Action action)
        {
            gateWay.Logics.Clear();

            MainPage.Loading.Start();
            await Task.Run(() =>
            {
                try
                {
                    List<string> jsonFilePath = Control.getLogiclist();
                    if (jsonFilePath == null)
                        return;

                    string[] strings = jsonFilePath.ToArray();
                    Array.Sort(strings);
                    foreach (var item in strings)
                    {
                        try
                        {
                            string json = Control.getSceneByUID(item.Replace(".json", ""));
                            if (json == null)
                                continue;

                            Logic logic 
                                = Newtonsoft.Json.JsonConvert.DeserializeObject<Logic>(json);
                            if (logic == null)
                                continue;

                            gateWay.Logics.Add(logic);
                        }
                        catch(Exception e)
                        {
                            // The failed file is skipped and the loop moves on to the next one.
                            string s = e.Message;
                        }
                    }
                }
                catch
                {
                }

            });

            MainPage.Loading.Hide();
            action();
        }

        /// <summary>
        /// Adds one row per logic in gateWay.Logics to middle. It does not clear middle first, so
        /// before redrawing the caller clears it, as search does with RemoveAll.
        /// </summary>
        private void refreshlogicView(VerticalScrolViewLayout middle)
        {
            foreach (Logic logic in gateWay.Logics)
            {
                #region device type 
                RowLayout rowLayout = new RowLayout() { Height = Application.GetRealHeight(100) };

                middle.AddChidren(rowLayout);


                Button btn = new Button
                {
                    Height = Application.GetRealHeight(100),
                    Width = LayoutParams.MatchParent,
                    SelectedBackgroundColor = 0xFFFE5E00
                };
                rowLayout.AddChidren(btn);

                Button devicetypename = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Text = logic.name,
                    TextAlignment = TextAlignment.CenterY,
                    X = Application.GetRealWidth(40)
                };

                rowLayout.AddChidren(devicetypename);

                Button nextbtn = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(525)
                };

                rowLayout.AddChidren(nextbtn);

                // Records the tapped logic and moves the highlight from the previous row button to
                // this one, so at most one row is highlighted.
                EventHandler<MouseEventArgs> eventHandler = (sender, e) =>
                {
                    logicIfon = logic;
                    beforeClickButton.IsSelected = false;
                    beforeClickButton = btn;
                    btn.IsSelected = true;

                };

                // Attached to every part of the row so a tap anywhere selects it.
                devicetypename.MouseUpEventHandler += eventHandler;
                rowLayout.MouseUpEventHandler += eventHandler;
                nextbtn.MouseUpEventHandler += eventHandler;
                btn.MouseUpEventHandler += eventHandler;
                #endregion
            }
        }
    }
}
