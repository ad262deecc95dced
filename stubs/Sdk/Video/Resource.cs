// Stand-in for the video-intercom SDK's Android resource ids (video.Resource), which the bridge
// (com.calrabex.global's Video.cs) copies into MyR.HashMap by reflection: the few resources of the
// stand-in's call screen (its layout). Ids follow Android's 0x7fTTEEEE form (TT: resource type, EEEE: entry).
namespace video
{
	public partial class Resource
	{
		public partial class Animation
		{
		}

		public partial class Attribute
		{
		}

		public partial class Color
		{
		}

		public partial class Dimension
		{
		}

		public partial class Drawable
		{
		}

		public partial class Id
		{
		}

		public partial class Layout
		{
			public static int video_call = 0x7f070000;
		}

		public partial class String
		{
		}

		public partial class Style
		{
		}

		public partial class Styleable
		{
		}
	}
}
