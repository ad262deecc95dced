/*
 * Shows a modal editor for the integer settings kept in a SuperGateWayCommon object and, on SAVE,
 * writes the edited numbers back into that object and calls Control.ModifyScene for the given
 * scene. Show first draws a frame shared by every device kind: a title bar, a Cancel button and a
 * SAVE button. It then branches on common.Type to add the controls for that kind of device. Each
 * branch copies stored values into local variables through GetIntValueByKey, wires handlers that
 * change only those locals and the on-screen selection, and attaches one SAVE handler that copies
 * the locals into common with Add. Many handlers first ask Isdevicd, which looks for a matching
 * byte inside the sid strings of common.functions and refuses the change when none matches. Three
 * private helpers map mode and speed numbers to icon paths.
 */
using Shared;
using Shared.SimpleControl;
using System;
using System.Collections.Generic;
using R = Shared.SimpleControl.R;

namespace SuperGateWay
{
    /// <summary>
    /// The class has no fields. Everything a dialog needs lives in local variables of Show that the
    /// event delegates capture, so each call to Show gets its own controls and its own working
    /// copies of the values, and two open dialogs never share state.
    /// </summary>
    class DeviceIfonChangedataPage
    {
        /// <summary>
        /// Builds and shows the dialog. No value in common changes until SAVE is pressed; Cancel
        /// closes without writing anything because the edited locals are simply dropped. For
        /// DeviceType.A31MusicModel and for any type the switch does not list, only the empty frame
        /// appears and SAVE has no handler, so Cancel is the only button that closes it. The method
        /// has no await, so it runs straight through and returns to its caller once every handler
        /// is attached.
        /// </summary>
        public async void Show(Scene scene,SuperGateWayCommon common,string name)
        {
          
            

            // Default size 480 by 560 in design units, scaled through GetRealWidth and
            // GetRealHeight. The HVAC, Sensor and MusicModel branches change the height afterwards
            // and must move btnsave to match, because btnsave.Y is fixed here at 480, which is 560
            // minus the 80-unit bar height.
            Dialog dialog = new Dialog()
            {
                Width = Shared.Application.GetRealWidth(480),
                Height = Shared.Application.GetRealHeight(560),
                BackgroundColor = 0xFF505050,
            };
            // Title strip 80 units tall across the top. Several branches place their first row at
            // btnTitle.Bottom, so changing this height moves those rows with it.
            FrameLayout btnTitle = new FrameLayout()
            {
                Height = Shared.Application.GetRealHeight(80),
                BackgroundColor = 0xFF1F1F1F,
            };
            dialog.AddChidren(btnTitle);

            // The caller-supplied name is shown as plain text; only the music branch later centres
            // it with Gravity.Center.
            Button title = new Button()
            {
                Text = name
            };
            btnTitle.AddChidren(title);

            // Bottom bar holding Cancel, a divider and SAVE. Its Y of 480 equals the default
            // dialog height 560 minus its own height 80, so it sits flush with the bottom edge.
            // HVAC moves it to 660 for a 740 dialog, Sensor to 400 for a 480 dialog, and
            // MusicModel to 620 for a 700 dialog, each keeping the same height-minus-80 rule.
            FrameLayout btnsave = new FrameLayout()
            {
                Y = Application.GetRealHeight(480),
                Height = Shared.Application.GetRealHeight(80),
                BackgroundColor = 0xFF1F1F1F,
            };
            dialog.AddChidren(btnsave);

            // Cancel takes 239 units, the divider 1 and SAVE 239, so the three fill the 480-unit
            // default width with one unit to spare. The music branch widens Cancel to 309 and SAVE
            // to 310 for its 620-wide dialog.
            Button btncancel = new Button()
            {
                Width = Application.GetRealWidth(239),
                TextID = R.MyInternationalizationString.Cancel,
            };
            btnsave.AddChidren(btncancel);
            // Cancel only closes the dialog. Because each branch keeps its edits in locals and
            // writes them to common only inside the SAVE handler, closing here discards every
            // change made in the dialog.
            btncancel.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
            {
                dialog.Close();
            };

            // One-unit divider whose X is copied from btncancel.Right at construction time. The
            // value is not recalculated later, which is why the music branch sets Linebtn.X again
            // after widening Cancel.
            Button Linebtn = new Button()
            {
                BackgroundColor = 0xF0313131,
                Width = 1,
                X = btncancel.Right
            };
            btnsave.AddChidren(Linebtn);

            // SAVE gets no handler here. Each device branch below adds exactly one MouseUp handler
            // to it, so the behaviour of SAVE depends entirely on which case of the switch ran.
            Button btnYes = new Button()
            {
                Width = Application.GetRealWidth(239),
                X = Linebtn.Right,
                TextID = R.MyInternationalizationString.SAVE,
            };
            btnsave.AddChidren(btnYes);

            // The frame is shown before the switch runs, so every device-specific control below is
            // added to a dialog that is already on screen.
            dialog.Show();
         
            // Exactly one case runs per call. Several variable names such as btnOn, btnOff and the
            // mode and wind buttons are declared in one case and reused in later ones, which
            // compiles because all sections of a C# switch share one declaration scope; moving or
            // renaming the first declaration breaks the later cases.
            switch (common.Type)
            {
                case DeviceType.LightDimming:
                
                    // Brightness falls back to 0 when the key is absent. The local is captured by
                    // the slider handler and the SAVE handler, so both see the same changing
                    // value.
                    int lightDimmingBrightness = common.GetIntValueByKey("Brightness", 0);

                    // Row at Y 135 holding the icon and the live brightness label; the slider
                    // itself sits lower, at Y 250.
                    FrameLayout LightSlider = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(480),
                        Height = Shared.Application.GetRealHeight(80),
                        Y = Application.GetRealHeight(135)
                    };
                   
                    dialog.AddChidren(LightSlider);

                       
                    Button btnico = new Button()
                    {
               
                        Width = Shared.Application.GetRealHeight(50),
                        Height = Shared.Application.GetRealHeight(50),
                        UnSelectedImagePath = "Item/Light.png",
                        X = Shared.Application.GetRealWidth(20),
                        Gravity = Gravity.CenterVertical
                    };

                   

                    LightSlider.AddChidren(btnico);

                    // Label text is the localized brightness word followed by the number and a
                    // percent sign, for example a stored 40 shows the word then "40%". The slider
                    // handler rebuilds the same string on every change.
                    Button btnlightBrightness = new Button()
                    {
                        Width = Application.GetRealHeight(300),
                        Height = Shared.Application.GetRealHeight(50),
                        X = Shared.Application.GetRealWidth(75),
                        TextAlignment = TextAlignment.Left,
                        Gravity = Gravity.CenterVertical,
                        Text = Language.StringByID(R.MyInternationalizationString.brightness) + lightDimmingBrightness.ToString() + "%"
                    };
                    LightSlider.AddChidren(btnlightBrightness);


                    Button sliderMin = new Button()
                    {
                        Width = Shared.Application.GetRealWidth(50),
                        Height = Shared.Application.GetRealHeight(80),
                        X = Shared.Application.GetRealWidth(20),
                        Y = Shared.Application.GetRealHeight(250),
                        Text = "0%",
                        TextAlignment = TextAlignment.Left
                    };

                    dialog.AddChidren(sliderMin);

                    // The slider container is 320 units wide starting at X 75, between the "0%"
                    // label at X 20 and the "100%" label. sliderMax computes its X from
                    // slider.Right plus 10, so slider must be created before sliderMax.
                    FrameLayout slider = new FrameLayout()
                    {
                        Width = Shared.Application.GetRealWidth(320),
                        Height = Shared.Application.GetRealHeight(80),
                        X = Application.GetRealWidth(75),
                        Y = Application.GetRealHeight(250),
                    };

                    dialog.AddChidren(slider);

                    // No Max is set on this bar, so its range is whatever HorizontalSeekBar uses
                    // by default.
                    HorizontalSeekBar horizontalSeekBar = new HorizontalSeekBar()
                    {
                        Tag = new DateTime()
                    };

                   
                    slider.AddChidren(horizontalSeekBar);

                    // Progress is set from the stored brightness after the bar is added to its
                    // parent, so the bar opens at the saved position, for example 40.
                    horizontalSeekBar.Progress = lightDimmingBrightness;

                    Button sliderMax = new Button()
                    {
                        Width = Shared.Application.GetRealWidth(90),
                        Height = Shared.Application.GetRealHeight(80),
                        X = slider.Right + Shared.Application.GetRealWidth(10),
                        Y = Application.GetRealHeight(250),
                        Text = "100%",
                        TextAlignment = TextAlignment.Left
                    };

                    dialog.AddChidren(sliderMax);

                    // Runs on each change of the bar; it updates both the working value and the
                    // label, so the label always shows what SAVE will write.
                    horizontalSeekBar.ProgressChanged += delegate (Shared.View sender, int e)
                    {

                      

                        // The cast to byte keeps any progress from 0 to 255 unchanged; only a
                        // larger progress would wrap, for example 300 becoming 44.
                        lightDimmingBrightness = (byte)horizontalSeekBar.Progress;
                        btnlightBrightness.Text = Language.StringByID(R.MyInternationalizationString.brightness) + horizontalSeekBar.Progress.ToString() + "%";
                    };
                    // SAVE writes Brightness even when the slider was never touched, so an
                    // untouched dialog stores the same number it read.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {

                        common.Add("Brightness", lightDimmingBrightness);
                        dialog.Close();

                        // ModifyScene is handed an empty delegate; whatever it does with the scene
                        // happens inside that call, after common already holds the new values.
                        Control.ModifyScene(scene, delegate
                        {
                            
                        });


                    };

                    break;

                case DeviceType.LightSwitch:

                    // Power falls back to 0. The two buttons below form a two-choice group whose
                    // state is held in lightSwitch.
                    int lightSwitch = common.GetIntValueByKey("Power", 0);

                    // ON at X 30 and OFF at ON.Right plus 20, both 200 wide;
                    // SelectedBackgroundColor marks the current choice.
                    Button btnOn = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };

                    dialog.AddChidren(btnOn);

