/*
 * Handles broadcasts from the push service for the app's package category. On a boot broadcast it
 * starts the push service, and when the user opens a notification it brings the app forward. For
 * the other push broadcasts it tells the shared RemoteInfo to read the message list. Exceptions
 * are only logged, so no broadcast can crash the receiver.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace com.renveto.on
{
    [BroadcastReceiver]
    [IntentFilter(new string[] {
        "cn.jpush.android.intent.REGISTRATION",
        "cn.jpush.android.intent.MESSAGE_RECEIVED",
        "cn.jpush.android.intent.NOTIFICATION_RECEIVED",
        "cn.jpush.android.intent.NOTIFICATION_OPENED",
        "cn.jpush.android.intent.CONNECTION" },
        Categories = new string[] { "com.renveto.on" })]
    public class JpushNotificationReceiver : BroadcastReceiver
    {
        // Compared against the incoming action to decide whether to start the push service.
        private static string ACTION = "android.intent.action.BOOT_COMPLETED";

        public JpushNotificationReceiver()
        {
        }

        // Every received action is logged first. Then exactly one branch runs, chosen by comparing
        // the action string.
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                Shared.Utlis.WriteLine("JpushNotificationReceiver" + intent.Action);
                Bundle bundle = intent.Extras;
                if (intent.Action == ACTION)
                {
                    var serviceIntent = new Intent(context, typeof(CN.Jpush.Android.Service.PushService));
                    context.StartService(serviceIntent);
                }
                else if ("cn.jpush.android.intent.REGISTRATION" == intent.Action)
                {
                    bundle.GetString("cn.jpush.android.REGISTRATION_ID");
                }
                else if ("cn.jpush.android.intent.NOTIFICATION_OPENED" == intent.Action)
                {
                    Shared.Utlis.WriteLine("用户点击打开了通知");
                    // Sets the shared IsShowTip flag to false before the app is shown.
                    Shared.Application.IsShowTip = false;
                    if (Shared.Application.Activity == null)
                    {
                        // With no live activity, the base activity is launched. NewTask is needed
                        // because Android requires it when an activity is started from a
                        // non-activity context such as a receiver.
                        var activityIntent = new Intent(context, typeof(Shared.BaseActivity));
                        activityIntent.SetFlags(ActivityFlags.BroughtToFront | ActivityFlags.NewTask);
                        context.StartActivity(activityIntent);
                    }
                    else
                    {
                        (Shared.Application.Activity as Shared.BaseActivity).MoveToFront();
                        // With the app already running, the activity is moved to the front and the
                        // message list is read with false.
                        Shared.RemoteInfo.Current.ReadMsgList(false);
                    }
                }
                else
                {
                    Shared.Utlis.WriteLine("极光推送!!!");
                    // Message, notification-received, connection and any other actions not matched
                    // above all read the message list with true.
                    Shared.RemoteInfo.Current.ReadMsgList(true);
                }
            }
            catch (Exception ex)
            {
                Shared.Utlis.WriteLine("极光推送出错:" + ex.Message);
            }
        }
    }
}
