/*
 * Represents a Sonos player and turns UI requests into JSON commands. eventsend picks a sid from
 * the given player's sidlist by bits 16–23 of its hex value, builds {sid, event{type:"music", cmd,
 * cmdData}} from a numeric command code and sends the UTF-8 bytes as a SonosControl command to
 * SuperGateWay.ScenePage's address. SonosMusicImage downloads a cover image into the app root and
 * refuses any file path that IsInsideFolder finds outside it. The classes after SonosMusic are
 * plain holders for JSON replies, playlists, local items and play status.
 */
using System;
using Shared;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Net;
using System.IO;

namespace Shared
{
    public class SonosMusic
    {
        /// <summary>
        /// Computed from sid and kept out of JSON; it needs sid to have at least eight characters,
        /// because Substring throws otherwise, and that includes the default empty sid.
        /// </summary>
        [JsonIgnore]
        public string uid { get { return sid.Substring(0, 8); } }
        public DeviceType Type = DeviceType.UnKown;
        public string sid = "";
        public string name = "";
        /// <summary>
        /// The sids that eventsend scans; each must parse as hex for Convert.ToUInt64.
        /// </summary>
        public List<string> sidlist = new List<string>();
        public SonosPlayStatus sonosPlayStatus = new SonosPlayStatus();
        public List<songifon> SonosLovePlayList = new List<songifon>();
        public List<listifon> SonosMyList = new List<listifon>();
        public List<local> SonosLocalList = new List<local>();
        public byte SubnetID;
        public byte DeviceID;
        public byte LoopID;
        public bool IsCanShow;
        public int ServerClientType;//服务端1 客户端2
        public SonosSlaves slaves = new SonosSlaves();

        [Serializable]
        public class SonosSlaves
        {
            public string coordinatorId;
            public string name;
            public List<string> playerIds = new List<string>();
            public int playbackState;
        }

        /// <summary>
        /// Joins the three IDs with underscores: subnet 1, device 2 and loop 3 give "1_2_3".
        /// </summary>
        public string CommonLoopID { get { return SubnetID + "_" + DeviceID + "_" + LoopID; } }
        /// <summary>
        /// Static, so a single list is shared by all instances.
        /// </summary>
        public static List<SonosMusic> SonosMusicList = new List<SonosMusic>();//Sonos列表
        /// <summary>
        /// Builds and sends one command, reading sidlist from currentSonosMusic rather than from
        /// this instance. Isvalue selects the command, and value fills its cmdData where the
        /// command takes one.
        /// </summary>
        public void eventsend(SonosMusic currentSonosMusic, int Isvalue, int value)
        {
            string uidstr = "";
            foreach (var item in currentSonosMusic.sidlist)
            {
                // Parses the item as hex and takes bits 16–23: "00231234" is 0x231234, shifting
                // right by 16 gives 0x23, which is 35 and matches the song-info code. The first
                // match wins; with no match, or an Isvalue above 255, uidstr stays empty. A
                // non-hex item throws FormatException.
                if ((byte)(Convert.ToUInt64(item, 16) >> 16 & 255) == Isvalue)
                {
                    uidstr = item;
                    break;
                }
            }

            // eventObj and cmdData are attached to their parents before they are filled, and
            // cmdData is added only for codes that carry data.
            JObject jsonObj = new JObject();
            JObject eventObj = new JObject();
            JObject cmdData = new JObject();
            jsonObj.Add("sid", uidstr);
            jsonObj.Add("event", eventObj);
            eventObj.Add("type", "music");
            // A code not handled below leaves event with only its type and no cmd.
            if (Isvalue == 35)//Sonos获取当前歌曲信息
            {
                eventObj.Add("cmd", "getAllCurrentSongInfo");
            }
            else if (Isvalue == 34)
            {
                eventObj.Add("cmd", "loadPlayList");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("listId", value);
            }
            else if (Isvalue == 30)
            {
                eventObj.Add("cmd", "setPlayerRelativeVolume");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("volumeDelta", value);
            }
            else if (Isvalue == 29)
            {
                eventObj.Add("cmd", "setPlayerMute");
                eventObj.Add("cmdData", cmdData);
                // Only exactly 100 mutes; every other value, including 0, unmutes.
                if (value == 100) cmdData.Add("muted", true);
                else cmdData.Add("muted", false);
            }
            else if (Isvalue == 28)
            {
                eventObj.Add("cmd", "setPlayerVolume");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("volume", value);
            }
            else if (Isvalue == 27)
            {
                eventObj.Add("cmd", "getPlayerVolume");
            }
            else if (Isvalue == 25)
            {
                // Pads the id to three digits: 7 becomes "007", 42 becomes "042", and ids of three
                // or more characters are sent unchanged.
                string listIdend = value.ToString();
                eventObj.Add("cmd", "loadCloudMusic");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("language", "chinese");
                if (listIdend.Length == 1)
                {
                    listIdend = "00" + listIdend;
                }
                else if (listIdend.Length == 2)
                {
                    listIdend = "0" + listIdend;
                }
                cmdData.Add("id", listIdend);
            }
            else if (Isvalue == 15)
            {
                eventObj.Add("cmd", "getGroupInfo");
            }
            else if (Isvalue == 13)
            {
                eventObj.Add("cmd", "getFavorite");
            }
            else if (Isvalue == 10)
            {
                eventObj.Add("cmd", "seek");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("positionMillis", value);
            }
            else if (Isvalue == 6)
            {
                eventObj.Add("cmd", "songSelected");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("value", value);
            }
            else if (Isvalue == 5)
            {
                eventObj.Add("cmd", "mode");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("value", value);
            }
            else if (Isvalue == 2)
            {
                eventObj.Add("cmd", "songStep");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("value", value);
            }
            else if (Isvalue == 0)
            {
                eventObj.Add("cmd", "playback");
                eventObj.Add("cmdData", cmdData);
                cmdData.Add("value", value);
            }
            var jsonObjBytes = System.Text.Encoding.UTF8.GetBytes(jsonObj.ToString());
            // The target is the ScenePage gateway's subnet and device, not this player's SubnetID
            // and DeviceID.
            Control.ControlBytesSend(Command.SonosControl, SuperGateWay.ScenePage.SubnetID, SuperGateWay.ScenePage.DeviceID, jsonObjBytes);
        }

