using System.Linq;
using Xunit;

namespace Evlelor.Tests
{
	// [A15] sharing through the sign-in stand-in, recorded by the server: on the device.
	public class SharingTests : IClassFixture<RegisteredFixture>
	{
		/// <summary>
		/// Built once for the class, so the whole registration form runs only once and every test
		/// starts from the same registered data.
		/// </summary>
		readonly RegisteredFixture server;

		public SharingTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void NewsAndTheShareScreenArePostedAfterSigningInAndTheServerTold ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				device.Do ("tap menu_button_news");
				device.Do ("tap NewsListDetailsLabel 2");
				string dialog = device.Do ("tap shareVkBtn");
				Assert.Contains ("[dialog] Поделиться ВКонтакте", dialog);
				Assert.Contains ("#share_title \"Новое меню\"", dialog);
				Assert.Contains ("[sign-in] ВКонтакте https://oauth.vk.com/authorize", device.Do ("dialog Поделиться"));
				string posted = device.Do ("signin Иван");
				// After signing in as Иван, the post carries the news title and the app link, and
				// a thanks dialog follows.
				Assert.Contains ("* post POST https://api.vk.com/method/wall.post as Иван: message=Новое меню&attachments=http://evlelor.example/app", posted);
				Assert.Contains ("[dialog] Спасибо!", posted);
				device.Do ("dialog OK");
				// A second share of the same news after signing in; only the absence of printed
				// errors is checked.
				device.Do ("tap shareVkBtn");
				device.Do ("dialog Поделиться");
				device.Do ("back");

