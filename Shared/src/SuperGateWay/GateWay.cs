/*
 * Holds the gateway's scenes, device list and logic list, writes each list to its own JSON file,
 * and rebuilds gateway records from saved equipment files. A static constructor sets Instance to a
 * default gateway before first use. gateWay() reloads GateWays from storage and returns one of
 * them without touching Instance.
 */
using System;
using System.Collections.Generic;
using Shared;
using Shared.IO;


namespace SuperGateWay
{
    [Serializable]
    public class GateWay : SuperCommon
    {

        public string Name = "";
        public List<Scene> Scenes = new List<Scene>();
        public List<SuperGateWayCommon> Commons = new List<SuperGateWayCommon>();
        public List<Logic> Logics = new List<Logic>();
        public byte SubnetID;
        public byte DeviceID;
        public static List<GateWay> GateWays;
        /// <summary>
        /// GateWays is empty right after it is created, so the count check always passes and
        /// Instance is a new gateway with subnet and device 0.
        /// </summary>
        static GateWay()
        {

            GateWays = new List<GateWay>();//网关列表集合
            if (GateWays.Count == 0)
            {
                Instance = new GateWay();
                Instance.SubnetID = 0;
                Instance.DeviceID = 0;
            }
        }
        public static GateWay Instance { get; set; }
        /// <summary>
        /// The argument picks which list is serialized and is also used as the file name; any other
        /// string writes nothing.
        /// </summary>
        public void save(string str)
        {
            if ("SceneListFilePath" == str)
            {
                var filename = "SceneListFilePath";
                FileUtils.WriteFileByBytes(filename, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Scenes)));
            }
            else if ("LogicListFilePath" == str)
            {
                var filename = "LogicListFilePath";
                FileUtils.WriteFileByBytes(filename, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Logics)));
            }
            else if ("DeviceListFilePath" == str)
            {
                var filename = "DeviceListFilePath";
                FileUtils.WriteFileByBytes(filename, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Commons)));
            }

        }
        /// <summary>
        /// Reads only files named Equipment_&lt;type&gt;_&lt;x&gt;_&lt;y&gt;, split into exactly
        /// four parts on underscores, whose type equals SuperWireless. Each is parsed as JSON for
        /// Name, SubnetID and DeviceID, and invalid JSON throws out of this method.
        /// </summary>
        public static GateWay gateWay()
        {
            GateWay gateWay = null;
            GateWays.Clear();
            var filelist = FileUtils.ReadFiles(true);
            var resultlist = filelist.FindAll((obj) =>
            {
                var arraynames = obj.Split('_');
                return (obj.StartsWith(@"Equipment_") && arraynames.Length == 4);
            });//Equipment_SuperWireless_GateWay_01F0CBD0
            foreach (var file in resultlist)
            {
                var arraynames = file.Split('_');
                if (arraynames[1] == DeviceType.SuperWireless.ToString())
                {
                    var filestr = System.Text.Encoding.UTF8.GetString(FileUtils.ReadFile(file));
                    if (filestr != null)
                    {
                        var j = Newtonsoft.Json.Linq.JObject.Parse(filestr);
                        if (j != null)
                        {
                            var v = new GateWay();
                            v.Name = j["Name"]?.ToString();
                            v.SubnetID = j.Value<byte>("SubnetID");
                            v.DeviceID = j.Value<byte>("DeviceID");
                            GateWays.Add(v);
                        }
                    }
                }
            }
            // With no saved gateway, a new default gateway is returned but is not added to
            // GateWays. With several, the last one in file-list order is returned.
            if (GateWays.Count == 0)
            {
                gateWay = new GateWay();
                gateWay.SubnetID = 0;
                gateWay.DeviceID = 0;
                return gateWay;
            }
            else
            {
                foreach (var item in GateWays)
                {
                    gateWay = item;
                }
                return gateWay;
            }
        }
    }
}
