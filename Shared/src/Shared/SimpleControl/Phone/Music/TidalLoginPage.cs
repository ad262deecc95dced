/*
 * Keeps a saved session with a music metadata web service and uses it to sign requests, log in and
 * load browse listings. A static constructor restores CurrentTidal from a JSON file; InitTokenTime
 * drops it and requests a fresh token, which Save writes back. Requests go through GetResult,
 * which adds a Basic Authorization header built from the current token, a shared secret and the
 * current Unix time. ReadPlayList fetches a path on a background task, logs in once if the
 * response asks for it, and adds the entries to the shared TempMusicInfoList cache before calling
 * the page callback.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Shared;
using Shared.Net;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.SimpleControl.Phone.Music
{
    /// <summary>
    /// Credentials that Login reads from the file named FileName; a null field is sent as an empty
    /// string.
    /// </summary>
    [Serializable]
    public class TidalConfig
    {
        public static readonly string FileName = "TidalConfig";
        public string UserName = null;
        public string Passwrod = null;
    }
    [Serializable]
    public class Tidal
    {
        public static string fileName = "Tidal";

        /// <summary>
        /// Shared by every ReadPlayList call and never cleared here; each entry's Tag holds the
        /// path it was loaded from, so a path already present is not fetched again.
        /// </summary>
        public static readonly  List<MusicInfo> TempMusicInfoList = new List<MusicInfo>();

        public bool IsLogin = false;
        public string token = "";
        public long time = 0;
        public string[] id=new string[0];
        /// <summary>
        /// Serializes the static CurrentTidal rather than this instance, so calling it on any
        /// instance writes the current session.
        /// </summary>
        public void Save()
        {
            FileUtils.WriteFileByBytes(fileName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(CurrentTidal)));
        }
        /// <summary>
        /// Runs once before first use; if no saved file exists, CurrentTidal stays null and
        /// Authorization returns null until InitTokenTime succeeds.
        /// </summary>
        static Tidal()
        {
            Tidal tidal = new Tidal();
            tidal.IsLogin = false;
            tidal.id = new string[0];
            tidal.time = 0;
            tidal.token = "";
            if (FileUtils.Exists(fileName))
            {
                CurrentTidal = JsonConvert.DeserializeObject<Tidal>(Encoding.UTF8.GetString(FileUtils.ReadFile(fileName)));
            }
        }
        public static Tidal CurrentTidal { get; internal set; }

        /// <summary>
        /// Recomputed on every read because it includes the current second: for token "abc" and
        /// time T it takes the MD5 hex of "abc" + secret + T and returns Base64 of
        /// "abc:&lt;hex&gt;".
        /// </summary>
        public static string Authorization
        {
            get
            {
                if (CurrentTidal == null)
                {
                    return null;
                }
                // Seconds since the Unix epoch; Convert.ToInt64 rounds the fractional part rather
                // than truncating it.
                TimeSpan ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
                string timestamp = Convert.ToInt64(ts.TotalSeconds).ToString();
                string fu = Tidal.CurrentTidal.token + secret + timestamp;
                byte[] data = Encoding.ASCII.GetBytes(fu);
                // BitConverter gives "AB-CD-…", so dropping dashes and lowercasing yields the
                // 32-character lowercase hex digest.
                string MD5Token = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(data)).Replace("-", "").ToLower();
                return Convert.ToBase64String(Encoding.ASCII.GetBytes(CurrentTidal.token + ":" + MD5Token));
            }
        }

        static string secret = "YOUR_AIRABLE_SECRET";
        static string name = "audiocast";
        static string version = "1.0";
        static string locale = "en-US";

        /// <summary>
        /// The signature is the MD5 hex of device, locale, salt and secret in that order; device is
        /// the current tick count, so each attempt differs. The JSON reply replaces CurrentTidal
        /// wholesale and is saved. Any network or parse error returns false and leaves CurrentTidal
        /// as it was.
        /// </summary>
        static bool initTokenTime()
        {
            try
            {
                string salt = "345548ab";
                string device = DateTime.Now.Ticks.ToString();
                string fu = $"{device}{locale}{salt}{secret}";
                byte[] data = Encoding.ASCII.GetBytes(fu);
                string MD5Token = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(data)).Replace("-", "").ToLower();
                string url = $"{Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")}/authentication?device={device}&name={name}&version={version}&locale={locale}&salt={salt}&signature={MD5Token}";
                DateTime date1 = DateTime.Now;
                // When called from InitTokenTime, CurrentTidal is null here, so GetResult sends
                // the header as just "Basic ".
                CurrentTidal = JsonConvert.DeserializeObject<Tidal>(GetResult(url));
                Utlis.WriteLine("获取Token时间时长：" + (DateTime.Now-date1).TotalMilliseconds);
                Tidal.CurrentTidal.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions from DownloadString, such as HTTP errors, are not caught and reach the
        /// caller.
        /// </summary>
        public static string GetResult(string url)
        {
            DateTime date1 = DateTime.Now;
            MyWebClient myWebClient = new MyWebClient() { Proxy = null };

            myWebClient.Headers.Add("Authorization", "Basic " + Authorization);
            var musicDataString = myWebClient.DownloadString(url);
            int queryStart = url.IndexOf('?');
            // Only the part before '?' is logged, so login names, passwords and signatures in the
            // query do not appear in the log.
            string logUrl = queryStart >= 0 ? url.Substring(0, queryStart) : url;
            Utlis.WriteLine(logUrl + "获取数据时长:" + (DateTime.Now - date1).TotalMilliseconds);
            return musicDataString;
        }

        /// <summary>
        /// Clears the saved and in-memory session first so a failed refresh leaves no old token
        /// behind; makes at most two attempts and stops at the first success.
        /// </summary>
        public static void InitTokenTime()
        {
            FileUtils.DeleteFile(fileName);
            CurrentTidal = null;
            int times = 2;
            while (0 < times)
            {
                times--;
                if (initTokenTime())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Only URLs under the configured service base are resolved; the reply's url replaces
        /// musicInfo.URL, and on any failure the URL is left unchanged.
        /// </summary>
        public static void ReadRealUrl(MusicInfo musicInfo)
        {
            try
            {
                if (musicInfo.URL.StartsWith(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")))
                {
                    string StringData = GetResult(musicInfo.URL);
                    if (!string.IsNullOrEmpty(StringData))
                    {
                        Airable airable = JsonConvert.DeserializeObject<Airable>(StringData);
                        if (airable != null)
                        {
                            if (airable.url != null)
                            {
                                musicInfo.URL = airable.url;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always fetches a new token first, so each login starts a new session. A missing config
        /// file or any request error ends in the catch and returns false.
        /// </summary>
        public static bool Login()
        {
            InitTokenTime();
            try
            {
                if(CurrentTidal==null)
                {
                    return false;
                }
                TidalConfig tidalConfig = JsonConvert.DeserializeObject<TidalConfig>(Encoding.UTF8.GetString(FileUtils.ReadFile(TidalConfig.FileName)));
                if (tidalConfig != null)
                {

                    string userName = Uri.EscapeDataString(tidalConfig.UserName ?? string.Empty);
                    string password = Uri.EscapeDataString(tidalConfig.Passwrod ?? string.Empty);
                    Airable airable = JsonConvert.DeserializeObject<Airable>(GetResult($"{Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io")}/tidal/login?username={userName}&password={password}"));
                    // The login counts as successful only when the reply's title is exactly
                    // "TIDAL"; only then are IsLogin set and the session saved.
                    if (airable.title != "TIDAL")
                    {
                        return false;
                    }
                    CurrentTidal.IsLogin = true;
                    CurrentTidal.Save();
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Shows the loading indicator on the calling thread, then does all work on a thread-pool
        /// task, so both callbacks run off the main thread.
        /// </summary>
        public static void ReadPlayList(string path, Action gotoLoginActon, Action<string> gotoPageAction)
        {
            MainPage.Loading.Start(Language.StringByID(Shared.SimpleControl.R.MyInternationalizationString.load));
            Task.Run(() =>
            {
                try
                {
                    // If any entry is already tagged with this path, nothing is fetched, but the
                    // finally block still calls gotoPageAction.
                    if (TempMusicInfoList.FindAll((obj) => { return obj.Tag.ToString() == path; }).Count != 0)
                    {
                        return;
                    }
                    string StringData = GetResult(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/" + path);
                    if (StringData == null)
                    {
                        StringData = GetResult(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/" + path);
                        if (StringData == null)
                        {
                            return;
                        }
                    }
                    Airable airable = JsonConvert.DeserializeObject<Airable>(StringData);
                    // An id whose third element is "authorization" means the path needs a login;
                    // after a successful Login the path is fetched once more.
                    if (airable.id != null && airable.id[2].ToString() == "authorization")
                    {
                        if(!Login())
                        {
                            // Clearing the callback stops the finally block from also opening the
                            // page, so only the login action runs.
                            gotoPageAction = null;
                            Application.RunOnMainThread(() => MainPage.Loading.Hide());
                            gotoLoginActon();
                            return;
                        }
                        airable = JsonConvert.DeserializeObject<Airable>(GetResult(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/" + path));
                    }

                    if (airable.content.entries != null)
                    {
                        for (int i = 0; i < airable.content.entries.Length; i++)
                        {
                            Airable entrie = airable.content.entries[i];

                            MusicInfo songInfo = new MusicInfo();
                            songInfo.Tag = path;
                            if (entrie.title != null)
                            {
                                songInfo.Title = entrie.title.Replace("&", "");
                            }
                            if (entrie.url != null)
                            {
                                // Keeps the URL relative to the base, for example base + "/a/b"
                                // becomes "a/b".
                                songInfo.ID = (entrie.url).Replace(Shared.AppSettings.Get("AirableUrl", "https://meta.airable.io") + "/", "");
                            }
                            if (entrie.id != null)
                            {
                                // Anything whose second id element is not "track" is treated as a
                                // browsable folder; entries without an id keep the default.
                                songInfo.IsDirectory = entrie.id[1].ToString() != "track";
                            }

                            if (entrie.album != null)
                            {
                                songInfo.Album = entrie.album.title.Replace("&", "");
                            }
                            if (entrie.artist != null)
                            {
                                songInfo.Artist = entrie.artist.title.Replace("&", "");
                            }

                            if (entrie.streams != null && entrie.streams.Length > 0)
                            {
                                songInfo.URL = entrie.streams[0].url;
                            }
                            if (entrie.images != null)
                            {
                                string tempPath = "";
                                if (Application.IsPad)
                                {
                                    tempPath = "";
                                }
                                else
                                {
                                    tempPath = "Phone/MusicImage/";
                                }

                                tempPath = System.IO.Path.Combine(Shared.IO.FileUtils.RootPath, tempPath + entrie.images[0].url.Replace('/', '_').Replace('\\', '_').Replace(':', '_')
                       .Replace('*', '_').Replace('?', '_').Replace('"', '_').Replace('<', '_').Replace('>', '_')
                       .Replace('|', '_'));
                                songInfo.Image = tempPath;

                                FileUtils.DownLoadImage(songInfo.Image, entrie.images[0].url);
                            }
                            // Only folders and tracks that have a stream URL are cached; other
                            // entries are dropped.
                            if (songInfo.IsDirectory || songInfo.URL != null)
                            {
                                TempMusicInfoList.Add(songInfo);
                            }
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs after a success, a cache hit or an error, unless the login-failure
                    // branch cleared it.
                    if (gotoPageAction != null)
                    {
                        gotoPageAction(path);
                    }
                }
            });
        }
    }
}
