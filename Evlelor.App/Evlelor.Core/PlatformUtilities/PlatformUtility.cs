/*
 * Android side of IPlatformUtility: stored settings, facts about the app and device, and the last
 * known location. Settings live in two private SharedPreferences files. "defaults" holds the typed
 * values, with doubles and lists kept as strings. "permanent_defaults" holds only what the
 * permanent methods write, such as the generated device id. Every save commits at once, so a value
 * can be read back right after it is saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

using Android.App;
using Android.Content;
using Android.Locations;
using Evlelor.App;

namespace Evlelor.Core.PlatformUtilities
{
	public class PlatformUtility : IPlatformUtility
	{
		/// <summary>
		/// Set from outside this class. The singleton views build on it, and CardView casts it to
		/// an Activity.
		/// </summary>
		public static Context context;

		public PlatformUtility ()
		{
		}

		public static double getLocationDistance (Location from, Location to)
		{
			return from.DistanceTo (to);
		}

		private static ISharedPreferences Defaults {
			get { return Application.Context.GetSharedPreferences ("defaults", FileCreationMode.Private); }
		}

		private static ISharedPreferences PermanentDefaults {
			get { return Application.Context.GetSharedPreferences ("permanent_defaults", FileCreationMode.Private); }
		}

		public override void SaveDefaultDouble (string name, double value)
		{
			// Stored as invariant-culture text, so the string does not depend on the device's
			// culture: 1.5 is kept as "1.5", not "1,5".
			SaveDefaultString (name, value.ToString (CultureInfo.InvariantCulture));
		}

		public override double GetDefaultDouble (string name)
		{
			return CoreUtility.GetDoubleFromString (GetDefaultString (name));
		}

		public override void SaveDefaultBool (string name, bool value)
		{
			// Commit writes the change synchronously before returning.
			Defaults.Edit ().PutBoolean (name, value).Commit ();
		}

		public override bool GetDefaultBool (string name)
		{
			// A missing key reads as false, so it cannot be told apart from a stored false. The
			// same holds for null strings and 0 integers below.
			return Defaults.GetBoolean (name, false);
		}

		public override void SaveDefaultString (string name, string value)
		{
			Defaults.Edit ().PutString (name, value).Commit ();
		}

		public override string GetDefaultString (string name)
		{
			return Defaults.GetString (name, null);
		}

		public override void SavePermanentDefaultString (string name, string value)
		{
			PermanentDefaults.Edit ().PutString (name, value).Commit ();
		}

		public override string GetPermanentDefaultString (string name)
		{
			return PermanentDefaults.GetString (name, null);
		}

		public override void SaveDefaultInteger (string name, int value)
		{
			Defaults.Edit ().PutInt (name, value).Commit ();
		}

		public override int GetDefaultInteger (string name)
		{
			return Defaults.GetInt (name, 0);
		}

		// Backup exclusion is an iOS matter: Android does not back up the app's files.
		public override void SetSkipBackupAttribute (string filePath)
		{
		}

		public override string PathForResource (string name, string extention)
		{
			// Builds "<Personal folder>/name.extention". It does not check that the file exists.
			return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), name + "." + extention);
		}

		public override string AppVersion {
			get { return Application.Context.PackageManager.GetPackageInfo (Application.Context.PackageName, 0).VersionName; }
		}

		public override string CurrentVersion {
			get { return GetDefaultString ("CurrentVersion"); }
			set { SaveDefaultString ("CurrentVersion", value); }
		}

		public override bool RestoreDB (string dbName)
		{
			return PlatformDBManager.RestoreDB (dbName);
		}

		public override void SetDefaultIntArray (List<int> list, string name)
		{
			SaveDefaultString (name, IntListToString (list, ","));
		}

		/// <summary>
		/// Splits the stored text on commas. A missing or empty value gives an empty list, and
		/// int.Parse throws on any piece that is not an integer.
		/// </summary>
		public override List<int> GetDefaultIntArray (string name)
		{
			var list = new List<int> ();
			string value = GetDefaultString (name);
			if (!string.IsNullOrEmpty (value)) {
				foreach (string item in value.Split (','))
					list.Add (int.Parse (item));
			}
			return list;
		}

		public override void SetDefaultStringArray (List<string> list, string name)
		{
			SaveDefaultString (name, JsonSerializer.Serialize (list));
		}

		public override List<string> GetDefaultStringArray (string name)
		{
			string value = GetDefaultString (name);
			// Kept as JSON. A missing key gives an empty list rather than null.
			return value == null ? new List<string> () : JsonSerializer.Deserialize<List<string>> (value);
		}

		public override string Platform {
			get { return "Android"; }
		}

		public override string DeviceId {
			get {
				// Generated once as 32 hex digits without dashes and kept in the permanent file,
				// so every read returns the same id while that file exists.
				string deviceId = GetPermanentDefaultString ("DeviceId");
				if (deviceId == null) {
					deviceId = Guid.NewGuid ().ToString ("N");
					SavePermanentDefaultString ("DeviceId", deviceId);
				}
				return deviceId;
			}
		}

		public override string Device {
			get { return global::Android.OS.Build.Model; }
		}

		public override Dictionary<string, double> CurrentLocation {
			get {
				// Null until MainActivity has a location. Otherwise a map with the keys latitude
				// and longitude.
				if (MainActivity.currentLocation == null)
					return null;
				var location = new Dictionary<string, double> ();
				location.Add ("latitude", MainActivity.currentLocation.Latitude);
				location.Add ("longitude", MainActivity.currentLocation.Longitude);
				return location;
			}
		}
	}
}
