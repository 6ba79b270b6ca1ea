/*
 * Abstract base for platform-specific services, reached through the static Instance. Instance must
 * be assigned before ActionController or SyncParser use it, because they dereference it directly.
 * It covers named default storage for numbers, flags, strings and lists, plus resource paths,
 * database restore, version strings and device details. IntListToString is its only concrete
 * member.
 */
using System;
using System.Collections.Generic;
namespace Evlelor.Core
{
	public abstract class IPlatformUtility
	{
		/// <summary>
		/// Stays null until platform startup code assigns a concrete subclass.
		/// </summary>
		public static IPlatformUtility Instance {get; set;}

		public abstract void SaveDefaultDouble(string name, double value);

		public abstract double GetDefaultDouble(string name);

		public abstract void SaveDefaultBool(string name, bool value);

		public abstract bool GetDefaultBool(string name);

		public abstract void SaveDefaultString(string name, string value);

		public abstract string GetDefaultString(string name);

		public abstract void SavePermanentDefaultString(string name, string value);

		public abstract string GetPermanentDefaultString(string name);

		public abstract void SaveDefaultInteger(string name, int value);

		public abstract int GetDefaultInteger(string name);

		/// <summary>
		/// SyncParser calls this on its downloaded update file right after writing it.
		/// </summary>
		public abstract void SetSkipBackupAttribute(string filePath);

		public abstract string PathForResource(string name, string extention);

		// Version of the application
		public abstract string AppVersion {get;}
		public abstract string CurrentVersion { get; set; }
		
		/// <summary>
		/// Joins the list with the divider between items and none at the end. For example, [1, 2,
		/// 3] with "," gives "1,2,3", and an empty list gives "".
		/// </summary>
		public static string IntListToString(List<int> list, string devider)
		{
			System.Text.StringBuilder valueStr = new System.Text.StringBuilder();
			for (int i = 0; i < list.Count; ++i)
			{
				valueStr.Append(list[i].ToString());
				if (i != list.Count - 1)
					valueStr.Append(devider);
			}
			return valueStr.ToString();
		}
		
		public abstract bool RestoreDB(string dbName);
		
		public abstract void SetDefaultIntArray(List<int> list, string name);

		public abstract List<int> GetDefaultIntArray(string name);

		public abstract void SetDefaultStringArray(List<string> list, string name);

		public abstract List<string> GetDefaultStringArray(string name);
		
		#region Platform utility properties
		
		public abstract string Platform {get;}
		public abstract string DeviceId {get;}
		public abstract string Device { get; }
		/// <summary>
		/// Gets the current location of the device.
		/// </summary>
		/// <value>
		/// The current location.
		/// </value>
		public abstract Dictionary<string, double> CurrentLocation {get;}
		#endregion
	}
}