				device.Do ("key menu");
				device.Do ("tap menu_button_share");
				// The share screen posts at once as Иван, with no new sign-in step.
				Assert.Contains ("* post POST https://api.vk.com/method/wall.post as Иван: message=Я пользуюсь картой гостя Evlelor!\\n\\n При регистрации введи код купона 000001 ", device.Do ("tap VKShareButton"));
				device.Do ("dialog OK");
				device.Do ("tap facebookShareButton");
				// A cancelled Facebook sign-in must post nothing.
				Assert.DoesNotContain ("* post", device.Do ("signin cancel"));
				// This pause of over a second, as in Press, keeps the next tap from landing within
				// a second of the previous one.
				device.Do ("wait 1100");
				device.Do ("tap facebookShareButton");
				// Facebook has its own sign-in, here as Анна, separate from the VK one.
				Assert.Contains ("* post POST https://graph.facebook.com/me/feed as Анна: message=Я пользуюсь картой гостя Evlelor!", device.Do ("signin Анна"));
				device.Do ("wait 1100");
				device.Do ("tap VKShareButton");
				device.Do ("back");
				device.Do ("wait 1100");
				// After the earlier tap's dialog is closed with back, a further VK share still
				// ends in the thanks dialog.
				Assert.Contains ("[dialog] Спасибо!", device.Do ("tap VKShareButton"));
			}
			// Share reports reach the server in the background, so the test polls for the Facebook
			// one. The VK news record (objectId 2) and the VK application record (empty objectId)
			// are then checked directly.
			Platform.Eventually (() => server.Server.Records.Contains ("share client=1 network=Facebook objectType=Application objectId="));
			Assert.Contains ("share client=1 network=VK objectType=News objectId=2", server.Server.Records);
			Assert.Contains ("share client=1 network=VK objectType=Application objectId=", server.Server.Records);
		}
	}

	// [A18] push messages, [A19] the boot receiver, [A25] the points screen: on the device.
	public class PushTests : IClassFixture<RegisteredFixture>
	{
		readonly RegisteredFixture server;

		public PushTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void PointsPushShowsThePointsAndATapReturnsToTheCard ()
		{
			using (Device device = server.Started ()) {
				string points = device.Do ("push mact=points points=100 balance=100 \"contentText=Вам начислено 100 баллов\"");
				// A points push updates the card's main text and subtext in place and prints no
				// notification.
				Assert.Contains ("#MainText \"100\"", points);
				Assert.Contains ("#MainSubtext \"Вам начислено 100 баллов\"", points);
				Assert.DoesNotContain ("[notification]", points);
				// Tapping the main text shows the card with the balance from the push.
				Assert.Contains ("#clientBalance \"100 баллов\"", device.Do ("tap MainText"));
			}
		}

		[Fact]
		public void GradePushAsksForAGradeSendsItAndAHighOneAsksForAReview ()
		{
			using (Device device = server.Started ()) {
				Assert.Contains ("#rank_dialog_text1 \"Оцените обслуживание\"", device.Do ("push mact=response id=7 \"contentTitle=Визит\" \"contentText=Оцените визит\""));
				device.Do ("rate dialog_ratingbar 5");
				string review = device.Do ("tap rank_dialog_button");
				// A grade of 5 brings a thank-you dialog asking for a store review, and Оценить
				// opens the app's store page.
				Assert.Contains ("[dialog] Спасибо за оценку!\n  Оцените нас в Google Play\n  [Оценить] [Позже]", review);
				Assert.Contains ("[opened] android.intent.action.VIEW market://details?id=com.garlenex.renrorex.android", device.Do ("dialog Оценить"));
			}
			// The grade reaches the server in the background, so the test polls for its record.
			Platform.Eventually (() => server.Server.Records.Contains ("response client=1 idLog=7 grade=5"));
		}

		[Fact]
		public void PushesChangeTheCardAndTheActionsUsed ()
		{
			using (Device device = server.Started ()) {
				Assert.Contains ("[notification] Акция | Подарок получен", device.Do ("push mact=use_action id=1 count=1 \"contentTitle=Акция\" \"contentText=Подарок получен\""));
				// A client_update push rewrites the card's number, name and balance.
				string card = device.Do ("push mact=client_update name=Пётр number=7700000000099 balance=42");
				Assert.Contains ("#clientNumber \"7700000000099\"", card);
				Assert.Contains ("#clientName \"Пётр\"", card);
				Assert.Contains ("#clientBalance \"42 баллов\"", card);
				device.Do ("key menu");
				string actions = device.Do ("tap menu_button_actions");
				Assert.Contains ("Кофе с собой", actions);
				// After the use_action push, the actions list still shows Кофе с собой but no
				// longer Подарок за регистрацию.
				Assert.DoesNotContain ("Подарок за регистрацию", actions);
			}
		}

		[Fact]
		public void NotifiedPushesOpenTheirActionNewsAndPresent ()
		{
			using (Device device = server.Started ()) {
				// Back leaves no activity open, so the pushes that follow appear as notifications.
				// The notification command then opens the item each push names.
				Assert.Contains ("(no activity)", device.Do ("back"));
				Assert.Contains ("[notification] Акция | Счастливые часы", device.Do ("push mact=show_action id=2 \"contentTitle=Акция\" \"contentText=Счастливые часы\""));
				Assert.Contains ("#actionsNameLabel \"Счастливые часы\"", device.Do ("notification"));
				device.Do ("push mact=show_news id=1 \"contentTitle=Новость\" \"contentText=Веранда\"");
				Assert.Contains ("#newsName \"Открытие летней веранды\"", device.Do ("notification"));
				device.Do ("push mact=show_present id=1 \"contentTitle=Подарок\" \"contentText=Кофе\"");
				Assert.Contains ("#presentName \"Кофе в подарок\"", device.Do ("notification"));
			}
		}

		[Fact]
		public void BootStartsThePushService ()
		{
			using (Device device = server.Started ()) {
				string boot = device.Do ("boot");
				// The boot broadcast reaches GCMBootReceiver, and EvlelorIntentService is then
				// started with the same action.
				Assert.Contains ("* broadcast android.intent.action.BOOT_COMPLETED to GCMBootReceiver", boot);
				Assert.Contains ("* service EvlelorIntentService: android.intent.action.BOOT_COMPLETED", boot);
			}
		}
	}
}
