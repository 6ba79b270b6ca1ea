/*
 * Hands every GCM registration, message and retry broadcast to EvlelorIntentService unchanged and
 * reports Result.Ok. Broadcasts are accepted only from senders holding the C2DM SEND permission,
 * and retry intents match neither action the service handles.
 */
using Android.Content;
using Android.App;
using Android.Util;
using Android.OS;

using Evlelor.Core;

using Evlelor.Core.Android.Service;

namespace Evlelor.Core.Android.GCM
{
	[BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
	[IntentFilter (new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter (new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "@PACKAGE_NAME@" })]
	[IntentFilter (new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "@PACKAGE_NAME@" })]
	public class GCMBroadcastReceiver : BroadcastReceiver
	{
		private static readonly string TAG = "PushHandlerBroadcastReceiver";

		public override void OnReceive (Context context, Intent intent)
		{
			EvlelorIntentService.RunIntentInService (context, intent);
			SetResult (Result.Ok, null, null);
		}
	}
}
