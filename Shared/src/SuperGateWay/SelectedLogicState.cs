/*
 * Builds a full-screen page where the user picks whether an automation action turns a saved logic
 * on or off, and records the choice as an output of the logic being edited. Show lays out a title
 * bar, a subtitle, a scrolling list with an open row and a disable row, and a complete button.
 * Both rows write 1 or 0 into one dictionary that already carries the target logic's sid. When
 * IsDeviceEditor is set before Show, existing outputs pre-highlight a row. Complete adds the
 * output if a row was tapped, then opens the shared logic page.
 */
using Shared;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using SimpleControl = Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    public class SelectedLogicState : FrameLayout
    {
        /// <summary>
        /// Must be set before Show, which reads it to pre-highlight a row. Complete also reads it
        /// to decide whether the page may close with no selection. Back and complete reset it to
        /// false.
        /// </summary>
        public bool IsDeviceEditor = false;
        public SelectedLogicState()
        {
            Tag = "Logic";
        }
        public void Show(GateWay gateWay, Logic logic)
        {
            BackgroundColor = 0xFF1F1F1F;
            var topLayout1 = new Button
            {
                Height = Application.GetRealHeight(30),
            };
            AddChidren(topLayout1);

            var topLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = Application.GetRealHeight(30),
            };
            AddChidren(topLayout);

            var text = new Button
            {
                TextID = R.MyInternationalizationString.automation,
                TextSize = 17,
            };
            topLayout.AddChidren(text);


            var backButton = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.VCenter,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png",
            };
            topLayout.AddChidren(backButton);
            // Back fires on mouse down and removes the page without adding any output.
            backButton.MouseDownEventHandler += (sender, e) =>
            {
                RemoveFromParent();
                IsDeviceEditor = false;
            };

            var topLayout2 = new FrameLayout
            {
                Y = topLayout.Bottom,
                Height = Application.GetRealHeight(100),
                BackgroundColor = 0xff0f0f0f,
            };
            AddChidren(topLayout2);

            var secondLevelMenu = new Button
            {
                Width = Application.GetRealWidth(400),

                TextID = R.MyInternationalizationString.selectsavedautomationstate,
                TextSize = 16f,
                TextAlignment = TextAlignment.BottomLeft,
                X = Application.GetRealWidth(40)
            };
            topLayout2.AddChidren(secondLevelMenu);

            //开或者关的状态布局
            var editorLayout = new VerticalScrolViewLayout();
            editorLayout.Y = topLayout2.Bottom;
            // The list fills the rest of the design height: 130 for the spacer plus title bar, 100
            // for the subtitle bar and 80 for the complete button. A design height of 1920 would
            // leave 1610 design units before scaling.
            editorLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            editorLayout.BackgroundColor = 0xff2f2f2f;
            AddChidren(editorLayout);

            // One output with a single dictionary is built up front. The row handlers only change
            // its value entry, and complete passes this same object to AddOutput.
            Output outputifon = new Output();
            var dictionary1 = new Dictionary<string, object>();
            outputifon.objects.Add(dictionary1);
            dictionary1.Add("sid", logic.sid);

            RowLayout openRowLayout = new RowLayout() { Height = Application.GetRealHeight(100)}; editorLayout.AddChidren(openRowLayout);
            Button openButton = new Button() { Width = Application.GetRealWidth(200), TextID = R.MyInternationalizationString.open1,TextAlignment=TextAlignment.BottomLeft, X = Application.GetRealWidth(40)};
            openRowLayout.AddChidren(openButton);

            // Stays null until a row is tapped, and complete tests it rather than the row colors.
            // Pre-highlighting in editor mode does not set it.
            string IsselectedLogic = null;

            RowLayout disableRowLayout = new RowLayout() { Height = Application.GetRealHeight(100) }; editorLayout.AddChidren(disableRowLayout);
            Button disableButton = new Button() { Width = Application.GetRealWidth(200), TextID = R.MyInternationalizationString.disable, TextAlignment = TextAlignment.BottomLeft, X = Application.GetRealWidth(40) };
            disableRowLayout.AddChidren(disableButton);

            EventHandler<MouseEventArgs> openEvent = (sender, e) =>
            {
                openRowLayout.BackgroundColor = 0xfffe5e00;
                disableRowLayout.BackgroundColor = 0x00000000;
                IsselectedLogic = "true";
              
                // Dictionary.Add throws on an existing key, so the old value is removed first; the
                // user can switch between open and disable any number of times.
                if (dictionary1.ContainsKey("value")) { dictionary1.Remove("value"); }
                dictionary1.Add("value", 1);
            };
            // Attached to both the row and its button, so a tap anywhere on the row selects it.
            openRowLayout.MouseUpEventHandler += openEvent;
            openButton.MouseUpEventHandler += openEvent;

            EventHandler<MouseEventArgs> disableEvent = (sender, e) =>
            {
                openRowLayout.BackgroundColor = 0x00000000;
                disableRowLayout.BackgroundColor = 0xfffe5e00;
                IsselectedLogic = "false";

                if (dictionary1.ContainsKey("value")) { dictionary1.Remove("value"); }
                dictionary1.Add("value", 0);
            };
            disableRowLayout.MouseUpEventHandler += disableEvent;
            disableButton.MouseUpEventHandler += disableEvent;

            // Editor mode scans every object of every output for one that points at this logic and
            // shows its stored value as the highlighted row.
            if (IsDeviceEditor)
            {
                foreach (var output in Logic.CurrentLogic.output)
                {
                    foreach (var target in output.objects)
                    {
                        if(target.ContainsKey("sid"))
                        {
                            if(target["sid"]?.ToString() != null)
                            {
                                var sid = target["sid"]?.ToString();
                                var val = target["value"]?.ToString();
                                // The sid is parsed as hexadecimal, and its top four bits give the
                                // type. For the 16-digit sid 3000000000000001, shifting by 60
                                // leaves 3. A string that is not hexadecimal makes
                                // Convert.ToUInt64 throw.
                                UInt64 serialID = Convert.ToUInt64(sid, 16);
                                byte type = (byte)((serialID >> 60) & 15);
                                if (type == 3 && logic.sid == sid)
                                {
                                    // A stored "1" highlights open, and any other value highlights
                                    // disable. The break leaves only the inner loop, so later
                                    // outputs are still scanned and a later match can change the
                                    // highlight.
                                    if (val == "1")
                                    {
                                        openRowLayout.BackgroundColor = 0xfffe5e00;
                                        disableRowLayout.BackgroundColor = 0x00000000;
                                        break;
                                    }
                                    else
                                    {
                                        openRowLayout.BackgroundColor = 0x00000000;
                                        disableRowLayout.BackgroundColor = 0xfffe5e00;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
              

            Button completeButton = new Button
            {
                Y = editorLayout.Bottom,
                Height = Application.GetRealHeight(80),
                TextID = R.MyInternationalizationString.complete,
                TextSize = 16f,
            };
            AddChidren(completeButton);

            completeButton.MouseUpEventHandler += (sender, e) =>
            {
                // A tapped row adds the output. With no tap, a new action gets a prompt and the
                // page stays open, while an edit closes without calling AddOutput.
                if (IsselectedLogic != null)
                {
                    Logic.CurrentLogic.AddOutput(outputifon);
                }
                else
                {
                    if (!IsDeviceEditor)
                    {
                        Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.selectlogiccondition),  Language.StringByID(R.MyInternationalizationString.OK));
                        alert.Show();
                        return;
                    }
                    else
                    {
                        IsDeviceEditor = false;
                    }
                }
                RemoveFromParent();
                var view = new LogicCommunalPage();
                SimpleControl.MainPage.MainFrameLayout.AddChidren(view);
                view.Show(gateWay, () => { });
            };
        }
    }
}
