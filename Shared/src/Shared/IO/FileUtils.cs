/*
 * Static helpers that keep the app's data as flat files in the user's Personal folder, held in
 * RootPath. Device settings are saved and loaded as JSON under names built from device type,
 * subnet and device id, and raw bytes are read and written through a small set of byte-array
 * helpers. Region backups live in subfolders of RootPath, and restoring one moves or copies its
 * files back to Application.RootPath while the main page's loading label climbs from 50% to 100%.
 * The two byte-array writers share one write lock; readers and the stream writer take no lock. Two
 * music helpers fetch cover images over HTTP, one in the background and one by parsing a search
 * response into the Song, Album and Artist classes.
 */
using Shared.Net;
using Newtonsoft.Json;
using Shared.SimpleControl;
using Shared.SimpleControl.Phone;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Shared.IO
{
    /// <summary>
    /// All state is static: RootPath, the temporary-home folder name and the write lock are shared
    /// by every caller in the process.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Public and mutable, so changing it redirects both CreateRegionBackupTemporaryHome and
        /// ReadFileTemporaryHome to another subfolder.
        /// </summary>
        public static string TemporaryHomePathName = "TemporaryHome";
        
        /// <summary>
        /// Because CreateRegionBackup creates the folder when it is absent, calling this also
        /// guarantees that the temporary-home folder exists.
        /// </summary>
        public static string CreateRegionBackupTemporaryHome()
        {
            return CreateRegionBackup(TemporaryHomePathName);
        }
        
        /// <summary>
        /// Returns the region's folder under RootPath and creates it on first use; calling it again
        /// for the same id reuses the folder and keeps its files.
        /// </summary>
        public static string CreateRegionBackup(string regionId)
        {
            var path = System.IO.Path.Combine(RootPath, regionId);
            
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            
            // The trailing slash matters: RestoreRegionFiles joins its argument to file names by
            // plain concatenation, so a path without it would run the folder and file names
            // together.
            return path+"/";
        }
        
        /// <summary>
        /// Checks only that the region folder exists, not that it holds any files; nothing is
        /// created here.
        /// </summary>
        public static bool ExistRegion(string regionId)
        {
            var path = System.IO.Path.Combine(RootPath, regionId);
            return System.IO.Directory.Exists(path);
            
        }
        
        /// <summary>
        /// Deletes only the top-level files in the folder; subfolders and the folder itself remain.
        /// File.Delete does not throw when a file has already gone.
        /// </summary>
        public static void DeleteRegionFiles(string path)
        {
            List<string> files=ReadRegionFiles(path);
            
            foreach(string fileName in files)
            {
                System.IO.File.Delete (System.IO.Path.Combine (path, fileName));
                Utlis.WriteLine("Del region file :"+fileName);
                
            }
        }
        
        /// <summary>
        /// Returns bare file names without their folder, so callers must join them back to
        /// regionRootPath, as DeleteRegionFiles does.
        /// </summary>
        static List<string> ReadRegionFiles(string regionRootPath)
        {
            List<string> files = new List<string>();
            DirectoryInfo direction = new DirectoryInfo(regionRootPath);
            FileInfo[] fileInfos=direction.GetFiles();
            foreach(FileInfo info in fileInfos)
            {
                files.Add(info.Name);
            }
            return files;
        }
        
        /// <summary>
        /// Moves each backup file into Application.RootPath, which empties the backup folder as it
        /// goes. regionRootPath must end with a separator, as CreateRegionBackup's result does,
        /// because file paths are built by concatenation.
        /// </summary>
        public static void RestoreRegionFiles(string regionRootPath)
        {
            DirectoryInfo direction = new DirectoryInfo(regionRootPath);
            var index=0;
            var fileInfos=direction.GetFiles();
            var folderCount=fileInfos.Length;
            foreach (FileInfo info in fileInfos)
            {
                index++;
                // These names are never restored, so the current device's copies of them survive a
                // restore. A skipped file still advances index but posts no progress update.
                if(info.Name=="null"||info.Name=="UserConfig"||info.Name=="Register_File"||info.Name=="AccountListDB"||info.Name=="linphonerc")
                {
                    continue;
                }
                // Re-checking existence covers a file that was removed after GetFiles listed it.
                var targetFileInfo=new FileInfo(regionRootPath+info.Name);
                if(targetFileInfo.Exists)
                {
                    // MoveTo throws when the destination already exists, and the exception escapes
                    // this method; RestoreRegionFilesNEW copies with overwrite instead.
                    targetFileInfo.MoveTo(Application.RootPath+info.Name);
                    Utlis.WriteLine("Restroe : "+ info.Name);
                }
                
                // Progress covers the second half of the bar, 50% to 100%. With four files, the
                // second one gives (2/4)*50 = 25, shown as 75%, and the last one shows 100%.
                Application.RunOnMainThread(()=>{
                                                Shared.SimpleControl.MainPage.Loading.Text=(((int)((index*1.0/folderCount)*50))+50).ToString()+"%";
                                            });
                
            }
        }
        
        /// <summary>
        /// Same loop as RestoreRegionFiles, but it copies with overwrite, so the backup folder
        /// stays intact and existing files in Application.RootPath are replaced.
        /// </summary>
        public static void RestoreRegionFilesNEW(string regionRootPath)
        {
            DirectoryInfo direction = new DirectoryInfo(regionRootPath);
            var index=0;
            var fileInfos=direction.GetFiles();
            var folderCount=fileInfos.Length;
            foreach (FileInfo info in fileInfos)
            {
                index++;
                if(info.Name=="null"||info.Name=="UserConfig"||info.Name=="Register_File"||info.Name=="AccountListDB"||info.Name=="linphonerc")
                {
                    continue;
                }
                var targetFileInfo=new FileInfo(regionRootPath+info.Name);
                if(targetFileInfo.Exists)
                {
                    targetFileInfo.CopyTo(Application.RootPath+info.Name,true);
                    Utlis.WriteLine("Restroe : "+ info.Name);
                }
                
                Application.RunOnMainThread(()=>{
                                                Shared.SimpleControl.MainPage.Loading.Text=(((int)((index*1.0/folderCount)*50))+50).ToString()+"%";
                                            });
                
            }
        }
        
        /// <summary>
        /// 读取文件列表
        /// </summary>
        public static List<string> ReadFiles(bool reInit=true)
        {
            // Lists only the top-level files of RootPath; subfolders such as region backups are
            // not included.
            List<string> files = new List<string>();
            DirectoryInfo direction = new DirectoryInfo(RootPath);
            FileInfo[] fileInfos=direction.GetFiles();
            foreach(FileInfo info in fileInfos)
            {
                files.Add(info.Name);
            }
            
            // With reInit set, the shared list on UserDeviceView is replaced by this fresh
            // listing, and any failure while assigning it is ignored so the listing is still
            // returned.
            try
            {
                if(reInit)
                    UserDeviceView.allLocationFiles = files;
            }
            catch
            {
            }
            
            return files;
        }

        /// <summary>
        /// 修改文件名
        /// </summary>
        /// <param name="oldFilePath">旧文件名</param>
        /// <param name="newFilePath">新文件名</param>
        public static void ReNameFile(string oldFilePath, string newFilePath)
        {
            // Without this check, the DeleteFile call below would remove the source file before it
            // could be moved.
            if (oldFilePath == newFilePath)
            {
                return;
            }
            // When the source exists, the target is deleted first because FileInfo.MoveTo fails
            // when the destination exists. DeleteFile skips protected names, so renaming onto
            // Language.ini or AccountListDB still fails in MoveTo.
            // Both names are relative to Application.RootPath, joined by concatenation rather than
            // Path.Combine.
            var fileInfo = new System.IO.FileInfo(Application.RootPath + oldFilePath);
            if (fileInfo.Exists)
            {
                DeleteFile(newFilePath);
                fileInfo.MoveTo(Application.RootPath + newFilePath);
            }
        }

        /// <summary>
        /// Both names are relative to RootPath. If the source folder does not exist, nothing
        /// happens and no error is raised.
        /// </summary>
        public static void ReNameFoler(string srcFolderPath, string destFolderPath)
        {
            if (srcFolderPath == destFolderPath)
            {
                return;
            }

            string sourseFileInfo = System.IO.Path.Combine(RootPath, srcFolderPath);
            if (System.IO.Directory.Exists(sourseFileInfo))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(sourseFileInfo);

                string destFileInfo = System.IO.Path.Combine(RootPath, destFolderPath);

                if (System.IO.Directory.Exists(destFileInfo))
                {
                    // The existing destination is removed first because DirectoryInfo.MoveTo fails
                    // when the target exists; a directory is deleted recursively together with its
                    // contents.
                    if (File.GetAttributes(destFileInfo) == FileAttributes.Directory)
                    {
                        System.IO.Directory.Delete(destFileInfo, true);
                    }
                    else
                    {
                        File.Delete(destFileInfo);
                    }
                }
                
                // Moves the folder and its whole tree under the new name.
                directoryInfo.MoveTo(destFileInfo);
            }
        }

        /// <summary>
        /// 判断某文件是否存在于手机
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>如果文件存在则返回true否则返回false</returns>
        public static bool Exists(string filePath)
        {
                // Path.Combine returns filePath unchanged when it is rooted, so an absolute path
                // is checked as given rather than under RootPath.
                return System.IO.File.Exists(System.IO.Path.Combine(RootPath, filePath));			
        }
        /// <summary>
        /// 删除磁盘中的文件
        /// </summary>
        /// <param name="fileName">磁盘中的文件名</param>
        public static void DeleteFile(string fileName)
        {
            // Null and the two protected names are silently ignored, so callers such as
            // DeleteAllFile can pass every listed name without checking.
            if (fileName == null || fileName == "Language.ini" || fileName == "AccountListDB")
            {
                return;
            }
            var fullName = System.IO.Path.Combine(RootPath, fileName);
            System.IO.File.Delete(fullName);
        }

        /// <summary>
        /// Clears every top-level file in RootPath except linphonerc and, through DeleteFile,
        /// Language.ini and AccountListDB. Because ReadFiles is called with reInit,
        /// UserDeviceView.allLocationFiles ends up holding the names that were just deleted.
        /// </summary>
        public static void DeleteAllFile()
        {
            List<string> files= ReadFiles();
            for(int i =0;i<files.Count;i++)
            {
                var f=files[i];
                if(f=="linphonerc"||f== "AccountListDB")
                    continue;
                DeleteFile(f);
            }
        }
        
        /// <summary>
        /// 读取磁盘中设备和界面的配置
        /// </summary>
        public static string ReadEquipmentMessage(Common common)
        {
            // The name is built as Equipment_{type}_{subnet}_{device}. A LightSwitchSocket with
            // subnet 1 and device 20, for example, reads Equipment_LightSwitch_1_20.
            var name = "Equipment_";
            // A WirelessPanel is read from the ButtonPanel file name; the type is compared through
            // its string form.
            if(common.Type.ToString()=="WirelessPanel")
            {
                name += DeviceType.ButtonPanel.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
            }else if (common.Type == DeviceType.LightSwitchSocket){
                name += DeviceType.LightSwitch.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
            }else{
                name += common.Type.ToString() + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
                
            }
            var bytes = ReadFile(name);
            // ReadFile returns an empty array when the file is missing or unreadable, so this
            // yields an empty string rather than null.
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// 保存文件，主要用于设备和界面的配置保存
        /// </summary>
        public static void SaveEquipmentMessage(Common common, string loopID = "")
        {
            // A LightSwitchSocket is stored under the LightSwitch name, the same mapping that
            // ReadEquipmentMessage uses when it reads.
            var deviceType = common.Type.ToString();

            if (common.Type == DeviceType.LightSwitchSocket)
            {
                deviceType = DeviceType.LightSwitch.ToString();
            }

            var name ="Equipment_"+ deviceType + "_" + common.SubnetID.ToString() + "_" + common.DeviceID.ToString();
            // The empty default means no loop suffix. Otherwise, a one-character id is
            // zero-padded: loop "3" gives Equipment_Light_1_20_03, while "12" is appended
            // unchanged.
            if (loopID != "")
            {
                name += "_" + (loopID.Length < 2 ? "0" + loopID : loopID);
            }
            // SavePath is assigned before serialization runs, so the object records the file name
            // it is being written under.
            common.SavePath = name;
            Utlis.WriteLine(name);
            WriteFileByBytes(name, CommonPage.MyEncodingUTF8.GetBytes(JsonConvert.SerializeObject(common)));
        }

        /// <summary>
        /// 写入文件
        /// 写入时使用读写锁
        /// </summary>
        /// <param name="fileName">保存在磁盘的文件名</param>
        /// <param name="bytes">文件字节数组</param>
        public static bool WriteFileByBytes(string fileName, byte[] bytes)
        {
            // The name is trimmed before use, so " a.json " is written as a.json, and a blank name
            // returns false without touching the disk.
            if (fileName == null || (fileName = fileName.Trim()) == "")
            {
                return false;
            }
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates an existing file, and the lock keeps this method and
                // WriteFileByBytesWithPath from writing at the same moment. A null array throws on
                // bytes.Length inside the try block, and the method returns false.
                LogWriteLock.EnterWriteLock();
                fs = new FileStream(System.IO.Path.Combine(RootPath, fileName), FileMode.Create, FileAccess.Write);
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                return true;
            }
            catch (Exception ex)
            {
                Utlis.WriteLine("FileUtiles Code 113:" + ex.ToString());
                return false;
            }
            finally
            {
                try
                {
                    // The lock is released before the stream is closed. Any error during that
                    // cleanup is only logged and does not change the returned value.
                    LogWriteLock.ExitWriteLock();
                    if (fs != null) { fs.Close(); }
                }
                catch (Exception e) { Utlis.WriteLine("FileUtils Code 121 :" + e.ToString()); }
            }
        }

        /// <summary>
        /// Inside this method the parameter named Path hides System.IO.Path, which is why the
        /// combine call is fully qualified. Path is the base folder used in place of RootPath.
        /// </summary>
        public static bool WriteFileByBytesWithPath(string fileName, byte[] bytes, string Path)
        {
            if (fileName == null || (fileName = fileName.Trim()) == "")
            {
                return false;
            }
            FileStream fs = null;
            try
            {
                LogWriteLock.EnterWriteLock();
                fs = new FileStream(System.IO.Path.Combine(Path, fileName), FileMode.Create, FileAccess.Write);
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                return true;
            }
            catch (Exception ex)
            {
                Utlis.WriteLine("FileUtiles Code 113:" + ex.ToString());
                return false;
            }
            finally
            {
                try
                {
                    LogWriteLock.ExitWriteLock();
                    if (fs != null) { fs.Close(); }
                }
                catch (Exception e) { Utlis.WriteLine("FileUtils Code 121 :" + e.ToString()); }
            }
        }

        /// <summary>
        /// Copies the stream into a file under RootPath in 4 KB chunks and takes no lock. Any
        /// exception returns false and can leave a partly written file behind.
        /// </summary>
        public static bool WriteFileByInputStream(string fileName, Stream inputStream)
        {
            if (fileName == null || (fileName = fileName.Trim()) == "")
            {
                return false;
            }
            FileStream fs = null;
            try
            {
                byte[] bytes = new byte[1024 * 4];
                int count = 0;
                while ((count = inputStream.Read(bytes, 0, bytes.Length)) != 0)
                {
                    // The file is opened only once the first non-empty chunk arrives. An empty
                    // stream therefore returns true and leaves any existing file untouched.
                    if (fs == null)
                    {
                        fs = new FileStream(System.IO.Path.Combine(RootPath, fileName), FileMode.Create, FileAccess.Write);
                    }
                    fs.Write(bytes, 0, count);
                    fs.Flush();
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                try
                {
                    if (fs != null) { fs.Close(); }
                }
                catch { }
            }
        }

        /// <summary>
        /// 读取文件，如果文件不存在则返回一个长度为0的字节数组
        /// </summary>
        /// <param name="fileName">文件名</param>
        public static byte[] ReadImage(string fileName)
        {
            // Images are looked up under a Pad/ or Phone/ subfolder, chosen by the device form
            // factor. For example, "bg.png" becomes "Phone/bg.png" on a phone.
            if(Application.IsPad)
            {
                fileName = "Pad/" + fileName;
            }
            else
            {
                fileName ="Phone/"+ fileName;
            }
            FileStream fs = null;
            try
            {
                // The RootPath location is tried first. Next, the same relative name is tried
                // against the process's current directory, and if neither exists the method
                // returns an empty array instead of throwing.
                if (System.IO.File.Exists(System.IO.Path.Combine(RootPath, fileName)))
                {
                    fs = new FileStream(System.IO.Path.Combine(RootPath, fileName), FileMode.Open, FileAccess.Read);
                }
                else if (System.IO.File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return new byte[0];
                }
                // The buffer is sized from the file length, so the whole file is requested in a
                // single Read call.
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch
            {
                return new byte[0];
            }
            finally
            {
                try
                {
                    if (fs != null) { fs.Close(); }
                }
                catch { }
            }
        }
        /// <summary>
        /// 读取文件，如果文件不存在则返回一个长度为0的字节数组
        /// </summary>
        /// <param name="fileName">文件名</param>
        public static byte[] ReadFile(string fileName)
        {
            // Same lookup as ReadImage without the device subfolder. A name that resolves under
            // neither RootPath nor the current directory, or any I/O error, gives an empty array.
            FileStream fs = null;
            try
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(RootPath, fileName)))
                {
                    fs = new FileStream(System.IO.Path.Combine(RootPath, fileName), FileMode.Open, FileAccess.Read);
                }
                else if (System.IO.File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return new byte[0];
                }
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch
            {
                return new byte[0];
            }
            finally
            {
                try
                {
                    if (fs != null) { fs.Close(); }
                }
                catch { }
            }
        }

        /// <summary>
        /// Looks in the temporary-home folder first and falls back to the name as given. Resolving
        /// the folder path also creates the folder when it does not exist yet.
        /// </summary>
        public static byte[] ReadFileTemporaryHome(string fileName)
        {
            FileStream fs = null;
            try
            {
                var temporaryHomePath=CreateRegionBackupTemporaryHome ();
                if (System.IO.File.Exists(System.IO.Path.Combine(temporaryHomePath, fileName)))
                {
                    fs = new FileStream(System.IO.Path.Combine(temporaryHomePath, fileName), FileMode.Open, FileAccess.Read);
                }
                else if (System.IO.File.Exists(fileName))
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    return new byte[0];
                }
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                return bytes;
            }
            catch
            {
                return new byte[0];
            }
            finally
            {
                try
                {
                    if (fs != null) { fs.Close(); }
                }
                catch { }
            }
        }

        /// <summary>
        /// The MusicImage folder is created under RootPath, but fileName is used exactly as passed
        /// for both the existence check and the write. It must therefore be a full path, such as
        /// one inside that folder, for the download to land there.
        /// </summary>
        public static void DownLoadImage(string fileName, string url)
        {
            string imageFolder= null; 
            
            if (Application.IsPad)
            {
                imageFolder="Pad/MusicImage";
            }
            else
            {
                imageFolder="Phone/MusicImage";
            }
            imageFolder=System.IO.Path.Combine(RootPath, imageFolder);
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }
            // An existing file is never downloaded again. When the file is absent, the download
            // runs on a background task and this method returns before the download finishes.
            if (!File.Exists(fileName))
            {
                // Download and write errors are swallowed, so a failed fetch leaves no file behind
                // and raises no error that the caller can see.
                System.Threading.Tasks.Task.Run(() =>
                                                {
                                                    FileStream fs = null;
                                                    try
                                                    {
                                                        var webClient = new MyWebClient();
                                                        byte[] bytes = webClient.DownloadData(new Uri(url));
                                                        fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                                                        fs.Write(bytes, 0, bytes.Length);
                                                        fs.Flush();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    finally
                                                    {
                                                        if(fs!=null)
                                                        {
                                                            fs.Close();
                                                        }
                                                    }
                                                });
            }
        }

        /// <summary>
        /// Only the artist goes into the search query, and it is URL-escaped, with null sent as an
        /// empty string. The album is used only to match results. The base address comes from app
        /// settings and falls back to the default shown.
        /// </summary>
        public static string DownLoadImageFormBaidu(string album,string artist)
        {
            string url = Shared.AppSettings.Get("BaiduMusicUrl", "http://tingapi.ting.baidu.com") + "/v1/restserver/ting?from=qianqian&version=2.1.0&method=baidu.ting.search.catalogSug&format=json&query=" + Uri.EscapeDataString(artist ?? string.Empty);
            string imageFolder = "MusicImage";
            imageFolder = System.IO.Path.Combine(RootPath, imageFolder);
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }
            try
            {
                var webClient = new MyWebClient();
                var tmp = webClient.DownloadString(new Uri(url));
                
                var xmlText = tmp;
                
                Song song = JsonConvert.DeserializeObject<Song>(xmlText);
                if (song == null)
                    return null;
                // An album result matching both the album name and the artist wins over an
                // artist-only match and is saved as AlbumArtistImage_{album}. Otherwise the first
                // artist match is saved as AlbumArtistImage_{artist}.
                foreach (Album oneAlbum in song.album)
                {
                    if (oneAlbum.albumname == album&& artist== oneAlbum.artistname)
                    {
                        // Everything after the first '@' in the picture URL is replaced by a fixed
                        // 160x160 size suffix. For example, pic.jpg@s_0,w_300 becomes
                        // pic.jpg@s_1,w_160,h_160.
                        byte[] bytes = new MyWebClient().DownloadData(new Uri (oneAlbum.artistpic.Split ('@') [0] + "@s_1,w_160,h_160"));
                        string picPath = System.IO.Path.Combine(imageFolder, "AlbumArtistImage_" + album);
                        FileStream fs = new FileStream(picPath, FileMode.Create, FileAccess.Write);
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush();
                        fs.Close();
                        return picPath;
                    }
                }
                // Reached only when no album matched. Any exception along the way, such as a
                // network error, bad JSON or a null list, falls through to the null result.
                foreach (Artist oneartist in song.artist)
                {
                    if (artist == oneartist.artistname)
                    {
                      	byte[] bytes = new MyWebClient().DownloadData(new Uri (oneartist.artistpic.Split ('@') [0] + "@s_1,w_160,h_160"));
                        string picPath = System.IO.Path.Combine(imageFolder, "AlbumArtistImage_" + artist);
                        FileStream fs = new FileStream(picPath, FileMode.Create, FileAccess.Write);
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Flush();
                        fs.Close();
                        return picPath;
                    }
                }

            }
            catch
            {

            }

            return null;

        }

        /// <summary>
        /// Every relative name in this class resolves against this folder, and the trailing slash
        /// lets other code append file names directly. The field is public and mutable, so
        /// reassigning it moves all later reads and writes.
        /// </summary>
        public static string RootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/";

        /// <summary>
        /// Only the two byte-array writers take this lock, and only in write mode. As a
        /// ReaderWriterLockSlim created without recursion support, entering it twice on the same
        /// thread throws.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim LogWriteLock=new System.Threading.ReaderWriterLockSlim();
    
    }

    /// <summary>
    /// Target type for the music search JSON. Json.NET fills the public fields by matching key
    /// names, ignoring case by default.
    /// </summary>
    [Serializable]
    class Song
    {
        public string sss;
        /// <summary>
        /// Both lists start out empty, so a response missing either key still iterates safely. An
        /// explicit null value in the JSON, however, replaces the list with null.
        /// </summary>
        public List<Album> album=new List<Album>();
        public List<Artist> artist=new List<Artist>();
        
    }
    
    /// <summary>
    /// One album result; artistpic is the image URL whose '@' suffix DownLoadImageFormBaidu
    /// rewrites.
    /// </summary>
    [Serializable]
    class Album
    {

        public string albumname;

        public string artistpic;

        public string artistname;
    }
    /// <summary>
    /// One artist result, consulted only when no album matched both the album name and the artist.
    /// </summary>
    [Serializable]
    class Artist
    {
        public string artistname;
        
        public string artistpic;
    }
}
