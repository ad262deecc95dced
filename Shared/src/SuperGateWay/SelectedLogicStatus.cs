/*
 * Builds the page where the user picks whether a saved logic being on or off serves as a
 * condition, and records the choice as an input of the logic being edited. Show lays out a title
 * bar, a subtitle, a scrolling list with open and disable rows, and a complete button. The rows
 * set the value of one Input that already holds compare "=" and the target logic's sid. When
 * IsDeviceEditor is set before Show, the stored inputs pre-highlight a row. Complete enforces the
 * eight-condition limit for new entries, adds the input if a row was tapped, and opens the shared
 * logic page.
 */
using Shared;
using Shared.SimpleControl;
using System;
using SimpleControl = Shared.SimpleControl;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    class SelectedLogicStatus : FrameLayout
    {
        /// <summary>
        /// Read both by Show and by complete, so it has to be set before Show. Back and complete
        /// both clear it.
        /// </summary>
        public bool IsDeviceEditor = false;
        public SelectedLogicStatus()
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
            // Back fires on mouse down and closes the page without adding an input.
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
            // 130 covers the 30-unit spacer and the 100-unit title bar, 100 is the subtitle bar
            // and 80 the complete button. The list takes whatever design height is left.
            editorLayout.Height = Application.GetRealHeight(Application.DesignHeight - 130 - 100 - 80);
            editorLayout.BackgroundColor = 0xff2f2f2f;
            AddChidren(editorLayout);

            // A single Input is built once with an equality comparison. The handlers only
            // overwrite its value, and complete passes this same object to AddInput.
            Input inputifon = new Input();
            inputifon.compare = "=";
            inputifon.sid = logic.sid;

            RowLayout openRowLayout = new RowLayout() { Height = Application.GetRealHeight(100) }; editorLayout.AddChidren(openRowLayout);
            Button openButton = new Button() { Width = Application.GetRealWidth(200), TextID = R.MyInternationalizationString.open1, TextAlignment = TextAlignment.BottomLeft, X = Application.GetRealWidth(40) };
            openRowLayout.AddChidren(openButton);

            // Null means no row was tapped during this visit. Only a tap sets it, so
            // pre-highlighting in editor mode leaves it null.
            string IsselectedLogic = null;

            RowLayout disableRowLayout = new RowLayout() { Height = Application.GetRealHeight(100) }; editorLayout.AddChidren(disableRowLayout);
            Button disableButton = new Button() { Width = Application.GetRealWidth(200), TextID = R.MyInternationalizationString.disable, TextAlignment = TextAlignment.BottomLeft, X = Application.GetRealWidth(40) };
            disableRowLayout.AddChidren(disableButton);

            // Open stores 1 and disable stores 0, and a later tap simply overwrites the value.
            // Each handler is attached to both the row and its button.
            EventHandler<MouseEventArgs> openEvent = (sender, e) =>
            {
                openRowLayout.BackgroundColor = 0xfffe5e00;
                disableRowLayout.BackgroundColor = 0x00000000;
                IsselectedLogic = "true";

             
                inputifon.value = 1;

            };
            openRowLayout.MouseUpEventHandler += openEvent;
            openButton.MouseUpEventHandler += openEvent;

            EventHandler<MouseEventArgs> disableEvent = (sender, e) =>
            {
                openRowLayout.BackgroundColor = 0x00000000;
                disableRowLayout.BackgroundColor = 0xfffe5e00;
                IsselectedLogic = "false";

                inputifon.value = 0;
            };
            disableRowLayout.MouseUpEventHandler += disableEvent;
            disableButton.MouseUpEventHandler += disableEvent;

            // Editor mode looks for the stored input whose sid matches this logic and highlights
            // the row for its value.
            if (IsDeviceEditor)
            {
                foreach (var input in Logic.CurrentLogic.input)
                {
                    if (input.sid != null)
                    {
                        var sid = input.sid;
                        // The top four bits of the hex sid are the type, so a 16-digit sid
                        // starting with 3, such as 3000000000000002, gives type 3. A non-hex sid
                        // makes Convert.ToUInt64 throw.
                        UInt64 serialID = Convert.ToUInt64(sid, 16);
                        byte type = (byte)((serialID >> 60) & 15);
                        if (type == 3&& logic.sid ==sid)
                        {
                            // The value is compared as text: "1" highlights open and anything else
                            // highlights disable. The break ends the scan at the first match.
                            if (input.value.ToString() == "1")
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
                // A new condition is refused once the list holds eight entries. An edit replaces
                // the entry with the same sid, so it is allowed.
                if(!IsDeviceEditor && Logic.CurrentLogic.input.Count == 8)
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), 
                        Language.StringByID(R.MyInternationalizationString.Morethan8), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }
                // A tapped row adds the input. With no tap, a new condition gets a prompt and the
                // page stays open, while an edit just clears the flag and moves on without adding
                // anything.
                if (IsselectedLogic != null)
                {
                    Logic.CurrentLogic.AddInput(inputifon);
                }
                else
                {
                    if (!IsDeviceEditor)
                    {
                        Alert alert = new Alert(Language.StringByID(R.MyInternationalizationString.Prompt), Language.StringByID(R.MyInternationalizationString.selectlogiccondition), Language.StringByID(R.MyInternationalizationString.OK));
                        alert.Show();
                        return;
                    }
                    else
                    {
                        IsDeviceEditor = false;
                    }
                }
                // The shared logic page is added to the main frame and shown with an empty
                // callback.
                var view = new LogicCommunalPage();
                SimpleControl.MainPage.MainFrameLayout.AddChidren(view);
                view.Show(gateWay, () => { });
            };
        }
    }
}
