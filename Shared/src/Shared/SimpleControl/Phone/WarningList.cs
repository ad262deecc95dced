/*
 * Shows the stored push messages from RemoteInfo.Current as a scrolling list inside a PageLayout
 * page, with a title bar, a delete action on each row and a bottom button that clears every
 * message. ShowWarningListPage empties this layout and rebuilds every view from the current list.
 * Both the row delete and the clear-all path call it again after changing RemoteInfo, so the
 * screen matches the new state. Clearing all messages also sends a ClearMessage request with
 * UserConfig.Instance.tokenID on a background task.
 */
using System.Text;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using Xamarin.Essentials;

namespace Shared.SimpleControl.Phone
{
    public class WarningList : FrameLayout
    {
        /// <summary>
        /// 推送的列表
        /// </summary>
        public void ShowWarningListPage()
        {
            // Clearing first means each call replaces the page rather than adding a second copy on
            // top of it.
            RemoveAll();
            var backView = new FrameLayout()
            {
                BackgroundColor = SkinStyle.Current.MainColor,
            };
            AddChidren(backView);

            //标题
            var titleView = new FrameLayout()
            {
                Y = Application.GetRealHeight(36),
                Height = Application.GetRealHeight(90)
            };
            backView.AddChidren(titleView);

            var title = new Button()
            {
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.MessageAlert,
                TextSize = 19,
                TextColor = SkinStyle.Current.TextColor1,
            };
            titleView.AddChidren(title);
            //This logo
            var logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString,
            };
            titleView.AddChidren(logo);

            //返回按钮
            var btnBack = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png",
                Gravity = Gravity.LeftCenter,
            };
            titleView.AddChidren(btnBack);

            btnBack.MouseUpEventHandler += (sender, e) =>
            {
                // Back assumes this layout's parent is a PageLayout and moves it one page back.
                var pageLayout = Parent as PageLayout;
                pageLayout.PageIndex -= 1;//显示主页面
            };

            //线
            var line = new Button()
            {
                Y = Application.GetRealHeight(90) - 1,
                Height = 1,
                BackgroundColor = SkinStyle.Current.White20Transparent
            };
            titleView.AddChidren(line);

            // A list height of DesignHeight - 216 fills the gap between the title area (36 + 90)
            // and the 90-unit bottom bar.
            var vscScrollviewLinearLayout = new VerticalScrolViewLayout()
            {
                Y = titleView.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 90 - 90 - 36),
                BackgroundColor = SkinStyle.Current.ViewColor,
            };
            backView.AddChidren(vscScrollviewLinearLayout);

            //在此读取数据然后填充到页面
            for (var i = RemoteInfo.Current.RemoteInfoList.Count; i > 0; i--)
            {
                // Counting the index down from Count to 1 and reading i - 1 lists the last stored
                // message first; an empty list draws no rows.
                var remoteListData = RemoteInfo.Current.RemoteInfoList[i - 1];
                var rowLayout = new RowLayout()
                {
                    Height = Application.GetRealHeight(130),
                };
                vscScrollviewLinearLayout.AddChidren(rowLayout);
                // Shows the selected (warning) image when MsgType equals the literal compared
                // below; it is disabled, so it acts only as an indicator.
                var ImgRemoteTypeView = new Button()
                {
                    X = Application.GetRealWidth(15),
                    Y = Application.GetRealHeight(10),
                    Width = Application.GetMinRealAverage(105),
                    Height = Application.GetMinRealAverage(105),
                    UnSelectedImagePath = "RemoteMsg/RemoteMsg.png",
                    SelectedImagePath = "RemoteMsg/RemoteWarining.png",
                    IsSelected = remoteListData.MsgType == "警报",
                    Enable = false
                };
                rowLayout.AddChidren(ImgRemoteTypeView);

                var remoteInfoTextView = new Button()
                {
                    X = ImgRemoteTypeView.Right,
                    Width = Application.GetRealWidth(620) - ImgRemoteTypeView.Right,
                    Height = Application.GetRealHeight(90),
                    Text = remoteListData.Msg,
                    TextAlignment = TextAlignment.Left,
                    IsMoreLines = true,
                    TextColor = SkinStyle.Current.TextColor1
                };
                rowLayout.AddChidren(remoteInfoTextView);

                // Text size shrinks with the message's UTF-8 byte length: above 230 bytes gives
                // size 10, above 150 gives 12, above 60 gives 14, and anything else keeps the
                // default. Common Chinese characters take three bytes each, so a 30-character
                // Chinese message (90 bytes) gets size 14.
                var dataLenghtl = Encoding.UTF8.GetBytes(remoteInfoTextView.Text).Length;

                if (dataLenghtl > 230)
                {
                    remoteInfoTextView.TextSize = 10;
                }
                else if (dataLenghtl > 150)
                {
                    remoteInfoTextView.TextSize = 12;
                }
                else if (dataLenghtl > 60)
                {
                    remoteInfoTextView.TextSize = 14;
                }

                // The time is converted to local time and shown as the short date plus the short
                // time of the current culture.
                var remoteTimeTextView = new Button()
                {
                    Y = Application.GetRealHeight(100),
                    Width = Application.GetRealWidth(620),
                    Text = remoteListData.MsgTime.ToLocalTime().ToShortDateString() + " " + remoteListData.MsgTime.ToLocalTime().ToShortTimeString(),
                    TextAlignment = TextAlignment.RightCenter,
                    Height = Application.GetRealHeight(30),
                    TextColor = SkinStyle.Current.TextColor1
                };
                rowLayout.AddChidren(remoteTimeTextView);

                var delImgView = new Button()
                {
                    TextID = MyInternationalizationString.Del,
                    BackgroundColor = SkinStyle.Current.DelColor
                };
                // The handler reads the message back from the sender's Tag, deletes that entry and
                // rebuilds the page so the row disappears.
                delImgView.Tag = remoteListData;
                rowLayout.AddRightView(delImgView);

                delImgView.MouseUpEventHandler += (sender, e) =>
                {
                    RemoteInfo.Current.Del((RemoteInfoMsg)((Button)sender).Tag);
                    ShowWarningListPage();
                };
            }

            //底部按钮
            var bottomView = new FrameLayout()
            {
                Y = Application.GetRealHeight(Application.DesignHeight - 90),
                Height = Application.GetRealHeight(90),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            backView.AddChidren(bottomView);

            //一键清除
            var btnClean = new Button()
            {
                TextID = MyInternationalizationString.ClearInformation,
                TextSize = 14,
                TextColor = SkinStyle.Current.TextColor1
            };
            bottomView.AddChidren(btnClean);

            btnClean.MouseUpEventHandler += (sender, e) =>
            {
                var alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.ClearInformationTip), Language.StringByID(MyInternationalizationString.Cancel), Language.StringByID(MyInternationalizationString.Confrim));
                alert.Show();
                // Clearing happens only when the alert reports true. The server request is not
                // awaited, and the local list is emptied and the page rebuilt right away, without
                // waiting for the reply.
                alert.ResultEventHandler += (sender1, e1) =>
                {
                    if (e1)
                    {
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            var regIDObj = new RegIDObj
                            {
                                RegID = UserConfig.Instance.tokenID,
                            };
                            var clearMessageJson = JsonConvert.SerializeObject(regIDObj);
                            MainPage.RequestHttps("ClearMessage", clearMessageJson, true, false);
                        }
                        );
                        RemoteInfo.Current.CleanAll();
                        ShowWarningListPage();
                    }
                };
            };

        }
    }
}
