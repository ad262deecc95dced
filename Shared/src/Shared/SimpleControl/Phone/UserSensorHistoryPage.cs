/*
 * Builds a page that draws one sensor's recorded history as a line chart, with four ranges: this
 * year, a chosen month of this year, today and the last seven days. ShowPage lays out a header
 * with a back button, a row of four range buttons and a chart area. Each button runs the same
 * flow: highlight itself, clear the shared x and y label lists, show the loading indicator, send a
 * GetSensorPushHistory request on a worker task, then on the main thread turn the returned points
 * into labels and pass them to the chart. The four handlers share the two label lists and the
 * result list created in ShowPage. Once laid out, the page loads the seven-day range straight
 * away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Newtonsoft.Json;
using Shared.SimpleControl.R;
namespace Shared.SimpleControl.Phone
{
    /// <summary>
    /// A full-screen page whose content is built entirely by ShowPage rather than by the
    /// constructor.
    /// </summary>
    public class UserSensorHistoryPage : FrameLayout
    {
        /// <summary>
        /// Creates an empty page; nothing is drawn until ShowPage is called with a sensor.
        /// </summary>
        public UserSensorHistoryPage()
        {
        }
        /// <summary>
        /// The sensor's Type picks the chart title and unit, while its SubnetID, DeviceID, BigClass
        /// and MinClass identify the device in every history request sent from the handlers below.
        /// </summary>
        public void ShowPage(Common sensor)
        {
            // These are the values used when Type matches none of the five cases: the unit stays
            // "PM2.5" and the title stays empty, so the header shows only the localized history
            // caption after a leading space.
            string unitText = "PM2.5";
            string titleText = "";
            switch (sensor.Type)
            {
                case DeviceType.SensorPM25:
                    titleText = "PM2.5";
                    unitText = "μg/m³";
                    break;
                case DeviceType.SensorCO2:
                    titleText = "CO2";
                    unitText = "ppm";
                    break;
                case DeviceType.SensorTVOC:
                    titleText = "TVOC";
                    unitText = "ppm";
                    break;
                case DeviceType.SensorTemperature:
                    titleText = Language.StringByID(MyInternationalizationString.Temp);
                    unitText = "°";
                    break;
                case DeviceType.SensorHumidity:
                    titleText = Language.StringByID(MyInternationalizationString.Humidity);
                    unitText = "%";
                    break;
            }

            // Holds the most recent deserialized response; each handler replaces it on the main
            // thread before reading it, so it never carries points from one range into another.
            List<SensorPushHistoryRes> revertData = new List<SensorPushHistoryRes>();
            this.BackgroundColor = SkinStyle.Current.MainColor;
            // The header band starts 36 design units down and is 90 tall; the body below starts at
            // its Bottom and takes the rest of the screen.
            var top = new FrameLayout() { Y = Application.GetRealHeight(36), Height = Application.GetRealHeight(90), BackgroundColor = SkinStyle.Current.MainColor };
            this.AddChidren(top);
            // The title joins the sensor name and the localized caption with a space, for example
            // "CO2 " followed by the caption.
            var textView = new Button()
            {
                TextAlignment = TextAlignment.Center,
                Text = titleText + " " + Language.StringByID(MyInternationalizationString.DataHistory),
                TextColor = SkinStyle.Current.TextColor1,
                TextSize = 19
            };
            top.AddChidren(textView);
            // The logo is 154 wide and placed at x 486, so its right edge sits at 640 design
            // units.
            var logo = new Button()
            {
                Width = Application.GetRealWidth(154),
                Height = Application.GetRealHeight(90),
                X = Application.GetRealWidth(486),
                UnSelectedImagePath = MainPage.LogoString
            };
            top.AddChidren(logo);
            var back = new Button()
            {
                Height = Application.GetRealHeight(90),
                Width = Application.GetRealWidth(85),
                UnSelectedImagePath = "Item/Back.png",
                SelectedImagePath = "Item/BackSelected.png"
            };
            top.AddChidren(back);
            // Going back only works when this page is hosted directly in a PageLayout; lowering
            // PageIndex by one shows the page before it.
            back.MouseUpEventHandler += (sender, e) =>
            {
                (this.Parent as PageLayout).PageIndex--;
            };
            // The height is the design height minus the 90-unit header and the 36-unit offset
            // above it, so header and body together fill the screen.
            var body = new FrameLayout()
            {
                Y = top.Bottom,
                Height = Application.GetRealHeight(Application.DesignHeight - 90 - 36),
                BackgroundColor = SkinStyle.Current.ViewColor
            };
            this.AddChidren(body);
            // The search row is 600 wide and offset 20 from the left, which fits exactly the four
            // 150-wide range buttons chained one after another through their Right edges.
            var bodySearchView = new FrameLayout()
            {
                X = Application.GetRealWidth(20),
                Height = Application.GetRealHeight(200),
                Width = Application.GetRealWidth(600)
            };
            body.AddChidren(bodySearchView);

            //选择年、月、日
            var btnYear = new Button()
            {
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(80),
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 1,
                Radius = 1,
                TextID = MyInternationalizationString.Year,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor
            };
            bodySearchView.AddChidren(btnYear);
            // The month button starts out labelled with the current month, for example "Mar." in
            // March when the language is English; picking another month from the dialog replaces
            // this text.
            var btnMonth = new Button()
            {
                X = btnYear.Right,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(80),
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 1,
                Radius = 1,
                Text = GetMonthText(DateTime.Now.Month),
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor
            };
            bodySearchView.AddChidren(btnMonth);
            var btnDay = new Button()
            {
                X = btnMonth.Right,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(80),
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 1,
                Radius = 1,
                TextID = MyInternationalizationString.CurDay,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor
            };
            bodySearchView.AddChidren(btnDay);
            var btnTime = new Button()
            {
                X = btnDay.Right,
                Y = Application.GetRealHeight(50),
                Width = Application.GetRealWidth(150),
                Height = Application.GetRealHeight(80),
                BorderColor = SkinStyle.Current.BorderColor,
                BorderWidth = 1,
                Radius = 1,
                TextID = MyInternationalizationString.Days7,
                TextAlignment = TextAlignment.Center,
                TextColor = SkinStyle.Current.TextColor1,
                SelectedTextColor = SkinStyle.Current.SelectedColor
            };
            bodySearchView.AddChidren(btnTime);
            //折线图
            var chartsView = new FrameLayout()
            {
                Y = Application.GetRealHeight(200),
                Height = Application.GetRealHeight(600),
            };
            body.AddChidren(chartsView);

            // The chart takes a unit string and two parallel arrays, x labels and y values,
            // through Show; every handler below redraws it this way.
            var historyView = new MyEchartsView();
            chartsView.AddChidren(historyView);

            // Both lists are shared by all four range handlers: each handler clears them first and
            // refills them on the main thread, and entry i of xstrings labels the value at entry i
            // of ystrings.
            List<string> xstrings = new List<string>();
            List<string> ystrings = new List<string>();

            // This marks the month range as selected, but timeAction runs at the end of ShowPage
            // and moves the selection to btnTime, so the page opens with the seven-day range
            // highlighted.
            btnMonth.BorderColor = SkinStyle.Current.SelectedColor;
            btnMonth.IsSelected = true;
            btnDay.BorderColor = btnTime.BorderColor = SkinStyle.Current.BorderColor;
            btnDay.IsSelected = btnTime.IsSelected = false;
            // The year range asks for QueryType.NowYear with NowMonth 0 and labels each point with
            // the month number of its timestamp.
            btnYear.MouseUpEventHandler += (sender, e) =>
            {
                // Clearing here, before the request starts, keeps the lists free of leftover
                // points from a previous range when the new points are appended.
                xstrings.Clear();
                ystrings.Clear();
                btnYear.BorderColor = SkinStyle.Current.SelectedColor;
                btnYear.IsSelected = true;
                btnMonth.BorderColor = btnDay.BorderColor = btnTime.BorderColor = SkinStyle.Current.BorderColor;
                btnMonth.IsSelected = btnDay.IsSelected = btnTime.IsSelected = false;
                // The loading indicator stays up until the finally block below hides it, whatever
                // the outcome of the request.
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                // The HTTP call runs off the UI thread; every access to the label lists,
                // revertData and the chart is posted back with RunOnMainThread.
                Task.Run(() =>
                {
                    try
                    {
                        // Builds the request body; LoopID is always 1 and the MAC comes from the
                        // current gateway setting in UserConfig.
                        string replyData = JsonConvert.SerializeObject(new SensorPushHistory()
                        {
                            SubnetID = sensor.SubnetID,
                            DeviceID = sensor.DeviceID,
                            LargeType = sensor.BigClass,
                            SmallType = sensor.MinClass,
                            QueryType = QueryType.NowYear,
                            LoopID = 1,
                            NowMonth = 0,
                            MAC = UserConfig.Instance.GatewayMAC
                        });
                        // A null result is handled as no response at all and produces the
                        // placeholder point in the else branch below.
                        ResponsePack revertObj = MainPage.RequestHttps("GetSensorPushHistory", replyData, true, true);



                        if (revertObj != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                // For any state code other than SUCCESS nothing is added and Show
                                // is not called, so the chart keeps whatever it drew before.
                                if (revertObj.StateCode == "SUCCESS")
                                {
                                    revertData = JsonConvert.DeserializeObject<List<SensorPushHistoryRes>>(revertObj.ResponseData.ToString());
                                    // An empty result becomes a single placeholder point with
                                    // value 0, so Show always gets at least one x label and one y
                                    // value.
                                    if (revertData.Count == 0)
                                    {
                                        ystrings.AddRange(new List<string>() { "0" });
                                        xstrings.AddRange(new List<string>() { "无数据" });
                                    }
                                    int targetValue = 0;
                                    // Each value is made a whole number with Convert.ToInt32; for
                                    // a double or decimal this rounds to the nearest integer with
                                    // halves going to the even one, so 22.5 plots as 22 and 23.5
                                    // as 24.
                                    for (int i = 0; i < revertData.Count; i++)
                                    {
                                        // A NaN value is plotted as 0 instead of being passed to
                                        // Convert.ToInt32, which throws for a NaN double.
                                        if (revertData[i].TargetValue.ToString() == "NaN")
                                        {
                                            targetValue = 0;
                                        }
                                        else { targetValue = Convert.ToInt32(revertData[i].TargetValue); }
                                        // The UTC timestamp is converted to the device's local
                                        // time before the month is taken, so a point recorded
                                        // close to midnight at a month boundary can land on the
                                        // neighbouring month.
                                        xstrings.Add(revertData[i].CreatedOnUtc.ToLocalTime().Month.ToString());
                                        ystrings.Add(targetValue.ToString());
                                    }

                                    // ToArray hands Show new arrays, so later clearing of the
                                    // lists does not change what was passed here.
                                    historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                                }

                            });
                        }
                        else
                        {
                            // With no response at all the chart shows the single placeholder point
                            // with value 0.
                            Application.RunOnMainThread(() =>
                            {
                                ystrings.AddRange(new List<string>() { "0" });
                                xstrings.AddRange(new List<string>() { "无数据" });
                                historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown on the worker task is only written to the log; the
                        // chart is left as it was.
                        Utlis.WriteLine(ex.ToString());
                    }
                    finally
                    {
                        // Hiding the loader is posted to the main thread from finally, so the
                        // indicator goes away on success, failure and exception alike.
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });


            };
            // The selection change and the clearing of both lists happen as soon as the button is
            // tapped; a request is only sent after a month is picked in the dialog.
            btnMonth.MouseUpEventHandler += (sender, e) =>
            {
                xstrings.Clear();
                ystrings.Clear();
                btnMonth.BorderColor = SkinStyle.Current.SelectedColor;
                btnMonth.IsSelected = true;
                btnYear.IsSelected = btnDay.IsSelected = btnTime.IsSelected = false;
                btnYear.BorderColor = btnDay.BorderColor = btnTime.BorderColor = SkinStyle.Current.BorderColor;


                // The dialog has a full-screen semi-transparent backdrop; tapping the backdrop
                // closes the dialog without sending any request.
                Dialog dialogChooseMonth = new Dialog();
                var bodyOne = new FrameLayout()
                {
                    BackgroundColor = SkinStyle.Current.Black50Transparent
                };
                dialogChooseMonth.AddChidren(bodyOne);
                bodyOne.MouseUpEventHandler += (sender1, e1) =>
                {
                    dialogChooseMonth.Close();
                };
                // The scrollable month list sits 636 design units down and is 500 tall, on top of
                // the backdrop.
                var chooseMothView = new VerticalScrolViewLayout()
                {
                    Y = Application.GetRealHeight(636),
                    Height = Application.GetRealHeight(500),
                    BackgroundColor = SkinStyle.Current.DialogColor
                };
                bodyOne.AddChidren(chooseMothView);
                // Only months from 1 up to and including the current month are offered; in April,
                // for example, four entries are built. Each entry's Tag keeps its month number for
                // the request.
                for (int month = 1; month < DateTime.Now.Month + 1; month++)
                {
                    // Tag holds the plain month number, so the request does not depend on the
                    // displayed text, which changes with the language.
                    var btnMouth = new Button() { Height = Application.GetRealHeight(100), TextAlignment = TextAlignment.Center, TextColor = SkinStyle.Current.TextColor, Tag = month }; ;
                    btnMouth.Text = GetMonthText(month);
                    chooseMothView.AddChidren(btnMouth);
                    btnMouth.MouseUpEventHandler += (sender1, e1) =>
                    {
                        // Tears the list down before closing the dialog. The button's own text and
                        // Tag are read afterwards from sender1, the tapped button, which remains valid.
                        chooseMothView.RemoveAll();
                        chooseMothView.RemoveFromParent();
                        dialogChooseMonth.Close();
                        // The range button now shows the picked month, in the same format
                        // GetMonthText gave it.
                        btnMonth.Text = (sender1 as Button).Text;
                        MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                        Task.Run(() =>
                        {
                            try
                            {
                                // The month range asks for QueryType.NowMonth, with NowMonth taken
                                // from the tapped entry's Tag; an entry tagged 3 sends NowMonth 3.
                                string replyData = JsonConvert.SerializeObject(new SensorPushHistory()
                                {
                                    SubnetID = sensor.SubnetID,
                                    DeviceID = sensor.DeviceID,
                                    LargeType = sensor.BigClass,
                                    SmallType = sensor.MinClass,
                                    QueryType = QueryType.NowMonth,
                                    LoopID = 1,
                                    NowMonth = Convert.ToInt32((sender1 as Button).Tag),
                                    MAC = UserConfig.Instance.GatewayMAC
                                });
                                ResponsePack revertObj = MainPage.RequestHttps("GetSensorPushHistory", replyData, true, true);

                                if (revertObj != null)
                                {
                                    Application.RunOnMainThread(() =>
                                    {
                                        if (revertObj.StateCode == "SUCCESS")
                                        {
                                            // The response is handled exactly as in the year
                                            // range, apart from the x labels.
                                            revertData = JsonConvert.DeserializeObject<List<SensorPushHistoryRes>>(revertObj.ResponseData.ToString());

                                            if (revertData.Count == 0)
                                            {
                                                ystrings.AddRange(new List<string>() { "0" });
                                                xstrings.AddRange(new List<string>() { "无数据" });
                                            }
                                            int targetValue = 0;
                                            for (int i = 0; i < revertData.Count; i++)
                                            {
                                                if (revertData[i].TargetValue.ToString() == "NaN")
                                                {
                                                    targetValue = 0;
                                                }
                                                else
                                                {
                                                    targetValue = Convert.ToInt32(revertData[i].TargetValue);
                                                }
                                                // In the month range each point is labelled with its
                                                // local day of the month.
                                                xstrings.Add(revertData[i].CreatedOnUtc.ToLocalTime().Day.ToString());
                                                ystrings.Add(targetValue.ToString());
                                            }

                                            historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                                        }
                                    });
                                }
                                else
                                {
                                    // With no response at all the placeholder point is plotted,
                                    // just as for the other ranges.
                                    Application.RunOnMainThread(() =>
                                    {
                                        ystrings.AddRange(new List<string>() { "0" });
                                        xstrings.AddRange(new List<string>() { "无数据" });
                                        historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Utlis.WriteLine(ex.ToString());
                            }
                            finally
                            {
                                Application.RunOnMainThread(() =>
                                {
                                    MainPage.Loading.Hide();
                                });
                            }
                        });
                    };
                    // A one-unit-high separator follows each month entry in the list.
                    var viewLine = new Button() { BackgroundColor = SkinStyle.Current.Black50Transparent, Height = 1 };
                    chooseMothView.AddChidren(viewLine);
                }
                // The dialog is shown only after every month entry and its handler has been added.
                dialogChooseMonth.Show();
            };

            // The day range asks for QueryType.NowDay with NowMonth 0 and labels each point with
            // its local hour.
            btnDay.MouseUpEventHandler += (sender, e) =>
            {
                xstrings.Clear();
                ystrings.Clear();

                btnDay.BorderColor = SkinStyle.Current.SelectedColor;
                btnDay.IsSelected = true;
                btnYear.IsSelected = btnMonth.IsSelected = btnTime.IsSelected = false;
                btnMonth.BorderColor = btnTime.BorderColor = btnYear.BorderColor = SkinStyle.Current.BorderColor;

                // The loading indicator is hidden again in the finally block, whatever happens to
                // the request.
                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    try
                    {
                        string replyData = JsonConvert.SerializeObject(new SensorPushHistory()
                        {
                            SubnetID = sensor.SubnetID,
                            DeviceID = sensor.DeviceID,
                            LargeType = sensor.BigClass,
                            SmallType = sensor.MinClass,
                            QueryType = QueryType.NowDay,
                            LoopID = 1,
                            NowMonth = 0,
                            MAC = UserConfig.Instance.GatewayMAC
                        });
                        ResponsePack revertObj = MainPage.RequestHttps("GetSensorPushHistory", replyData, true, true);



                        if (revertObj != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                if (revertObj.StateCode == "SUCCESS")
                                {
                                    // Parsing, the NaN check and the placeholder for an empty list
                                    // follow the same rules as in the year range.
                                    revertData = JsonConvert.DeserializeObject<List<SensorPushHistoryRes>>(revertObj.ResponseData.ToString());
                                    if (revertData.Count == 0)
                                    {
                                        ystrings.AddRange(new List<string>() { "0" });
                                        xstrings.AddRange(new List<string>() { "无数据" });
                                    }
                                    int targetValue = 0;
                                    for (int i = 0; i < revertData.Count; i++)
                                    {
                                        if (revertData[i].TargetValue.ToString() == "NaN")
                                        {
                                            targetValue = 0;
                                        }
                                        else { targetValue = Convert.ToInt32(revertData[i].TargetValue); }
                                        // The hour runs from 0 to 23 in the device's local time.
                                        xstrings.Add(revertData[i].CreatedOnUtc.ToLocalTime().Hour.ToString());
                                        ystrings.Add(targetValue.ToString());
                                    }

                                    historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                                }

                            });
                        }
                        else
                        {
                            Application.RunOnMainThread(() =>
                            {
                                ystrings.AddRange(new List<string>() { "0" });
                                xstrings.AddRange(new List<string>() { "无数据" });
                                historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.ToString());
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });
            };

            // The seven-day range is kept as an Action so the same code runs from btnTime and once
            // when the page opens.
            var timeAction = new Action(() =>
            {
                xstrings.Clear();
                ystrings.Clear();
                btnTime.BorderColor = SkinStyle.Current.SelectedColor;
                btnTime.IsSelected = true;
                btnYear.IsSelected = btnMonth.IsSelected = btnDay.IsSelected = false;
                btnMonth.BorderColor = btnDay.BorderColor = btnYear.BorderColor = SkinStyle.Current.BorderColor;

                MainPage.Loading.Start(Language.StringByID(MyInternationalizationString.load));
                Task.Run(() =>
                {
                    try
                    {
                        // QueryType.LatelySevenDay with NowMonth 0 asks for the last seven days.
                        string replyData = JsonConvert.SerializeObject(new SensorPushHistory()
                        {
                            SubnetID = sensor.SubnetID,
                            DeviceID = sensor.DeviceID,
                            LargeType = sensor.BigClass,
                            SmallType = sensor.MinClass,
                            QueryType = QueryType.LatelySevenDay,
                            LoopID = 1,
                            NowMonth = 0,
                            MAC = UserConfig.Instance.GatewayMAC
                        });
                        ResponsePack revertObj = MainPage.RequestHttps("GetSensorPushHistory", replyData, true, true);



                        if (revertObj != null)
                        {
                            Application.RunOnMainThread(() =>
                            {
                                if (revertObj.StateCode == "SUCCESS")
                                {
                                    revertData = JsonConvert.DeserializeObject<List<SensorPushHistoryRes>>(revertObj.ResponseData.ToString());
                                    if (revertData.Count == 0)
                                    {
                                        ystrings.AddRange(new List<string>() { "0" });
                                        xstrings.AddRange(new List<string>() { "无数据" });
                                    }
                                    int targetValue = 0;
                                    for (int i = 0; i < revertData.Count; i++)
                                    {
                                        if (revertData[i].TargetValue.ToString() == "NaN")
                                        {
                                            targetValue = 0;
                                        }
                                        else { targetValue = Convert.ToInt32(revertData[i].TargetValue); }
                                        // Points are labelled "MM/dd" in local time, with
                                        // two-digit month and day; the slash in this custom format
                                        // is replaced by the current culture's date separator.
                                        xstrings.Add(revertData[i].CreatedOnUtc.ToLocalTime().ToString("MM/dd"));
                                        ystrings.Add(targetValue.ToString());
                                    }

                                    historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                                }

                            });
                        }
                        else
                        {
                            // With no response at all the placeholder point is plotted here too.
                            Application.RunOnMainThread(() =>
                            {
                                ystrings.AddRange(new List<string>() { "0" });
                                xstrings.AddRange(new List<string>() { "无数据" });
                                historyView.Show(unitText, xstrings.ToArray(), ystrings.ToArray());
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Utlis.WriteLine(ex.ToString());
                    }
                    finally
                    {
                        Application.RunOnMainThread(() =>
                        {
                            MainPage.Loading.Hide();
                        });
                    }
                });


            });


            // Tapping btnTime reloads the seven-day range through the shared Action.
            btnTime.MouseUpEventHandler += (sender, e) =>
            {
                timeAction();
            };

            // Runs once at the end of ShowPage, so the page opens with btnTime highlighted and the
            // last seven days loading.
            timeAction();



        }
        /// <summary>
        /// Returns a month label: a short English name when the current language is English,
        /// otherwise the number followed by two spaces and 月. For English, InMonth must lie between
        /// 1 and 12, or the index falls outside the twelve names and an exception is thrown.
        /// </summary>
        private string GetMonthText(int InMonth)
        {
            string dateString = "";
            if (Language.CurrentLanguage == "English")
            {
                // The string splits on underscores into twelve names and InMonth is made
                // zero-based; InMonth 9 gives index 8, "Sep.". "May" is the only name without a
                // trailing dot.
                dateString = "Jan._Feb._Mar._Apr._May_Jun._Jul._Aug._Sep._Oct._Nov._Dec.".Split('_')[InMonth - 1];
            }
            else
            {
                // Any language other than English gets the numeric form, so 9 becomes "9  月".
                dateString = InMonth + "  月";
            }
            return dateString;
        }
    }
}
