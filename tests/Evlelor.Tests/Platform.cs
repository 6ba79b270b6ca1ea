using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.Runtime;
using Evlelor.App;
using Evlelor.Core;
using Mono.Data.Sqlite;
using Xunit;

namespace Evlelor.Tests
{
	/// <summary>The core as the app runs it: the app's PlatformUtility on the Android stand-in, with a new files folder.</summary>
	public static class Platform
	{
		public static string NewFolder (string name)
		{
			// Eight characters of a Guid keep folders from repeated runs apart.
			string folder = Path.Combine (Path.GetTempPath (), "evlelor-tests", name + "-" + Guid.NewGuid ().ToString ("N").Substring (0, 8));
			Directory.CreateDirectory (folder);
			return folder;
		}

		/// <summary>Installs the app in a new data folder (EvlelorApplication sets IPlatformUtility.Instance) and opens a new database there.</summary>
		public static string Install (string name)
		{
			string folder = NewFolder (name);
			// Install sets Application.Context, which the next line copies.
			AndroidHost.Install (typeof (EvlelorApplication).Assembly, folder);
			Evlelor.Core.PlatformUtilities.PlatformUtility.context = Android.App.Application.Context;
			// The connection from the previous test is closed first, so the next query opens the
			// file set below.
			ReopenDatabase ();
			// dbPath and connection are private statics of DBManager, reached by these exact
			// names.
			typeof (DBManager).GetField ("dbPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, Path.Combine (AndroidHost.FilesDirectory, "app.db3"));
			Preferences.Load ();
			return folder;
		}

		/// <summary>Closes the database connection, as a new start of the app finds it.</summary>
		public static void ReopenDatabase ()
		{
			var connectionField = typeof (DBManager).GetField ("connection", BindingFlags.NonPublic | BindingFlags.Static);
			var connection = (SqliteConnection)connectionField.GetValue (null);
			if (connection != null)
				connection.Close ();
			// Clearing the field makes the next GetConnection open the database again.
			connectionField.SetValue (null, null);
		}

		/// <summary>Waits until the condition holds (the server answers in the background).</summary>
		public static void Eventually (Func<bool> condition, int timeoutMs = 10000)
		{
			var until = DateTime.UtcNow.AddMilliseconds (timeoutMs);
			while (!condition ()) {
				Assert.True (DateTime.UtcNow < until, "the condition did not come true in time");
				System.Threading.Thread.Sleep (20);
			}
		}

		/// <summary>Calls an asynchronous method and waits for the value it calls back with.</summary>
		public static T Await<T> (Action<Action<T>> call)
		{
			var done = new System.Threading.ManualResetEventSlim ();
			T result = default (T);
			// The event's Set and Wait order the write to result before it is read.
			call (value => {
				result = value;
				done.Set ();
			});
			Assert.True (done.Wait (10000), "no answer in time");
			return result;
		}

		public static int FreePort ()
		{
			// Port 0 lets the system choose a free port. The listener is stopped so the caller can
			// bind that port.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop ();
			return port;
		}
	}

	/// <summary>The loyalty server stand-in on a loopback port, with the app's configuration pointing at it.</summary>
	public class ServerFixture : IDisposable
	{
		public ServerFixture () : this (null) { }

		protected ServerFixture (string dataFile)
		{
			Folder = Platform.NewFolder ("server");
			Server = new LoyaltyServer.Server (Platform.FreePort (), dataFile ?? Path.Combine (AppContext.BaseDirectory, "data.json"), Folder);
			Server.Start ();
			Url = "http://127.0.0.1:" + Server.Port;
		}

		public LoyaltyServer.Server Server { get; private set; }
		public string Folder { get; private set; }
		public string Url { get; private set; }

		/// <summary>The last SMS code the server sent to the phone.</summary>
		public string LastSms (string phone)
		{
			string code = null;
			// The last matching line wins, and the code is its last word. With no SMS to that
			// phone, the result is null.
			foreach (string line in File.ReadAllLines (Server.SmsLog))
				if (line.StartsWith ("SMS to " + phone + ": "))
					code = line.Substring (line.LastIndexOf (' ') + 1);
			return code;
		}

		/// <summary>How many times the server recorded this line.</summary>
		public int Requests (string record)
		{
			return Server.Records.Count (r => r == record);
		}

		public void UseForCore ()
		{
			// Init runs after MAIN_LINK is set, so the configuration is built from the new URL.
			Configuration.MAIN_LINK = Url;
			Configuration.Init ();
		}

		public void Dispose () { Server.Dispose (); }
	}

	/// <summary>
	/// DBManager's connection and Configuration are static, so tests using them must not run in
	/// parallel.
	/// </summary>
	[CollectionDefinition ("core", DisableParallelization = true)]
	public class CoreCollection
	{
	}
}
