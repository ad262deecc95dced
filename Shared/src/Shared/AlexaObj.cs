/*
 * Plain data types that are serialized with Newtonsoft.Json to carry device and scene requests and
 * results. They cover listing, adding, updating and deleting devices; listing, adding, editing,
 * deleting and unbinding scenes; and looking up scenes by region. Types that extend BaseNoTokenObj
 * inherit its members, and AlexaBaseObj adds UserID and MAC for the list and add-scene requests.
 * UpdateDeviceObj, AlexaAddDeviceObj, SceneListRes, DeviceSceneObj and SceneByRegion stand alone.
 * None of the types holds logic, and the collection fields start as empty lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

namespace Shared
{

    [Serializable]
    public class AlexaBaseObj : BaseNoTokenObj
    {
        public string UserID;
        public string MAC;
    }

    [Serializable]
    public class GetDeviceListObj : AlexaBaseObj
    {

    }

    [Serializable]
    public class UpdateDeviceObj
    {
        public string MAC;
        public string Remark;
        public string DeviceType;
        public string UserID;
        public int SubnetID;
        public int DeviceID;
        public int LoopID;
        public string RoomName;
        [JsonProperty(PropertyName = "Id")]
        public string Id;
        public string CreatedOnUtc;
    }

    public class AlexaAddDeviceObj
    {
        public string Remark;
        public string DeviceType;
        public int SubnetID;
        public int DeviceID;
        public int LoopID;
        public string MAC;
        public string UserID;
        public string RoomName;
    }

    [Serializable]
    public class DeleteDeviceObj : BaseNoTokenObj
    {
        public string UserID;
        /// <summary>
        /// Starts empty, so an object built in code serializes Ids as an empty JSON array rather
        /// than null until ids are added.
        /// </summary>
        public List<string> Ids = new List<string>();
    }

    [Serializable]
    public class DeleteSceneObj : BaseNoTokenObj
    {
        public string UserID;
        [JsonProperty(PropertyName = "Id")]
        public string Id;
    }

    [Serializable]
    public class GetSceneListObj : AlexaBaseObj
    {

    }

    public class SceneListRes
    {

        public string SceneMark;
        public string Id;
        public string UserID;
        public string CreatedOnUtc;
    }

    [Serializable]
    public class AddSceneObj : AlexaBaseObj
    {
        public string SceneMark;
        [JsonProperty(PropertyName = "Id")]
        public string Id;
        public List<DeviceSceneObj> DeviceObjList = new List<DeviceSceneObj>();
    }

    public class DeviceSceneObj
    {
        public int SubnetID;
        public int DeviceID;
        public int Command;
        /// <summary>
        /// Newtonsoft.Json writes a byte array as a Base64 string, so this field appears as text in
        /// the JSON.
        /// </summary>
        public byte[] DetailBytes;
    }

    [Serializable]
    public class EditSceneObj : AddSceneObj
    {

    }

  

    public class SceneByRegion
    {
        public string SceneId;
        public string SceneMark;
    }

    [Serializable]
    public class SceneByRegionListObj : BaseNoTokenObj
    {
        public string RegionID;
    }

    [Serializable]
    public class UnBindSceneObj : BaseNoTokenObj
    {
        [JsonProperty(PropertyName = "Id")]
        public string Id;
    }
}
