/*
 * Downloads an Android package over HTTP into the public Downloads folder as on.apk, reporting
 * progress through a callback, then hands that same file to the system installer; it also opens
 * URLs in a viewer activity. Download and install share the fixed file name and folder, so install
 * runs only after the file is written.
 */
using System;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Shared;

namespace SharedMethod
{
    public static class SharedMethod
    {
        public static bool IsBackground = false;
        public static PageLayout CurPageLayout;

        public static void ChangeSkin()
        {
        }
        /// <summary>
        /// Runs synchronously and reports progress after each chunk as an integer percent string;
        /// any exception is only logged, so the callback stops and no install starts.
        /// </summary>
        public static void DownloadFile(Action<string> action)
        {
            float percent = 0;
            try
            {
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)System.Net.WebRequest.Create(Shared.AppSettings.Get("SharedMethod.DownloadUrl", "http://downloads.example/AppDownload/apk/app.apk")).GetResponse();
                long len = response.ContentLength;
                System.IO.Stream stream = response.GetResponseStream();
                System.IO.Stream apkStream = new System.IO.FileStream(new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), "on.apk").Path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                long received = 0;
                byte[] buffer = new byte[1024];
                // The first read happens before the loop and the next at its end; a read returning
                // zero bytes ends the loop.
                var count = stream.Read(buffer, 0, buffer.Length);
                while (count > 0)
                {
                    received = checked(count + received);

                    apkStream.Write(buffer, 0, count);
                    count = stream.Read(buffer, 0, buffer.Length);
                    // Percent is taken against the server's declared length, e.g. 512000 of
                    // 1024000 bytes gives 50, passed on as "50".
                    percent = ((float)received / (float)len) * 100;
                    Utlis.WriteLine(percent);
                    action(checked((int)percent) + "");
                }
                apkStream.Close();
                stream.Close();
                // Both streams are closed before install starts, so the installer opens a finished
                // file.
                install(Shared.Application.Activity);
            }
            catch (Exception e)
            {
                Utlis.WriteLine(e.Message);
            }
        }
        private static void install(Android.Content.Context context)
        {
            Java.IO.File apkFile = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), "on.apk");
            //兼容Android N文件读取
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetFlags(Android.Content.ActivityFlags.NewTask);
            // Above API level 23 the file is shared through the FileProvider authority with a read
            // grant instead of a plain file URI.
            if ((int)Build.VERSION.SdkInt > 23)
            {
                Android.Net.Uri outputImageUri = FileProvider.GetUriForFile(context, "com.renveto.on.fileProvider", apkFile);
                intent.AddFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(outputImageUri, "application/vnd.android.package-archive");
            }
            else
            {
                intent.SetDataAndType(Android.Net.Uri.FromFile(apkFile), "application/vnd.android.package-archive");
            }
            context.StartActivity(intent);
        }
        /// <summary>
        /// Starts whatever activity handles a view intent for the parsed address, from the shared
        /// application activity.
        /// </summary>
        public static void OpenUrl(string mUrl)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(mUrl);
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetData(uri);
            Shared.Application.Activity.StartActivity(intent);
        }
    }
}
