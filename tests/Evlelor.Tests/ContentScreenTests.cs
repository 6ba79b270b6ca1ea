/*
 * Drives the app on a Device through text commands such as key, tap, touch, back, location and
 * waitfor. Each command returns a dump of the resulting screen, in which the tests search for view
 * ids and their texts. RegisteredFixture provides a server that already has a registered client.
 * Started opens a device on that server, while Relaunch points a device at a given URL. The number
 * after a view id in a tap picks a list item, counting from 1. Each test disposes its device in a
 * using block.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Evlelor.Tests
{
	// [A12] actions, [A13] news, [A14] presents, [A16] shops with [A21] location, [A17] info, [A20] back key,
	// [A22] pictures, [A23] the bundled content: on the device.
	public class ContentScreenTests : IClassFixture<RegisteredFixture>
	{
		/// <summary>
		/// Provides Started, Relaunch, Url and the per-resource request counters.
		/// </summary>
		readonly RegisteredFixture server;

		public ContentScreenTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void ActionDetailsShowTheirDatesTheFullTextOnTouchAndTheUseButtonByItsRules ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				// The actions list must show these four entries in this order.
				Assert.Matches ("Счастливые часы(.|\n)*Бизнес-ланч(.|\n)*Кофе с собой(.|\n)*Подарок за регистрацию", device.Do ("tap menu_button_actions"));
				string details = device.Do ("tap actionName 1");
				// The validity period is shown as two lines, a from date and a to date.
				Assert.Contains ("#actionReadyMessage \"с 01.01.16\\nпо 31.12.30\"", details);
				Assert.Contains ("#actionsDescriptionLabel \"Скидка 20% с 15 до 17\"", details);
				// Each touch on the details switches between the short description and the full
				// text, as the second touch shows by bringing the short one back.
				Assert.Contains ("#actionsDescriptionLabel \"Скидка 20% на все меню с 15 до 17 часов по будним дням.\"", device.Do ("touch actionsDetails"));
				Assert.Contains ("#actionsDescriptionLabel \"Скидка 20% с 15 до 17\"", device.Do ("touch actionsDetails"));
				string barcode = device.Do ("tap activateActionButton");
				Assert.Contains ("#info \"Предъявите кассиру, чтобы воспользоваться акцией\"", barcode);
				// The QR payload is compared as one whole semicolon-separated string.
				Assert.Contains ("QR_CODE \"7700000000001;ACTION;2\"]", barcode);
				device.Do ("back");
				// back closes the barcode screen, and the details' own back button then returns to
				// the list.
				Assert.Contains ("ActionListView", device.Do ("tap backFromActionDetailButton"));
				// The second and third entries show no use button.
				Assert.DoesNotContain ("#activateActionButton", device.Do ("tap actionName 2"));
				device.Do ("back");
				Assert.DoesNotContain ("#activateActionButton", device.Do ("tap actionName 3"));
				device.Do ("back");
				string present = device.Do ("tap actionName 4");
				// The fourth entry has an empty ready message, yet it still shows the use button.
				Assert.Contains ("#actionReadyMessage\n", present);
				Assert.Contains ("#activateActionButton \"Воспользоваться\"", present);
			}
		}

		[Fact]
		public void NewsDetailsShowTheDateAndWeekdayAndTheFullTextOnTouch ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				device.Do ("tap menu_button_news");
				string details = device.Do ("tap NewsListDetailsLabel 2");
				Assert.Contains ("#newsDate \"20.05.16\"", details);
				Assert.Contains ("#newsDay \"пятница\"", details);
				Assert.Contains ("#newsText \"Попробуйте новые блюда\"", details);
				Assert.Contains ("#newsText \"Шеф-повар подготовил новое весеннее меню.\"", device.Do ("touch newsDetails"));
				// The back button returns to the list, which is confirmed by a weekday label shown
				// in it.
				Assert.Contains ("#NewsListDetailsDayLabel \"среда\"", device.Do ("tap backBtn"));
			}
		}

		[Fact]
		public void PresentsOpenFromTheMenuAndShowTheirDetails ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				string list = device.Do ("tap menu_button_presents");
				Assert.Contains ("#presentListItemTitleView \"Кофе в подарок\"", list);
				Assert.Contains ("#presentListItemPriceTextView \"500\"", list);
				string details = device.Do ("tap presentListItemTitleView 2");
				Assert.Contains ("#presentName \"Скидка 10%\"", details);
				Assert.Contains ("#presentPrice \"500\"", details);
				Assert.Contains ("#presentDescription \"Скидка 10% на весь счет в обмен на баллы.\"", details);
				Assert.Contains ("PresentListView", device.Do ("tap backButton"));
			}
		}

		[Fact]
		public void ShopsShowTheirDistanceFromTheLocationAndOpenTheMapAndTheCall ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				// Until a location is given, the shop list shows no distance at all.
				Assert.DoesNotContain ("#shopDistance", device.Do ("tap menu_button_row2"));
				// After a location arrives, the nearby shop shows kilometres with a comma decimal
				// and the shop in another city shows ∞.
				string list = device.Do ("location 55.7520 37.6175");
				Assert.Contains ("#shopDistance \"0,8км\"", list);
				Assert.Contains ("#shopDistance \"∞\"", list);
				// A second location updates the distances in the list.
				Assert.Contains ("#shopDistance \"0,1км\"", device.Do ("location 55.7580 37.6095"));

				string details = device.Do ("tap shopName 2");
				Assert.Contains ("#shopAddress \"Светланская ул., 1, ежедневно с 11 до 22\"", details);
				Assert.Contains ("#shopDistance \"∞\"", details);
				// The map opens a geo URI whose query holds the shop's coordinates with eight
				// decimals.
				Assert.Contains ("[opened] android.intent.action.VIEW geo:0,0?q=43.11550000,131.88550000", device.Do ("tap shopSite"));
				Assert.Contains ("[opened] android.intent.action.CALL tel:+74232123456", device.Do ("tap phoneBtn"));
				Assert.Contains ("ShopListView", device.Do ("tap exitBtn"));
			}
		}

		[Fact]
		public void InfoShowsItsTextAndOpensTheMadeInLink ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				Assert.Contains ("#infoWebView html \"<div style=\"color:white; font-family: arial;\"><p>Evlelor — программа лояльности", device.Do ("tap menu_button_info"));
				Assert.Contains ("[opened] android.intent.action.VIEW http://made-in.example/evlelor", device.Do ("tap madeInButton"));
			}
		}


		[Fact]
		public void ListPicturesAreDownloadedIntoTheFilesFolderAndTakenFromThereAtTheNextStart ()
		{
			string data;
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				device.Do ("tap menu_button_news");
				data = device.Data;
				// Pictures download in the background, so both the files and the images are
				// polled. Splitting the dump on the image marker into 3 parts means the marker
				// occurs twice.
				Platform.Eventually (() => File.Exists (Path.Combine (data, "Documents", "img", "news1.png")) && File.Exists (Path.Combine (data, "Documents", "img", "news2.png")));
				Platform.Eventually (() => device.Do ("screen").Split ("#NewsListImageView [image 200x200]").Length == 3);
			}
			// Counted before the restart. An equal count at the end shows that the second start
			// read the picture from the folder.
			int requests = server.Requests ("image news1.png");
			// The new Device reuses the first device's data folder, so it starts on the same
			// files.
			using (var device = new Device (server.Url, data)) {
				// The restarted app first shows the interview question dialog, which back
				// dismisses.
				device.Do ("waitfor [dialog] Как часто вы у нас бываете?");
				device.Do ("back");
				device.Do ("key menu");
				device.Do ("tap menu_button_news");
				device.Do ("waitfor #NewsListImageView [image 200x200]");
			}
			Assert.Equal (requests, server.Requests ("image news1.png"));
		}

		[Fact]
		public void AStartWithoutTheServerShowsTheBundledContent ()
		{
			// Nothing listens on a free port. The app must still open the menu with no dialog and
			// show the registered name and only the bundled action.
			using (Device device = server.Relaunch ("http://127.0.0.1:" + Platform.FreePort ())) {
				string screen = device.Do ("key menu");
				Assert.DoesNotContain ("[dialog]", screen);
				Assert.Contains ("#MenuTextViewRow11 \"" + Registration.Name + "\"", screen);
				string actions = device.Do ("tap menu_button_actions");
				Assert.Contains ("#actionName \"Подарок за регистрацию\"", actions);
				Assert.DoesNotContain ("Счастливые часы", actions);
			}
		}

		[Fact]
		public void BackReturnsThroughTheScreensAndLeavesTheAppFromTheCard ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				device.Do ("tap menu_button_news");
				device.Do ("tap NewsListDetailsLabel 1");
				Assert.Contains ("NewsListView", device.Do ("back"));
				Assert.Contains ("CardView", device.Do ("back"));
				// From the card, one more back leaves the app, which the dump shows as no
				// activity.
				Assert.Contains ("(no activity)", device.Do ("back"));
			}
		}
	}
}
