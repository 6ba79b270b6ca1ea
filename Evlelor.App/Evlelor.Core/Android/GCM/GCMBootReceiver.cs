/*
 * Passes the boot-completed broadcast to EvlelorIntentService.RunIntentInService and always
 * reports Result.Ok. The service handles only registration and message actions, so a boot intent
 * just takes and releases the wake lock.
 */
using Android.Content;
using Android.App;
using Android.Util;

using Evlelor.Core;

using Evlelor.Core.Android.GCM;
using Evlelor.Core.Android.Service;

namespace Evlelor.Core.Android.GCM
{
	[BroadcastReceiver]
	[IntentFilter(new string[]{"android.intent.action.BOOT_COMPLETED"})]
	public class GCMBootReceiver : BroadcastReceiver
	{
		private static readonly string TAG = "PushHandlerBroadcastReceiver";

		public override void OnReceive (Context context, Intent intent)
		{
			if (intent.Action == "android.intent.action.BOOT_COMPLETED") {
				EvlelorIntentService.RunIntentInService (context, intent);
			}
			SetResult (Result.Ok, null, null);
		}
	}
}
