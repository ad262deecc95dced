/*
 * Bridges this app to the Video class in the Sphone global namespace. Start hooks the base
 * activity's create event. On each activity creation, that hook stores the activity as the shared
 * context and copies every generated video resource ID into MyR.HashMap under "R.<kind>.<name>"
 * keys. ShowVideo and Init ask the current BaseActivity's AudioRecord for a yes/no result and call
 * the Sphone code only on true. Both pass along the stored context, so Start must run before the
 * first activity is created.
 */
using System;
using Com.Calrabex.Sphone.Global;
using Android.Content;
using Shared;
using Android.App;

namespace com.calrabex.global
{
    public static class Video
    {
        public static string UserName;
        public static string Password;

        /// <summary>
        /// Stays null until an activity raises the create event after Start, and is replaced by
        /// each later activity that is created.
        /// </summary>
        private static Context mContext;
        public static void Start()
        {
            // The handler runs on every activity creation, not just once, so the resource copy
            // below repeats each time.
            BaseActivity.OnCreateActoin +=
                (activity, savedInstanceState) =>
                {
                    mContext = activity;
                    foreach (var item in typeof(video.Resource.Layout).GetFields())
                    {
                        // A field named main, for example, becomes the key "R.layout.main", mapped
                        // to that field's value.
                        MyR.HashMap.Add("R.layout." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Animation).GetFields())
                    {
                        MyR.HashMap.Add("R.anim." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Attribute).GetFields())
                    {
                        MyR.HashMap.Add("R.attr." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Color).GetFields())
                    {
                        MyR.HashMap.Add("R.color." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Dimension).GetFields())
                    {
                        MyR.HashMap.Add("R.dimen." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Drawable).GetFields())
                    {
                        MyR.HashMap.Add("R.drawable." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Id).GetFields())
                    {
                        MyR.HashMap.Add("R.id." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.String).GetFields())
                    {
                        MyR.HashMap.Add("R.string." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Style).GetFields())
                    {
                        MyR.HashMap.Add("R.style." + item.Name, item.GetValue(item.Name));
                    }
                    foreach (var item in typeof(video.Resource.Styleable).GetFields())
                    {
                        MyR.HashMap.Add("R.styleable." + item.Name, item.GetValue(item.Name));
                    }
                };
        }
        /// <summary>
        /// If the current activity is not a BaseActivity, the as-cast yields null and this call
        /// throws NullReferenceException.
        /// </summary>
        public static void ShowVideo()
        {
            (Shared.Application.Activity as BaseActivity).AudioRecord(obj =>
            {
                if (obj)
                {
                    Console.WriteLine("On------->ShowVideo()");
                    Com.Calrabex.Sphone.Global.Video.ShowVideo(mContext);
                }
            });
        }
        /// <summary>
        /// Uses fixed tenant and develop code strings.
        /// </summary>
        public static void Init(string token, string sip_id)
        {
            Init(token, sip_id, "YOUR_TENANT_CODE", "YOUR_DEVELOP_CODE");
        }
        /// <summary>
        /// Forwards only when AudioRecord reports true, using the context from the most recently
        /// created activity.
        /// </summary>
        public static void Init(string token, string sip_id, string tenantCode, string developCode)
        {
            (Shared.Application.Activity as BaseActivity).AudioRecord(obj =>
            {
                if (obj)
                {
                    Com.Calrabex.Sphone.Global.Video.Init(mContext, token, sip_id, tenantCode, developCode);
                }
            });
        }
        /// <summary>
        /// Unlike the other calls, this one forwards directly, with no AudioRecord check and no
        /// context.
        /// </summary>
        public static void Logout()
        {
            Com.Calrabex.Sphone.Global.Video.Logout();
        }
    }
}
