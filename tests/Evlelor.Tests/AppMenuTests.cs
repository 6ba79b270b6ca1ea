/*
 * Drives the app on a device session with text commands and checks the screen text each command
 * returns: the side menu and its items, the balance kept in step with server pushes, and the
 * barcode screens. Devices come from the shared RegisteredFixture through Started or Relaunch. For
 * the unregistered case a Device is built straight on the fixture's Url instead. Opening a menu
 * item closes the menu, so each further item is preceded by another "key menu". InterviewTests
 * reuses one data folder across two devices to check that a finished interview stays finished.
 */
using System.Linq;
using Xunit;

namespace Evlelor.Tests
{
	// [A9] the side menu, [A10] the card kept current, [A11] the barcode screens: on the device, for a registered client.
	public class AppMenuTests : IClassFixture<RegisteredFixture>
	{
		/// <summary>
		/// One fixture instance is built for the class and shared by its tests, so they all talk to
		/// the same server and its records.
		/// </summary>
		readonly RegisteredFixture server;

		public AppMenuTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void MenuShowsAndHidesAndItsItemsOpenTheirScreens ()
		{
			// The device is disposed at the end of the block, so each test runs its own session
			// against the shared server.
			using (Device device = server.Started ()) {
				// Before any menu key the actions button is absent, so the menu starts hidden.
				Assert.DoesNotContain ("#menu_button_actions", device.Do ("screen"));
				string menu = device.Do ("key menu");
				Assert.Contains ("#MenuTextViewRow11 \"" + Registration.Name + "\"", menu);
				Assert.Contains ("#MenuTextViewRow21 \"Баланс: 0 баллов\"", menu);
				// btn_showhide_menu toggles: this tap hides the menu the key opened, and the next
				// tap shows it again so its items can be tapped.
				Assert.DoesNotContain ("#menu_button_actions", device.Do ("tap btn_showhide_menu"));
				device.Do ("tap btn_showhide_menu");

				// The news button is missing from the actions screen because opening an item
				// closes the menu.
				string actions = device.Do ("tap menu_button_actions");
				Assert.Contains ("ActionListView", actions);
				Assert.Contains ("#actionName \"Счастливые часы\"", actions);
				Assert.DoesNotContain ("#menu_button_news", actions);
				device.Do ("key menu");
				Assert.Contains ("#NewsListDetailsLabel \"Открытие летней веранды\"", device.Do ("tap menu_button_news"));
				device.Do ("key menu");
				Assert.Contains ("#shareTextTextView \"Я пользуюсь картой гостя Evlelor!\"", device.Do ("tap menu_button_share"));
				device.Do ("key menu");
				Assert.Contains ("Evlelor — программа лояльности", device.Do ("tap menu_button_info"));
				device.Do ("key menu");
				Assert.Contains ("#shopName \"Evlelor на Тверской\"", device.Do ("tap menu_button_row2"));
				device.Do ("key menu");
				Assert.Contains ("CardView", device.Do ("tap RightPannelTextView1"));
				device.Do ("key menu");
				string pdf = device.Do ("tap menu_button_row3");
				Assert.Contains ("PDFView", pdf);
				// The PDF opens through a Google Docs viewer URL that wraps the fixture server's
				// /images/menu.pdf, so the expected url depends on server.Url.
				Assert.Contains ("#pdfWebView url http://docs.google.com/gview?embedded=true&url=" + server.Url + "/images/menu.pdf", pdf);
				device.Do ("key menu");
				// The phone item opens no screen; the device reports the CALL intent with the
				// number as a tel: URI.
				Assert.Contains ("[opened] android.intent.action.CALL tel:+74951234567", device.Do ("tap menu_button_row1"));
			}
		}

		[Fact]
		public void CardAndMenuFollowTheBalanceTheServerSends ()
		{
			using (Device device = server.Started ()) {
				// push hands the app a server message of type client_update carrying balance 250;
				// waitfor blocks until that text is on screen, so the check does not race the
				// message handling.
				device.Do ("push mact=client_update balance=250");
				Assert.Contains ("#clientBalance \"250 баллов\"", device.Do ("waitfor 250 баллов"));
				// The menu header must show the same 250 as the card.
				Assert.Contains ("#MenuTextViewRow21 \"Баланс: 250 баллов\"", device.Do ("key menu"));
			}
		}

