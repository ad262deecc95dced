/*
 * Builds a screen for managing the named playlists held in A31MusicModel.Current.ListInfos: a
 * header with a back button, a name field with an add button, and a scrolling area with one row
 * per list. Show lays out the fixed parts and then calls showList, which rebuilds the rows from
 * the model. Adding or deleting a list changes the model and saves it at once. When Show receives
 * a MusicInfo, tapping a row adds that track to the chosen list and closes the screen; without
 * one, tapping opens A31AddListMuisc with that list's tracks. The middle field is set in Show and
 * read by showList, so Show must run first.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Shared;
using Shared.SimpleControl.R;
using SmartHome;

namespace Shared.SimpleControl.Phone.Music
{
    class A31MyList : FrameLayout
    {
        /// <summary>
        /// Scroll area holding the list rows; created in Show, then emptied and refilled by
        /// showList on every redraw.
        /// </summary>
        private VerticalScrolViewLayout middle;
        /// <summary>
        /// A null musicInfo means browse mode, and a non-null one means add-to-list mode; the value
        /// is captured by the row handlers built in showList.
        /// </summary>
        public void Show(MusicInfo musicInfo = null)
        {
            /////////////////top
            this.AddChidren(new Button
            {
                Height = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            });
            // Placed at Y 36 so it sits directly under the 36-unit strip added above; together
            // they take 126 units of height.
            FrameLayout top = new FrameLayout
            {
                Height = Application.GetRealHeight(90),
                Y = Application.GetRealHeight(36),
                BackgroundColor = SkinStyle.Current.MusicTopFrameLayout
            };
            this.AddChidren(top);
            Button back = new Button
            {
                TextID = MyInternationalizationString.MusicMylist,
                TextColor = SkinStyle.Current.MusicTextColor
            };
            top.AddChidren(back);
            Button logo = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = MainPage.LogoString
            };
            top.AddChidren(logo);
            Button goback = new Button
            {
                Width = Application.GetRealWidth(82),
                Height = Application.GetRealHeight(89),
                X = Application.GetRealWidth(10),
                Gravity = Gravity.CenterVertical,
                UnSelectedImagePath = "MusicIcon/HomepageBack.png"
            };
            top.AddChidren(goback);
            // Closing only detaches this layout from its parent; every change has already been
            // saved when it was made, so nothing is written here.
            goback.MouseDownEventHandler += (sender1, e1) =>
            {
                this.RemoveFromParent();
            };
            ////////////////middle
            FrameLayout middleTop = new FrameLayout
            {
                Height = Application.GetRealHeight(100),
                Y = top.Bottom,
                BackgroundColor = SkinStyle.Current.MusicMiddleBackgroundColor
            };
            this.AddChidren(middleTop);
            EditText editorListName = new EditText
            {
                Width = Application.GetMinReal(450),
                Height = Application.GetRealHeight(60),
                TextAlignment = TextAlignment.Gravity,
                X = Application.GetRealWidth(50),
                BackgroundColor = SkinStyle.Current.MusicEditTextBackgroundColor,
                PlaceholderText = Language.StringByID(MyInternationalizationString.newlist),
                PlaceholderTextColor = SkinStyle.Current.MusicEditTextPlaceholderTextColor,
                Gravity = Gravity.CenterVertical,
                TextColor = SkinStyle.Current.MusicTextColor,
                BorderWidth = 1,
                BorderColor = SkinStyle.Current.MusicEditBorderColor,
                Radius = 1
            };
            middleTop.AddChidren(editorListName);
            Button addlist = new Button
            {
                Width = Application.GetRealWidth(72),
                Height = Application.GetRealHeight(58),
                UnSelectedImagePath = "MusicIcon/add.png",
                X = Application.GetRealWidth(550),
                Gravity = Gravity.CenterVertical
            };
            middleTop.AddChidren(addlist);
            Button line = new Button
            {
                Y = middleTop.Bottom,
                Height = Application.GetRealHeight(4),
                BackgroundColor = SkinStyle.Current.MusicLineColor
            };
            this.AddChidren(line);
            middle = new VerticalScrolViewLayout();
            middle.Y = line.Bottom;
            // Fills the rest of the design height: 126 for the strip and header, 100 for the name
            // bar and 4 for the divider line.
            middle.Height = Application.GetRealHeight(Application.DesignHeight - 126 - 100 - 4);
            middle.BackgroundColor = SkinStyle.Current.MusicVerticalScrolViewLayout;
            this.AddChidren(middle);
            addlist.MouseUpEventHandler += (sender1, e1) =>
            {
                // Only an exactly empty name is refused; a name made of spaces passes this check.
                if (editorListName.Text == "")
                {
                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.listempty), Language.StringByID(MyInternationalizationString.Close)).Show();
                    return;
                }
                // List names act as keys, because rows and delete buttons find their list by name,
                // so an exact, case-sensitive match with any existing list is refused.
                foreach (ListInfo item in A31MusicModel.Current.ListInfos)
                {
                    if (item.ListName == editorListName.Text)
                    {
                        new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.listsame), Language.StringByID(MyInternationalizationString.Close)).Show();
                        return;
                    }
                }
                // The model is saved before showList runs, and showList redraws every row, so the
                // new list appears as the last row; the name field keeps its text.
                A31MusicModel.Current.ListInfos.Add(new ListInfo { ListName = editorListName.Text });
                A31MusicModel.Save();
                showList(musicInfo);
            };
            showList(musicInfo);
        }

        private void showList(MusicInfo musicInfo)
        {
            // Clearing first keeps repeated calls, such as the one after each add, from stacking
            // duplicate rows.
            middle.RemoveAll();
            foreach (ListInfo item in A31MusicModel.Current.ListInfos)
            {
                RowLayout addlistrow = new RowLayout
                {
                    Height = Application.GetRealHeight(100),
                    LineColor = SkinStyle.Current.MusicRowLayoutLineColor
                };
                middle.AddChidren(addlistrow);
                Button radius = new Button
                {
                    Width = Application.GetRealWidth(36),
                    Height = Application.GetRealHeight(36),
                    TextAlignment = TextAlignment.Gravity,
                    X = Application.GetRealWidth(20),
                    UnSelectedImagePath = "MusicIcon/radius.png",
                    Gravity = Gravity.CenterVertical
                };
                addlistrow.AddChidren(radius);
                Button next = new Button
                {
                    Width = Application.GetRealWidth(87),
                    Height = Application.GetRealHeight(100),
                    UnSelectedImagePath = "MusicIcon/Next.png",
                    SelectedImagePath = "MusicIcon/NextSelecte.png",
                    X = Application.GetRealWidth(550),
                    Gravity = Gravity.CenterVertical
                };
                addlistrow.AddChidren(next);
                Button listnamet = new Button
                {
                    Height = Application.GetRealHeight(100),
                    TextAlignment = TextAlignment.Gravity,
                    X = Application.GetRealWidth(120),
                    Text = item.ListName,
                    TextColor = SkinStyle.Current.MusicTextColor
                };
                addlistrow.AddChidren(listnamet);

                // One handler is shared by the icon, the arrow and the name button, so tapping any
                // of them does the same thing; it finds the list through the displayed name, not
                // through the loop variable.
                EventHandler<MouseEventArgs> itemClickEventHandler = (sender1, e1) =>
                {
                    if (musicInfo == null)
                    {
                        ListInfo list = A31MusicModel.Current.ListInfos.Find(obj => obj.ListName == listnamet.Text);
                        // Returns quietly if no list has this name any more.
                        if (list == null) return;
                        A31AddListMuisc add = new A31AddListMuisc();
                        MainPage.MainFrameLayout.AddChidren(add);
                        // Receives the list's own MusicInfoList object, not a copy made here.
                        add.Show(listnamet.Text, list.MusicInfoList);
                        return;
                    }
                    ListInfo listInfo = A31MusicModel.Current.ListInfos.Find(obj => obj.ListName == listnamet.Text);
                    if (listInfo == null) return;
                    // A track counts as already present when a track with the same Title is in the
                    // list; in that case nothing is added or saved, but the screen still closes
                    // and the success tip is still shown.
                    MusicInfo music = listInfo.MusicInfoList.Find(obj => obj.Title == musicInfo.Title);
                    if (music == null)
                    {
                        listInfo.MusicInfoList.Add(musicInfo);
                        A31MusicModel.Save();
                    }
                    this.RemoveFromParent();

                    MainPage.AddTip(Language.StringByID(MyInternationalizationString.addsuccess), 1000);
                };
                radius.MouseUpEventHandler += itemClickEventHandler;
                next.MouseUpEventHandler += itemClickEventHandler;
                listnamet.MouseUpEventHandler += itemClickEventHandler;

                // Attached to the row as its right view; Tag stores the list name so the handler
                // can find the entry to remove.
                Button del = new Button
                {
                    TextID = MyInternationalizationString.Musicdel,
                    Tag = item.ListName,
                    BackgroundColor = 0xFFFF0000,
                };
                del.MouseUpEventHandler += (sender1, e1) =>
                {
                    // Removes only the first list whose name matches and then stops; with names
                    // kept unique by the add check, that is the one this row shows.
                    for (int index = 0; index < A31MusicModel.Current.ListInfos.Count; index++)
                    {
                        if (A31MusicModel.Current.ListInfos[index].ListName == (del.Tag.ToString()))
                        {
                            A31MusicModel.Current.ListInfos.RemoveAt(index);
                            break;
                        }
                    }
                    // Only this row is taken out of the scroll area, with no full redraw through
                    // showList; the model is then saved without the removed list.
                    addlistrow.RemoveFromParent();
                    A31MusicModel.Save();
                };
                addlistrow.AddRightView(del);
            }
        }
    }
}
