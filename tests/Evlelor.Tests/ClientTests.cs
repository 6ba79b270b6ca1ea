/*
 * Tests the core client layer without a device. It covers ClientService fields with their change
 * event and their saving and reloading through Preferences. It also covers registration, the
 * RemoteBusinessService calls against the fixture server, the review prompt of IMarketingStrategy,
 * and Configuration.Init. Calls that report through a callback become plain results through
 * Platform.Await. Server effects are read from server.Server.Records and polled with
 * Platform.Eventually when they arrive later. Static settings are put back in finally blocks where
 * later tests could see them changed.
 */
using System.Collections.Generic;
using System.Linq;
using Evlelor.App;
using Evlelor.Core;
using Xunit;

namespace Evlelor.Tests
{
	// [C18] Preferences and ClientService, [C19] RemoteBusinessService against the server stand-in,
	// [C21] the review prompt, [C22] Configuration.Init.
	[Collection ("core")]
	public class ClientTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;

		public ClientTests (ServerFixture server)
		{
			this.server = server;
			// xUnit creates the class for each test, so the platform is installed and the core
			// pointed at the fixture server before every test.
			Platform.Install (GetType ().Name);
			server.UseForCore ();
		}

		[Fact]
		public void ClientFieldsAreAnnouncedSavedAndLoadedBack ()
		{
			var announced = new List<ClientFields> ();
			// The handler collects announced fields and is removed in finally so the static event
			// keeps nothing from this test.
			ClientService.UpdateFieldHandler handler = (field, value) => announced.Add (field);
			ClientService.AfterClientFieldUpdate += handler;
			try {
				ClientService.ClientId = 42;
				ClientService.Signature = "sig";
				ClientService.ClientName = "Иван";
				ClientService.ClientBalance = 150;
				ClientService.ClientStatus = 0;
				ClientService.ClientRegStatus = ClientRegStatus.CARD_CONFIRMATION;
				ClientService.CleintRegistrationStep = 3;
				ClientService.SkipRegistrationForm = true;
			} finally {
				ClientService.AfterClientFieldUpdate -= handler;
			}
			// Subset checks only that these five fields were among those announced.
			Assert.Subset (new HashSet<ClientFields> (announced), new HashSet<ClientFields> { ClientFields.ID, ClientFields.SIGNATURE, ClientFields.NAME, ClientFields.BALANCE, ClientFields.STATUS });
			// ClientStatus reads 1 although 0 was set.
			Assert.Equal (1, ClientService.ClientStatus);
			// The id is kept in permanent defaults as the string "42".
			Assert.Equal ("42", IPlatformUtility.Instance.GetPermanentDefaultString ("ID"));

			// With OnUpdateFromPreferences on, these changes are not saved: Preferences.Load
			// brings back Иван, 150 and CARD_CONFIRMATION.
			ClientService.OnUpdateFromPreferences = true;
			ClientService.ClientName = "Пётр";
			ClientService.ClientBalance = 0;
			ClientService.ClientRegStatus = ClientRegStatus.REGISTERED;
			ClientService.OnUpdateFromPreferences = false;
			Preferences.Load ();

			Assert.Equal (42, ClientService.ClientId);
			Assert.Equal ("sig", ClientService.Signature);
			Assert.Equal ("Иван", ClientService.ClientName);
			Assert.Equal (150, ClientService.ClientBalance);
			Assert.Equal (ClientRegStatus.CARD_CONFIRMATION, ClientService.ClientRegStatus);
			Assert.Equal (3, ClientService.CleintRegistrationStep);
			Assert.True (ClientService.SkipRegistrationForm);
		}

		[Fact]
		public void RegistrationIsNeededWithoutIdOrSignatureAndTheFormWhileUnnamedOrUnfinished ()
		{
			// A fresh install needs registration; an id alone is not enough, so both id and
			// signature must be set.
			Assert.True (ClientService.ShouldRegisterClient ());
			Assert.Equal ("New Guest", ClientService.ClientName);
			ClientService.ClientId = 5;
			Assert.True (ClientService.ShouldRegisterClient ());
			ClientService.Signature = "s";
			Assert.False (ClientService.ShouldRegisterClient ());

			// The form shows while the name is the default "New Guest", and again for IN_PROGRESS
			// and CARD_CONFIRMATION, but not for PRIVACY_POLICY.
			Assert.True (ClientService.ShouldShowRegistrationForm);
			ClientService.ClientName = "Иван";
			Assert.False (ClientService.ShouldShowRegistrationForm);
			ClientService.ClientRegStatus = ClientRegStatus.IN_PROGRESS;
			Assert.True (ClientService.ShouldShowRegistrationForm);
			ClientService.ClientRegStatus = ClientRegStatus.CARD_CONFIRMATION;
			Assert.True (ClientService.ShouldShowRegistrationForm);
			ClientService.ClientRegStatus = ClientRegStatus.PRIVACY_POLICY;
			Assert.False (ClientService.ShouldShowRegistrationForm);

			// Client id 5 shows up zero-padded to six digits as 000005.
			Assert.Contains ("код купона 000005 ", ClientService.GeneratePromoCode ());
		}

