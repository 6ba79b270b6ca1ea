// Stand-in for the loyalty back end: `dotnet run --project stubs/LoyaltyServer -- --port 5080 [--data <file>]`.
using System;
using System.IO;
using System.Threading;

namespace LoyaltyServer
{
	public static class Program
	{
		public static int Main (string[] args)
		{
			int port = 5080;
			string dataFile = Path.Combine (AppContext.BaseDirectory, "data.json");
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args [i] == "--port")
					port = int.Parse (args [i + 1]);
				else if (args [i] == "--data")
					dataFile = args [i + 1];
				else {
					Console.Error.WriteLine ("usage: LoyaltyServer [--port 5080] [--data <file>]");
					return 2;
				}
			}
			using (var server = new Server (port, dataFile, Directory.GetCurrentDirectory ())) {
				server.Start ();
				Console.WriteLine ("Loyalty server stand-in on http://127.0.0.1:" + port + " with " + dataFile);
				Thread.Sleep (Timeout.Infinite);
			}
			return 0;
		}
	}
}
