// Stand-in for an Android device: installs the app from its attributes and manifest, launches it,
// then reads commands, one a line, from standard input and prints the screen after each. The app's
// own console output goes to <data>/logcat.txt, as an app's log does on a device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
	public static class Program
	{
		const string Usage = "usage: AndroidDevice --data <folder> [--activity <class>] [--network off]";

		public static int Main (string[] args)
		{
			string data = null, activity = null;
			bool network = true;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args [i]) {
				case "--data": data = args [i + 1]; break;
				case "--activity": activity = args [i + 1]; break;
				case "--network": network = args [i + 1] != "off"; break;
				default: Console.Error.WriteLine (Usage); return 2;
				}
			}
			if (data == null) {
				Console.Error.WriteLine (Usage);
				return 2;
			}

			Directory.CreateDirectory (data);
			// The device is set up for Russian, as its users' phones are.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo ("ru-RU");
			TextWriter screen = Console.Out;
			var logcat = new StreamWriter (Path.Combine (data, "logcat.txt"), true) { AutoFlush = true };
			Console.SetOut (TextWriter.Synchronized (logcat));

			AndroidHost.NetworkConnected = network;
			AndroidHost.Install (FindApp (), data);
			AndroidHost.Launch (activity);
			// A splash screen may wait a second before anything moves.
			AndroidHost.WaitIdle (1200);

			string line;
			while ((line = Console.In.ReadLine ()) != null) {
				line = line.Trim ();
				if (line.Length == 0 || line.StartsWith ("#"))
					continue;
				screen.WriteLine ("> " + line);
				if (line == "quit")
					break;
				try {
					string message = Run (Tokens (line), line);
					if (message != null)
						screen.WriteLine (message);
				} catch (Exception e) {
					screen.WriteLine ("error: " + e.Message);
				}
				AndroidHost.WaitIdle ();
				screen.Write (Screen.Render (true));
				screen.WriteLine ();
				screen.Flush ();
			}
			Environment.Exit (0);
			return 0;
		}

		/// <summary>The app: the assembly beside the device whose ResourceDesigner says IsApplication.</summary>
		static Assembly FindApp ()
		{
			foreach (string file in Directory.GetFiles (AppContext.BaseDirectory, "*.dll")) {
				Assembly assembly;
				try {
					assembly = Assembly.LoadFrom (file);
				} catch (BadImageFormatException) {
					continue;
				}
				var designer = assembly.GetCustomAttributesData ().FirstOrDefault (a => a.AttributeType == typeof (ResourceDesignerAttribute));
				if (designer != null && designer.NamedArguments.Any (a => a.MemberName == "IsApplication" && (bool)a.TypedValue.Value))
					return assembly;
			}
			throw new InvalidOperationException ("No app beside the device");
		}

		static string Run (List<string> t, string line)
		{
			string rest = string.Join (" ", t.Skip (1));
			switch (t [0]) {
			case "screen":
				return null;
			case "tap":
				return OnView (t, "click", v => v.HasOnClickListeners, v => v.PerformClick ());
			case "touch":
				return OnView (t, "touch", v => v.HasOnTouchListeners, v => v.DispatchTouch ());
			case "type": {
					var field = (TextView)Screen.Find (t [1], 1);
					foreach (char c in string.Join (" ", t.Skip (2)))
						AndroidHost.Post (() => field.Text += c);
					return null;
				}
			case "date": {
					var picker = (DatePicker)Screen.Find (t [1], 1);
					DateTime date = DateTime.ParseExact (t [2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
					AndroidHost.Post (() => picker.DateTime = date);
					return null;
				}
			case "rate": {
					var bar = (RatingBar)Screen.Find (t [1], 1);
					AndroidHost.Post (() => bar.Rating = float.Parse (t [2], CultureInfo.InvariantCulture));
					return null;
				}
			case "dialog": {
					Dialog dialog = Screen.Dialogs ().LastOrDefault (d => d.Buttons.Any (b => b.Key == rest));
					if (dialog == null)
						return "error: no dialog with a button " + rest;
					AndroidHost.Post (() => dialog.PressButton (rest));
					return null;
				}
			case "choose": {
					Dialog dialog = Screen.Dialogs ().LastOrDefault (d => d.Items != null);
					if (dialog == null)
						return "error: no dialog with items";
					AndroidHost.Post (() => dialog.ChooseItem (int.Parse (t [1]) - 1));
					return null;
				}
			case "back":
				AndroidHost.Post (() => {
					Dialog dialog = Screen.Dialogs ().LastOrDefault ();
					if (dialog != null) {
						if (dialog.Cancelable)
							dialog.Cancel ();
					} else if (AndroidHost.CurrentActivity != null) {
						AndroidHost.CurrentActivity.OnKeyDown (Keycode.Back, new KeyEvent (KeyEventActions.Down, Keycode.Back));
					}
				});
				return null;
			case "key":
				if (t [1] != "menu")
					return "error: no key " + t [1];
				AndroidHost.Post (() => {
					if (Screen.Dialogs ().Count == 0)
						AndroidHost.CurrentActivity.OnKeyDown (Keycode.Menu, new KeyEvent (KeyEventActions.Down, Keycode.Menu));
				});
				return null;
			case "push": {
					var intent = new Intent ("com.google.android.c2dm.intent.RECEIVE");
					foreach (string pair in t.Skip (1)) {
						int eq = pair.IndexOf ('=');
						intent.PutExtra (pair.Substring (0, eq), pair.Substring (eq + 1));
					}
					AndroidHost.SendBroadcast (intent);
					return null;
				}
			case "notification": {
					KeyValuePair<int, Notification> last;
					lock (AndroidHost.Notifications) {
						last = AndroidHost.Notifications.LastOrDefault ();
						if (last.Value == null)
							return "error: no notification";
						if (last.Value.AutoCancel)
							AndroidHost.Notifications.Remove (last);
					}
					AndroidHost.Post (() => last.Value.ContentIntent.Send ());
					return null;
				}
			case "boot":
				// This stub delivers BOOT_COMPLETED to the running app whenever the command is
				// given. On a device the broadcast comes only after a reboot, to a freshly started
				// process.
				AndroidHost.SendBroadcast (new Intent ("android.intent.action.BOOT_COMPLETED"));
				return null;
			case "location":
				AndroidHost.SendLocation (double.Parse (t [1], CultureInfo.InvariantCulture), double.Parse (t [2], CultureInfo.InvariantCulture));
				return null;
			case "network":
				AndroidHost.NetworkConnected = t [1] == "on";
				return null;
			case "signin":
				return AndroidHost.SignIn (t [1] == "cancel" ? null : rest) ? null : "error: no sign-in page";
			case "waitfor": {
					// The text as written, quotes kept, but for the seconds at its end.
					double seconds;
					string text = line.Substring (t [0].Length).Trim ();
					if (t.Count > 2 && double.TryParse (t [t.Count - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						text = text.Substring (0, text.LastIndexOf (' '));
					else
						seconds = 10;
					DateTime until = DateTime.UtcNow.AddSeconds (seconds);
					while (!Screen.Render (false).Contains (text)) {
						if (DateTime.UtcNow > until)
							return "timeout: " + text;
						Thread.Sleep (50);
					}
					return null;
				}
			case "wait":
				Thread.Sleep (int.Parse (t [1]));
				return null;
			default:
				return "error: unknown command " + t [0];
			}
		}

		/// <summary>Acts on the n-th view with the id, or the nearest ancestor that handles the event, as touch does.</summary>
		static string OnView (List<string> t, string what, Func<View, bool> handles, Action<View> act)
		{
			View view = Screen.Find (t [1], t.Count > 2 ? int.Parse (t [2]) : 1);
			while (view != null && !handles (view))
				view = view.Parent as View;
			if (view == null)
				return "error: nothing handles a " + what + " on " + t [1];
			AndroidHost.Post (() => act (view));
			return null;
		}

		/// <summary>Splits a command line at spaces; double quotes keep spaces in a word.</summary>
		static List<string> Tokens (string line)
		{
			var tokens = new List<string> ();
			var current = new StringBuilder ();
			bool quoted = false, any = false;
			foreach (char c in line) {
				if (c == '"') {
					quoted = !quoted;
					any = true;
				} else if (c == ' ' && !quoted) {
					if (any)
						tokens.Add (current.ToString ());
					current.Clear ();
					any = false;
				} else {
					current.Append (c);
					any = true;
				}
			}
			if (any)
				tokens.Add (current.ToString ());
			return tokens;
		}
	}
}
