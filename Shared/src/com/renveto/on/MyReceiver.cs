/*
 * Routes three broadcasts. Boot completion starts the JPush PushService. A JPush registration
 * broadcast reads the registration id from the extras. A notification-opened broadcast clears
 * Shared.Application.IsShowTip and opens BaseActivity with the broadcast's extras.
 */
using System;
using Android.Content;
using Android.OS;

namespace com.renveto.on
{
    public class MyReceiver : BroadcastReceiver
    {
        private static string ACTION = "android.intent.action.BOOT_COMPLETED";

        public override void OnReceive(Context context, Intent intent)
        {
            Bundle bundle = intent.Extras;


            if (intent.Action == ACTION)
            {
                Intent serviceIntent = new Intent(context, typeof(CN.Jpush.Android.Service.PushService));
                context.StartService(serviceIntent);
            }


            // This is a separate if, not an else-if of the boot check, so a boot broadcast also
            // passes through these comparisons and matches neither.
            if ("cn.jpush.android.intent.REGISTRATION" == intent.Action)
            {
                string RegId = bundle.GetString("cn.jpush.android.REGISTRATION_ID");
            }
            else if ("cn.jpush.android.intent.NOTIFICATION_OPENED" == intent.Action)
            {
                Shared.Application.IsShowTip = false;
                Intent intent2 = new Intent(context, typeof(Shared.BaseActivity));
                intent2.PutExtras(bundle);
                // NewTask is needed because a receiver's context is not an activity and cannot
                // start one without it.
                intent2.SetFlags(Android.Content.ActivityFlags.NewTask);
                context.StartActivity(intent2);
            }
        }
    }
}
