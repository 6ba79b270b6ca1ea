using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Evlelor.Tests
{
	/// <summary>The device stand-in as a child process on a data folder of its own, driven a command at a time.</summary>
	public sealed class Device : IDisposable
	{
		readonly Process process;
		readonly StringBuilder errors = new StringBuilder ();

		public Device (string mainLink, string data = null, params string[] options)
		{
			// With no folder given, the device gets a fresh one. Passing an earlier Data starts
			// again on the same files.
			Data = data ?? Platform.NewFolder ("device");
			var start = new ProcessStartInfo ("dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardInputEncoding = new UTF8Encoding (false),
				StandardOutputEncoding = Encoding.UTF8,
				WorkingDirectory = AppContext.BaseDirectory
			};
			start.ArgumentList.Add (Path.Combine (AppContext.BaseDirectory, "AndroidDevice.dll"));
			start.ArgumentList.Add ("--data");
			start.ArgumentList.Add (Data);
			foreach (string option in options)
				start.ArgumentList.Add (option);
			start.Environment ["EVLELOR_MAIN_LINK"] = mainLink;
			process = Process.Start (start);
			// Standard error arrives on another thread, hence the lock. It is collected so it can
			// be added to failure messages.
			process.ErrorDataReceived += (sender, e) => {
				lock (errors)
					errors.AppendLine (e.Data);
			};
			process.BeginErrorReadLine ();
		}

		public string Data { get; private set; }

		/// <summary>Runs a command and returns what the device printed for it; an error, a timeout or a crash fails the test.</summary>
		public string Do (string command)
		{
			process.StandardInput.WriteLine (command);
			process.StandardInput.Flush ();
			var output = new StringBuilder ();
			while (true) {
				Task<string> line = process.StandardOutput.ReadLineAsync ();
				// Each line of output may take up to 60 seconds.
				Assert.True (line.Wait (60000), "the device did not answer " + command + "\n" + output + errors);
				// The answer ends at the first empty line after some output, or when the process
				// closes its output. Empty lines before any output are skipped.
				if (line.Result == null || (line.Result.Length == 0 && output.Length > 0))
					break;
				output.AppendLine (line.Result);
			}
			string text = output.ToString ();
			Assert.False (text.Contains ("\nerror: ") || text.Contains ("\ntimeout: ") || text.Contains ("* crash: "), text + errors);
			return text;
		}

		/// <summary>Taps a button of the registration form as a person does: not twice within a second.</summary>
		public string Press (string id)
		{
			// 1100 ms is just over the one second the form waits between taps.
			Do ("wait 1100");
			return Do ("tap " + id);
		}

		public void Dispose ()
		{
			try {
				// The device is asked to quit first. If it has not exited after 10 seconds, it is
				// killed along with its child processes.
				process.StandardInput.WriteLine ("quit");
				process.StandardInput.Close ();
				process.WaitForExit (10000);
			} finally {
				if (!process.HasExited)
					process.Kill (true);
			}
		}
	}
}
