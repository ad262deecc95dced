/*
 * Builds the security screen: a header with a back button, then one row per stored security
 * module, then a collapsible "area list" of stored security areas. Both lists come from the same
 * file listing and are split by how many underscore-separated parts each name has. Each entry's
 * file is read, decoded as UTF-8 and deserialized into a SecurityModul, and entries that
 * deserialize to null are skipped. Tapping a module row or an area row opens a new
 * UserSecurityAreaPage on UserMiddle.DevicePageView. Call ShowSecurityView once after
 * construction, because the constructor adds no children.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using Shared.IO;

namespace Shared.SimpleControl.Phone
{
    public class UserDeviceToSecurity : FrameLayout
    {
        /// <summary>
        /// Static reference to the latest instance: the constructor sets it and the back button
        /// clears it.
        /// </summary>
        private static UserDeviceToSecurity curView;
        private VerticalScrolViewLayout equipmentListScrolView;
        private VerticalScrolViewLayout bodyScrolView;

        public UserDeviceToSecurity()
        {
            curView = this;
        }
        /// <summary>
        /// Appends every control to this view, so each further call adds another header and body on
        /// top of the first.
        /// </summary>
        public void ShowSecurityView()
        {
            // The header starts at design Y 36 and is 90 tall, so it ends at 126, which is where
            // bodyScrolView begins.
            var title = new FrameLayout
            {
                Y = Application.GetRealHeight(0 + 36),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            this.AddChidren(title);
            var tvTitle = new Button
            {
                TextAlignment = TextAlignment.Center,
                Text = Language.StringByID(MyInternationalizationString.Security ),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19,
            };
            title.AddChidren(tvTitle);

            var logoBtn = new Button
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            title.AddChidren(logoBtn);

            var back = new Button
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
            };
            title.AddChidren(back);
            // Goes back one page. This assumes the parent is a PageLayout; any other parent makes
            // the cast yield null.
            back.MouseUpEventHandler += (sender, e) =>
            {
                var pageLayout = (this.Parent) as PageLayout;
                pageLayout.PageIndex--;
                curView = null;
            };
            // Fills the screen below the header: design height minus 126. The checked block makes
            // an overflowing subtraction throw instead of wrapping.
            bodyScrolView = new VerticalScrolViewLayout
            {
                Height = Application.GetRealHeight(checked(Application.DesignHeight - 126)),
                Y = Application.GetRealHeight(126)
            };
            this.AddChidren(bodyScrolView);
            // Module files match a name with exactly four underscore parts, where the first is
            // "Equipment" and the second is the SecurityModule enum name; for example
            // "Equipment_SecurityModule_a_b" matches.
            var securityDevices = FileUtils.ReadFiles(true).FindAll(obj => obj.Split('_').Length == 4 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.SecurityModule.ToString());
            // Area files follow the same pattern with five parts. The list is captured here and is
            // only read later by the toggle handler, so files added afterwards do not appear.
            var securityFiles= FileUtils.ReadFiles(true).FindAll(obj => obj.Split('_').Length == 5 && obj.Split('_')[0] == "Equipment" && obj.Split('_')[1] == DeviceType.SecurityModule.ToString());
            foreach (var securityDeviceName in securityDevices)
            {
                // Deserialization failures other than a null result are not caught here and stop
                // the rest of the view from being built.
                var securityDevice = JsonConvert.DeserializeObject<SecurityModul>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(securityDeviceName)));
                if (null != securityDevice)
                {
                    var securityView = new FrameLayout
                    {
                        Height = Application.GetRealHeight(110),
                        BackgroundColor = SkinStyle.Current.ViewColor
                    };
                    // The row is tagged with the module name.
                    securityView.Tag = securityDevice.Name;
                    var up = securityView;
                    bodyScrolView.AddChidren(up);
                    var tempLineButton = new Button
                    {
                        Height = 1,
                        SelectedBackgroundColor = SkinStyle.Current.MainColor,
                        BackgroundColor = SkinStyle.Current.MainColor,
                    };
                    // The one-pixel separator is added to bodyScrolView itself, not to the row, so
                    // it sits between rows in the scroll order.
                    bodyScrolView.AddChidren(tempLineButton);
                    var tempPoint = new Button
                    {
                        Width = Application.GetRealWidth(10),
                        Height = Application.GetRealHeight(10),
                        X = Application.GetRealWidth(50),
                        Gravity = Gravity.Middle,
                        UnSelectedImagePath = "Item/Point.png",
                        SelectedImagePath = "Item/Point.png"
                    };
                    up.AddChidren(tempPoint);
                    var btnDevice = new Button
                    {
                        Text = securityDevice.Name,
                        X = tempPoint.Right + Application.GetRealWidth(20),
                        TextAlignment = TextAlignment.Left,
                        TextColor = SkinStyle.Current.TextColor1,
                        SelectedTextColor = SkinStyle.Current.TextColor1,
                    };
                    up.AddChidren(btnDevice);
                    // Every tap creates and adds a new UserSecurityAreaPage, then jumps to index 2, so
                    // the page view's children must already fill indices 0 and 1.
                    btnDevice.MouseUpEventHandler += (sender, e) =>
                    {
                        var userSecurityPage = new UserSecurityAreaPage(securityDevice);
                        UserMiddle.DevicePageView.AddChidren(userSecurityPage);
                        userSecurityPage.ShowSecurityArea();
                        UserMiddle.DevicePageView.PageIndex = 2;
                    };
                }
            }
            // The area-list header is added after all module rows, so it always follows the last
            // module.
            var titleSecurity = new FrameLayout
            {
                Height = Application.GetRealHeight(85),
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            bodyScrolView.AddChidren(titleSecurity);
            var btnShowAll = new Button
            {
                X = Application.GetRealWidth(20),
                TextAlignment = TextAlignment.Left,
                Text = Language.StringByID(MyInternationalizationString.AreaList),
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.TextColor1
            };
            titleSecurity.AddChidren(btnShowAll);
            // The arrow starts selected and from then on copies btnShowAll's state on every
            // toggle.
            var downSelectedButton = new Button
            {
                X = Application.GetRealWidth(550),
                Height = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(55),
                UnSelectedImagePath = "Item/Down.png",
                SelectedImagePath = "Item/DownSelected.png",
                Gravity = Gravity.Middle,
                IsSelected = true,
            };
            titleSecurity.AddChidren(downSelectedButton);
            // Initial height is the body height minus the header; the toggle handler replaces it
            // right away.
            equipmentListScrolView = new VerticalScrolViewLayout
            {
                Height = (bodyScrolView.Height - titleSecurity.Height),
            };
            bodyScrolView.AddChidren(equipmentListScrolView);
            // Row counter used to size the list. The lambda captures it, so it persists across
            // toggles and is reset only when the list is hidden.
            int LightCount = 0;
            // Toggle shared by the label and the arrow. It flips the selected state, saves the
            // user config, and then either rebuilds the list or collapses it.
            EventHandler<MouseEventArgs> meth = (sender, e) =>
            {
                btnShowAll.IsSelected = !btnShowAll.IsSelected;
                downSelectedButton.IsSelected = btnShowAll.IsSelected;
                UserConfig.Instance.SaveUserConfig();
                if (btnShowAll.IsSelected)
                {
                    // Old rows are removed before rebuilding, so showing the list again does not
                    // duplicate entries.
                    equipmentListScrolView.RemoveAll();
                    foreach (var deviceName in securityFiles)
                    {
                        var securityDevice = JsonConvert.DeserializeObject<SecurityModul>(CommonPage.MyEncodingUTF8.GetString(FileUtils.ReadFile(deviceName)));
                        if (null != securityDevice)
                        {
                            LightCount++;
                            var lightView = new FrameLayout { Width = Application.GetRealWidth(640), Height = Application.GetRealHeight(110) };
                            // The row carries its CommonLoopID under the "UpdataKey" tag.
                            lightView.AddTag("UpdataKey", securityDevice.CommonLoopID);
                            equipmentListScrolView.AddChidren(lightView);
                            var topButton = new Button
                            {
                                Y = Application.GetRealHeight(107),
                                Height = Application.GetRealHeight(3),
                                BackgroundColor = SkinStyle.Current.MainColor,
                                SelectedBackgroundColor = SkinStyle.Current.MainColor
                            };
                            lightView.AddChidren(topButton);
                            var tempPoint = new Button
                            {
                                Width = Application.GetRealWidth(10),
                                Height = Application.GetRealHeight(10),
                                X = Application.GetRealWidth(50),
                                Gravity = Gravity.Middle,
                                UnSelectedImagePath = "Item/Point.png",
                                SelectedImagePath = "Item/Point.png"
                            };
                            lightView.AddChidren(tempPoint);
                            var textView = new Button
                            {
                                X = tempPoint.Right + Application.GetRealWidth(20),
                                TextAlignment = TextAlignment.Left,
                                Width = Application.GetRealWidth(640),
                                Text = securityDevice.Name,
                                TextColor = SkinStyle.Current.TextColor1,
                                SelectedTextColor = SkinStyle.Current.TextColor1,
                            };
                            lightView.AddChidren(textView);
                            // One handler serves the text, the row and the underline, so a tap
                            // anywhere on the row opens that area's page at index 2.
                            var meth2 = new EventHandler<MouseEventArgs>((sender2, e2) =>
                            {
                                var userSecurityPage = new UserSecurityAreaPage(securityDevice);
                                UserMiddle.DevicePageView.AddChidren(userSecurityPage);
                                userSecurityPage.ShowSecurityArea();
                                UserMiddle.DevicePageView.PageIndex = 2;
                            });
                            textView.MouseUpEventHandler += meth2;
                            lightView.MouseUpEventHandler += meth2;
                            topButton.MouseUpEventHandler += meth2;
                        }
                    }
                    // Height is the row count times 130 design units, while each row is 110 tall.
                    // For example, three areas give 3 × GetRealHeight(130).
                    equipmentListScrolView.Height = LightCount * Application.GetRealHeight(130);
                }
                else
                {
                    // Hiding only sets the height to zero; the old rows stay as children until the
                    // next show removes them.
                    equipmentListScrolView.Height = 0;
                    LightCount = 0;
                }
            };
            btnShowAll.MouseUpEventHandler += meth;
            downSelectedButton.MouseUpEventHandler += meth;
            // Runs the toggle once at build time, so the initial visibility comes from flipping
            // btnShowAll's starting state. This also saves the user config once.
            meth(btnShowAll, new MouseEventArgs());
        }
    }
}
