// Stand-in for Android.Content (with .PM and .Res): contexts, intents, receivers, shared preferences
// kept in the device's data folder, the package manager, resources and assets from the app's output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string ConnectivityService = "connectivity";
		public const string NotificationService = "notification";
		public const string InputMethodService = "input_method";
		public const string PowerService = "power";

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object> ();
		static Resources resources;

		public virtual Java.Lang.Object GetSystemService (string name)
		{
			lock (systemServices) {
				Java.Lang.Object service;
				if (!systemServices.TryGetValue (name, out service)) {
					switch (name) {
					case LocationService: service = new Android.Locations.LocationManager (); break;
					case ConnectivityService: service = new Android.Net.ConnectivityManager (); break;
					case NotificationService: service = new NotificationManager (); break;
					case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager (); break;
					case PowerService: service = new PowerManager (); break;
					}
					systemServices [name] = service;
				}
				if (name == LayoutInflaterService)
					return new LayoutInflater (this);
				return service;
			}
		}

		public virtual void StartActivity (Intent intent) { AndroidHost.StartActivity (intent); }

		public virtual void StartService (Intent intent) { AndroidHost.StartService (intent); }

		public Resources Resources { get { return resources ?? (resources = new Resources ()); } }

		public AssetManager Assets { get { return Resources.Assets; } }

		public string PackageName { get { return AndroidHost.PackageName; } }

		public PackageManager PackageManager { get { return new PackageManager (); } }

		public Context ApplicationContext { get { return Application.Context; } }

		/// <summary>
		/// BaseContext returns the application context here, unlike Android's ContextWrapper, whose
		/// BaseContext is the context it wraps.
		/// </summary>
		public Context BaseContext { get { return Application.Context; } }

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return SharedPreferences.Get (name);
		}
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException (string message) : base (message) { }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionCall = "android.intent.action.CALL";

		Bundle extras;

		public Intent () { }

		public Intent (string action) { Action = action; }

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent (Context packageContext, Type type) { ComponentType = type; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public Type ComponentType { get; private set; }

		/// <summary>The sign-in page that this intent opens (Xamarin.Auth).</summary>
		public Xamarin.Auth.OAuth2Authenticator SignInPage { get; internal set; }

		public Bundle Extras { get { return extras == null ? null : new Bundle (extras); } }

		/// <summary>
		/// The package name is ignored, unlike Android, where it limits which apps the intent can
		/// resolve to.
		/// </summary>
		public Intent SetPackage (string packageName) { return this; }

		public Intent SetClass (Context packageContext, Type type)
		{
			ComponentType = type;
			return this;
		}

		public Intent PutExtra (string name, string value)
		{
			(extras ?? (extras = new Bundle ())).values [name] = value;
			return this;
		}

		public Intent PutExtra (string name, IParcelable value)
		{
			(extras ?? (extras = new Bundle ())).values [name] = value;
			return this;
		}

		public Intent PutExtras (Intent src)
		{
			if (src.extras != null)
				foreach (var pair in src.extras.values)
					(extras ?? (extras = new Bundle ())).values [pair.Key] = pair.Value;
			return this;
		}

		public override string ToString ()
		{
			return (Action ?? ComponentType?.Name) + (Data == null ? string.Empty : " " + Data);
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which) { Which = which; }

		public int Which { get; private set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive (Context context, Intent intent);

		/// <summary>
		/// Does nothing, unlike Android, where it sets the result code, data and extras of an
		/// ordered broadcast.
		/// </summary>
		public void SetResult (Result code, string data, Bundle extras) { }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute (string[] actions) { Actions = actions; }
		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
	}

	public interface ISharedPreferences
	{
		bool GetBoolean (string key, bool defValue);
		int GetInt (string key, int defValue);
		string GetString (string key, string defValue);
		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		ISharedPreferencesEditor PutInt (string key, int value);
		ISharedPreferencesEditor PutString (string key, string value);
		bool Commit ();
	}

	/// <summary>Shared preferences in &lt;data&gt;/shared_prefs/&lt;name&gt;.xml, the format Android keeps them in.</summary>
	class SharedPreferences : ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> opened = new Dictionary<string, SharedPreferences> ();
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();
		readonly string file;

		public static SharedPreferences Get (string name)
		{
			string file = Path.Combine (AndroidHost.DataDirectory, "shared_prefs", name + ".xml");
			lock (opened) {
				SharedPreferences prefs;
				if (!opened.TryGetValue (file, out prefs))
					opened [file] = prefs = new SharedPreferences (file);
				return prefs;
			}
		}

		SharedPreferences (string file)
		{
			this.file = file;
			if (!File.Exists (file))
				return;
			// Only string, boolean and int entries are read, and any other element, such as long,
			// float or set, is skipped, unlike Android, which loads all of these types.
			foreach (XElement e in XDocument.Load (file).Root.Elements ()) {
				string key = (string)e.Attribute ("name");
				switch (e.Name.LocalName) {
				case "string": values [key] = e.Value; break;
				case "boolean": values [key] = (bool)e.Attribute ("value"); break;
				case "int": values [key] = (int)e.Attribute ("value"); break;
				}
			}
		}

		T Get<T> (string key, T defValue)
		{
			lock (values) {
				object value;
				// A stored value of another type yields defValue here, unlike Android, where
				// getInt or getBoolean on a value of the wrong type throws ClassCastException.
				return values.TryGetValue (key, out value) && value is T ? (T)value : defValue;
			}
		}

		public bool GetBoolean (string key, bool defValue) { return Get (key, defValue); }
		public int GetInt (string key, int defValue) { return Get (key, defValue); }
		public string GetString (string key, string defValue) { return Get (key, defValue); }

		public ISharedPreferencesEditor Edit () { return new Editor (this); }

		void Save ()
		{
			var root = new XElement ("map");
			lock (values) {
				foreach (var pair in values) {
					if (pair.Value is string)
						root.Add (new XElement ("string", new XAttribute ("name", pair.Key), pair.Value));
					else
						root.Add (new XElement (pair.Value is bool ? "boolean" : "int",
							new XAttribute ("name", pair.Key), new XAttribute ("value", pair.Value.ToString ().ToLowerInvariant ())));
				}
				Directory.CreateDirectory (Path.GetDirectoryName (file));
				new XDocument (root).Save (file);
			}
		}

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, object> changes = new Dictionary<string, object> ();

			public Editor (SharedPreferences prefs) { this.prefs = prefs; }

			ISharedPreferencesEditor Put (string key, object value)
			{
				changes [key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean (string key, bool value) { return Put (key, value); }
			public ISharedPreferencesEditor PutInt (string key, int value) { return Put (key, value); }
			public ISharedPreferencesEditor PutString (string key, string value) { return Put (key, value); }

			public bool Commit ()
			{
				lock (prefs.values) {
					foreach (var change in changes) {
						if (change.Value == null)
							prefs.values.Remove (change.Key);
						else
							prefs.values [change.Key] = change.Value;
					}
					prefs.Save ();
				}
				return true;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public enum PackageInfoFlags { None = 0 }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
	}

	/// <summary>Knows the one app installed, from its manifest.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			// The package name is ignored and an answer is always returned, unlike Android, which
			// throws NameNotFoundException for a package that is not installed.
			return new PackageInfo { VersionName = AndroidHost.VersionName };
		}
	}
}

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		readonly AssetManager assets = new AssetManager ();

		public AssetManager Assets { get { return assets; } }

		public Android.Util.DisplayMetrics DisplayMetrics { get { return new Android.Util.DisplayMetrics (); } }

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException (string message) : base (message) { }
		}
	}

	/// <summary>The app's Assets/ folder.</summary>
	public class AssetManager : Java.Lang.Object
	{
		public Stream Open (string fileName)
		{
			string path = AndroidHost.AssetPath (fileName);
			if (!File.Exists (path))
				throw new Java.IO.FileNotFoundException (fileName);
			return File.OpenRead (path);
		}

		public string[] List (string path)
		{
			string dir = AndroidHost.AssetPath (path);
			return Directory.Exists (dir) ? Directory.GetFileSystemEntries (dir).Select (Path.GetFileName).OrderBy (n => n).ToArray () : new string[0];
		}
	}
}
