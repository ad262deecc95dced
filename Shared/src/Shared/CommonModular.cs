/*
 * Declares CommonModular, a serializable record of one module's address, type, network identifiers
 * and raw function data, with an ID string derived from the address.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shared
{
    [Serializable]
    public class CommonModular
    {
        /// <summary>
        /// Rebuilt on every read, e.g. SubnetID 1 and DeviceID 12 give "1_12". JsonIgnore keeps it
        /// out of Json.NET output, and being virtual it can be overridden.
        /// </summary>
        [JsonIgnore]
        public virtual string CommonModularID
        {
            get
            {
                return SubnetID.ToString() + "_" + DeviceID.ToString();
            }
        }

        public string ModularName;

        public byte SubnetID;

        public byte DeviceID;
        
        public ModuleType Type = ModuleType.UnKown;

        public string GatewayMAC = "";

        /// <summary>
        /// 保存路径（保存下载的升级文件到路径下）
        /// </summary>
        public string SavePath = "";

        public string MAC = String.Empty;

        public List<byte[]> FunctionList = new List<byte[]>();

    }
}
