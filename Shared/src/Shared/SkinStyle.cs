/*
 * Holds one set of ARGB colours and fills it from the chosen skin. Current creates a single shared
 * instance on first use and loads it through ChangeColor. ChangeColor picks BlackStyle or
 * WhiteStyle from UserConfig.SkinCode. Each of those assigns every colour field, so reloading the
 * same instance for another skin leaves no value from the previous one.
 */
using System;

namespace Shared
{
	/// <summary>
	/// The colours of the app's skins. UserConfig.SkinCode chooses the skin: 0 is the black style ("Phone"),
	/// 1 the white style ("Phone2"); ChangeColor (MainPage.RestroeSkin calls it after a change) loads the colours
	/// of the chosen skin, and views built afterwards read them. Colours are ARGB.
	/// </summary>
	public class SkinStyle
	{
		/// <summary>
		/// Null until Current is first read; nothing here resets it, so a later skin change reloads
		/// this same instance through ChangeColor.
		/// </summary>
		static SkinStyle current;

		public static SkinStyle Current
		{
			get
			{
				// The colours are loaded before the instance is stored, so the first reader never
				// gets unloaded fields.
				if (current == null)
				{
					var style = new SkinStyle ();
					style.ChangeColor ();
					current = style;
				}
				return current;
			}
		}

		/// <summary>Page background.</summary>
		public uint MainColor;
		/// <summary>Panels and rows on a page.</summary>
		public uint ViewColor;
		/// <summary>
		/// Equal to MainColor in both styles.
		/// </summary>
		public uint BackGround;
		/// <summary>
		/// Equal to TextColor1 in both styles.
		/// </summary>
		public uint TextColor;
		/// <summary>Main text.</summary>
		public uint TextColor1;
		/// <summary>Secondary text.</summary>
		public uint TextColor2;
		/// <summary>Selected text, highlights.</summary>
		public uint SelectedColor;
		public uint ButtonColor;
		public uint ButtonColor1;
		/// <summary>The tip strip MainPage.AddTip shows.</summary>
		public uint AddTipButtonColor;
		public uint BorderColor;
		public uint LineColor;
		public uint LineColor2;
		/// <summary>Delete buttons.</summary>
		public uint DelColor;
		public uint DialogColor;
		public uint DialogTitle;
		public uint DialogTextColor;
		/// <summary>Text on the light dialogs of the light pages.</summary>
		public uint LightDialogTextColor;
		/// <summary>
		/// The alpha byte is 0x00, so this is fully clear whatever the colour bytes hold.
		/// </summary>
		public uint Transparent;
		public uint White;
		/// <summary>
		/// Alpha 0x80 is 128 of 255, about half opacity; the value is the same in both skins.
		/// </summary>
		public uint Black50Transparent;
		/// <summary>
		/// Alpha 0x33 is 51 of 255, i.e. 20%; in the white style this field holds black, not white,
		/// so it darkens a light page.
		/// </summary>
		public uint White20Transparent;
		public uint PlaceholderTextColor;
		/// <summary>The connection state strip.</summary>
		public uint LinkStatusTipColor;
		/// <summary>Selected bottom-menu button.</summary>
		public uint UserMenuItemButton;
		/// <summary>Title bars.</summary>
		public uint TitileView;
		public uint SubtitleView;
		public uint SysTitleView;
		public uint SysSubtitleView;
		public uint SysEditBox;
		public uint SysPanelBox;
		public uint SysPanleDevicesBox;
		public uint WindowTitle;
		/// <summary>Seek bar thumbs.</summary>
		public uint ThumbColor;
		public uint ThumbColor2;
		public uint HorizontalSeekBarThumbColor;
		public uint SensorContentView;
		/// <summary>Sensor level 1 (good): green.</summary>
		public uint SensorLevel1;
		/// <summary>Level 2: yellow.</summary>
		public uint SensorLevel2;
		/// <summary>Level 3: orange.</summary>
		public uint SensorLevel3;
		/// <summary>Level 4 (bad): red.</summary>
		public uint SensorLevel4;
		/// <summary>A newly found device.</summary>
		public uint newDeviceBG;
		/// <summary>A device that no longer answers.</summary>
		public uint LostDeviceBG;
		/// <summary>A panel target missing from this phone.</summary>
		public uint PanelSettingTargetNotInLocalColor;
		public uint SceneDialogColor;
		public uint SceneDialogTitleColor;
		public uint SceneTransparentBackColor;
		public uint MusicTextColor;
		public uint MusicArtistTextColor;
		public uint MusicTopFrameLayout;
		public uint MusicVerticalScrolViewLayout;
		public uint MusicMiddleBackgroundColor;
		public uint MusicRowLayoutLineColor;
		public uint MusicLineColor;
		public uint MusicEditBorderColor;
		public uint MusicEditTextBackgroundColor;
		public uint MusicEditTextPlaceholderTextColor;
		public uint MusicTipBackgroundColor;
		public uint MusicTipTextColor;
		public uint MusicDialogBackgroundColor;
		public uint MusicPalyerView;
		public uint MusicselecteButtonColcor;

