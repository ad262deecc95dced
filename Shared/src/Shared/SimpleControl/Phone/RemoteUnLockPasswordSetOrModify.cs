/*
 * Builds the door-lock page for resetting or setting the remote unlock password, and which rows it
 * shows depends on whether doorLock.GetDoorLockPassword() returns null. The constructor stores the
 * lock and paints the background, and ShowShowUserRemoteUnLock must then be called to build the
 * title bar and rows. Tapping a row either removes this page and pushes RemoteUnLockPasswordReset
 * or RemoteUnlockPasswordSet onto UserMiddle.DevicePageView, or shows a two-second tip when the
 * action does not fit the current password state. ResetPassword builds a modal dialog that checks
 * the old password and stores a trimmed new one through the same lock.
 */
using System;
using Shared.IO;
namespace Shared.SimpleControl.Phone {
    public class RemoteUnLockPasswordSetOrModify : FrameLayout {
        /// <summary>
        /// Lock whose password is read when rows are built and tapped, and written by the reset
        /// dialog; it is passed on to whichever page a row opens.
        /// </summary>
        DoorLock doorLock;
        public RemoteUnLockPasswordSetOrModify(DoorLock doorLock) {
            this.doorLock = doorLock;
            this.BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// 显示设置或修改远程开锁密码界面
        /// </summary>
        public void ShowShowUserRemoteUnLock() {
            // The title bar sits below a 36-unit top strip and is 90 units tall, so the body below
            // starts at 126 units.
            FrameLayout title = new FrameLayout() {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };

            this.AddChidren(title);
            //添加 标题内容
            Button titleContent = new Button() {
                TextAlignment = TextAlignment.CenterMiddle,
                TextID = R.MyInternationalizationString.RemoteUnLockPasswordSetOrModify,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            title.AddChidren(titleContent);
            // The logo spans design x 486 to 640, at the right end of the bar.
            Button logoButton = new Button() {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left
            };
            title.AddChidren(logoButton);
            Button backButton = new Button() {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            title.AddChidren(backButton);
            // Back only detaches this page from its parent; it does not change any page index.
            backButton.MouseUpEventHandler += (sender, e) => {
                this.RemoveFromParent();
            };
            // A height of DesignHeight - 126 fills the screen under the 36 + 90 unit header.
            VerticalScrolViewLayout bodyScrolView = new VerticalScrolViewLayout() {
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = title.Bottom
            };
            this.AddChidren(bodyScrolView);
            //添加控件
            for(int i = 0 ;i<2;i++) {
                // Row i = 0 is reset and row i = 1 is set. When a password already exists, the
                // extra i++ at the end of the loop skips row 1, so only the reset row is built;
                // with no password both rows appear.
                FrameLayout view = new FrameLayout() {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                bodyScrolView.AddChidren(view);
                // The dot, label and arrow run left to right, and each X is taken from the
                // previous control's Right.
                Button btnPoint = new Button() {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Left
                };
                view.AddChidren(btnPoint);

                Button viewText = new Button() {
                    X = btnPoint.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(110),
                    TextAlignment = TextAlignment.LeftMiddle,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                view.AddChidren(viewText);
                // Only the label text differs between the two rows; the tap handler below decides
                // the behaviour from the row index.
                if (i == 0) {
                    viewText.TextID = R.MyInternationalizationString.ResetPassword;
                } else if(i ==1 ) {
                    viewText.TextID = R.MyInternationalizationString.SetPassword;
                }

                Button rightButton = new Button() {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    X = viewText.Right + Application.GetRealWidth(200),
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/RightSelected.png",
                    Gravity = Gravity.Left
                };
                view.AddChidren(rightButton);
                // A one-unit line at Y = Height - 1 separates the 110-unit rows.
                Button buttomLineButton = new Button() {
                    Y = view.Height - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                view.AddChidren(buttomLineButton);
                // Copy of i for the closure: the lambda captures the variable itself, and i keeps
                // changing (including the extra increment below), so reading i at tap time would
                // give the loop's final value instead of this row's index.
                int currentIndex = i;
                //View 添加事件
                EventHandler<MouseEventArgs> mouseEvent = (sender, e) => {
                    // Reset row: it only opens the reset page when a password exists; otherwise a
                    // tip under the tapped control says there is none.
                    if(currentIndex == 0) {
                        if(doorLock.GetDoorLockPassword() != null) {
                            this.RemoveFromParent();
                            RemoteUnLockPasswordReset remoteUnLockPasswordReset = new RemoteUnLockPasswordReset(doorLock);

                            UserMiddle.DevicePageView.AddChidren(remoteUnLockPasswordReset);
                            remoteUnLockPasswordReset.Show();
                            // The new page is appended to DevicePageView, and PageIndex is set to
                            // ChildrenCount - 1 so it becomes the visible page; with three
                            // children, index 2 is shown.
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        } else {
                            new Tip() {
                                MaxWidth = 150,
                                Text = Language.StringByID(R.MyInternationalizationString.NoPassword),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 2,
                            }.Show((View)sender);
                        }
                    } else if(currentIndex == 1) {
                        // The set row is the mirror case: it opens RemoteUnlockPasswordSet only
                        // while no password exists, and otherwise shows a tip that one already
                        // exists.
                        if(doorLock.GetDoorLockPassword() == null) {
                            this.RemoveFromParent();
                            RemoteUnlockPasswordSet remoteUnlockPasswordSet = new RemoteUnlockPasswordSet(doorLock);
                            UserMiddle.DevicePageView.AddChidren(remoteUnlockPasswordSet);
                            remoteUnlockPasswordSet.ShowDoorLockRemoteSetPassword();
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        } else {
                            new Tip() {
                                MaxWidth = 150,
                                Text = Language.StringByID(R.MyInternationalizationString.RemoteUnLockPasswordExist),
                                Direction = AMPopTipDirection.Down,
                                CloseTime = 2,
                            }.Show((View)sender);
                        }
                    }
                };
                // Attaching the handler to the row and all three of its children makes a tap
                // anywhere in the row behave the same.
                rightButton.MouseUpEventHandler += mouseEvent;
                btnPoint.MouseUpEventHandler += mouseEvent;
                view.MouseUpEventHandler += mouseEvent;
                viewText.MouseUpEventHandler += mouseEvent;

                // With a password present, i goes from 0 to 1 here and then to 2 in the for step,
                // which ends the loop after the reset row.
                if(doorLock.GetDoorLockPassword() != null) {
                    i++;
                }
            }  
        }

        /// <summary>
        /// Modal dialog for changing the password. The old text must equal the stored password
        /// exactly, and the new one must not be blank after trimming; on success the trimmed value
        /// goes to AddDoorLockPassword and the dialog closes.
        /// </summary>
        void ResetPassword() {
            Dialog dialog = new Dialog();


            // Opaque black 400 by 402 unit panel, centred in the dialog.
            FrameLayout bg = new FrameLayout() {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(402),
                BackgroundColor = 0xFF000000,
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.Center
            };
            dialog.AddChidren(bg);

            Button title = new Button() {
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.CenterMiddle,
                TextID = R.MyInternationalizationString.ResetPassword
            };
            bg.AddChidren(title);

            //输入旧密码
            EditText oldPassword = new EditText() {
                X = Application.GetRealWidth(30),
                Y = (title.Bottom + Application.GetRealHeight(25)),
                Height = Application.GetRealHeight(85),
                Width = Application.GetRealWidth(340),
                Gravity = Gravity.Bottom,
                TextSize = 15,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.PleaseEnterOldPassword),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.CenterMiddle,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1
            };
            bg.AddChidren(oldPassword);
            //输入新密码
            EditText newPassword = new EditText() {
                X = Application.GetRealWidth(30),
                Y = (oldPassword.Bottom + Application.GetRealHeight(25)),
                Height = Application.GetRealHeight(85),
                Width = Application.GetRealWidth(340),
                TextSize = 15,
                Gravity = Gravity.Bottom,
                UnSelectedImagePath = "Register/Register_Password_kuang.png",
                PlaceholderText = Language.StringByID(R.MyInternationalizationString.NewPassword),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextAlignment = TextAlignment.CenterMiddle,
                Radius = (uint)Application.GetRealHeight(0),
                TextColor = SkinStyle.Current.TextColor1
            };
            bg.AddChidren(newPassword);

            // The button strip is pinned to the bottom by placing it at bg.Height minus its own
            // 80-unit height.
            FrameLayout buttonArea = new FrameLayout() {
                Y = bg.Height - Application.GetRealHeight(80),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            bg.AddChidren(buttonArea);
            // Cancel (119) plus a 1-pixel split line plus save (280) span about the 400-unit panel
            // width.
            Button cancel = new Button() {
                Width = Application.GetRealWidth(119),
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                SelectedImagePath = "Item/PositioningDialogBack.png",

            };
            buttonArea.AddChidren(cancel);
            // Cancel closes without touching the lock.
            cancel.MouseUpEventHandler += (sender1, e1) => {
                dialog.Close();
            };

            Button splitLine = new Button() {
                Width = 1,
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = cancel.Right,
            };
            buttonArea.AddChidren(splitLine);
            Button save = new Button() {

                Width = Application.GetRealWidth(280),
                X = splitLine.Right,
                TextID = R.MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.CenterMiddle,
                Radius = 1,
            };
            buttonArea.AddChidren(save);
            save.MouseUpEventHandler += (sender, e) => {
                // The old password is compared as typed, without trimming, unlike the new one
                // below.
                if(oldPassword.Text != doorLock.GetDoorLockPassword()) {
                    new Tip() {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.OldPasswordIsError),
                        Direction = AMPopTipDirection.Down,
                        CloseTime = 2,
                    }.Show((View)sender);
                    return;
                }
                // Whitespace-only input counts as empty; for "  1234 " the value stored is "1234".
                if(string.IsNullOrEmpty(newPassword.Text.Trim())) {
                    new Tip() {
                        MaxWidth = 150,
                        Text = Language.StringByID(R.MyInternationalizationString.NewPasswordIsEmpty),
                        Direction = AMPopTipDirection.Down,
                        CloseTime = 2,
                    }.Show((View)sender);
                    return;
                }
                doorLock.AddDoorLockPassword(newPassword.Text.Trim());
                dialog.Close();
            };
            dialog.Show();


        }

    }
}
