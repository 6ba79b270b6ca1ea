// Stand-in for Android.Locations: the device's providers, the listeners registered for updates, and
// locations with the real distance between them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
	public enum Accuracy { Fine = 1 }

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public interface ILocationListener
	{
		void OnLocationChanged (Location location);
		void OnProviderDisabled (string provider);
		void OnProviderEnabled (string provider);
		void OnStatusChanged (string provider, Availability status, Bundle extras);
	}

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		/// <summary>
		/// The provider name is not kept.
		/// </summary>
		public Location (string provider) { }

		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>The distance in metres along the earth's surface (a sphere of the earth's mean radius).</summary>
		public float DistanceTo (Location dest)
		{
			const double radius = 6371008.8;
			double lat1 = Latitude * Math.PI / 180, lat2 = dest.Latitude * Math.PI / 180;
			double dLat = lat2 - lat1, dLon = (dest.Longitude - Longitude) * Math.PI / 180;
			double a = Math.Sin (dLat / 2) * Math.Sin (dLat / 2) + Math.Cos (lat1) * Math.Cos (lat2) * Math.Sin (dLon / 2) * Math.Sin (dLon / 2);
			return (float)(2 * radius * Math.Asin (Math.Min (1, Math.Sqrt (a))));
		}
	}

	public class LocationManager : Java.Lang.Object
	{
		public IList<string> GetProviders (Criteria criteria, bool enabledOnly)
		{
			// Criteria and enabledOnly are ignored, so every provider that the device lists is
			// returned.
			lock (AndroidHost.LocationProviders)
				return AndroidHost.LocationProviders.ToList ();
		}

		public void RequestLocationUpdates (string provider, long minTime, float minDistance, ILocationListener listener)
		{
			lock (AndroidHost.LocationListeners) {
				AndroidHost.LocationListeners.RemoveAll (l => l.Value == listener);
				AndroidHost.LocationListeners.Add (new KeyValuePair<string, ILocationListener> (provider, listener));
			}
		}

		public void RemoveUpdates (ILocationListener listener)
		{
			lock (AndroidHost.LocationListeners)
				AndroidHost.LocationListeners.RemoveAll (l => l.Value == listener);
		}
	}
}
