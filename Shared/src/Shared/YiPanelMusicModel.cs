using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
    /// <summary>
    /// Music panel model, marked Serializable so it can be stored with the other panel devices. Its
    /// constructor fixes the device type and the text ID used for its label.
    /// </summary>
    [Serializable]
    public class YiPanelMusicModel : YiPanelCommon
    {
        public YiPanelMusicModel()
        {
            Type = DeviceType.MusicModel;
            DeviceTextID = Shared.SimpleControl.R.MyInternationalizationString.Music;
        }

        /// <summary>
        /// Turns a text command into the bytes sent to the music host. The ASCII encoding is
        /// followed by one carriage-return terminator. Example: "PLAY" becomes 5 bytes, and the
        /// last one is 13. Characters outside ASCII are encoded as '?'. A null commandString
        /// throws.
        /// </summary>
        public static Byte[] MusiceBytes(string commandString)
        {
            Byte[] sendData = Encoding.ASCII.GetBytes(commandString);
            Byte[] subpackage = new Byte[sendData.Length + 1];
            // The terminator sits at index sendData.Length, which Array.Copy never writes, so
            // these two steps can run in either order.
            subpackage[sendData.Length] = (byte)'\r';
            Array.Copy(sendData, 0, subpackage, 0, sendData.Length);
            return subpackage;
        }

        /// <summary>
        /// 数据源地址
        /// </summary>
        public String IPAddress = string.Empty;

        /// <summary>
        /// 音乐主机路由地址
        /// </summary> 
        public String RouteIPAddress = string.Empty;

        /// <summary>
        /// 音乐主机MAC地址
        /// </summary> 
        public string IPMAC = string.Empty;

        /// <summary>
        /// 子网掩码
        /// </summary> 
        public String SubnetMask = string.Empty;

        /// <summary>
        /// 当前歌曲名
        /// </summary>
        public String curPlayMusicName = string.Empty;

        /// <summary>
        /// 源ID
        /// </summary>
        public String SourceID = "1";

        /// <summary>
        /// 区域ID
        /// </summary>
        public String ZoneID = string.Empty;

        /// <summary>
        /// 当前音量
        /// </summary>
        public String CurVol = "0";

        /// <summary>
        /// SoundGenerator
        /// </summary>
        public String SoundGenerator = string.Empty;

        /// <summary>
        /// 当前专辑
        /// </summary>
        public String curMusicListName = string.Empty;

        /// <summary>
        /// 当前歌曲总时长
        /// </summary>
        public String musicTime = string.Empty;

        /// <summary>
        /// 当前播放时长
        /// </summary>
        public String musicPalyTime = string.Empty;

        /// <summary>
        /// 播放暂停状态
        /// </summary>
        public String musicCurPalyStatus = "1";

        /// <summary>
        /// 当前音源模式
        /// </summary>
        public int CurrentSource = 0;

        public byte ChNumber;

        public byte ChNumberCount;

        public byte DHCP;


        /// <summary>
        /// 类型遍号
        /// </summary>
        public String curTypeNumber = "001";

        /// <summary>
        /// 列表遍号
        /// </summary>
        public String curListNumber = string.Empty;

        /// <summary>
        /// 歌曲遍号
        /// </summary>
        public String curSongNumber = string.Empty;

        /// <summary>
        /// sd卡数据列表
        /// </summary>
        public List<KeyAndValue> SDCardTypeList = new List<KeyAndValue>();

        /// <summary>
        /// sd卡数据列表
        /// </summary>
        public List<KeyAndValue> SDCardListList = new List<KeyAndValue>();

        /// <summary>
        /// sd卡数据列表
        /// </summary>
        public List<KeyAndValue> SDCardSongList = new List<KeyAndValue>();

        /// <summary>
        /// 收藏列表
        /// </summary>
        public List<KeyAndValue> LovePlayList = new List<KeyAndValue>();
        
        /// <summary>
        /// NAS数据列表
        /// </summary>
        public List<KeyAndValue> NASTypeList = new List<KeyAndValue>();

        /// <summary>
        /// NAS数据列表
        /// </summary>
        public List<KeyAndValue> NASListList = new List<KeyAndValue>();

        /// <summary>
        /// NAS数据列表
        /// </summary>
        public List<KeyAndValue> NasSongList = new List<KeyAndValue>();

        /// <summary>
        /// Pairs an item number with its display name in the SD card, NAS and favourites lists.
        /// Both fields stay null until they are assigned.
        /// </summary>
        [Serializable]
        public class KeyAndValue
        {
            public string number;

            public string name;
        }

        /// <summary>
        /// 音乐类型（1=SD卡，2=NAS 3-收藏）
        /// </summary>
        public byte MusicType = 1;

        /// <summary>
        /// 音乐状态,1=停止，2=暂停，0=播放
        /// </summary>
        public Status PlayStatus = Status.Stop;

        /// <summary>
        /// 音乐状态
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// These values match the 0/1/2 codes in the PlayStatus summary. Because Play is 0, a
            /// default Status value means Play, which is why the field above starts explicitly at
            /// Stop.
            /// </summary>
            Play = 0,
            Stop = 1,
            Pause = 2,

        }

        /// <summary>
        /// 歌曲列表
        /// </summary>
        public List<Music> SongList = new List<Music>();

        /// <summary>
        /// One entry of SongList, holding the song name and the zhuanji text.
        /// </summary>
        [Serializable]
        public class Music
        {
            public string Songname;

            public string zhuanji;
        }

        /// <summary>
        /// 播放模式
        /// </summary>
        public int playMode = 0;

        public DateTime LastDateTime;

        internal int Port;
    }
}
