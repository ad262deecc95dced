/*
 * Shows a lock's fingerprint, password or proximity-card users in ten swipeable pages of ten rows,
 * with the kind chosen by the userType passed in (1, 2 or 3). ShowPage builds the frame and calls
 * InitData, which either draws page 0 from the lists cached on doorLock or first fills them
 * through readUserRemark. readUserRemark pads the chosen list with placeholder entries, asks the
 * lock for each remark on the current page on a background thread, and then calls UpdateList on
 * the UI thread to rebuild that page's rows. Each row can open RemarkDialog, which writes a new
 * remark to the lock and then updates the cache, or open a DoorLockScene for that user. pageIndex
 * is the shared state that ties page swipes, reads and row indexes together, and ShowPage must run
 * first because it creates bodyView.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using static MainActivity;
using ON;
using Shared.IO;
using Shared.SimpleControl.R;

using Color = Android.Graphics.Color;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A full-screen view over one lock's user list; the constructor only stores its inputs, so
    /// ShowPage must be called before the view has any content.
    /// </summary>
    public class UserPageList : FrameLayout
    {
        /// <summary>
        /// The lock whose fingerprintList, passwordList and proximityCarList serve as the row
        /// cache; this view reads them, grows them and writes remarks back into them.
        /// </summary>
        private DoorLock doorLock;
        /// <summary>
        /// Holds ten VerticalScrolViewLayout pages; UpdateList looks up the page to fill with
        /// GetChildren(pageIndex).
        /// </summary>
        private PageLayout bodyView;
        /// <summary>
        /// The page now shown. PageChange sets it, UpdateList uses it to pick the page and the list
        /// offset, and readUserRemark compares against it to drop replies for a page the user has
        /// left.
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// Selects the list used by every switch in this class: 1 fingerprints, 2 passwords, 3
        /// proximity cards. Any other value leaves the title, rows and reads unset.
        /// </summary>
        private int curUserType;
        /// <summary>
        /// Takes the lock and the user kind only; no UI is built here.
        /// </summary>
        public UserPageList (DoorLock door_lock, int userType)
        {
            doorLock = door_lock;
            curUserType = userType;
            BackgroundColor = SkinStyle.Current.MainColor;
        }
        /// <summary>
        /// Builds the top bar, the paged body and the bottom refresh bar, then loads page 0 and
        /// wires page changes and refresh to readUserRemark or UpdateList.
        /// </summary>
        public void ShowPage ()
        {

            // The top bar runs from 36 to 126 design units, which is where the 126 in the body
            // height below comes from.
            FrameLayout topView = new FrameLayout ()
            {
                Y = Application.GetRealHeight (36),
                Height = Application.GetRealHeight (90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren (topView);

            Button btnTitle = new Button ()
            {
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19,
            };
            topView.AddChidren (btnTitle);

            Button logoView = new Button ()
            {
                Width = Application.GetRealWidth (154),
                Height = Application.GetRealHeight (90),
                X = Application.GetRealWidth (486),
                UnSelectedImagePath = MainPage.LogoString,
                Gravity = Gravity.Left | Gravity.CenterVertical
            };
            topView.AddChidren (logoView);

            // Back closes this page by taking it out of its parent. Nothing here cancels a read
            // still running in readUserRemark.
            Button btnBack = new Button ()
            {
                Height = Application.GetMinRealAverage (90),
                Width = Application.GetMinRealAverage (85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.Left | Gravity.CenterVertical
            };
            topView.AddChidren (btnBack);
            btnBack.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                RemoveFromParent ();
                return;
            };
            // The height is DesignHeight minus 126 minus 100. It starts at the top bar's bottom
            // (36 + 90 = 126) and stops where the bottom bar begins, at DesignHeight - 100, so the
            // body fills exactly the gap between the bars.
            bodyView = new PageLayout ()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight (Application.DesignHeight - 126 - 100),
                BackgroundColor = SkinStyle.Current.ViewColor,
                Y = topView.Bottom
            };
            AddChidren (bodyView);

            // Placed at DesignHeight - 100, so it begins where bodyView ends.
            FrameLayout bottomView = new FrameLayout ()
            {
                Height = Application.GetRealHeight (90),
                Y = Application.GetRealHeight (Application.DesignHeight - 100),
            };
            AddChidren (bottomView);

            Button line = new Button ()
            {
                Height = Application.GetRealHeight (1),
                BackgroundColor = SkinStyle.Current.TitileView
            };
            bottomView.AddChidren (line);

            // The refresh button text; its handler is attached further down, after the pages
            // exist.
            Button btnReFresh = new Button ()
            {
                Y = (line.Bottom),
                Height = Application.GetRealHeight (97),
                TextID = R.MyInternationalizationString.ReFresh,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15
            };
            bottomView.AddChidren (btnReFresh);

            // The title only follows the user kind; the row data is chosen by the same switch in
            // UpdateList and readUserRemark.
            switch ( curUserType )
            {
                case 1:
                    btnTitle.TextID = R.MyInternationalizationString.UneditFingerprint;
                    break;
                case 2:
                    btnTitle.TextID = R.MyInternationalizationString.PasswordList;
                    break;
                case 3:
                    btnTitle.TextID = R.MyInternationalizationString.ProximityCard;
                    break;
            }
            // Exactly ten empty pages are created, so at most 100 entries (indexes 0 to 99) can be
            // browsed. UpdateList fills a page only when it is shown.
            for ( int i = 0 ; i < 10 ; i++ )
            {
                VerticalScrolViewLayout verticalScrolView = new VerticalScrolViewLayout ()
                {
                    Height = Application.GetRealHeight (Application.DesignHeight - 126 - 100),
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                bodyView.AddChidren (verticalScrolView);
            }

            // Page 0 is loaded before the PageChange handler is attached, so this first load does
            // not go through that handler.
            InitData ();
            // Runs on every swipe. It updates pageIndex first, since UpdateList and readUserRemark
            // both read that field rather than the i passed in.
            bodyView.PageChange += (PageLayout s, int i) =>
            {
                pageIndex = i;
                // Count of cached entries for the current kind; it stays 0 if curUserType is
                // outside 1 to 3, which always forces a read.
                int userLength = 0;
                switch ( curUserType )
                {
                    case 1:
                        userLength = doorLock.fingerprintList.Count;
                        break;
                    case 2:
                        userLength = doorLock.passwordList.Count;
                        break;
                    case 3:
                        userLength = doorLock.proximityCarList.Count;
                        break;
                }
                // The lock is read when the cache is too short to cover this page. For example, on
                // page 2 a read happens if fewer than 30 entries are cached. Otherwise the cached
                // remarks are shown with no traffic.
                if ( userLength < pageIndex * 10 + 10 )
                {
                    readUserRemark (() =>
                    {
                        UpdateList ();
                    });
                    return;
                }
                UpdateList ();
            };
            // Refresh always asks the lock again for the current page, even when the cache already
            // covers it, and then redraws that page.
            btnReFresh.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
            {
                readUserRemark (() =>
                {
                    UpdateList ();
                });
                return;
            };

        }

        /// <summary>
        /// Clears the current page and rebuilds its ten rows from entries pageIndex*10 to
        /// pageIndex*10+9 of the selected list. It expects the list to hold at least
        /// pageIndex*10+10 entries, which InitData, the PageChange handler and readUserRemark's
        /// padding arrange before they call it.
        /// </summary>
        private void UpdateList ()
        {
            VerticalScrolViewLayout verticalScrolView = bodyView.GetChildren (pageIndex) as VerticalScrolViewLayout;
            verticalScrolView.RemoveAll ();
            // Always draws ten rows, including placeholder entries that readUserRemark added but
            // could not fill.
            for ( int j = 0 ; j < 10 ; j++ )
            {
                FrameLayout userView = new FrameLayout ()
                {
                    Height = Application.GetRealHeight (90),
                    BackgroundColor = SkinStyle.Current.ViewColor,
                };
                verticalScrolView.AddChidren (userView);

                Button btnUserID = new Button ()
                {
                    Width = Application.GetRealWidth (70),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Center,
                    X = Application.GetRealWidth (10),
                    TextColor = SkinStyle.Current.TextColor1
                };
                userView.AddChidren (btnUserID);

                // The headshot button has zero width and height, so the remark text starts 15
                // units after the ID column; its UnSelectedImagePath still serves as the place
                // where the entry's image path is kept and later copied back.
                Button btnHeadshot = new Button ()
                {
                    X = btnUserID.Right,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    Width = Application.GetRealWidth (0),
                    Height = Application.GetRealHeight (0),
                    Radius = 5
                };
                userView.AddChidren (btnHeadshot);

                Button btnRemarkName = new Button ()
                {
                    Width = Application.GetRealWidth (342),
                    Height = LayoutParams.MatchParent,
                    TextAlignment = TextAlignment.Left,
                    X = btnHeadshot.Right + Application.GetRealWidth (15),
                    TextColor = SkinStyle.Current.TextColor1
                };
                userView.AddChidren (btnRemarkName);

                Button btnEditor = new Button ()
                {
                    X = Application.GetRealWidth (460),
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    Width = Application.GetMinRealAverage (80),
                    Height = Application.GetMinRealAverage (80),
                    UnSelectedImagePath = "Item/Editor.png",
                    SelectedImagePath = "Item/EditorSelected.png"
                };
                userView.AddChidren (btnEditor);

                Button btnScence = new Button ()
                {
                    X = btnEditor.Right,
                    Width = Application.GetMinRealAverage (120),
                    Height = Application.GetMinRealAverage (100),
                    UnSelectedImagePath = "DoorLockPic/door_lock_unedit_scene.png",
                    SelectedImagePath = "DoorLockPic/door_lock_edit_scene_on.png"
                };
                userView.AddChidren (btnScence);

                Button bottomLine = new Button ()
                {
                    Y = Application.GetRealHeight (90) - 1,
                    Height = 1,
                    BackgroundColor = SkinStyle.Current.TitileView
                };
                // Only the first nine rows get a bottom line, so the last row on a page has no
                // separator.
                if ( j < 9 )
                    userView.AddChidren (bottomLine);

                // This is the absolute list index for the row. For example, row j = 3 on page 2
                // gives 23. The lambdas below capture this per-row copy and not the loop variable.
                int indexOfClick = pageIndex * 10 + j;

                switch ( curUserType )
                {
                    case 1:
                        btnUserID.Text = doorLock.fingerprintList[pageIndex * 10 + j].userFingerprintID.ToString ();
                        btnHeadshot.UnSelectedImagePath = doorLock.fingerprintList[pageIndex * 10 + j].fingerprintImage;
                        btnRemarkName.Text = doorLock.fingerprintList[pageIndex * 10 + j].fingerprintRemark;
                        break;
                    case 2:
                        btnUserID.Text = doorLock.passwordList[pageIndex * 10 + j].userPasswordID.ToString ();
                        btnHeadshot.UnSelectedImagePath = doorLock.passwordList[pageIndex * 10 + j].passwordImage;
                        btnRemarkName.Text = doorLock.passwordList[pageIndex * 10 + j].passwordRemark;
                        break;
                    case 3:
                        btnUserID.Text = doorLock.proximityCarList[pageIndex * 10 + j].proximityCardID.ToString ();
                        btnHeadshot.UnSelectedImagePath = doorLock.proximityCarList[pageIndex * 10 + j].proximityCardID.ToString ();
                        btnRemarkName.Text = doorLock.proximityCarList[pageIndex * 10 + j].proximityCardRemark.ToString ();
                        break;
                }

                // Sets the scene button from two lookups on doorLock that share one key: "001_",
                // the user kind padded to three digits, "_", and the user ID padded to three
                // digits. For example, fingerprint ID 7 gives "001_001_007". The button is
                // selected only when the path maps to a scene through Scene.GetSceneByFilePath and
                // HaveSceneTargets holds true for the key. A missing key leaves path null and
                // isHaveScene false.
                Action action = () =>
                {
                    bool isHaveScene = false;
                    string path = null;
                    switch ( curUserType )
                    {
                        case 1:
                            doorLock.HaveSceneTargets.TryGetValue (
                                "001_" + 1.ToString ("000") + "_"
                              + doorLock.fingerprintList[indexOfClick].userFingerprintID.ToString ("000"),
                                out isHaveScene);
                            doorLock.DictionaryList.TryGetValue (
                                "001_" + 1.ToString ("000") + "_"
                              + doorLock.fingerprintList[indexOfClick].userFingerprintID.ToString ("000"),
                                out path);
                            break;
                        case 2:
                            doorLock.HaveSceneTargets.TryGetValue (
                                "001_" + 2.ToString ("000") + "_"
                                + doorLock.passwordList[indexOfClick].userPasswordID.ToString ("000"),
                                out isHaveScene);
                            doorLock.DictionaryList.TryGetValue (
                                "001_" + 2.ToString ("000") + "_"
                                + doorLock.passwordList[indexOfClick].userPasswordID.ToString ("000"),
                               out path);
                            break;
                        case 3:
                            doorLock.HaveSceneTargets.TryGetValue (
                                "001_" + 3.ToString ("000") + "_"
                                + doorLock.proximityCarList[indexOfClick].proximityCardID.ToString ("000"),
                                out isHaveScene);
                            doorLock.DictionaryList.TryGetValue (
                                "001_" + 3.ToString ("000") + "_"
                                + doorLock.proximityCarList[indexOfClick].proximityCardID.ToString ("000"),
                                out path);
                            break;
                    }
                    if ( Scene.GetSceneByFilePath (path) == null )
                    {
                        btnScence.IsSelected = false;
                        return;
                    }
                    if ( isHaveScene )
                    {
                        btnScence.IsSelected = true;
                        return;
                    }
                    btnScence.IsSelected = false;
                };
                // Runs once now to draw the starting state; the same delegate is handed to
                // DoorLockScene later so the button can be refreshed after a scene change.
                action ();

                // The index is cast to byte for the dialog, which uses it both as the entry index
                // in the lock command and as the list index when saving.
                btnEditor.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    RemarkDialog (btnHeadshot, btnRemarkName, (byte) indexOfClick);
                    return;
                };
                // Stores the chosen user's ID, remark and kind on the shared doorLock, then
                // creates a DoorLockScene for that lock, adds it as the last child of
                // DevicePageView and jumps to it by setting PageIndex to ChildrenCount - 1.
                btnScence.MouseUpEventHandler += (object sender, MouseEventArgs e) =>
                {
                    switch ( curUserType )
                    {
                        case 1:
                            doorLock.doorLockSceneTargetsUserID = doorLock.fingerprintList[indexOfClick].userFingerprintID;
                            doorLock.doorLockSceneRemark = doorLock.fingerprintList[indexOfClick].fingerprintRemark;
                            doorLock.doorLockSceneTargetsMethod = 1;
                            break;
                        case 2:
                            doorLock.doorLockSceneTargetsUserID = doorLock.passwordList[indexOfClick].userPasswordID;
                            doorLock.doorLockSceneRemark = doorLock.passwordList[indexOfClick].passwordRemark;
                            doorLock.doorLockSceneTargetsMethod = 2;
                            break;
                        case 3:
                            doorLock.doorLockSceneTargetsUserID = doorLock.proximityCarList[indexOfClick].proximityCardID;
                            doorLock.doorLockSceneRemark = doorLock.proximityCarList[indexOfClick].proximityCardRemark;
                            doorLock.doorLockSceneTargetsMethod = 3;
                            break;
                    }
                    DoorLockScene doorLockScene = new DoorLockScene (doorLock);
                    UserMiddle.DevicePageView.AddChidren (doorLockScene);
                    doorLockScene.Show ();
                    doorLockScene.sceneChangeAction = action;
                    UserMiddle.DevicePageView.PageIndex = UserMiddle.DevicePageView.ChildrenCount - 1;
                    // The lock's data is saved under its LoopID each time the scene page is
                    // opened, after the fields above have been written.
                    FileUtils.SaveEquipmentMessage (doorLock, doorLock.LoopID.ToString ());
                };
            }
        }

        /// <summary>
        /// Shows a dialog for editing one entry's remark. Save sends it to the lock on a worker
        /// task and only updates the row label and the cached entry when the lock accepts it.
        /// btnHeadshot's image path is copied into the cache with the remark, and indexOfClick is
        /// the entry's absolute index.
        /// </summary>
        private void RemarkDialog (Button btnHeadshot, Button btnRemarkName, byte indexOfClick)
        {
            Dialog dialog = new Dialog ();
            FrameLayout mainView = new FrameLayout ()
            {
                BackgroundColor = SkinStyle.Current.DialogColor,
                Width = Application.GetRealWidth (520),
                Height = Application.GetRealHeight (350),
                Radius = 5,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0,
                Gravity = Gravity.CenterHorizontal
            };
            dialog.AddChidren (mainView);

            Button btnTitle = new Button ()
            {
                Width = Application.GetRealWidth (520),
                Height = Application.GetRealHeight (80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextID = R.MyInternationalizationString.ChangeInformation,
                TextAlignment = TextAlignment.Center,
                Gravity = Gravity.Top | Gravity.CenterHorizontal,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            mainView.AddChidren (btnTitle);

            Button btnHolderName = new Button ()
            {
                Gravity = Gravity.Top | Gravity.CenterHorizontal,
                Y = Application.GetRealHeight (80),
                Width = Application.GetRealWidth (450),
                Height = Application.GetRealHeight (60),
                TextID = R.MyInternationalizationString.Remark,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor
            };
            mainView.AddChidren (btnHolderName);

            // Starts from the row's current remark with surrounding spaces removed.
            EditText etRemarkBox = new EditText ()
            {
                Gravity = Gravity.Top | Gravity.CenterHorizontal,
                Y = btnHolderName.Bottom + Application.GetRealHeight (10),
                Width = Application.GetRealWidth (450),
                Height = Application.GetRealHeight (60),
                TextAlignment = TextAlignment.Left,
                Radius = 2,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.ButtonColor,
                TextColor = SkinStyle.Current.TextColor,
                Text = btnRemarkName.Text.Trim ()
            };
            mainView.AddChidren (etRemarkBox);

            FrameLayout buttonLineView = new FrameLayout ()
            {
                Height = Application.GetRealHeight (90),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                Y = mainView.Height - Application.GetRealHeight (90)
            };
            mainView.AddChidren (buttonLineView);

            // Back closes the dialog without sending anything and without changing the cache.
            Button btnBack = new Button ()
            {
                Width = Application.GetRealWidth (119),
                Height = LayoutParams.MatchParent,
                UnSelectedImagePath = "Item/PositioningDialogBack.png",
                SelectedImagePath = "Item/PositioningDialogBack.png" 
            };
            buttonLineView.AddChidren (btnBack);
            btnBack.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
            {
                dialog.Close ();
                return;
            };

            Button btnVLine = new Button ()
            {
                Width = 1,
                Height = LayoutParams.MatchParent,
                BackgroundColor = SkinStyle.Current.White20Transparent,
                X = btnBack.Right
            };
            buttonLineView.AddChidren (btnVLine);

            Button btnSave = new Button ()
            {
                Width = Application.GetRealWidth (400),
                Height = LayoutParams.MatchParent,
                X = btnVLine.Right,
                TextID = R.MyInternationalizationString.SAVE,
                TextAlignment = TextAlignment.Center,
                Radius = 1,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            buttonLineView.AddChidren (btnSave);
            btnSave.MouseUpEventHandler += (object sender1, MouseEventArgs e1) =>
            {
                // A blank or all-whitespace remark gets an alert, and nothing is sent.
                if ( string.IsNullOrEmpty (etRemarkBox.Text.Trim ()) )
                {
                    Alert alert = new Alert (Language.StringByID (R.MyInternationalizationString.Tip),
                        Language.StringByID (R.MyInternationalizationString.RemarkIsEmpty),
                        Language.StringByID (R.MyInternationalizationString.Close));
                    alert.Show ();
                    return;
                }
                MainPage.Loading.Start ("Saving.....");
                // The remark is encoded with the GB2312 encoding from CommonPage before the task
                // starts, so the byte count is what limits length, not the character count.
                byte[] remarkBytes = CommonPage.MyEncodingGB2312.GetBytes (etRemarkBox.Text.Trim ());
                Task.Run (() =>
                {
                    bool isSuccess = false;
                    try
                    {
                        // Request layout, 23 bytes: [0] the lock's PhysicsLoopID, [1] the user
                        // kind, [2] the entry index, [3..22] the remark. Bytes after the remark
                        // stay zero, so a 6-byte remark leaves bytes 9 to 22 as zeros.
                        byte[] data = new byte[23];
                        data[0] = doorLock.PhysicsLoopID;
                        data[2] = indexOfClick;
                        // data[1] stays 0 if curUserType is outside 1 to 3.
                        switch ( curUserType )
                        {
                            case 1:
                                data[1] = 1;
                                break;
                            case 2:
                                data[1] = 2;
                                break;
                            case 3:
                                data[1] = 3;
                                break;
                        }
                        // The remark is cut to 20 bytes. For example, a 26-byte remark sends only
                        // its first 20 bytes, while the cache below still keeps the full text.
                        Array.Copy (remarkBytes, 0, data, 3, 20 < remarkBytes.Length ? 20 : remarkBytes.Length);
                        byte[] result = Control.ControlBytesSendHasReturn (
                            Command.SetDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, data);
                        // Only a reply whose first byte is 248 counts as success. A null reply or
                        // any other first byte shows the not-online alert and leaves the cache
                        // unchanged.
                        if ( result != null && result[0] == 248 )
                        {
                            isSuccess = true;
                        }
                        else
                        {
                            Application.RunOnMainThread (() =>
                            {
                                Alert alert = new Alert (Language.StringByID (R.MyInternationalizationString.Tip),
                                    Language.StringByID (R.MyInternationalizationString.TipEquipmentNotOnline),
                                    Language.StringByID (R.MyInternationalizationString.Close));
                                alert.Show ();
                            });
                            isSuccess = false;
                        }
                    }
                    catch { }
                    finally
                    {
                        // All UI and cache changes are posted to the main thread. The dialog
                        // closes on success and on failure alike.
                        Application.RunOnMainThread (() =>
                        {
                            MainPage.Loading.Hide ();
                            if ( isSuccess )
                            {
                                // The label and the cache take the box text as it stands, while
                                // the bytes sent were built from the trimmed text.
                                btnRemarkName.Text = etRemarkBox.Text;
                                switch ( curUserType )
                                {
                                    case 1:
                                        doorLock.fingerprintList[indexOfClick].fingerprintRemark = etRemarkBox.Text;
                                        doorLock.fingerprintList[indexOfClick].fingerprintImage
                                            = btnHeadshot.UnSelectedImagePath;
                                        break;
                                    case 2:
                                        doorLock.passwordList[indexOfClick].passwordRemark = etRemarkBox.Text;
                                        doorLock.passwordList[indexOfClick].passwordImage
                                            = btnHeadshot.UnSelectedImagePath;
                                        break;
                                    case 3:
                                        doorLock.proximityCarList[indexOfClick].proximityCardRemark = etRemarkBox.Text;
                                        doorLock.proximityCarList[indexOfClick].proximityCardImage
                                            = btnHeadshot.UnSelectedImagePath;
                                        break;
                                }
                                // The lock's data is saved under its LoopID only after a
                                // successful write.
                                FileUtils.SaveEquipmentMessage (doorLock, doorLock.LoopID.ToString ());
                            }
                            dialog.Close ();
                        });
                    }
                });
            };
            dialog.Show ();
        }

        /// <summary>
        /// Loads page 0. When the cached list for the current kind has fewer than 10 entries, it
        /// reads from the lock first and draws once the read ends; otherwise it draws straight from
        /// the cache.
        /// </summary>
        private void InitData ()
        {
            switch ( curUserType )
            {
                case 1:
                    if ( doorLock.fingerprintList.Count == 0 || doorLock.fingerprintList.Count < 10 )
                    {
                        readUserRemark (() =>
                        {
                            UpdateList ();
                        });
                        return;
                    }
                    UpdateList ();
                    break;
                case 2:
                    if ( doorLock.passwordList.Count == 0 || doorLock.passwordList.Count < 10 )
                    {
                        readUserRemark (() =>
                        {
                            UpdateList ();
                        });
                        return;
                    }
                    UpdateList ();
                    break;
                case 3:
                    if ( doorLock.proximityCarList.Count == 0 || doorLock.proximityCarList.Count < 10 )
                    {
                        readUserRemark (() =>
                        {
                            UpdateList ();
                        });
                        return;
                    }
                    UpdateList ();
                    break;
            }
        }

        /// <summary>
        /// Reads the remarks for the page at pageIndex from the lock on a background thread, then,
        /// if that page is still shown, runs action on the UI thread, even after an exception.
        /// </summary>
        private void readUserRemark (Action action)
        {
            // The page is captured when the call starts, so the read covers the page that was
            // current then even if pageIndex changes while the thread runs.
            int page = pageIndex;
            new System.Threading.Thread (() =>
            {
                // Loading is started on the main thread from the worker; the finally block below
                // always hides it again.
                Application.RunOnMainThread (() =>
                {
                    MainPage.Loading.Start (Language.StringByID (MyInternationalizationString.load));
                });
                try
                {
                    switch ( curUserType )
                    {
                        case 1:
                            // Pads the list with placeholder entries up to page*10+10 so
                            // UpdateList can index every row of the page. For example, on page 1
                            // with 4 cached entries, 16 placeholders are added and indexes 10 to
                            // 19 are then read.
                            for ( int i = doorLock.fingerprintList.Count ; i < page * 10 + 10 ; i++ )
                            {
                                if ( doorLock.fingerprintList.Count - 1 < i )
                                {
                                    doorLock.fingerprintList.Add (new DoorLockFingerprintInfo ()
                                    {
                                        fingerprintRemark = "Unknown",
                                        fingerprintImage = "DoorLockPic/door_lock_ headshot.png"
                                    });
                                }
                            }
                            int index1 = page * 10;
                            int n = 0;
                            // Asks the lock for each index on the page in turn. The request is
                            // [PhysicsLoopID, kind, index], and the reply gives the user ID at
                            // byte 2 and a 20-byte GB2312 remark at bytes 3 to 22.
                            while ( index1 < page * 10 + 10 )
                            {
                                byte[] result = Control.ControlBytesSendHasReturn (
               Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 1, (byte) index1 });

                                // n counts null replies in a row, and any reply resets it. Two
                                // nulls in a row end the page early: replies, null, null stops
                                // after the third request, and the remaining rows keep their
                                // placeholder or earlier values.
                                if ( result == null )
                                {
                                    n++;
                                }
                                else
                                {
                                    n = 0;
                                    // Trailing zero bytes are trimmed; a remark that then matches
                                    // the fixed filler string, or is empty, is replaced with the
                                    // localized add-fingerprint text.
                                    doorLock.fingerprintList[index1].fingerprintRemark = CommonPage.MyEncodingGB2312.GetString (result, 3, 20)
                                        .TrimEnd('\0');
                                    if ( doorLock.fingerprintList[index1].fingerprintRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ"
                                        || string.IsNullOrEmpty (doorLock.fingerprintList[index1].fingerprintRemark) )
                                        doorLock.fingerprintList[index1].fingerprintRemark = Language.StringByID (R.MyInternationalizationString.AddFingerprintUser);

                                    doorLock.fingerprintList[index1].userFingerprintID = result[2];
                                }
                                if ( n >= 2 )
                                    break;
                                index1++;
                            }
                            break;
                        case 2:
                            // Same padding as the fingerprint case; passwordList grows with
                            // placeholder entries up to page*10+10.
                            for ( int i = doorLock.passwordList.Count ; i < page * 10 + 10 ; i++ )
                            {
                                if ( doorLock.passwordList.Count - 1 < i )
                                {
                                    doorLock.passwordList.Add (new DoorLockPasswrodInfo ()
                                    {
                                        passwordRemark = "Unknown",
                                        passwordImage = "DoorLockPic/door_lock_ headshot.png"
                                    });
                                }
                            }
                            int index2 = page * 10;
                            int z = 0;
                            // Same read loop as the fingerprint case, using kind 2 and counter z;
                            // this loop alone waits 10 ms between requests.
                            while ( index2 < page * 10 + 10 )
                            {
                                byte[] result = Control.ControlBytesSendHasReturn (
               Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 2, (byte) index2 });
                                if ( result == null )
                                {
                                    z++;
                                }
                                else
                                {
                                    z = 0;
                                    doorLock.passwordList[index2].passwordRemark = CommonPage.MyEncodingGB2312.GetString (result, 3, 20)
                                        .TrimEnd ('\0');
                                    // A filler or empty password remark becomes the localized
                                    // unknown-password-user text.
                                    if ( doorLock.passwordList[index2].passwordRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ"
                                    || string.IsNullOrEmpty (doorLock.passwordList[index2].passwordRemark) )
                                        doorLock.passwordList[index2].passwordRemark = Language.StringByID (R.MyInternationalizationString.UnknownPasswordUser);

                                    doorLock.passwordList[index2].userPasswordID = result[2];
                                }
                                if ( z >= 2 )
                                    break;
                                index2++;
                                System.Threading.Thread.Sleep (10);
                            }
                            break;
                        case 3:
                            // Same padding for proximityCarList.
                            for ( int i = doorLock.proximityCarList.Count ; i < page * 10 + 10 ; i++ )
                            {
                                if ( doorLock.proximityCarList.Count - 1 < i )
                                {
                                    doorLock.proximityCarList.Add (new DoorLockProximityCardInfo ()
                                    {
                                        proximityCardRemark = "Unknown",
                                        proximityCardImage = "DoorLockPic/door_lock_ headshot.png"
                                    });
                                }
                            }
                            int index3 = page * 10;
                            int k = 0;
                            // Same read loop using kind 3 and counter k; a filler or empty remark
                            // becomes the localized add-proximity-user text, and byte 2 of the
                            // reply becomes proximityCardID.
                            while ( index3 < page * 10 + 10 )
                            {
                                byte[] result = Control.ControlBytesSendHasReturn (
                                   Command.ReadDoorLockUseRemark, doorLock.SubnetID, doorLock.DeviceID, new byte[] { doorLock.PhysicsLoopID, 3, (byte) index3 });
                                if ( result == null )
                                {
                                    k++;
                                }
                                else
                                {
                                    k = 0;
                                    doorLock.proximityCarList[index3].proximityCardRemark = CommonPage.MyEncodingGB2312.GetString (result, 3, 20)
                                        .TrimEnd ('\0');
                                    if ( doorLock.proximityCarList[index3].proximityCardRemark == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ"
                                       || string.IsNullOrEmpty (doorLock.proximityCarList[index3].proximityCardRemark) )
                                        doorLock.proximityCarList[index3].proximityCardRemark = Language.StringByID (R.MyInternationalizationString.AddProximityUser);

                                    doorLock.proximityCarList[index3].proximityCardID = result[2];
                                }
                                if ( k >= 2 )
                                    break;
                                index3++;
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch { }
                finally
                {
                    // On the main thread, loading is hidden in every case, but action runs only if
                    // the user is still on the page that was read, so a late reply never redraws a
                    // page that is no longer shown.
                    Application.RunOnMainThread (() =>
                    {
                        MainPage.Loading.Hide ();
                        if ( page == pageIndex )
                            action ();
                    });
                }
            })
            { IsBackground = true }.Start ();
        }

    }
}
