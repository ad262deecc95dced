/*
 * Builds a scene-editor panel for one curtain loop: a top strip with a back button, a name field
 * and a rename toggle, then a run-time editor and open, stop and close buttons.
 * SystemCurtainModelShow must be called after construction to build the panel. Renaming reads the
 * loop's info from the device, puts the new name into that reply and writes it back. Run-time
 * edits and status presses each send a command on a background task. After a successful reply, the
 * rename, the non-RCU run-time path and the status buttons update the shared curtainModel, and the
 * first two also save it to local storage.
 */
using System;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;
using Shared.SimpleControl;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 场景编辑器 窗帘设备模块
    /// </summary>
    public class SystemCurtainModel : FrameLayout
    {

        #region 定义

        /// <summary>
        /// 打开窗帘按钮
        /// </summary>
        private Button btnOpenCurtain;

        /// <summary>
        /// 停止窗帘按钮
        /// </summary>
        private Button btnStopCurtain;

        /// <summary>
        /// 关闭窗帘按钮
        /// </summary>
        private Button btnCloseCurtain;

        /// <summary>
        /// 窗帘设备的索引号
        /// </summary>
        private byte cmLoopID = 0;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SystemCurtainModel()
        {

        }

        #endregion

        #region 滑动窗帘模块
        /// <summary>
        /// 滑动窗帘模块
        /// </summary>
        public void SystemCurtainModelShow(CurtainModel curtainModel,Common curtainDevice)
        {
            #region 滑动窗帘首部选项模块
            // Header strip 100 units tall at the top of the panel; the curtain section below is
            // placed at Y = 100 so the two do not overlap.
            FrameLayout fmlButtons = new FrameLayout()  //选项模块
            {
                Height = Application.GetRealHeight(100),
                Width = LayoutParams.MatchParent,
                BackgroundColor=SkinStyle.Current.MainColor

            };

            this.AddChidren(fmlButtons);

            #region 编辑器左上角返回选项

            #region 定义

            // Back button; its click handler is attached at the end of SystemCurtainModelShow,
            // after the rest of the panel is built.
            Button btnBackScene = new Button() //窗帘编辑器返回按钮
            {
                X = Application.GetRealWidth(0),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical

            };

            fmlButtons.AddChidren(btnBackScene);

            #endregion

            #region 窗帘名称文本控件

            // The name field starts disabled and is only made editable by the editor toggle below.
            EditText textButton = new EditText()  //窗帘设备名称文本
            {
                X = Application.GetRealWidth(20) + btnBackScene.Right,
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(400),
                Text = curtainModel.Name,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.Center,
                BackgroundColor = SkinStyle.Current.Transparent,
                SelectedBackgroundColor=SkinStyle.Current.SysEditBox,
                Enable = false,
                TextColor=SkinStyle.Current.TextColor1
            };

            fmlButtons.AddChidren(textButton);

            #endregion

            #region 名称改变控件

            Button editor = new Button()  //自定义名称选项
            {
                X = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
                Gravity = Gravity.CenterVertical
            };
            // The editor button is only shown when the device is not a mix box, but its click
            // handler is attached either way.
            if (curtainDevice.isMixBox == false)
            {
                fmlButtons.AddChidren(editor);
            }
           

            // Two-tap toggle: a tap while unselected enables editing of the name field; a tap
            // while selected commits the edited name to the device.
            editor.MouseUpEventHandler += delegate
            {
                if (editor.IsSelected)
                {
                    MainPage.Loading.Start();
                    // Editing is switched off and the loading indicator started before the
                    // background work, so the field cannot change while the send is in progress.
                    editor.IsSelected = textButton.IsSelected=textButton.Enable = false;
                    // The trimmed name is encoded as GB2312 on the UI thread, before the
                    // background task starts.
                    byte[] remakeBytes = CommonPage.MyEncodingGB2312.GetBytes(textButton.Text.Trim());
                    Task.Run(() =>
                    {
                        // Reads the loop's current info so the reply can be reused as the payload
                        // of the set command, keeping every field except the name.
                        byte[] arrRes = Control.ControlBytesSendHasReturn(Command.ReadDeviceLoopInfo, curtainModel.SubnetID, curtainModel.DeviceID, new byte[] { curtainModel.BigClass, curtainModel.MinClass, curtainModel.LoopID });
                        // A null reply means the device did not answer; the user gets an offline
                        // alert and nothing is changed locally.
                        if (arrRes == null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                            return;
                        }
                        // Fixed 20-byte name buffer, zero-filled; a longer name is cut to 20
                        // bytes, and a 6-byte name leaves bytes 6 to 19 as zero.
                        byte[] arrName = new byte[20];
                        Array.Copy(remakeBytes, 0, arrName, 0, remakeBytes.Length < 20 ? remakeBytes.Length : 20);
                        // The 20 name bytes overwrite the reply from index 3 onward, so the reply
                        // must hold at least 23 bytes.
                        Array.Copy(arrName, 0, arrRes, 3, 20 < arrName.Length ? 20 : arrName.Length);
                        // Only a non-null reply to the set command counts as success, and only
                        // then is the local model renamed.
                        if (Control.ControlBytesSendHasReturn(Command.SetDeviceLoopInfo, curtainModel.SubnetID, curtainModel.DeviceID, arrRes) != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                // The name is read again from the text field on the main thread,
                                // trimmed the same way as the bytes that were sent.
                                curtainModel.Name = textButton.Text.Trim();
                                // Persists the model under its LoopID as a string key.
                                FileUtils.SaveEquipmentMessage(curtainModel, curtainModel.LoopID.ToString());
                                MainPage.Loading.Hide();
                            });
                        }
                        else
                        {
                            Application.RunOnMainThread(() =>
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                   
                }
                else editor.IsSelected = textButton.IsSelected= textButton.Enable = true;
            };


            #endregion

            #endregion

            #endregion

            #region 滑动窗帘状态模块

            #region 发送窗帘状态请求
            // Asks the device for the current curtain status, sent three times; no reply is
            // handled here.
            Control.ControlBytesSend(Command.ReadCurtainStatus, curtainModel.SubnetID, curtainModel.DeviceID, new byte[] { curtainModel.LoopID }, SendCount.Three);
            #endregion
            #region 状态模块变量
            FrameLayout fmlCurtain = new FrameLayout()  //窗帘模块
            {
                Height = Application.GetRealHeight(700),
                Width = LayoutParams.MatchParent,
                Y = Application.GetRealHeight(100)

            };

            this.AddChidren(fmlCurtain);
            #region 运行时间
            Button txtMessageMaxout = new Button()   //窗帘参数文本
            {
                Width = Application.GetRealHeight(200),
                Height = Application.GetRealHeight(50),
                X = textButton.X,
                Y = Application.GetRealHeight(40),
                TextID = MyInternationalizationString.CurtainRunTime,
                TextAlignment = TextAlignment.Center,
                Enable = false,
                TextColor=SkinStyle.Current.TextColor1
            };

            fmlCurtain.AddChidren(txtMessageMaxout);

            // RunTime is stored in tenths and shown divided by ten, so a stored 125 displays as
            // "12.5".
            EditText etMaxout = new EditText() //窗帘最大值输入框
            {
                X = txtMessageMaxout.Right,
                Y = txtMessageMaxout.Y,
                Width = Application.GetRealWidth(160),
                Height = txtMessageMaxout.Height - Application.GetRealHeight(2),
                Text = (curtainModel.RunTime / 10.0).ToString(),
                TextAlignment = TextAlignment.Center,
                TextColor=SkinStyle.Current.TextColor1
            };
            fmlCurtain.AddChidren(etMaxout);

            Button Y_line = new Button()  //Y轴线条
            {
                Height = Application.GetRealHeight(2),
                Width = etMaxout.Width,
                BackgroundColor = SkinStyle.Current.ViewColor,
                X = txtMessageMaxout.Right,
                Y = etMaxout.Bottom
            };
            fmlCurtain.AddChidren(Y_line);

            Button btnToMessages = new Button()      //窗帘设备参数编辑按钮
            {
                X = etMaxout.Right + Application.GetRealWidth(10),
                Y = etMaxout.Y - Application.GetRealHeight(20),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(70),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png",
            };
            fmlCurtain.AddChidren(btnToMessages);

            // These two values are captured by the edit button's handler and overwritten by each
            // parse, so their starting values are never sent.
            int runTime = 2;                //窗帘设备的运行参数时间的倍数
            double runTime2 = 2;            //窗帘设备的运行参数内部时间

            // Flag shared by both handlers: tapping the input field sets it, and the edit button
            // sends only while it is set.
            bool changeTime = false;        //参数是否改变时间最大值要发送

            etMaxout.MouseUpEventHandler += delegate
            {
                changeTime = true;
            };

            // If nothing has been tapped yet, the first press focuses the input and sets the flag;
            // a later press validates and sends.
            btnToMessages.MouseUpEventHandler += delegate
            {
                if (changeTime == true)
                {
                    // The flag is cleared before validation, so a rejected value needs another tap
                    // before the next send.
                    changeTime = false;

                    //判断填入参数最大值
                    try
                    {
                        if (double.TryParse(etMaxout.Text, out runTime2) == true)
                        {
                            // The value is multiplied by ten and truncated to whole tenths:
                            // "12.34" becomes 123, and "400" becomes 4000, which is outside 0 to
                            // 3600 and rejected.
                            runTime = (int)(runTime2 * 10);
                            // Any parse or range failure is thrown to the catch below, which shows
                            // a single "enter correct data" alert.
                            if (runTime < 0 || runTime > 3600) throw new Exception();
                        }
                        else throw new Exception();
                    }
                    catch
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData), Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }

                    // Local copy of the validated value for the background task.
                    int sendTime = runTime;
                    Task.Run(() =>
                    {
                    // RCU devices take one command for the loop itself; the reply is not checked,
                    // and RunTime is neither updated nor saved on this path.
                    if (curtainModel.MixType == DeviceType.RCU)
                    {
                        Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelRunTime, curtainModel.SubnetID, curtainModel.DeviceID, new byte[] { curtainModel.LoopID, (byte)(sendTime / 256), (byte)(sendTime % 256) });
                    }
                    else
                    {
                        // Other devices take the same time on two channel indices, LoopID*2 and
                        // then LoopID*2-1, so LoopID 3 sends to channel 6 and then channel 5; the
                        // byte cast keeps only the low 8 bits.
                        for (int i = 0; i < 2; i++)
                        {
                            // The time is split into a high and a low byte: 3600 becomes 14 and
                            // 16, since 14*256+16 = 3600.
                            if (Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelRunTime, curtainModel.SubnetID, curtainModel.DeviceID, new byte[] { (byte)(curtainModel.LoopID * 2 - i), (byte)(sendTime / 256), (byte)(sendTime % 256) }) == null)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.OperationFailed), Language.StringByID(MyInternationalizationString.Close)).Show();
                                });
                                // The first failure stops the loop, so the second channel is not
                                // sent and the model is not saved.
                                return;
                            }
                            // The model is updated and saved only after both channels have
                            // answered.
                            if (i == 1)
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    curtainModel.RunTime = sendTime;
                                    FileUtils.SaveEquipmentMessage(curtainModel, curtainModel.LoopID.ToString());
                                });
                            }
                        }
                    }
                    });
                }
                else changeTime = etMaxout.Foucs = true;

            };

            #endregion

            #region  开合按钮
            // Caption above the three test buttons, aligned with the run-time label.
            Button txtMessageCommand = new Button()  //窗帘命令文本
            {
                Width = Application.GetRealWidth(394),
                Height = Application.GetRealHeight(64),
                X = txtMessageMaxout.X,
                Y = btnToMessages.Bottom + Application.GetRealHeight(60),
                TextID = MyInternationalizationString.CurtainTest,
                TextAlignment = TextAlignment.Center
            };
            fmlCurtain.AddChidren(txtMessageCommand);

            // The three control buttons are stored in fields rather than locals, so each click
            // handler can clear the other two.
            btnOpenCurtain = new Button()   //打开窗帘按钮
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(80),
                Y = txtMessageCommand.Bottom + Application.GetRealHeight(10),
                UnSelectedImagePath = "Curtain/CurtainOpen.png",
                SelectedImagePath = "Curtain/CurtainOpenSelected.png"

            };

            fmlCurtain.AddChidren(btnOpenCurtain);

            Button txtconmandOpen = new Button()   //打开窗帘按钮文本
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = btnOpenCurtain.X,
                Y = btnOpenCurtain.Bottom + Application.GetRealHeight(5),
                TextID=MyInternationalizationString.Open,
                TextColor=SkinStyle.Current.TextColor1
            };

            fmlCurtain.AddChidren(txtconmandOpen);


            btnStopCurtain = new Button()   //停止窗帘按钮
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(258),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainTimeOut.png",
                SelectedImagePath = "Curtain/CurtainTimeOutSelected.png"
            };

            fmlCurtain.AddChidren(btnStopCurtain);

            btnCloseCurtain = new Button()   //关闭窗帘按钮
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetMinRealAverage(124),
                X = Application.GetRealWidth(436),
                Y = btnOpenCurtain.Y,
                UnSelectedImagePath = "Curtain/CurtainClose.png",
                SelectedImagePath = "Curtain/CurtainCloseSelected.png"
            };

            fmlCurtain.AddChidren(btnCloseCurtain);

            Button txtconmandStop = new Button()   //停止窗帘按钮文本
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = btnStopCurtain.X,
                Y = txtconmandOpen.Y,
                TextID=MyInternationalizationString.Stop,
                TextColor=SkinStyle.Current.TextColor1
            };

            fmlCurtain.AddChidren(txtconmandStop);

            Button txtconmandColse = new Button()   //关闭窗帘按钮文本
            {
                Width = Application.GetMinRealAverage(124),
                Height = Application.GetRealHeight(30),
                X = btnCloseCurtain.X,
                Y = txtconmandOpen.Y,
                TextID=MyInternationalizationString.Close2,
                TextColor=SkinStyle.Current.TextColor1
            };
            fmlCurtain.AddChidren(txtconmandColse);
            #endregion

            #region 打开 关闭 暂停按钮点击事件
            // The selection changes right away, before the device answers, and is not reverted if
            // the command fails.
            btnOpenCurtain.MouseUpEventHandler += delegate
            {
                btnOpenCurtain.IsSelected = true;
                btnStopCurtain.IsSelected = false;
                btnCloseCurtain.IsSelected = false;
                // The enum is cast to a byte because ControlCurtain sends it as a raw payload
                // byte.
                ControlCurtain(curtainModel, (byte)CurtainStatus.Open);
            };

            btnStopCurtain.MouseUpEventHandler += delegate
            {
                btnStopCurtain.IsSelected = true;
                btnCloseCurtain.IsSelected = false;
                btnOpenCurtain.IsSelected = false;
                ControlCurtain(curtainModel, (byte)CurtainStatus.Pause);
            };

            btnCloseCurtain.MouseUpEventHandler += delegate
            {
                btnCloseCurtain.IsSelected = true;
                btnStopCurtain.IsSelected = false;
                btnOpenCurtain.IsSelected = false;
                ControlCurtain(curtainModel, (byte)CurtainStatus.Close);
            };

            #region 按下按钮设置窗帘控制模块状态
            // The initial selection comes from the stored status; a status other than Close, Open
            // or Pause leaves no button selected.
            if (curtainModel.Status == CurtainStatus.Close) btnCloseCurtain.IsSelected = true;
            else if (curtainModel.Status == CurtainStatus.Open) btnOpenCurtain.IsSelected = true;
            else if (curtainModel.Status == CurtainStatus.Pause) btnStopCurtain.IsSelected = true;
            #endregion
            #endregion
            #endregion

            #region 返回控制

            // Going back moves the parent page layout one page down.
            btnBackScene.MouseUpEventHandler += delegate  //编辑器返回主页设置
            {

                // The parent is expected to be a PageLayout; a different parent gives null here.
                PageLayout sc = this.Parent as PageLayout;
                sc.PageIndex--;

            };


            #endregion

            #endregion

        }

        #region 窗帘状态发生改变的方法
        /// <summary>
        /// Sends the loop ID and status byte to the device on a background task; if the device
        /// answers, curtainModel.Status takes the new value, and if not, an offline alert is shown.
        /// </summary>
        private static void ControlCurtain(CurtainModel curtainModel, byte status)
        {
            Task.Run(() =>
            {

                // This runs off the UI thread, so the button press returns without waiting for the
                // device reply.
                byte[] usefulBytes = Control.ControlBytesSendHasReturn(Command.UpdataCurtainModelStutas, curtainModel.SubnetID, curtainModel.DeviceID, new byte[] { curtainModel.LoopID, status });
                // The result is handled on the main thread, so curtainModel.Status is only written
                // there.
                Application.RunOnMainThread(() =>
                {
                    // A null reply leaves Status unchanged, even though the pressed button stays
                    // selected.
                    if (usefulBytes == null)
                    {
                        // This call is already on the main thread, so the alert is queued from
                        // there again before it shows.
                        Application.RunOnMainThread(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.TipEquipmentNotOnline), Language.StringByID(MyInternationalizationString.Close)).Show();
                        });
                    }
                    else curtainModel.Status = (CurtainStatus)status;
                });
            });
            #endregion
        }
        #endregion
    }
}
