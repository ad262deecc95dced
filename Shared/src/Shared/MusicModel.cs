/*
 * Base state for a music player device: network settings, source, volume, play status, and
 * key/value lists for SD card and NAS browsing. It also has a helper that frames a text command as
 * bytes. Subclass constructors run after this one, so they can overwrite the type and label it
 * sets.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
    [Serializable]
    public class MusicModel : Common
    {
        public MusicModel() : base()
        {
            Type = DeviceType.MusicModel;
            DeviceTextID = SimpleControl.R.MyInternationalizationString.Music;
        }

        public enum Status
        {
            Play = 0,
            Stop = 1,
            Pause = 2
        }

        public byte MusicType = 1;//配置的设备类型：1：A31    2：电音通    新增设备需要在这里增加配置
        public string IPAddress = string.Empty;//IP地址
        public string RouteIPAddress = string.Empty;//路由器地址
        public string IPMAC = string.Empty;//ETH前6个字节:C8.A0.36.00.00.00
        public string SubnetMask = string.Empty;//子网掩码
        public string curPlayMusicName = string.Empty;//正在播放的音乐
        public string SourceID = "1";//源头ID 比如网络源头 sd卡
        public string ZoneID = string.Empty;//1:没有使用DMS服务模块，2:使用DMS服务模块
        //1-8表示 1区--8区
        public int CurrentSource = 0;//表示当前播放器播放的源地址  0:网络 1:sd卡 2:NAS

        public string CurVol = "0";//当前音量设置 0-70
        public string SoundGenerator = string.Empty;//声源
        public string curMusicListName = string.Empty;//歌曲名称
        public byte ChNumber;//传过来的物理回路
        public byte ChNumberCount;//1/2  0:一路信号 1:二路信号 2二路信号
        public string musicTime = string.Empty;//整首音乐时间
        public string musicPalyTime = string.Empty;//歌曲播放时间
        /// <summary>
        /// The enum codes are 0 play, 1 stop and 2 pause. musicCurPalyStatus uses the text codes 1
        /// stop, 2 play and 3 pause, so convert between the two explicitly.
        /// </summary>
        public Status PlayStatus = Status.Stop;
        public string musicCurPalyStatus = "1";//1:stop 2:play 3:pause
        public string curTypeNumber = "001";
        public List<KeyAndValue> SDCardTypeList = new List<KeyAndValue>();
        public string curListNumber = string.Empty;
        public List<KeyAndValue> SDCardListList = new List<KeyAndValue>();
        public string curSongNumber = string.Empty;
        public List<KeyAndValue> SDCardSongList = new List<KeyAndValue>();
        public List<KeyAndValue> NASTypeList = new List<KeyAndValue>();
        public List<KeyAndValue> NASListList = new List<KeyAndValue>();
        public List<KeyAndValue> NasSongList = new List<KeyAndValue>();
        public List<KeyAndValue> LovePlayList = new List<KeyAndValue>();
        public List<Music> SongList = new List<Music>();
        public byte DHCP;
        public DateTime LastDateTime;
        /// <summary>
        /// Internal, so other assemblies can't reach it. A31MusicModel declares its own public
        /// Port, which hides this field.
        /// </summary>
        internal int Port;
        public int playMode ;
        /// <summary>
        /// Encodes the command as ASCII and appends a carriage return (0x0d) as the last byte, so
        /// "PLAY" becomes five bytes. Non-ASCII characters become '?', and a null command throws
        /// from GetBytes.
        /// </summary>
        public static byte[] MusiceBytes(string commandString)
        {
            byte[] cmdData = Encoding.ASCII.GetBytes(commandString);
            byte[] alldata = new byte[cmdData.Length + 1];
            alldata[cmdData.Length] = 0x0d;
            Array.Copy(cmdData, 0, alldata, 0, cmdData.Length);
            return alldata;
        }
    }
}
