/*
 * Shows a temporary-password page for a door lock and, in the background, reads the lock's
 * temporary-password state to show how many uses remain. The read has two steps. First, bytes 1 to
 * 8 of a connection command's reply become a key buffer. Second, an encrypted request built with
 * that buffer is sent, and its reply is passed through the same encryption call and unpacked into
 * the lock's Enable, Times and valid-time fields. A static field refers to the open page until its
 * back button clears it.
 */
using System;
using System.Threading.Tasks;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// 临时密码显示页面
    /// </summary>
    public class GenerateTempPasswordResult : Dialog
    {
        /// <summary>
        /// Refers to the most recently constructed page; it is set in the constructor and cleared
        /// by the back button.
        /// </summary>
        public static GenerateTempPasswordResult curView;
        private FrameLayout middleLayout;
        private DoorLock doorLock;
        /// <summary>
        /// Label for the remaining-use count, created in showUserTempPassword, which runs before
        /// readStatus can post text to it.
        /// </summary>
        private Button btnPass;

        public GenerateTempPasswordResult(DoorLock door_lock)
        {
            doorLock = door_lock;
            curView = this;
            BackgroundColor = 0xFF3B3D3C;
            showUserTempPassword();
            // The status read starts after the UI is built; its results go into the lock fields,
            // and the remaining uses into the label that shows them.
            readStatus(door_lock);
        }
        private void readStatus(DoorLock door_lock)
        {
            Task.Run(() =>
            {
                // The connection request carries the single byte 1; a null reply ends the task
                // without any message, and the label keeps its starting text.
                byte[] bytes = Control.ControlBytesSendHasReturn(Command.CreatConnection, door_lock.SubnetID, door_lock.DeviceID, new byte[] { 1 });
                if (bytes != null)
                {
                    byte[] buffer = new byte[8];
                    // Copies the eight bytes at offsets 1 to 8 of the reply, so the reply must be
                    // at least 9 bytes; this buffer is used for both encryption calls.
                    Array.Copy(bytes, 1, buffer, 0, 8);
                    byte[] new_security = new byte[] { 0x1f, 0x52, door_lock.PhysicsLoopID };
                    // The request is a three-byte block ending with the physics loop ID, encrypted
                    // with the buffer from the first reply.
                    byte[] security_bytes = Security.Encryption(buffer, new_security);
                    byte[] data = Control.ControlBytesSendHasReturn(Command.SendEncryptionAfterConnected, door_lock.SubnetID, door_lock.DeviceID, security_bytes);
                    // A missing reply to the second command shows an offline alert on the main
                    // thread and stops, leaving the lock fields unchanged.
                    if (data == null)
                    {
                        Application.RunOnMainThread(new Action(() =>
                        {
                            new Alert(Language.StringByID(MyInternationalizationString.Tip), "设备不在线", Language.StringByID(MyInternationalizationString.Close)).Show();
                        }));
                        return;
                    }
                    byte[] result = Security.Encryption(buffer, data);
                    // Bytes 3 to 6 of the decrypted result are stored as decimal strings; for
                    // example, a value of 5 at offset 4 sets Times to "5".
                    door_lock.Enable = result[3].ToString();
                    door_lock.Times = result[4].ToString();
                    door_lock.VailidTimeH = result[5].ToString();
                    door_lock.VailidTimeL = result[6].ToString();
                    // The lock fields are written on the pool thread, and only the label update is
                    // posted to the main thread.
                    Application.RunOnMainThread(new Action(() =>
                    {
                        btnPass.Text = "您有" + door_lock.Times + "次机会";
                    }));
                }
            });
        }

        /// <summary>
        /// 显示临时密码页面
        /// </summary>
        private void showUserTempPassword()
        {
            #region 1、标题栏－

            FrameLayout titileLayout = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = 0xFF1E1F20
            };
            AddChidren(titileLayout);
            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.UserTempPassword,
                TextSize = 19
            };
            titileLayout.AddChidren(btnTitle);
            Button btnLogo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnLogo);
            Button btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.CenterVertical
            };
            titileLayout.AddChidren(btnBack);
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                Close();
                // Cleared after Close so the static field no longer refers to the closed page.
                curView = null;
            };
            Button btnTitleDown = new Button()
            {
                Height = 1,
                BackgroundColor = 0xFF000000,
                Y = titileLayout.Height - 1
            };
            titileLayout.AddChidren(btnTitleDown);

            #endregion

            #region 2、中间显示区内容
            // Fills the space below the title bar: the design height less the 36-unit offset and
            // the 90-unit bar.
            middleLayout = new FrameLayout()
            {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                Y = titileLayout.Bottom
            };
            AddChidren(middleLayout);
            //显示临时密码的界面
            Button btntxtK = new Button()
            {
                X = Application.GetRealWidth(25),
                Gravity = Gravity.CenterVertical,
                Y = Application.GetRealHeight(780),
                Height = Application.GetRealHeight(100),
                Text = "aaaaaaaaaaa"
            };
            middleLayout.AddChidren(btntxtK);
            //修改按钮
            Button btnEditPassWord = new Button()
            {
                X = Application.GetRealWidth(85),
                Y = Application.GetRealHeight(780),
                Width = Application.GetRealWidth(80),
                Height = Application.GetRealHeight(80),
                UnSelectedImagePath = "Item/Editor.png",
                SelectedImagePath = "Item/EditorSelected.png"
            };
            middleLayout.AddChidren(btnEditPassWord);
            // Placed at Y 780 beside the edit button; readStatus replaces its starting text with
            // the lock's Times value once the read succeeds.
            btnPass = new Button()
            {
                Width = Application.GetRealWidth(542),
                Height = LayoutParams.MatchParent,
                TextAlignment = TextAlignment.Left,
                X = btnEditPassWord.Right + Application.GetRealWidth(15),
                Y = Application.GetRealHeight(780),
                Text = "您有2次机会"
            };
            middleLayout.AddChidren(btnPass);
            #endregion
        }
    }
}
