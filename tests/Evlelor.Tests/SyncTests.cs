/*
 * Tests that sync feeds from the fixture's server, or JSON handed straight to SyncParser, land in
 * SQLite as expected. Through DataUpdateUtil.UpdateData they check the version bump, the events
 * raised, the in-progress flag and the second run that finds nothing new. Through ParseJson they
 * check schema, insert, update and delete handling and the lower-case index columns of goods.
 * Several tests start from db_version "1" and assume no feed has been applied yet.
 */
using System.Json;
using Evlelor.Core;
using Evlelor.Core.Goods;
using Xunit;

namespace Evlelor.Tests
{
	// [C3] SyncParser and DataUpdateUtil: the feed applied to SQLite.
	[Collection ("core")]
	public class SyncTests : IClassFixture<ServerFixture>
	{
		readonly ServerFixture server;

		/// <summary>
		/// xUnit builds a new instance for each test, so this setup runs before every test: the
		/// platform is installed under the class name, then pointed at the fixture's server.
		/// </summary>
		public SyncTests (ServerFixture server)
		{
			this.server = server;
			Platform.Install (GetType ().Name);
			server.UseForCore ();
		}

		/// <summary>
		/// The cast throws unless the top-level JSON value is an object.
		/// </summary>
		static void Apply (string json)
		{
			new SyncParser ().ParseJson ((JsonObject)JsonValue.Parse (json));
		}

		[Fact]
		public void UpdateDataAppliesTheClientsFeedOnceAndRaisesTheEvents ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			int started = 0, finished = 0, notUpdated = 0;
			System.EventHandler<DataUpdateStartedEvent> onStarted = (s, e) => started++;
			System.EventHandler<DataUpdateFinishedEvent> onFinished = (s, e) => finished++;
			System.EventHandler<DataUpdateFinishedEvent> onNotUpdated = (s, e) => notUpdated++;
			// The handlers are added through the type name, so they are shared across tests; the
			// finally block removes them so later tests don't count into these locals.
			EventsHandler.OnDataUpdateStarted += onStarted;
			EventsHandler.OnDataUpdateFinished += onFinished;
			EventsHandler.OnDataNotUpdate += onNotUpdated;
			try {
				DataUpdateUtil.UpdateData ();
				Assert.Equal ("3", Constants.GetStringConstant ("db_version"));
				Assert.Equal ("Я пользуюсь картой гостя Evlelor!", Constants.GetStringConstant ("share_text_default"));
				Assert.Equal ("4", DBManager.GetScalar ("SELECT count(*) FROM action"));
				Assert.Equal (1, started);
				Assert.Equal (1, finished);

				// Once the database is at version 3, a second call raises only the not-updated
				// event, and the finished count stays at 1.
				DataUpdateUtil.UpdateData ();
				Assert.Equal (1, notUpdated);
				Assert.Equal (1, finished);
			} finally {
				EventsHandler.OnDataUpdateStarted -= onStarted;
				EventsHandler.OnDataUpdateFinished -= onFinished;
				EventsHandler.OnDataNotUpdate -= onNotUpdated;
			}
		}

