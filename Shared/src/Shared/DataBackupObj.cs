using System;
using System.Collections.Generic;
using Shared.SimpleControl;

namespace Shared
{
    /// <summary>
    /// Cloud backups of a home: each backup (BackupClassId) is a named folder of the home's files.
    /// </summary>
    [Serializable]
    public class GetHomeDataBackupPaggerObj : BaseAccountCtrlObj
    {
    }

    [Serializable]
    public class GetBackupListResult
    {
        public List<BackupClassInfo> PageData = new List<BackupClassInfo>();
    }

    [Serializable]
    public class BackupClassInfo
    {
        public string Id;
        public string BackupName;
    }

    [Serializable]
    public class AddHomeAppGatewayNameObj : BaseAccountCtrlObj
    {
        public string BackupName;
    }

    [Serializable]
    public class AddBackupNameResult
    {
        public string BackupClassId;
    }

    [Serializable]
    public class DelHomeAppGatewayNameObj : BaseAccountCtrlObj
    {
        public string BackupClassId;
    }

    /// <summary>
    /// Uploads files into backup BackupClassId, their bytes in the JSON body (Base64).
    /// </summary>
    [Serializable]
    public class UploadHomeAppGatewaySubFilesObj : BaseAccountCtrlObj
    {
        public string BackupClassId;
        public List<FileInfoData> UploadSubFileLists = new List<FileInfoData>();
        /// <summary>
        /// The app's version (MainPage.CodeIDString).
        /// </summary>
        public string RequestVersion = MainPage.CodeIDString;
    }

    /// <summary>
    /// Headers of UploadHomeAppGatewaySingleSubFile (MainPage.RequestHttpsNewBig): the body is
    /// the raw bytes of file FileName.
    /// </summary>
    [Serializable]
    public class UploadHomeAppGatewaySubFilesBigObj : BaseAccountCtrlObj
    {
        public string BackupClassId;
        public string FileName;
        public string RequestVersion = MainPage.CodeIDString;
    }

    [Serializable]
    public class FileInfoData
    {
        public string BackupFileName;
        public byte[] BackupFileContent;
    }

    [Serializable]
    public class GetHomeDataBackupUploadListPaggerObj : BaseAccountCtrlObj
    {
        public string BackupClassId;
        public PageSettingObj PageSetting = new PageSettingObj();
    }

    [Serializable]
    public class LoadBackInfoResult
    {
        public List<LoadBackupFileNameInfo> PageData = new List<LoadBackupFileNameInfo>();
    }

    [Serializable]
    public class LoadBackupFileNameInfo
    {
        public string BackupFileName;
    }

    /// <summary>
    /// Asks for the bytes of one file of backup BackupClassId (MainPage.RequestHttpsReturnByte).
    /// </summary>
    [Serializable]
    public class DownloadSomeDataBackupObj : BaseAccountCtrlObj
    {
        public string BackupClassId;
        public string BackupFileName;
    }
}