		/// <summary>
		/// Loads the colours of the skin UserConfig.SkinCode names; an unknown code or an unreadable config gives
		/// the black style, as UserConfig.CurrentSkinName does.
		/// </summary>
		public void ChangeColor ()
		{
			var config = UserConfig.Instance;
			// Only SkinCode 1 selects the white style; 0, any other code or a null config gives
			// black.
			if (config != null && config.SkinCode == 1)
				WhiteStyle ();
			else
				BlackStyle ();
		}

		/// <summary>
		/// Assigns all 62 colour fields; WhiteStyle assigns the same 62 in the same order, so a new
		/// field must be added to both.
		/// </summary>
		void BlackStyle ()
		{
			MainColor = 0xFF1E1E1E;
			ViewColor = 0xFF2A2A2A;
			BackGround = 0xFF1E1E1E;
			TextColor = 0xFFFFFFFF;
			TextColor1 = 0xFFFFFFFF;
			TextColor2 = 0xFFAAAAAA;
			// This accent orange is the same in both skins, as are ThumbColor,
			// HorizontalSeekBarThumbColor and MusicselecteButtonColcor.
			SelectedColor = 0xFFFE5E00;
			ButtonColor = 0xFF3A3A3A;
			ButtonColor1 = 0xFF484848;
			// Alpha 0xE6 is 230 of 255, so the tip strip is slightly see-through.
			AddTipButtonColor = 0xE6333333;
			BorderColor = 0xFF505050;
			LineColor = 0xFF3C3C3C;
			LineColor2 = 0xFF555555;
			DelColor = 0xFFFF3B30;
			DialogColor = 0xFF2E2E2E;
			DialogTitle = 0xFF3A3A3A;
			DialogTextColor = 0xFFFFFFFF;
			// The same dark value as in the white style, because these dialogs are drawn light in
			// both skins.
			LightDialogTextColor = 0xFF333333;
			// Transparent, White, Black50Transparent, DelColor, LinkStatusTipColor, the four
			// sensor levels and SceneTransparentBackColor have the same values in both skins.
			Transparent = 0x00000000;
			White = 0xFFFFFFFF;
			Black50Transparent = 0x80000000;
			White20Transparent = 0x33FFFFFF;
			PlaceholderTextColor = 0xFF808080;
			LinkStatusTipColor = 0xFFFF9500;
			UserMenuItemButton = 0xFF333333;
			TitileView = 0xFF181818;
			SubtitleView = 0xFF262626;
			SysTitleView = 0xFF181818;
			SysSubtitleView = 0xFF262626;
			SysEditBox = 0xFF3C3C3C;
			SysPanelBox = 0xFF303030;
			SysPanleDevicesBox = 0xFF303030;
			WindowTitle = 0xFF181818;
			ThumbColor = 0xFFFE5E00;
			// ThumbColor2 is white here and orange in the white style.
			ThumbColor2 = 0xFFFFFFFF;
			HorizontalSeekBarThumbColor = 0xFFFE5E00;
			SensorContentView = 0xFF2A2A2A;
			SensorLevel1 = 0xFF4CD964;
			SensorLevel2 = 0xFFFFCC00;
			SensorLevel3 = 0xFFFF9500;
			SensorLevel4 = 0xFFFF3B30;
			newDeviceBG = 0xFF2E5E3A;
			LostDeviceBG = 0xFF5E2E2E;
			PanelSettingTargetNotInLocalColor = 0xFF7F7F7F;
			SceneDialogColor = 0xFF2E2E2E;
			SceneDialogTitleColor = 0xFF3A3A3A;
			SceneTransparentBackColor = 0x80000000;
			MusicTextColor = 0xFFFFFFFF;
			MusicArtistTextColor = 0xFFAAAAAA;
			MusicTopFrameLayout = 0xFF181818;
			MusicVerticalScrolViewLayout = 0xFF242424;
			MusicMiddleBackgroundColor = 0xFF242424;
			MusicRowLayoutLineColor = 0xFF3C3C3C;
			MusicLineColor = 0xFF3C3C3C;
			MusicEditBorderColor = 0xFF808080;
			MusicEditTextBackgroundColor = 0xFF2E2E2E;
			MusicEditTextPlaceholderTextColor = 0xFF808080;
			MusicTipBackgroundColor = 0xFF2E2E2E;
			MusicTipTextColor = 0xFFFFFFFF;
			MusicDialogBackgroundColor = 0xFF2E2E2E;
			MusicPalyerView = 0xFF1E1E1E;
			MusicselecteButtonColcor = 0xFFFE5E00;
		}