		[Fact]
		public void AFeedAskedWithAWrongSignatureChangesNothing ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			// Replacing the signature the registration stored makes the server answer this request
			// with no usable feed.
			ClientService.Signature = "forged";
			new SyncParser ().Import (ClientService.ClientId);
			Assert.Equal ("1", Constants.GetStringConstant ("db_version"));
			// No news table means the feed's schema part never ran.
			Assert.False (DBMetaManager.IsTableExists ("news"));
		}

		[Fact]
		public void UnreachableServerLeavesTheDatabaseAsItWas ()
		{
			// Nothing is expected to listen on a port the platform reports as free, so the request
			// fails and the version stays at "1".
			SyncParser.FEED_URL = "http://127.0.0.1:" + Platform.FreePort () + "/feed/sync/changedFilteredData.php?db_version=";
			new SyncParser ().Import ();
			Assert.Equal ("1", Constants.GetStringConstant ("db_version"));
		}

		[Fact]
		public void AFeedThatCannotBeReadIsNotTakenAsAppliedAndComesAgainWhole ()
		{
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			string feed = SyncParser.FILTERED_FEED_URL;
			// An image served as the feed cannot be parsed, so UpdateData throws part-way. The URL
			// is restored before the retry below.
			SyncParser.FILTERED_FEED_URL = server.Url + "/images/feed.png?db_version={0}&idClient={1}";
			try {
				Assert.ThrowsAny<System.Exception> (() => DataUpdateUtil.UpdateData ());
			} finally {
				SyncParser.FILTERED_FEED_URL = feed;
			}
			// The flag left set after the failure makes the next run fetch and apply the whole
			// feed, ending at version 3 and clearing the flag.
			Assert.True (IPlatformUtility.Instance.GetDefaultBool ("DBUpdateInProcess"));
			DataUpdateUtil.UpdateData ();
			Assert.Equal ("3", Constants.GetStringConstant ("db_version"));
			Assert.False (IPlatformUtility.Instance.GetDefaultBool ("DBUpdateInProcess"));
		}

		[Fact]
		public void ParseJsonAppliesTheSchemaInsertsUpdatesAndDeletes ()
		{
			// The __meta columns create the news table. Ids come both as strings and as numbers,
			// and a JSON null becomes SQL NULL. Quotes, newlines and backslashes must come through
			// unchanged.
			Apply (@"{""__meta"": {""insert"": [
				{""table"": ""news"", ""column"": ""idNews"", ""type"": ""integer"", ""isKey"": ""1"", ""defaultValue"": """"},
				{""table"": ""news"", ""column"": ""name"", ""type"": ""text"", ""isKey"": ""0"", ""defaultValue"": """"},
				{""table"": ""news"", ""column"": ""body"", ""type"": ""text"", ""isKey"": ""0"", ""defaultValue"": """"}]},
				""news"": {""insert"": [{""idNews"": ""1"", ""name"": ""Первая"", ""body"": ""Текст\nс \\ чертой""}, {""idNews"": 2, ""name"": ""It's \""ours\"""", ""body"": null}]}}");
			Assert.Equal (new[] { "Первая", "It's \"ours\"" }, DBManager.GetStringList ("SELECT name FROM news ORDER BY idNews"));
			Assert.Equal ("0", DBManager.GetScalar ("SELECT count(body) FROM news WHERE idNews = 2"));
			Assert.Equal ("Текст\nс \\ чертой", DBManager.GetScalar ("SELECT body FROM news WHERE idNews = 1"));

			// Updates are keyed by id. Only the columns given change, so row 2 keeps its name.
			Apply (@"{""news"": {""update"": {""1"": {""name"": ""Новая"", ""body"": null}, ""2"": {""body"": ""Путь C:\\меню""}}}}");
			Assert.Equal ("0", DBManager.GetScalar ("SELECT count(body) FROM news WHERE idNews = 1"));
			Assert.Equal ("Новая", DBManager.GetScalar ("SELECT name FROM news WHERE idNews = 1"));
			Assert.Equal ("Путь C:\\меню", DBManager.GetScalar ("SELECT body FROM news WHERE idNews = 2"));

			// Deleting the meta column "news.name" leaves the query runnable, but no row holds a
			// name afterwards.
			Apply (@"{""news"": {""delete"": [{""idNews"": ""2""}]}, ""__meta"": {""delete"": [{""column"": ""news.name""}]}}");
			Assert.Equal ("1", DBManager.GetScalar ("SELECT idNews FROM news"));
			Assert.Equal ("0", DBManager.GetScalar ("SELECT count(name) FROM news"));
		}

		[Fact]
		public void GoodVariantColumnsAreMappedAndIndexFieldsKeptInLowerCase ()
		{
			// This feed has no __meta part, so the tables come from the controller's own create
			// statements.
			DBManager.Execute (GoodController.createTableQuery);
			DBManager.Execute (GoodController.createVariantsTableQuery);
			Apply (@"{""good"": {""insert"": [{""idGood"": ""1"", ""name"": ""Чай ЗЕЛЁНЫЙ"", ""description"": ""Крупный Лист"", ""price"": ""120.5""}]},
				""goodvariant"": {""insert"": [{""idGoodVariant"": ""10"", ""idGood"": ""1"", ""variantName"": ""100 г"", ""price"": ""130""}]}}");
			// nameIdx and descriptionIdx hold lower-cased copies, e.g. "Чай ЗЕЛЁНЫЙ" becomes "чай
			// зелёный". The feed's variantName is read back as the variant's Name.
			Assert.Equal ("чай зелёный", DBManager.GetScalar ("SELECT nameIdx FROM good"));
			Assert.Equal ("крупный лист", DBManager.GetScalar ("SELECT descriptionIdx FROM good"));
			Assert.Equal ("100 г", GoodController.GetGoodVariant (10).Name);

			// An update to name must refresh nameIdx too.
			Apply (@"{""good"": {""update"": {""1"": {""name"": ""Чай ЧЁРНЫЙ""}}}, ""goodvariant"": {""update"": {""10"": {""variantName"": ""200 г""}}}}");
			Assert.Equal ("чай чёрный", DBManager.GetScalar ("SELECT nameIdx FROM good"));
			Assert.Equal ("200 г", GoodController.GetGoodVariant (10).Name);
		}
	}
}
