/*
 * Checks what the app does on start, on a device session. It covers the card layout after launch
 * and first-start registration with its stored preferences and server records. It also covers
 * retrying against a server that comes up late, the splash hand-off, the offline warning and the
 * outdated-version prompt. Most tests use the shared RegisteredFixture server. The retry test
 * starts its own LoyaltyServer.Server on a free port, and the outdated test runs a ServerOn
 * fixture over an edited copy of data.json.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Evlelor.Tests
{
	// [A1] launch, [A2] first-start registration, [A3] sync, [A4] version check, [A10] card, [A24] splash: on the device.
	public class AppStartTests : IClassFixture<RegisteredFixture>
	{
		readonly RegisteredFixture server;

		public AppStartTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void LaunchShowsTheClientsCardUnderTheMenu ()
		{
			using (Device device = server.Relaunch ()) {
				// After Relaunch an interview question covers the card, so back dismisses it
				// before the layout is read.
				device.Do ("waitfor Как часто вы у нас бываете?");
				string screen = device.Do ("back");
				// The exact nesting is asserted: the card sits in contentView inside the main
				// activity's layout.
				Assert.Contains ("[MainActivity]\n  RelativeLayout\n    RelativeLayout #contentView\n      CardView", screen);
				Assert.Contains ("#clientNumber \"7700000000001\"", screen);
				Assert.Contains ("#clientName \"" + Registration.Name + "\"", screen);
				Assert.Contains ("#clientBalance \"0 баллов\"", screen);
				Assert.Contains ("MenuView #menu", screen);
				Assert.Contains ("Button #btn_showhide_menu", screen);
			}
		}

		[Fact]
		public void FirstStartRegistersTheCardSyncsAndStoresTheDeviceToken ()
		{
			// A Device with no data folder starts as a fresh install and goes through
			// registration.
			using (var device = new Device (server.Url)) {
				string screen = device.Do ("waitfor НАЧАТЬ РЕГИСТРАЦИЮ");
				// The returned text carries the loading dialog as a "* dialog:" event line, so the
				// sync ran on the way to the registration screen.
				Assert.Contains ("* dialog: Идет загрузка данных | Пожалуйста, подождите...", screen);
				// Registration is read back from the shared preferences file in the device's data
				// folder: a positive ID and a 32-digit lowercase hex SIGNATURE.
				string prefs = File.ReadAllText (Path.Combine (device.Data, "shared_prefs", "permanent_defaults.xml"));
				Assert.Matches ("<string name=\"ID\">[1-9][0-9]*</string>", prefs);
				// The ID is pulled out so that only this client's server records are matched.
				string id = System.Text.RegularExpressions.Regex.Match (prefs, "name=\"ID\">([0-9]+)<").Groups [1].Value;
				Assert.Matches ("<string name=\"SIGNATURE\">[0-9a-f]{32}</string>", prefs);
				Assert.Contains ("update client=" + id + " appVersion=20160111", server.Server.Records);
				// The device token update is polled for, and only its APA91b prefix is checked.
				Platform.Eventually (() => server.Server.Records.Any (r => r.StartsWith ("update client=" + id + " androidDeviceToken=APA91b")));
			}
		}

		[Fact]
		public void UnreachableServerIsRetriedAndTheUnusedFirstPresentOpened ()
		{
			// Nothing listens on the free port yet, so the first registration attempt fails and
			// the registration dialog appears.
			int port = Platform.FreePort ();
			using (var device = new Device ("http://127.0.0.1:" + port)) {
				device.Do ("waitfor [dialog] Регистрация");
				// The late server runs on that same port with the bundled data.json and the
				// fixture's folder; OK in the dialog retries and now reaches it.
				using (var late = new LoyaltyServer.Server (port, Path.Combine (System.AppContext.BaseDirectory, "data.json"), server.Folder)) {
					late.Start ();
					device.Do ("dialog OK");
					device.Do ("waitfor НАЧАТЬ РЕГИСТРАЦИЮ");
					// Back leaves the registration screen and shows the first-present action
					// opened for the new client.
					string screen = device.Do ("back");
					Assert.Contains ("ActionDetailsView", screen);
					Assert.Contains ("#actionsNameLabel \"Подарок за регистрацию\"", screen);
				}
			}
		}

		// [A24]
		[Fact]
		public void SplashScreenOpensTheMainActivityAndLeaves ()
		{
			using (var device = new Device (server.Url, null, "--activity", "SplashScreen")) {
				string screen = device.Do ("screen");
				// The event lines must come in this order: the splash starts, finishes, and then
				// the main activity starts.
				Assert.Matches ("\\* activity: SplashScreen\n\\* finished: SplashScreen\n\\* activity: MainActivity\n", screen);
				Assert.Contains ("[MainActivity]", screen);
			}
		}

		[Fact]
		public void NoNetworkAtLaunchWarnsAndShowsTheCard ()
		{
			// With --network off the warning dialog and the card show, but no loading dialog, so
			// no sync is attempted.
			using (var device = new Device (server.Url, null, "--network", "off")) {
				string screen = device.Do ("screen");
				Assert.Contains ("[dialog] Предупреждение\n  Отсутствует подключение к сети Интернет. Вам будут доступны не все функции приложения", screen);
				Assert.Contains ("CardView", screen);
				Assert.DoesNotContain ("Идет загрузка данных", screen);
			}
		}

		[Fact]
		public void AnOutdatedAppIsAskedToUpdateAndOkOpensTheLink ()
		{
			// The copied data raises the minimum allowed version from 20150101 to 20170101, above
			// the 20160111 the app reports, so the app counts as outdated.
			string data = Path.Combine (server.Folder, "outdated.json");
			File.WriteAllText (data, File.ReadAllText (Path.Combine (System.AppContext.BaseDirectory, "data.json"))
				.Replace ("\"adroid_version_min_allowed\": \"20150101\"", "\"adroid_version_min_allowed\": \"20170101\""));
			// The edited data gets its own ServerOn fixture, disposed together with the device.
			using (var newer = new ServerOn (data))
			using (var device = new Device (newer.Url)) {
				device.Do ("waitfor Версия приложения устарела");
				string screen = device.Do ("dialog OK");
				// OK opens the store page through a VIEW intent with the market link.
				Assert.Contains ("[opened] android.intent.action.VIEW market://details?id=com.garlenex.renrorex.android", screen);
			}
		}

		/// <summary>
		/// ServerOn exists to reach ServerFixture's constructor that takes a data file.
		/// </summary>
		class ServerOn : ServerFixture
		{
			public ServerOn (string dataFile) : base (dataFile) { }
		}
	}
}