		/// <summary>
		/// Light backgrounds with dark text, set field for field in the same order as BlackStyle.
		/// </summary>
		void WhiteStyle ()
		{
			MainColor = 0xFFF2F2F2;
			ViewColor = 0xFFFFFFFF;
			BackGround = 0xFFF2F2F2;
			TextColor = 0xFF333333;
			TextColor1 = 0xFF333333;
			TextColor2 = 0xFF888888;
			SelectedColor = 0xFFFE5E00;
			ButtonColor = 0xFFE0E0E0;
			ButtonColor1 = 0xFFD0D0D0;
			AddTipButtonColor = 0xE6555555;
			BorderColor = 0xFFCCCCCC;
			LineColor = 0xFFDDDDDD;
			LineColor2 = 0xFFCCCCCC;
			DelColor = 0xFFFF3B30;
			DialogColor = 0xFFFFFFFF;
			DialogTitle = 0xFFE6E6E6;
			DialogTextColor = 0xFF333333;
			LightDialogTextColor = 0xFF333333;
			Transparent = 0x00000000;
			White = 0xFFFFFFFF;
			Black50Transparent = 0x80000000;
			White20Transparent = 0x33000000;
			PlaceholderTextColor = 0xFFAAAAAA;
			LinkStatusTipColor = 0xFFFF9500;
			UserMenuItemButton = 0xFFE6E6E6;
			TitileView = 0xFFFFFFFF;
			SubtitleView = 0xFFF7F7F7;
			SysTitleView = 0xFFFFFFFF;
			SysSubtitleView = 0xFFF7F7F7;
			SysEditBox = 0xFFE6E6E6;
			SysPanelBox = 0xFFEDEDED;
			SysPanleDevicesBox = 0xFFEDEDED;
			WindowTitle = 0xFFFFFFFF;
			ThumbColor = 0xFFFE5E00;
			ThumbColor2 = 0xFFFE5E00;
			HorizontalSeekBarThumbColor = 0xFFFE5E00;
			SensorContentView = 0xFFFFFFFF;
			SensorLevel1 = 0xFF4CD964;
			SensorLevel2 = 0xFFFFCC00;
			SensorLevel3 = 0xFFFF9500;
			SensorLevel4 = 0xFFFF3B30;
			newDeviceBG = 0xFFCFF0D8;
			LostDeviceBG = 0xFFF5D0D0;
			PanelSettingTargetNotInLocalColor = 0xFFB0B0B0;
			SceneDialogColor = 0xFFFFFFFF;
			SceneDialogTitleColor = 0xFFE6E6E6;
			SceneTransparentBackColor = 0x80000000;
			MusicTextColor = 0xFF333333;
			MusicArtistTextColor = 0xFF888888;
			MusicTopFrameLayout = 0xFFFFFFFF;
			MusicVerticalScrolViewLayout = 0xFFF2F2F2;
			MusicMiddleBackgroundColor = 0xFFF2F2F2;
			MusicRowLayoutLineColor = 0xFFDDDDDD;
			MusicLineColor = 0xFFDDDDDD;
			MusicEditBorderColor = 0xFFCCCCCC;
			MusicEditTextBackgroundColor = 0xFFFFFFFF;
			MusicEditTextPlaceholderTextColor = 0xFFAAAAAA;
			MusicTipBackgroundColor = 0xFFFFFFFF;
			MusicTipTextColor = 0xFF333333;
			MusicDialogBackgroundColor = 0xFFFFFFFF;
			MusicPalyerView = 0xFFF7F7F7;
			MusicselecteButtonColcor = 0xFFFE5E00;
		}
	}
}
