/*
 * Builds a full-screen settings page under a 30-unit status strip, with a rename row and a back
 * row. Tapping the rename icon or its label opens an A31Rename page for the same A31MusicModel,
 * and the back button detaches this page.
 */
using System;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using SmartHome.UI.SimpleControl;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
	internal class A31SetInformation : FrameLayout
	{
		public void show(A31MusicModel a31)
		{
			AddChidren(new Button
			{
				Height = Application.GetRealHeight(30),
				BackgroundColor = SkinStyle.Current.MainColor
			});
			FrameLayout frameLayout = new FrameLayout();
			// The panel fills the design height minus the strip and starts right below it.
			frameLayout.Height = Application.GetRealHeight(Application.DesignHeight - 30);
			frameLayout.Y = Application.GetRealHeight(30);
			frameLayout.BackgroundColor = 4279769112u;
			AddChidren(frameLayout);
			FrameLayout renameRow = new FrameLayout();
			renameRow.Height = Application.GetRealHeight(100);
			renameRow.Y = Application.GetRealHeight(500);
			frameLayout.AddChidren(renameRow);
			Button renameIcon = new Button
			{
				Width = Application.GetRealWidth(61),
				Height = Application.GetRealHeight(81),
				UnSelectedImagePath = "MusicIcon/rename.png",
				SelectedImagePath = "MusicIcon/renameselected.png",
				TextAlignment = TextAlignment.CenterLeft,
				X = Application.GetRealWidth(30)
			};
			renameRow.AddChidren(renameIcon);
			Button renameButton = new Button();
			renameButton.Height = Application.GetRealHeight(100);
			renameButton.TextAlignment = TextAlignment.CenterLeft;
			renameButton.X = Application.GetRealWidth(130);
			renameButton.TextID = Shared.SimpleControl.R.MyInternationalizationString.rename;
			renameButton.TextSize = 18f;
			renameRow.AddChidren(renameButton);
			// One handler is shared by the icon and the label so both hit areas act alike. Each
			// tap adds a new A31Rename to MainFrameLayout and leaves this page in place.
			EventHandler<MouseEventArgs> openRename = delegate
			{
				A31Rename a31Rename = new A31Rename();
				MainPage.MainFrameLayout.AddChidren(a31Rename);
				a31Rename.show(a31);
			};
			renameButton.MouseUpEventHandler += openRename;
			renameIcon.MouseUpEventHandler += openRename;
			FrameLayout backRow = new FrameLayout();
			backRow.Height = Application.GetRealHeight(100);
			backRow.Y = Application.GetRealWidth(1000);
			frameLayout.AddChidren(backRow);
			Button backButton = new Button();
			backButton.Height = Application.GetRealHeight(100);
			backButton.TextID = Shared.SimpleControl.R.MyInternationalizationString.back;
			backButton.Gravity = Gravity.CenterHorizontal;
			backButton.TextSize = 18f;
			backRow.AddChidren(backButton);
			backButton.MouseUpEventHandler += delegate
			{
				RemoveFromParent();
			};
		}
	}
}
