/*
 * Builds a music-library page with a top bar holding a back button and a title, a scrolling list
 * with one row per playlist entry, and a bottom bar of four category buttons. Tapping a song sends
 * a play command for that song's number to the device named by the model's subnet and device IDs,
 * then closes the page. Each row's delete button edits the model's SDCardSongList, not the list
 * passed in. The page stays empty until Musiclist is called.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Shared;
using Color = Android.Graphics.Color;
using Path = System.IO.Path;

namespace Shared.SimpleControl.Phone.Music
{
	class A31ListMusic : FrameLayout
	{
		/// <summary>
		/// Top bar, sized, filled and added to the page in Musiclist.
		/// </summary>
		private FrameLayout TTopFrameLayout = new FrameLayout();
		/// <summary>
		/// Bottom category bar, placed directly under the song list in Musiclist.
		/// </summary>
		private FrameLayout middleFrameLayout = new FrameLayout();

		/// <summary>
		/// musicModel supplies the device address for commands and the SDCardSongList that delete
		/// edits; an empty playListmusic yields a list with no rows.
		/// </summary>
		public void Musiclist(MusicModel musicModel, List<KeyAndValue> playListmusic)
		{
			TTopFrameLayout.Width = LayoutParams.MatchParent;
			TTopFrameLayout.Height = Application.GetRealHeight(130);


			TTopFrameLayout.BackgroundColor = SkinStyle.Current.MainColor;
			this.AddChidren(TTopFrameLayout);
			var Back = new Button
			{
				Width = Application.GetRealWidth(72),
				Height = Application.GetRealHeight(89),
				X = Application.GetRealWidth(40),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "MusicIcon/PlayBack.png"
			};
			TTopFrameLayout.AddChidren(Back);
			Back.MouseDownEventHandler += Back_MouseDownEventHandler;
			var title = new Button
			{
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(200),
				Gravity = Gravity.CenterVertical,

				X = Application.GetRealWidth(200),
				Text = "本地音乐",
				TextSize = 18
			};
			TTopFrameLayout.AddChidren(title);

			// The list starts at height 130, where the top bar ends, and its Bottom then places
			// the menu bar at 130 + 906 = 1036 scaled units.
			var listsong = new VerticalScrolViewLayout
			{
				Width = LayoutParams.MatchParent,
				Height = Application.GetRealHeight(906),
				Y = Application.GetRealHeight(130),
				BackgroundColor = 0xFF2F2F2F,
			};
			this.AddChidren(listsong);

			for (int i = 0; i < playListmusic.Count; i++)
			{
				var rowsong = new RowLayout
				{
					Width = LayoutParams.MatchParent,
					Height = Application.GetRealHeight(100),
				};
				listsong.AddChidren(rowsong);
				var song = new Button
				{
					Width = Application.GetRealWidth(320),
					Height = LayoutParams.MatchParent,
					Text = playListmusic[i].name,
					TextAlignment = TextAlignment.CenterLeft,
					X = Application.GetRealWidth(20),
				};
				// The song number is kept in Tag and read only when the row is tapped.
				song.Tag = playListmusic[i].number;
				rowsong.AddChidren(song);
				song.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
				{
					// The payload is a fixed prefix, the song number and a trailing "2", so number
					// "5" gives "*Z011SONG52"; a null Tag leaves just the prefix and "2".
					Control.ControlBytesSend(Command.ControlMusicModel2, musicModel.SubnetID, musicModel.DeviceID, MusicModel.MusiceBytes("*Z011SONG" + song.Tag?.ToString() + "2"), SendCount.Three, null);
					RemoveFromParent();
				};
				var del = new Button()
				{
					Text = "删除",
					BackgroundColor = 0xFFFF0000,
				};
				del.Tag = playListmusic[i].number;
				// The delete button is attached as the row's right-side view.
				rowsong.AddRightView(del);
				del.MouseDownEventHandler += (object sender, MouseEventArgs e) =>
				{
					// Matching compares number strings and removes only the first match; with no
					// match the list is unchanged, but the row is still removed.
					for (int j = 0; j < musicModel.SDCardSongList.Count; j++)
					{
						if (musicModel.SDCardSongList[j].number == del.Tag.ToString())
						{
							musicModel.SDCardSongList.RemoveAt(j);
							break;
						}
					}
					rowsong.RemoveFromParent();
				};
			}

			middleFrameLayout.Width = LayoutParams.MatchParent;
			middleFrameLayout.Height = Application.GetRealHeight(106);
			middleFrameLayout.Y = listsong.Bottom;
			middleFrameLayout.BackgroundColor = SkinStyle.Current.MainColor;
			this.AddChidren(middleFrameLayout);
			var middleMenu = new FrameLayout
			{
				Width = LayoutParams.MatchParent,
				Height = Application.GetRealHeight(100),
				Y = Application.GetRealHeight(4),
			};
			middleFrameLayout.AddChidren(middleMenu);
			// The four category buttons have no handlers here; they sit at X -25, 142, 309 and
			// 466.
			var artistbtn = new Button
			{
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(200),
				X = Application.GetRealWidth(-25),
				Gravity = Gravity.CenterVertical,

				Text = "artists",
				TextSize = 18
			};
			middleMenu.AddChidren(artistbtn);

			var albumbtn = new Button
			{
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(200),
				X = Application.GetRealWidth(142),
				Gravity = Gravity.CenterVertical,

				Text = "albums",
				TextSize = 18
			};
			middleMenu.AddChidren(albumbtn);

			var songbtn = new Button
			{
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(200),
				X = Application.GetRealWidth(309),
				Gravity = Gravity.CenterVertical,

				Text = "songs",
				TextSize = 18
			};
			middleMenu.AddChidren(songbtn);


			var genresbtn = new Button
			{
				Width = Application.GetRealWidth(200),
				Height = Application.GetRealHeight(200),
				X = Application.GetRealWidth(466),
				Gravity = Gravity.CenterVertical,
				Text = "genres",
				TextSize = 18
			};
			middleMenu.AddChidren(genresbtn);
		}

		/// <summary>
		/// Back closes the page by detaching it from its parent.
		/// </summary>
		void Back_MouseDownEventHandler(object sender, MouseEventArgs e)
		{
			this.RemoveFromParent();
		}
	}
}
