namespace SuperGateWay
{
	/// <summary>
	/// Colours of the logic pages, as the sibling pages (Datecycle, Cycle, WeekPage) write them:
	/// head strip and bar, the row under the head, the page body, an opened sub-list, and a
	/// pressed (selected) row.
	/// </summary>
	public static class Theme
	{
		public const uint ColorHeadBG = 0xFF1F1F1F;
		public const uint ColorRowHeadBG = 0xFF0F0F0F;
		public const uint ColorHomepageBG = 0xFF2F2F2F;
		public const uint ColorLogicDeviceItem = 0xFF121212;
		public const uint ColorRowLayoutPress = 0xFFFE5E00;
	}
}
