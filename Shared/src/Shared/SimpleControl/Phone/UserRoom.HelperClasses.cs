/*
 * Holds helper types nested in UserRoom that refresh the air quality panel and react to taps on
 * thermostat, fresh air and air conditioner tiles. AirQualityPanel copies the current
 * MainPage.AirQuality reading into its buttons and picks a weather icon from the weather text.
 * Each handler class keeps its device and its UserRoom in public fields, which must be filled
 * before its methods are wired to click events. A tile tap builds a detail page, adds it to the
 * favorite or the room page view depending on the room file path, fills it, and then switches that
 * view's page index. A switch tap flips a button's selection, writes it into the device's power or
 * switch byte and sends the control.
 */
using System;
using Shared.IO;
using Android.Content;
using Android.Views;
using Android.Graphics;
using EZMonitor;
using System.Runtime.CompilerServices;
using Shared.SimpleControl.Phone;
namespace Shared.SimpleControl.Phone
{
    public partial class UserRoom : FrameLayout
    {
        partial class AirQualityPanel
        {
            /// <summary>
            /// Buttons that RefreshAirQuality writes into; all must exist before it runs, because a
            /// non-null reading dereferences every one of them except btnAirIcon when the weather
            /// text matches no case.
            /// </summary>
            internal Button btnCity, btnTemp, btnPM25, btnPM25Icon, btnHumidity, btnHumidityIcon, btnAirIcon, btnAirLineNull;
            internal void RefreshAirQuality()
            {
                // A null reading skips the whole body, so every button and stored value keeps what
                // the previous refresh left.
                AirQuality airQ = MainPage.AirQuality;
                if (airQ != null)
                {
                    // Chained assignments store the same string in the field and on the button;
                    // the temperature gains a degree sign, so "26" becomes "26°".
                    AirQCity = btnCity.Text = airQ.city;
                    AirQTemp = btnTemp.Text = airQ.airQTemp + "°";
                    // PM2.5 text wins when present, e.g. "35" shows as "PM2.5  35"; otherwise the
                    // weather text is shown on the same button, and AirQAirPM25 keeps its old
                    // value in that branch.
                    if (airQ.airQAirPM25 != null)
                    {
                        AirQAirPM25 = btnPM25.Text = "PM2.5  " + airQ.airQAirPM25;
                    }
                    else
                    {
                        // With neither PM2.5 nor weather text, btnPM25 keeps whatever text it
                        // showed before.
                        if (!string.IsNullOrEmpty(airQ.airQAirWeather))
                        {
                            btnPM25.Text = airQ.airQAirWeather;
                        }
                    }
                    AirQHumidity = btnHumidity.Text = airQ.airQHumidity;
                    // The humidity and PM2.5 icon paths are fixed and set on every non-null
                    // refresh, whatever the reading says.
                    AirQHumidityIcon = btnHumidityIcon.UnSelectedImagePath = "AirQuality/HumidityIcon.png";
                    AirQAirPM25Icon = btnPM25Icon.UnSelectedImagePath = "AirQuality/PM25Icon.png";
                    // The separator line's colour is taken from the current skin on each refresh,
                    // so a skin change shows up on the next call.
                    btnAirLineNull.BackgroundColor = SkinStyle.Current.White20Transparent;
                    // Several spellings of one condition (simplified Chinese, traditional Chinese
                    // and English) share a case and therefore one icon file; matching is exact and
                    // case-sensitive, so extra spaces or other casing fall to the default case.
                    switch (airQ.airQAirWeather)
                    {
                        // Default is listed first but is only taken when no label matches,
                        // including a null weather string; returning here leaves btnAirIcon and
                        // AirQAirIcon at their previous icon, and because nothing follows the
                        // switch it behaves like break.
                        default:
                            return;
                        case "晴":
                        case "Sunny":
                        case "Clear":
                        case "天晴":
                        case "Mostly Sunny":
                        case "晴天":
                        case "大部晴朗":
                        case "晴時多雲":
                        case "Mostly Clear":
                        case "陽光充沛":
                            // For example "Sunny" or "Clear" both set "AirQuality/0.png" on the
                            // button and in AirQAirIcon.
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/0.png";
                            break;
                        case "多云":
                        case "少云":
                        case "Cloudy":
                        case "多雲":
                        case "Partly Cloudy":
                        case "少雲":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/1.png";
                            break;
                        case "阴":
                        case "Overcast":
                        case "陰天":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/2.png";
                            break;
                        case "阵雨":
                        case "Showers":
                        case "陣雨":
                        case "驟雨":
                        case "局部阵雨":
                        case "Scattered Showers":
                        case "局地陣雨":
                        case "局部地區性驟雨":
                        case "小阵雨":
                        case "Light Showers":
                        case "小陣雨":
                        case "零散驟雨":
                        case "强阵雨":
                        case "Heavy Showers":
                        case "強陣雨":
                        case "間中有驟雨":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/3.png";
                            break;
                        case "阵雪":
                        case "Snow Showers":
                        case "陣雪":
                        case "驟雪":
                        case "小阵雪":
                        case "Light Snow Showers":
                        case "小陣雪":
                        case "零散驟雪":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/13.png";
                            break;
                        case "雾":
                        case "Fog":
                        case "霧":
                        case "薄霧":
                        case "冻雾":
                        case "Freezing Fog":
                        case "凍霧":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/18.png";
                            break;
                        case "沙尘暴":
                        case "Sandstorm":
                        case "沙塵暴":
                        case "强沙尘暴":
                        case "Heavy Sandstorm":
                        case "強沙塵暴":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/20.png";
                            break;
                        case "浮尘":
                        case "Dust":
                        case "浮塵":
                        case "尘卷风":
                        case "Dust Storm":
                        case "塵捲風":
                        case "扬沙":
                        case "Sand":
                        case "揚沙":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/29.png";
                            break;
                        case "霾":
                        case "Haze":
                        case "煙霞":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/45.png";
                            break;
                        case "雷阵雨":
                        case "Thundershower":
                        case "雷陣雨":
                        case "雷雨":
                        case "雷电":
                        case "Lightning":
                        case "雷電":
                        case "雷暴":
                        case "Thunderstorm":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/4.png";
                            break;
                        case "雷阵雨伴有冰雹":
                        case "Thundershower with Hail":
                        case "雷陣雨伴有冰雹":
                        case "雷雨伴有冰雹":
                        case "冰雹":
                        case "Hail":
                        case "冰针":
                        case "Needle Ice":
                        case "冰針":
                        case "冰粒":
                        case "Icy":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/5.png";
                            break;
                        case "雨夹雪":
                        case "Sleet":
                        case "雨夾雪":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/6.png";
                            break;
                        case "小雨":
                        case "Light Rain":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/7.png";
                            break;
                        case "中雨":
                        case "Rain":
                        case "小到中雨":
                        case "雨":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/8.png";
                            break;
                        case "大雨":
                        case "Heavy Rain":
                        case "中到大雨":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/9.png";
                            break;
                        case "暴雨":
                        case "Rainstorm":
                        case "豪雨":
                        case "大暴雨":
                        case "Heavy Rainstorm":
                        case "大豪雨":
                        case "特大暴雨":
                        case "Extreme Rainstorm":
                        case "超大豪雨":
                        case "大到暴雨":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/10.png";
                            break;
                        case "小雪":
                        case "Light Snow":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/14.png";
                            break;
                        case "雪":
                        case "中雪":
                        case "小到中雪":
                        case "Snow":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/15.png";
                            break;
                        case "大雪":
                        case "Heavy Snow":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/16.png";
                            break;
                        case "暴雪":
                        case "Blizzard":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/17.png";
                            break;
                        case "冻雨":
                        case "Freezing Rain":
                        case "凍雨":
                            AirQAirIcon = btnAirIcon.UnSelectedImagePath = "AirQuality/19.png";
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Click target for a thermostat tile; capillaryAC and userRoom must be assigned before
        /// OnThermostatClick is attached, or the first tap throws a NullReferenceException.
        /// </summary>
        class ThermostatClickHandler
        {
            public Thermostat capillaryAC;
            public UserRoom userRoom;
            public ThermostatClickHandler()
            {
            }
            /// <summary>
            /// A new page is built on every tap; it is added to a page view, given the thermostat
            /// through ShowPage, and that view is then switched to show it.
            /// </summary>
            internal void OnThermostatClick(object button, MouseEventArgs mouseEventArgs)
            {
                ThermostatExtensionPage page = new ThermostatExtensionPage();
                // Tiles in the favorite room push onto the favorite view, all other rooms onto the
                // room view; the same test is repeated below to pick the page index.
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(page);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(page);
                }
                page.ShowPage(capillaryAC);
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    // The favorite view moves to index 1 and the room view to index 2, so the
                    // target index depends only on which view received the page.
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            }
        }
        /// <summary>
        /// Handles a third-party fresh air tile and its on/off button; freshAirCommon, tempSiwtch
        /// and userRoom must all be set before the handlers are attached.
        /// </summary>
        class ThirdPartyFreshAirHandler
        {
            public FreshAirThirdParty freshAirCommon;
            public Button tempSiwtch;
            public UserRoom userRoom;
            public ThirdPartyFreshAirHandler()
            {
            }
            /// <summary>
            /// Builds the detail page from the device and the room background image, adds it to the
            /// matching view, shows it and moves that view's page index.
            /// </summary>
            internal void OnFreshAirClick(object button, MouseEventArgs mouseEventArgs)
            {
                JMFreshAirPage freshAirPage = new JMFreshAirPage(freshAirCommon, room.BackGroundImage);
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(freshAirPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(freshAirPage);
                }
                freshAirPage.ShowPage();
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            }
            /// <summary>
            /// Toggles the button first and derives the status from its new state, e.g. selected to
            /// unselected writes SwitchStatus 0, then sends the device through
            /// JMFreshAirBLL.Current.
            /// </summary>
            internal void OnSwitchClick(object sender3, MouseEventArgs e3)
            {
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                freshAirCommon.SwitchStatus = tempSiwtch.IsSelected ? (byte)1 : (byte)0;
                JMFreshAirBLL.Current.ControlFreshAir(freshAirCommon);
            }
        }
        /// <summary>
        /// Bundles the fresh air BLL with the owning room so that FreshAirHandler reaches both
        /// through one reference; one context can serve several handlers.
        /// </summary>
        class FreshAirContext
        {
            public FreshAirBLL bLL;
            public UserRoom userRoom;
            public FreshAirContext()
            {
            }
        }
        class FreshAirHandler
        {
            public FreshAir freshAirCommon;
            public Button tempSiwtch;
            /// <summary>
            /// Must be set, with bLL and userRoom filled, before either handler method runs,
            /// because both dereference it.
            /// </summary>
            public UserRoom.FreshAirContext context;
            public FreshAirHandler()
            {
            }
            /// <summary>
            /// Uses the context's room path to choose the favorite or room view, then fills the
            /// page with ShowRoomFreshAir before switching the index.
            /// </summary>
            internal void OnFreshAirClick(object button, MouseEventArgs mouseEventArgs)
            {
                UserFreshAirPage freshAirPage = new UserFreshAirPage(freshAirCommon, room);
                if (context.userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(freshAirPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(freshAirPage);
                }
                freshAirPage.ShowRoomFreshAir();
                if (context.userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            }
            /// <summary>
            /// Same toggle as the third-party handler, but the control goes through the context's
            /// BLL instead of a shared instance.
            /// </summary>
            internal void OnSwitchClick(object sender3, MouseEventArgs e3)
            {
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                freshAirCommon.SwitchStatus = tempSiwtch.IsSelected ? (byte)1 : (byte)0;
                context.bLL.ControlFreshAir(freshAirCommon);
            }
        }

        partial class ACHandler
        {
            /// <summary>
            /// ac supplies the address and state bytes for every send, tempSiwtch is the power
            /// toggle and btnSetTemperature shows the set point with its unit.
            /// </summary>
            public AC ac;
            public Button tempSiwtch;
            public Button btnSetTemperature;
            public UserRoom userRoom;
            public ACHandler()
            {
            }
            /// <summary>
            /// Opens the AC detail page in the favorite or room view, fills it with showRoomAC,
            /// then moves that view's page index.
            /// </summary>
            internal void OnACClick(object button, MouseEventArgs mouseEventArgs)
            {
                var ucACPage = new UserACPage(ac, room);
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.AddChidren(ucACPage);
                }
                else
                {
                    UserMiddle.RoomPageView.AddChidren(ucACPage);
                }
                ucACPage.showRoomAC();
                if (userRoom.roomFilePath == Room.FavoriteRoom)
                {
                    UserMiddle.FavoritePageView.PageIndex = 1;
                }
                else
                {
                    UserMiddle.RoomPageView.PageIndex = 2;
                }
            }
            /// <summary>
            /// The button and ac.Power are updated before sending, so for a type outside the two
            /// branches below the local state still flips although no command is sent.
            /// </summary>
            internal void OnSwitchClick(object sender3, MouseEventArgs e3)
            {
                tempSiwtch.IsSelected = !tempSiwtch.IsSelected;
                ac.Power = tempSiwtch.IsSelected ? ((byte)1) : ((byte)0);
                // Panel-type ACs get a short panel-key payload that carries the new power byte and
                // the loop ID.
                if (ac.Type == DeviceType.ACPanel)
                {
                    Control.ControlBytesSend(Command.InstructionPanelKey, ac.SubnetID,
                       ac.DeviceID, new byte[]{ 3,ac.Power, ac.LoopID}, SendCount.Three, null);
                }
                else if (ac.Type == DeviceType.ACDevice || ac.Type == DeviceType.HVAC || ac.Type == DeviceType.ACInfrared)
                {
                    // Other AC types get the full thirteen-byte state in a fixed order, power at
                    // index 8, so every other field sent comes from the ac object's current
                    // values.
                    Control.ControlBytesSend(Command.SetACMode, ac.SubnetID, ac.DeviceID,
                        new byte[]{ac.LoopID,ac.TemperatureMode ,ac.IndoorTemperature,ac.CoolTemperature,ac.HeatTemperature
                            ,ac.AutoTemperature,ac.ChuShiTemperature,ac.RealModeAndFanSpeed,ac.Power,ac.SetMode,
                            ac.SetFanSpeed,ac.SetTemperature,ac.ShaoFanMode}, SendCount.Three, null);
                }
            }
            /// <summary>
            /// Asks the device for its temperature unit with an empty payload and only acts when
            /// the reply differs from the stored TemperatureMode.
            /// </summary>
            internal void ReadTemperatureType()
            {
                // A null reply skips everything, leaving the stored mode and the label unchanged.
                var powerBytes = Control.ControlBytesSendHasReturn(Command.ReadPanelTempType, ac.SubnetID, ac.DeviceID, new byte[] { });
                if (powerBytes != null)
                {
                    try
                    {
                        // An empty reply or an unchanged first byte does nothing, so the label is
                        // not refreshed when the mode already matches.
                        if (powerBytes.Length > 0 && ac.TemperatureMode != powerBytes[0])
                        {
                            ac.TemperatureMode = powerBytes[0];
                            // The new mode is saved with the equipment data under the loop ID
                            // before the label is updated.
                            Shared.IO.FileUtils.SaveEquipmentMessage(ac, ac.LoopID.ToString());
                            // The label change is posted to the main thread because the read and
                            // save run on the caller's thread.
                            Application.RunOnMainThread(() =>
                            {
                                // Mode 0 shows Celsius and any other value Fahrenheit, e.g. set
                                // point 24 with mode 1 shows "24°F".
                                if (powerBytes[0] == 0)
                                {
                                    btnSetTemperature.Text = ac.SetTemperature.ToString() + "°C";
                                }
                                else
                                {
                                    btnSetTemperature.Text = ac.SetTemperature.ToString() + "°F";
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged by message, so a failed save leaves
                        // ac.TemperatureMode already changed in memory and the label unchanged.
                        Utlis.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
