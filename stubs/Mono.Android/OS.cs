// Stand-in for Android.OS, Android.Net and Android.Util: bundles, AsyncTask on the UI thread and a
// worker, build info, wake locks, the clock, URIs, connectivity and display metrics.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.OS
{
	public interface IBinder { }

	public interface IParcelable { }

	public class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public Bundle () { }

		public Bundle (Bundle other)
		{
			if (other != null)
				foreach (var pair in other.values)
					values [pair.Key] = pair.Value;
		}

		public bool ContainsKey (string key) { return values.ContainsKey (key); }

		public string GetString (string key)
		{
			object value;
			// Any stored value is turned into text with ToString, unlike Android, which returns
			// null when the value under that key is not a string.
			return values.TryGetValue (key, out value) && value != null ? value.ToString () : null;
		}

		public ICollection<string> KeySet () { return values.Keys.ToList (); }

		public override string ToString ()
		{
			return "{" + string.Join (", ", values.Select (p => p.Key + "=" + p.Value)) + "}";
		}
	}

	public abstract class AsyncTask : Java.Lang.Object
	{
		protected virtual void OnPreExecute () { }

		protected abstract Java.Lang.Object DoInBackground (params Java.Lang.Object[] @params);

		protected virtual void OnProgressUpdate (params Java.Lang.Object[] values) { }

		protected virtual void OnPostExecute (Java.Lang.Object result) { }

		/// <summary>OnPreExecute here and now, DoInBackground on a worker, OnPostExecute on the UI thread.</summary>
		public AsyncTask Execute (params Java.Lang.Object[] @params)
		{
			// Nothing stops the same task from running twice, unlike Android, which throws
			// IllegalStateException on a second Execute.
			OnPreExecute ();
			AndroidHost.RunWorker ("AsyncTask", () => {
				Java.Lang.Object result = DoInBackground (@params);
				AndroidHost.Post (() => OnPostExecute (result));
			});
			return this;
		}

		protected void PublishProgress (params Java.Lang.Object[] values)
		{
			AndroidHost.Post (() => OnProgressUpdate (values));
		}
	}

	public enum BuildVersionCodes { Kitkat = 19 }

	public static class Build
	{
		/// <summary>
		/// Always this fixed name, unlike Android, where the value is the model of the device.
		/// </summary>
		public static string Model = "Android Device";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt = BuildVersionCodes.Kitkat;
		}
	}

	public enum WakeLockFlags { Partial = 1 }

	public class PowerManager : Java.Lang.Object
	{
		public static PowerManager FromContext (Context context)
		{
			return (PowerManager)context.GetSystemService (Context.PowerService);
		}

		public WakeLock NewWakeLock (WakeLockFlags flags, string tag) { return new WakeLock (); }

		public class WakeLock : Java.Lang.Object
		{
			int count;

			public void Acquire () { System.Threading.Interlocked.Increment (ref count); }

			public void Release ()
			{
				if (System.Threading.Interlocked.Decrement (ref count) < 0)
					throw new Java.Lang.RuntimeException ("WakeLock under-locked");
			}
		}
	}

	public static class SystemClock
	{
		public static long ElapsedRealtime () { return Environment.TickCount64; }
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;

		Uri (string text) { this.text = text; }

		public static Uri Parse (string uriString) { return new Uri (uriString); }

		public override string ToString () { return text; }
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get { return AndroidHost.NetworkConnected; } }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo { get { return AndroidHost.NetworkConnected ? new NetworkInfo () : null; } }
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
		string GetAttributeValue (string namespaceUri, string name);
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get { return AndroidHost.ScreenWidth; } }
		public int HeightPixels { get { return AndroidHost.ScreenHeight; } }
		public float Density { get { return AndroidHost.Density; } }
	}

	public enum ComplexUnitType { Px = 0, Dip = 1 }

	public static class TypedValue
	{
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			return unit == ComplexUnitType.Px ? value : value * metrics.Density;
		}
	}
}
