/*
 * Builds the room list screen and the dialogs that add, edit, delete and restyle rooms.
 * ShowRoomList draws a header and one card per path in Room.FilePathList into
 * UserMiddle.RoomBodyView; it skips the favorite room and deletes files that fail to load. Tapping
 * a card opens a UserRoom page in UserMiddle.RoomPageView. The plus button and each card's edit
 * icon open AddOrUpdateRoom, passing an action that calls UserMiddle.ShowRoomsView so the list is
 * rebuilt after a save or delete. Rooms are keyed by file name "Room_" plus the trimmed room name.
 * UpdateFavoriteRoom edits only the favorite room's image and saves it under Room.FavoriteRoom.
 */
using System;
using System.Collections.Generic;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public static class UserRooms
    {
        /// <summary>
        /// Appends to UserMiddle.RoomBodyView without clearing it. The header is built before the
        /// null check, so with no file list only the header appears.
        /// </summary>
        public static void ShowRoomList()
        {
            //个人中心
            var userCenter = new FrameLayout
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
                Width = Application.GetRealWidth(640),
            };
            UserMiddle.RoomBodyView.AddChidren(userCenter);

            var userLogo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                UnSelectedImagePath = MainPage.LogoString
            };
            userCenter.AddChidren(userLogo);
            // Tapping the logo runs the remote-link check with the current internet status.
            userLogo.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                EquipmentPublicClass.CheckLinkRemote(UserConfig.Instance.internetStatus, true);
            };
            var userLogoText = new Button
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetMinReal(90),
                TextID = R.MyInternationalizationString.Rooms,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.CenterVertical,
                TextAlignment = TextAlignment.CenterHorizontal,
                TextSize = 20
            };
            userCenter.AddChidren(userLogoText);

            var btnAdd = new Button
            {
                Width = Application.GetRealWidth(55),
                Height = Application.GetRealHeight(55),
                UnSelectedImagePath = "Item/+.png",
                SelectedImagePath = "Item/+.png",
                Y = Application.GetRealHeight(17),
                X = Application.GetRealWidth(560)
            };
            userCenter.AddChidren(btnAdd);

            // Shared refresh callback: the add and edit dialogs invoke it after a successful save
            // or delete so the list is redrawn.
            Action action = () =>
            {
                UserMiddle.ShowRoomsView();
            };
            btnAdd.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                AddOrUpdateRoom(action);
            };

            if (Room.FilePathList == null)
                return;

            //房间
            VerticalScrolViewLayout verticalScrolViewLayout = new VerticalScrolViewLayout
            {
                Y = Application.GetRealHeight(126),
                Height = Application.GetRealHeight(Application.DesignHeight - 126 - UserMiddle.userMenuItemHeight)
            };
            UserMiddle.RoomBodyView.AddChidren(verticalScrolViewLayout);

            foreach (var roomFilePath in Room.FilePathList)
            {
                // The favorite room is kept out of the list; it is edited through
                // UpdateFavoriteRoom.
                if (roomFilePath == Room.FavoriteRoom)//我的最爱
                    continue;

                var room = Room.GetRoomByFilePath(roomFilePath);
                // A path that cannot be loaded as a room has its file deleted, and no card is
                // drawn for it.
                if (room == null)
                {
                    FileUtils.DeleteFile(roomFilePath);
                    continue;
                }
                FrameLayout frameBody = new FrameLayout()
                {
                    Height = MainPage.GetDesignHeight(360),
                    BackgroundImagePath = room.BackGroundImage
                };
                verticalScrolViewLayout.AddChidren(frameBody);

                FrameLayout frameSection = new FrameLayout()
                {
                    Height = MainPage.GetDesignHeight(90),
                    BackgroundColor = SkinStyle.Current.Black50Transparent
                };
                frameBody.AddChidren(frameSection);

                Button btnScene = new Button
                {
                    X = Application.GetRealWidth(30),
                    Width = Application.GetRealWidth(500),
                    Text = room.Name,
                    TextAlignment = TextAlignment.BaseLine,
                    TextColor = SkinStyle.Current.TextColor1,
                };
                frameSection.AddChidren(btnScene);

                Button btnScheduleSetup = new Button
                {
                    X = btnScene.Right,
                    Gravity = Gravity.CenterRight,
                    Width = Application.GetRealWidth(70),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png"
                };
                frameSection.AddChidren(btnScheduleSetup);

                btnScheduleSetup.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    // Each loop pass has its own roomFilePath, so every edit icon opens the dialog
                    // for its own room.
                    AddOrUpdateRoom(action, roomFilePath);

                };

                frameBody.MouseUpEventHandler += (object sender, MouseEventArgs e) =>//scenes setting
                {
                    // A new UserRoom is created on every tap and added to RoomPageView. Setting
                    // PageIndex to 1 then shows it.
                    var userRooms = new UserRoom();
                    UserMiddle.RoomPageView.AddChidren(userRooms);
                    userRooms.InitRoomView(roomFilePath);
                    UserMiddle.RoomPageView.PageIndex = 1;
                };
                //scenes gap

                Button btnScenesGap = new Button
                {
                    Height = Application.GetRealHeight(10),
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                verticalScrolViewLayout.AddChidren(btnScenesGap);
            }
        }

        /// <summary>
        /// Add or edit dialog. If the path does not load a room, a fresh Room is used and the
        /// dialog acts as "add". A non-empty path switches the title to ChangeInformation and adds
        /// a Delete button. The action runs only after a successful save or a confirmed delete.
        /// </summary>
        public static void AddOrUpdateRoom(Action action, string roomFilePath = "")
        {
            // With the default empty path this is expected to yield null, which leads to a new
            // Room below.
            var room = Room.GetRoomByFilePath(roomFilePath);
            if (room == null)
            {
                room = new Room();
            }

            var dialog = new Dialog();
            FrameLayout evenFrameLayout = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetMinRealAverage(520),
                Height = Application.GetMinRealAverage(800),
                Gravity = Gravity.CenterHorizontal,
                Radius = 5,
                BorderWidth = 0,
                BorderColor = SkinStyle.Current.Transparent,
            };
            dialog.AddChidren(evenFrameLayout);

            var textViewTimeName = new Button
            {
                Width = Application.GetMinRealAverage(520),
                Height = Application.GetMinRealAverage(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = R.MyInternationalizationString.AddNewRoom,
                TextAlignment = TextAlignment.CenterHorizontal,
                Gravity = Gravity.CenterVertical,
                TextColor = SkinStyle.Current.DialogTextColor,
            };
            evenFrameLayout.AddChidren(textViewTimeName);

            var btnRoomName = new Button
            {
                Gravity = Gravity.CenterVertical,
                Y = Application.GetMinRealAverage(85),
                Width = Application.GetMinRealAverage(450),
                Height = Application.GetMinRealAverage(50),
                TextID = R.MyInternationalizationString.RoomName,
                TextAlignment = TextAlignment.BaseLine,
                TextColor = SkinStyle.Current.TextColor,
            };
            evenFrameLayout.AddChidren(btnRoomName);

            var etNameBox = new EditText
            {
                Gravity = Gravity.CenterVertical,
                Y = btnRoomName.Bottom + Application.GetMinRealAverage(10),
                Width = Application.GetMinRealAverage(450),
                Height = Application.GetMinRealAverage(60),
                TextAlignment = TextAlignment.BaseLine,
                Radius = 5,
                BorderColor = SkinStyle.Current.ButtonColor,
                BorderWidth = 1,
                Text = room.Name,
                TextColor = SkinStyle.Current.TextColor,
            };
            evenFrameLayout.AddChidren(etNameBox);

            // Pressing Enter in the name box only hides the soft keyboard; it does not save.
            etNameBox.EditorEnterAction += (obj) =>
            {
                Application.HideSoftInput();
            };

            var btnLocalNotificationView = new Button
            {
                Gravity = Gravity.CenterVertical,
                Y = etNameBox.Bottom + Application.GetMinRealAverage(10),
                Width = Application.GetMinRealAverage(450),
                Height = textViewTimeName.Height,
                TextID = R.MyInternationalizationString.Icon,
                TextAlignment = TextAlignment.BaseLine,
                TextColor = SkinStyle.Current.TextColor,
            };
            evenFrameLayout.AddChidren(btnLocalNotificationView);

            // Wraps the preview image and the two photo buttons, which sit side by side in
            // frameLayoutBase.
            var verticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Gravity = Gravity.CenterVertical,
                Y = btnLocalNotificationView.Y + btnLocalNotificationView.Height + Application.GetMinRealAverage(5),
                Width = Application.GetMinRealAverage(450),
                Height = Application.GetMinRealAverage(200)
            };

            var frameLayoutBase = new FrameLayout
            {
                X = 0,
                Width = btnLocalNotificationView.Width,
                Height = Application.GetMinRealAverage(200)
            };
            verticalScrolViewLayout.AddChidren(frameLayoutBase);
            evenFrameLayout.AddChidren(verticalScrolViewLayout);


            var btnBG = new Button
            {
                Width = Application.GetMinRealAverage(270),
                Height = FrameLayout.LayoutParams.MatchParent,
                UnSelectedImagePath = room.BackGroundImage
            };
            frameLayoutBase.AddChidren(btnBG);
            // Fills the width left beside the 270-wide preview. It takes half the frame height so
            // the take and choose buttons stack with a 2-unit line between them.
            var btnTakePhoto = new Button
            {
                Width = frameLayoutBase.Width - btnBG.Width,
                Height = frameLayoutBase.Height / 2,
                TextID = R.MyInternationalizationString.TakePhoto,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right
            };
            frameLayoutBase.AddChidren(btnTakePhoto);
            // pictureId is captured by both photo handlers and replaced with a new Guid on every
            // tap, so each picture is stored under a fresh name.
            var pictureId = Guid.NewGuid();
            btnTakePhoto.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                pictureId = Guid.NewGuid();
                Camera.TakePicture((obj) =>
               {
                   // A null result means no picture came back, so the preview stays unchanged.
                   if (obj == null)
                       return;
                   btnBG.UnSelectedImagePath = pictureId.ToString();
               }, pictureId.ToString(), false);
            };

            var splitLine = new Button
            {
                Width = btnTakePhoto.Width,
                Height = 2,
                X = btnBG.Right,
                Y = btnTakePhoto.Bottom,
                BackgroundColor = SkinStyle.Current.DialogColor
            };
            frameLayoutBase.AddChidren(splitLine);

            var btnChoosePhoto = new Button
            {
                Width = btnTakePhoto.Width,
                Height = btnTakePhoto.Height,
                TextID = R.MyInternationalizationString.SelectPicture,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right,
                Y = splitLine.Bottom
            };
            frameLayoutBase.AddChidren(btnChoosePhoto);
            // The callback later points the preview at the Guid-named picture. The assignment
            // after the call copies whatever the preview shows at that moment; the save handler
            // copies the preview path into the room again.
            btnChoosePhoto.MouseUpEventHandler += (object sender, MouseEventArgs e) =>//文件夹选择
            {
                pictureId = Guid.NewGuid();
                Camera.SelectPicture(delegate (string obj)
                {
                    if (obj == null)
                        return;
                    btnBG.UnSelectedImagePath = pictureId.ToString();
                }, pictureId.ToString(), false);
                room.BackGroundImage = btnBG.UnSelectedImagePath;
            };

            var btnBackGroundView = new FrameLayout
            {
                Height = Application.GetMinRealAverage(260),
                Y = verticalScrolViewLayout.Bottom + Application.GetMinRealAverage(20)
            };
            evenFrameLayout.AddChidren(btnBackGroundView);

            var horizontalScrolViewLayout = new HorizontalScrolViewLayout
            {
                Width = Application.GetMinRealAverage(450),
                Height = Application.GetMinRealAverage(180),
                Gravity = Gravity.CenterVertical,
            };
            btnBackGroundView.AddChidren(horizontalScrolViewLayout);

            // Offers the 20 built-in backgrounds "Room/r0.png" to "Room/r19.png", each followed by
            // a 1-unit divider.
            for (int index = 0; index < 20; index++)
            {
                var butscene = new Button
                {
                    Width = Application.GetMinRealAverage(200),
                    Height = FrameLayout.LayoutParams.MatchParent
                };
                // The handler reads butscene's image path when tapped, so the path assigned after
                // subscribing is the one copied into the preview.
                butscene.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    btnBG.UnSelectedImagePath = butscene.UnSelectedImagePath;
                };
                butscene.UnSelectedImagePath = "Room/r" + index + ".png";
                horizontalScrolViewLayout.AddChidren(butscene);

                var splitLintView = new Button
                {
                    Width = 1,
                    BackgroundColor = SkinStyle.Current.TextColor1
                };
                horizontalScrolViewLayout.AddChidren(splitLintView);
            }

            // Footer bar pinned to the dialog bottom: Y is the dialog height minus its own 90-unit
            // height.
            var btnSelectBackGround = new FrameLayout
            {
                Width = FrameLayout.LayoutParams.MatchParent,
                Height = Application.GetMinRealAverage(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = evenFrameLayout.Height - Application.GetMinRealAverage(90)
            };
            evenFrameLayout.AddChidren(btnSelectBackGround);

            var btnSelectBackGroundCancel = new Button
            {
                Width = Application.GetMinRealAverage(260),
                Height = FrameLayout.LayoutParams.MatchParent,
                TextID = R.MyInternationalizationString.Cancel,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            btnSelectBackGround.AddChidren(btnSelectBackGroundCancel);
            btnSelectBackGroundCancel.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>//cancel
            {
                dialog.Close();
            };

            var btncancel = new Button
            {
                Width = 1,
                BackgroundColor = SkinStyle.Current.DialogColor,
                X = btnSelectBackGroundCancel.Right
            };
            btnSelectBackGround.AddChidren(btncancel);

            var btnConfirm = new Button
            {
                Width = Application.GetMinRealAverage(260),
                Height = FrameLayout.LayoutParams.MatchParent,
                X = btncancel.Right,
                TextID = R.MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.CenterHorizontal,
                Radius = 1,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            btnSelectBackGround.AddChidren(btnConfirm);

            // In edit mode the footer is re-laid to fit three buttons. Cancel, Save and Delete
            // become 173 wide each, with 1-unit dividers: 173+1+173+1+173 = 521, the same as the
            // add layout's 260+1+260.
            if (!String.IsNullOrEmpty(roomFilePath))
            {
                textViewTimeName.TextID = R.MyInternationalizationString.ChangeInformation;

                btnSelectBackGroundCancel.Width = Application.GetMinRealAverage(173);
                btncancel.X = btnSelectBackGroundCancel.Right;
                btnConfirm.X = btncancel.Right;
                btnConfirm.Width = Application.GetMinRealAverage(173);

                btnSelectBackGround.AddChidren(btncancel);
                btnSelectBackGround.AddChidren(btnConfirm);

                var splitView = new Button
                {
                    Width = 1,
                    Height = FrameLayout.LayoutParams.MatchParent,
                    BackgroundColor = SkinStyle.Current.DialogColor,
                    X = btnConfirm.Right
                };
                btnSelectBackGround.AddChidren(splitView);

                var btnDelete = new Button
                {
                    Width = Application.GetMinRealAverage(173),
                    Height = btnSelectBackGroundCancel.Height,
                    X = splitView.Right,
                    Y = btnSelectBackGroundCancel.Y,
                    TextID = R.MyInternationalizationString.Delete,
                    TextAlignment = TextAlignment.CenterHorizontal,
                    TextColor = SkinStyle.Current.DialogTextColor,
                    BackgroundColor = SkinStyle.Current.DialogTitle,
                };
                btnSelectBackGround.AddChidren(btnDelete);

                btnDelete.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    var alert = new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.TipDeleteRoomMessage), Language.StringByID(R.MyInternationalizationString.Cancel), Language.StringByID(R.MyInternationalizationString.Confrim));
                    // Only a confirmed alert removes the room file, refreshes the list and closes
                    // the dialog; cancelling leaves everything as it was.
                    alert.ResultEventHandler += (Alert sender2, bool e2) =>
                    {
                        if (e2)
                        {
                            Room.Remove(roomFilePath);
                            action();
                            dialog.Close();
                        }
                    };
                    alert.Show();
                };


            }

            btnConfirm.MouseUpEventHandler += (object sender, MouseEventArgs e) =>//confirm
            {

                // An empty or whitespace-only name shows an alert and returns, leaving the dialog
                // open.
                if (string.IsNullOrEmpty(etNameBox.Text.Trim()))
                {
                    new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.PleaseEnterTheRoomName), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                    return;
                }

                // Builds the room's file name from the class name and the trimmed text, for
                // example " Kitchen " gives "Room_Kitchen".
                var iconPathFileName = typeof(Room).Name + "_" + etNameBox.Text.Trim();
                room.Name = etNameBox.Text.Trim();

                // A preview path equal to "RoomPicture" is renamed to "RoomBackGroundImage" plus
                // the trimmed name, for example "RoomBackGroundImageKitchen", and the preview path
                // follows the rename.
                if (btnBG.UnSelectedImagePath == "RoomPicture")//处理文件命名
                {
                    //改名
                    var newName = "RoomBackGroundImage" + etNameBox.Text.Trim();
                    FileUtils.ReNameFile(btnBG.UnSelectedImagePath, newName);
                    btnBG.UnSelectedImagePath = newName;
                }

                room.BackGroundImage = btnBG.UnSelectedImagePath;

                // Add path: an existing file with the same name aborts with an alert. Otherwise
                // the room is written under the new name, appended to Room.Lists, and the list is
                // refreshed.
                if (string.IsNullOrEmpty(roomFilePath))
                {//新加
                    if (FileUtils.Exists(iconPathFileName))
                    {
                        new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                        return;
                    }
                    room.Add(iconPathFileName);
                    Room.Lists.Add(room);
                    action();
                }
                else
                {//重命名保存

                    // The duplicate check runs only when the name changed, so re-saving a room
                    // under its own name is not blocked by its own file.
                    if (roomFilePath != iconPathFileName)
                    {
                        if (FileUtils.Exists(iconPathFileName))
                        {
                            new Alert(Language.StringByID(R.MyInternationalizationString.Tip), Language.StringByID(R.MyInternationalizationString.HaveTheSame), Language.StringByID(R.MyInternationalizationString.Close)).Show();
                            return;
                        }
                    }
                    // ReName runs even when the name is unchanged, which also saves the edited
                    // image.
                    room.ReName(roomFilePath, iconPathFileName);
                    action();
                }
                // Reached only after a successful save; both alert branches return earlier and
                // keep the dialog open.
                dialog.Close();
            };
            dialog.Show();
        }

        /// <summary>
        /// Image-only editor for one room. It returns without showing anything when the path does
        /// not load a Room, including when the lookup gives null.
        /// </summary>
        public static void UpdateFavoriteRoom(Action action, string roomFilePath = "")
        {
            if (!(Room.GetRoomByFilePath(roomFilePath) is Room room))
                return;
            var dialog = new Dialog();
            FrameLayout evenFrameLayout = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(680),
                Gravity = Gravity.CenterHorizontal,
                Radius = 5,
                BorderWidth = 0,
                BorderColor = SkinStyle.Current.Transparent,
            };
            dialog.AddChidren(evenFrameLayout);

            var textViewTimeName = new Button
            {
                Width = Application.GetRealWidth(520),
                Height = Application.GetRealHeight(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = R.MyInternationalizationString.ChangeInformation,
                TextAlignment = TextAlignment.CenterHorizontal,
                Gravity = Gravity.CenterVertical,
                TextColor = SkinStyle.Current.DialogTextColor,
            };
            evenFrameLayout.AddChidren(textViewTimeName);


            var btnLocalNotificationView = new Button
            {
                Gravity = Gravity.CenterVertical,
                Y = textViewTimeName.Bottom + Application.GetRealHeight(10),
                Width = Application.GetRealWidth(450),
                Height = textViewTimeName.Height,
                TextID = R.MyInternationalizationString.Icon,
                TextAlignment = TextAlignment.BaseLine,
                TextColor = SkinStyle.Current.TextColor,
            };
            evenFrameLayout.AddChidren(btnLocalNotificationView);

            var verticalScrolViewLayout = new VerticalScrolViewLayout()
            {
                Gravity = Gravity.CenterVertical,
                Y = btnLocalNotificationView.Y + btnLocalNotificationView.Height + Application.GetRealHeight(5),
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(200)
            };

            var frameLayoutBase = new FrameLayout
            {
                X = 0,
                Width = btnLocalNotificationView.Width,
                Height = Application.GetRealHeight(200)
            };
            verticalScrolViewLayout.AddChidren(frameLayoutBase);
            evenFrameLayout.AddChidren(verticalScrolViewLayout);


            var btnBG = new Button
            {
                Width = Application.GetRealWidth(270),
                Height = FrameLayout.LayoutParams.MatchParent,
                UnSelectedImagePath = room.BackGroundImage
            };
            frameLayoutBase.AddChidren(btnBG);
            // When the favorite room still has the built-in "Room/r1.png" background, the star
            // image is shown in its place.
            if (btnBG.UnSelectedImagePath == "Room/r1.png")//当第一张图设定时，设定一张星形的图作为默认
            {
                btnBG.UnSelectedImagePath = "Room/FavoriteRoom.png";
            }
            var btnTakePhoto = new Button
            {
                Width = frameLayoutBase.Width - btnBG.Width,
                Height = frameLayoutBase.Height / 2,
                TextID = R.MyInternationalizationString.TakePhoto,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right
            };
            frameLayoutBase.AddChidren(btnTakePhoto);
            var pictureId = Guid.NewGuid();
            // Same photo flow as the add dialog: a fresh Guid names each picture, and a null
            // result leaves the preview unchanged.
            btnTakePhoto.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                pictureId = Guid.NewGuid();
                Camera.TakePicture((obj) =>
                   {
                       if (obj == null)
                           return;
                       btnBG.UnSelectedImagePath = pictureId.ToString();
                   }, pictureId.ToString(), false);
            };

            var splitLine = new Button
            {
                Width = btnTakePhoto.Width,
                Height = 2,
                X = btnBG.Right,
                Y = btnTakePhoto.Bottom,
                BackgroundColor = SkinStyle.Current.DialogColor
            };
            frameLayoutBase.AddChidren(splitLine);

            var btnChoosePhoto = new Button
            {
                Width = btnTakePhoto.Width,
                Height = btnTakePhoto.Height,
                TextID = R.MyInternationalizationString.SelectPicture,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.ButtonColor,
                X = btnBG.Right,
                Y = splitLine.Bottom
            };
            frameLayoutBase.AddChidren(btnChoosePhoto);
            btnChoosePhoto.MouseUpEventHandler += (object sender, MouseEventArgs e) =>//相册选择
            {
                pictureId = Guid.NewGuid();
                Camera.SelectPicture(delegate (string obj)
                {
                    if (obj == null)
                        return;
                    btnBG.UnSelectedImagePath = pictureId.ToString();
                }, pictureId.ToString(), false);
                room.BackGroundImage = btnBG.UnSelectedImagePath;
            };

            var btnBackGroundView = new FrameLayout
            {
                Height = Application.GetRealHeight(260),
                Y = verticalScrolViewLayout.Bottom + Application.GetRealHeight(20)
            };
            evenFrameLayout.AddChidren(btnBackGroundView);

            var horizontalScrolViewLayout = new HorizontalScrolViewLayout
            {
                Width = Application.GetRealWidth(450),
                Height = Application.GetRealHeight(180),
                Gravity = Gravity.CenterVertical,
            };
            btnBackGroundView.AddChidren(horizontalScrolViewLayout);

            for (int index = 0; index < 20; index++)
            {
                var butscene = new Button
                {
                    Width = Application.GetRealWidth(200),
                    Height = FrameLayout.LayoutParams.MatchParent
                };
                butscene.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    btnBG.UnSelectedImagePath = butscene.UnSelectedImagePath;
                };
                butscene.UnSelectedImagePath = "Room/r" + index + ".png";
                // In the picker, the second built-in image is replaced by the star, so the
                // favorite can choose the star but not r1.
                if (butscene.UnSelectedImagePath == "Room/r1.png")//当第一张图设定时，设定一张星形的图作为默认
                {
                    butscene.UnSelectedImagePath = "Room/FavoriteRoom.png";
                }
                horizontalScrolViewLayout.AddChidren(butscene);

                var splitLintView = new Button
                {
                    Width = 1,
                    BackgroundColor = SkinStyle.Current.TextColor1
                };
                horizontalScrolViewLayout.AddChidren(splitLintView);
            }

            var btnSelectBackGround = new FrameLayout
            {
                Width = FrameLayout.LayoutParams.MatchParent,
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = evenFrameLayout.Height - Application.GetRealHeight(90)
            };
            evenFrameLayout.AddChidren(btnSelectBackGround);

            var btnSelectBackGroundCancel = new Button
            {
                Width = Application.GetRealWidth(260),
                Height = FrameLayout.LayoutParams.MatchParent,
                TextID = R.MyInternationalizationString.Cancel,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            btnSelectBackGround.AddChidren(btnSelectBackGroundCancel);
            btnSelectBackGroundCancel.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>//cancel
            {
                dialog.Close();
            };

            var splitView = new Button
            {
                Width = 1,
                BackgroundColor = SkinStyle.Current.DialogColor,
                X = btnSelectBackGroundCancel.Right
            };
            btnSelectBackGround.AddChidren(splitView);

            var btnConfirm = new Button
            {
                Width = Application.GetRealWidth(260),
                Height = FrameLayout.LayoutParams.MatchParent,
                X = splitView.Right,
                TextID = R.MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.CenterHorizontal,
                Radius = 1,
                TextColor = SkinStyle.Current.DialogTextColor,
                BackgroundColor = SkinStyle.Current.DialogTitle,
            };
            btnSelectBackGround.AddChidren(btnConfirm);

            btnConfirm.MouseUpEventHandler += (object sender, MouseEventArgs e) =>//confirm
            {
                // A picture named "RoomPicture" is renamed to one fixed name, so each later rename
                // reuses that same name.
                if (btnBG.UnSelectedImagePath == "RoomPicture")//处理文件命名
                {
                    //改名
                    var newName = "FavoriteRoomRoomBackGroundImage";
                    FileUtils.ReNameFile(btnBG.UnSelectedImagePath, newName);
                    btnBG.UnSelectedImagePath = newName;
                }
                room.BackGroundImage = btnBG.UnSelectedImagePath;
                // Always saves to Room.FavoriteRoom, whatever path was passed in, then refreshes
                // through the action and closes the dialog.
                room.Save(Room.FavoriteRoom);
                action();
                dialog.Close();
            };
            dialog.Show();
        }


    }
    
}
