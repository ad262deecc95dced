/*
 * Copies the weather data held in MainPage.AirQuality into three buttons on the user room view and
 * stores the same values in the class's AirQCity, AirQTemp and AirQAirIcon members. SetAirQuality
 * does the work on the main thread, writing the city name and temperature as text, then picking an
 * icon path by matching the weather description. The description is matched against fixed
 * Simplified Chinese, Traditional Chinese and English phrases, several of which share one icon. If
 * no weather data is present, or the description matches no phrase, the earlier values stay in
 * place.
 */
using Android.Content;
using ON;
using Shared;
using static Shared.Global;

namespace Shared.SimpleControl.Phone
{
	public partial class UserRoom:FrameLayout
	{
		/// <summary>
		/// Can be called from any thread, because the body is posted to the main thread and the
		/// buttons are only changed there.
		/// </summary>
		public void SetAirQuality(Button btnCity,Button btnTemp,Button btnAirIcon)
		{
			Application.RunOnMainThread(
				delegate
				{
					// The weather data is read inside the delegate, so it is whatever MainPage
					// holds when the delegate runs, not when the call was made.
					AirQuality a=MainPage.AirQuality;
					// With no weather data, nothing is updated and the buttons keep their previous
					// text and icon.
					if(a!=null)
					{
						// Each chained assignment puts one value on both the button and the
						// matching member.
						AirQCity=btnCity.Text=a.city;
						// The degree sign is added to the raw value, so a temperature of 25 is
						// shown as "25°".
						AirQTemp=btnTemp.Text=a.airQTemp+"°";
						
						// Matching is exact and case-sensitive, so "sunny" or a phrase with extra
						// spaces matches no case. A null description also matches no case and
						// throws nothing.
						switch (a.airQAirWeather)
						{
							case "晴":
							case "Sunny":
							case "晴天":
							case "天晴":
							case "Clear":
							case "大部晴朗":
							case "Mostly Sunny":
							case "晴時多雲":
							case "陽光充沛":
							case "Mostly Clear":
								// For example, both "Mostly Sunny" and "晴時多雲" give
								// "AirQuality/0.png".
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/0.png";
								break;
							case "多云":
							case "Cloudy":
							case "多雲":
							case "少云":
							case "Partly Cloudy":
							case "少雲":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/1.png";
								break;
							case "阴":
							case "Overcast":
							case "陰天":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/2.png";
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
								// Every showers phrase, from light to heavy, gives the same icon.
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/3.png";
								break;
							case "阵雪":
							case "Snow Showers":
							case "陣雪":
							case "驟雪":
							case "小阵雪":
							case "Light Snow Showers":
							case "小陣雪":
							case "零散驟雪":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/13.png";
								break;
							case "雾":
							case "Fog":
							case "霧":
							case "薄霧":
							case "冻雾":
							case "Freezing Fog":
							case "凍霧":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/18.png";
								break;
							case "沙尘暴":
							case "Sandstorm":
							case "沙塵暴":
							case "强沙尘暴":
							case "Heavy Sandstorm":
							case "強沙塵暴":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/20.png";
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
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/29.png";
								break;
							case "霾":
							case "Haze":
							case "煙霞":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/45.png";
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
								// Thunder phrases without hail land here, while the hail variants
								// get the next icon.
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/4.png";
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
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/5.png";
								break;
							case "雨夹雪":
							case "Sleet":
							case "雨夾雪":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/6.png";
								break;
							case "小雨":
							case "Light Rain":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/7.png";
								break;
							// A rain phrase with no size word, such as "雨" or "Rain", is grouped
							// with the moderate rain phrases.
							case "中雨":
							case "Rain":
							case "小到中雨":
							case "雨":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/8.png";
								break;
							case "大雨":
							case "Heavy Rain":
							case "中到大雨":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/9.png";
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
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/10.png";
								break;
							case "小雪":
							case "Light Snow":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/14.png";
								break;
							case "雪":
							case "中雪":
							case "小到中雪":
							case "Snow":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/15.png";
								break;
							case "大雪":
							case "Heavy Snow":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/16.png";
								break;
							case "暴雪":
							case "Blizzard":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/17.png";
								break;
							// This is the last case, and there is no default branch. An unmatched
							// description leaves both the button image and AirQAirIcon as they
							// were, even though the city and temperature have already been
							// updated.
							case "冻雨":
							case "Freezing Rain":
							case "凍雨":
								AirQAirIcon=btnAirIcon.UnSelectedImagePath="AirQuality/19.png";
								break;
						}
					}
				}
			);
		}
	}
}
