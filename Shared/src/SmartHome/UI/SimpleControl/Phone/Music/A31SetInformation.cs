using System;
using Shared;
using Shared.Net;
using Shared.SimpleControl;
using SmartHome.UI.SimpleControl;

namespace SmartHome.UI.SimpleControl.Phone.Music
{
	/// <summary>
	/// Settings panel for the player. It offers a rename entry and a back button over a full-height
	/// dark panel.
	/// </summary>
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
			// Fills the rest of the design height below the 30-unit top strip that the first
			// button occupies.
			frameLayout.Height = Application.GetRealHeight(Application.DesignHeight - 30);
			frameLayout.Y = Application.GetRealHeight(30);
			frameLayout.BackgroundColor = 4279769112u;
			AddChidren(frameLayout);
			FrameLayout frameLayout2 = new FrameLayout();
			frameLayout2.Height = Application.GetRealHeight(100);
			frameLayout2.Y = Application.GetRealHeight(500);
			frameLayout.AddChidren(frameLayout2);
			Button child = new Button
			{
				Width = Application.GetRealWidth(61),
				Height = Application.GetRealHeight(81),
				UnSelectedImagePath = "MusicIcon/rename.png",
				SelectedImagePath = "MusicIcon/renameselected.png",
				TextAlignment = TextAlignment.CenterLeft,
				X = Application.GetRealWidth(30)
			};
			frameLayout2.AddChidren(child);
			Button button = new Button();
			button.Height = Application.GetRealHeight(100);
			button.TextAlignment = TextAlignment.CenterLeft;
			button.X = Application.GetRealWidth(130);
			button.TextID = Shared.SimpleControl.R.MyInternationalizationString.rename;
			button.TextSize = 18f;
			frameLayout2.AddChidren(button);
			// One handler is shared by the icon and the label, so tapping either one opens the
			// same rename page.
			EventHandler<MouseEventArgs> value = delegate
			{
				A31Rename a31Rename = new A31Rename();
				MainPage.MainFrameLayout.AddChidren(a31Rename);
				a31Rename.show(a31);
			};
			button.MouseUpEventHandler += value;
			child.MouseUpEventHandler += value;
			FrameLayout frameLayout3 = new FrameLayout();
			frameLayout3.Height = Application.GetRealHeight(100);
			// This height is converted with GetRealWidth rather than GetRealHeight, so its screen
			// position follows the width scaling.
			frameLayout3.Y = Application.GetRealWidth(1000);
			frameLayout.AddChidren(frameLayout3);
			Button button2 = new Button();
			button2.Height = Application.GetRealHeight(100);
			button2.TextID = Shared.SimpleControl.R.MyInternationalizationString.back;
			button2.Gravity = Gravity.CenterHorizontal;
			button2.TextSize = 18f;
			frameLayout3.AddChidren(button2);
			button2.MouseUpEventHandler += delegate
			{
				RemoveFromParent();
			};
		}
	}
}
