/*
 * Shows a numeric keypad for an infrared-controlled device: digits 1–9 in a three-by-three grid,
 * then 0 and OK on a wider bottom row. Each press flashes the button for 300 ms and maps it to a
 * function code that depends on whether the device is a TV. It then sends that code either as a
 * universal-switch command or as an infrared command. The Random created in Show is shared by
 * every button handler and adds a varying last byte to each infrared frame. Errors while resolving
 * or sending a key are swallowed, so a failed press shows only the flash.
 */
using System;
using Shared.SimpleControl;
using System.Threading;

using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A layout container whose children and handlers are all created by Show; the constructor adds
    /// nothing.
    /// </summary>
    public class UserTVNumberView : FrameLayout
    {
        public UserTVNumberView() : base()
        {
        }

        /// <summary>
        /// 展示视图控件
        /// </summary>
        /// <param name="infrared">红外设备</param>
        public void Show(InfraredMode infrared)
        {
            // Show builds the whole keypad each time it runs and ties every handler to the given
            // infrared device, which stays captured for the life of the buttons.
            BackgroundColor = SkinStyle.Current.MainColor;
            // Created once per Show and reused by all eleven handlers rather than re-seeded per
            // press.
            Random ran = new Random();

            // Top-left cell of the digit grid: columns sit at X 45, 248 and 450, rows at Y 90, 287
            // and 483, each cell 151 by 132.
            Button btn1 = new Button()
            {
                X = Application.GetRealWidth(45),
                Y = Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_1.png",
                SelectedImagePath = "TV/TV2_1_on.png",

            };
            AddChidren(btn1);

            // Fires on press rather than release, so the command goes out as soon as the key is
            // touched.
            btn1.MouseDownEventHandler += (sender, e) =>
            {
                btn1.IsSelected = true;
                // Background timer thread that clears the highlight after 300 ms without blocking
                // the UI; being a background thread, it does not keep the process alive.
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    // IsSelected changes a UI control, so the reset is posted back to the main
                    // thread instead of being set from the timer thread.
                    Application.RunOnMainThread(() =>
                    {
                        btn1.IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 1 sends code 8 to a TV and 2 to any other type. Across the pad, a TV
                    // digit d maps to 7 + d and a non-TV digit to 1 + d; 0 and OK break this
                    // pattern.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)8 : (byte)2;

                    // Universal-switch devices map the function code to a stored switch id instead
                    // of sending a raw infrared key.
                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        // If no entry has this function code or the lookup fails, the exception is
                        // swallowed by the empty catch and nothing is sent.
                        byte id = map.universalSwitchId;
                        // The payload is the switch id followed by 0xFF.
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        // Six-byte frame: port (converted to a byte), loop id, function code, two
                        // zero bytes and the random byte. A port that cannot convert throws and is
                        // swallowed like any other error.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }

                }
                catch
                {

                }
            };

            // Middle cell of the top row.
            Button btn2 = new Button()
            {
                X = Application.GetRealWidth(248),
                Y = Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_2.png",
                SelectedImagePath = "TV/TV2_2_on.png",

            };
            AddChidren(btn2);

            // From here on, handlers highlight the control through sender rather than a captured
            // variable; both refer to the same button.
            btn2.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 2 gives 9 for a TV (7 + 2) and 3 otherwise (1 + 2).
                    byte key2 = infrared.InfraredType == InfraredType.TV ? (byte)9 : (byte)3;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key2);
                        byte id = map.universalSwitchId;
                        // Same switch command as key 1, differing only in the switch id found for
                        // this key's code.
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID,
                                key2, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };



            // Right cell of the top row.
            Button btn3 = new Button()
            {
                X = Application.GetRealWidth(450),
                Y = Application.GetRealHeight(90),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_3.png",
                SelectedImagePath = "TV/TV2_3_on.png",

            };
            AddChidren(btn3);

            btn3.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 3 gives 10 for a TV and 4 otherwise; the variable is named key1 but
                    // carries this button's code.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)10 : (byte)4;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        // Same frame layout as key 1, with this key's code in the third byte and a
                        // new random byte.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Left cell of the second row, Y 287.
            Button btn4 = new Button()
            {
                X = Application.GetRealWidth(45),
                Y = Application.GetRealHeight(287),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_4.png",
                SelectedImagePath = "TV/TV2_4_on.png",

            };
            AddChidren(btn4);

            btn4.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {

                    // Key 4 gives 11 for a TV and 5 otherwise.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)11 : (byte)5;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints}, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Centre cell of the grid.
            Button btn5 = new Button()
            {
                X = Application.GetRealWidth(248),
                Y = Application.GetRealHeight(287),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_5.png",
                SelectedImagePath = "TV/TV2_5_on.png",

            };
            AddChidren(btn5);

            btn5.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 5 gives 12 for a TV and 6 otherwise.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)12 : (byte)6;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        // Same six-byte frame; only the function code differs from the other digit
                        // keys.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Right cell of the second row.
            Button btn6 = new Button()
            {
                X = Application.GetRealWidth(450),
                Y = Application.GetRealHeight(287),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_6.png",
                SelectedImagePath = "TV/TV2_6_on.png",

            };
            AddChidren(btn6);

            btn6.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 6 gives 13 for a TV and 7 otherwise.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)13 : (byte)7;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Left cell of the bottom digit row, Y 483.
            Button btn7 = new Button()
            {
                X = Application.GetRealWidth(45),
                Y = Application.GetRealHeight(483),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_7.png",
                SelectedImagePath = "TV/TV2_7_on.png",

            };
            AddChidren(btn7);

            btn7.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 7 gives 14 for a TV and 8 otherwise. The non-TV value equals the TV code
                    // of key 1, so codes alone do not say which key was meant without the device
                    // type.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)14 : (byte)8;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Middle cell of the bottom digit row.
            Button btn8 = new Button()
            {
                X = Application.GetRealWidth(248),
                Y = Application.GetRealHeight(483),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_8.png",
                SelectedImagePath = "TV/TV2_8_on.png",

            };
            AddChidren(btn8);

            btn8.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 8 gives 15 for a TV and 9 otherwise.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)15 : (byte)9;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Right cell of the bottom digit row.
            Button btn9 = new Button()
            {
                X = Application.GetRealWidth(450),
                Y = Application.GetRealHeight(483),
                Width = Application.GetMinRealAverage(151),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_9.png",
                SelectedImagePath = "TV/TV2_9_on.png",

            };
            AddChidren(btn9);

            btn9.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Key 9 gives 16 for a TV and 10 otherwise, the last value that follows the 7
                    // + d and 1 + d rule.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)16 : (byte)10;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                           new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Wide key at X 50, Y 680, 232 units wide, sitting below the grid beside OK.
            Button btn0 = new Button()
            {
                X = Application.GetRealWidth(50),
                Y = Application.GetRealHeight(680),
                Width = Application.GetMinRealAverage(232),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_0.png",
                SelectedImagePath = "TV/TV2_0_on.png",

            };
            AddChidren(btn0);

            btn0.MouseDownEventHandler += (sender, e) =>
            {
                // btn0 and sender are the same button, so both lines set the same highlight.
                btn0.IsSelected = true;
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // Zero does not follow the digit rule: it sends 18 for a TV and 12 otherwise,
                    // not 7 or 1.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)18 : (byte)12;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        // Same six-byte infrared frame as the digit keys, carrying zero's code.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { System.Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // OK key at X 370 on the same row as zero and the same size.
            Button btn = new Button()
            {
                X = Application.GetRealWidth(370),
                Y = Application.GetRealHeight(680),
                Width = Application.GetMinRealAverage(232),
                Height = Application.GetMinRealAverage(132),
                UnSelectedImagePath = "TV/TV2_OK.png",
                SelectedImagePath = "TV/TV2_OK_on.png",

            };
            AddChidren(btn);

            btn.MouseDownEventHandler += (sender, e) =>
            {
                (sender as Button).IsSelected = true;
                new Thread(() =>
                {
                    Thread.Sleep(300);
                    Application.RunOnMainThread(() =>
                    {
                        (sender as Button).IsSelected = false;
                    });
                })
                { IsBackground = true }.Start();
                try
                {
                    // OK sends 21 for a TV and 16 otherwise. A non-TV OK therefore shares its code
                    // with TV key 9, again leaving the device type to tell them apart.
                    byte key1 = infrared.InfraredType == InfraredType.TV ? (byte)21 : (byte)16;

                    if (infrared.IsUniversalSwitch)
                    {
                        //万能开关
                        var map = infrared.infraredFuntionList.Find(obj => obj.functionCode == key1);
                        byte id = map.universalSwitchId;
                        Control.ControlBytesSend(Command.SetCommonSwitch, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { id, 0xFF }, SendCount.Three);
                    }
                    else
                    {
                        //红外
                        int ints = ran.Next(0, 255);//0-255不用一样的数值发送，才会有效
                        // Same frame layout as the other keys; the random last byte differs
                        // between repeated OK presses.
                        Control.ControlBytesSend(Command.InfraredControl, infrared.SubnetID, infrared.DeviceID,
                            new byte[] { Convert.ToByte(infrared.Port), infrared.LoopID,
                                key1, 0x00, 0x00, (byte)ints }, SendCount.Three);
                    }
                }
                catch
                {

                }
            };

            // Strip in the main colour at Y 910 and 70 units high, placed below the keypad rows;
            // it has no handler.
            FrameLayout bottom=new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
                Height = Application.GetRealHeight(70),
                Y = Application.GetRealHeight(910),
            };
            AddChidren(bottom);
        }
    }
}
