/*
 * Builds a dialog for adding a custom channel to an infrared TV device. The channel gets a name, a
 * number of at most six characters and an icon. The icon can come from a 44-image grid, a camera
 * shot or a picked photo, and the preview button's image path holds the current choice until save
 * reads it. Save checks the input, adds an InfraredCustomChannel to the device's list and persists
 * the device under its LoopID. It then hands the device back through the caller's callback and
 * closes. Any failure along the save path ends in the same "enter correct data" alert.
 */
using System;
using System.Collections.Generic;
using Shared.IO;
using Shared.SimpleControl;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A dialog with no fields of its own; all state lives in controls and closure variables
    /// created by Show.
    /// </summary>
    public class UserTVAddCustomChannel : Dialog
    {

        /// <summary>
        /// Only sets the background colour; nothing is laid out until Show is called.
        /// </summary>
        public UserTVAddCustomChannel() : base()
        {
            BackgroundColor = SkinStyle.Current.ViewColor;
        }

        /// <summary>
        /// infrared is changed in place only when save succeeds, and BackAction is invoked only
        /// then; leaving through the back button never calls it.
        /// </summary>
        public void Show(InfraredMode infrared, Action<InfraredMode> BackAction)
        {

            // The bar's height of 126 is the same value used as the Y of the first input row, so
            // the two must change together.
            FrameLayout top = new FrameLayout()
            {
                Height = Application.GetRealHeight(126),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(top);

            Button btnTitle = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.TV),
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            top.AddChidren(btnTitle);

            Button logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Y = Application.GetRealHeight(36),
                UnSelectedImagePath = MainPage.LogoString,
            };
            top.AddChidren(logo);

            Button btnBack = new Button()
            {
                Y = Application.GetRealHeight(35),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                SelectedImagePath = "Item/BackSelected.png",
                UnSelectedImagePath = "Item/Back.png",
            };
            top.AddChidren(btnBack);
            // Closes without saving or calling BackAction, so nothing typed here is kept.
            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                Close();
            };

            // Input rows are stacked: this one starts at the top bar's height, and each later
            // block takes its Y from the previous block's Bottom, so changing one height shifts
            // everything below it.
            FrameLayout body = new FrameLayout()
            {
                Y = Application.GetRealHeight(126),
                Height = Application.GetRealHeight(105),
            };
            AddChidren(body);

            Button bodyLeftPicture = new Button()
            {
                X = Application.GetRealWidth(25),
                Gravity = Gravity.CenterVertical,
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png"
            };
            body.AddChidren(bodyLeftPicture);

            //底框
            EditText etChannelName = new EditText()
            {
                Width = Application.GetRealWidth(550),
                X = Application.GetRealWidth(60),
                PlaceholderText = Language.StringByID(MyInternationalizationString.ChannelName),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15
            };
            body.AddChidren(etChannelName);

            Button bodyBottomLine = new Button()
            {
                Height = Application.GetRealHeight(3),
                Y = body.Height - 1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            body.AddChidren(bodyBottomLine);

            FrameLayout body2 = new FrameLayout()
            {
                Height = Application.GetRealHeight(105),
                Y = body.Bottom,
            };
            AddChidren(body2);

            Button body2LeftPicture = new Button()
            {
                Width = Application.GetRealWidth(10),
                Height = Application.GetRealHeight(10),
                X = Application.GetRealWidth(25),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "Item/Point.png",
                SelectedImagePath = "Item/Point.png",
            };
            body2.AddChidren(body2LeftPicture);

            //底框
            EditText etChannelNumber = new EditText()
            {
                X = Application.GetRealWidth(60),
                Width = Application.GetRealWidth(550),
                PlaceholderText = Language.StringByID(MyInternationalizationString.ChannelNumber),
                PlaceholderTextColor = SkinStyle.Current.PlaceholderTextColor,
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 15
            };
            body2.AddChidren(etChannelNumber);
            // Caps the number at six characters by rewriting Text, e.g. typing "1234567" leaves
            // "123456"; the rewritten text is six long, so a repeated event does not cut it again.
            etChannelNumber.TextChangeEventHandler += (sender, e) =>
            {
                if (e.Length > 6)
                {
                    etChannelNumber.Text = e.Remove(6);
                }
            };

            Button body2BottomLine = new Button()
            {
                Y = Application.GetRealHeight(105) - 1,
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            body2.AddChidren(body2BottomLine);

            FrameLayout body3 = new FrameLayout()
            {
                Y = body2.Bottom,
                Height = Application.GetRealHeight(190),
            };
            AddChidren(body3);

            // Its UnSelectedImagePath is the chosen icon: grid taps, camera results and save all
            // go through this property. It starts as "TV/TV3_1.png", the same image as the first
            // grid cell.
            Button bodyMiddlePicture = new Button()
            {
                X = Application.GetRealWidth(25),
                Y = Application.GetRealHeight(15),
                Width = Application.GetRealWidth(225),
                Height = Application.GetRealHeight(165),
                UnSelectedImagePath = "TV/TV3_1.png",
            };
            body3.AddChidren(bodyMiddlePicture);

            // One-pixel vertical divider placed 20 units right of the preview; the two picture
            // buttons take their X from its Right.
            Button body3MiddleSpace = new Button()
            {
                X = bodyMiddlePicture.Right + Application.GetRealWidth(20),
                Width = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            body3.AddChidren(body3MiddleSpace);

            Button btnTakePictrue = new Button()
            {
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(90),
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.TakePhoto,
                UnSelectedImagePath = "TV/TV3_photo.png",
                SelectedImagePath = "TV/TV3_photo_on.png",
                X = body3MiddleSpace.Right,
            };
            body3.AddChidren(btnTakePictrue);

            Button body3MiddleSpace2 = new Button()
            {
                X = btnTakePictrue.X,
                Y = btnTakePictrue.Bottom,
                Width = btnTakePictrue.Width,
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            body3.AddChidren(body3MiddleSpace2);

            Button btnSelectPictrue = new Button()
            {
                X = btnTakePictrue.X,
                Y = body3MiddleSpace2.Bottom,
                Width = btnTakePictrue.Width,
                Height = btnTakePictrue.Height,
                TextID = MyInternationalizationString.SelectPicture,
                TextColor = SkinStyle.Current.TextColor1,
                UnSelectedImagePath = "TV/TV3_photo.png",
                SelectedImagePath = "TV/TV3_photo_on.png"
            };
            body3.AddChidren(btnSelectPictrue);

            // One Guid variable is shared by both picture handlers and their callbacks; each tap
            // replaces it, so every capture is stored under a fresh name.
            Guid pid = Guid.NewGuid();
            // Marks this button selected and the other unselected, then asks the camera to save a
            // new shot under the Guid string.
            btnTakePictrue.MouseUpEventHandler += delegate
            {
                btnTakePictrue.IsSelected = true;
                pid = Guid.NewGuid();
                btnSelectPictrue.IsSelected = false;

                Camera.TakePicture((obj) =>
                {
                    // A null result leaves the preview unchanged; otherwise the preview points at
                    // the file named by the Guid string, as read when the callback runs.
                    if (obj != null)
                    {
                        bodyMiddlePicture.UnSelectedImagePath = pid.ToString();
                    }
                }, pid.ToString(), false);
            };
            // Mirrors the take-photo handler, but picks an existing picture and flips the
            // selection the other way.
            btnSelectPictrue.MouseUpEventHandler += delegate
            {
                btnTakePictrue.IsSelected = false;
                pid = Guid.NewGuid();
                btnSelectPictrue.IsSelected = true;
                Camera.SelectPicture((obj) =>
                {
                    if (obj != null)
                    {
                        bodyMiddlePicture.UnSelectedImagePath = pid.ToString();
                    }
                }, pid.ToString(), false);

            };

            Button body3Bottom = new Button()
            {
                Y = body3.Height - 1,
                Height = 1,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            body3.AddChidren(body3Bottom);

            // Scrollable icon grid 15 units below the picture block; it holds rows of three icons
            // with a spacer after each row.
            VerticalScrolViewLayout bodyBottom = new VerticalScrolViewLayout()
            {
                Height = Application.GetRealHeight(500),
                Y = body3.Bottom + Application.GetRealHeight(15),
            };
            AddChidren(bodyBottom);

            // Counts icons already added across all rows; it is incremented before use, so image
            // names run from 1 to 44.
            int index = 0;

            // Trace: rows 1–14 each add three icons (index 3, 6 … 42); row 15 adds 43 and 44, then
            // hits the limit on its third pass. The loop condition then ends the grid at 15 rows.
            do
            {
                HorizontalScrolViewLayout line = new HorizontalScrolViewLayout()
                {
                    Height = Application.GetMinRealAverage(125),
                    ScrollEnabled = false,
                };
                bodyBottom.AddChidren(line);

                for (int i = 0; i < 3; i++)
                {
                    // Stops the last row early once all 44 images are placed, leaving that row
                    // with two icons.
                    if (index >= 44) break;
                    index++;
                    // For example, index 7 gives "TV/TV3_7.png"; the same naming supplies the
                    // preview's default image.
                    string p = "TV/TV3_" + index + ".png";

                    Button space = new Button()
                    {
                        Width = Application.GetRealWidth(25),
                    };
                    line.AddChidren(space);

                    Button btnIcon = new Button()
                    {
                        Width = Application.GetMinRealAverage(180),
                        UnSelectedImagePath = p,
                    };
                    line.AddChidren(btnIcon);

                    // btnIcon is declared inside the loop body, so each handler captures its own
                    // button and copies that icon's path into the preview.
                    btnIcon.MouseUpEventHandler += (sender, e) =>
                    {
                        bodyMiddlePicture.UnSelectedImagePath = btnIcon.UnSelectedImagePath;
                    };
                }

                Button rowSpace = new Button()
                {
                    Height = Application.GetRealHeight(20),
                };
                bodyBottom.AddChidren(rowSpace);
            }
            while (index < 44);

            Button bottomSpace = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(5),
                Y = bodyBottom.Bottom,
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(bottomSpace);

            Button _bodyBottom = new Button()
            {
                Width = LayoutParams.MatchParent,
                Height = Application.GetRealHeight(75),
                Y = bottomSpace.Bottom + Application.GetRealHeight(18),
                TextID = MyInternationalizationString.SAVE,
                TextSize = 15,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
            };
            AddChidren(_bodyBottom);

            // Validates the input, rejects a duplicate name, builds and stores the channel, then
            // returns the device to the caller and closes.
            _bodyBottom.MouseUpEventHandler += (sender, e) =>
            {
                try
                {
                    int result = 0;
                    string txtChannelNumber = etChannelNumber.Text.Trim();

                    // Blank or whitespace-only fields throw, and the catch below turns that into
                    // the correct-data alert.
                    if (string.IsNullOrEmpty(etChannelName.Text.Trim()) ||
                        string.IsNullOrEmpty(etChannelNumber.Text.Trim()))
                    {
                        throw new Exception();
                    }

                    // The number must parse as an int, so "12a" ends in the alert. The parsed
                    // value is not kept: "007" is stored as the text "007".
                    if (int.TryParse(txtChannelNumber, out result))
                    {
                        foreach (var item in infrared.InfraredCustomChannel)
                        {
                            // Exact, case-sensitive match on the trimmed name; the return leaves
                            // the dialog open without saving and does not reach the catch.
                            if (item.ChannelName == etChannelName.Text.Trim())
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip),
                                    Language.StringByID(MyInternationalizationString.HaveTheSame),
                                    Language.StringByID(MyInternationalizationString.Close)).Show();
                                return;
                            }
                        }

                        InfraredCustomChannel channel = new InfraredCustomChannel();
                        channel.ChannelName = etChannelName.Text.Trim();
                        channel.ChannelNumber = etChannelNumber.Text.Trim();
                        channel.loopID = infrared.LoopID;
                        // If the port value cannot be converted to a byte, the exception lands in
                        // the catch and the channel is not added.
                        channel.port = Convert.ToByte(infrared.Port);

                        // Built from the untrimmed field text, so spaces typed around the name or
                        // number become part of this file name, unlike the stored channel fields.
                        string path = "Image_" + infrared.Name + etChannelName.Text + etChannelNumber.Text;
                        // Only a preview path equal to "GlobalTVPicture" is renamed to the
                        // per-channel name and adopted. For any other path, a file already at the
                        // per-channel name is deleted and the preview path is stored unchanged.
                        if (bodyMiddlePicture.UnSelectedImagePath == "GlobalTVPicture")
                        {
                            FileUtils.ReNameFile(bodyMiddlePicture.UnSelectedImagePath, path);
                            bodyMiddlePicture.UnSelectedImagePath = path;
                        }
                        else
                        {
                            FileUtils.DeleteFile(path);
                        }

                        // Ends up as a grid path such as "TV/TV3_5.png", a Guid file name from a
                        // capture, or the renamed per-channel file.
                        channel.ChannelIconPath = bodyMiddlePicture.UnSelectedImagePath;

                        // The list is changed and saved before BackAction runs, so the caller
                        // already sees the persisted channel; the dialog closes last.
                        infrared.InfraredCustomChannel.Add(channel);
                        FileUtils.SaveEquipmentMessage(infrared, infrared.LoopID.ToString());
                        BackAction(infrared);
                        Close();
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // Catches every failure above, from validation throws to conversion or file
                    // errors, and shows the same message.
                    new Alert(Language.StringByID(MyInternationalizationString.Tip),
                        Language.StringByID(MyInternationalizationString.PleaseEnterTheCorrectData),
                        Language.StringByID(MyInternationalizationString.Close)).Show();
                }
            };
        }
    }
}
