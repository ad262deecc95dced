/*
 * Static helpers for the user interface and for strings. They record the current link status and
 * tint the status tip to match, map a sensor status number to localized text, build random
 * alphanumeric strings, and hash text with MD5 to hex. They also split a string into dot-separated
 * pairs. APPLinkStatus is shared static state written by ShowAppLinkStatus, and DelMacString
 * relies on GetSeparateSubString for its chunking.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Shared
{
    public class Utlis
    {
        public static void WriteLine(object mes)
        {
        }

        /// <summary>
        /// Last status passed to ShowAppLinkStatus; it starts as WiFi before any call.
        /// </summary>
        public static AppLinkStatus APPLinkStatus = AppLinkStatus.WiFi;

        /// <summary>
        /// Stores the status at once on the calling thread, but the colour change is posted to the
        /// main thread and runs later. Each of the six statuses gets its own colour, any exception
        /// while setting it is swallowed, and any other value leaves the colour as it was.
        /// </summary>
        public static void ShowAppLinkStatus(AppLinkStatus mStatus)
        {
            APPLinkStatus = mStatus;
            Application.RunOnMainThread(() =>
            {
                try
                {

                    switch (mStatus)
                    {
                        case AppLinkStatus.CloudLink:
                            // Assigns only when the colour differs, while the other cases assign
                            // every time.
                            if (Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor != 0xAA69E64A)
                            {
                                Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = 0xAA69E64A;
                            }
                            break;
                        case AppLinkStatus.CloudUnlink:
                            Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = 0xFF808080;
                            break;
                        case AppLinkStatus.CloudOffline:
                            Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = SkinStyle.Current.DelColor;
                            break;

                        case AppLinkStatus.WiFi:
                            Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = SkinStyle.Current.LinkStatusTipColor;
                            break;
                        case AppLinkStatus.WiFiUnlink:
                            Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = 0xFFFFA500;
                            break;
                        case AppLinkStatus.WiFiOffline:
                            Shared.SimpleControl.Phone.UserMiddle.LinkStatusTip.BackgroundColor = SkinStyle.Current.MainColor;
                            break;
                    }
                }
                catch { }
            });

        }

        /// <summary>
        /// 1 gives Triggered, 0 gives Online and -1 gives NotOnline; any other number also yields
        /// NotOnline, because that is the starting value and the default branch keeps it.
        /// </summary>
        public static string GetSensorCurrentStatusString(int CurrentStatus)
        {
            string value = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.NotOnline); ;
            switch (CurrentStatus)
            {
                case 1:
                    value = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Triggered);
                    break;
                case -1:
                    value = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.NotOnline);
                    break;
                case 0:
                    value = Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.Online);
                    break;
                default:
                    break;
            }
            return value;
        }

        /// <summary>
        /// Each of the length characters is a digit, a lower-case letter or an upper-case letter,
        /// chosen with equal chance; a zero or negative length yields an empty string.
        /// </summary>
        public static string CreateRandomString(int length)
        {
            StringBuilder buider = new StringBuilder();
            Random random;
            for (int i = 0; i < length; i++)
            {
                Guid guid = Guid.NewGuid();
                // Every draw uses a new Random seeded from a fresh Guid hash, so draws made in a
                // tight loop get separate seeds rather than sharing one.
                random = new Random(guid.GetHashCode());
                int number = random.Next(3);
                switch (number)
                {
                    case 0:
                        buider.Append(createNum()); break;
                    case 1:
                        buider.Append(createSmallAbc()); break;
                    case 2:
                        buider.Append(createBigAbc()); break;
                }
            }
            return buider.ToString();
        }

        /// <summary>
        /// Next(10) returns 0 to 9, which is appended as a single digit.
        /// </summary>
        static int createNum()
        {
            Random ran = new Random(Guid.NewGuid().GetHashCode());

            return ran.Next(10);
        }
        /// <summary>
        /// Next(65, 91) excludes 91, giving codes 65 to 90, which are the letters A to Z.
        /// </summary>
        static string createBigAbc()
        {
            Random ran = new Random(Guid.NewGuid().GetHashCode());

            return Convert.ToChar(ran.Next(65, 91)).ToString();
        }
        /// <summary>
        /// Next(97, 123) gives codes 97 to 122, which are the letters a to z.
        /// </summary>
        static string createSmallAbc()
        {
            Random ran = new Random(Guid.NewGuid().GetHashCode());

            return Convert.ToChar(ran.Next(97, 123)).ToString();
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the input; BitConverter.ToString gives upper-case hex pairs
        /// joined by dashes, and removing the dashes leaves 32 hex characters. A null input throws
        /// from Encoding.GetBytes.
        /// </summary>
        public static string MD5Encrypt(string mPassword)
        {
            return BitConverter.ToString((new MD5CryptoServiceProvider()).ComputeHash(Encoding.UTF8.GetBytes(mPassword))).Replace("-", "");
        }



        /// <summary>
        /// Splits the input into two-character pieces joined by dots: "A1B2C3" becomes "A1.B2.C3",
        /// and odd-length "ABC" becomes "AB.C". Null or empty input returns an empty string.
        /// </summary>
        public static string DelMacString(string str)
        {
            string result = "";
            if (!string.IsNullOrEmpty(str))
            {
                foreach (string item in GetSeparateSubString(str, 2))
                {
                    result += item + ".";
                }
            }
            // Removes the dot left after the last piece.
            return result.TrimEnd('.');
        }


        /// <summary>
        /// 以固定的字节数截取字符串
        /// </summary>
        /// <param name="txtString">字符串</param>
        /// <param name="charNumber">截取把字符串</param>
        /// <returns></returns>
        private static ArrayList GetSeparateSubString(string txtString, int charNumber)
        {
            ArrayList separateSubStringList = new ArrayList();
            string subString = txtString;
            // Steps through by charNumber, and a tail that is shorter than charNumber or exactly
            // charNumber long is taken whole by Substring(i); for "ABC" with 2, i=0 gives "AB" and
            // i=2 gives "C".
            for (int i = 0; i < subString.Length; i += charNumber)
            {
                if (subString.Length - i > charNumber)
                {
                    separateSubStringList.Add(subString.Substring(i, charNumber));
                }
                else
                {
                    separateSubStringList.Add(subString.Substring(i));
                }
            }
            return separateSubStringList;
        }

    }
}