                    Button btnOff = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = btnOn.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(135),

                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };

                    dialog.AddChidren(btnOff);

                    // Any nonzero stored value shows ON. The number itself is not normalized here,
                    // so a stored 3 shows ON and, if neither button is pressed, SAVE writes 3
                    // back; pressing a button replaces it with 1 or 0.
                    if (lightSwitch == 0)
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                    }
                    else
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                    }

                    // These two handlers are not gated by Isdevicd, so they always change the
                    // choice, unlike the HVAC, FreshAir and FoolHeat power buttons.
                    btnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                        lightSwitch = 1;
                    };

                    btnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                        lightSwitch = 0;
                    };

                    // This SAVE handler closes the dialog before calling Add; both still run
                    // inside the same handler, so common is updated before ModifyScene is called.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        dialog.Close();
                        common.Add("Power", lightSwitch);

                        Control.ModifyScene(scene, delegate
                        {
                          
                        });


                    };
                    break;

                case DeviceType.CurtainModel:

                    // Power for this curtain kind uses three values, set by the handlers below: 0
                    // for the close button, 1 for open and 2 for stop. It falls back to 0 when
                    // absent.
                    int curtainSwitch = common.GetIntValueByKey("Power", 0);


                    // Three image buttons, each 124 wide, at X 20, 178 and 321, with text labels
                    // placed 5 units below btnOpenCurtain.Bottom; the stop and close labels copy
                    // the open label's Y so all three line up.
                    Button btnOpenCurtain = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        UnSelectedImagePath = "Curtain/CurtainOpen.png",
                        SelectedImagePath = "Curtain/CurtainOpenSelected.png",
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(155)
                    };
                    dialog.AddChidren(btnOpenCurtain);

                    Button btnOpenCurtainText = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(30),
                        X = btnOpenCurtain.X,
                        Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                        TextID = R.MyInternationalizationString.Open,
                        TextAlignment = TextAlignment.Center,
                        TextColor = 0xffffffff
                    };

                    dialog.AddChidren(btnOpenCurtainText);

                    Button btnStopCurtain = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        X = Application.GetRealWidth(178),
                        Y = btnOpenCurtain.Y,
                        UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                        SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
                    };

                    dialog.AddChidren(btnStopCurtain);

                    Button btnStopCurtainText = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(30),
                        X = btnStopCurtain.X,
                        Y = btnOpenCurtainText.Y,
                        TextID = R.MyInternationalizationString.Stop,
                        TextAlignment = TextAlignment.Center,
                        TextColor = 0xffffffff
                    };

                    dialog.AddChidren(btnStopCurtainText);


                    Button btnCloseCurtain = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(125),
                        X = Application.GetRealWidth(321),
                        Y = btnOpenCurtain.Y,
                        UnSelectedImagePath = "Curtain/CurtainClose.png",
                        SelectedImagePath = "Curtain/CurtainCloseSelected.png"
                    };
                    dialog.AddChidren(btnCloseCurtain);


                    Button btnCloseCurtainText = new Button()
                    {
                        Width = Application.GetRealWidth(124),
                        Height = Application.GetRealHeight(30),
                        X = btnCloseCurtain.X,
                        Y = btnOpenCurtainText.Y,
                        TextID = R.MyInternationalizationString.Close,
                        TextColor = 0xffffffff,
                        TextAlignment=TextAlignment.Center
                    };

                    dialog.AddChidren(btnCloseCurtainText);


                    // Each of the three handlers selects its own button and clears the other two,
                    // so at most one is highlighted, and sets curtainSwitch to that button's
                    // value. None of them is gated by Isdevicd.
                    btnCloseCurtain.MouseUpEventHandler += delegate (object sender3, MouseEventArgs e3)
                    {
                        btnCloseCurtain.IsSelected = true;
                        btnOpenCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = false;

                        curtainSwitch = 0;
                    };
                    btnOpenCurtain.MouseUpEventHandler += delegate (object sender3, MouseEventArgs e3)
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = true;
                        btnStopCurtain.IsSelected = false;

                        curtainSwitch = 1;
                    };
                    btnStopCurtain.MouseUpEventHandler += delegate (object sender3, MouseEventArgs e3)
                    {
                        btnCloseCurtain.IsSelected = false;
                        btnOpenCurtain.IsSelected = false;
                        btnStopCurtain.IsSelected = true;

                        curtainSwitch = 2;
                    };

                    // Picks the initial highlight from the stored value. A value outside 0 to 2,
                    // for example 5, highlights nothing, and SAVE writes 5 back unless one of the
                    // buttons is pressed.
                    if (curtainSwitch == 2)
                    {
                        btnStopCurtain.IsSelected = true;
                    }
                    else
                    {
                        if (curtainSwitch == 1)
                        {
                            btnOpenCurtain.IsSelected = true;
                        }
                        else
                        {
                            if (curtainSwitch == 0)
                            {
                                btnCloseCurtain.IsSelected = true;
                            }
                        }
                    }

                    // Writes the chosen 0, 1 or 2, or the untouched stored value, to Power.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", curtainSwitch);
                        dialog.Close();
                        Control.ModifyScene(scene, delegate
                        {
                            
                        });


                    };


                    break;

                case DeviceType.CurtainRoller:

                    // Same slider layout and flow as the dimming case, but this kind also stores
                    // its position under the Brightness key, defaulting to 0.
                    int curtainRollerBrightness = common.GetIntValueByKey("Brightness", 0);

                    FrameLayout CurtainSlider = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(480),
                        Height = Shared.Application.GetRealHeight(80),
                        Y = Application.GetRealHeight(135)
                    };

                    dialog.AddChidren(CurtainSlider);


                    Button imgCurtain = new Button()
                    {

                        Width = Shared.Application.GetRealHeight(50),
                        Height = Shared.Application.GetRealHeight(50),
                        UnSelectedImagePath = "Curtain/Curtain.png",
                        X = Application.GetRealWidth(20),
                        Gravity = Gravity.CenterVertical
                    };

                   

                    CurtainSlider.AddChidren(imgCurtain);

                    // Label uses the localized state word plus a colon, for example a stored 60
                    // shows the word, a colon and "60%".
                    Button btncurtainBrightness = new Button()
                    {
                        Width = Application.GetRealHeight(300),
                        Height = Shared.Application.GetRealHeight(50),
                        X = Application.GetRealWidth(75),
                        TextAlignment = TextAlignment.Left,
                        Gravity = Gravity.CenterVertical,
                        Text = Language.StringByID(R.MyInternationalizationString.state) + ":" + curtainRollerBrightness.ToString() + "%"
                    };
                    CurtainSlider.AddChidren(btncurtainBrightness);

                    Button curtainMin = new Button()
                    {
                        Width = Application.GetRealWidth(50),
                        Height = Shared.Application.GetRealHeight(80),
                        X = Application.GetRealWidth(20),
                        Y = Shared.Application.GetRealHeight(250),
                        Text = "0%",
                        TextAlignment = TextAlignment.Left
                    };

                    dialog.AddChidren(curtainMin);



                    FrameLayout slidercurtain = new FrameLayout()
                    {
                        Width = Application.GetRealWidth(320),
                        Height = Shared.Application.GetRealHeight(80),
                        X = Application.GetRealWidth(75),
                        Y = Shared.Application.GetRealHeight(250),
                    };

                    dialog.AddChidren(slidercurtain);

                    HorizontalSeekBar horizontalSeekBar2 = new HorizontalSeekBar()
                    {
                        Tag = new DateTime()
                    };

                   
                    slidercurtain.AddChidren(horizontalSeekBar2);

                    // Opens the bar at the stored position before any handler is attached, so the
                    // initial value does not pass through ProgressChanged.
                    horizontalSeekBar2.Progress = curtainRollerBrightness;

                    Button curtainMax = new Button()
                    {
                        Width = Application.GetRealWidth(90),
                        Height = Application.GetRealHeight(80),
                        X = slidercurtain.Right + Shared.Application.GetRealWidth(10),
                        Y = Application.GetRealHeight(250),
                        Text = "100%",
                        TextAlignment = TextAlignment.Left
                    };

                    dialog.AddChidren(curtainMax);

                    horizontalSeekBar2.ProgressChanged += delegate (Shared.View sender, int e)
                    {

                        // Same byte cast as the dimming slider: values 0 to 255 pass through
                        // unchanged.
                        curtainRollerBrightness = (byte)horizontalSeekBar2.Progress;

                        btncurtainBrightness.Text = Language.StringByID(R.MyInternationalizationString.state) + ":" + horizontalSeekBar2.Progress.ToString() + "%";


                    };
                    // Writes the slider position to Brightness; an untouched slider writes back
                    // the number it started with.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {

                        common.Add("Brightness", curtainRollerBrightness);
                        dialog.Close();

                        Control.ModifyScene(scene, delegate
                        {
                           
                        });


                    };

                    break;

                case DeviceType.HVAC:

                    // HVAC needs more rows, so the dialog grows to 740 and moves to Y 210. The
                    // save bar moves to 660, which is 740 minus its 80-unit height, keeping it on
                    // the bottom edge.
                    dialog.Height = Application.GetRealHeight(740);
                    dialog.Y = Application.GetRealHeight(210);
                    btnsave.Y = Application.GetRealHeight(660);

                    // Temperature falls back to 25 and Power, Mode, Speed and Scavenging to 0.
                    // These five are the values the SAVE handler writes back.
                    int acTemperature = common.GetIntValueByKey("Temperature", 25);
                    int acPower = common.GetIntValueByKey("Power", 0);
                    int acMode = common.GetIntValueByKey("Mode", 0);
                    int acSpeed = common.GetIntValueByKey("Speed", 0);
                    int acScavenging = common.GetIntValueByKey("Scavenging", 0);
                    // Read only for display in the row below; no handler changes it and SAVE does
                    // not write it.
                    int ACambienTtemperature = common.GetIntValueByKey("ambienTtemperature", 25);

                    // Power strip placed directly under the title bar at btnTitle.Bottom, with ON
                    // 239 wide, a one-unit divider and OFF 240 wide.
                    FrameLayout btnswitch = new FrameLayout()
                    {
                        Y = btnTitle.Bottom,
                        BackgroundColor = 0xFF090909,
                        Height = Application.GetRealHeight(80)
                    };

                    dialog.AddChidren(btnswitch);

                    Button btnOn2 = new Button()
                    {
                        Width = Application.GetRealWidth(239),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitch.AddChidren(btnOn2);


                    Button btnSplit3 = new Button()
                    {
                        BackgroundColor = 0xF0313131,
                        Width = 1,
                        X = btnOn2.Right
                    };
                    btnswitch.AddChidren(btnSplit3);

                    Button btnOff2 = new Button()
                    {
                        Width = Application.GetRealWidth(240),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF,
                        X = btnSplit3.Right,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitch.AddChidren(btnOff2);

                    // Both power buttons ask Isdevicd with 0 first. When it returns false, the
                    // selection and acPower stay as they were and Isdevicd shows its tip instead.
                    btnOn2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn2.IsSelected = true;
                            btnOff2.IsSelected = false;
                            acPower = 1;
                        }

                    };
                    btnOff2.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn2.IsSelected = false;
                            btnOff2.IsSelected = true;
                            acPower = 0;
                        }
                    };

                    // Only exactly 1 shows ON; every other number shows OFF. acPower is not
                    // normalized, so a stored 2 shows OFF and SAVE writes 2 unless a power button
                    // is pressed.
                    if (acPower == 1)
                    {
                        btnOn2.IsSelected = true;
                        btnOff2.IsSelected = false;
                    }
                    else
                    {
                        btnOn2.IsSelected = false;
                        btnOff2.IsSelected = true;
                    }

                    // Row directly under the power strip: the ambient temperature text on the left
                    // and the scavenging toggle on the right.
                    RowLayout rowLayoutACistance = new RowLayout()
                    {
                        Y = btnswitch.Bottom,
                        Height = Application.GetRealHeight(100),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };

                    dialog.AddChidren(rowLayoutACistance);

                    // Text is the localized label, the stored ambient number and a degree sign,
                    // for example the label then "25°" when the key is absent.
                    Button btnambienttemperature = new Button()
                    {
                        Width = Application.GetRealWidth(400),
                        TextAlignment = TextAlignment.Left,
                        Text = Language.StringByID(R.MyInternationalizationString.ambienttemperature) + ACambienTtemperature.ToString() + "°",
                        Gravity = Gravity.CenterVertical,
                        X = Application.GetRealWidth(30),

                    };

                    rowLayoutACistance.AddChidren(btnambienttemperature);

                    // Toggle button placed at X 381; its selected image shows when acScavenging is
                    // nonzero.
                    Button Scavengingimageepower = new Button()
                    {
                        Width = Application.GetRealWidth(75),
                        Height = Application.GetRealHeight(78),
                        X = Application.GetRealWidth(381),
                        UnSelectedImagePath = "AC/Scavenging.png",
                        SelectedImagePath = "AC/Scavengingselected.png",
                        Gravity = Gravity.CenterVertical,
                    };

                    rowLayoutACistance.AddChidren(Scavengingimageepower);

                    // Gated by Isdevicd with 4. The flip decides from the button's IsSelected
                    // state rather than from acScavenging, and sets acScavenging to 0 or 1 to
                    // match the new state.
                    Scavengingimageepower.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 4))
                        {
                            if (Scavengingimageepower.IsSelected)
                            {
                                Scavengingimageepower.IsSelected = false;
                                acScavenging = 0;
                            }
                            else
                            {
                                Scavengingimageepower.IsSelected = true;
                                acScavenging = 1;
                            }
                        }
                    };
                    // Any nonzero stored value shows selected. A stored 2 therefore shows
                    // selected, the first press clears it and sets 0, and an untouched dialog
                    // writes 2 back.
                    if (acScavenging == 0)
                    {
                        Scavengingimageepower.IsSelected = false;
                    }
                    else
                    {
                        Scavengingimageepower.IsSelected = true;
                    }

                    // Set-point row: a minus button at X 20, the value text at X 140 and a plus
                    // button at X 366.
                    RowLayout rowLayoutSettingTemperature = new RowLayout()
                    {
                        Y = rowLayoutACistance.Bottom,
                        Height = Application.GetRealHeight(120),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };
                    dialog.AddChidren(rowLayoutSettingTemperature);

                    // Enable is false, so this button only displays the number; the plus and minus
                    // handlers rewrite its text.
                    Button btnSettingTemperature = new Button()
                    {
                        X = Application.GetRealWidth(140),
                        Gravity = Gravity.CenterVertical,
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(50),
                        Text = acTemperature.ToString() + "°",
                        TextAlignment = TextAlignment.Center,
                        TextSize = 18,
                        Enable = false
                    };
                    rowLayoutSettingTemperature.AddChidren(btnSettingTemperature);

                    Button btnReduceTemperature = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Gravity = Gravity.CenterVertical,
                    };
                    rowLayoutSettingTemperature.AddChidren(btnReduceTemperature);


                    Button btnAddTemperature = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    rowLayoutSettingTemperature.AddChidren(btnAddTemperature);


                    // MouseDown only lights the button; the value changes on MouseUp, which also
                    // clears the highlight before the gate, so the button un-lights even when
                    // Isdevicd refuses.
                    btnReduceTemperature.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceTemperature.IsSelected = true;
                    };
                    btnReduceTemperature.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceTemperature.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                        {
                            // Steps down only while above 16. From 17 a press gives 16 and further
                            // presses keep 16. A stored 35 still steps down to 34 because the
                            // check is only the lower bound. The text is refreshed whether or not
                            // the value moved.
                            if (acTemperature > 16)
                            {
                                acTemperature--;
                            }
                            btnSettingTemperature.Text = acTemperature.ToString() + "°";
                        }
                       
                    };
                    btnAddTemperature.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddTemperature.IsSelected = true;
                    };

                    btnAddTemperature.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {

                        // Clearing the minus button's highlight here as well keeps both buttons
                        // unlit if a press on one ends over the other.
                        btnAddTemperature.IsSelected = false;
                        btnReduceTemperature.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                        {
                            // Steps up only while below 30. From the default 25, five presses give
                            // 30 and a sixth keeps 30. A stored 12 moves up to 13.
                            if (acTemperature < 30)
                            {
                                acTemperature++;
                            }
                            btnSettingTemperature.Text = acTemperature.ToString() + "°";
                        }
                       
                    };

                    // Mode row: minus and plus buttons around a centred icon that
                    // ACupdateModeImage redraws, with a small "MODE" caption above.
                    RowLayout rowLayoutSetModel = new RowLayout()
                    {
                        Y = rowLayoutSettingTemperature.Bottom,
                        Height = Application.GetRealHeight(140),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };
                    dialog.AddChidren(rowLayoutSetModel);

                    // Fixed English caption, not localized; Enable false makes it display-only.
                    Button btnSetModel = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        Text = "MODE",
                        X = Application.GetRealWidth(140),
                        TextSize = 10,
                        Enable = false,
                        TextColor = 0x80FFFFFF,
                        TextAlignment = TextAlignment.Bottom,
                    };

                    rowLayoutSetModel.AddChidren(btnSetModel);

                    Button btnACModeLeft = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(28)

                    };
                    rowLayoutSetModel.AddChidren(btnACModeLeft);

                    // Disabled icon button; only ACupdateModeImage sets its image, so it shows
                    // nothing until that helper runs below.
                    Button btnModeIcon = new Button()
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        Enable = false
                    };

                    rowLayoutSetModel.AddChidren(btnModeIcon);

                    Button btnACModeRight = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(28),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    rowLayoutSetModel.AddChidren(btnACModeRight);

                    btnACModeRight.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeRight.IsSelected = true;
                    };

                    // Gated by Isdevicd with 1. Steps forward through five modes and wraps: 0 to
                    // 1, 1 to 2, 2 to 3, 3 to 4, 4 back to 0. Any other number, for example 9,
                    // becomes 0. The icon is redrawn after each accepted step.
                    btnACModeRight.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeRight.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            switch (acMode)
                            {
                                case 0:
                                    acMode = 1;
                                    break;
                                case 1:
                                    acMode = 2;
                                    break;
                                case 2:
                                    acMode = 3;
                                    break;
                                case 3:
                                    acMode = 4;
                                    break;
                                case 4:
                                    acMode = 0;
                                    break;
                                default:
                                    acMode = 0;
                                    break;
                            }
                            ACupdateModeImage(acMode, btnModeIcon);
                        }
                        
                    };

                    btnACModeLeft.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeLeft.IsSelected = true;
                    };

                    // Steps backward through the same five modes: 0 to 4, 1 to 0, 2 to 1, 3 to 2,
                    // 4 to 3; any other number becomes 0.
                    btnACModeLeft.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeLeft.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            switch (acMode)
                            {
                                case 0:
                                    acMode = 4;
                                    break;
                                case 1:
                                    acMode = 0;
                                    break;
                                case 2:
                                    acMode = 1;
                                    break;
                                case 3:
                                    acMode = 2;
                                    break;
                                case 4:
                                    acMode = 3;
                                    break;
                                default:
                                    acMode = 0;
                                    break;
                            }
                            ACupdateModeImage(acMode, btnModeIcon);
                        }
                       
                    };
                    // Draws the icon for the stored mode once at start. ACupdateModeImage gives
                    // unknown numbers the same image as 0, so a stored 9 shows that image while
                    // acMode stays 9 until a mode button is pressed.
                    ACupdateModeImage(acMode, btnModeIcon);


                    // Speed row with the same layout as the mode row and a fixed English "SPEED"
                    // caption.
                    RowLayout rowLayoutSetspeed = new RowLayout()
                    {
                        Y = rowLayoutSetModel.Bottom,
                        Height = Application.GetRealHeight(140),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };
                    dialog.AddChidren(rowLayoutSetspeed);

                    Button btnReduceSpeed = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        Text = "SPEED",
                        X = Application.GetRealWidth(140),
                        TextSize = 10,
                        Enable = false,
                        TextColor = 0x80FFFFFF,
                        TextAlignment = TextAlignment.Bottom,
                    };
                    rowLayoutSetspeed.AddChidren(btnReduceSpeed);

                    Button btnACWindLeft = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(28)

                    };
                    rowLayoutSetspeed.AddChidren(btnACWindLeft);

                    Button btnWindIcon = new Button()
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        Enable = false
                    };

                    rowLayoutSetspeed.AddChidren(btnWindIcon);

                    Button btnACWindRight = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(28),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    rowLayoutSetspeed.AddChidren(btnACWindRight);

                    btnACWindLeft.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindLeft.IsSelected = true;
                    };

                    // Gated by Isdevicd with 2. This button steps speed forward and wraps: 0 to 1,
                    // 1 to 2, 2 to 3, 3 back to 0; any other number becomes 0.
                    btnACWindLeft.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindLeft.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                        {
                            switch (acSpeed)
                            {
                                case 0:
                                    acSpeed = 1;
                                    break;
                                case 1:
                                    acSpeed = 2;
                                    break;
                                case 2:
                                    acSpeed = 3;
                                    break;
                                case 3:
                                    acSpeed = 0;
                                    break;
                                default:
                                    acSpeed = 0;
                                    break;
                            }
                            updateWindSpeed(acSpeed, btnWindIcon);
                        }
                       
                    };
                    btnACWindRight.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindRight.IsSelected = true;
                    };

                    // This button steps the other way: 3 to 2, 2 to 1, 1 to 0, 0 back to 3; any
                    // other number becomes 0.
                    btnACWindRight.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindRight.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                        {
                            switch (acSpeed)
                            {
                                case 3:
                                    acSpeed = 2;
                                    break;
                                case 2:
                                    acSpeed = 1;
                                    break;
                                case 1:
                                    acSpeed = 0;
                                    break;
                                case 0:
                                    acSpeed = 3;
                                    break;
                                default:
                                    acSpeed = 0;
                                    break;
                            }
                            updateWindSpeed(acSpeed, btnWindIcon);
                        }
                       
                    };
                    // Initial speed icon; unknown numbers get the image of speed 0 without
                    // changing acSpeed.
                    updateWindSpeed(acSpeed, btnWindIcon);

                    // Writes the five edited values. Any value never touched is written back as
                    // read, including out-of-range numbers. The ambient temperature is not
                    // written.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Temperature", acTemperature);
                        common.Add("Power", acPower);
                        common.Add("Mode", acMode);
                        common.Add("Speed", acSpeed);
                        common.Add("Scavenging", acScavenging);
                        dialog.Close();
                        Control.ModifyScene(scene, delegate
                        {
                            
                        });


                    };
                    break;

                case DeviceType.FoolHeat:

                    // FoolHeat keeps Temperature, defaulting to 25, and Power, defaulting to 0.
                    int foolHeatTemperature = common.GetIntValueByKey("Temperature", 25);
                    int foolHeatPower = common.GetIntValueByKey("Power", 0);

                    // Power strip directly under the title bar, with the same widths as the HVAC
                    // strip.
                    FrameLayout btnswitchFoolHeat = new FrameLayout()
                    {
                        Y = btnTitle.Bottom,
                        BackgroundColor = 0xFF090909,
                        Height = Application.GetRealHeight(80)
                    };

                    dialog.AddChidren(btnswitchFoolHeat);

                    // Assigns a new Button to the btnOn variable declared in the LightSwitch
                    // section, which is legal because the switch sections share one scope; the
                    // earlier case never runs in the same call, so no old handler is attached to
                    // this button.
                    btnOn = new Button()
                    {
                        Width = Application.GetRealWidth(239),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitchFoolHeat.AddChidren(btnOn);


                    Button btnSplit4 = new Button()
                    {
                        BackgroundColor = 0xF0313131,
                        Width = 1,
                        X = btnOn.Right
                    };
                    btnswitchFoolHeat.AddChidren(btnSplit4);

                    btnOff = new Button()
                    {
                        Width = Application.GetRealWidth(240),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF,
                        X = btnSplit4.Right,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitchFoolHeat.AddChidren(btnOff);

                    // Gated by Isdevicd with 0; a refusal leaves foolHeatPower and the highlight
                    // unchanged.
                    btnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn.IsSelected = true;
                            btnOff.IsSelected = false;
                            foolHeatPower = 1;
                        }
                       
                    };
                    btnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn.IsSelected = false;
                            btnOff.IsSelected = true;
                            foolHeatPower = 0;
                        }
                    };

                    // Only exactly 1 shows ON; every other stored number shows OFF and is saved
                    // unchanged unless a power button is pressed.
                    if (foolHeatPower == 1)
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                    }
                    else
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                    }

                    // Temperature frame placed 80 units below the power strip, leaving a blank
                    // band between them; height 160.
                    FrameLayout btnSetTemperature = new FrameLayout()
                    {
                        Y = btnswitchFoolHeat.Bottom + Application.GetRealHeight(80),
                        Height = Application.GetRealHeight(160),
                    };
                    dialog.AddChidren(btnSetTemperature);

                    // Display-only temperature text that the plus and minus handlers rewrite.
                    Button btnSetTemperatureText = new Button()
                    {
                        X = Application.GetRealWidth(140),
                        Gravity = Gravity.CenterVertical,
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(80),
                        Text = foolHeatTemperature.ToString() + "°",
                        TextSize = 18,
                        Enable = false,
                    };
                    btnSetTemperature.AddChidren(btnSetTemperatureText);

                    Button btnReduceFoolHeat = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(28)

                    };
                    btnSetTemperature.AddChidren(btnReduceFoolHeat);


                    Button btnAddFoolHeat = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(28),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    btnSetTemperature.AddChidren(btnAddFoolHeat);

                    btnReduceFoolHeat.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceFoolHeat.IsSelected = true;
                    };
                    // Gated by Isdevicd with 1. This stepper has no lower or upper limit: from 25,
                    // ten presses give 15 and thirty give -5.
                    btnReduceFoolHeat.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceFoolHeat.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            foolHeatTemperature--;
                            btnSetTemperatureText.Text = foolHeatTemperature.ToString() + "°";
                        }
                       
                    };
                    btnAddFoolHeat.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddFoolHeat.IsSelected = true;
                    };

                    // Plus works like minus in the other direction, also without a limit, and
                    // clears both highlights on release.
                    btnAddFoolHeat.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddFoolHeat.IsSelected = false;
                        btnReduceFoolHeat.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            foolHeatTemperature++;
                            btnSetTemperatureText.Text = foolHeatTemperature.ToString() + "°";
                        }
                       
                    };


                    // Writes Temperature and Power, with untouched values written back as read.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Temperature", foolHeatTemperature);
                        common.Add("Power", foolHeatPower);
                        dialog.Close();
                        Control.ModifyScene(scene, delegate
                        {
                            
                        });

                    };

                    break;

                case DeviceType.FreshAir:

                    // FreshAir keeps Power, Mode and Speed, each defaulting to 0.
                    int freshAirReadPower = common.GetIntValueByKey("Power", 0);
                    int freshAirReadMode = common.GetIntValueByKey("Mode", 0);
                    int freshAirReadSpeed = common.GetIntValueByKey("Speed", 0);

                    FrameLayout btnswitchFreshAir = new FrameLayout()
                    {
                        Y = btnTitle.Bottom,
                        BackgroundColor = 0xFF090909,
                        Height = Application.GetRealHeight(80)
                    };

                    dialog.AddChidren(btnswitchFreshAir);

                    // Reuses btnOn and btnOff from the LightSwitch section; as in FoolHeat, only
                    // this case runs in this call, so each button carries only the handlers
                    // attached here.
                    btnOn = new Button()
                    {
                        Width = Application.GetRealWidth(239),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitchFreshAir.AddChidren(btnOn);


                    Button btnSplit2 = new Button()
                    {
                        BackgroundColor = 0xF0313131,
                        Width = 1,
                        X = btnOn.Right
                    };
                    btnswitchFreshAir.AddChidren(btnSplit2);

                    btnOff = new Button()
                    {
                        Width = Application.GetRealWidth(240),
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF,
                        X = btnSplit2.Right,
                        BackgroundColor = 0xFF0F0F0F
                    };

                    btnswitchFreshAir.AddChidren(btnOff);

                    // Gated by Isdevicd with 0, the same rule as the other power strips.
                    btnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn.IsSelected = true;
                            btnOff.IsSelected = false;
                            freshAirReadPower = 1;
                        }
                       
                    };
                    btnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            btnOn.IsSelected = false;
                            btnOff.IsSelected = true;
                            freshAirReadPower = 0;
                        }
                    };

                    // Only exactly 1 shows ON; other numbers show OFF and are saved unchanged
                    // unless pressed.
                    if (freshAirReadPower == 1)
                    {
                        btnOn.IsSelected = true;
                        btnOff.IsSelected = false;
                    }
                    else
                    {
                        btnOn.IsSelected = false;
                        btnOff.IsSelected = true;
                    }

                    // Mode row 160 tall spanning the dialog width, directly under the power strip.
                    RowLayout rowLayoutModel = new RowLayout()
                    {
                        Height = Application.GetRealHeight(160),
                        Width = Shared.LayoutParams.MatchParent,
                        Y = btnswitchFreshAir.Bottom,
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };

                    dialog.AddChidren(rowLayoutModel);

                    // Same fixed "MODE" caption as HVAC but set 15 units from the row top.
                    Button btnSetModelFreshAir = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        Text = "MODE",
                        X = Application.GetRealWidth(140),
                        Y = Application.GetRealHeight(15),
                        TextSize = 10,
                        Enable = false,
                        TextColor = 0x80FFFFFF

                    };

                    rowLayoutModel.AddChidren(btnSetModelFreshAir);

                    // Reuses the mode button variables declared in the HVAC section with fresh
                    // Button objects.
                    btnACModeLeft = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(28)

                    };
                    rowLayoutModel.AddChidren(btnACModeLeft);

                    btnModeIcon = new Button()
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        Enable = false
                    };

                    rowLayoutModel.AddChidren(btnModeIcon);

                    btnACModeRight = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(28),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    rowLayoutModel.AddChidren(btnACModeRight);

                    btnACModeRight.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeRight.IsSelected = true;
                    };

                    // Gated by Isdevicd with 1. FreshAir has four modes: 0 to 1, 1 to 2, 2 to 3, 3
                    // back to 0; any other number becomes 0. The icon comes from
                    // FreshAirReadupdateModeImage, not the HVAC helper.
                    btnACModeRight.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeRight.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            switch (freshAirReadMode)
                            {
                                case 0:
                                    freshAirReadMode = 1;
                                    break;
                                case 1:
                                    freshAirReadMode = 2;
                                    break;
                                case 2:
                                    freshAirReadMode = 3;
                                    break;
                                case 3:
                                    freshAirReadMode = 0;
                                    break;
                                default:
                                    freshAirReadMode = 0;
                                    break;
                            }
                            FreshAirReadupdateModeImage(freshAirReadMode, btnModeIcon);
                        }
                       
                    };

                    btnACModeLeft.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeLeft.IsSelected = true;
                    };

                    // Steps backward: 0 to 3, 1 to 0, 2 to 1, 3 to 2; any other number becomes 0.
                    btnACModeLeft.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACModeLeft.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            switch (freshAirReadMode)
                            {
                                case 0:
                                    freshAirReadMode = 3;
                                    break;
                                case 1:
                                    freshAirReadMode = 0;
                                    break;
                                case 2:
                                    freshAirReadMode = 1;
                                    break;
                                case 3:
                                    freshAirReadMode = 2;
                                    break;
                                default:
                                    freshAirReadMode = 0;
                                    break;
                            }

                            FreshAirReadupdateModeImage(freshAirReadMode, btnModeIcon);
                        }
                       
                    };
                    // Initial mode icon; numbers outside 0 to 3 show the mode-0 image while
                    // freshAirReadMode keeps the stored number.
                    FreshAirReadupdateModeImage(freshAirReadMode, btnModeIcon);


                    // Speed row under the mode row, same size and caption style.
                    RowLayout rowLayoutSpeed = new RowLayout()
                    {
                        Height = Application.GetRealHeight(160),
                        Width = Shared.LayoutParams.MatchParent,
                        Y = rowLayoutModel.Bottom,
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };

                    dialog.AddChidren(rowLayoutSpeed);

                    Button btnReduceSpeed2 = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        Text = "SPEED",
                        X = Application.GetRealWidth(140),
                        Y = Application.GetRealHeight(15),
                        TextSize = 10,
                        Enable = false,
                        TextColor = 0x80FFFFFF

                    };
                    rowLayoutSpeed.AddChidren(btnReduceSpeed2);

                    // Reuses the wind button variables from the HVAC section with fresh Button
                    // objects and the same positions.
                    btnACWindLeft = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(28)

                    };
                    rowLayoutSpeed.AddChidren(btnACWindLeft);

                    btnWindIcon = new Button()
                    {
                        Width = Application.GetRealWidth(105),
                        Height = Application.GetRealHeight(105),
                        Gravity = Gravity.Center,
                        Enable = false
                    };

                    rowLayoutSpeed.AddChidren(btnWindIcon);

                    btnACWindRight = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(28),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };

                    btnACWindLeft.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindLeft.IsSelected = true;
                    };

                    // Gated by Isdevicd with 2. Same direction as HVAC: this button steps 0 to 1,
                    // 1 to 2, 2 to 3, 3 back to 0; any other number becomes 0.
                    btnACWindLeft.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindLeft.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                        {
                            switch (freshAirReadSpeed)
                            {
                                case 0:
                                    freshAirReadSpeed = 1;
                                    break;
                                case 1:
                                    freshAirReadSpeed = 2;
                                    break;
                                case 2:
                                    freshAirReadSpeed = 3;
                                    break;
                                case 3:
                                    freshAirReadSpeed = 0;
                                    break;
                                default:
                                    freshAirReadSpeed = 0;
                                    break;
                            }
                            updateWindSpeed(freshAirReadSpeed, btnWindIcon);
                        }
                       
                    };
                    // The right wind button joins the row here, after the left button's handler is
                    // attached; the order of attaching handlers and adding children does not
                    // affect each other.
                    rowLayoutSpeed.AddChidren(btnACWindRight);

                    btnACWindRight.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindRight.IsSelected = true;
                    };

                    // Steps 3 to 2, 2 to 1, 1 to 0, 0 back to 3; any other number becomes 0.
                    btnACWindRight.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnACWindRight.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                        {
                            switch (freshAirReadSpeed)
                            {
                                case 3:
                                    freshAirReadSpeed = 2;
                                    break;
                                case 2:
                                    freshAirReadSpeed = 1;
                                    break;
                                case 1:
                                    freshAirReadSpeed = 0;
                                    break;
                                case 0:
                                    freshAirReadSpeed = 3;
                                    break;
                                default:
                                    freshAirReadSpeed = 0;
                                    break;
                            }
                            updateWindSpeed(freshAirReadSpeed, btnWindIcon);
                        }
                    };
                    // Initial speed icon from the shared updateWindSpeed helper.
                    updateWindSpeed(freshAirReadSpeed, btnWindIcon);

                    // Writes Power, Mode and Speed; untouched values go back as read.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", freshAirReadPower);
                        common.Add("Mode", freshAirReadMode);
                        common.Add("Speed", freshAirReadSpeed);
                        dialog.Close();

                        Control.ModifyScene(scene, delegate
                        {
                           
                        });



                    };

                    break;

                case DeviceType.MechanicalSwitch:

                    // Same two-button pattern as LightSwitch: Power defaults to 0, any nonzero
                    // stored number shows ON.
                    int mechanicalSwitch = common.GetIntValueByKey("Power", 0);

                    Button mechanicalbtnOn = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };

                    dialog.AddChidren(mechanicalbtnOn);

                    Button mechanicalbtnOff = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = mechanicalbtnOn.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };

                    dialog.AddChidren(mechanicalbtnOff);

                    // A stored number other than 0 shows ON but is not changed to 1 unless ON is
                    // pressed, so SAVE may write back a number such as 2.
                    if (mechanicalSwitch == 0)
                    {
                        mechanicalbtnOn.IsSelected = false;
                        mechanicalbtnOff.IsSelected = true;
                    }
                    else
                    {
                        mechanicalbtnOn.IsSelected = true;
                        mechanicalbtnOff.IsSelected = false;
                    }

                    // Not gated by Isdevicd, so both buttons always change the choice.
                    mechanicalbtnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        mechanicalbtnOn.IsSelected = true;
                        mechanicalbtnOff.IsSelected = false;
                        mechanicalSwitch = 1;
                    };

                    mechanicalbtnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        mechanicalbtnOn.IsSelected = false;
                        mechanicalbtnOff.IsSelected = true;
                        mechanicalSwitch = 0;
                    };

                    // Writes the chosen or untouched Power value.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", mechanicalSwitch);
                        dialog.Close();

                        Control.ModifyScene(scene, delegate
                        {
                           
                        });




                    };
                    break;
                case DeviceType.AutomaticSwitch:
                    // Power here names one of four button actions and falls back to 1, so a new
                    // entry starts with the first button highlighted. The handlers below set 1 to
                    // 4.
                    int automaticSwitch = common.GetIntValueByKey("Power", 1);

                    // The four buttons form a two-by-two grid, 200 wide, with rows at Y 135 and
                    // 235 and the second column at the first button's Right plus 20.
                    Button btnclick = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.singleclick
                    };

                    dialog.AddChidren(btnclick);

                    Button btnLongpress = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = btnclick.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.longpress
                    };
                    dialog.AddChidren(btnLongpress);

                    Button btnLongpressrelease = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(235),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.longpressrelease
                    };

                    dialog.AddChidren(btnLongpressrelease);

                    Button btndoubleclick = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = btnLongpressrelease.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(235),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.doubleclick
                    };
                    dialog.AddChidren(btndoubleclick);

                    // Only 1 to 4 highlight a button; any other stored number, for example 0,
                    // leaves all four unlit and is written back unchanged unless a button is
                    // pressed.
                    if (automaticSwitch == 1)
                    {
                        btnclick.IsSelected = true;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = false;
                    }
                    else if (automaticSwitch == 2)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = true;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = false;
                    }
                    else if (automaticSwitch == 3)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = true;
                        btndoubleclick.IsSelected = false;
                    }
                    else if (automaticSwitch == 4)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = true;
                    }

                   //一系列点击触发事件
                    btnclick.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        // Each of the four handlers lights only its own button and sets its
                        // number, so the group behaves as a single choice. None is gated by
                        // Isdevicd.
                        btnclick.IsSelected = true;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = false;
                        automaticSwitch = 1;
                    };

                    btnLongpress.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = true;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = false;
                        automaticSwitch = 2;
                    };
                    btnLongpressrelease.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = true;
                        btndoubleclick.IsSelected = false;
                        automaticSwitch = 3; ;
                    };
                    btndoubleclick.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnclick.IsSelected = false;
                        btnLongpress.IsSelected = false;
                        btnLongpressrelease.IsSelected = false;
                        btndoubleclick.IsSelected = true;
                        automaticSwitch = 4;
                    };

                    // Writes the chosen number to Power.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", automaticSwitch);

                        dialog.Close();

                        Control.ModifyScene(scene, delegate
                        {
                           
                        });



                    };

                    break;

                case DeviceType.Sensor:
                    // Sensor needs only two rows, so the dialog shrinks to 480 and the save bar
                    // moves to 400, which is 480 minus 80. The dialog Y is not changed here.
                    dialog.Height = Application.GetRealHeight(480);
                    btnsave.Y = Application.GetRealHeight(400);
                    // Temperature falls back to 25.
                    int SensorTemperature = common.GetIntValueByKey("Temperature", 25);
                    // Humidity is read from and saved to the Brightness key, with 30 as the
                    // default when absent.
                    int SensorHumidity = common.GetIntValueByKey("Brightness", 30);

                    // First row: a small localized caption at the top left, then the minus button,
                    // value text and plus button 46 units down.
                    RowLayout rowLayoutSensor = new RowLayout()
                    {
                        Y = btnTitle.Bottom,
                        Height = Application.GetRealHeight(160),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };

                    dialog.AddChidren(rowLayoutSensor);

                    Button btnSensorTemperature = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        TextAlignment = TextAlignment.Left,
                        Text = Language.StringByID(R.MyInternationalizationString.SensorTemperature),
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(16),
                        TextSize = 10,
                        Enable = false
                    };
                    rowLayoutSensor.AddChidren(btnSensorTemperature);

                    // Display-only value text; the plus and minus handlers rewrite it with a
                    // degree sign.
                    Button btnSetSensorTemperature = new Button()
                    {
                        X = Application.GetRealWidth(140),
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(94),
                        Text = SensorTemperature.ToString() + "°",
                        TextSize = 18,
                        Y = Application.GetRealHeight(46),
                        Enable = false

                    };
                    rowLayoutSensor.AddChidren(btnSetSensorTemperature);

                    Button btnReduceSensorTemperature = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(46)

                    };
                    rowLayoutSensor.AddChidren(btnReduceSensorTemperature);

                    Button btnAddSensorTemperature = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        Y = Application.GetRealHeight(46),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                    };
                    rowLayoutSensor.AddChidren(btnAddSensorTemperature);

                    btnReduceSensorTemperature.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceSensorTemperature.IsSelected = true;
                    };
                    // Gated by Isdevicd with 0. No bound is applied, so 25 pressed thirty times
                    // gives -5.
                    btnReduceSensorTemperature.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceSensorTemperature.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            SensorTemperature--;
                            btnSetSensorTemperature.Text = SensorTemperature.ToString() + "°";
                        }
                        
                    };
                    btnAddSensorTemperature.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddSensorTemperature.IsSelected = true;
                    };

                    // Gated by Isdevicd with 0, also without an upper bound, and clears both
                    // highlights on release.
                    btnAddSensorTemperature.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {

                        btnAddSensorTemperature.IsSelected = false;
                        btnReduceSensorTemperature.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                        {
                            SensorTemperature++;
                            btnSetSensorTemperature.Text = SensorTemperature.ToString() + "°";
                        }
                       
                    };

                    // Second row for humidity, placed under the first at rowLayoutSensor.Bottom.
                    RowLayout rowLayoutSensor2 = new RowLayout()
                    {
                        Y = rowLayoutSensor.Bottom,
                        Height = Application.GetRealHeight(160),
                        LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                    };
                    dialog.AddChidren(rowLayoutSensor2);

                    Button btnSensorHumidity = new Button()
                    {
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(10),
                        TextAlignment = TextAlignment.Left,
                        Text = Language.StringByID(R.MyInternationalizationString.SensorHumidity),
                        X = Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(16),
                        TextSize = 10,
                        Enable = false
                    };
                    rowLayoutSensor2.AddChidren(btnSensorHumidity);

                    Button btnSetHumidity = new Button()
                    {
                        X = Application.GetRealWidth(140),
                        Gravity = Gravity.CenterVertical,
                        Width = Application.GetRealHeight(200),
                        Height = Application.GetRealHeight(94),
                        Text = SensorHumidity.ToString() + "%",
                        TextSize = 18,
                        Enable = false,
                        Y = Application.GetRealHeight(46)
                    };
                    rowLayoutSensor2.AddChidren(btnSetHumidity);

                    Button btnReduceHumidity = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(20),
                        UnSelectedImagePath = "AC/AC-.png",
                        SelectedImagePath = "AC/AC-Selected.png",
                        Y = Application.GetRealHeight(46)

                    };
                    rowLayoutSensor2.AddChidren(btnReduceHumidity);


                    Button btnAddHumidity = new Button()
                    {
                        Width = Application.GetRealWidth(94),
                        Height = Application.GetRealHeight(94),
                        X = Application.GetRealWidth(366),
                        UnSelectedImagePath = "AC/AC+.png",
                        SelectedImagePath = "AC/AC+Selected.png",
                        Y = Application.GetRealHeight(46)

                    };
                    rowLayoutSensor2.AddChidren(btnAddHumidity);

                    btnReduceHumidity.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceHumidity.IsSelected = true;
                    };
                    // Gated by Isdevicd with 1. The value is floored at 0: from 0 a press computes
                    // -1 and resets it to 0. There is no ceiling on the plus side.
                    btnReduceHumidity.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnReduceHumidity.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            SensorHumidity--;
                            if (SensorHumidity < 0)
                            {
                                SensorHumidity = 0;
                            }
                            btnSetHumidity.Text = SensorHumidity.ToString() + "%";
                        }
                        
                    };
                    btnAddHumidity.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddHumidity.IsSelected = true;
                    };

                    // Plus for humidity; from 30 five presses give 35 and nothing stops it above
                    // 100.
                    btnAddHumidity.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        btnAddHumidity.IsSelected = false;
                        btnReduceHumidity.IsSelected = false;
                        if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                        {
                            SensorHumidity++;
                            btnSetHumidity.Text = SensorHumidity.ToString() + "%";
                        }
                       
                    };

                    // Writes Temperature, and humidity under Brightness.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Temperature", SensorTemperature);
                        common.Add("Brightness", SensorHumidity);
                        dialog.Close();

                        Control.ModifyScene(scene, delegate
                        {
                            
                        });


                    };

                    break;
                case DeviceType.DoorLock:
                    // DoorLock uses the same two-button pattern, with Power defaulting to 0 and no
                    // Isdevicd gate.
                    int doorLockSwitch = common.GetIntValueByKey("Power", 0);

                    Button doorLockbtnOn = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };

                    dialog.AddChidren(doorLockbtnOn);

                    Button doorLockbtnOff = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = doorLockbtnOn.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };

                    dialog.AddChidren(doorLockbtnOff);

                    // Any nonzero stored value shows ON and is written back unchanged unless a
                    // button is pressed.
                    if (doorLockSwitch == 0)
                    {
                        doorLockbtnOn.IsSelected = false;
                        doorLockbtnOff.IsSelected = true;
                    }
                    else
                    {
                        doorLockbtnOn.IsSelected = true;
                        doorLockbtnOff.IsSelected = false;
                    }

                    // ON sets 1 and OFF sets 0; each also updates both highlights so only one
                    // stays lit.
                    doorLockbtnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        doorLockbtnOn.IsSelected = true;
                        doorLockbtnOff.IsSelected = false;
                        doorLockSwitch = 1;
                    };

                    doorLockbtnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        doorLockbtnOn.IsSelected = false;
                        doorLockbtnOff.IsSelected = true;
                        doorLockSwitch = 0;
                    };

                    // Writes the Power value.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", doorLockSwitch);
                        dialog.Close();
                        Control.ModifyScene(scene, delegate
                        {
                           
                        });



                    };
                    break;

                case DeviceType.DryContact:
                    // DryContact follows the same two-button pattern, Power defaulting to 0.
                    int dryContactSwitch = common.GetIntValueByKey("Power", 0);

                    Button dryContactbtnOn = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = Application.GetRealWidth(30),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.ON
                    };

                    dialog.AddChidren(dryContactbtnOn);

                    Button dryContactbtnOff = new Button()
                    {
                        Width = Application.GetRealWidth(200),
                        Height = Application.GetRealHeight(80),
                        X = dryContactbtnOn.Right + Application.GetRealWidth(20),
                        Y = Application.GetRealHeight(135),
                        BackgroundColor = 0xFF787878,
                        SelectedBackgroundColor = 0xFFEB642C,
                        TextAlignment = TextAlignment.Center,
                        TextID = R.MyInternationalizationString.OFF
                    };

                    dialog.AddChidren(dryContactbtnOff);

                    // Any nonzero stored value shows ON and is written back unchanged unless a
                    // button is pressed.
                    if (dryContactSwitch == 0)
                    {
                        dryContactbtnOn.IsSelected = false;
                        dryContactbtnOff.IsSelected = true;
                    }
                    else
                    {
                        dryContactbtnOn.IsSelected = true;
                        dryContactbtnOff.IsSelected = false;
                    }

                    // ON sets 1 and OFF sets 0 without any Isdevicd gate.
                    dryContactbtnOn.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        dryContactbtnOn.IsSelected = true;
                        dryContactbtnOff.IsSelected = false;
                        dryContactSwitch = 1;
                    };

                    dryContactbtnOff.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                    {
                        dryContactbtnOn.IsSelected = false;
                        dryContactbtnOff.IsSelected = true;
                        dryContactSwitch = 0;
                    };

                    // Writes the Power value.
                    btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                    {
                        common.Add("Power", dryContactSwitch);
                        dialog.Close();
                        Control.ModifyScene(scene, delegate
                        {                            
                        });                        
                    };
                    break;

                case DeviceType.MusicModel:
                
                
                       // Source falls back to 1; the four source buttons set 1 to 4.
                       int  musicsource = common.GetIntValueByKey("Source", 1);
                        Button btnSD;
                        Button btnEL;
                        Button btnftp;
                        Button btnRadio;

                        // Status falls back to 0; the play button later sets 1 or 2.
                        int playstatus = common.GetIntValueByKey("Status", 0);
                        Button prev;
                        // 5 marks that neither previous nor next was pressed; the buttons only
                        // ever set 0 or 1, and SAVE writes Upper only when the number is not 5.
                        int upper = 5;
                        Button btnPlay;
                        Button next;

                        // Volume falls back to 0 and is kept in step with the volume bar below.
                        int volume = common.GetIntValueByKey("Volume", 0);
                        HorizontalSeekBar horizontalSeekBarVol;
                        Button addbtnMusicvo;
                        Button redbtnMusicvol;
                        // 1000 marks that no index was entered; SAVE writes Index only when the
                        // number differs from 1000.
                        int index = 1000;
                        EditText select;
                        // Mode falls back to 0; the mode icon cycles it through 1 to 4.
                        int musicmode = common.GetIntValueByKey("Mode", 0);
                        Button modeicon;
                        // The music layout needs a larger dialog: height 700 and width 620, both
                        // computed with GetRealHeight, placed at X 10 and Y 190.
                        dialog.Height = Application.GetRealHeight(700);
                        dialog.Width = Application.GetRealHeight(620);
                        dialog.X = Application.GetRealHeight(10);
                        dialog.Y = Application.GetRealHeight(190);
                        btnTitle.Width = Application.GetRealHeight(620);

                        // Save bar widened to 620 and moved to 620, which is 700 minus 80, with
                        // Cancel 309 and SAVE 310 wide.
                        btnsave.Width = Application.GetRealHeight(620);
                        btnsave.Y = Application.GetRealHeight(620);
                        btncancel.Width = Application.GetRealWidth(309);
                        btnYes.Width = Application.GetRealWidth(310);

                        btnYes.X = Application.GetRealWidth(310);

                        title.Gravity = Gravity.Center;

                        // The divider's X was taken from btncancel.Right when it was built; Cancel
                        // has just been widened, so the X must be taken again or the divider would
                        // sit inside Cancel.
                        Linebtn.X = btncancel.Right;

                        // Four source buttons 130 wide with 20 units between them, starting at X
                        // 20: they land at 20, 170, 320 and 470.
                        btnSD = new Button()
                            {
                                Width = Application.GetRealWidth(130),
                                Height = Application.GetRealHeight(60),
                                X = Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(110),
                                BackgroundColor = 0xFF2F2F2F,
                                SelectedBackgroundColor = 0xFFEB642C,
                                TextAlignment = TextAlignment.Center,
                                Text = "SD",
                            };

                            dialog.AddChidren(btnSD);

                            btnEL = new Button()
                            {
                                Width = Application.GetRealWidth(130),
                                Height = Application.GetRealHeight(60),
                                X = btnSD.Right + Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(110),
                                BackgroundColor = 0xFF2F2F2F,
                                SelectedBackgroundColor = 0xFFEB642C,
                                TextAlignment = TextAlignment.Center,
                                TextID = R.MyInternationalizationString.ON,
                                Text = "Exteranl lnput"
                            };

                            dialog.AddChidren(btnEL);

                             btnftp = new Button()
                            {
                                Width = Application.GetRealWidth(130),
                                Height = Application.GetRealHeight(60),
                                X = btnEL.Right + Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(110),
                                BackgroundColor = 0xFF2F2F2F,
                                SelectedBackgroundColor = 0xFFEB642C,
                                TextAlignment = TextAlignment.Center,
                                Text = "FTP"
                            };

                            dialog.AddChidren(btnftp);

                            btnRadio = new Button()
                            {
                                Width = Application.GetRealWidth(130),
                                Height = Application.GetRealHeight(60),
                                X = btnftp.Right + Application.GetRealWidth(20),
                                Y = Application.GetRealHeight(110),
                                BackgroundColor = 0xFF2F2F2F,
                                SelectedBackgroundColor = 0xFFEB642C,
                                TextAlignment = TextAlignment.Center,
                                Text = "Radio"
                            };

                            dialog.AddChidren(btnRadio);

                            // Each source handler is gated by Isdevicd with 3; when accepted it
                            // sets its number and lights only its own button.
                            btnSD.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                                {
                                    musicsource = 1;
                                    btnSD.IsSelected = true;
                                    btnEL.IsSelected = false;
                                    btnftp.IsSelected = false;
                                    btnRadio.IsSelected = false;
                                }
                            };

                            btnEL.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                                {
                                    musicsource = 2;
                                    btnSD.IsSelected = false;
                                    btnEL.IsSelected = true;
                                    btnftp.IsSelected = false;
                                    btnRadio.IsSelected = false;
                                }
                              
                            };

                            btnftp.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                                {
                                    musicsource = 3;
                                    btnSD.IsSelected = false;
                                    btnEL.IsSelected = false;
                                    btnftp.IsSelected = true;
                                    btnRadio.IsSelected = false;
                                }

                            };

                            btnRadio.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                            {
                                if (DeviceIfonChangedataPage.Isdevicd(common, 3))
                                {
                                    musicsource = 4;
                                    btnSD.IsSelected = false;
                                    btnEL.IsSelected = false;
                                    btnftp.IsSelected = false;
                                    btnRadio.IsSelected = true;
                                }
                               
                            };
                        
                            // Only 1 to 4 light a button; any other stored source lights none and
                            // is written back unchanged unless a source is chosen.
                            if (musicsource == 1)
                            {
                                btnSD.IsSelected = true;
                                btnEL.IsSelected = false;
                                btnftp.IsSelected = false;
                                btnRadio.IsSelected = false;
                            }
                            else
                            {
                                if (musicsource == 2)
                                {
                                    btnSD.IsSelected = false;
                                    btnEL.IsSelected = true;
                                    btnftp.IsSelected = false;
                                    btnRadio.IsSelected = false;
                                }
                                else
                                {
                                    if (musicsource == 3)
                                    {
                                        btnSD.IsSelected = false;
                                        btnEL.IsSelected = false;
                                        btnftp.IsSelected = true;
                                        btnRadio.IsSelected = false;
                                    }
                                    else
                                    {
                                       
                                        if (musicsource == 4)
                                        {
                                            btnSD.IsSelected = false;
                                            btnEL.IsSelected = false;
                                            btnftp.IsSelected = false;
                                            btnRadio.IsSelected = true;
                                        }
                                    }
                                }
                            }
                       
                        // Transport row with previous, play and next buttons at X 70, 230 and 424,
                        // sized with GetMinRealAverage.
                        FrameLayout btnplay = new FrameLayout()
                        {
                            Height = Application.GetRealHeight(130),
                            Y = Application.GetRealHeight(220)
                        };

                        dialog.AddChidren(btnplay);
                        prev = new Button()
                        {
                            Width = Application.GetMinRealAverage(126),
                            Height = Application.GetMinRealAverage(126),
                            X = Application.GetRealWidth(70),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/PlayPrve.png",
                            SelectedImagePath = "MusicIcon/PlayPrveSelected.png"
                        };
                        btnplay.AddChidren(prev);

                        // Previous lights on MouseDown whatever Isdevicd returns, and sets upper
                        // to 0 only when Isdevicd with 2 agrees. Pressing previous and then next
                        // leaves 1, since each press overwrites the last.
                        prev.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            prev.IsSelected = true;
                            if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                            {
                                upper = 0;
                            }

                        };

                        // Only clears the highlight; the value was already recorded on MouseDown.
                        prev.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            prev.IsSelected = false;

                        };

                        btnPlay = new Button()
                        {
                            Width = Application.GetMinRealAverage(159),
                            Height = Application.GetMinRealAverage(127),
                            X = Application.GetRealWidth(230),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/Playplay.png",
                            SelectedImagePath = "MusicIcon/playmusicplaySelected.png"

                        };
                        btnplay.AddChidren(btnPlay);

                        // Play toggles on MouseDown, gated by Isdevicd with 0: selecting sets
                        // playstatus 1 and clearing sets 2, so 0 only remains when the button was
                        // never accepted.
                        btnPlay.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            if (DeviceIfonChangedataPage.Isdevicd(common, 0))
                            {
                                if (btnPlay.IsSelected)
                                {
                                    btnPlay.IsSelected = false;
                                    playstatus = 2;
                                }
                                else
                                {
                                    btnPlay.IsSelected = true;
                                    playstatus = 1;
                                }
                            }
                           
                        };

                        // Only a stored 1 shows the play button lit. A stored 0 or 2 shows it
                        // unlit and is written back as read unless play is pressed.
                        if (playstatus == 1)
                        {
                            btnPlay.IsSelected = true;
                        }
                        else
                        {
                            btnPlay.IsSelected = false;
                        }

                        next = new Button()
                        {
                            Width = Application.GetMinRealAverage(126),
                            Height = Application.GetMinRealAverage(126),
                            X = Application.GetRealWidth(424),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/PlayNext.png",
                            SelectedImagePath = "MusicIcon/PlayNextSelected.png"
                        };
                        btnplay.AddChidren(next);

                        // Next lights on MouseDown and sets upper to 1 when Isdevicd with 2
                        // agrees.
                        next.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            next.IsSelected = true;
                            if (DeviceIfonChangedataPage.Isdevicd(common, 2))
                            {
                                upper = 1;
                            }

                        };

                        next.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            next.IsSelected = false;

                        };


                        // Volume row: a minus button at the left edge, the bar in the middle and a
                        // plus button at X 512.
                        FrameLayout btnMusicvol = new FrameLayout()
                        {
                            Width = LayoutParams.MatchParent,
                            Height = Application.GetRealHeight(100),
                            Y = Application.GetRealHeight(380)
                        };

                        dialog.AddChidren(btnMusicvol);

                        redbtnMusicvol = new Button()
                        {
                            Width = Application.GetRealWidth(107),
                            Height = Application.GetRealHeight(127),
                            X = Application.GetRealWidth(1),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/redvol.png",
                            SelectedImagePath = "MusicIcon/Selectedredvol.png"

                        };
                        btnMusicvol.AddChidren(redbtnMusicvol);

                        addbtnMusicvo = new Button()
                        {
                            Width = Application.GetRealWidth(107),
                            Height = Application.GetRealHeight(127),
                            X = Application.GetRealWidth(512),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/addvol.png",
                            SelectedImagePath = "MusicIcon/Selectedaddvol.png"

                        };
                        btnMusicvol.AddChidren(addbtnMusicvo);


                        FrameLayout musicprogress = new FrameLayout()
                        {
                            Width = Application.GetRealWidth(438),
                            Height = Application.GetRealHeight(50),
                            Gravity = Gravity.CenterVertical,
                            X = Application.GetRealWidth(90)
                        };

                        btnMusicvol.AddChidren(musicprogress);

                        // The bar runs from 0 to 100 and opens at the stored volume.
                        horizontalSeekBarVol = new HorizontalSeekBar()
                        {
                            Width = Application.GetRealWidth(412),
                            Height = Application.GetRealHeight(50),
                            Radius = (uint)Application.GetRealHeight(25),
                            X = Application.GetRealWidth(13),
                            Gravity = Gravity.CenterVertical,
                            ProgressColor = 0xFFFE5E00,
                            Max = 100,
                            SleepTime = 1000,
                            ThumbRadius = 9,
                            Progress = volume
                        };

                        musicprogress.AddChidren(horizontalSeekBarVol);

                        // Dragging updates volume only when Isdevicd with 1 agrees; when it
                        // refuses, volume keeps its previous number whatever position the bar
                        // shows.
                        horizontalSeekBarVol.ProgressChanged += delegate (Shared.View sender, int e)
                        {
                            if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                            {
                                volume = horizontalSeekBarVol.Progress;

                            }


                        };

                        // Gated by Isdevicd with 1. Adds one and caps at 100, then sets both the
                        // bar and volume: 99 becomes 100 and 100 stays 100.
                        addbtnMusicvo.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            addbtnMusicvo.IsSelected = false;
                            if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                            {
                                int b = horizontalSeekBarVol.Progress + 1;
                                if (b > 100)
                                {
                                    b = 100;
                                }
                                horizontalSeekBarVol.Progress = b;

                                volume = b;
                            }



                        };

                        addbtnMusicvo.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            addbtnMusicvo.IsSelected = true;
                        };

                        // Gated by Isdevicd with 1. Subtracts one and floors at 0: 1 becomes 0 and
                        // 0 stays 0.
                        redbtnMusicvol.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {


                            redbtnMusicvol.IsSelected = false;
                            if (DeviceIfonChangedataPage.Isdevicd(common, 1))
                            {
                                int a = horizontalSeekBarVol.Progress - 1;
                                if (a < 0)
                                {
                                    a = 0;
                                }
                                horizontalSeekBarVol.Progress = a;


                                volume = a;
                            }


                        };

                        redbtnMusicvol.MouseDownEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            redbtnMusicvol.IsSelected = true;
                        };





                        // Row at Y 510 with a localized caption, a number entry box and the
                        // play-mode icon.
                        FrameLayout songpicker = new FrameLayout()
                        {
                            Width = LayoutParams.MatchParent,
                            Height = Application.GetRealHeight(80),
                            Y = Application.GetRealHeight(510)
                        };

                        dialog.AddChidren(songpicker);

                        Button songpick = new Button()
                        {
                            Width = Application.GetRealWidth(150),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(20),
                            Gravity = Gravity.CenterVertical,
                            Text = Language.StringByID(R.MyInternationalizationString.selectionmusic),
                            TextAlignment = TextAlignment.Left,
                        };
                        songpicker.AddChidren(songpick);

                        // Free text box for the index; its text is parsed as a whole number with
                        // Int32.TryParse.
                        select = new EditText()
                        {
                            Width = Application.GetRealWidth(200),
                            Height = Application.GetRealHeight(50),
                            X = Application.GetRealWidth(170),
                            TextAlignment = TextAlignment.Center,
                            PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                            TextColor = SkinStyle.Current.MusicTextColor,
                            BorderWidth = 1,
                            BorderColor = 0xffffffff,
                            Radius = 1,
                            Y = Application.GetRealHeight(15)
                        };
                        songpicker.AddChidren(select);

                        select.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {
                            // Gated by Isdevicd with 6 before the text is read.
                            if (DeviceIfonChangedataPage.Isdevicd(common, 6))
                            {
                                int parsedIndex;
                                // The text is read on MouseUp of the edit box and again on save.
                                // Text that does not parse leaves index at its previous value.
                                if (Int32.TryParse(select.Text, out parsedIndex))
                                {
                                    index = parsedIndex;
                                }
                            }

                        };

                        // Starts with the image that the cycle below pairs with mode 4; the stored
                        // mode replaces it further down only when it is 1 to 4.
                        modeicon = new Button()
                        {
                            Width = Application.GetRealWidth(94),
                            Height = Application.GetRealHeight(80),
                            X = Application.GetRealWidth(506),
                            Gravity = Gravity.CenterVertical,
                            UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png"
                        };
                        songpicker.AddChidren(modeicon);

                        modeicon.MouseUpEventHandler += delegate (object sender, MouseEventArgs e)
                        {

                            if (DeviceIfonChangedataPage.Isdevicd(common, 5))
                            {
                                // Gated by Isdevicd with 5. Cycles 1 to 2, 2 to 3, 3 to 4, 4 back
                                // to 1, setting the matching image each time. Any other number,
                                // including the default 0, jumps to 3.
                                switch (musicmode)
                                {
                                    case 1:
                                        musicmode = 2;
                                        modeicon.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png";
                                        break;
                                    case 2:
                                        musicmode = 3;
                                        modeicon.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                                        break;
                                    case 3:
                                        musicmode = 4;
                                        modeicon.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png";
                                        break;
                                    case 4:
                                        musicmode = 1;
                                        modeicon.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png";
                                        break;
                                    default:
                                        musicmode = 3;
                                        modeicon.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png";
                                        break;
                                }
                            }
                           

                        };
                        // Applies the image for a stored 1 to 4. Any other number has no case
                        // here, so the constructor image stays while musicmode keeps the stored
                        // number.
                        switch (musicmode)
                        {

                            case 1: modeicon.UnSelectedImagePath = "MusicIcon/playModeDanquplay.png"; break;
                            case 2: modeicon.UnSelectedImagePath = "MusicIcon/playModeDDdanquplay.png"; break;
                            case 3: modeicon.UnSelectedImagePath = "MusicIcon/playModeshunxuplay.png"; break;
                            case 4: modeicon.UnSelectedImagePath = "MusicIcon/playModeliebiaoplay.png"; break;
                        }

                        // Source, Status, Volume and Mode are always written; Upper and Index only
                        // when their marker numbers were changed.
                        btnYes.MouseUpEventHandler += delegate (object sender2, MouseEventArgs e2)
                        {
                            common.Add("Source", musicsource);
                            common.Add("Status", playstatus);
                            common.Add("Volume", volume);
                            common.Add("Mode", musicmode);
                            if (upper != 5)
                            {
                                common.Add("Upper", upper);
                            }

                            int savedIndex;
                            // The && stops evaluation when the text does not parse, so Isdevicd
                            // and its tip run only for numeric text. When the text parses but
                            // Isdevicd refuses, index keeps whatever the MouseUp handler stored.
                            if (Int32.TryParse(select.Text, out savedIndex) && DeviceIfonChangedataPage.Isdevicd(common, 6))
                            {
                                index = savedIndex;
                            }

                            // Because 1000 is the marker, an entered index of exactly 1000 cannot
                            // be told apart from no entry and is not written.
                            if (index != 1000)
                            {
                                common.Add("Index", index);
                            }

                            dialog.Close();


                            Control.ModifyScene(scene, delegate
                            {
                               
                            });

                        };
                    break;

                // No controls are built for this kind; only the shared frame shows, and SAVE does
                // nothing.
                case DeviceType.A31MusicModel:
                    break;

                // Unlisted types also get only the frame, with no SAVE handler.
                default:
                    break;
            }


        }
        /// <summary>
        /// Maps a FreshAir mode to the icon file shown on btn: 0 to 3 each have an image, and any
        /// other number gets the same image as 0. Only UnSelectedImagePath is set.
        /// </summary>
        private void FreshAirReadupdateModeImage(int mode, Button btn)
        {
            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "FreshAir/FAManual.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "FreshAir/FAInternalCirculation.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "FreshAir/FAConstantTemp.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "FreshAir/FASmart.png";
                    break;
            }
        }

        /// <summary>
        /// Maps an HVAC mode from 0 to 4 to an icon; any other number gets the mode-0 image. Mode 3
        /// uses "AC/ACAuto.png", the same file updateWindSpeed shows for speed 0.
        /// </summary>
        private void ACupdateModeImage(int mode, Button btn)
        {

            switch (mode)
            {
                case 0:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "AC/ACHeating.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "AC/ACModeAuto.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "AC/ACAuto.png";
                    break;
                case 4:
                    btn.UnSelectedImagePath = "AC/ACDehumidification.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "AC/ACRefrigeration.png";
                    break;
            }
        }

        /// <summary>
        /// Maps a wind speed from 0 to 3 to an icon for both HVAC and FreshAir; any other number
        /// gets the speed-0 image.
        /// </summary>
        private void updateWindSpeed(int windSpeed, Button btn)
        {
            switch (windSpeed)
            {
                case 0:
                    btn.UnSelectedImagePath = "AC/ACAuto.png";
                    break;
                case 1:
                    btn.UnSelectedImagePath = "AC/ACLowWind.png";
                    break;
                case 2:
                    btn.UnSelectedImagePath = "AC/ACStroke.png";
                    break;
                case 3:
                    btn.UnSelectedImagePath = "AC/ACHighWind.png";
                    break;
                default:
                    btn.UnSelectedImagePath = "AC/ACAuto.png";
                    break;
            }

        }

        /// <summary>
        /// 判断网关是否带有指定功能的设备，如果有，返回true,如果没有返回false
        /// </summary>
        public static bool Isdevicd(SuperGateWayCommon common,int val)
        {

            // Holds every non-null sid from common.functions before any parsing starts, so a parse
            // failure on any one sid ends the whole check.
            List<string> sidl = new List<string>();

            List<int> DeviceTypes = new List<int>();

            try
            {
                // If common.functions is null the foreach throws and the catch below returns false
                // without showing a tip.
                foreach (Function function2 in common.functions)
                {

                    // Functions without a sid are skipped and take no part in the match.
                    if (function2.sid != null)
                    {
                        sidl.Add(function2.sid);
                    }
                   

                }

                foreach (string j in sidl)
                {

                    // Reads each sid as a hexadecimal number and keeps bits 16 to 23. For example
                    // "12345678" is 0x12345678; shifting right 16 gives 0x1234, and masking with
                    // 0xff leaves 0x34, which is 52, so only a call with val 52 matches. Text that
                    // is not hexadecimal or needs more than 64 bits throws.
                    byte DeviceType = (byte)((Convert.ToUInt64(j, 16) >> 16) & 0xff);
                    DeviceTypes.Add(DeviceType);
                }

                // Linear search; the first sid whose extracted byte equals val ends the check with
                // true, and duplicates make no difference.
                foreach(int k in DeviceTypes)
                {
                    if (k == val)
                    {
                        return true;

                    }

                }
                // Reached only when no sid matched, including when functions is empty; the user
                // then sees the localized unsuccessful tip, shown with a duration argument of
                // 1000, before false is returned.
                MainPage.AddTip(Language.StringByID(R.MyInternationalizationString.unsuccessful), 1000);
                return false;

            }
            catch
            {
                // Any exception, for example a sid that is not valid hexadecimal, returns false
                // without the tip, so the caller's change is refused silently.
                return false;  
            }




        }
    }
}
