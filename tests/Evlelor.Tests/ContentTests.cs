/*
 * Checks the core controllers against the data that one registration and one full sync from
 * ServerFixture stored in the local database. The constructor reinstalls the platform, points the
 * core at the server, registers and syncs before every test, so each test starts from the same
 * stored rows. Tests that change static state, such as the news sort index, restore it in a
 * finally block.
 */
using System.Json;
using System.Linq;
using Evlelor.Core;
using Xunit;

namespace Evlelor.Tests
{
	// [C4] news, [C5] actions, [C6] presents, [C7] shops, [C8] interview, [C9] users: read from what the sync stored.
	[Collection ("core")]
	public class ContentTests : IClassFixture<ServerFixture>
	{
		public ContentTests (ServerFixture server)
		{
			Platform.Install (GetType ().Name);
			server.UseForCore ();
			Assert.True (RemoteBusinessService.ClientRegister (null, null));
			DataUpdateUtil.UpdateData ();
		}

		[Fact]
		public void NewsAreListedNewestFirstInPagesAndFoundById ()
		{
			// GetList(0) returns both news items with the newest first. GetList(1) returns one
			// item, and GetSubList(1, 1) returns the older one.
			Assert.Equal (new[] { "Открытие летней веранды", "Новое меню" }, NewsController.GetList (0).Select (n => n.Name));
			Assert.Single (NewsController.GetList (1));
			Assert.Equal ("Новое меню", NewsController.GetSubList (1, 1).Single ().Name);
			News news = NewsController.GetNews (2);
			Assert.Equal ("Попробуйте новые блюда", news.Subject);
			Assert.Equal (new System.DateTime (2016, 5, 20, 10, 0, 0), news.Date);
			Assert.EndsWith ("/images/news2_big.png", news.PictureBackgroundURL);
			// An unknown id gives null.
			Assert.Null (NewsController.GetNews (9));

			// The sort dictionary is fetched before the index is changed. With index 2 the older
			// item comes first, and the finally block restores index 1 for the other tests.
			NewsController.GetSortDictionary ();
			NewsController.SortIndex = 2;
			try {
				Assert.Equal ("Новое меню", NewsController.GetList (0).First ().Name);
			} finally {
				NewsController.SortIndex = 1;
			}
		}

		[Fact]
		public void ActionsAreOrderedByEndAndUsedUpOnesLeftOut ()
		{
			// Ids 2, 3 and 4 come first in order of their end, and id 1, whose stop date is null,
			// comes last.
			Assert.Equal (new[] { 2, 3, 4, 1 }, ActionController.GetList ().Select (a => a.IdAction));
			Action firstPresent = ActionController.GetAction (Action.SpecialType.first_present);
			Assert.Equal (1, firstPresent.IdAction);
			Assert.True (firstPresent.need_approve);
			Assert.Null (firstPresent.datetime_stop);
			Assert.True (ActionController.GetAction (4).ignore_action_button);
			Assert.False (ActionController.GetAction (3).need_approve);
			Assert.Equal (new System.DateTime (2030, 12, 31), ActionController.GetAction (2).datetime_stop);
			// No action of the bd_reminder kind was synced, so the lookup gives null.
			Assert.Null (ActionController.GetAction (Action.SpecialType.bd_reminder));

			// All four actions are allowed until usage counts are set. One use of action 1 removes
			// it, while five uses of action 2 leave it in the list.
			Assert.Equal (4, ActionController.GetAllowedList ().Count);
			ActionController.SetActionUsageCount (1, 1);
			ActionController.SetActionUsageCount (2, 5);
			Assert.Equal (1, ActionController.GetActionUsageCount (1));
			Assert.Equal (new[] { 2, 3, 4 }, ActionController.GetAllowedList ().Select (a => a.IdAction));
		}

		[Fact]
		public void UsageCountsAreTakenFromTheLogWhenASyncFinishes ()
		{
			// The log holds three action rows (one for id 1, two for id 2) and one present row.
			new SyncParser ().ParseJson ((JsonObject)JsonValue.Parse (@"{""log"": {""insert"": [
				{""idLog"": ""1"", ""actionType"": ""action"", ""idObject"": ""1""},
				{""idLog"": ""2"", ""actionType"": ""action"", ""idObject"": ""2""},
				{""idLog"": ""3"", ""actionType"": ""action"", ""idObject"": ""2""},
				{""idLog"": ""4"", ""actionType"": ""present"", ""idObject"": ""3""}]}}"));
			// Parsing alone does not change the counts.
			Assert.Equal (0, ActionController.GetActionUsageCount (1));

