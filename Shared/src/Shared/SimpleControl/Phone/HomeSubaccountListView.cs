/*
 * Manages the sub-accounts bound to one home. The page shows the logged-in account, lists the
 * home's sub-accounts, and lets the user add one through a dialog or delete one from its row.
 * ShowSubaccountListView builds the fixed layout, including subaccountListView, and then calls
 * GetSubaccountList, so it must run before any list refresh. GetSubaccountList fetches on a worker
 * thread, then on the main thread stores the result in subaccountList and renders rows through
 * LoadSubaccountListView. A successful delete removes the entry locally and re-renders. A
 * successful add refetches the whole list. Each request starts the loading indicator before its
 * task and hides it on the main thread in a finally block.
 */
using Newtonsoft.Json;
using Shared.SimpleControl.R;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.SimpleControl.Phone
{
    public class HomeSubaccountListView : FrameLayout
    {
        /// <summary>
        /// Null until the first successful fetch. Each fetch replaces it whole; the only other
        /// change is a delete, which is applied on the main thread.
        /// </summary>
        private List<SubAccountNewRes> subaccountList;

        /// <summary>
        /// Created by ShowSubaccountListView; LoadSubaccountListView clears it and fills it again
        /// with one row per sub-account.
        /// </summary>
        private VerticalScrolViewLayout subaccountListView;

        /// <summary>
        /// Its Id is sent as the house mark in the fetch, bind and delete requests, and its Name is
        /// shown in the header.
        /// </summary>
        private RegionInfoRes mHome;

        public HomeSubaccountListView(RegionInfoRes mmHome)
        {
            BackgroundColor = SkinStyle.Current.MainColor;
            mHome = mmHome;
        }

        /// <summary>
        /// Adds the layout without clearing existing children, so it is meant to be called once per
        /// instance. Calling it again would add a second copy.
        /// </summary>
        public void ShowSubaccountListView()
        {
            FrameLayout frameLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(126),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            AddChidren(frameLayout);
            Button backBtn = new Button
            {
                Y = Application.GetRealHeight(30),
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            frameLayout.AddChidren(backBtn);
            backBtn.MouseUpEventHandler += delegate
            {
                // The cast requires this view's parent to be a PageLayout, as SettingPageView is
                // when HomeListSubManage adds it. Lowering PageIndex returns to the previous page.
                PageLayout pageLayout = Parent as PageLayout;
                pageLayout.PageIndex--;
            };
            Button btnHomeName = new Button
            {
                Width = Application.GetMinRealAverage(400),
                Height = Application.GetMinRealAverage(90),
                Text = mHome.Name,
                TextColor = SkinStyle.Current.TextColor1,
                Gravity = Gravity.Right,
                TextAlignment = TextAlignment.Center,
                Y = Application.GetRealHeight(30),
                TextSize = 20f
            };
            frameLayout.AddChidren(btnHomeName);
            Button btnAdd = new Button
            {
                Width = Application.GetMinRealAverage(55),
                Height = Application.GetMinRealAverage(55),
                UnSelectedImagePath = "Item/+.png",
                SelectedImagePath = "Item/+.png",
                Y = Application.GetRealHeight(50),
                X = Application.GetRealWidth(560)
            };
            frameLayout.AddChidren(btnAdd);
            EventHandler<MouseEventArgs> openAddSubaccount = delegate
            {
                AddSubaccount();
            };
            btnAdd.MouseUpEventHandler += openAddSubaccount;
            FrameLayout accountLayout = new FrameLayout
            {
                Y = Application.GetRealHeight(126),
                Height = Application.GetRealHeight(175),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            AddChidren(accountLayout);
            Button iv_avt = new Button
            {
                X = Application.GetRealWidth(27),
                Width = Application.GetMinRealAverage(96),
                Height = Application.GetMinRealAverage(96),
                Gravity = Gravity.Left,
                Radius = 5u,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0u,
                UnSelectedImagePath = "AccountSettings/User.png"
            };
            accountLayout.AddChidren(iv_avt);
            Button btnAccountTitle = new Button
            {
                X = iv_avt.Right + Application.GetRealWidth(20),
                Y = Application.GetRealHeight(40),
                Width = Application.GetRealWidth(400),
                Height = Application.GetRealHeight(50),
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1,
                TextID = MyInternationalizationString.Account
            };
            accountLayout.AddChidren(btnAccountTitle);
            // Copies the title's X, width and height, and sits directly below it: the title at Y
            // 40 with height 50 puts this text at Y 90.
            Button btnAccount = new Button
            {
                X = btnAccountTitle.X,
                Y = btnAccountTitle.Bottom,
                Width = btnAccountTitle.Width,
                Height = btnAccountTitle.Height,
                TextAlignment = TextAlignment.Left,
                Text = "",
                TextColor = SkinStyle.Current.TextColor1
            };
            accountLayout.AddChidren(btnAccount);
            // With no logged-in user, the account text stays empty.
            if (MainPage.LoginUser != null)
            {
                btnAccount.Text += MainPage.LoginUser.AccountString;
            }
            // Height is the full design height minus accountLayout.Bottom (126 + 175 = 301 units),
            // so the body fills the rest of the screen. Scrolling is disabled on this outer view;
            // the rows go into the 660-unit subaccountListView added below.
            VerticalScrolViewLayout bodyScrolView = new VerticalScrolViewLayout
            {
                Y = accountLayout.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight) - accountLayout.Bottom,
                BackgroundColor = SkinStyle.Current.ViewColor,
                ScrollEnabled = false
            };
            AddChidren(bodyScrolView);
            FrameLayout subaccountTitleLayout = new FrameLayout
            {
                Height = Application.GetRealHeight(50),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            bodyScrolView.AddChidren(subaccountTitleLayout);
            Button btnSubaccountTitle = new Button
            {
                X = Application.GetRealWidth(40),
                Width = Application.GetRealWidth(600),
                TextID = MyInternationalizationString.Subaccount,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor1
            };
            subaccountTitleLayout.AddChidren(btnSubaccountTitle);
            Button btnLine = new Button
            {
                Y = Application.GetRealHeight(105),
                Height = Application.GetRealHeight(10),
                BackgroundColor = SkinStyle.Current.MainColor
            };
            subaccountTitleLayout.AddChidren(btnLine);
            subaccountListView = new VerticalScrolViewLayout
            {
                Height = Application.GetRealHeight(660)
            };
            bodyScrolView.AddChidren(subaccountListView);
            GetSubaccountList();
        }

        /// <summary>
        /// Must run on the main thread, and only after subaccountList has been assigned; its only
        /// callers do this. The explicit enumerator loop works like a foreach. Each iteration
        /// declares its own subaccount, so every delete handler acts on the entry of its own row.
        /// </summary>
        private void LoadSubaccountListView()
        {
            subaccountListView.RemoveAll();
            using (List<SubAccountNewRes>.Enumerator enumerator = subaccountList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SubAccountNewRes subaccount = enumerator.Current;
                    RowLayout rowLayout = new RowLayout
                    {
                        Height = Application.GetRealHeight(110)
                    };
                    subaccountListView.AddChidren(rowLayout);
                    Button btnAccount = new Button
                    {
                        X = Application.GetRealWidth(40),
                        Height = Application.GetRealHeight(110),
                        Text = Language.StringByID(MyInternationalizationString.Account) + ":   " + subaccount.Account,
                        TextAlignment = TextAlignment.Left,
                        TextColor = SkinStyle.Current.TextColor1
                    };
                    rowLayout.AddChidren(btnAccount);
                    Button btnLine = new Button
                    {
                        Y = Application.GetRealHeight(105),
                        Height = Application.GetRealHeight(5),
                        BackgroundColor = SkinStyle.Current.MainColor
                    };
                    rowLayout.AddChidren(btnLine);
                    Button btnDel = new Button
                    {
                        TextID = MyInternationalizationString.Del,
                        BackgroundColor = SkinStyle.Current.DelColor
                    };
                    // The delete button is attached as the row's right view rather than as a
                    // normal child.
                    rowLayout.AddRightView(btnDel);
                    btnDel.MouseUpEventHandler += delegate
                    {
                        Alert alert = new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.DeleteSubaccount), Language.StringByID(MyInternationalizationString.cancel), Language.StringByID(MyInternationalizationString.confirm));
                        alert.Show();
                        // Delegate.Combine appends this callback to any handler already on the
                        // alert instead of replacing it. A false result does nothing, leaving the
                        // list and rows as they are.
                        alert.ResultEventHandler = (Action<Alert, bool>)Delegate.Combine(alert.ResultEventHandler, new Action<Alert, bool>(delegate (Alert sender, bool e)
                        {
                            if (e)
                            {
                                // The delete request runs on a worker thread started from the
                                // alert callback.
                                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                                Task.Run(delegate
                                {
                                try
                                {
                                    // The server identifies the sub-account by its
                                    // SubAccountDistributedMark, not by the Account text shown in
                                    // the row, and the home by mHome.Id.
                                    DeletedSubAccountObj reqObj = new DeletedSubAccountObj
                                    {
                                        SubAccount = subaccount.SubAccountDistributedMark,
                                        HouseDistributedMark = mHome.Id
                                    };
                                    string requestParamsJsonString = JsonConvert.SerializeObject(reqObj);
                                    ResponsePackNew responsePackNew = MainPage.RequestHttpsNew(API.DeletedSubAccount, requestParamsJsonString);
                                    if (responsePackNew.StateCode.ToUpper() == "SUCCESS")
                                    {
                                        // The list and its views belong to the UI, so the removal
                                        // and re-render run on the main thread. Only the captured
                                        // entry is removed, and no refetch is made.
                                        Application.RunOnMainThread(delegate
                                        {
                                            subaccountList.Remove(subaccount);
                                            LoadSubaccountListView();
                                        });
                                    }
                                    else
                                    {
                                        // On a non-success code, shows an error with the API name
                                        // and the returned state code; the entry and its row stay.
                                        IMessageCommon.Current.ShowErrorInfoAlter(API.DeletedSubAccount, responsePackNew.StateCode);
                                    }
                                }
                                catch
                                {
                                    MainPage.FailureToServer();
                                }
                                finally
                                {
                                    // Hides the indicator on the main thread whether the request
                                    // succeeded, returned an error code or threw.
                                    Application.RunOnMainThread(delegate
                                    {
                                        MainPage.Loading.Hide();
                                    });
                                }
                                });
                            }
                        }));
                    };
                }
            }
        }

        /// <summary>
        /// Called at the end of ShowSubaccountListView and after each successful add. A non-success
        /// code shows nothing and leaves the current rows as they were.
        /// </summary>
        private void GetSubaccountList()
        {
            MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
            Task.Run(delegate
            {
                try
                {
                    GetSubAccountByDistributedMarkObj reqObj = new GetSubAccountByDistributedMarkObj
                    {
                        DistributedMark = mHome.Id
                    };
                    string requestParamsJsonString = JsonConvert.SerializeObject(reqObj);
                    ResponsePackNew revertObj = MainPage.RequestHttpsNew(API.GetSubAccountByDistributedMark, requestParamsJsonString);
                    if (revertObj.StateCode.ToUpper() == "SUCCESS")
                    {
                        Application.RunOnMainThread(delegate
                        {
                            // ResponseData is turned into a string and deserialized into a new
                            // list, which replaces the old one before the rows are rebuilt.
                            subaccountList = JsonConvert.DeserializeObject<List<SubAccountNewRes>>(revertObj.ResponseData.ToString());
                            LoadSubaccountListView();
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised inside the try, whether from the request or from
                    // reading StateCode, reports a server failure and logs the message. Existing
                    // rows are not touched.
                    MainPage.FailureToServer();
                    Utlis.WriteLine(ex.Message);
                }
                finally
                {
                    Application.RunOnMainThread(delegate
                    {
                        MainPage.Loading.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Builds a fresh dialog on each call. The card is 500 by 370 units, and the button bar
        /// starts at 370 - 90 = 280 so it sits at the bottom. Cancel (249) plus the divider (2)
        /// plus Save (248) add up to 499 of the 500-unit width.
        /// </summary>
        private void AddSubaccount()
        {
            Dialog dialog = new Dialog();
            FrameLayout frameLayout = new FrameLayout
            {
                Width = Application.GetMinRealAverage(500),
                Height = Application.GetMinRealAverage(370),
                BackgroundColor = SkinStyle.Current.DialogColor,
                Radius = 5u,
                BorderColor = SkinStyle.Current.Transparent,
                BorderWidth = 0u,
                Gravity = Gravity.Center
            };
            dialog.AddChidren(frameLayout);
            Button btnTitle = new Button
            {
                Height = Application.GetMinRealAverage(80),
                BackgroundColor = SkinStyle.Current.DialogTitle,
                TextAlignment = TextAlignment.Center,
                TextID = MyInternationalizationString.AddSubaccount,
                TextColor = SkinStyle.Current.DialogTextColor
            };
            frameLayout.AddChidren(btnTitle);
            Button btnAccountTitle = new Button
            {
                X = Application.GetMinRealAverage(40),
                Y = btnTitle.Bottom + Application.GetMinRealAverage(20),
                Width = Application.GetMinRealAverage(420),
                Height = Application.GetMinRealAverage(40),
                TextID = MyInternationalizationString.Account,
                TextAlignment = TextAlignment.Left,
                TextColor = SkinStyle.Current.TextColor
            };
            frameLayout.AddChidren(btnAccountTitle);
            EditText etEmail = new EditText
            {
                X = Application.GetMinRealAverage(40),
                Y = btnAccountTitle.Bottom,
                Width = Application.GetMinRealAverage(420),
                Height = Application.GetMinRealAverage(80),
                TextColor = SkinStyle.Current.TextColor,
                Radius = 5u,
                BorderColor = SkinStyle.Current.DialogTitle,
                BorderWidth = 2u,
                TextAlignment = TextAlignment.Center
            };
            frameLayout.AddChidren(etEmail);
            FrameLayout buttonLayout = new FrameLayout
            {
                Y = frameLayout.Height - Application.GetMinRealAverage(90),
                Height = Application.GetMinRealAverage(90),
                BackgroundColor = SkinStyle.Current.DialogTitle
            };
            frameLayout.AddChidren(buttonLayout);
            Button btnCancel = new Button
            {
                Width = Application.GetMinRealAverage(249),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.DialogTextColor,
                TextID = MyInternationalizationString.cancel
            };
            buttonLayout.AddChidren(btnCancel);
            btnCancel.MouseUpEventHandler += delegate
            {
                dialog.Close();
            };
            Button btnLine = new Button
            {
                X = btnCancel.Right,
                Width = Application.GetMinRealAverage(2),
                BackgroundColor = SkinStyle.Current.White20Transparent
            };
            buttonLayout.AddChidren(btnLine);
            Button btnSave = new Button
            {
                X = btnLine.Right,
                Width = Application.GetMinRealAverage(248),
                TextID = MyInternationalizationString.SAVE,
                TextColor = SkinStyle.Current.DialogTextColor,
                TextAlignment = TextAlignment.Center
            };
            buttonLayout.AddChidren(btnSave);
            btnSave.MouseUpEventHandler += delegate
            {
                // Whitespace is trimmed, so a blank or all-space entry shows a tip above the field
                // for 3 seconds. No request is sent and the dialog stays open.
                string addSubaccount = etEmail.Text.Trim();
                if (string.IsNullOrEmpty(addSubaccount))
                {
                    new Tip
                    {
                        MaxWidth = 250,
                        Text = Language.StringByID(MyInternationalizationString.TipEntrySubaccount),
                        Direction = AMPopTipDirection.Top,
                        CloseTime = 3
                    }.Show(etEmail);
                }
                else
                {
                    MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                    Task.Run(delegate
                    {
                        try
                        {
                            // The trimmed text is sent as typed, together with the home's Id; it
                            // is not checked locally beyond being non-empty.
                            BindSubAccountObj reqObj = new BindSubAccountObj
                            {
                                HouseDistributedMark = mHome.Id,
                                SubAccount = addSubaccount
                            };
                            string requestParamsJsonString = JsonConvert.SerializeObject(reqObj);
                            ResponsePackNew revertObj = MainPage.RequestHttpsNew(API.BindSubAccount, requestParamsJsonString);
                            if (revertObj.StateCode.ToUpper() == "SUCCESS")
                            {
                                // On success the dialog closes and the list is fetched again
                                // rather than appended locally. The new row then carries the
                                // server's fields, such as SubAccountDistributedMark, which delete
                                // needs.
                                Application.RunOnMainThread(delegate
                                {
                                    new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.addsuccess), Language.StringByID(MyInternationalizationString.Close)).Show();
                                    dialog.Close();
                                    GetSubaccountList();
                                });
                            }
                            else
                            {
                                // On a non-success code, shows the error for BindSubAccount, and
                                // the dialog stays open so the entry can be changed.
                                IMessageCommon.Current.ShowErrorInfoAlter(API.BindSubAccount, revertObj.StateCode);
                            }
                        }
                        catch (Exception ex)
                        {
                            // On an exception, a generic server-failure alert is shown on the main
                            // thread and the full exception text is logged; the dialog remains
                            // open.
                            Application.RunOnMainThread(delegate
                            {
                                new Alert(Language.StringByID(MyInternationalizationString.Tip), Language.StringByID(MyInternationalizationString.FailureToServer), Language.StringByID(MyInternationalizationString.Close)).Show();
                            });
                            Utlis.WriteLine(ex.ToString());
                        }
                        finally
                        {
                            Application.RunOnMainThread(delegate
                            {
                                MainPage.Loading.Hide();
                            });
                        }
                    });
                }
            };
            // Shown only after all handlers are attached, so every button works from the first
            // tap.
            dialog.Show();
        }
    }
}