        /// <summary>
        /// Returns the saved file's path, or null if the path falls outside the root folder or any
        /// step throws.
        /// </summary>
        public static string SonosMusicImage(string imageUrl, string songname)
        {
            string name = "SonosMusicImage_";
            try
            {
                // Appends a fixed suffix to the URL before downloading, and the download completes
                // before the path check runs.
                byte[] picbytes = new MyWebClient().DownloadData(new Uri(imageUrl + "@s_1,w_160,h_160"));
                // songname goes straight into the file name, so a name with ".." or separators
                // could point outside RootPath; the next check returns null in that case.
                string filePath = Path.Combine(Application.RootPath, name + songname);
                if (!IsInsideFolder(Application.RootPath, filePath))
                {
                    return null;
                }
                // FileMode.Create overwrites any earlier image saved under the same song name.
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Write(picbytes, 0, picbytes.Length);
                fs.Flush();
                fs.Close();
                return filePath;
            }
            catch (Exception)
            {
                // Every failure, whether network, URI format or file access, is reported only as
                // null.
                return null;
            }
        }

        /// <summary>
        /// Compares full paths, so relative segments such as ".." are resolved before the prefix
        /// test.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            // Ends the base with exactly one separator, so a base of /app matches /app/x but not
            // /appx/y; an empty or null base means the current directory.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fileFull = Path.GetFullPath(filePath);
            // The ordinal comparison is case-sensitive, so a path that differs from the base only
            // in letter case counts as outside.
            return fileFull.StartsWith(baseFull, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Top-level shape of a JSON reply: the sid and its event.
    /// </summary>
    [Serializable]
    public class SonosMusicJosn
    {
        public string sid;
        /// <summary>
        /// The @ prefix lets the keyword event serve as the field name, which matches the "event"
        /// key.
        /// </summary>
        public Event @event;
    }
    [Serializable]
    public class Event
    {
        public string type;
        public string cmd;
        public bool success;
        public Data data;
    }
    [Serializable]
    public class Data
    {
        public int playbackState;
        public int positionMillis;
        public int playModes;
        public AvailablePlaybackActions availablePlaybackActions;
        public string songName;
        public string artist;
        public string album;
        public string imageUrl;
        /// <summary>
        /// Group volume arrives as a string, not a number.
        /// </summary>
        public string groupVolume;
        public bool muted;
    }
    [Serializable]
    public class AvailablePlaybackActions
    {
        public bool canSkip;
        public bool canSkipBack;
        public bool canSeek;
        public bool canRepeat;
        public bool canRepeatOne;
        public bool canCrossfade;
        public bool canShuffle;
    }

    [Serializable]
    public class songifon
    {
        public int id;
        public string imageUrl;
        public string songname;
    }

    [Serializable]
    public class listifon
    {
        public int id;
        public string listname;
        public List<song> songitems;
        public string type;
    }

    [Serializable]
    public class song
    {
        public string album = "";
        public string artist = "";
        public string name = "";
    }

    [Serializable]
    public class local
    {
        public string id = "";
        public string name = "";
    }

    [Serializable]
    public class SonosPlayStatus
    {
        public int playbackState = 4;//MQTT中返回的播放状态
        /// <summary>
        /// Play modes start at 3 until a status reply sets them.
        /// </summary>
        public int playModes = 3;
        public int positionMillis;
        public int durationMillis;
        public string songName = "";
        public string artist = "";
        public string album = "";
        public string imageUrl = "";
        /// <summary>
        /// Volume is kept as text and starts as "0".
        /// </summary>
        public string vol = "0";
        /// <summary>
        /// Set when the object is created, not when a status reply arrives.
        /// </summary>
        public System.DateTime DateTime = DateTime.Now;
        public bool mute = false;
    }
}
