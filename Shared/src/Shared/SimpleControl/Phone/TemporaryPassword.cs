/*
 * Shows and edits a door lock's temporary password, which is made of a valid time in minutes, a
 * number of uses and six single digits. Reading and writing use the same exchange with the lock. A
 * connection request returns a reply that supplies an eight-byte key. A command is then passed
 * through Security.Encryption with that key, and its reply goes through the same call before its
 * bytes are read. The constructor first builds the screen from the values already held in the
 * DoorLock, then starts a background read that updates the DoorLock, saves it and rebuilds the
 * screen, and then starts a thread that repeats that read every minute until Close interrupts it.
 * Confirming "generate" draws new digits, checks the inputs, sends the new settings and rereads
 * the lock after a success reply.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class TemporaryPassword : Dialog
    {
        /// <summary>
        /// Root of the screen. Each showSetTempPassword call empties it and fills it again, so
        /// rebuilding never stacks duplicate views.
        /// </summary>
        FrameLayout mainFrameLayout = new FrameLayout() { BackgroundColor = 0xFF3B3D3C };

        /// <summary>
        /// The lock whose values feed the placeholders and digit buttons. readStatus overwrites
        /// those values, and the send reads its SubnetID, DeviceID and PhysicsLoopID.
        /// </summary>
        DoorLock doorLock;

        /// <summary>
        /// The screen is built before the read starts, so it shows the stored values at once, and
        /// the read's result replaces them later through a rebuild on the main thread.
        /// </summary>
        public TemporaryPassword(DoorLock door_lock)
        {
            doorLock = door_lock;
            AddChidren(mainFrameLayout);
            showSetTempPassword();
            readStatus(door_lock);
            // This thread rereads the lock once a minute until the screen closes.
            th = new System.Threading.Thread(ThFun);
            th.Start();
        }

        /// <summary>
        /// Stops the refresh thread before the dialog itself closes.
        /// </summary>
        public override void Close()
        {
            // The interrupt ends the refresh thread's sleep, and with it the loop.
            th.Interrupt();
            base.Close();
        }

        /// <summary>
        /// Runs the whole read on a pool task so the UI thread never blocks on the lock's replies.
        /// When a reply is missing, the DoorLock and the screen keep their previous values.
        /// </summary>
        void readStatus(DoorLock door_lock)
        {
            Task.Run(() =>
            {
                // Opens the exchange with a one-byte payload. A null reply means the lock did not
                // answer, and the method then does nothing.
                var returnBytes = Control.ControlBytesSendHasReturn(Command.CreatConnection, door_lock.SubnetID, door_lock.DeviceID, new byte[] { 1 });
                
                if (returnBytes != null)
                {
                    var keys = new byte[8];
                    // Bytes 1 to 8 of the connection reply become the key for this exchange only,
                    // so the reply must hold at least nine bytes. Every read and every send asks
                    // for a fresh key.
                    Array.Copy(returnBytes, 1, keys, 0, 8);

                    // The plaintext is two command bytes followed by the lock's loop ID.
                    var bytes = new byte[] { 0x1F, 0x52, door_lock.PhysicsLoopID }; //读取临时密码

                    var encryptedBytes = Security.Encryption(keys, bytes);

                    var received = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected,
                        door_lock.SubnetID, door_lock.DeviceID, encryptedBytes);

                    if (received == null)
                    {
                        Application.RunOnMainThread(() => {  });
                        return;
                    }

                    // The reply goes through the same Security.Encryption call with the same key,
                    // and the result is read as plain bytes.
                    var bytes2 = Security.Encryption(keys, received);

                    
                    // The reply is read by fixed position: index 3 is the enable flag, 4 the use
                    // count, 5 and 6 the time's low and high bytes, and 7 to 12 the six digits. It
                    // must hold at least 13 bytes.
                    door_lock.Enable = bytes2[3].ToString();
                    door_lock.Times = bytes2[4].ToString();
                    door_lock.VailidTimeL = bytes2[5].ToString();
                    door_lock.VailidTimeH = bytes2[6].ToString();
                    door_lock.tempPasswordText1 = bytes2[7].ToString();
                    door_lock.tempPasswordText2 = bytes2[8].ToString();
                    door_lock.tempPasswordText3 = bytes2[9].ToString();
                    door_lock.tempPasswordText4 = bytes2[10].ToString();
                    door_lock.tempPasswordText5 = bytes2[11].ToString();
                    door_lock.tempPasswordText6 = bytes2[12].ToString();
                    // Each digit byte becomes its decimal text and the six texts are joined, so
                    // bytes 1, 2, 3, 4, 5, 6 give "123456".
                    door_lock.dynamicTempPassword = bytes2[7].ToString() + bytes2[8].ToString() + bytes2[9].ToString() + bytes2[10].ToString() + bytes2[11].ToString() + bytes2[12].ToString();
                    int HH = Convert.ToInt32(door_lock.VailidTimeH);
                    int LL = Convert.ToInt32(door_lock.VailidTimeL);
                    // The time is rebuilt from high and low bytes, the reverse of the send's
                    // split. For example, high 1 and low 44 give 1 * 256 + 44 = 300 minutes.
                    door_lock.VailidTime = Convert.ToInt32(HH * 256 + LL);
                    // The updated lock is saved under its loop ID, so the next screen opened for
                    // it starts from these values.
                    FileUtils.SaveEquipmentMessage(door_lock, door_lock.PhysicsLoopID.ToString());
                  
                    // The rebuild runs on the main thread because it creates and adds views.
                    Application.RunOnMainThread(() =>
                    {
                        showSetTempPassword();
                    });
                }
            });
        }

        /// <summary>
        /// Creates every view again from doorLock's current values. Because the input boxes are
        /// new, any text typed before a refresh is replaced by placeholders. The six digit fields
        /// are reassigned here, so the generate handler and the send always read the buttons
        /// currently on screen.
        /// </summary>
        void showSetTempPassword()
        {
            mainFrameLayout.RemoveAll();

            var topView = new FrameLayout() { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90), BackgroundColor = 0xFF1E1F20 };
            mainFrameLayout.AddChidren(topView);
            var titleText = new Button() { TextAlignment = TextAlignment.Center, TextID = R.MyInternationalizationString.UserTempPassword, TextSize = 19 };
            topView.AddChidren(titleText);

            var angelLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(544 - 58),
                UnSelectedImagePath = MainPage.LogoString
            };
            topView.AddChidren(angelLogo);

            var backButton = new Button() { Height = Application.GetRealHeight(90), Width = Application.GetRealWidth(85), UnSelectedImagePath = "Item/Back.png", SelectedImagePath = "Item/BackSelected.png", Gravity = Gravity.Left | Gravity.CenterVertical };
            topView.AddChidren(backButton);
            // Going back calls Close, which also stops the minute refresh.
            backButton.MouseUpEventHandler += (sender, e) => { Close(); };

            var lineBottomButton = new Button() { Height = 1, BackgroundColor = 0xFF000000, Y = topView.Height - 1 };
            topView.AddChidren(lineBottomButton);

            var bottomView = new FrameLayout() { Height = Application.GetRealHeight(Application.DesignHeight - 126 - 98), Y = topView.Bottom };
            mainFrameLayout.AddChidren(bottomView);

            var validTimeText = new Button() { X = Application.GetRealWidth(80), Y = Application.GetRealHeight(50), Width = Application.GetRealWidth(300), Height = Application.GetRealHeight(80), TextAlignment = TextAlignment.CenterVertical, Text = Shared.Language.StringByID(R.MyInternationalizationString.ValidTime) };
            bottomView.AddChidren(validTimeText);

            // The placeholder shows the lock's valid time and is also the value used when the box
            // is left empty.
            EditText inputMinText = new EditText() { X = Application.GetRealWidth(80), Y = validTimeText.Bottom + Application.GetRealHeight(4), Width = Application.GetRealWidth(450), Height = Application.GetRealHeight(100), PlaceholderText = doorLock.VailidTime.ToString(), PlaceholderTextColor = 0xFFC1C1C1, TextAlignment = TextAlignment.Center, BorderWidth = 1, Radius = 5, BorderColor = SkinStyle.Current.BorderColor };
            bottomView.AddChidren(inputMinText);

            var minChaoText = new Button() { Height = Application.GetRealHeight(50), Width = Application.GetRealWidth(100), X = inputMinText.Right, Y = Application.GetRealHeight(190), Text = Shared.Language.StringByID(R.MyInternationalizationString.Minute), TextAlignment = TextAlignment.CenterVertical, TextSize = 12 };
            bottomView.AddChidren(minChaoText);

            var alert1lmg = new Button() { Height = Application.GetRealHeight(40), Width = Application.GetRealWidth(40), X = Application.GetRealWidth(80), Y = inputMinText.Bottom + Application.GetRealHeight(18), UnSelectedImagePath = "DoorLockPic/door_lock_alert.png" };
            bottomView.AddChidren(alert1lmg);

            var alert1Text = new Button() { Width = Application.GetRealWidth(550), Height = Application.GetRealHeight(80), X = alert1lmg.Right + Application.GetRealWidth(8), Y = inputMinText.Bottom, Text = Shared.Language.StringByID(R.MyInternationalizationString.MaxValidTime), TextAlignment = TextAlignment.CenterVertical, TextSize = 10 };
            bottomView.AddChidren(alert1Text);

            var validCountText = new Button() { X = Application.GetRealWidth(80), Y = inputMinText.Bottom + Application.GetRealHeight(110), Width = Application.GetRealWidth(300), Height = Application.GetRealHeight(80), TextAlignment = TextAlignment.CenterVertical, Text = Shared.Language.StringByID(R.MyInternationalizationString.ValidCount) };
            bottomView.AddChidren(validCountText);

            // As with the time, the placeholder is the lock's stored use count and stands in for
            // an empty box.
            EditText inputCountText = new EditText() { Width = Application.GetRealWidth(450), Height = Application.GetRealHeight(100), X = Application.GetRealWidth(80), Y = validCountText.Bottom + Application.GetRealHeight(10), PlaceholderText = doorLock.Times, PlaceholderTextColor = 0xFFC1C1C1, TextAlignment = TextAlignment.Center, BorderWidth = 1, Radius = 5, BorderColor = SkinStyle.Current.BorderColor };
            bottomView.AddChidren(inputCountText);

            var ciText = new Button() { Height = Application.GetRealHeight(50), Width = Application.GetRealWidth(100), X = inputCountText.Right + Application.GetRealWidth(2), Y = Application.GetRealHeight(490), Text = Shared.Language.StringByID(R.MyInternationalizationString.Ci), TextAlignment = TextAlignment.CenterVertical, TextSize = 12 };
            bottomView.AddChidren(ciText);

            var alert2lmg = new Button() { Height = Application.GetRealHeight(40), Width = Application.GetRealWidth(40), X = Application.GetRealWidth(80), Y = inputCountText.Bottom + Application.GetRealHeight(18), UnSelectedImagePath = "DoorLockPic/door_lock_alert.png" };
            bottomView.AddChidren(alert2lmg);

            var alert2Text = new Button() { Width = Application.GetRealWidth(550), Height = Application.GetRealHeight(80), X = alert2lmg.Right + Application.GetRealWidth(8), Y = inputCountText.Bottom, Text = Shared.Language.StringByID(R.MyInternationalizationString.MaxValicCount), TextAlignment = TextAlignment.CenterVertical, TextSize = 10 };
            bottomView.AddChidren(alert2Text);

            var TempPswView = new FrameLayout() { Height = Application.GetRealHeight(350), Y = alert2lmg.Bottom + Application.GetRealHeight(90) };
            bottomView.AddChidren(TempPswView);

            //动态密码
            var dynamicPasswordText = new Button() { X = Application.GetRealWidth(80), Y = Application.GetRealHeight(10), Width = Application.GetRealWidth(300), Height = Application.GetRealHeight(80), TextAlignment = TextAlignment.CenterVertical, Text = Shared.Language.StringByID(R.MyInternationalizationString.DynamicTempPassword) };
            TempPswView.AddChidren(dynamicPasswordText);
            // The six digit buttons show the lock's digits until new ones are generated. Their
            // Text is later turned into bytes for the send, so it must stay a number from 0 to
            // 255.
            passwordText1 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, X = Application.GetRealWidth(70), Y = dynamicPasswordText.Bottom + Application.GetRealHeight(10), Text = doorLock.tempPasswordText1, TextSize = 28 };
            TempPswView.AddChidren(passwordText1);
            passwordText2 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, Y = Application.GetRealHeight(100), X = passwordText1.Right + Application.GetRealWidth(2), Text = doorLock.tempPasswordText2, TextSize = 28 };
            TempPswView.AddChidren(passwordText2);
            passwordText3 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, Y = Application.GetRealHeight(100), X = passwordText2.Right + Application.GetRealWidth(2), Text = doorLock.tempPasswordText3, TextSize = 28 };
            TempPswView.AddChidren(passwordText3);
            passwordText4 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, Y = Application.GetRealHeight(100), X = passwordText3.Right + Application.GetRealWidth(2), Text = doorLock.tempPasswordText4, TextSize = 28 };
            TempPswView.AddChidren(passwordText4);
            passwordText5 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, Y = Application.GetRealHeight(100), X = passwordText4.Right + Application.GetRealWidth(2), Text = doorLock.tempPasswordText5, TextSize = 28 };
            TempPswView.AddChidren(passwordText5);
            passwordText6 = new Button() { Height = Application.GetRealHeight(100), Width = Application.GetRealWidth(80), TextAlignment = TextAlignment.Center, Y = Application.GetRealHeight(100), X = passwordText5.Right + Application.GetRealWidth(2), Text = doorLock.tempPasswordText6, TextSize = 28 };
            TempPswView.AddChidren(passwordText6);

            var bottomViewV = new FrameLayout() { Height = Application.GetRealHeight(586 - 488), Y = Application.GetRealHeight(Application.DesignHeight - 95) };
            mainFrameLayout.AddChidren(bottomViewV);

            var passwdButton = new Button() { Height = Application.GetRealHeight(1), BackgroundColor = 0xFF000000 };
            bottomViewV.AddChidren(passwdButton);

            //生成临时密码
            var button1 = new Button() { Y = passwdButton.Bottom, Height = Application.GetRealHeight(97), TextID = R.MyInternationalizationString.GenerateTemporaryPassword, TextSize = 15, BackgroundColor = 0xFF121212, SelectedBackgroundColor = 0xFFFC5806 };
            bottomViewV.AddChidren(button1);
            // Nothing changes until the user confirms the alert. Cancel returns with the screen as
            // it was.
            button1.MouseUpEventHandler += (sender, e) =>
             {
                 var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.GenerateTemporaryDynamicPasswordAgain), Language.StringByID(R.MyInternationalizationString.cancel), Language.StringByID(R.MyInternationalizationString.confirm));
                 alert.ResultEventHandler += (sender1, e1) =>
                 {
                     if (e1)
                     {
                         int passwordValidCount;
                         int passwrodValidTime;
                         // New digits are drawn and shown before the limits are checked. A
                         // rejected count or time still leaves the new digits on screen, but they
                         // are not sent.
                         button1_Click(sender, e);
                         // An empty box falls back to the placeholder, meaning the value last read
                         // from the lock.
                         if (string.IsNullOrEmpty(inputMinText.Text))
                         {
                             passwrodValidTime = Convert.ToInt32(inputMinText.PlaceholderText);
                         }
                         else if (!int.TryParse(inputMinText.Text, out passwrodValidTime))
                         {
                             // Text that is not a whole number is refused below as out of range,
                             // as is the count's, which TryParse leaves at 0.
                             passwrodValidTime = -1;
                         }
                         if (string.IsNullOrEmpty(inputCountText.Text))
                         {
                             passwordValidCount = Convert.ToInt32(inputCountText.PlaceholderText);
                         }
                         else
                         {
                             int.TryParse(inputCountText.Text, out passwordValidCount);
                         }

                         // The lock takes 1 to 15 uses. Zero, negative or larger counts end the
                         // handler with a tip, and nothing is sent.
                         if (passwordValidCount > 15 || passwordValidCount < 1)
                         {
                             new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.MaxValicCount), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                             return;
                         }
                         // The frame carries the valid time in two bytes, so it must be 0 to 65535
                         // minutes. Values outside that range stop here too.
                         if (passwrodValidTime > 65535 || passwrodValidTime < 0)
                         {
                             new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.MaxValidTime), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                             return;
                         }
                     
                         // The exchange runs off the UI thread. It waits six seconds and then
                         // opens a fresh connection for its own key.
                         Task.Run(() =>
                         {
                        System.Threading.Thread.Sleep(6000);    //间隔
                            var returnBytes = Control.ControlBytesSendHasReturn(Command.CreatConnection, doorLock.SubnetID, doorLock.DeviceID, new byte[] { 1 });
                             if (returnBytes != null)
                             {
                                 Utlis.WriteLine("send:" + returnBytes.ToString());
                                 var keys = new byte[8];
                                 // As in readStatus, the key is bytes 1 to 8 of the connection
                                 // reply.
                                 Array.Copy(returnBytes, 1, keys, 0, 8);
                                 // The frame carries the use count, the valid time as low then
                                 // high byte, and the six digits. For example, 300 minutes gives
                                 // 300 % 256 = 44 and 300 / 256 = 1. The checks above keep the
                                 // count and the time within a byte and two bytes.
                                 var bytes = new byte[] { 0x1F, 0x54, doorLock.PhysicsLoopID, 0x01, Convert.ToByte(passwordValidCount), Convert.ToByte(passwrodValidTime % 256), Convert.ToByte(passwrodValidTime / 256), Convert.ToByte(passwordText1.Text), Convert.ToByte(passwordText2.Text), Convert.ToByte(passwordText3.Text), Convert.ToByte(passwordText4.Text), Convert.ToByte(passwordText5.Text), Convert.ToByte(passwordText6.Text) };
                                 var encryptedBytes = Security.Encryption(keys, bytes);
                                 var received = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected, doorLock.SubnetID, doorLock.DeviceID, encryptedBytes);
                                 if (received == null)
                                 {
                                     // The tip is anchored to the tapped button, so sender must be a
                                     // View.
                                     Application.RunOnMainThread(() => { new Tip() { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.TargetsSetFail), Direction = AMPopTipDirection.Left, CloseTime = 2 }.Show((View)sender); });
                                     return;
                                 }
                                 // The reply is decoded with the same call and key that encoded
                                 // the request.
                                 var decryptedBytes = Security.Encryption(keys, received);
                                 var type = decryptedBytes[2];
                                 // Only a type byte of 0xF8 at index 2 counts as success. Any
                                 // other value shows nothing, and the screen keeps the new digits.
                                 if (type == 0xf8)
                                 {
                                     Application.RunOnMainThread(() => { new Tip() { MaxWidth = 150, Text = Language.StringByID(R.MyInternationalizationString.SetSuccessfully), Direction = AMPopTipDirection.Left, CloseTime = 2 }.Show((View)sender); });

                                     // Rereading after success makes the screen and the saved copy
                                     // reflect what the lock now holds.
                                     readStatus(doorLock);
                                 }
                             }
                         });
                     }
                 };
                 alert.Show();
             };

        }

        /// <summary>
        /// The body of the refresh thread. readStatus only queues a task, so each pass waits a full
        /// minute without waiting for the lock's reply. The Interrupt from Close breaks the sleep
        /// with an exception, and the empty catch then ends the thread.
        /// </summary>
        void ThFun()
        { 
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(60000);    //延时间隔
                    readStatus(doorLock);
                }
            }
            catch { }
        }

        /// <summary>
        /// Fills an array of num values drawn from minValue up to, but not including, maxValue.
        /// Each draw goes through getNum against the slots filled so far and against the unfilled
        /// slots, which still hold 0.
        /// </summary>
        public int[] getRandomNum(int num, int minValue, int maxValue)
        {
            Random ra = new SecureRandom();
            int[] arrNum = new int[num];
            int tmp = 0;
            for (int j = 0; j <= num - 1; j = j + 1)
            {
                tmp = ra.Next(minValue, maxValue);
                arrNum[j] = getNum(arrNum, tmp, minValue, maxValue, ra);
            }

            return arrNum;
        }
        /// <summary>
        /// Scans arrNum for tmp. On each match it replaces tmp with a new draw from ra and goes on
        /// scanning from the next index. It returns tmp as it stands after the last index.
        /// </summary>
        public int getNum(int[] arrNum, int tmp, int minValue, int maxValue, Random ra)
        {
            for (int i = 0; i <= arrNum.Length - 1; i = i + 1)
            {
                if (arrNum[i] == tmp)
                {
                    tmp = ra.Next(minValue, maxValue);
                    getNum(arrNum, tmp, minValue, maxValue, ra);
                }
            }
            return tmp;
        }
        /// <summary>
        /// Draws six values with an exclusive upper bound of 10, so each is a single digit from 0
        /// to 9. They go straight onto the buttons, which is where the send reads them from.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int[] arrNum = getRandomNum(6, 0, 10);
            passwordText1.Text = arrNum[0].ToString();
            passwordText2.Text = arrNum[1].ToString();
            passwordText3.Text = arrNum[2].ToString();
            passwordText4.Text = arrNum[3].ToString();
            passwordText5.Text = arrNum[4].ToString();
            passwordText6.Text = arrNum[5].ToString();
        }

        /// <summary>
        /// Overrides only Next(int, int). The other Random methods still come from the base
        /// generator, but getRandomNum only calls this overload.
        /// </summary>
        class SecureRandom : Random
        {
            readonly System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();

            public override int Next(int minValue, int maxValue)
            {
                // An empty or inverted range has no values to pick from, so minValue is returned
                // as it is.
                if (minValue >= maxValue)
                {
                    return minValue;
                }
                // The difference is taken in long so that ranges wider than int.MaxValue do not
                // overflow before the cast to uint.
                uint range = (uint)((long)maxValue - minValue);
                // Rejection sampling: only values below the largest multiple of range are kept, so
                // every result is equally likely. For range 10, uint.MaxValue % 10 = 5, so limit
                // is 4294967290, and each digit gets exactly 429496729 of the accepted values.
                uint limit = uint.MaxValue - uint.MaxValue % range;
                var buffer = new byte[4];
                uint value;
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
                // The value is below limit, so value % range is evenly spread over 0 to range - 1
                // and is then shifted up by minValue.
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// The six digit buttons are created by showSetTempPassword and read by button1_Click and
        /// by the send.
        /// </summary>
        private Button passwordText1;
        private Button passwordText2;
        private Button passwordText3;
        private Button passwordText4;
        private Button passwordText5;
        private Button passwordText6;
        /// <summary>
        /// This field is static, so all instances share it, and it holds whichever dialog's refresh
        /// thread was started last. Close interrupts that thread.
        /// </summary>
        private static System.Threading.Thread th;
        private TemporaryPassword obj;
    }
}
