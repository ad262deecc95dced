/*
 * Lets the user pick which scenes from a given list belong to a YIPanel, storing the picks
 * directly in yipanel.yIPanelSceneList and matching scenes by name. Each row's tick both shows and
 * toggles membership in that list. On back the page closes, then every picked scene still on
 * channel 0 gets the lowest free channel from 1 to 31 and LargeClass 4. The caller's action runs
 * after that numbering, so it sees the numbered list.
 */
using System;
using System.Collections.Generic;
using Shared;
using static Shared.SimpleControl.MainPage;

namespace SmartHome.UI.SimpleControl.Phone
{
    public class LocalSceneListPage : FrameLayout
    {
        /// <summary>
        /// localscenelist only supplies the rows. The selection lives in yipanel.yIPanelSceneList
        /// and changes on every tap, not only on back.
        /// </summary>
        public void Show(Action action, List<YiPanelScene> localscenelist, YIPanel yipanel)
        {
            AddChidren(new Button()
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });

            var topFrameLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout,
            };
            AddChidren(topFrameLayout);

            Button btnTitle = new Button()
            {
                TextID = Shared.SimpleControl.R.MyInternationalizationString.SceneList,
                TextSize = 17,
                TextColor = SkinStyle.Current.MusicTextColor,
            };
            topFrameLayout.AddChidren(btnTitle);

            Button btnimage = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = LogoString
            };
            var btnBack = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topFrameLayout.AddChidren(btnBack);
            btnBack.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
               scenechannelnumber(yipanel);
                action();
            };
            var VerticalScrolViewLayout = new Shared.VerticalScrolViewLayout
            {
                Y = topFrameLayout.Bottom,
                Height = Application.GetRealHeight(1000),
                BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout
            };

            AddChidren(VerticalScrolViewLayout);

            foreach (var scene in localscenelist)
            {
                var MusicChoice = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF323232,
                };
                VerticalScrolViewLayout.AddChidren(MusicChoice);
                Button btnScheneName = new Button()
                {
                    Width = Application.GetRealWidth(200),
                    Text = scene.Name,
                    TextAlignment = TextAlignment.CenterVertical,
                    X = Application.GetRealWidth(40),
                };
                MusicChoice.AddChidren(btnScheneName);

                var btnCheck = new Button()
                {
                    Width = Application.GetRealWidth(60),
                    Height = Application.GetRealHeight(59),
                    Gravity = Gravity.CenterVertical,
                    X = Application.GetRealWidth(550),
                    SelectedImagePath = "Light/CheckOn.png",
                    UnSelectedImagePath = "Light/Check.png"
                };
                MusicChoice.AddChidren(btnCheck);

                // Matching is by Name only, so a row starts ticked when any selected scene has the
                // same name, even if it is a different object.
                if (yipanel.yIPanelSceneList.Find(s => scene.Name == s.Name) != null)
                {
                    btnCheck.IsSelected = true;
                }

                EventHandler<MouseEventArgs> MusicButtonClick = (sender, e) =>
                {
                    btnCheck.IsSelected = !btnCheck.IsSelected;
                    if (btnCheck.IsSelected)
                    {
                        // Adding is skipped when a scene with the same name is already selected,
                        // which keeps at most one entry per name through this handler. Unticking
                        // drops every entry with that name.
                        if (yipanel.yIPanelSceneList.Find(s => scene.Name == s.Name) == null)
                            yipanel.yIPanelSceneList.Add(scene);
                    }

                    else
                    {
                        yipanel.yIPanelSceneList.RemoveAll(s => scene.Name == s.Name);
                    }


                };
                MusicChoice.MouseUpEventHandler += MusicButtonClick;
                btnScheneName.MouseUpEventHandler += MusicButtonClick;
                btnCheck.MouseUpEventHandler += MusicButtonClick;
            }
        }

        /// <summary>
        /// 分配通道
        /// </summary>
        /// <param name="yipanel"></param>
        void scenechannelnumber(YIPanel yipanel)
        {
            // Each assignment is visible to the next Find. Example: with scenes on channels 1 and
            // 2 and two new scenes on 0, the first new one gets 3 and the second gets 4. Scenes
            // that already had a channel keep it and keep their LargeClass. When 1–31 are all
            // taken, a new scene stays at 0 and its LargeClass is not set.
            foreach (var scene in yipanel.yIPanelSceneList)
            {
                if (scene.Channelnumber == 0)
                {
                    for (int i = 1; i < 32; i++)
                    {
                        if (yipanel.yIPanelSceneList.Find(s => 0 != s.Channelnumber && s.Channelnumber == (byte)i) == null)
                        {
                            scene.Channelnumber = (byte)i;
                            scene.LargeClass = 4;
                            break;
                        }
                    }
                }
            }
        }
    }
}
