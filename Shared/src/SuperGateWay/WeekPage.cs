/*
 * Full-screen page for choosing the weekdays on which the current logic repeats. Show builds a
 * header with a back button, a repeat row and a scrolling list of seven day rows with checkboxes,
 * and preselects days from Logic.CurrentLogic.date. Each tap rewrites that date at once as type
 * "week" plus an array of day numbers, where 0 is Sunday and 1 to 6 are Monday to Saturday. The
 * back button removes the page and passes the same numbers to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using SimpleControl = Shared.SimpleControl;

namespace SuperGateWay
{
    public class WeekPage : FrameLayout
    {

        public WeekPage()
        {
            Tag = "Logic";
        }
        /// <summary>
        /// 展示页面
        /// </summary>
        public void Show(GateWay superGateWay, Action<List<int>> action)
        {
            // Shared by the back-button and checkbox handlers and rebuilt on every tap. Until a
            // tap happens, the callback receives an empty list, even when days were preselected.
            var objects = new List<int>();//组合对象
            // Holds localized day names rather than numbers, and is matched against the row labels
            // by text.
            var weeklist = new List<string>();//转换星期值

            {
                // A 30-unit strip sits above the 100-unit header, and the repeat row starts at Y
                // 130, so the three stack without gaps.
                AddChidren(new Button { Height = Application.GetRealHeight(30), BackgroundColor = 0xFF1F1F1F });//按钮栏
                
                {

                    var row = new FrameLayout
                    {
                        Height = Application.GetRealHeight(100),
                        Y = Application.GetRealHeight(30),
                        BackgroundColor = 0xFF1F1F1F
                    };
                    AddChidren(row);//头部栏
                    {
                        row.AddChidren(new Button//标题按钮
                        {
                            TextID = SimpleControl.R.MyInternationalizationString.cycle,
                            TextSize = 17,
                        });
                        row.AddChidren(new Button
                        {
                            Width = Application.GetRealWidth(154),
                            Height = Application.GetRealHeight(90),
                            X = Application.GetRealWidth(486),
                            Gravity = Gravity.VCenter,
                            UnSelectedImagePath = @"Logo/Logo.png",
                        });
                        var btnBack = new Button//返回按钮
                        {
                            Width = Application.GetRealWidth(82),
                            Height = Application.GetRealHeight(89),
                            X = Application.GetRealWidth(10),
                            Gravity = Gravity.VCenter,
                            UnSelectedImagePath = @"MusicIcon/HomepageBack.png"
                        };

                        row.AddChidren(btnBack);
                        #region Event
                        btnBack.MouseDownEventHandler += (sender, e) =>
                        {
                            // The page removes itself before calling back; a null action is
                            // allowed.
                            RemoveFromParent();
                            if (action != null)
                            {
                                action(objects);
                            }
                        };
                        #endregion
                    }
                }
                var repeatRow = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF0F0F0F,
                    Y = Application.GetRealHeight(130)
                };
                AddChidren(repeatRow);//重复栏
                {
                    repeatRow.AddChidren(new Button
                    {
                        X = Application.GetRealWidth(40),
                        TextID = SimpleControl.R.MyInternationalizationString.repeat,
                        TextSize = 17,
                        TextAlignment = TextAlignment.VCenter,
                    });
                }

                // Starts at the repeat row's bottom (30 + 100 + 100 = 230 design units) and takes
                // the rest of the design height, so it reaches the bottom of the screen.
                var sv = new VerticalScrolViewLayout
                {
                    Y = repeatRow.Bottom,
                    Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100),
                    BackgroundColor = 0xFF2F2F2F
                };
                AddChidren(sv);//背景色
                #region 星期刚进来的显示问题
                // Preselection requires Logic.CurrentLogic to be set and reads the date only when
                // its type is "week"; otherwise every box starts unchecked.
                if (Logic.CurrentLogic.date.ContainsKey("type"))
                {
                    if (Logic.CurrentLogic.date["type"]?.ToString() == "week")
                    {
                        // The stored week value is serialized and read back as int[], so whatever
                        // array-like object is held there becomes plain ints. A missing "week" key
                        // throws here.
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(Newtonsoft.Json.JsonConvert.SerializeObject(Logic.CurrentLogic.date["week"]));
                        // Numbers outside 0 to 6 are ignored, and names are added in numeric
                        // order, Sunday first.
                        for (var i = 0; i < 7; i++)
                        {
                            if (Array.IndexOf(result, i) != -1)
                            {
                                if (i == 1)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.mon));
                                }
                                else if (i == 2)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.tue));
                                }
                                else if (i == 3)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.wed));
                                }
                                else if (i == 4)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.thu));
                                }
                                else if (i == 5)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.frl));
                                }
                                else if (i == 6)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.sat));
                                }
                                else if (i == 0)
                                {
                                    weeklist.Add(Language.StringByID(SimpleControl.R.MyInternationalizationString.sun));
                                }
                            }
                        }
                    }

                }
                #endregion

                // Rows are built Monday to Sunday, which differs from the Sunday-first day
                // numbering.
                var list = new List<string> { Language.StringByID(SimpleControl.R.MyInternationalizationString.mon), Language.StringByID(SimpleControl.R.MyInternationalizationString.tue), Language.StringByID(SimpleControl.R.MyInternationalizationString.wed), Language.StringByID(SimpleControl.R.MyInternationalizationString.thu), Language.StringByID(SimpleControl.R.MyInternationalizationString.frl), Language.StringByID(SimpleControl.R.MyInternationalizationString.sat), Language.StringByID(SimpleControl.R.MyInternationalizationString.sun) };
                {
                    foreach (var name in list)
                    {
                        var row = new RowLayout//功能栏
                        {
                            Height = Application.GetRealHeight(100),
                        };
                        sv.AddChidren(row);
                        {
                            row.AddChidren(new Button
                            {
                                X = Application.GetRealWidth(40),
                                Width = Application.GetRealWidth(350),
                                Gravity = Gravity.VCenter,
                                TextAlignment = TextAlignment.VCenter,
                                Text = name
                            });

                            var btnCheck = new Button
                            {
                                Width = Application.GetRealWidth(60),
                                Height = Application.GetRealHeight(59),
                                Gravity = Gravity.VCenter,
                                X = Application.GetRealWidth(520),
                                SelectedImagePath = @"Light/CheckOn.png",
                                UnSelectedImagePath = @"Light/Check.png",

                            };
                            row.AddChidren(btnCheck);//选择按钮

                            // A row starts checked when its label text equals one of the
                            // preselected names.
                            if (weeklist.Find((o) => o == name) != null)
                            {
                                btnCheck.IsSelected = true;
                            }
                            #region Event

                            // Each tap toggles the box and updates weeklist, then rebuilds objects
                            // from weeklist in its current order, which is selection order rather
                            // than day order. Example: with Monday and Wednesday preselected,
                            // tapping Sunday gives weeklist [Mon, Wed, Sun] and objects [1, 3, 0].
                            btnCheck.MouseUpEventHandler += (sender1, e1) =>
                             {
                                //此处每次点击都要刷新一下Common的objects，否则会出重复的问题
                                objects.Clear();

                                btnCheck.IsSelected = !btnCheck.IsSelected;
                                 if (btnCheck.IsSelected)
                                 {
                                     // The find check keeps a name from appearing twice in
                                     // weeklist.
                                     if (weeklist.Find((o) => o == name) == null)
                                     {
                                         weeklist.Add(name);
                                     }
                                 }
                                 else
                                 {
                                    weeklist.RemoveAll((o) => o == name);
                                 }


                                foreach (var weekname in weeklist)
                                {
                                    if (Language.StringByID(SimpleControl.R.MyInternationalizationString.mon) == weekname)
                                    {
                                        objects.Add(1);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.tue) == weekname)
                                    {
                                        objects.Add(2);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.wed) == weekname)
                                    {
                                        objects.Add(3);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.thu) == weekname)
                                    {
                                        objects.Add(4);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.frl) == weekname)
                                    {
                                        objects.Add(5);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.sat) == weekname)
                                    {
                                        objects.Add(6);
                                    }
                                    else if (Language.StringByID(SimpleControl.R.MyInternationalizationString.sun) == weekname)
                                    {
                                        objects.Add(0);
                                    }
                                }


                                // type, week and date are cleared before being re-added, because
                                // Dictionary.Add throws on an existing key. Removing date as well
                                // leaves only the weekly form.
                                if (Logic.CurrentLogic.date.ContainsKey("type"))
                                {
                                    Logic.CurrentLogic.date.Remove("type");
                                }
                                if (Logic.CurrentLogic.date.ContainsKey("week"))
                                {
                                    Logic.CurrentLogic.date.Remove("week");
                                }
                                if (Logic.CurrentLogic.date.ContainsKey("date"))
                                {
                                    Logic.CurrentLogic.date.Remove("date");
                                }
                                // Written on every tap, so the logic already holds the choice
                                // before the back button is pressed.
                                Logic.CurrentLogic.date.Add("type", "week");
                                //动态数组转换成数组对象保存
                                Logic.CurrentLogic.date.Add("week", objects.ToArray());
                             };
                            #endregion
                        }
                    }
                }
            }
        }
    }

}