		[Fact]
		public void RegistrationSavesTheCardAndMarksTheFirstPresentUsedForTheDevicesNextCard ()
		{
			var progress = new List<int> ();
			bool finished = false;
			ClientService.DeviceToken = "token-1";
			// progress receives the reported steps and finished receives the success flag.
			ClientService.RegisterClient (progress.Add, ok => finished = ok);
			Assert.True (finished);
			Assert.False (ClientService.ShouldRegisterClient ());
			Assert.StartsWith ("7700", ClientService.ClientNumber);
			Assert.Equal (ClientService.Signature, IPlatformUtility.Instance.GetPermanentDefaultString ("SIGNATURE"));
			// The first present, action 1, is not counted as used for the card just made.
			Assert.Equal (0, ActionController.GetActionUsageCount (1));

			// Registering again from the same device counts action 1 once, so the next card does
			// not get the first present again.
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			Assert.Equal (1, ActionController.GetActionUsageCount (1));
		}

		[Fact]
		public void UnreachableServerOrAnUnreadableOrRefusingReplyFailsTheCall ()
		{
			// Nothing listens on a free port, so ClientRegister both returns false and reports
			// false, and no id is stored.
			RemoteBusinessService.MAIN_LINK = "http://127.0.0.1:" + Platform.FreePort ();
			bool? finished = null;
			Assert.False (RemoteBusinessService.ClientRegister (null, ok => finished = ok));
			Assert.False (finished);
			Assert.True (ClientService.ShouldRegisterClient ());
			Assert.False (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientName ("Иван", done)));
			// CheckPhone and ConfirmRecoverySMS map a failed connection to their ERROR values.
			Assert.Equal (RemoteBusinessService.CheckPhoneResult.ERROR, Platform.Await<RemoteBusinessService.CheckPhoneResult> (done => RemoteBusinessService.CheckPhone ("+7 (916) 000-00-00", done)));
			Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.ERROR, Platform.Await<RemoteBusinessService.ConfirmRecoverySMSResult> (done => RemoteBusinessService.ConfirmRecoverySMS ("1234", done)));

			// Under /images the server answers with a reply the client cannot read, which also
			// fails the calls.
			RemoteBusinessService.MAIN_LINK = server.Url + "/images";
			Assert.False (RemoteBusinessService.ClientRegister (null, null));
			Assert.False (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientName ("Иван", done)));

			RemoteBusinessService.MAIN_LINK = server.Url;
			// Sending registration to the info URL gets a refusing reply; the path is put back in
			// finally because the field is static.
			RemoteBusinessService.CLIENT_REGISTER_URL = RemoteBusinessService.CLIENT_GET_INFO_URL;
			try {
				Assert.False (RemoteBusinessService.ClientRegister (null, null));
			} finally {
				RemoteBusinessService.CLIENT_REGISTER_URL = "/action/client/registration.php";
			}
		}

		[Fact]
		public void ClientUpdatesReachTheServerAndComeBack ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			string number = ClientService.ClientNumber;
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientName ("Иван Петров", done)));
			Assert.Equal ("Иван Петров", ClientService.ClientName);
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientEmail ("ivan@example.ru", done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientBirthdate (new System.DateTime (1990, 5, 1), done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientPrivacyPolicy (done)));
			Assert.Equal (1, ClientService.AllowSMS);

			// Name and number are blanked only locally, so GetClientInfoFromServer has to bring
			// them back; it completes later, so the test polls.
			ClientService.OnUpdateFromPreferences = true;
			ClientService.ClientName = string.Empty;
			ClientService.ClientNumber = string.Empty;
			ClientService.OnUpdateFromPreferences = false;
			ClientService.GetClientInfoFromServer ();
			Platform.Eventually (() => ClientService.ClientNumber == number);
			Platform.Eventually (() => ClientService.ClientName == "Иван Петров");

			string phone = ClientService.ClientPhone;
			// The server refuses updates for the unknown id 999, and the stored phone stays as it
			// was.
			ClientService.ClientId = 999;
			Assert.False (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientName ("Никто", done)));
			Assert.False (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientPhone ("+7 (916) 555-00-09", done)));
			Assert.Equal (phone, ClientService.ClientPhone);
		}

		[Fact]
		public void SmsCodeConfirmsThePhone ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientPhone ("+7 (916) 555-00-01", done)));
			Assert.Equal ("+7 (916) 555-00-01", ClientService.ClientPhone);
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.RequestSMS (done)));
			string code = server.LastSms ("+7 (916) 555-00-01");
			// Asking for the SMS again sends the same code.
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.RequestSMS (done)));
			Assert.Equal (code, server.LastSms ("+7 (916) 555-00-01"));

			// The wrong code is any four digits other than the code sent, so the refusal does not
			// hinge on its value.
			Assert.False (Platform.Await<bool> (done => RemoteBusinessService.ConfirmSMS (code == "1111" ? "2222" : "1111", done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.ConfirmSMS (code, done)));
		}

		/// <summary>A card whose phone is confirmed, then a new client on another device.</summary>
		string CardWithConfirmedPhone (string phone)
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientName ("Анна", done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.UpdateClientPhone (phone, done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.RequestSMS (done)));
			Assert.True (Platform.Await<bool> (done => RemoteBusinessService.ConfirmSMS (server.LastSms (phone), done)));
			string number = ClientService.ClientNumber;
			// This second ClientRegister gives the device a new card; the first card's number is
			// returned so recovery can bring it back.
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			return number;
		}

		static RemoteBusinessService.ConfirmRecoverySMSResult Confirm (string code)
		{
			// Wraps ConfirmRecoverySMS so each attempt reads as one call with its result.
			return Platform.Await<RemoteBusinessService.ConfirmRecoverySMSResult> (done => RemoteBusinessService.ConfirmRecoverySMS (code, done));
		}

		[Fact]
		public void RecoveryMovesTheCardAndMapsEachRefusal ()
		{
			const string phone = "+7 (916) 555-00-02";
			string number = CardWithConfirmedPhone (phone);
			// An unknown phone gets NOT_FOUND at both steps; confirming before any recovery
			// request gives OLD_CLIENT_NOT_FOUND.
			Assert.Equal (RemoteBusinessService.CheckPhoneResult.NOT_FOUND, Platform.Await<RemoteBusinessService.CheckPhoneResult> (done => RemoteBusinessService.CheckPhone ("+7 (916) 555-00-99", done)));
			Assert.Equal (RemoteBusinessService.CheckPhoneResult.OK, Platform.Await<RemoteBusinessService.CheckPhoneResult> (done => RemoteBusinessService.CheckPhone (phone, done)));
			Assert.Equal (RemoteBusinessService.RequestRecoverySMSResult.NOT_FOUND, Platform.Await<RemoteBusinessService.RequestRecoverySMSResult> (done => RemoteBusinessService.RequestRecoverySMS ("+7 (916) 555-00-99", done)));
			Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.OLD_CLIENT_NOT_FOUND, Confirm ("1234"));

			Assert.Equal (RemoteBusinessService.RequestRecoverySMSResult.OK, Platform.Await<RemoteBusinessService.RequestRecoverySMSResult> (done => RemoteBusinessService.RequestRecoverySMS (phone, done)));
			string code = server.LastSms (phone);
			string wrong = code == "1111" ? "2222" : "1111";
			// Three wrong codes each give INVALID_CODE; after them even the right code gets
			// MANY_ATTEMPTS.
			for (int i = 0; i < 3; i++)
				Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.INVALID_CODE, Confirm (wrong));
			Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.MANY_ATTEMPTS, Confirm (code));

			// A zero lifetime expires each new code at once; the five minutes are restored because
			// the server is shared by the class.
			server.Server.RecoveryCodeLifetime = System.TimeSpan.Zero;
			try {
				Assert.Equal (RemoteBusinessService.RequestRecoverySMSResult.OK, Platform.Await<RemoteBusinessService.RequestRecoverySMSResult> (done => RemoteBusinessService.RequestRecoverySMS (phone, done)));
				Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.CODE_EXPIRED, Confirm (server.LastSms (phone)));
			} finally {
				server.Server.RecoveryCodeLifetime = System.TimeSpan.FromMinutes (5);
			}

			// After a fresh request the right code gives OK, and the old card's number and the
			// name Анна come back.
			Assert.Equal (RemoteBusinessService.RequestRecoverySMSResult.OK, Platform.Await<RemoteBusinessService.RequestRecoverySMSResult> (done => RemoteBusinessService.RequestRecoverySMS (phone, done)));
			Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.OK, Confirm (server.LastSms (phone)));
			ClientService.GetClientInfoFromServer ();
			Platform.Eventually (() => ClientService.ClientNumber == number && ClientService.ClientName == "Анна");

			ClientService.ClientId = 999;
			// With the unknown id 999 the confirmation gives NEW_CLIENT_NOT_FOUND.
			Assert.Equal (RemoteBusinessService.ConfirmRecoverySMSResult.NEW_CLIENT_NOT_FOUND, Confirm ("1234"));
		}

		[Fact]
		public void SharesGradesAndPollAnswersAreRecordedByTheServer ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			int id = ClientService.ClientId;
			// These calls return nothing; the test waits for the poll end record and only then
			// checks the share and grade records.
			RemoteBusinessService.SocialNetworkShare (RemoteBusinessService.SocialNetworkName.VK, RemoteBusinessService.SocialNetworkShareType.Application);
			RemoteBusinessService.SocialNetworkShare (RemoteBusinessService.SocialNetworkName.Facebook, RemoteBusinessService.SocialNetworkShareType.News, 2);
			RemoteBusinessService.ClientResponse (7, 4);
			var answer = Platform.Await<System.Json.JsonObject> (done => RemoteBusinessService.UploadAnswer (1, 2, done));
			Assert.Equal ("ok", (string)answer ["status"]);
			// A second answer to question 1 is refused with status error.
			var refused = Platform.Await<System.Json.JsonObject> (done => RemoteBusinessService.UploadAnswer (1, 3, done));
			Assert.Equal ("error", (string)refused ["status"]);
			RemoteBusinessService.EndInterview (1);
			Platform.Eventually (() => server.Server.Records.Contains ("poll end client=" + id + " poll=1"));
			// An Application share without an object id records an empty objectId.
			Assert.Contains ("share client=" + id + " network=VK objectType=Application objectId=", server.Server.Records);
			Assert.Contains ("share client=" + id + " network=Facebook objectType=News objectId=2", server.Server.Records);
			Assert.Contains ("response client=" + id + " idLog=7 grade=4", server.Server.Records);
			Assert.Contains ("answer client=" + id + " question=1 answer=2", server.Server.Records);
		}

		/// <summary>
		/// Records the prompt texts in place of the store step, so Start can be checked without
		/// opening a store.
		/// </summary>
		class RecordingStrategy : IMarketingStrategy
		{
			public readonly List<string> Prompts = new List<string> ();

			protected override void GoToStore (string titleText, string messageText, string okButton, string cancelButton, string destStr)
			{
				Prompts.Add (titleText + "|" + messageText + "|" + okButton + "|" + cancelButton);
			}
		}

		[Fact]
		public void ReviewIsAskedOnlyWhenShownAndTheGradeReachesTheThreshold ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			// UpdateData fills the constants table, whose show_review and review_data rows are
			// edited below.
			DataUpdateUtil.UpdateData ();
			var strategy = new RecordingStrategy ();
			// Grade 3 prompts nothing and grade 4 prompts once, so with this data the threshold is
			// 4.
			strategy.Start (3);
			Assert.Empty (strategy.Prompts);
			strategy.Start (4);
			Assert.Equal (new[] { "Спасибо за оценку!|Оцените нас в AppStore|Оценить|Позже" }, strategy.Prompts);

			// With show_review off, or review_data not valid JSON, even grade 5 adds no prompt,
			// leaving the single earlier one.
			DBManager.Execute ("UPDATE constants SET value = '0' WHERE key = 'show_review'");
			strategy.Start (5);
			DBManager.Execute ("UPDATE constants SET value = '1' WHERE key = 'show_review'");
			DBManager.Execute ("UPDATE constants SET value = 'not json' WHERE key = 'review_data'");
			strategy.Start (5);
			Assert.Single (strategy.Prompts);
		}

		[Fact]
		public void InitTakesTheAddressesFromTheLinkAndTheModeFromTheConfiguration ()
		{
			Configuration.MAIN_LINK = "http://127.0.0.1:1";
			Configuration.CONFIGURATION_MODE = ConfigurationMode.UPLOAD_CONTENT_MODE;
			try {
				// Init builds the addresses from MAIN_LINK: the feed adds the sync path and
				// db_version, the filtered feed adds idClient, and the reachability host drops the
				// scheme.
				Configuration.Init ();
				Assert.Equal ("http://127.0.0.1:1", RemoteBusinessService.MAIN_LINK);
				Assert.Equal ("http://127.0.0.1:1/feed/sync/changedFilteredData.php?db_version=", SyncParser.FEED_URL);
				Assert.Equal ("http://127.0.0.1:1/feed/sync/changedFilteredData.php?db_version={0}&idClient={1}", SyncParser.FILTERED_FEED_URL);
				// UPLOAD_CONTENT_MODE turns UPLOAD_DB_MODE on and sets the localized word to
				// кассиру.
				Assert.True (Configuration.UPLOAD_DB_MODE);
				Assert.Equal ("кассиру", Localization.str_официанту);
				Assert.Equal ("127.0.0.1:1", Configuration.REACHIBILITY_SERVER);
			} finally {
				// The mode settings are static, so they are put back in finally for the tests that
				// follow.
				Configuration.CONFIGURATION_MODE = ConfigurationMode.PRODUCTION;
				Configuration.UPLOAD_DB_MODE = false;
			}
		}
	}
}
