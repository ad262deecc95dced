/*
 * Keeps two JSON-backed settings singletons that load lazily, each stored under a fixed file name
 * through FileUtils. The first read of Instance loads and deserializes the file, falling back to a
 * new default object when nothing usable comes back; later reads return the cached object. Save
 * serializes the current object back to the same file. The Refresh methods save and then drop the
 * cache, so the next Instance read reloads from disk.
 */
using Newtonsoft.Json;
using Shared;
using Shared.IO;
using Shared.SimpleControl.R;
using Shared.SimpleControl;
using ON;
using System;
using System.Text;

namespace Shared.SimpleControl
{
    /// <summary>
    /// 简化用户配置结构.
    /// </summary>
    
    [Serializable]
    public class UploadConfig
    {        
        /// <summary>
        /// The same name is used for loading and saving, so a different name would not find
        /// settings already written.
        /// </summary>
        private static string configFile = "UploadConfig";       
        private static UploadConfig instance = null;
        /// <summary>
        /// 是否需要上传数据云数据.
        /// </summary>
        public bool IfNeedUploadDataToCloud = false;
        public bool IfNeedChangeGateway = false;
        public bool IfNeedCreateHome = false;
        public string HomeID = "";
        public string HomeMac = "";
        /// <summary>
        /// 获取实例（无用户配置数据时直接用构造函数创建）.
        /// </summary>
        public static UploadConfig Instance
        {
            
            get
            {
                
                // The file is read at most once until RefreshUserConfig clears the cached
                // instance.
                if (instance==null)
                {
                   
                    byte[] fileBytes = FileUtils.ReadFile(configFile);
                    
                    // A missing or unreadable file reads as no bytes, and text that is not valid
                    // JSON (an interrupted write) is dropped, so both fall back to defaults below.
                    String text = CommonPage.MyEncodingUTF8.GetString(fileBytes);
                    //文件不存在或者没有.

                    UploadConfig config = null;
                    if (text != null)
                    {
                        // Only deserialization errors are caught here, whereas
                        // MqttInfoConfig.Instance guards the whole load.
                        try
                        {
                            config = Newtonsoft.Json.JsonConvert.DeserializeObject<UploadConfig>(text);
                        }
                        catch
                        {
                        }
                    }
                    //没有用户配置初始化一个.

                    if (config == null )
                    {
                        instance = new UploadConfig();
                    }
                    else
                    {
                        instance = config;
                    }
                }
                return instance;
            }
        }
        private byte[] GetUserConfigBytes()
        {
            return CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(this));
        }
        public void RefreshUserConfig()
        {
            // The object is saved and then detached from the cache: the next Instance read builds
            // a new object from the file just written, so references held to this one no longer
            // see later changes.
            instance = null;
            SaveUserConfig();
        }

        /// <summary>
        /// 保存用户配置.
        /// </summary>
        public void SaveUserConfig()
        {
            FileUtils.WriteFileByBytes(configFile, GetUserConfigBytes());
        }
    }
    [Serializable]
   public class MqttInfoConfig
   {
       
       public static readonly String ConfigFile = "MqttInfoConfig";
       private static MqttInfoConfig instance = null;
       public RemoteMACInfo CurRemoteMACInfo;
       public MqttInfo mMqttInfo;
        /// <summary>
        /// 是否获取Mqtt信息成功
        /// </summary>
       public bool IfGetMqttInfoSuccess = false;
       /// <summary>
       /// 获取mqtt配置实例，读取失败时初始化一个.
       /// </summary>
       public static MqttInfoConfig Instance
       {

           get
           {

               if (instance == null)
               {
                   // Any exception while reading, decoding or deserializing falls back to an empty
                   // config instead of reaching the caller.
                   try
                   {
                       byte[] fileBytes = FileUtils.ReadFile(ConfigFile);

                       String text = CommonPage.MyEncodingUTF8.GetString(fileBytes);
                       //文件不存在或者没有.
                       MqttInfoConfig config = null;
                       if (text != null)
                       {
                           config = Newtonsoft.Json.JsonConvert.DeserializeObject<MqttInfoConfig>(text);
                       }
                       //没有用户配置初始化一个.
                       if (config == null)
                       {
                           instance = new MqttInfoConfig();
                       }
                       else
                       {
                           instance = config;
                       }
                   }
                   catch
                   {
                       instance = new MqttInfoConfig();
                   }
               }
               return instance;
           }
       }
       private byte[] GetMqttInfoConfigBytes()
       {
           return CommonPage.MyEncodingUTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(this));
       }
       /// <summary>
       /// Same save-then-reload pattern as UploadConfig.RefreshUserConfig: Save writes this object,
       /// and the next Instance read creates a new one from that file.
       /// </summary>
       public void Refresh()
       {
           instance = null;
           Save();
       }

       /// <summary>
       /// 保存Mqtt配置.
       /// </summary>
       public void Save()
       {
           FileUtils.WriteFileByBytes(ConfigFile, GetMqttInfoConfigBytes());
       }
   }
}
