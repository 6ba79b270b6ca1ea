/*
 * Handles push broadcasts in a background IntentService. Receivers call RunIntentInService, which
 * takes a shared partial wake lock and starts the service. OnHandleIntent then sends registration
 * tokens to the server or passes messages to HandleMessage, and releases the lock at the end. A
 * message's "mact" extra is interpreted separately for background state updates, for in-app
 * display while MainActivity is visible, and by HandleAdditionalDataFromStart.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;
using Java.Lang;

using Evlelor.App;
using Evlelor.Core;
using Evlelor.Core.PlatformUtilities;

namespace Evlelor.Core.Android.Service
{
	[Service]
	public class EvlelorIntentService : IntentService
	{
		/// <summary>
		/// Guards the lazy creation of sWakeLock and its release; Acquire itself runs outside this
		/// lock.
		/// </summary>
		private static object LOCK = new object();

		

		/// <summary>
		/// One partial wake lock, shared by every call, keeps the CPU awake until OnHandleIntent
		/// finishes. Android wake locks are reference counted by default, so each Acquire in
		/// RunIntentInService needs one Release.
		/// </summary>
		private static PowerManager.WakeLock sWakeLock;

		public EvlelorIntentService () {}

		/// <summary>
		/// Raised from HandleMessage on the service's worker thread, just before the system
		/// notification is posted.
		/// </summary>
		public static event EventHandler<NotificationEventArgs> OnNotification;


		public static void RunIntentInService (Context context, Intent intent) {			
			lock (LOCK)
			{
				if (sWakeLock == null) {
					PowerManager pm = PowerManager.FromContext(context);
					sWakeLock = pm.NewWakeLock (WakeLockFlags.Partial, "My WakeLock Tag");
				}
			}
			sWakeLock.Acquire ();			
			// Re-targets the incoming broadcast at this service, keeping its action and extras so
			// OnHandleIntent can branch on them.
			intent.SetClass(context, typeof(EvlelorIntentService));
			context.StartService(intent);
		}


		protected override void OnHandleIntent (Intent intent) {
			try {
				string action = intent.Action;

				if (action.Equals("com.google.android.c2dm.intent.REGISTRATION")) {
					HandleRegistration(intent);
				}
				else if (action.Equals("com.google.android.c2dm.intent.RECEIVE")) {
					HandleMessage(intent);
				}
			} finally {
				lock (LOCK) {
					//Sanity check for null as this is a public method
					if (sWakeLock != null)
						sWakeLock.Release();
				}
			}
		}
		private void HandleMessage(Intent intent) {
			// Runs first, on this worker thread. It updates client and action state and decides
			// whether the message still needs a system notification while the activity is visible.
			var showBackGround = HandleAdditionalDataInBackgound(intent.Extras);
			// When MainActivity is visible, in-app handling is posted to its UI thread and runs
			// independently of the notification logic below.
			if (MainActivity.isShowed) 
				((PlatformUtility.context) as Activity).RunOnUiThread (() => { 
					HandleAdditionalDataInActivity(intent.Extras); 
				});

			// This is the same as !isShowed || showBackGround. For example, mact=points with the
			// app visible shows PointsView and posts no notification, while the same push with the
			// app hidden posts a notification.
			if ((showBackGround && MainActivity.isShowed) || !MainActivity.isShowed) {

				if (OnNotification != null)
				{
					NotificationEventArgs n = new NotificationEventArgs ();
					n.ContentTitle = intent.Extras.GetString ("contentTitle");
					n.ContentText = intent.Extras.GetString ("contentText");
					OnNotification (this, n);
				}
				var notIntent = new Intent (this, typeof(MainActivity));
				// Copies all push extras into the activity intent, so tapping the notification
				// hands the same data to MainActivity.
				notIntent.PutExtras (intent);

				// Request code 0 with UpdateCurrent reuses one pending intent and overwrites its
				// extras with the newest message.
				var pendingIntent = PendingIntent.GetActivity (this, 0, notIntent, PendingIntentFlags.UpdateCurrent);
				var builder = new NotificationCompat.Builder (this)
					.SetSmallIcon (Resource.Drawable.logo)
					.SetAutoCancel (true)
					.SetContentTitle (intent.Extras.GetString ("contentTitle"))
					.SetContentText (intent.Extras.GetString ("contentText"))
					.SetContentIntent (pendingIntent)
					.SetStyle (new NotificationCompat.BigTextStyle ()
						.BigText (intent.Extras.GetString ("contentText")))
					.SetDefaults ((int)NotificationDefaults.All);
				var notificationManager = (NotificationManager)GetSystemService (Context.NotificationService);
				// The fixed id makes each new push replace the previous notification rather than
				// add another.
				notificationManager.Notify (123533, builder.Build ());
				

			}

			foreach (string key in intent.Extras.KeySet ()) {
				Console.WriteLine (key);
				Console.WriteLine (intent.Extras.GetString (key));
			}


		}

		private void HandleRegistration(Intent intent) {
			
			// Sends the registration_id from the REGISTRATION broadcast to the server as this
			// device's push token.
			RemoteBusinessService.UpdateAndroidDeviceToken(intent.Extras.GetString("registration_id"));

		}

		/// <summary>
		/// Runs on the UI thread while MainActivity is visible. Only the points and response cases
		/// act here: one swaps the work view to PointsView and the other opens the rating dialog.
		/// </summary>
		public static void HandleAdditionalDataInActivity(Bundle extras){
			var points = GetStringFromAPS (extras, "points");
			var contentText = GetStringFromAPS (extras, "contentText");
			var idObject = 0;
			// A missing or non-numeric id leaves idObject at 0, and every id-based case skips on
			// 0.
			if (extras.ContainsKey ("id")) {
				var strId = extras.GetString ("id");
				Int32.TryParse (strId, out idObject);
			}
			var count = 0;
			if (extras.ContainsKey ("count")) {
				var strCount = extras.GetString ("count");
				Int32.TryParse (strCount, out count);
			}
			if (extras.ContainsKey ("mact")) {
				var mact = GetStringFromAPS (extras, "mact");
				switch (mact) {
				case "points": 
					((PlatformUtility.context) as MainActivity).SetAsWorkView (new PointsView (points, contentText));
					break;
				case "use_action":
					if (idObject != 0) {
					}
					break;
				case "response":
					if (idObject != 0) {		
                        showGradeDialog(idObject);
					}
					break;
				case "client_update":
					var number = GetStringFromAPS (extras, "number");
					if (number != null) {
					}
					var id = GetIntegerFromAPS (extras, "id");
					if (id != null) {
					}
					var name = GetStringFromAPS (extras, "name");
					if (name != null) {
					}
					var balance = GetIntegerFromAPS (extras, "balance");
					if (balance != null) {
					}
					var status = GetIntegerFromAPS (extras, "status");
					if (status != null) {
					}
					var sign = GetStringFromAPS (extras, "signature");
					if (sign != null) {
					}

					break;
				case "show_action": 
					if (idObject != 0) {
					}
					break;
				case "show_present": 
					if (idObject != 0) {
					}
					break;
				case "show_news": 
					if (idObject != 0) {
					}
					break;
				}

			}
		}

		/// <summary>
		/// Uses the same parsing as HandleAdditionalDataInActivity. Here the rating dialog is
		/// posted to the UI thread, and the show_action, show_present and show_news cases ask
		/// MainActivity to open the item through NeedToShow.
		/// </summary>
		public static void HandleAdditionalDataFromStart(Bundle extras){
			var points = GetStringFromAPS (extras, "points");
			var contentText = GetStringFromAPS (extras, "contentText");
			var idObject = 0;
			if (extras.ContainsKey ("id")) {
				var strId = extras.GetString ("id");
				Int32.TryParse (strId, out idObject);
			}
			var count = 0;
			if (extras.ContainsKey ("count")) {
				var strCount = extras.GetString ("count");
				Int32.TryParse (strCount, out count);
			}
			if (extras.ContainsKey ("mact")) {
				var mact = GetStringFromAPS (extras, "mact");
				switch (mact) {
				case "points":
					((PlatformUtility.context) as MainActivity).SetAsWorkView (new PointsView (points, contentText));
					break;
				case "use_action":
					if (idObject != 0) {
					}
					break;
				case "response":
					if (idObject != 0) {
						((PlatformUtility.context) as MainActivity).RunOnUiThread (() => { 
                            showGradeDialog(idObject);
                        });
					}
					break;
				case "client_update":
					var number = GetStringFromAPS (extras, "number");
					if (number != null) {
					}
					var id = GetIntegerFromAPS (extras, "id");
					if (id != null) {
					}
					var name = GetStringFromAPS (extras, "name");
					if (name != null) {
					}
					var balance = GetIntegerFromAPS (extras, "balance");
					if (balance != null) {
					}
					var status = GetIntegerFromAPS (extras, "status");
					if (status != null) {
					}
					var sign = GetStringFromAPS (extras, "signature");
					if (sign != null) {
					}

					break;
				case "show_action": 
					if (idObject != 0) {
						((PlatformUtility.context) as MainActivity).NeedToShow("action", idObject);
					}
					break;
				case "show_present": 
					if (idObject != 0) {
						((PlatformUtility.context) as MainActivity).NeedToShow("present", idObject);
					}
					break;
				case "show_news": 
					if (idObject != 0) {
						((PlatformUtility.context) as MainActivity).NeedToShow("news", idObject);
					}
					break;
				}

			}
		}

		/// <summary>
		/// Returns false when the app should show the message itself instead of posting a
		/// notification: for mact=points, and for mact=response with a non-zero id. For example,
		/// mact=response with id=7 gives false, and with id absent gives true.
		/// </summary>
		public static bool HandleAdditionalDataInBackgound(Bundle extras){
			var retVal = true; 
            // A top-level balance updates ClientBalance whatever mact is; a value that does not
            // parse is ignored.
            if (extras.ContainsKey("balance"))
            {
                var balanceStr = extras.GetString("balance").ToString();
                int balanceInt;
                if (Int32.TryParse(balanceStr, out balanceInt))
                {
					ClientService.ClientBalance = balanceInt;
                }
            }
			var points = GetStringFromAPS (extras, "points");
			var contentText = GetStringFromAPS (extras, "contentText");
			var idObject = 0;
			if (extras.ContainsKey ("id")) {
				var strId = extras.GetString ("id");
				Int32.TryParse (strId, out idObject);
			}
			var count = 0;
			if (extras.ContainsKey ("count")) {
				var strCount = extras.GetString ("count");
				Int32.TryParse (strCount, out count);
			}
			if (extras.ContainsKey ("mact")) {
				var mact = GetStringFromAPS (extras, "mact");
				switch (mact) {
				case "points": 					
					retVal = false;					
					break;
				case "use_action":
					if (idObject != 0) {
						// count stays 0 when absent or non-numeric, and that 0 is then stored as
						// the usage count.
						ActionController.SetActionUsageCount(idObject, count);
					}
					break;
				case "response":
					if (idObject != 0) {						
						retVal = false;						
					}
					break;
				case "client_update":
					// Each client field is overwritten only when its key is present and, for
					// numeric fields, only when it parses as an integer; absent keys keep the
					// current values.
					var number = GetStringFromAPS (extras, "number");
					if (number != null) {
						ClientService.ClientNumber = number;
					}
					var id = GetIntegerFromAPS (extras, "id");
					if (id != null) {
						ClientService.ClientId = id.Value;
					}
					var name = GetStringFromAPS (extras, "name");
					if (name != null) {
						ClientService.ClientName = name;
					}
					var balance = GetIntegerFromAPS (extras, "balance");
					if (balance != null) {
						ClientService.ClientBalance = balance.Value;
					}
					var status = GetIntegerFromAPS (extras, "status");
					if (status != null) {
						ClientService.ClientStatus = status.Value;
					}
					var sign = GetStringFromAPS (extras, "signature");
					if (sign != null) {
						ClientService.Signature = sign;
					}

					break;
				case "show_action":
					if (idObject != 0) {
					}
					break;
				case "show_present":
					if (idObject != 0) {
					}
					break;
				case "show_news":
					if (idObject != 0) {
					}
					break;
				}

			}
			return retVal;
		}

		protected static string GetStringFromAPS(Bundle extras, string key)
		{
			string retVal = null;
			if (extras.ContainsKey (key)) {
				retVal = extras.GetString (key);
			}
			return retVal;
		}

		/// <summary>
		/// Returns null when the key is absent or its value is not an integer, and the parse
		/// exception is logged rather than rethrown. For example, "42" gives 42 and "4x" gives
		/// null.
		/// </summary>
		protected static int? GetIntegerFromAPS(Bundle extras, string key)
		{
			int? retVal = null;
			var data = GetStringFromAPS (extras, key);
			if (data != null) {
				try{
					retVal = Int32.Parse(data);
				}catch(System.Exception e){
					Console.WriteLine (e);
				}
			}
			return retVal;
		}

        /// <summary>
        /// Shows the RankDialog layout. Pressing its button sends the star rating for idObject to
        /// the server, dismisses the dialog and hands the rating to AndroidMarketingStrategy.
        /// </summary>
        private static void showGradeDialog(int idObject)
        {
            Dialog rankDialog = new Dialog(PlatformUtility.context);
            rankDialog.SetContentView(Resource.Layout.RankDialog);
            rankDialog.SetCancelable(true);
            RatingBar ratingBar = (RatingBar)rankDialog.FindViewById(Resource.Id.dialog_ratingbar);
            TextView text = (TextView)rankDialog.FindViewById(Resource.Id.rank_dialog_text1);
            text.Text = "Оцените обслуживание";
            Button updateButton = (Button)rankDialog.FindViewById(Resource.Id.rank_dialog_button);
            updateButton.Click += (sender, e) =>
            {                       
                // The cast drops any fraction, so a 3.5-star rating is sent as 3.
                var rate = (int)ratingBar.Rating;
                RemoteBusinessService.ClientResponse(idObject, rate);
                rankDialog.Dismiss();
                IMarketingStrategy marketingStrategy = new Evlelor.App.AndroidMarketingStrategy();
                marketingStrategy.Start(rate);
            };
            rankDialog.Show();
        }
    }
}
