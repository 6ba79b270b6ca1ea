// Stand-in for the Android runtime and system services behind Mono.Android: the app's install
// (manifest, resources, files folder), the UI thread with its queue, activities, services,
// broadcasts, dialogs, notifications, location, network and sign-in pages. The device program
// (stubs/AndroidDevice) drives it; the app only sees the Android API in the other files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Views;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage (AttributeTargets.Assembly)]
	public class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute (string fullName) { FullName = fullName; }
		public string FullName { get; private set; }
		public bool IsApplication { get; set; }
	}

	public static class ResourceIdManager
	{
		/// <summary>
		/// An empty body here. In Xamarin.Android this call updates the ids in the app's Resource
		/// class from the libraries it references, so this stub renumbers nothing.
		/// </summary>
		public static void UpdateIdValues () { }
	}

	public static class AndroidHost
	{
		public const int ScreenWidth = 640;
		public const int ScreenHeight = 1136;
		public const float Density = 2f;

		public static Assembly AppAssembly { get; private set; }
		public static string AppDirectory { get; private set; }
		public static string DataDirectory { get; private set; }
		public static string FilesDirectory { get; private set; }
		public static string PackageName { get; private set; }
		public static string VersionName { get; private set; }

		public static bool NetworkConnected = true;
		public static readonly List<string> LocationProviders = new List<string> { "gps", "network" };

		public static readonly List<Activity> Activities = new List<Activity> ();
		public static readonly List<Dialog> Dialogs = new List<Dialog> ();
		public static readonly List<KeyValuePair<int, Notification>> Notifications = new List<KeyValuePair<int, Notification>> ();
		public static readonly List<Intent> OpenedIntents = new List<Intent> ();
		public static readonly List<Xamarin.Auth.OAuth2Authenticator> SignInPages = new List<Xamarin.Auth.OAuth2Authenticator> ();
		public static readonly List<System.Exception> Crashes = new List<System.Exception> ();
		internal static readonly List<KeyValuePair<string, ILocationListener>> LocationListeners = new List<KeyValuePair<string, ILocationListener>> ();

		static readonly List<string> events = new List<string> ();
		static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service> ();
		static Type resourceClass;

		public static Activity CurrentActivity {
			get { lock (Activities) return Activities.LastOrDefault (); }
		}

		/// <summary>Installs the app: its output folder holds Resources/, Assets/ and Properties/AndroidManifest.xml; its data lives in dataDirectory.</summary>
		public static void Install (Assembly app, string dataDirectory)
		{
			AppAssembly = app;
			AppDirectory = Path.GetDirectoryName (app.Location);
			DataDirectory = Path.GetFullPath (dataDirectory);
			FilesDirectory = Path.Combine (DataDirectory, "Documents");
			Directory.CreateDirectory (FilesDirectory);
			// On .NET, Environment.SpecialFolder.Personal is $HOME/Documents: the app's files folder.
			Environment.SetEnvironmentVariable ("HOME", DataDirectory);
			Environment.SetEnvironmentVariable ("XDG_CONFIG_HOME", null);

			var manifest = XDocument.Load (Path.Combine (AppDirectory, "Properties", "AndroidManifest.xml")).Root;
			XNamespace android = "http://schemas.android.com/apk/res/android";
			PackageName = (string)manifest.Attribute ("package");
			VersionName = (string)manifest.Attribute (android + "versionName") ?? "1.0";

			var designer = app.GetCustomAttribute<ResourceDesignerAttribute> ();
			resourceClass = designer == null ? null : app.GetType (designer.FullName);

			StartUiThread ();
			Invoke (() => {
				Type appType = app.GetTypes ().FirstOrDefault (t => t.IsSubclassOf (typeof (Application)) && t.GetCustomAttribute<ApplicationAttribute> () != null);
				var application = appType == null ? new Application () : (Application)Activator.CreateInstance (appType);
				Application.Context = application;
				application.OnCreate ();
			});
		}

		/// <summary>Launches the activity class named (or the app's MainLauncher activity).</summary>
		public static void Launch (string activityName = null)
		{
			Type type = AppAssembly.GetTypes ().FirstOrDefault (t => t.IsSubclassOf (typeof (Activity)) && (activityName == null
				? t.GetCustomAttribute<ActivityAttribute> () != null && t.GetCustomAttribute<ActivityAttribute> ().MainLauncher
				: t.Name == activityName || t.FullName == activityName));
			if (type == null)
				throw new ArgumentException ("No activity " + (activityName ?? "with MainLauncher = true"));
			StartActivity (new Intent (Application.Context, type));
		}

		#region UI thread

		static BlockingCollection<Action> queue;
		static Thread uiThread;
		static int pending;
		static int workers;
		static bool traversalScheduled;

		class UiSynchronizationContext : SynchronizationContext
		{
			public override void Post (SendOrPostCallback d, object state) { AndroidHost.Post (() => d (state)); }
			public override void Send (SendOrPostCallback d, object state) { Invoke (() => d (state)); }
			public override SynchronizationContext CreateCopy () { return this; }
		}

		static void StartUiThread ()
		{
			if (uiThread != null)
				return;
			queue = new BlockingCollection<Action> ();
			uiThread = new Thread (() => {
				SynchronizationContext.SetSynchronizationContext (new UiSynchronizationContext ());
				foreach (Action action in queue.GetConsumingEnumerable ()) {
					try {
						action ();
					} catch (System.Exception e) {
						Crash (e);
					} finally {
						Interlocked.Decrement (ref pending);
					}
				}
			}) { IsBackground = true, Name = "main" };
			uiThread.Start ();
		}

		public static bool IsUiThread { get { return Thread.CurrentThread == uiThread; } }

		/// <summary>Queues an action on the UI thread.</summary>
		public static void Post (Action action)
		{
			Interlocked.Increment (ref pending);
			queue.Add (action);
		}

		/// <summary>Runs an action on the UI thread: at once when already there, else queued.</summary>
		public static void RunOnUiThread (Action action)
		{
			if (IsUiThread)
				action ();
			else
				Post (action);
		}

		/// <summary>Runs an action on the UI thread and waits for it.</summary>
		public static void Invoke (Action action) { TryInvoke (action, Timeout.Infinite); }

		/// <summary>Runs an action on the UI thread and waits for it; false when the UI thread does not answer in time.</summary>
		public static bool TryInvoke (Action action, int timeoutMs)
		{
			if (IsUiThread) {
				action ();
				return true;
			}
			var done = new ManualResetEventSlim ();
			System.Exception error = null;
			Post (() => {
				try {
					action ();
				} catch (System.Exception e) {
					error = e;
				} finally {
					done.Set ();
				}
			});
			if (!done.Wait (timeoutMs))
				return false;
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (error).Throw ();
			return true;
		}

		/// <summary>Runs work on a worker thread that the device waits for.</summary>
		public static void RunWorker (string name, Action work)
		{
			Interlocked.Increment (ref workers);
			new Thread (() => {
				try {
					work ();
				} catch (System.Exception e) {
					Crash (e);
				} finally {
					Interlocked.Decrement (ref workers);
				}
			}) { IsBackground = true, Name = name }.Start ();
		}

		/// <summary>Waits until the UI queue is empty and no worker runs for quietMs, or timeoutMs pass.</summary>
		public static void WaitIdle (int quietMs = 150, int timeoutMs = 10000)
		{
			var start = DateTime.UtcNow;
			var quietSince = DateTime.UtcNow;
			while ((DateTime.UtcNow - start).TotalMilliseconds < timeoutMs) {
				if (Volatile.Read (ref pending) > 0 || Volatile.Read (ref workers) > 0)
					quietSince = DateTime.UtcNow;
				else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs)
					return;
				Thread.Sleep (10);
			}
		}

		/// <summary>
		/// Android ends the process on an uncaught exception. Here the exception is only recorded,
		/// printed and logged as an event, and the UI queue or worker thread goes on running.
		/// </summary>
		internal static void Crash (System.Exception e)
		{
			lock (Crashes)
				Crashes.Add (e);
			Console.Error.WriteLine ("FATAL EXCEPTION: " + e);
			Event ("crash: " + e.GetType ().Name + ": " + e.Message);
		}

		/// <summary>Lays out and draws the views on the screen, as the next frame does on Android.</summary>
		internal static void ScheduleTraversal ()
		{
			if (queue == null || traversalScheduled)
				return;
			traversalScheduled = true;
			Post (() => {
				traversalScheduled = false;
				var activity = CurrentActivity;
				if (activity != null)
					activity.Window.DecorView.PerformTraversal (ScreenWidth, ScreenHeight);
				foreach (Dialog dialog in Dialogs.ToList ())
					if (dialog.ContentView != null)
						dialog.ContentView.PerformTraversal (ScreenWidth * 9 / 10, ScreenHeight / 2);
			});
		}

		#endregion

		#region Events seen on the device

		public static void Event (string text)
		{
			lock (events)
				events.Add (text);
		}

		/// <summary>Returns and forgets the events since the last call.</summary>
		public static List<string> TakeEvents ()
		{
			lock (events) {
				var list = events.ToList ();
				events.Clear ();
				return list;
			}
		}

		#endregion

		#region Activities, services and broadcasts

		internal static void StartActivity (Intent intent)
		{
			Type type = intent.ComponentType;
			if (type != null && type.IsSubclassOf (typeof (Activity))) {
				Post (() => CreateActivity (type, intent));
			} else if (intent.SignInPage != null) {
				lock (SignInPages)
					SignInPages.Add (intent.SignInPage);
				Event ("sign-in page: " + intent.SignInPage.Title);
			} else {
				lock (OpenedIntents)
					OpenedIntents.Add (intent);
				Event ("opened: " + intent);
			}
		}

		static void CreateActivity (Type type, Intent intent)
		{
			Activity previous = CurrentActivity;
			var activity = (Activity)Activator.CreateInstance (type);
			activity.Intent = intent;
			if (previous != null)
				previous.PerformPause ();
			lock (Activities)
				Activities.Add (activity);
			Event ("activity: " + type.Name);
			activity.PerformCreate ();
			activity.PerformStart ();
			activity.PerformResume ();
			if (previous != null)
				previous.PerformStop ();
			ScheduleTraversal ();
		}

		internal static void FinishActivity (Activity activity)
		{
			// The order here differs from Android's. Here the finished activity is paused, stopped
			// and destroyed first, and then the one below is started and resumed without a restart
			// call. Android calls onRestart, onStart and onResume on the one below before it stops
			// and destroys the finished one.
			Post (() => {
				bool wasCurrent = activity == CurrentActivity;
				lock (Activities) {
					if (!Activities.Remove (activity))
						return;
				}
				Event ("finished: " + activity.GetType ().Name);
				if (wasCurrent) {
					activity.PerformPause ();
					activity.PerformStop ();
				}
				activity.PerformDestroy ();
				Activity next = CurrentActivity;
				if (wasCurrent && next != null) {
					next.PerformStart ();
					next.PerformResume ();
					ScheduleTraversal ();
				}
			});
		}

		internal static void StartService (Intent intent)
		{
			if (intent.Action == "com.google.android.c2dm.intent.REGISTER") {
				// Google Cloud Messaging stand-in: answers the registration with a token for this install.
				string file = Path.Combine (DataDirectory, "gcm_registration_id");
				if (!File.Exists (file))
					File.WriteAllText (file, "APA91b" + Guid.NewGuid ().ToString ("N"));
				var registration = new Intent ("com.google.android.c2dm.intent.REGISTRATION");
				registration.PutExtra ("registration_id", File.ReadAllText (file));
				SendBroadcast (registration);
				return;
			}
			Type type = intent.ComponentType;
			if (type == null || !type.IsSubclassOf (typeof (Service)))
				return;
			Service service;
			lock (services) {
				if (!services.TryGetValue (type, out service)) {
					service = (Service)Activator.CreateInstance (type);
					services [type] = service;
				}
			}
			Event ("service " + type.Name + ": " + intent.Action);
			var intentService = service as IntentService;
			// Each intent gets its own thread, and only the lock on the service serializes the
			// handling. Android's IntentService hands intents one by one to a single worker, so
			// intents that arrive close together may be handled out of order here.
			if (intentService != null)
				RunWorker ("IntentService[" + type.Name + "]", () => {
					lock (intentService)
						intentService.HandleIntent (intent);
				});
		}

		/// <summary>Delivers a broadcast to the app's receivers whose IntentFilter lists its action.</summary>
		public static void SendBroadcast (Intent intent)
		{
			foreach (Type type in AppAssembly.GetTypes ().Where (t => t.IsSubclassOf (typeof (BroadcastReceiver)))) {
				if (!type.GetCustomAttributes<IntentFilterAttribute> ().Any (f => f.Actions.Contains (intent.Action)))
					continue;
				Event ("broadcast " + intent.Action + " to " + type.Name);
				Post (() => {
					var receiver = (BroadcastReceiver)Activator.CreateInstance (type);
					receiver.OnReceive (Application.Context, intent);
				});
			}
		}

		#endregion

		#region Device input

		public static void SendLocation (double latitude, double longitude)
		{
			Post (() => {
				List<KeyValuePair<string, ILocationListener>> listeners;
				lock (LocationListeners)
					listeners = LocationListeners.ToList ();
				foreach (var listener in listeners)
					listener.Value.OnLocationChanged (new Location (listener.Key) { Latitude = latitude, Longitude = longitude });
			});
		}

		/// <summary>Completes (account name) or cancels (null) the last sign-in page.</summary>
		public static bool SignIn (string accountName)
		{
			Xamarin.Auth.OAuth2Authenticator page;
			lock (SignInPages) {
				page = SignInPages.LastOrDefault ();
				if (page == null)
					return false;
				SignInPages.Remove (page);
			}
			Post (() => page.Complete (accountName));
			return true;
		}

		#endregion

		#region Resources

		static FieldInfo[] ResourceFields (string kind)
		{
			Type nested = resourceClass == null ? null : resourceClass.GetNestedType (kind);
			return nested == null ? new FieldInfo[0] : nested.GetFields (BindingFlags.Public | BindingFlags.Static);
		}

		public static string ResourceName (string kind, int value)
		{
			var field = ResourceFields (kind).FirstOrDefault (f => f.IsLiteral && (int)f.GetRawConstantValue () == value);
			return field == null ? null : field.Name;
		}

		public static int ResourceValue (string kind, string name)
		{
			var field = ResourceFields (kind).FirstOrDefault (f => f.Name == name);
			if (field == null)
				throw new Android.Content.Res.Resources.NotFoundException ("Resource." + kind + "." + name);
			return (int)field.GetRawConstantValue ();
		}

		/// <summary>The file of a resource, e.g. Resources/layout/Main.axml or Resources/drawable/splash.png.</summary>
		public static string ResourceFile (string folder, string kind, int value)
		{
			string name = ResourceName (kind, value);
			if (name != null) {
				string dir = Path.Combine (AppDirectory, "Resources", folder);
				if (Directory.Exists (dir)) {
					string file = Directory.GetFiles (dir).FirstOrDefault (f => Path.GetFileNameWithoutExtension (f) == name);
					if (file != null)
						return file;
				}
			}
			throw new Android.Content.Res.Resources.NotFoundException ("Resource ID #0x" + value.ToString ("x") + " (" + kind + "." + name + ")");
		}

		public static string AssetPath (string name)
		{
			return Path.Combine (AppDirectory, "Assets", name);
		}

		#endregion
	}
}
