using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared;
using Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class LogicCommunalPage: FrameLayout
    {
        /// <summary>
        /// Declared but not read anywhere on this page.
        /// </summary>
        private Object logicrowlayout;

        public void Show(GateWay superGateWay, Action Action)
        {
            // Only one rule page exists at a time. Each rebuild after an edit or delete removes
            // the previous page by its tag before the new one tags itself.
            MainPage.MainFrameLayout.RemoveViewByTag("Logic");
            Tag = "Logic";
           
            
            AddChidren(new Button() { Height = Application.GetRealHeight(30), BackgroundColor = 0xFF1F1F1F });

            FrameLayout titleLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
                BackgroundColor = 0xFF1F1F1F,
            };
            AddChidren(titleLayout);


            
            Button IconLogo = new Button()
            {
                Width = Application.GetRealWidth(104),
                Height = Application.GetRealHeight(32),
                X=Application.GetRealWidth(530),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Logo/Logo.png"
            };
            
            Button tvTitle = new Button()
            {
                TextID = R.MyInternationalizationString.Timecondition,
                TextSize = 17f,
            };
            titleLayout.AddChidren(tvTitle);

            Button BackButon = new Button()
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            // The back and rename buttons are shown only for a rule that already exists (Tag
            // "true"). A new rule leaves this page only through Cancel or Complete.
            if (Logic.CurrentLogic.Tag == "true")
            {
                titleLayout.AddChidren(BackButon);
            }
            // On back, the page is removed and the caller is notified first. Then the edited rule
            // is sent to the gateway and the rule list is saved.
            BackButon.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
            {
                this.RemoveFromParent();

                Action.Invoke();

                //更新新编辑的情景模式数据给服务器
                Control.modifylogic(Logic.CurrentLogic);
                superGateWay.save("LogicListFilePath");

            };
            Button fixButon = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath= "Item/EditorSelected.png",
                Gravity = Gravity.CenterVertical,
                X = Application.GetRealWidth(525),
            };
            if (Logic.CurrentLogic.Tag == "true")
            {
                titleLayout.AddChidren(fixButon);
            }
            fixButon.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {

                 Dialog dialog = new Dialog()
                 {

                     Height = Application.GetRealHeight(300),
                     Width = Application.GetRealWidth(450),
                     BackgroundColor = 0xFFFFFFFF
                 };
                 Button tvLogicName = new Button()
                 {

                     Gravity = Gravity.CenterHorizontal,
                     Width = Application.GetRealWidth(400),
                     Height = Application.GetRealHeight(80),
                     TextID = R.MyInternationalizationString.thename,
                     TextSize = 16f,
                     TextColor = 0xFF121212,

                 };

                 dialog.AddChidren(tvLogicName);

                 EditText logicTextBox = new EditText()
                 {
                     Y = tvLogicName.Bottom + Application.GetRealHeight(10),
                     Width = Application.GetRealWidth(390),
                     Height = Application.GetRealHeight(80),
                     BackgroundColor = 0xFF505050,
                     X = Application.GetRealWidth(30),
                     Radius = (uint)Application.GetRealHeight(8),
                     Text = Logic.CurrentLogic.name
                 };

                 dialog.AddChidren(logicTextBox);

                 FrameLayout actionLayout = new FrameLayout()
                 {
                     Width = LayoutParams.MatchParent,
                     Height = Application.GetRealHeight(80),
                     Y = dialog.Height - Application.GetRealHeight(80)
                 };
                 dialog.AddChidren(actionLayout);

                 Button tvCancel = new Button()
                 {
                     TextID = R.MyInternationalizationString.cancel,
                     TextColor = 0xFF121212,
                     TextSize = 16f,
                     Width = Application.GetRealWidth(224),
                     Height = Application.GetRealHeight(80),

                 };
                 actionLayout.AddChidren(tvCancel);

                 tvCancel.MouseUpEventHandler += (object sender11, MouseEventArgs e11) =>
                 {
                     dialog.Close();
                 };

                 Button lineView = new Button()
                 {
                     Width = Application.GetRealWidth(2),
                     Height = Application.GetRealHeight(90),
                     BackgroundColor = 0xFF121212,
                     X = tvCancel.Right

                 };
                 actionLayout.AddChidren(lineView);


                 Button tvConfirm = new Button()
                 {
                     X = lineView.Right,
                     TextID = R.MyInternationalizationString.confirm,
                     TextSize = 16f,
                     TextColor = 0xFF121212,
                     Width = Application.GetRealWidth(224),
                     Height = Application.GetRealHeight(80)
                 };
                 actionLayout.AddChidren(tvConfirm);

                 tvConfirm.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                 {
                     // The name is trimmed before the empty and duplicate checks, so names that
                     // differ only by surrounding spaces count as equal.
                     string name = logicTextBox.Text.Trim();
                     if (String.IsNullOrEmpty(name))
                     {
                         Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterLogicName), Language.StringByID(R.MyInternationalizationString.Close));
                         alert1.Show();
                         return;
                     }

                     var dev1 = superGateWay.Logics.Find(dev =>
                     {
                         // The rule being edited is excluded by sid, so keeping its own name does
                         // not count as a duplicate.
                         return Logic.CurrentLogic.sid != dev.sid && dev.name == name;
                     });
                     if (dev1 != null)
                     {
                         Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Rename), Language.StringByID(R.MyInternationalizationString.Close));
                         alert1.Show();
                         return;
                     }
                     Logic.CurrentLogic.name = name;
                     dialog.Close();
                 };


                 Button linetwoView = new Button()
                 {
                     Width = LayoutParams.MatchParent,
                     Height = Application.GetRealHeight(2),
                     BackgroundColor = 0xFF121212,

                 };
                 actionLayout.AddChidren(linetwoView);

                 dialog.Show();



             };

         

            VerticalScrolViewLayout whenScrollViewLayout = new VerticalScrolViewLayout()
            {
                Y = titleLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 130 - 80),
                BackgroundColor=0xFF2F2F2F,
            };
     
            AddChidren(whenScrollViewLayout);
            RowLayout when = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0XFF323232,
            };
            whenScrollViewLayout.AddChidren(when);
            VerticalScrolViewLayout time = new VerticalScrolViewLayout()
            {
                Height = 0,
                BackgroundColor = 0xFFFFFFFF,
            };
            whenScrollViewLayout.AddChidren(time);
            when.AddChidren(new Button()
            {
                Width = Application.GetRealWidth(200),
                TextID = R.MyInternationalizationString.condition,
                TextSize = 16f,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40),
                Gravity = Gravity.CenterVertical

            }) ;
            Button addtion = new Button()
            {
                Width = Application.GetRealWidth(72),
                Height = Application.GetRealHeight(58),
                UnSelectedImagePath = "MusicIcon/add.png",
                X = Application.GetRealWidth(525),
                Gravity = Gravity.CenterVertical

            };
            when.AddChidren(addtion);
            addtion.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                // The "trigger" flag is set once, on the first add, and never removed here.
                if (!Logic.CurrentLogic.param.ContainsKey("trigger"))
                {
                    Logic.CurrentLogic.param.Add("trigger", "true");
                }

                // Adding a second condition when exactly one already exists asks whether all or
                // any conditions must hold. With zero, or two or more, conditions the condition
                // picker opens directly.
                if (Logic.CurrentLogic.input.Count + Logic.CurrentLogic.time.Count == 1)
                {
                    // This transparent full-screen layer closes the chooser on any tap outside it.
                    FrameLayout flMain = new FrameLayout()
                    {
                        BackgroundColor = 0x00000000
                    };
                    AddChidren(flMain);
                    flMain.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                    {
                        flMain.RemoveFromParent();
                    };

                    FrameLayout conditionView = new FrameLayout()
                    {
                        Y = Application.GetRealHeight(Application.DesignHeight - 400),
                        Height = Application.GetRealHeight(400),
                        BackgroundColor = 0xFF505050
                    };
                    flMain.AddChidren(conditionView);

                    RowLayout titleRow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100)
                    };
                    conditionView.AddChidren(titleRow);

                    Button tvMulticondition = new Button()
                    {
                        TextID = R.MyInternationalizationString.Multicondition,
                        TextSize = 16f
                    };
                    titleRow.AddChidren(tvMulticondition);

                    RowLayout allRow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        Y = titleRow.Bottom
                    };
                    conditionView.AddChidren(allRow);

                    Button tvAll = new Button()
                    {
                        Width = Application.GetRealWidth(400),
                        TextID = R.MyInternationalizationString.Allconditions
                    };
                    allRow.AddChidren(tvAll);

                    RowLayout anyRow = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        Y = allRow.Bottom
                    };
                    conditionView.AddChidren(anyRow);

                    Button tvAny = new Button()
                    {
                        Width = Application.GetRealWidth(400),
                        TextID = R.MyInternationalizationString.anycondition
                    };
                    anyRow.AddChidren(tvAny);

                    Button btnCancel = new Button()
                    {
                        TextID = R.MyInternationalizationString.cancel,
                        TextSize = 16f,
                        Y = anyRow.Bottom,
                        Height = Application.GetRealHeight(100)
                    };
                    conditionView.AddChidren(btnCancel);
                    btnCancel.MouseUpEventHandler += (object sender4, MouseEventArgs e4) =>
                    {
                        flMain.RemoveFromParent();
                    };

                    EventHandler<MouseEventArgs> allHandler = (object sender6, MouseEventArgs e6) =>
                    {
                        flMain.RemoveFromParent();
                        // A Dictionary throws on Add for an existing key, so the old operator is
                        // removed before the new one is stored.
                        if (Logic.CurrentLogic.param.ContainsKey("operatorX"))
                        {
                            Logic.CurrentLogic.param.Remove("operatorX");
                            Logic.CurrentLogic.param.Add("operatorX", "&&");
                        }
                        else
                        {
                            Logic.CurrentLogic.param.Add("operatorX", "&&");
                        }
                        AddLogicPage addLogicPage = new AddLogicPage();
                        MainPage.MainFrameLayout.AddChidren(addLogicPage);
                        addLogicPage.Show(superGateWay);
                    };
                    allRow.MouseUpEventHandler += allHandler;
                    tvAll.MouseUpEventHandler += allHandler;

                    EventHandler<MouseEventArgs> anyHandler = (object sender6, MouseEventArgs e6) =>
                    {
                        flMain.RemoveFromParent();
                        // Same replace step as for "&&", storing "||" so that any single condition
                        // triggers the rule.
                        if (Logic.CurrentLogic.param.ContainsKey("operatorX"))
                        {
                            Logic.CurrentLogic.param.Remove("operatorX");
                            Logic.CurrentLogic.param.Add("operatorX", "||");
                        }
                        else
                        {
                            Logic.CurrentLogic.param.Add("operatorX", "||");
                        }
                        AddLogicPage addLogicPage = new AddLogicPage();
                        MainPage.MainFrameLayout.AddChidren(addLogicPage);
                        addLogicPage.Show(superGateWay);
                    };
                    anyRow.MouseUpEventHandler += anyHandler;
                    tvAny.MouseUpEventHandler += anyHandler;
                    return;
                }

                AddLogicPage logicPage = new AddLogicPage();
                MainPage.MainFrameLayout.AddChidren(logicPage);
                logicPage.Show(superGateWay);
            };

            // Each time-range and input row is 100 design units high. The sunrise row adds another
            // 100 below. For example, 2 time ranges and 1 input give 300.
            time.Height = Application.GetRealHeight(100 * (Logic.CurrentLogic.input.Count+ Logic.CurrentLogic.time.Count));

            // A sunrise type of 0 means no sunrise or sunset condition. Types 1 to 6 pick the
            // label. A type above 6 still adds a row, with only the minutes text.
            if (Logic.CurrentLogic.sunrise.type != 0)
            {
                time.Height += Application.GetRealHeight(100);
                RowLayout row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF505050
                };

                time.AddChidren(row);
                Button tvt =new Button()
                {
                    X=Application.GetRealWidth(40),
                    Width=Application.GetRealWidth(300),
                    TextAlignment=TextAlignment.CenterVertical,
                    Gravity =Gravity.CenterVertical,
                };
                row.AddChidren(tvt);
                string sunriseText = "";
                if (Logic.CurrentLogic.sunrise.type == 1)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.sunrise);

                }
                else if (Logic.CurrentLogic.sunrise.type == 2)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.sunset);
                }
                else if (Logic.CurrentLogic.sunrise.type == 3)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.beforesunrise1);
                }
                else if (Logic.CurrentLogic.sunrise.type == 4)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.aftersunrise1);
                }
                else if (Logic.CurrentLogic.sunrise.type == 5)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.beforesunset);
                }
                else if (Logic.CurrentLogic.sunrise.type == 6)
                {
                    sunriseText = Language.StringByID(R.MyInternationalizationString.aftersunset);
                }
                // The sunrise time is split on ':' and only the second part is shown as minutes.
                // For example, "0:30" shows the label followed by "30" and the minute unit.
                if (Logic.CurrentLogic.sunrise.time != "")
                {
                    string[] parts = Logic.CurrentLogic.sunrise.time.Split(':');
                    tvt.Text = sunriseText + parts[1] + Language.StringByID(R.MyInternationalizationString.minute1);
                }
                else
                {
                    tvt.Text = sunriseText;
                }


                Button Tvdeletes = new Button()
                {
                    BackgroundColor = 0xFF253451,
                    Text = Language.StringByID(R.MyInternationalizationString.edit)
                };

                row.AddRightView(Tvdeletes);


                Tvdeletes.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    TimePage timePage = new TimePage();
                    MainPage.MainFrameLayout.AddChidren(timePage);
                    // "false" tells the time page to edit the sunrise condition instead of a time
                    // range.
                    timePage.str = "false";
                    timePage.IsDeviceEditor = true;
                    timePage.Show(superGateWay);

                };

                // 删除按钮
                Button TvdeleteView = new Button()
                {
                    BackgroundColor = 0xFFFF0000,
                    Text = Language.StringByID(R.MyInternationalizationString.del)
                };
                row.AddRightView(TvdeleteView);

                TvdeleteView.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // Clearing both type and time is what removes the sunrise condition. Type 0
                    // alone hides the row, and the empty time keeps a stale offset from coming
                    // back.
                    Logic.CurrentLogic.sunrise.type = 0;
                    Logic.CurrentLogic.sunrise.time = "";
                    LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                    MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                    logicCommunalPage.Show(superGateWay, () =>
                    {

                    });

                };

            }

            string hour = "";
            string min = "";
           
            string hour1 = "";
            string min1 = "";
            
            //用for循环列出时间
            for (int i=0;i< Logic.CurrentLogic.time.Count;i++)
            {
                string times = Logic.CurrentLogic.time[i];
                // Each time range is stored as "H:M-H:M". Every part is padded to two digits for
                // display only. For example, "7:5-18:30" shows as "07:05-18:30", and the stored
                // string is unchanged.
                string[] startParts=times.Split('-')[0].Split(':');
                string[] endParts = times.Split('-')[1].Split(':');
                if(startParts[0].Length<2)
                {
                    hour = "0"+ startParts[0];
                }
                else
                {
                    hour = startParts[0];
                    
                }
                if (startParts[1].Length < 2)
                {
                    min = "0" + startParts[1];
                }
                else
                {
                    min = startParts[1];
                    
                }
                if(endParts[0].Length< 2)
                {
                    hour1 = "0" + endParts[0];
                }
                else
                {
                    hour1 = endParts[0];
                }
                if(endParts[1].Length<2)
                {
                    min1 = "0" + endParts[1];
                }
                else
                {
                    min1 = endParts[1];
                }
               string  r = hour + ":" + min + "-" + hour1 + ":" + min1;
                RowLayout row = new RowLayout()
                {
                    Height = Application.GetRealHeight(100),
                    BackgroundColor = 0xFF505050
                };

                time.AddChidren(row);
                Button tvt = new Button()
                {
                    X = Application.GetRealWidth(40),
                    Width = Application.GetRealWidth(300),
                    TextAlignment = TextAlignment.CenterVertical,
                    Gravity =Gravity.CenterVertical,
                    Text=r
                };
                row.AddChidren(tvt);
               

                Button Tvdeletes = new Button()
                {
                    BackgroundColor = 0xFF253451,
                    Text = Language.StringByID(R.MyInternationalizationString.edit)
                };

                row.AddRightView(Tvdeletes);


                Tvdeletes.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    TimePage timePage = new TimePage();
                    MainPage.MainFrameLayout.AddChidren(timePage);
                    // The raw stored string is passed, so the time page can find and replace this
                    // exact range.
                    timePage.str = times;
                    timePage.IsDeviceEditor = true;
                    timePage.Show(superGateWay);

                };
                

                // 删除按钮
                Button TvdeleteView = new Button()
                {
                    BackgroundColor = 0xFFFF0000,
                    Text = Language.StringByID(R.MyInternationalizationString.del)
                };
                row.AddRightView(TvdeleteView);

                TvdeleteView.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // List.Remove drops the first equal string. If the same range is stored twice,
                    // only one copy goes.
                    Logic.CurrentLogic.time.Remove(times);
                    
                    LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                    MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                    logicCommunalPage.Show(superGateWay, () =>
                    {

                    });
                };
            }

            foreach (Input deviceinput in Logic.CurrentLogic.input)
            {
                if (deviceinput.sid != null && deviceinput.sid != "")
               {
                    var tempSid = deviceinput.sid;
                    // The sid is read as a 64-bit hexadecimal number, and its top four bits choose
                    // how the row is resolved. 1 means a common device found by loop ID, 3 means
                    // another rule found by sid, and any other value shows a row with only the
                    // delete button. For example, "1000000000000000" gives type 1.
                    var id = Convert.ToUInt64(tempSid, 16);
                    var type = (byte)(id >> 60 & 0xF);
                    var value = deviceinput.value.ToString();

                    RowLayout row = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                        BackgroundColor = 0xFF505050
                    };

                    time.AddChidren(row);
                    Button tv = new Button()
                    {
                        X = Application.GetRealWidth(40),
                        Width = Application.GetRealWidth(300),
                        TextAlignment = TextAlignment.CenterVertical,
                        Gravity = Gravity.CenterVertical
                    };
                    row.AddChidren(tv);

                    var tvState = new Button()
                    {
                        Width = Application.GetRealWidth(130),
                        Height = Application.GetRealHeight(100),
                        Gravity=Gravity.CenterVertical,
                        X= Application.GetRealWidth(500)
                    };
                    row.AddChidren(tvState);

                    switch (type)
                    {
                        case 1:
                            {

                                // Byte fields of the device sid: data0 is bits 40-47, data1 is
                                // bits 32-39, identifyMode is bits 24-31, devType is bits 16-23,
                                // and data2 is the low 16 bits.
                                byte data0 = (byte)(id >> 40 & 0xFF);
                                byte data1 = (byte)(id >> 32 & 0xFF);
                                byte identifyMode = (byte)(id >> 24 & 0xFF);
                                byte devType = (byte)(id >> 16 & 0xFF);
                                uint data2 = (uint)(id & 0xFFFF);

                                // The loop ID is built as "data0_data1_data2" in decimal. For
                                // example, data0 = 1, data1 = 2 and data2 = 300 give "1_2_300". It
                                // must match CommonLoopID exactly, so padding or a change of
                                // separator would find no device.
                                string commonLoopID = data0.ToString() + "_" + data1.ToString() + "_" + data2.ToString();

                                // The device is matched on both its type name and its loop ID. Two
                                // devices with the same loop ID but different types stay distinct.
                                string Type = Logic.devicetype(identifyMode, devType);

                                var commonDevice = superGateWay.Commons.Find(obj => obj.Type.ToString() == Type && obj.CommonLoopID == commonLoopID);
                                if (commonDevice == null)
                                {
                                    // When no device matches, the loop moves to the next input.
                                    // The row already added to the list stays, with no name, no
                                    // state and no buttons.
                                    continue;
                                }

                                tv.Text = commonDevice.Name;

                                
                                // Any exception while building the state text is swallowed, for
                                // example int.Parse on a non-numeric value. In that case the state
                                // label stays empty and the rest of the row is still built.
                                try
                                {
                                    switch (commonDevice.Type)
                                    {
                                        case DeviceType.CurtainModel:
                                            if (value == "1")
                                            {
                                                tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }

                                            break;
                                        case DeviceType.CurtainRoller:

                                            tvState.Text = value + "%";
                                            break;
                                        case DeviceType.LightDimming:

                                            tvState.Text = value + "%";
                                            break;
                                        case DeviceType.LightSwitch:
                                            if (value == "1")
                                            {
                                                tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                            }
                                            else
                                            {
                                                tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                            }

                                            break;
                                        case DeviceType.HVAC:
                                            // devType here is the sub-field taken from the sid,
                                            // not the device type. The same device type shows
                                            // different state texts depending on which attribute
                                            // the condition watches.
                                            if (devType == 0)
                                            {

                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            else if (devType == 1)
                                            {

                                                if (value == "0")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Cool); 
                                                }
                                                else if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Heating);
                                                }
                                                else if (value == "2")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Ventila);
                                                }
                                                else if (value == "3")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Auto);
                                                }
                                                else if (value == "4")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Dehumidify);
                                                }
                                            }
                                            else if (devType == 3)
                                            {
                                                tvState.Text = value + "%";
                                            }
                                            else if (devType == 5)
                                            {
                                                tvState.Text = value + "%";
                                            }
                                            break;
                                        case DeviceType.FoolHeat:
                                            if (devType == 0)
                                            {
                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {

                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            else if (devType == 2)
                                            {
                                                tvState.Text = value + "℃";
                                            }
                                            break;
                                        case DeviceType.FreshAir:
                                            if (devType == 0)
                                            {
                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {

                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            else if (devType == 1)
                                            {
                                                if (value == "0")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.Smart);
                                                }
                                                else if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.FreshAir);
                                                }
                                                else if (value == "2")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.InternalCirculation);
                                                }
                                                else if (value == "3")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.ConstantTemp);
                                                }
                                            }
                                            break;
                                        case DeviceType.MechanicalSwitch:
                                            if (devType == 0)
                                            {

                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            break;
                                        case DeviceType.AutomaticSwitch:
                                            if (devType == 1)
                                            {

                                                if (value == "1")
                                                {
                                                    tvState.Text =Language.StringByID(R.MyInternationalizationString.singleclick);
                                                }
                                                else if (value == "2")
                                                {
                                                    
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.longpress);
                                                }
                                                else if (value == "3")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.longpressrelease);
                                                }
                                                else if (value == "4")
                                                {
                                                    tvState.Text =Language.StringByID(R.MyInternationalizationString.doubleclick);
                                                }
                                            }
                                            break;
                                        case DeviceType.DryContact:
                                            if (devType == 0)
                                            {

                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            break;
                                        case DeviceType.MusicModel:
                                            if (devType == 0)
                                            {
                                                if (value == "1")
                                                {

                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.play);
                                                }
                                                else if (value == "2")
                                                {

                                                     tvState.Text = Language.StringByID(R.MyInternationalizationString.pause);
                                                }
                                            }
                                            else if (devType == 1)
                                            {
                                                tvState.Text = value + "%";
                                            }
                                            break;
                                        case DeviceType.DoorLock:
                                            if (devType == 0)
                                            {

                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                }
                                            }
                                            else if (devType == 1)
                                            {
                                                
                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.low);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.normal);
                                                }
                                            }
                                            else if (devType == 2)
                                            {
                                                
                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                }
                                            }
                                            break;
                                        case DeviceType.DoorLockID:
                                            if (devType == 0)
                                            {
                                                if (value == "1")
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                }
                                                else
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                }
                                            }
                                            break;
                                        case DeviceType.Sensor:
                                            if (devType == 0)
                                            {
                                                tvState.Text = value + "℃";
                                            }
                                            else if (devType == 1)
                                            {
                                                tvState.Text = value + "%";
                                            }
                                            else if (devType == 5)
                                            {

                                                // Any value that cannot be parsed throws here, so
                                                // the 90 is always overwritten before it is used.
                                                int goodness = 90;
                                                goodness = int.Parse(value);
                                                // Quality bands: 0-59 gives "difference", 60-74
                                                // gives "middle" and 75-100 gives "excellent".
                                                // Values below 0 or above 100 leave the label empty.
                                                if (0 <= goodness && goodness < 60)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                }
                                                else if (60 <= goodness && goodness < 75)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                }
                                                else if (75 <= goodness && goodness <= 100)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                }
                                            }
                                            else if (devType == 10)
                                            {
                                                int goodness = 90;
                                                goodness = int.Parse(value);
                                                if (0 <= goodness && goodness < 60)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                }
                                                else if (60 <= goodness && goodness < 75)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                }
                                                else if (75 <= goodness && goodness <= 100)
                                                {
                                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                }
                                            }
                                            break;
                                    }
                                }
                                catch
                                {

                                }

                                Button TvCompares = new Button()
                                {
                                    BackgroundColor = 0xFF676767,
                                    Text = Language.StringByID(R.MyInternationalizationString.compare)
                                };
                                row.AddRightView(TvCompares);

                                TvCompares.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                {
                                    Dialog window = new Dialog();
                                    window.Width = Application.GetRealWidth(620);
                                    window.Height = Application.GetRealHeight(200);
                                    window.X = Application.GetRealWidth(10);
                                    window.Y = Application.GetRealHeight(330);
                                    window.BackgroundColor = 0xFF1F1F1F;

                                    window.Show();

                                    FrameLayout FLComparelogictop = new FrameLayout()
                                    {
                                        Height = Application.GetRealHeight(100),
                                        BackgroundColor = 0xFF0F0F0F
                                    };
                                    window.AddChidren(FLComparelogictop);

                                    Button TVcompare = new Button()
                                    {
                                        Width = Application.GetRealWidth(300),
                                        Height = Application.GetRealHeight(80),
                                        TextID = R.MyInternationalizationString.compare,
                                        Y = Application.GetRealHeight(10),
                                        TextSize = 16f,
                                        Gravity = Gravity.Center,
                                        TextAlignment = TextAlignment.Center
                                    };
                                    FLComparelogictop.AddChidren(TVcompare);

                                    Button BackButon1 = new Button()
                                    {
                                        Width = Application.GetRealWidth(82),
                                        Height = Application.GetRealHeight(89),
                                        X = Application.GetRealWidth(10),
                                        Gravity = Gravity.CenterVertical,
                                        UnSelectedImagePath = "MusicIcon/HomepageBack.png"
                                    };
                                    FLComparelogictop.AddChidren(BackButon1);

                                    BackButon1.MouseUpEventHandler += (object sender0, MouseEventArgs e0) =>
                                    {
                                        window.Close();
                                    };

                                    FrameLayout FLComparelogic = new FrameLayout()
                                    {
                                        Height = Application.GetRealHeight(100),
                                        Y = FLComparelogictop.Bottom,
                                        BackgroundColor = 0xFF1F1F1F
                                    };
                                    window.AddChidren(FLComparelogic);

                                    Button btnthan = new Button()
                                    {
                                        Width = Application.GetRealWidth(180),
                                        Height = Application.GetRealHeight(80),
                                        TextID = R.MyInternationalizationString.than,
                                        X = Application.GetRealWidth(20),
                                        Y = Application.GetRealHeight(10),
                                        BackgroundColor = 0xFF676767,
                                    };
                                    FLComparelogic.AddChidren(btnthan);

                                    Button btnequal = new Button()
                                    {
                                        Width = Application.GetRealWidth(180),
                                        Height = Application.GetRealHeight(80),
                                        X = Application.GetRealWidth(220),
                                        Y = Application.GetRealHeight(10),
                                        BackgroundColor = 0xFF676767,
                                        TextID = R.MyInternationalizationString.equal
                                    };
                                    FLComparelogic.AddChidren(btnequal);

                                    Button btnless = new Button()
                                    {
                                        Width = Application.GetRealWidth(180),
                                        Height = Application.GetRealHeight(80),
                                        X = Application.GetRealWidth(420),
                                        Y = Application.GetRealHeight(10),
                                        BackgroundColor = 0xFF676767,
                                        TextID = R.MyInternationalizationString.less
                                    };

                                    FLComparelogic.AddChidren(btnless);
                                    // The button of the stored operator is highlighted when the
                                    // dialog opens. Any other stored value leaves all three
                                    // buttons grey.
                                    if (deviceinput.compare == ">")
                                    {
                                        btnthan.BackgroundColor = 0xFFFE5E00;
                                        btnequal.BackgroundColor = 0xFF676767;
                                        btnless.BackgroundColor = 0xFF676767;
                                    }
                                    else if (deviceinput.compare == "=")
                                    {
                                        btnthan.BackgroundColor = 0xFF676767;
                                        btnequal.BackgroundColor = 0xFFFE5E00;
                                        btnless.BackgroundColor = 0xFF676767;
                                    }
                                    else if (deviceinput.compare == "<")
                                    {
                                        btnthan.BackgroundColor = 0xFF676767;
                                        btnequal.BackgroundColor = 0xFF676767;
                                        btnless.BackgroundColor = 0xFFFE5E00;
                                    }

                                    // The three buttons act as one choice: each tap highlights its
                                    // own button and greys the other two.
                                    btnthan.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                                    {

                                        btnthan.BackgroundColor = 0xFFFE5E00;
                                        btnequal.BackgroundColor = 0xFF676767;
                                        btnless.BackgroundColor = 0xFF676767;
                                        // The operator is written straight into this input as soon
                                        // as it is tapped. There is no confirm step, so closing
                                        // the dialog keeps the choice.
                                        deviceinput.compare = ">";
                                    };
                                    btnequal.MouseUpEventHandler += (object sender2, MouseEventArgs e2) =>
                                    {

                                        btnthan.BackgroundColor = 0xFF676767;
                                        btnequal.BackgroundColor = 0xFFFE5E00;
                                        btnless.BackgroundColor = 0xFF676767;
                                        deviceinput.compare = "=";
                                    };
                                    btnless.MouseUpEventHandler += (object sender3, MouseEventArgs e3) =>
                                    {

                                        btnthan.BackgroundColor = 0xFF676767;
                                        btnequal.BackgroundColor = 0xFF676767;
                                        btnless.BackgroundColor = 0xFFFE5E00;
                                        deviceinput.compare = "<";
                                    };
                                };

                                Button TvEdits = new Button()
                                {
                                    BackgroundColor = 0xFF253451,
                                    Text = Language.StringByID(R.MyInternationalizationString.edit)
                                };

                                row.AddRightView(TvEdits);

                                TvEdits.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                {
                 
                                    SelectedDeviceState selectedDeviceState = new SelectedDeviceState();
                                    selectedDeviceState.IsDeviceEditor = true;
                                    MainPage.MainFrameLayout.AddChidren(selectedDeviceState);

                                    selectedDeviceState.Show(commonDevice, superGateWay);

                                };
                            }
                            break;
                        case 3:
                            {
                                // Type 3 inputs are other rules, found by their full sid rather
                                // than by a decoded loop ID.
                                var logic = superGateWay.Logics.Find(obj => obj.sid == tempSid);
                                if (logic == null)
                                {
                                    continue;
                                }
                                tv.Text = logic.name;
                                // For a rule condition, "1" shows as enabled and every other value
                                // shows as disabled.
                                if (value == "1")
                                {
                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.open1);
                                }
                                else
                                {
                                    tvState.Text = Language.StringByID(R.MyInternationalizationString.disable);
                                }

                                Button TvEdits = new Button()
                                {
                                    BackgroundColor = 0xFF253451,
                                    Text = Language.StringByID(R.MyInternationalizationString.edit)
                                };

                                row.AddRightView(TvEdits);

                                TvEdits.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                {
                                    SelectedLogicStatus selectedLogicStatus = new SelectedLogicStatus();
                                    selectedLogicStatus.IsDeviceEditor = true;
                                    MainPage.MainFrameLayout.AddChidren(selectedLogicStatus);

                                    selectedLogicStatus.Show(superGateWay, logic);

                                };
                            }
                            break;
                    }

                    // 删除按钮
                    Button TvdeleteView = new Button()
                    {
                        BackgroundColor = 0xFFFF0000,
                        Text = Language.StringByID(R.MyInternationalizationString.del)
                    };
                    row.AddRightView(TvdeleteView);

                    TvdeleteView.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                    {
                        // Removing by reference drops this exact Input. The page is then rebuilt
                        // from scratch, and the new instance removes this one through its "Logic"
                        // tag.
                        Logic.CurrentLogic.input.Remove(deviceinput);
                        LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                        MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                        logicCommunalPage.Show(superGateWay, () =>
                        {

                        });
                    };
                }
            }


            RowLayout then = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0XFF323232,
            };
            whenScrollViewLayout.AddChidren(then);
            VerticalScrolViewLayout time1 = new VerticalScrolViewLayout()
            {
                Height = 0,
                BackgroundColor = 0xFFFFFFFF,
            };
            whenScrollViewLayout.AddChidren(time1);

            Button tvthen = new Button()
            {
                TextSize = 16f,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40),
                Gravity = Gravity.CenterVertical,
                TextID =R.MyInternationalizationString.Implementationgoals
            };
            then.AddChidren(tvthen);

            Button btnadd = new Button()
            {
                Width = Application.GetRealWidth(72),
                Height = Application.GetRealHeight(58),
                UnSelectedImagePath = "MusicIcon/add.png",
                X = Application.GetRealWidth(525),
                Gravity = Gravity.CenterVertical
            };
            then.AddChidren(btnadd);

            btnadd.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
             {

                 DeviceTarget deviceTarget = new DeviceTarget();
                 MainPage.MainFrameLayout.AddChidren(deviceTarget);
                deviceTarget.Show(superGateWay);

             };

            // Main DeviceTarget
            foreach (Output deviceoutput in Logic.CurrentLogic.output)
            {
                
                // The target list height is added up over every output, one row per object.
                time1.Height += Application.GetRealHeight(100 * deviceoutput.objects.Count);
                foreach (var device in deviceoutput.objects)
                {
                    if (device.ContainsKey("sid"))
                    {
                        // Targets use the same sid layout as inputs: the top four bits give 1 for
                        // a device, 2 for a scene and 3 for a rule.
                        var tempSid = device["sid"]?.ToString();
                        if (tempSid != "")
                        {
                            var id = Convert.ToUInt64(tempSid, 16);
                            var type = (byte)(id >> 60 & 0xF);

                            string delay = "";
                            string value = "";
                            if (device.ContainsKey("value"))
                            {
                                value = device["value"]?.ToString();
                            }
                            if (device.ContainsKey("delay"))
                            {
                                delay = device["delay"]?.ToString();
                            }
                            RowLayout row = new RowLayout()
                            {

                                Height = Application.GetRealHeight(100),
                                BackgroundColor = 0xFF505050
                            };

                            time1.AddChidren(row);

                            Button tvd = new Button()
                            {
                                X = Application.GetRealWidth(40),
                                Width = Application.GetRealWidth(300),
                                TextAlignment = TextAlignment.CenterVertical,
                                Gravity = Gravity.CenterVertical
                            };
                            row.AddChidren(tvd);
                            Button btndelay;
                            btndelay = new Button()
                            {
                                Width = Application.GetRealWidth(150),
                                Height = Application.GetRealHeight(50),
                                X = Application.GetRealWidth(300),
                                Y = Application.GetRealHeight(25),
                                TextAlignment = TextAlignment.Center,
                                TextColor = 0xFFCCCCCC
                            };
                            row.AddChidren(btndelay);


                            Button Tvdelayeds = new Button()
                            {
                                BackgroundColor = 0xFF676767,
                                Text = Language.StringByID(R.MyInternationalizationString.delayed)
                            };

                            row.AddRightView(Tvdelayeds);
                            // The delay is stored in tenths of a second and shown in whole
                            // seconds. For example, 50 shows "5s" and 55 also shows "5s". A delay
                            // of 0 or none shows nothing.
                            if (delay != "" && delay != "0")
                            {
                               int seconds = int.Parse(delay) / 10;
                                btndelay.Text = seconds.ToString() + "s";
                            }
                            Tvdelayeds.MouseUpEventHandler += (object sender, MouseEventArgs e) =>

                            {
                                Dialog window = new Dialog();
                                window.Show();
                                FrameLayout bg = new FrameLayout
                                {
                                    Width = Application.GetRealWidth(580),
                                    Height = Application.GetRealHeight(300),
                                    X = Application.GetRealWidth(30),
                                    Y = Application.GetRealHeight(330),
                                    BackgroundColor = 0xFFFFFFFF
                                };
                                window.AddChidren(bg);

                                Button tipLabel = new Button()
                                {
                                    Width = Application.GetRealWidth(580),
                                    Height = Application.GetRealHeight(80),
                                    TextID = R.MyInternationalizationString.devicedelaytime,
                                    Y = Application.GetRealHeight(10),
                                    TextSize = 16f,
                                    TextColor = SkinStyle.Current.MusicTipTextColor,
                                };
                                bg.AddChidren(tipLabel);

                                
                                EditText delaytext = new EditText()
                                {
                                    Width = Application.GetRealWidth(540),
                                    Height = Application.GetRealHeight(80),
                                    Y = Application.GetRealHeight(80),
                                    X = Application.GetRealWidth(20),
                                    Gravity = Gravity.CenterVertical,
                                    BackgroundColor = SkinStyle.Current.MusicTipBackgroundColor,

                                    Radius = 1,
                                    BorderWidth = 1,
                                    BorderColor = SkinStyle.Current.MusicEditBorderColor,
                                    TextColor = SkinStyle.Current.MusicTextColor,

                                };
                                bg.AddChidren(delaytext);

                                Button bottomLayout = new Button()
                                {
                                    Height = Application.GetRealHeight(2),
                                    Y = Application.GetRealHeight(218),
                                    BackgroundColor = 0xFF666666,
                                };
                                bg.AddChidren(bottomLayout);

                                RowLayout closeLayout = new RowLayout()
                                {
                                    Y = Application.GetRealHeight(220),
                                    Height = Application.GetRealHeight(80),
                                    Width = Application.GetRealWidth(289),
                                    BackgroundColor = 0xFFCCCCCC
                                };
                                bg.AddChidren(closeLayout);
                                Button tvclear = new Button()
                                {

                                    TextID = R.MyInternationalizationString.cancel,
                                    TextSize = 18f,
                                    TextColor = SkinStyle.Current.MusicTextColor,
                                };
                                closeLayout.AddChidren(tvclear);
                                tvclear.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                                {
                                    window.Close();
                                };
                                Button lineView = new Button()
                                {
                                    Y = Application.GetRealHeight(220),
                                    Height = Application.GetRealHeight(80),
                                    Width = Application.GetRealWidth(2),
                                    X = Application.GetRealWidth(289),
                                    BackgroundColor = 0xFF666666,
                                };
                                bg.AddChidren(lineView);
                                RowLayout ComfirmLayout = new RowLayout()
                                {
                                    Y = Application.GetRealHeight(220),
                                    X = Application.GetRealWidth(291),
                                    Height = Application.GetRealHeight(80),
                                    Width = Application.GetRealWidth(289),
                                    BackgroundColor = 0xFFCCCCCC
                                };
                                bg.AddChidren(ComfirmLayout);
                                Button tvclear1 = new Button()
                                {

                                    TextID = R.MyInternationalizationString.confirm,
                                    TextSize = 18f,
                                    TextColor = SkinStyle.Current.MusicTextColor,
                                };
                                ComfirmLayout.AddChidren(tvclear1);

                                tvclear1.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                                {
                                    string temp = delaytext.Text.Trim();

                                    int count;
                                    // Anything that is not an integer is rejected with a prompt,
                                    // and the dialog stays open.
                                    if (!int.TryParse(temp, out count) || temp == "")
                                    {
                                        Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.inputnumber), Language.StringByID(R.MyInternationalizationString.Close));
                                        alert.Show();
                                        return;
                                    }

                                    window.Close();

                                    int count1 = Int32.Parse(temp);
                                    // The delay is stored in tenths of a second. For example,
                                    // typing 5 stores 50. The old key is removed first because
                                    // Dictionary.Add throws on a duplicate.
                                    if (device.ContainsKey("delay"))
                                    {
                                        device.Remove("delay");
                                        device.Add("delay", count1 * 10);
                                    }
                                    else
                                    {
                                        device.Add("delay", count1 * 10);
                                    }
                                    btndelay.Text = temp + "s";

                                    // The page is rebuilt so that every row reflects the new
                                    // delay.
                                    LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                                    MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                                    logicCommunalPage.Show(superGateWay, () =>
                                    {

                                    });
                                };

                            };

                            Button tvState = new Button()
                            {
                                Width = Application.GetRealWidth(130),
                                Height = Application.GetRealHeight(100),
                                Gravity = Gravity.CenterVertical,
                                X = Application.GetRealWidth(500)
                            };
                            row.AddChidren(tvState);

                            switch (type)
                            {
                                case 1:
                                    {
                                        byte data0=((byte)(id >> 40 & 0xFF));
                                        byte data1=((byte)(id >> 32 & 0xFF));
                                        byte identifyMode=((byte)(id >> 24 & 0xFF));
                                        byte devType=((byte)(id >> 16 & 0xFF));
                                        uint data2=((uint)(id & 0xFFFF));

                                        string commonLoopID = data0.ToString() + "_" + data1.ToString() + "_" + data2.ToString();

                                        string Type = Logic.devicetype(identifyMode, devType);

                                        var commonDevice = superGateWay.Commons.Find(obj => obj.Type.ToString() == Type && obj.CommonLoopID == commonLoopID);
                                        if (commonDevice == null)
                                        {
                                            continue;
                                        }

                                        tvd.Text = commonDevice.Name;

                                        try
                                        {
                                            switch (commonDevice.Type)
                                            {
                                                case DeviceType.CurtainModel:
                                                    if (value == "1")
                                                    {
                                                        tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                    break;
                                                case DeviceType.CurtainRoller:
                                                    tvState.Text = value + "%";
                                                    break;
                                                case DeviceType.LightDimming:
                                                    tvState.Text = value + "%";
                                                    break;
                                                case DeviceType.LightSwitch:
                                                    if (value == "1")
                                                    {
                                                        tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                    }
                                                    else
                                                    {
                                                        tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                    }
                                                    break;
                                                case DeviceType.HVAC:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    else if (devType == 1)
                                                    {
                                                        if (value == "0")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Cool);
                                                        }
                                                        else if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Heating);
                                                        }
                                                        else if (value == "2")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Ventila);
                                                        }
                                                        else if (value == "3")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Auto);
                                                        }
                                                        else if (value == "4")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Dehumidify);
                                                        }
                                                    }
                                                    else if (devType == 3)
                                                    {
                                                        tvState.Text = value + "%";
                                                    }
                                                    else if (devType == 5)
                                                    {
                                                        tvState.Text = value + "%";
                                                    }
                                                    break;
                                                case DeviceType.FoolHeat:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    else if (devType == 2)
                                                    {
                                                        tvState.Text = value + "℃";
                                                    }
                                                    break;
                                                case DeviceType.FreshAir:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    else if (devType == 1)
                                                    {
                                                        if (value == "0")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.Smart);
                                                        }
                                                        else if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.FreshAir);
                                                        }
                                                        else if (value == "2")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.InternalCirculation);
                                                        }
                                                        else if (value == "3")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.ConstantTemp);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.MechanicalSwitch:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.AutomaticSwitch:
                                                    if (devType == 1)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.singleclick);
                                                        }
                                                        else if (value == "2")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.longpress);
                                                        }
                                                        else if (value == "3")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.longpressrelease);
                                                        }
                                                        else if (value == "4")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.doubleclick);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.DryContact:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.MusicModel:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.play);
                                                        }
                                                        else if (value == "2")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.pause);
                                                        }
                                                    }
                                                    else if (devType == 1)
                                                    {
                                                        tvState.Text = value + "%";
                                                    }
                                                    break;
                                                case DeviceType.DoorLock:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.close);
                                                        }
                                                    }
                                                    else if (devType == 1)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.low);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.normal);
                                                        }
                                                    }
                                                    else if (devType == 2)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.DoorLockID:
                                                    if (devType == 0)
                                                    {
                                                        if (value == "1")
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.trigger);
                                                        }
                                                        else
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.nontrigger);
                                                        }
                                                    }
                                                    break;
                                                case DeviceType.Sensor:
                                                    if (devType == 0)
                                                    {
                                                        tvState.Text = value + "℃";
                                                    }
                                                    else if (devType == 1)
                                                    {
                                                        tvState.Text = value + "%";
                                                    }
                                                    else if (devType == 5)
                                                    {
                                                        int goodness = 90;
                                                        goodness = int.Parse(value);
                                                        if (0 <= goodness && goodness < 60)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                        }
                                                        else if (60 <= goodness && goodness < 75)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                        }
                                                        else if (75 <= goodness && goodness <= 100)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                        }
                                                    }
                                                    else if (devType == 10)
                                                    {
                                                        int goodness = 90;
                                                        goodness = int.Parse(value);
                                                        if (0 <= goodness && goodness < 60)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.difference);
                                                        }
                                                        else if (60 <= goodness && goodness < 75)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.middle);
                                                        }
                                                        else if (75 <= goodness && goodness <= 100)
                                                        {
                                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.excellent);
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        Button TvEdits = new Button()
                                        {
                                            BackgroundColor = 0xFF253451,
                                            Text = Language.StringByID(R.MyInternationalizationString.edit)
                                        };

                                        row.AddRightView(TvEdits);

                                        //编辑被控设备

                                        TvEdits.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                        {
                                            DeviceStatePage deviceStatePage = new DeviceStatePage();
                                            deviceStatePage.IsDeviceEditor = true;
                                            MainPage.MainFrameLayout.AddChidren(deviceStatePage);

                                            deviceStatePage.Show(commonDevice, superGateWay);
                                        };
                                    }
                                    break;
                                case 2:
                                    {
                                        // Scene targets show only their name. They have no state
                                        // text and no edit button, just delay and delete.
                                        var scene = superGateWay.Scenes.Find(obj => obj.sid == tempSid);
                                        if (scene == null)
                                        {
                                            continue;
                                        }
                                        
                                        tvd.Text = scene.name;
                                    }
                                    break;
                                case 3:
                                    {
                                        //线性联动

                                        var logic = superGateWay.Logics.Find(obj => obj.sid == tempSid);
                                        if (logic == null)
                                        {
                                            continue;
                                        }

                                        tvd.Text = logic.name;

                                        // For a rule target, "1" shows as enabled and every other
                                        // value shows as disabled.
                                        if (value == "1")
                                        {
                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.open1);
                                        }
                                        else
                                        {
                                            tvState.Text = Language.StringByID(R.MyInternationalizationString.disable);
                                        }
                                        Button TvEdits = new Button()
                                        {
                                            BackgroundColor = 0xFF253451,
                                            Text = Language.StringByID(R.MyInternationalizationString.edit)
                                        };

                                        row.AddRightView(TvEdits);

                                        TvEdits.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                                        {
                                            SelectedLogicState selectedLogicState = new SelectedLogicState();
                                            selectedLogicState.IsDeviceEditor = true;
                                            MainPage.MainFrameLayout.AddChidren(selectedLogicState);

                                            selectedLogicState.Show(superGateWay, logic);


                                        };
                                    }
                                    break;
                            }

                            // 删除按钮
                            Button TvdeleteView = new Button()
                            {
                                BackgroundColor = 0xFFFF0000,
                                Text = Language.StringByID(R.MyInternationalizationString.del)
                            };

                            row.AddRightView(TvdeleteView);

                            TvdeleteView.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                            {
                                // The entry is removed from the output that holds it. Other
                                // outputs are untouched.
                                deviceoutput.objects.Remove(device);
                                LogicCommunalPage logicCommunalPage = new LogicCommunalPage();
                                MainPage.MainFrameLayout.AddChidren(logicCommunalPage);
                                logicCommunalPage.Show(superGateWay, () =>
                                {

                                });
                            };
                        }
                    }
                }
            }

            //循环控制
            RowLayout cycle = new RowLayout()
            {
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0XFF323232,
            };
            whenScrollViewLayout.AddChidren(cycle);

            Button tvcycle = new Button()
            {
                TextSize = 16f,
                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(40),
                Width = Application.GetRealWidth(210),
                Gravity = Gravity.CenterVertical,
                TextID = R.MyInternationalizationString.cycle,
            };
            cycle.AddChidren(tvcycle);

            Button btndisplaycycle = new Button()
            {

                TextAlignment = TextAlignment.CenterVertical,
                X = Application.GetRealWidth(250),
                Width = Application.GetRealWidth(300),
                Gravity = Gravity.CenterVertical
            };
            cycle.AddChidren(btndisplaycycle);

            updateweek(btndisplaycycle);

            Button btncycle = new Button()
            {
                Width = Application.GetRealWidth(87),
                Height = Application.GetRealHeight(100),
                UnSelectedImagePath = "MusicIcon/Next.png",
                SelectedImagePath = "MusicIcon/NextSelecte.png",
                X = Application.GetRealWidth(525),
            };
            cycle.AddChidren(btncycle);

            EventHandler<MouseEventArgs> cycles = (object sender, MouseEventArgs e) =>
            {
                // The callback refreshes only the schedule summary, so the rest of the page does
                // not need a rebuild.
                Cycle cyclePage = new Cycle(()=> {
                    updateweek(btndisplaycycle);
                  });
                MainPage.MainFrameLayout.AddChidren(cyclePage);
                cyclePage.Show(superGateWay);
            };
            cycle.MouseUpEventHandler += cycles;
            tvcycle.MouseUpEventHandler += cycles;
            btndisplaycycle.MouseUpEventHandler += cycles;
            btncycle.MouseUpEventHandler += cycles;


            FrameLayout bottomView = new FrameLayout()
            {
                Height = Application.GetRealHeight(80),
                Y= whenScrollViewLayout.Bottom,
                BackgroundColor = 0xFF1F1F1F
            };
            AddChidren(bottomView);

            Button btnclear = new Button()
            {
                TextID = R.MyInternationalizationString.cancel,
                TextSize = 16f,
                Width = Application.GetRealWidth(340),
                Height=Application.GetRealHeight(80)
            };
            bottomView.AddChidren(btnclear);

            btnclear.MouseUpEventHandler += (object sender11, MouseEventArgs e11) =>
            {
                Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.Whethertocancel), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.OK));
                alert.ResultEventHandler += (Alert sender, bool e) =>
                {
                    if (e == true)
                    {
                        // The page is removed by tag, and then the topmost remaining child is
                        // removed too, before the scene list is shown.
                        MainPage.MainFrameLayout.RemoveViewByTag("Logic");
                        MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                        ScenePage.isScene = true;
                        ScenePage scenePage = new ScenePage();
                        MainPage.MainFrameLayout.AddChidren(scenePage);
                        scenePage.Show(superGateWay);
                    }
                };
                alert.Show();
            };
            Button btnSure = new Button()
            {
                Width = Application.GetRealWidth(340),
                X=Application.GetRealWidth(340),
                Height=Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.complete,
                TextSize = 16f
            };
            bottomView.AddChidren(btnSure);
            Button TVline1 = new Button()
            {
                Height=Application.GetRealHeight(80),
                Width=Application.GetRealWidth(2),
                X= Application.GetRealWidth(339),
                BackgroundColor=0xFF121212
                
            };
            bottomView.AddChidren(TVline1);

            btnSure.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                Dialog dialog = new Dialog();
                dialog.Height = Application.GetRealHeight(300);
                dialog.Width = Application.GetRealWidth(450);
                dialog.BackgroundColor = 0xFFFFFFFF;
                Button TVname = new Button()
                {
                    Gravity = Gravity.CenterHorizontal,
                    Width = Application.GetRealWidth(400),
                    Height = Application.GetRealHeight(80),
                    TextID = R.MyInternationalizationString.thename,
                    TextSize = 16f,
                    TextColor = 0xFF121212,

                };
                dialog.AddChidren(TVname);
                EditText logicTextBox = new EditText()
                {
                    Y = TVname.Bottom + Application.GetRealHeight(10),
                    Width = Application.GetRealWidth(390),
                    Height = Application.GetRealHeight(80),
                    BackgroundColor = 0xFF505050,
                    X = Application.GetRealWidth(30),
                    Radius = (uint)Application.GetRealHeight(8),
                    Text=Logic.CurrentLogic.name
                };
                dialog.AddChidren(logicTextBox);

                FrameLayout actionLayout = new FrameLayout()
                {
                    Width = LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(80),
                    Y = dialog.Height - Application.GetRealHeight(80)
                };
                dialog.AddChidren(actionLayout);

                Button tvCancel = new Button()
                {
                    TextID = R.MyInternationalizationString.cancel,
                    TextColor = 0xFF121212,
                    TextSize = 16f,
                    Width = Application.GetRealWidth(224),
                    Height = Application.GetRealHeight(80)
                };
                actionLayout.AddChidren(tvCancel);

                tvCancel.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    dialog.Close();
                };

                Button lineView = new Button()
                {
                    Width = Application.GetRealWidth(2),
                    Height = Application.GetRealHeight(90),
                    BackgroundColor = 0xFF121212,
                    X = tvCancel.Right
                };
                actionLayout.AddChidren(lineView);


                Button tvConfirm =new Button()
                {
                    X=lineView.Right,
                    TextID = R.MyInternationalizationString.confirm,
                    TextSize = 16f,
                    TextColor = 0xFF121212,
                    Width = Application.GetRealWidth(224),
                    Height = Application.GetRealHeight(80)
                };
                actionLayout.AddChidren(tvConfirm);

                tvConfirm.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
                {
                    // After this loop the list refers to the last output's objects, or stays empty
                    // when the rule has no output. Only that list is checked for being empty.
                    var outputObjects = new List<Dictionary<string, object>>();
                    foreach (Output deviceOutPut in Logic.CurrentLogic.output)
                    {
                        outputObjects = deviceOutPut.objects;

                    }
                    // The same name rules apply as in the rename dialog: it must be non-empty
                    // after trimming and unique among the other rules.
                    string name = logicTextBox.Text.Trim();
                    if (String.IsNullOrEmpty(name))
                    {
                        Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterLogicName), Language.StringByID(R.MyInternationalizationString.Close));
                        alert1.Show();
                        return;
                    }
                  if( outputObjects.Count == 0)
                    {
                        Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.empty), Language.StringByID(R.MyInternationalizationString.Close));
                        alert1.Show();
                        return;
                    }

                  // A rule needs at least one time range, input or sunrise condition before it can
                  // be saved.
                  if((Logic.CurrentLogic.time.Count+ Logic.CurrentLogic.input.Count)==0&&Logic.CurrentLogic.sunrise.type == 0)
                    {
                        Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.empty), Language.StringByID(R.MyInternationalizationString.Close));
                        alert1.Show();
                        return;
                    }

                    // A new rule gets its sid here, before the duplicate-name check, so that the
                    // check compares against a real sid.
                    if (Logic.CurrentLogic.sid == "")
                    {
                        Logic.CurrentLogic.sid = Logic.NewSid;
                      
                    }
                    

                    var dev1 = superGateWay.Logics.Find(dev =>
                    {
                        return Logic.CurrentLogic.sid != dev.sid && dev.name == name;
                    });
                    if (dev1 != null)
                    {
                        Alert alert1 = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.Rename), Language.StringByID(R.MyInternationalizationString.Close));
                        alert1.Show();
                        return;
                    }
                    Logic.CurrentLogic.name = name;
                    
                    // Without a schedule, the rule runs on today only. For example,
                    // "2024/05/01-2024/05/01" is stored with type "day".
                    if (Logic.CurrentLogic.date.Count == 0)
                    {
                        string today = DateTime.Now.ToString("yyyy/MM/dd");
                        Logic.CurrentLogic.date.Add("type", "day");
                        Logic.CurrentLogic.date.Add("date", today+"-"+today);
                    }


                    // "chinese_calendar" is always present in a saved rule, defaulting to "false".
                    if (!Logic.CurrentLogic.date.ContainsKey("chinese_calendar"))
                    {
                        Logic.CurrentLogic.date.Add("chinese_calendar", "false");
                    }
                    // Tag "true" marks a rule that already exists, so it is modified rather than
                    // appended.
                    if (Logic.CurrentLogic.Tag == "true")
                    {

                        Control.modifylogic(Logic.CurrentLogic);
                    }
                    else
                    {
                        Control.AppendLogic(Logic.CurrentLogic);
                        superGateWay.Logics.Add(Logic.CurrentLogic);

                    }
                    // The list is saved after a new rule is added to it.
                    superGateWay.save("LogicListFilePath");
                    dialog.Close();
                    MainPage.MainFrameLayout.RemoveViewByTag("Logic");
                    MainPage.MainFrameLayout.RemoveAt(MainPage.MainFrameLayout.ChildrenCount - 1);
                    ScenePage.isScene = true;
                    ScenePage scenePage = new ScenePage();
                    MainPage.MainFrameLayout.AddChidren(scenePage);
                    scenePage.Show(superGateWay);
                };
                Button lineView2 = new Button()
                {
                    Width =LayoutParams.MatchParent,
                    Height = Application.GetRealHeight(2),
                    BackgroundColor = 0xFF121212,

                };
                actionLayout.AddChidren(lineView2);

                dialog.Show();
            };
        }

        /// <summary>
        /// Fills the schedule summary from Logic.CurrentLogic.date. An unknown or missing type
        /// leaves the text empty.
        /// </summary>
        private void updateweek(Button btndisplaycycle)
        {
            btndisplaycycle.Text = "";
            if (Logic.CurrentLogic.date.ContainsKey("type"))
            {
                var type = Logic.CurrentLogic.date["type"]?.ToString();


                switch (type)
                {
                    case "week":
                        {
                            // The stored week value is converted back to int[] through JSON,
                            // whatever type it was held as. Days are 0 for Sunday through 6 for
                            // Saturday.
                            var weekDays = JsonConvert.DeserializeObject<int[]>(JsonConvert.SerializeObject(Logic.CurrentLogic.date["week"]));
                            if (weekDays == null)
                            {
                                break;
                            }

                            int Sus = Array.IndexOf(weekDays, 0);
                            int Mon = Array.IndexOf(weekDays, 1);
                            int Tue = Array.IndexOf(weekDays, 2);
                            int Wed = Array.IndexOf(weekDays, 3);
                            int Thu = Array.IndexOf(weekDays, 4);
                            int Fri = Array.IndexOf(weekDays, 5);
                            int Sat = Array.IndexOf(weekDays, 6);
                            // Exactly Sunday and Saturday show as weekend, and exactly Monday to
                            // Friday show as working days. Any other set lists the days.
                            if (weekDays.Length == 2 && Sus != -1 && Sat != -1)
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.weekend);
                            }
                            else if (weekDays.Length == 5 && Mon != -1 && Tue != -1 && Wed != -1 && Thu != -1 && Fri != -1)
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.workingday);
                            }
                            else
                            {
                                // Days are listed from Sunday (0) to Saturday (6), each followed
                                // by a comma. The last comma is trimmed afterwards.
                                for (int i = 0; i < 7; i++)
                                {
                                    if (Array.IndexOf(weekDays, i) != -1)
                                    {
                                        if (i == 1)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.mon) + ",";
                                        }
                                        else if (i == 2)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.tue) + ",";
                                        }
                                        else if (i == 3)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.wed) + ",";
                                        }
                                        else if (i == 4)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.thu) + ",";
                                        }
                                        else if (i == 5)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.frl) + ",";
                                        }
                                        else if (i == 6)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.sat) + ",";
                                        }
                                        else if (i == 0)
                                        {
                                            btndisplaycycle.Text = btndisplaycycle.Text + Language.StringByID(R.MyInternationalizationString.sun) + ",";
                                        }
                                    }
                                }
                                btndisplaycycle.Text = btndisplaycycle.Text.TrimEnd(',');
                            }
                        }
                        break;
                    case "day":
                        {
                            var dateText = Logic.CurrentLogic.date["date"]?.ToString();
                            // Dates are stored as "yyyy/MM/dd-yyyy/MM/dd". When start equals end,
                            // only one date is shown.
                            var b = dateText.Split('-');
                            if (b[0] == b[1])
                            {
                                btndisplaycycle.Text = b[0];
                            }
                            else
                            {
                                btndisplaycycle.Text = dateText;
                            }
                        }
                        break;

                    case "every_day":
                        {
                            
                            btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.everyday);
                        }
                        break;
                   case "every_month":
                        {
                            // For monthly rules only the day part is shown. For example,
                            // "2024/05/03-2024/05/03" shows the monthly label with day 3.
                            string[] dateselect = Logic.CurrentLogic.date["date"]?.ToString().Split('-');
                            string datestart = dateselect[0].Split('/')[2];

                            string dateend = dateselect[1].Split('/')[2];
                            if (dateselect[0] == dateselect[1])
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.monthly) + datestart + Language.StringByID(R.MyInternationalizationString.day);
                            }
                            else
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.monthly) + datestart + Language.StringByID(R.MyInternationalizationString.day) + "-" + Language.StringByID(R.MyInternationalizationString.monthly) + dateend + Language.StringByID(R.MyInternationalizationString.day);
                            }
                        }
                        break;
                    case "every_year":
                        {
                            var dateText = Logic.CurrentLogic.date["date"]?.ToString();
                            string[] dateselect = dateText.Split('-');
                            // For yearly rules, month and day are shown as "MM/dd". For example,
                            // "2024/05/03" gives "05/03".
                            var str1 = dateText.Split('-')[0].Split('/')[1] +"/"+ dateText.Split('-')[0].Split('/')[2];
                            var str2 = dateText.Split('-')[1].Split('/')[1] +"/"+ dateText.Split('-')[1].Split('/')[2];

                            if (dateselect[0] == dateselect[1])
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.everyyear) + "" + str1;

                            }
                            else
                            {
                                btndisplaycycle.Text = Language.StringByID(R.MyInternationalizationString.everyyear) + "" + str1+"-"+ Language.StringByID(R.MyInternationalizationString.everyyear)  + "" + str2;
                            }
                        }
                        break;
                }


            }
        }
    }
}