			// The data-update-finished event takes the counts from the log. Only action rows
			// count, which gives 1, 2, and 0 for id 3, whose only row is a present.
			EventsHandler.ReachedOnDataUpdateFinished (null);

			Assert.Equal (1, ActionController.GetActionUsageCount (1));
			Assert.Equal (2, ActionController.GetActionUsageCount (2));
			Assert.Equal (0, ActionController.GetActionUsageCount (3));
			Assert.Equal (new[] { 2, 3, 4 }, ActionController.GetAllowedList ().Select (a => a.IdAction));
		}

		[Fact]
		public void PresentsAreListedWithTheirKind ()
		{
			Assert.Equal (2, PresentController.GetList ().Count);
			// GetListExceptIds leaves out the ids it is given.
			Assert.Equal (new[] { 2 }, PresentController.GetListExceptIds (new[] { 1 }).Select (p => p.IdPresent));
			Present coffee = PresentController.GetPresent (1);
			Assert.Equal (150, coffee.price);
			Assert.Equal (Present.PresentType.PRESENT, coffee.current_type);
			Assert.Equal (Present.PresentType.DISCOUNT, PresentController.GetPresent (2).current_type);
		}

		[Fact]
		public void ShopsAreListedByCityWithTheirPlace ()
		{
			Assert.Equal (2, ShopController.GetList ().Count);
			Assert.Equal ("Evlelor на Тверской", ShopController.GetList ("Москва").Single ().Name);
			// A city name with a quote gives an empty list rather than an error.
			Assert.Empty (ShopController.GetList ("Орёл'"));
			Assert.Equal (new[] { 2 }, ShopController.GetListExceptIds (new[] { 1 }).Select (s => s.Id));
			Shop shop = ShopController.GetShop (2);
			Assert.Equal (43.1155, shop.LocationLatitude);
			Assert.Equal (131.8855, shop.LocationLongitude);
			Assert.Equal (new[] { "Москва", "Владивосток" }, ShopController.GetCityList ());
		}

		[Fact]
		public void InterviewAsksOnlyUnansweredQuestionsUntilAllAreAnswered ()
		{
			Interview interview = InterviewController.GetInterview ();
			Assert.Equal ("Ваше мнение", interview.Name);
			Assert.Equal (new[] { 1, 2 }, interview.Questions.Select (q => q.Id));
			Assert.Equal (new[] { "Каждую неделю", "Раз в месяц" }, interview.Questions [0].Answers.Select (a => a.Value));

			// SetAnswer takes a question id and an answer id. Each answered question leaves the
			// interview, and once both are answered GetInterview returns null.
			InterviewController.SetAnswer (1, 2);
			Assert.Equal (new[] { 2 }, InterviewController.GetInterview ().Questions.Select (q => q.Id));
			InterviewController.SetAnswer (2, 3);
			Assert.Null (InterviewController.GetInterview ());
			// Stored answers get the negative ids -1 and -2 and carry the current client's id.
			Assert.Equal (new[] { "-2", "-1" }, DBManager.GetStringList ("SELECT idPollClientAnswer FROM poll_client_answer ORDER BY idPollClientAnswer"));
			Assert.Equal (ClientService.ClientId.ToString (), DBManager.GetScalar ("SELECT idClient FROM poll_client_answer"));
		}

		[Fact]
		public void UsersAreReadWithTheirPosition ()
		{
			// The user table is created and filled directly here, and the second row has NULL
			// coordinates.
			DBManager.Execute (UserController.createTableQuery);
			DBManager.Execute ("INSERT INTO user VALUES (1, 'anna', 1, 100.5, 55.75, 37.61), (2, 'boris', 2, 0, NULL, NULL)");
			User anna = UserController.GetUser ("anna");
			Assert.Equal (55.75, anna.PosLat);
			Assert.Equal (37.61, anna.PosLon);
			Assert.Equal (100.5, anna.Balance);
			Assert.Equal (User.USER_TYPE.BANKRUPT, UserController.GetUser (2).Status);
			// NULL coordinates read as 0.
			Assert.Equal (0, UserController.GetUser (2).PosLat);
			// A login containing a quote finds no user rather than failing.
			Assert.Null (UserController.GetUser ("o'neil"));
			Assert.Equal (2, UserController.GetList ().Count);
			Assert.Equal ("boris", UserController.GetListExceptIds (new[] { 1 }).Single ().Login);
			Assert.Equal ("Банкрот", User.GetUserType (User.USER_TYPE.BANKRUPT));
		}
	}
}
