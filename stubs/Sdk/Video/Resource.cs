// Stand-in for the video-intercom SDK's Android resource ids (video.Resource), which the bridge
// (003 Video.cs) copies into MyR.HashMap by reflection: the few resources of the stand-in's call
// screen. Ids follow Android's 0x7fTTEEEE form (TT: resource type, EEEE: entry).
namespace video
{
	public partial class Resource
	{
		public partial class Animation
		{
			public static int video_slide_in = 0x7f010000;
		}

		public partial class Attribute
		{
			public static int video_mode = 0x7f020000;
		}

		public partial class Color
		{
			public static int video_background = 0x7f030000;
		}

		public partial class Dimension
		{
			public static int video_button_size = 0x7f040000;
		}

		public partial class Drawable
		{
			public static int video_hangup = 0x7f050000;
		}

		public partial class Id
		{
			public static int video_surface = 0x7f060000;
		}

		public partial class Layout
		{
			public static int video_call = 0x7f070000;
		}

		public partial class String
		{
			public static int video_calling = 0x7f080000;
		}

		public partial class Style
		{
			public static int VideoTheme = 0x7f090000;
		}

		public partial class Styleable
		{
			public static int[] VideoView = new int[] { 0x7f020000 };
			public static int VideoView_video_mode = 0;
		}
	}
}