		[Fact]
		public void BarcodesCarryTheCardTheOperationAndTheObject ()
		{
			using (Device device = server.Started ()) {
				device.Do ("key menu");
				string discount = device.Do ("tap menu_button_client_discount");
				Assert.Contains ("#info \"Предъявите кассиру для получения скидки\"", discount);
				// The code text joins card number, operation and object with semicolons: card
				// 7700000000001, PRESENT, object 1.
				Assert.Contains ("QR_CODE \"7700000000001;PRESENT;1\"]", discount);
				Assert.Contains ("CardView", device.Do ("tap backButton"));
				device.Do ("key menu");
				string points = device.Do ("tap menu_button_client_discount_event");
				Assert.Contains ("#info \"Предъявите кассиру для получения баллов\"", points);
				// The points code has SALE and an empty object field, so it ends in a bare
				// semicolon.
				Assert.Contains ("QR_CODE \"7700000000001;SALE;\"]", points);
			}
		}

		[Fact]
		public void AnUnregisteredClientIsSentToTheFormForADiscountButNotForPoints ()
		{
			// Built without Started, this device has no registered client and stops on the
			// registration start screen.
			using (var device = new Device (server.Url)) {
				device.Do ("waitfor НАЧАТЬ РЕГИСТРАЦИЮ");
				device.Do ("key menu");
				string discount = device.Do ("tap menu_button_client_discount");
				// Without a card the discount item leads back to registration instead of a
				// barcode.
				Assert.DoesNotContain ("BarcodeView", discount);
				Assert.Contains ("НАЧАТЬ РЕГИСТРАЦИЮ", discount);
				device.Do ("key menu");
				// The points item still shows a SALE code; only the ;SALE; tail is asserted,
				// leaving the card part unchecked.
				Assert.Contains (";SALE;\"]", device.Do ("tap menu_button_client_discount_event"));
			}
		}
	}

	// [A8] the interview after sync.
	public class InterviewTests : IClassFixture<RegisteredFixture>
	{
		readonly RegisteredFixture server;

		public InterviewTests (RegisteredFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void InterviewIsAskedQuestionByQuestionAndEndedAfterTheLast ()
		{
			string data;
			// The device saved after this block is reused below, so the interview answers must be
			// stored in its data folder.
			using (Device device = server.Relaunch ()) {
				device.Do ("waitfor [dialog] Как часто вы у нас бываете?");
				// choose marks an option in the open dialog, and dialog Ok submits it and brings
				// up the next question with its options.
				Assert.Contains ("2) Раз в месяц (chosen)", device.Do ("choose 2"));
				Assert.Contains ("[dialog] Понравилось ли вам обслуживание?\n  1) Да\n  2) Нет\n  [Ok]", device.Do ("dialog Ok"));
				device.Do ("choose 1");
				// After the last answer no dialog is left on screen.
				Assert.DoesNotContain ("[dialog]", device.Do ("dialog Ok"));
				// The poll end record is sent asynchronously, so the server records are polled
				// until it shows up.
				Platform.Eventually (() => server.Server.Records.Contains ("poll end client=1 poll=1"));
				data = device.Data;
			}
			// Answers are recorded by answer id, not by choice position: choice 2 of the first
			// question gave answer 2, while choice 1 of the second gave answer 3.
			Assert.Contains ("answer client=1 question=1 answer=2", server.Server.Records);
			Assert.Contains ("answer client=1 question=2 answer=3", server.Server.Records);
			// A new device on the same data folder starts the same install again; it shows the
			// card and no dialog, so a finished interview is not asked again.
			using (var device = new Device (server.Url, data)) {
				string screen = device.Do ("wait 500");
				Assert.Contains ("CardView", screen);
				Assert.DoesNotContain ("[dialog]", screen);
			}
		}
	}
}
