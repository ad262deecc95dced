/*
 * Keeps a persisted list of A31 players and sends them playback commands over HTTP. The static
 * list is loaded from a local file on first use of the class, written back by Save and replaced by
 * Refresh. Each instance holds one player's address, status and music lists. Its control methods
 * start background tasks that build either a query-string command or a UPnP SOAP request and post
 * it. Replies and caught exceptions are discarded, so callers get neither a result nor an error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.IO;
using Shared.Net;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;

namespace Shared
{
    [Serializable]
    public class A31MusicModel : MusicModel
    {
        /// <summary>
        /// Shared by all instances and replaced as a whole by Refresh, so code holding an earlier
        /// reference keeps the old list.
        /// </summary>
        public static List<A31MusicModel> A31MusicModelList = new List<A31MusicModel>();
        /// <summary>
        /// Save and Refresh both pass this name to FileUtils, so reading and writing use the same
        /// stored file.
        /// </summary>
        static readonly string a31MusiceModeListFilePath = "A31MusiceModeListFilePath";

        public bool IsEnd = false;
        public int A31DeviceType;//0：弧立    1：组主    2：组辅
        /// <summary>
        /// Static, so one current model is shared across the whole process.
        /// </summary>
        public static A31MusicModel Current;
        /// <summary>
        /// Chooses ControlVolume's route: -1 relays through ServerIP, 1 calls the player directly,
        /// and any other value, including the default 0, uses UPnP SetVolume.
        /// </summary>
        public int ServerClientType;
        /// <summary>
        /// Static field initializer, so it starts at class initialization time. Each ControlVolume
        /// call then restamps it.
        /// </summary>
        public static DateTime ProgressDateTime = DateTime.Now;
        /// <summary>
        /// Runs once, before the class is first used, so the list is loaded before any code reads
        /// it. An exception thrown here makes the type unusable for the rest of the process.
        /// </summary>
        static A31MusicModel()
        {
            Refresh();
        }
        /// <summary>
        /// Serializes the whole static list to JSON and writes it as UTF-8 bytes under the shared
        /// name.
        /// </summary>
        public static void Save()
        {
            string s = Newtonsoft.Json.JsonConvert.SerializeObject(A31MusicModelList);

            FileUtils.WriteFileByBytes(a31MusiceModeListFilePath, System.Text.Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Reads and parses the file, then drops null entries. If the parse gives null, for
        /// instance for the JSON text null, the list becomes empty and is saved, so the file then
        /// holds "[]".
        /// </summary>
        public static void Refresh()
        {
            List<A31MusicModel> local = Newtonsoft.Json.JsonConvert.DeserializeObject<List<A31MusicModel>>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(a31MusiceModeListFilePath)));
            if (local == null)
            {
                A31MusicModelList = new List<A31MusicModel>();
                Save();
            }
            else
            {
                // Reads and parses the file again. This second result replaces the static list.
                A31MusicModelList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<A31MusicModel>>(System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(a31MusiceModeListFilePath)));
            }
            // Covers a null result from the second parse, so the list is not null when Refresh
            // returns normally.
            if (A31MusicModelList == null)
            {
                A31MusicModelList = new List<A31MusicModel>();
            }
            // Removes null elements, so an array like [null, {…}] leaves one model.
            A31MusicModelList.RemoveAll(new Predicate<A31MusicModel>((obj) => {
                return obj == null;
            }));
        }

        /// <summary>
        /// Hides MusicModel.IPAddress: code holding a MusicModel reference reads the base field,
        /// not this one. The setting is read for every new instance, including during
        /// deserialization before stored values are applied.
        /// </summary>
        public string IPAddress = Shared.AppSettings.Get("MusicPlayerAddress", "192.168.1.100");
        /// <summary>
        /// int.Parse throws if the setting is not an integer, which makes construction fail. This
        /// field hides MusicModel's internal Port, and the SOAP URLs below use this one.
        /// </summary>
        public int Port = int.Parse(Shared.AppSettings.Get("MusicPlayerPort", "49153"));

        public string UniqueDeviceName = string.Empty;

        public A31PlayStatus A31PlayStatus = new A31PlayStatus();

        public MusicInfo CurrentMusic = new MusicInfo();

        public List<MusicInfo> CurrentPlayMusicInfoList = new List<MusicInfo>();

        public bool IsCanShow = true;

        public bool IsOnLine = true;
        public List<MusicInfo> LoveMusicInfoList = new List<MusicInfo>();

        public List<MusicInfo> dlnaMusicInfoLists = new List<MusicInfo>();

        public List<MusicInfo> CnRadioInfoList = new List<MusicInfo>();

        public List<MusicInfo> vTunerList = new List<MusicInfo>();

        public List<MusicInfo> CnLoveRadioInfoList = new List<MusicInfo>();

        public List<MusicInfo> PanRadioInfoList = new List<MusicInfo>();
        
        public List<MusicInfo> TidalLikelist = new List<MusicInfo>();

        public List<ListInfo> ListInfos = new List<ListInfo>();
        /// <summary>
        /// ControlVolume sends its command to this host when ServerClientType is -1.
        /// </summary>
        public string ServerIP = string.Empty;
        public Slaves Slave = new Slaves();
        /// <summary>
        /// Sets only Type. DeviceTextID keeps the value MusicModel's constructor gave it, because
        /// base() runs first.
        /// </summary>
        public A31MusicModel() : base()
        {
            Type = DeviceType.A31MusicModel;
        }
        /// <summary>
        /// Returns at once. The request runs on a thread-pool task and its outcome is never
        /// reported.
        /// </summary>
        public void ControlVolume(int volume)
        {
            Task.Run(new Action(() =>
            {
                // Stamped before the request, so it records the attempt even when the request then
                // fails.
                ProgressDateTime = DateTime.Now;
                try
                {
                    if (ServerClientType == -1)
                    {
                        MyWebClient webClient = new MyWebClient();
                        // Relay form: volume 30 sends the command multiroom:SlaveVolume:<this
                        // player's address>:30 to ServerIP on the default HTTP port.
                        byte[] pageContent = webClient.DownloadData(new Uri("http://" + ServerIP + "/httpapi.asp?command=multiroom:SlaveVolume:" + IPAddress + ":" + volume.ToString()));
                    }
                    else if (ServerClientType == 1)
                    {
                        MyWebClient webClient = new MyWebClient();
                        // Direct form: volume 30 sends setPlayerCmd:slave_vol:30 to this player's
                        // own address on the default HTTP port.
                        byte[] pageContent = webClient.DownloadData(new Uri("http://" + IPAddress + "/httpapi.asp?command=setPlayerCmd:slave_vol:" + volume.ToString()));
                    }
                    else
                    {
                        StringBuilder strBuilder = new StringBuilder();
                        strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                        strBuilder.AppendLine("<s:Body>");
                        strBuilder.AppendLine("<u:SetVolume xmlns:u=\"urn:schemas-upnp-org:service:RenderingControl:1\">");
                        strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                        strBuilder.AppendLine("<Channel>Master</Channel>");
                        // The volume is inserted as given; no range check is done here.
                        strBuilder.AppendLine("<DesiredVolume>" + volume.ToString() + "</DesiredVolume>");
                        strBuilder.AppendLine("</u:SetVolume>");
                        strBuilder.AppendLine("</s:Body>");
                        strBuilder.AppendLine("</s:Envelope>");

                        MyWebClient webClient = new MyWebClient(5000);
                        webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:RenderingControl:1#SetVolume\"");
                        webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                        // The UPnP branch posts to Port on the player, unlike the query-string
                        // branches, which use the default HTTP port.
                        byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendercontrol1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                    }
                }
                catch
                {

                }
            }));

        }

        /// <summary>
        /// Posts a UPnP AVTransport Play at normal speed (Speed 1) to the player's transport
        /// control URL on a background task. Failures of the post are ignored.
        /// </summary>
        public void Play()
        {
            Task.Run(new Action(() =>
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                strBuilder.AppendLine("<s:Body>");
                strBuilder.AppendLine("<u:Play xmlns:u=\"urn:schemas-upnp-org:service:AVTransport:1\">");
                strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                strBuilder.AppendLine("<Speed>1</Speed>");
                strBuilder.AppendLine("</u:Play>");
                strBuilder.AppendLine("</s:Body>");
                strBuilder.AppendLine("</s:Envelope>");
                MyWebClient webClient = new MyWebClient(3000);
                webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:AVTransport:1#Play\"");
                webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                try
                {
                    byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendertransport1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                }
                catch
                {

                }
            }));
        }

        /// <summary>
        /// True only when the text parses as a JSON object. Arrays, bare values, null input and
        /// malformed text all make JObject.Parse throw, so they return false.
        /// </summary>
        public static bool IsJson(string json)
        {
            try
            {
                JObject jobj = JObject.Parse(json);
                if (jobj == null)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same request pattern as Play, using the Pause action and no Speed argument.
        /// </summary>
        public void Pause()
        {
            Task.Run(new Action(() =>
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                strBuilder.AppendLine("<s:Body>");
                strBuilder.AppendLine("<u:Pause xmlns:u=\"urn:schemas-upnp-org:service:AVTransport:1\">");
                strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                strBuilder.AppendLine("</u:Pause>");
                strBuilder.AppendLine("</s:Body>");
                strBuilder.AppendLine("</s:Envelope>");
                MyWebClient webClient = new MyWebClient(3000);
                webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:AVTransport:1#Pause\"");
                webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                try
                {
                    byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendertransport1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                }
                catch
                {

                }
            }));
        }

        /// <summary>
        /// Sends the AVTransport Next action the same way as Pause.
        /// </summary>
        public void Next()
        {
            Task.Run(new Action(() =>
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                strBuilder.AppendLine("<s:Body>");
                strBuilder.AppendLine("<u:Next xmlns:u=\"urn:schemas-upnp-org:service:AVTransport:1\">");
                strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                strBuilder.AppendLine("</u:Next>");
                strBuilder.AppendLine("</s:Body>");
                strBuilder.AppendLine("</s:Envelope>");
                MyWebClient webClient = new MyWebClient(5000);
                webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:AVTransport:1#Next\"");
                webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                try
                {
                    byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendertransport1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                }
                catch
                {

                }
            }));
        }
        /// <summary>
        /// Sends the AVTransport Previous action the same way as Next.
        /// </summary>
        public void Previous()//上一曲
        {
            Task.Run(new Action(() =>
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                strBuilder.AppendLine("<s:Body>");
                strBuilder.AppendLine(" <u:Previous xmlns:u=\"urn:schemas-upnp-org:service:AVTransport:1\">");
                strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                strBuilder.AppendLine("</u:Previous>");
                strBuilder.AppendLine("</s:Body>");
                strBuilder.AppendLine("</s:Envelope>");
                MyWebClient webClient = new MyWebClient(5000);
                webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:AVTransport:1#Previous\"");
                webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                try
                {
                    byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendertransport1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                }
                catch
                {

                }
            }));
        }

        /// <summary>
        /// Seeks by relative time (Unit REL_TIME). The argument goes into Target as given, so it
        /// must be a time string the player accepts, such as 00:01:30 for ninety seconds, and must
        /// hold no XML markup characters.
        /// </summary>
        public void Seek(string seekvolume)
        {
            Task.Run(new Action(() =>
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.AppendLine("<s:Envelope s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                strBuilder.AppendLine("<s:Body>");
                strBuilder.AppendLine(" <u:Seek xmlns:u=\"urn:schemas-upnp-org:service:AVTransport:1\">");
                strBuilder.AppendLine("<InstanceID>0</InstanceID>");
                strBuilder.AppendLine("<Unit>REL_TIME</Unit>");
                strBuilder.AppendLine("<Target>" + seekvolume + "</Target>");
                strBuilder.AppendLine("</u:Seek>");
                strBuilder.AppendLine("</s:Body>");
                strBuilder.AppendLine("</s:Envelope>");
                MyWebClient webClient = new MyWebClient(5000);
                webClient.Headers.Add("SOAPACTION", "\"urn:schemas-upnp-org:service:AVTransport:1#Seek\"");
                webClient.Headers.Add("CONTENT-TYPE", "text/xml; charset=\"utf-8\"");
                try
                {
                    byte[] pageContent = webClient.UploadData(new Uri("http://" + IPAddress + ":" + Port.ToString() + "/upnp/control/rendertransport1"), "POST", Encoding.UTF8.GetBytes(strBuilder.ToString()));
                }
                catch
                {

                }
            }));
        }

    }

    /// <summary>
    /// Separate music device type that only sets its type and label. It has none of A31MusicModel's
    /// fields or commands.
    /// </summary>
    [Serializable]
    public class MusicA31 : MusicModel
    {
        public MusicA31()
        {
            Type = DeviceType.MusicA31;
            DeviceTextID = SimpleControl.R.MyInternationalizationString.Music;
        }
    }
}
