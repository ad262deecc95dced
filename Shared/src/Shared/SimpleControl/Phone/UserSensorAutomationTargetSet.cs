/*
 * Shows a read-only target configuration page built from a byte array that describes an automation
 * target. ShowPage draws a header with a back button, then a line naming the control type, which
 * GetControlTypeText decodes from targetBytes[3]. Below that it draws two rows of subnet, device
 * and loop columns. Only that one byte of the array is read.
 */
using Shared.SimpleControl.R;

namespace Shared.SimpleControl.Phone
{
    public class UserSensorAutomationTargetSet : FrameLayout
    {
		/// <summary>
		/// targetBytes must have at least four elements; otherwise the index read throws before the
		/// page is finished.
		/// </summary>
		public void ShowPage(byte[] targetBytes) {
			BackgroundColor = SkinStyle.Current.MainColor;
			#region condition name x=0 y=36
			var conditionNameView = new FrameLayout()
			{
				Y = Application.GetRealHeight(36),
				Height = Application.GetRealHeight(90),
				BackgroundColor = SkinStyle.Current.MainColor
			};
			this.AddChidren(conditionNameView);
			var conditionNameText = new Button()
			{
				TextAlignment = TextAlignment.Center,
				Text = "目标配置",
				TextColor = SkinStyle.Current.TextColor1,
				TextSize = 19
			};
			conditionNameView.AddChidren(conditionNameText);
			var logoView = new Button()
			{
				Width = Application.GetRealWidth(154),
				Height = Application.GetRealHeight(90),
				X = Application.GetRealWidth(640 - 74 - 80),
				UnSelectedImagePath = MainPage.LogoString
			};
			conditionNameView.AddChidren(logoView);
			var bkView = new Button()
			{
				Height = Application.GetRealHeight(90),
				Width = Application.GetRealWidth(85),
				UnSelectedImagePath = "Item/Back.png",
				SelectedImagePath = "Item/BackSelected.png",
			};
			conditionNameView.AddChidren(bkView);
			// Steps the parent page layout back one page; this page keeps no static reference that
			// would need clearing.
			bkView.MouseUpEventHandler += (sender, e) => {
				var mainPage = (Parent as PageLayout);
				mainPage.PageIndex--;
			};
			#endregion
			// Scrolling is turned off, so the rows are laid out within its fixed 1014 design
			// units.
			var bodyScrollView = new VerticalScrolViewLayout()
			{
				Y = conditionNameView.Bottom,
				BackgroundColor = SkinStyle.Current.ViewColor,
				Height = Application.GetRealHeight(1014),
				ScrollEnabled = false
			};
			this.AddChidren(bodyScrollView);
			var controlTypeView = new FrameLayout() {
				Height = Application.GetRealHeight(100)
			};
			bodyScrollView.AddChidren(controlTypeView);
			var controlTypeTitleView = new Button() {
				X = Application.GetRealWidth(60),
				Width = Application.GetRealWidth(100),
				Text = "控制类型：",
				TextColor = SkinStyle.Current.TextColor1,
				TextAlignment = TextAlignment.Begin
			};
			controlTypeView.AddChidren(controlTypeTitleView);
			var controlTypeTextView = new Button() {
				X = controlTypeTitleView.Right,
				Width = Application.GetRealWidth(500),
				Text = GetControlTypeText(targetBytes[3]),
				TextColor = SkinStyle.Current.TextColor1,
				TextAlignment = TextAlignment.Begin
			};
			controlTypeView.AddChidren(controlTypeTextView);
			var TargetTitle = new HorizontalScrolViewLayout()
			{
				Height = Application.GetRealHeight(60)
			};
			bodyScrollView.AddChidren(TargetTitle);
			var subnetID = new Button()
			{
				Width = Application.GetRealWidth(220),
				Text = "子网号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitle.AddChidren(subnetID);
			var deviceID = new Button()
			{
				Width = Application.GetRealWidth(200),
				Text = "设备号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitle.AddChidren(deviceID);
			var loopID = new Button()
			{
				Width = Application.GetRealWidth(220),
				Text = "回路号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitle.AddChidren(loopID);

			// The second row uses the same widths as the header row (220, 200, 220) so its cells
			// line up under the column titles.
			var TargetTitleValue = new HorizontalScrolViewLayout()
            {
				Height = Application.GetRealHeight(60)
			};
			bodyScrollView.AddChidren(TargetTitleValue);
			var subnetIDValue = new Button()
			{
				Width = Application.GetRealWidth(220),
				Text = "子网号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitleValue.AddChidren(subnetIDValue);
			var deviceIDValue = new Button()
			{
				Width = Application.GetRealWidth(200),
				Text = "设备号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitleValue.AddChidren(deviceIDValue);
			var loopIDValue = new Button()
			{
				Width = Application.GetRealWidth(220),
				Text = "回路号",
				TextAlignment = TextAlignment.Center,
				TextColor = SkinStyle.Current.TextColor1
			};
			TargetTitleValue.AddChidren(loopIDValue);
		}

		/// <summary>
		/// Maps a control-type code to its label; for example, 0x58 yields "通用开关" and 0 yields
		/// "无效". Any code not listed, such as 0x57, keeps the initial empty result, so the label
		/// shows no text.
		/// </summary>
		public string GetControlTypeText(byte readTargetByte) {
			string result = "";
            switch (readTargetByte)
            {
				case 0: result = "无效"; break;
				case 0x55: result = "场景"; break;
                case 0x56: result = "序列"; break;
                case 0x58: result = "通用开关"; break;
                case 0x59: result = "单路调节"; break;
                case 0x5c: result = "窗帘开关"; break;
                case 0x5e: result = "GPRS控制"; break;
                case 0x5f: result = "面板控制"; break;
                case 0x64: result = "广播场景"; break;
                case 0x65: result = "广播回路"; break;
                case 0x66: result = "消防模块"; break;
                case 0x67: result = "音乐播放"; break;
            }
			return result;
		}
    }
}
