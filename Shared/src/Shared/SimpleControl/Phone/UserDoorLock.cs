/*
 * Builds a door-lock menu screen: a header strip with a title, a logo and a back button, above a
 * scrolling list of menu rows. Each row gets its label from its loop index. One mouse-up handler
 * is attached to the row and to every part of it, so a tap anywhere on the row opens the page for
 * that entry. Most entries create a page for the same DoorLock, add it to
 * UserMiddle.DevicePageView, call its show method and then select it by PageIndex. The constructor
 * only sets the background, so ShowDoorLockRoom must be called to build the content.
 */
using System;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserDoorLock : FrameLayout
    {
        public UserDoorLock()
        {
            // Nothing else is built here; an instance stays an empty colored frame until
            // ShowDoorLockRoom is called.
            BackgroundColor = SkinStyle.Current.MainColor;
        }

        public void ShowDoorLockRoom(DoorLock doorLock)
        {
            // The header starts 36 design units down and is 90 tall, so its Bottom is at 126. The
            // list below starts there and is DesignHeight - 126 tall, so together they fill the
            // design height.
            var coverView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(coverView);

            var headerTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.Menu,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            coverView.AddChidren(headerTitle);

            var logoImage = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            coverView.AddChidren(logoImage);

            var backImage = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left
            };
            coverView.AddChidren(backImage);
            // Back removes only this view from its parent. Pages that rows have already pushed
            // onto DevicePageView stay there.
            backImage.MouseUpEventHandler += (sender, e) =>
             {
                 RemoveFromParent();
             };

            // Y is taken from coverView.Bottom, so the header's Y and Height must be set before
            // this line runs.
            var currentScrolView = new VerticalScrolViewLayout()
            {
                Y = coverView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 126),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            AddChidren(currentScrolView);

            // Indices 0 to 6 map to fixed menu entries; index 3 is skipped, so only six rows are
            // built and the handler never sees 3.
            for (int i = 0; i < 7; i++)
            {
                if (i == 3)
                {
                    continue;
                }

                var viewItem = new FrameLayout()
                {
                    Height = Application.GetRealHeight(110),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                currentScrolView.AddChidren(viewItem);

                // Both width and height are scaled with GetRealHeight, which keeps the dot square
                // even when horizontal and vertical scaling differ.
                var pointImage = new Button()
                {
                    Width = Application.GetRealHeight(13),
                    Height = Application.GetRealHeight(13),
                    X = Application.GetRealWidth(40),
                    UnSelectedImagePath = "Item/Point.png",
                    SelectedImagePath = "Item/PointSelected.png",
                    Gravity = Gravity.Left,
                };
                viewItem.AddChidren(pointImage);

                var textButton = new Button()
                {
                    X = pointImage.Right + Application.GetRealWidth(20),
                    Width = Application.GetRealWidth(300),
                    Height = Application.GetRealHeight(110),
                    TextAlignment = TextAlignment.CenterLeft,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                viewItem.AddChidren(textButton);

                if (i == 0)
                {
                    textButton.TextID = MyInternationalizationString.RemotelyUnlock;
                }
                else if (i == 1)
                {
                    textButton.TextID = MyInternationalizationString.UserManagement;
                }
                else if (i == 2)
                {
                    textButton.TextID = MyInternationalizationString.UnlockRecord;
                }
                else if (i == 4)
                {
                    textButton.TextID = MyInternationalizationString.SystemSetting;
                }
                else if (i == 5)
                {
                    textButton.TextID = MyInternationalizationString.UserTempPassword;
                }
                else if (i == 6)
                {
                    textButton.TextID = MyInternationalizationString.SceneAlarmSetting;
                }

                var rightImage = new Button()
                {
                    Width = Application.GetRealWidth(28),
                    Height = Application.GetRealHeight(40),
                    X = textButton.Right + Application.GetRealWidth(200),
                    UnSelectedImagePath = "Item/Right.png",
                    SelectedImagePath = "Item/RightSelected.png",
                    Gravity = Gravity.Left,
                };
                viewItem.AddChidren(rightImage);

                // The separator is 1 pixel tall and sits on the row's last pixel line (row height
                // minus 1), so it draws as a bottom border without overlapping the next row.
                var lineView = new Button()
                {
                    Y = viewItem.Height - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.LineColor,
                };
                viewItem.AddChidren(lineView);

                // C# shares one for-loop variable across all iterations. Capturing i directly
                // would make every handler see 7, the value after the loop ends, so no entry would
                // match.
                int currentIndex = i;
                EventHandler<MouseEventArgs> onMouseUpClickHandler = (sender, e) =>
                {
                    if (currentIndex == 0)
                    {
                        // The first-time page opens only when no password is stored and the lock
                        // is not a converter. A converter lock with no password, or any lock with
                        // a password, goes to the regular remote-unlock page.
                        if (doorLock.GetDoorLockPassword() == null && !doorLock.isDoorLockConverter)
                        {
                            var firstRemoteUnlock = new FirstRemoteUnlock(doorLock);
                            UserMiddle.DevicePageView.AddChidren(firstRemoteUnlock);
                            firstRemoteUnlock.ShowDoorLockRoom();
                            // After AddChidren, the new page is the last child, so ChildrenCount -
                            // 1 selects it. For example, with 2 pages already present the count
                            // becomes 3 and PageIndex is set to 2. The page's show method runs
                            // before this switch.
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        }
                        else
                        {
                            var remotelyUnlock = new RemotelyUnlock(doorLock);
                            UserMiddle.DevicePageView.AddChidren(remotelyUnlock);
                            remotelyUnlock.ShowUserRemoteUnLock();
                            UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                        }
                    }
                    else if (currentIndex == 1)
                    {
                        var doorLockUserMangement = new DoorLockUserMangement(doorLock);
                        UserMiddle.DevicePageView.AddChidren(doorLockUserMangement);
                        doorLockUserMangement.ShowUserManagement();
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;

                    }
                    else if (currentIndex == 2)
                    {
                        var doorLockRecord = new DoorLockRecord(doorLock);
                        UserMiddle.DevicePageView.AddChidren(doorLockRecord);
                        doorLockRecord.Show();
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }
                    else if (currentIndex == 4)
                    {
                        var doorLockSystemSetting = new DoorLockSystemSetting(doorLock);
                        UserMiddle.DevicePageView.AddChidren(doorLockSystemSetting);
                        doorLockSystemSetting.ShowUserRemoteUnLock();
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }
                    else if (currentIndex == 5)
                    {
                        // Unlike the other entries, this page is not added to DevicePageView and
                        // PageIndex is not changed; only its Show is called.
                        new TemporaryPassword(doorLock).Show();
                    }
                    else if (currentIndex == 6)
                    {
                        var doorLockAlarmScene = new DoorLockAlarmScene(doorLock);
                        UserMiddle.DevicePageView.AddChidren(doorLockAlarmScene);
                        doorLockAlarmScene.DoorLockAlarmSceneShow();
                        UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    }
                };

                // The same delegate is attached to all four controls, so a tap on the arrow, the
                // dot, the row background or the label gives the same result.
                rightImage.MouseUpEventHandler += onMouseUpClickHandler;
                pointImage.MouseUpEventHandler += onMouseUpClickHandler;
                viewItem.MouseUpEventHandler += onMouseUpClickHandler;
                textButton.MouseUpEventHandler += onMouseUpClickHandler;
            }
        }
    }
}
