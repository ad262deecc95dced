/*
 * Defines Newtonsoft-mapped data classes whose public field names match the keys of JSON replies,
 * plus an online-music page built as a FrameLayout. Show builds the page from the top down, with
 * each band placed at the Bottom of the band above it. The page ends in a scrolling list that the
 * search button fills. A search sends the typed text to a web query service, turns the reply into
 * A31SongList and adds one row per A31Song. Of the data classes, only A31Song and A31SongList are
 * used by the code here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone.Music
{
	/// <summary>
	/// 歌曲
	/// </summary>
	[Serializable]
    public class A31Song
	{
		/// <summary>
		/// songname and artistname are joined as "artist---song" to make each row's label in the
		/// search results; songid is carried but not read here.
		/// </summary>
		public string songname;
		public string artistname;
		public string songid;

	}
	/// <summary>
	/// 得到的歌曲列表
	/// </summary>
	[Serializable]
    public class A31SongList
	{
        /// <summary>
        /// Starts as an empty list, but a reply whose "song" key is null replaces it with null, so
        /// readers must still check for null.
        /// </summary>
        public List<A31Song> song=new List<A31Song>();
	}

    /// <summary>
    /// 在线音乐 歌曲详诉
    /// </summary>
    [Serializable]
    public class A31serarchSong
	{
		public string filename;//歌词
		public string totlen;//时长
		public string Title;//歌曲名字
		public string Artist;//歌手名字
		public string Album;//歌曲标签
	}
	/// <summary>
	/// a31 详情
	/// </summary>
	[Serializable]
    public class A31infolist
	{
		public string num;
        public List<A31serarchSong> infolist;
	}
	/// <summary>
    /// QQ音乐
	/// </summary>
	[Serializable]
    public class A31QQSong
	{
		public string duration;
		public string title;
		public string creator;
		public string album;

	}

	/// <summary>
	/// A recursive node: a node can hold child nodes through content.entries and through streams,
	/// so one reply can describe a nested tree of items.
	/// </summary>
	[Serializable]
    public class Airable
	{
		/// <summary>
		/// 播放音乐返回的id
		/// </summary>
		public string[] id;
		public string title;
		public string url;
		public Content content;
		public imag[] images;
		public Airable[] streams;
		public act[] actions;
		public artistalbum artist;
		public artistalbum album;
		public string duration;
		public string message;
	}
	/// <summary>
	/// Content
	/// </summary>
	[Serializable]
    public class Content
	{
        /// <summary>
        /// Child nodes of an Airable; null when the reply has no "entries" key.
        /// </summary>
        public Airable[] entries;
	}
	/// <summary>
    /// 专辑 歌手
	/// </summary>
	[Serializable]
    public class artistalbum
	{
		public string title;
	}

	[Serializable]
    public class act
	{
        /// <summary>
        /// Typed as object[] so that ids of mixed JSON types still deserialize, unlike Airable.id,
        /// which needs strings.
        /// </summary>
        public object[] id;
		public string title;
		public string url;
		public string images;
	}

	[Serializable]
    public class imag
	{
        public string url;
		public string width;
		public string height;

	}

	/// <summary>
	/// A31获取的数据
	/// </summary>
	[Serializable]
    public class a31wifi
	{
		/// <summary>
		/// All values are kept as raw strings, with no parsing or checks, so numeric or flag values
		/// must be converted by whoever reads them.
		/// </summary>
		public string ssid;
		public string WifiChannel;
		public string uuid;
		public string eth2;
		public string ra0;
		public string upnp_uuid;
		public string firmware;
		public string language;
		public string MAC;
		public string Release;
		public string psk;
		public string SSIDStrategy;
		public string netstat;
		public string apcli0;
	}

    [Serializable]
    public class tidalAirable
    {

        /// <summary>
        /// Same shape as the top level of Airable, except that id accepts any JSON type and entries
        /// come through ContentAirable.
        /// </summary>
        public object[] id;
        public string title;
        public string url;
        public ContentAirable content;
        public string message;
    }

    [Serializable]
    public class ContentAirable
    {
        public Airable[] entries;
    }
	/// <summary>
	/// 在线音乐管理
	/// </summary>
   internal class A31StreamingMusic:FrameLayout
	{
		/// <summary>
		/// Kept as fields rather than locals because each category handler recolours all four
		/// buttons, including ones created after that handler is attached; the handlers read these
		/// fields only when clicked, and by then all four are set.
		/// </summary>
		private Button popular;//热门
		private Button ballad;//流行
		private Button rock;//摇滚
		private Button classical;//经典
        /// <summary>
        /// 在线音乐界面
        /// </summary>
		public void Show(A31MusicModel a31)
		{
			//背景颜色
            BackgroundColor = 0xFF2F2F2F;

			// A 30-unit coloured strip at the top, which is why the title band starts at Y = 30.
			AddChidren(new Button
			{
				//背景
				Height = Application.GetRealHeight(30),
				BackgroundColor = SkinStyle.Current.MainColor,
			});

			var homePageTitle = new FrameLayout()
			{
				Height = Application.GetRealHeight(100),
				Y = Application.GetRealHeight(30),
                BackgroundColor = SkinStyle.Current.MainColor,
			};
            AddChidren(homePageTitle);

			Button Title = new Button
			{
				TextID = R.MyInternationalizationString.streamingmusic,
			};
			homePageTitle.AddChidren(Title);

			Button back = new Button()
			{
				Width = Application.GetRealWidth(82),
				Height = Application.GetRealHeight(89),
				X = Application.GetRealWidth(10),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "MusicIcon/HomepageBack.png",
			};

            homePageTitle.AddChidren(back);

            // Back closes this page by detaching it from its parent.
            back.MouseDownEventHandler += (sender, e) =>
			{
				RemoveFromParent();
			};

			Button close = new Button
			{
				Width = Application.GetRealWidth(104),
				Height = Application.GetRealHeight(32),
				X = Application.GetRealWidth(530),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "MusicIcon/RENVETO.png",

			};
            homePageTitle.AddChidren(close);

            FrameLayout hotLayout = new FrameLayout()
			{
				Height = Application.GetRealHeight(100),
				Y = homePageTitle.Bottom,
                BackgroundColor = 0xFF121212,
			};
            AddChidren(hotLayout);
			//在线音乐
			//热门
			popular = new Button()
			{
				Width = Application.GetRealWidth(160),
				Height = Application.GetRealHeight(100),
				TextID = R.MyInternationalizationString.Musicpopular,
			};
			hotLayout.AddChidren(popular);
			// The four category handlers work as a single-choice group: the clicked button takes
			// the highlight colour and the other three go back to white. They change colours only
			// and do not load any songs.
			popular.MouseUpEventHandler += (sender, e) =>
			{
				popular.TextColor = 0xFFFE5E00;
				ballad.TextColor = 0xFFFFFFFF;
				rock.TextColor = 0xFFFFFFFF;
				classical.TextColor = 0xFFFFFFFF;
			};

			//流行
			ballad = new Button()
			{
				Width = Application.GetRealWidth(160),
				Height = Application.GetRealHeight(100),
				X = popular.Right,
				TextID = R.MyInternationalizationString.Musicballad,
			};
			hotLayout.AddChidren(ballad);
			ballad.MouseUpEventHandler += (sender, e) =>
			{
				popular.TextColor = 0xFFFFFFFF;
				ballad.TextColor = 0xFFFE5E00;
				rock.TextColor = 0xFFFFFFFF;
				classical.TextColor = 0xFFFFFFFF;
			};

			//摇滚
			rock = new Button()
			{
				Width = Application.GetRealWidth(160),
				Height = Application.GetRealHeight(100),
				X = ballad.Right,
				TextID = R.MyInternationalizationString.Musicrock,
			};
			hotLayout.AddChidren(rock);

			rock.MouseUpEventHandler += (sender, e) =>
			{
				popular.TextColor = 0xFFFFFFFF;
				ballad.TextColor = 0xFFFFFFFF;
				rock.TextColor = 0xFFFE5E00;
				classical.TextColor = 0xFFFFFFFF;
			};

			//经典
			classical = new Button()
			{
				Width = Application.GetRealWidth(160),
				Height = Application.GetRealHeight(100),
				X = rock.Right,
				TextID = R.MyInternationalizationString.Musicclassical,
			};
			hotLayout.AddChidren(classical);

			classical.MouseUpEventHandler += (sender, e) =>
			{
				popular.TextColor = 0xFFFFFFFF;
				ballad.TextColor = 0xFFFFFFFF;
				rock.TextColor = 0xFFFFFFFF;
				classical.TextColor = 0xFFFE5E00;
			};

			// Search band: a text box and a search button at Y 230 design units, under the 30 +
			// 100 + 100 of the bands above.
			FrameLayout searchLayout = new FrameLayout()
			{
				Height = Application.GetRealHeight(130),
                BackgroundColor = 0xFF2F2F2F,
				Y = hotLayout.Bottom,
			};
            AddChidren(searchLayout);

			var songName = new EditText()
			{
				Width = Application.GetRealWidth(400),
				Height = Application.GetRealHeight(75),
				Radius = (uint)Application.GetRealHeight(6),
				Gravity = Gravity.CenterVertical,
				X = 40,
				BackgroundColor = 0xFF4D4D4D,

			};
			searchLayout.AddChidren(songName);

			Button search = new Button()
			{
				//背景
				Width = Application.GetRealWidth(120),
				Height = Application.GetRealHeight(75),
				Gravity = Gravity.CenterVertical,
				UnSelectedImagePath = "MusicIcon/seekSelected.png",
				X = Application.GetRealWidth(530),
			};
			searchLayout.AddChidren(search);

			Button seekWhite = new Button()
			{
				Height = Application.GetRealHeight(4),
				Y = searchLayout.Bottom,
				UnSelectedImagePath = "MusicIcon/MusicThread.png",
			};
			AddChidren(seekWhite);
			//歌曲列表

            VerticalScrolViewLayout middle = new VerticalScrolViewLayout()
			{
				Y = seekWhite.Bottom,
				Height = Application.GetRealHeight(Application.DesignHeight - 230 - 130),
				BackgroundColor = 0xFF2F2F2F,
			};
            // Its height is the design height minus 230 + 130 = 360, the summed heights of the
            // bands stacked above it.
            AddChidren(middle);
            // Each search clears the previous results first, so an empty or failed search leaves
            // the list blank rather than stale. The request runs on the same call, inside the
            // click handler.
            search.MouseUpEventHandler += (sender, e) =>
            {
                middle.RemoveAll();
                var a31song = serarchSong(songName.Text);
                A31SongList songlist = JsonConvert.DeserializeObject<A31SongList>(a31song);
                // A failed request returns "", which Json.NET turns into null, so this check
                // covers network errors, empty replies and replies with no song list.
                if (songlist == null || songlist.song == null)
                {
                    return;
                }
	  
                // 1-based row counter: the first song gets Tag 1, the second Tag 2, and so on.
                int i = 0;
                foreach (var song in songlist.song)
                {
                    i++;
                    RowLayout List = new RowLayout()
                    {
                        Height = Application.GetRealHeight(100),
                    };
                    middle.AddChidren(List);

                    Button songmker = new Button()
                    {
                        //背景
                        Width = Application.GetRealWidth(80),
                        Height = Application.GetRealHeight(70),
                        X = Application.GetRealWidth(10),
                        Gravity = Gravity.CenterVertical,
                        UnSelectedImagePath = "MusicIcon/PlayMusic.png",
                    };
                    List.AddChidren(songmker);


                    // Fills the row to the right of the 120-unit play icon; the Tag set below
                    // stores the row's position in the results.
                    Button length = new Button()
                    {
                        Width = LayoutParams.MatchParent,
                        Height = Application.GetRealHeight(100),
                        Text = song.artistname + "---" + song.songname,
                        TextAlignment = TextAlignment.CenterVertical,
                        X = Application.GetRealWidth(120),
                    };
                    length.Tag = i;
                    List.AddChidren(length);
                }
            };
  

		}
		/// <summary>
		/// 搜索歌曲
		/// </summary>
		private string serarchSong(string songName)
		{
			// Downloads the reply as raw bytes and returns it as text. The caller parses it as
			// JSON. A null name is sent as an empty query, and EscapeDataString keeps spaces and
			// symbols from breaking the URL.
			WebClient weeClient = new WebClient();
			try
			{
				// The song name is URL-encoded into the query, and the response body is
				// decoded as UTF-8 JSON text.
				Byte[] pageData = weeClient.DownloadData(new Uri(Shared.AppSettings.Get("BaiduMusicUrl", "http://tingapi.ting.baidu.com") + "/v1/restserver/ting?format=json&calback=&from=webapp_music&method=baidu.ting.search.catalogSug&query=" + Uri.EscapeDataString(songName ?? string.Empty)));
                return Encoding.UTF8.GetString(pageData, 0, pageData.Length);
			}
			catch
			{
				// Every exception, whether from the network, the URI or decoding, becomes an empty
				// string, and the caller treats that as "no results".
				return "";
			}
		}
	}
}
