/*
 * Exercises the core catalog queries on a database filled per test. The constructor creates the
 * tables with the controllers' own create queries and inserts categories and vendors directly. It
 * then loads goods, variants and pictures through SyncParser as a sync delivers them. The tests
 * read that data back through the good, basket, category, vendor, delivery and payment controllers
 * and compare names, prices and ids. The core collection keeps these tests from running at the
 * same time as other classes in it, since the database and settings are reached through static
 * members.
 */
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Evlelor.Core;
using Evlelor.Core.Categories;
using Evlelor.Core.Goods;
using Xunit;

namespace Evlelor.Tests
{
	// [C10] goods, [C11] basket, [C12] categories, [C13] vendors, [C14] deliveries, [C15] payments,
	// in tables made by the controllers' own create queries, the goods stored by the sync.
	[Collection ("core")]
	public class CatalogTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this setup runs before every test.
		/// </summary>
		public CatalogTests ()
		{
			Platform.Install (GetType ().Name);
			foreach (string query in new[] { GoodController.createTableQuery, GoodController.createVariantsTableQuery, GoodController.createPicturesTableQuery,
				CategoryController.createTableQuery, CategoryController.createCategory2VendorTableQuery, VendorController.createTableQuery,
				Basket.createTableQuery, DeliveryController.createTableQuery, PaymentController.createTableQuery })
				DBManager.Execute (query);
			// The weight column is added before the sync rows that carry weight are parsed.
			DBMetaManager.AddColumn ("goodvariant", "weight", "integer");
			// Category tree: 1 sits under parent 0, 2 under 1, 3 under 2, and 4 has a NULL parent.
			DBManager.Execute ("INSERT INTO category (idCategory, idCategoryParent, name) VALUES (1, 0, 'Чай'), (2, 1, 'Зелёный'), (3, 2, 'Улун'), (4, NULL, 'Кофе')");
			DBManager.Execute ("INSERT INTO vendor (idVendor, name) VALUES (1, 'Ахмад'), (2, 'Тесс')");
			// Vendor 1 is linked to category 2 and vendor 2 to category 3, which the per-category
			// vendor lists read.
			DBManager.Execute ("INSERT INTO category2vendor (idCategory2Vendor, idCategory, idVendor) VALUES (1, 2, 1), (2, 3, 2)");
			// Every field comes as a string under an insert list; variant 10 has no price of its
			// own, and picture 2 arrives before picture 1.
			new SyncParser ().ParseJson ((JsonObject)JsonValue.Parse (@"{""good"": {""insert"": [
				{""idGood"": ""1"", ""name"": ""Сенча"", ""description"": ""Крупный лист"", ""price"": ""100"", ""idCategory"": ""2"", ""idVendor"": ""1""},
				{""idGood"": ""2"", ""name"": ""Те Гуань Инь"", ""description"": ""Улун"", ""price"": ""300"", ""idCategory"": ""3"", ""idVendor"": ""2""},
				{""idGood"": ""3"", ""name"": ""Ассам"", ""description"": ""Чёрный"", ""price"": ""200"", ""idCategory"": ""1"", ""idVendor"": ""1""}]},
				""goodvariant"": {""insert"": [
				{""idGoodVariant"": ""10"", ""idGood"": ""1"", ""variantName"": ""50 г"", ""weight"": ""50""},
				{""idGoodVariant"": ""11"", ""idGood"": ""1"", ""variantName"": ""100 г"", ""price"": ""180"", ""weight"": ""100""}]},
				""picture"": {""insert"": [{""idPicture"": ""2"", ""idGood"": ""1"", ""pictureUrl"": ""b.png""}, {""idPicture"": ""1"", ""idGood"": ""1"", ""pictureUrl"": ""a.png""}]}}"));
		}

		static IEnumerable<string> Names (IEnumerable<Good> goods)
		{
			// Projects goods to names so whole lists can be compared in order.
			return goods.Select (g => g.Name);
		}

		[Fact]
		public void GoodsAreListedByCategoryVendorAndLevelInPages ()
		{
			Assert.Equal (new[] { "Сенча" }, Names (GoodController.GetList (2, 0)));
			Assert.Equal (new[] { "Ассам", "Сенча" }, Names (GoodController.GetList (0, 1)));
			Assert.Empty (GoodController.GetList (0, 0));
			// The third argument changes which subcategory goods join category 1's own Ассам: with
			// 2 it is Сенча from category 2, with 3 Те Гуань Инь from category 3, never both.
			Assert.Equal (new[] { "Ассам", "Сенча" }, Names (GoodController.GetList (1, 0, 2)));
			Assert.Equal (new[] { "Ассам", "Те Гуань Инь" }, Names (GoodController.GetList (1, 0, 3)));
			// The four-argument form pages the list; these arguments give the single good Сенча,
			// and the count for the same first two arguments is 2.
			Assert.Equal (new[] { "Сенча" }, Names (GoodController.GetList (1, 2, 1, 1)));
			Assert.Equal (2, GoodController.GetListCount (1, 2));
			Assert.Equal (0, GoodController.GetListCount (0, 2));
			Assert.Equal (300, GoodController.GetGood (2).Price);

			// SortIndex is static, so the finally puts it back to 1 before other tests list goods;
			// index 3 puts Сенча (100) before Ассам (200).
			GoodController.GetGoodsSortDictionary ();
			GoodController.SortIndex = 4;
			try {
				Assert.Equal (new[] { "Ассам", "Сенча" }, Names (GoodController.GetList (0, 1)));
				GoodController.SortIndex = 3;
				Assert.Equal (new[] { "Сенча", "Ассам" }, Names (GoodController.GetList (0, 1)));
			} finally {
				GoodController.SortIndex = 1;
			}
		}

		[Fact]
		public void GoodsAreFoundByTheirLowerCaseNameOrDescription ()
		{
			// Search matches parts of name or description in lower case: сенч finds Сенча by name,
			// чёрн finds Ассам by its description.
			Assert.Equal (new[] { "Сенча" }, Names (GoodController.SearchGoods ("сенч", 0)));
			Assert.Equal (new[] { "Ассам" }, Names (GoodController.SearchGoods ("чёрн", 0)));
			// A query with an apostrophe returns nothing without failing, and an empty query
			// returns no goods.
			Assert.Empty (GoodController.SearchGoods ("o'clock", 0));
			Assert.Empty (GoodController.SearchGoods (string.Empty, 0));
		}

		[Fact]
		public void VariantsTakeTheGoodsPriceUnlessTheirOwnAndOfferTheirOptions ()
		{
			// Variant 10 has no price of its own and takes its good's 100; variant 11 keeps its
			// own 180.
			GoodVariant small = GoodController.GetGoodVariant (10);
			Assert.Equal (100, small.Price);
			Assert.Equal ("Сенча", small.Good.Name);
			Assert.Equal (180, GoodController.GetGoodVariant (11).Price);
			Assert.Equal (new Dictionary<int, string> { { 10, "50 г" }, { 11, "100 г" } }, GoodController.GetVariantsDictionary (1));

			// With the last flag true, every variant's weight follows a leading Выбрать entry with
			// id 0. With false and nothing chosen only that entry remains. Once variant 11 is
			// chosen for weight, its 100 is offered.
			var options = GoodController.GetVariantsOptionDomain (1, "weight", new Dictionary<string, int> (), true);
			Assert.Equal (new[] { "Выбрать", "50", "100" }, options.Select (o => o.Name));
			Assert.Equal (new[] { 0, 10, 11 }, options.Select (o => o.Id));
			Assert.Equal (new[] { "Выбрать" }, GoodController.GetVariantsOptionDomain (1, "weight", new Dictionary<string, int> (), false).Select (o => o.Name));
			var chosen = GoodController.GetVariantsOptionDomain (1, "weight", new Dictionary<string, int> { { "weight", 11 } }, false);
			Assert.Equal (new[] { "Выбрать", "100" }, chosen.Select (o => o.Name));

			// a.png comes first although b.png was inserted first, so the order is not insertion
			// order.
			Assert.Equal (new[] { "a.png", "b.png" }, GoodController.GetPictureUrls (1));

			// An apostrophe in the name and a fractional price both survive the insert and the
			// read-back.
			GoodController.InsertGoodVariant (new GoodVariant (GoodController.GetGood (3)) { Id = 12, Name = "Assam O'Clock", Price = 99.5 });
			GoodVariant inserted = GoodController.GetGoodVariant (12);
			Assert.Equal ("Assam O'Clock", inserted.Name);
			Assert.Equal (99.5, inserted.Price);
		}

		[Fact]
		public void BasketAddsToAnExistingLineAndTotalsTheGoods ()
		{
			Good sencha = GoodController.GetGood (1);
			Basket.PutToBasket (new GoodVariant (sencha));
			// Putting the good's default variant twice merges into one line: 1 + 2 = 3.
			Basket.PutToBasket (new GoodVariant (sencha), 2);
			Basket.PutToBasket (new GoodVariant (GoodController.GetGood (3)));
			Basket.PutToBasket (GoodController.GetGoodVariant (11));

			List<BasketItem> items = Basket.GetBusketItems ();
			Assert.Equal (new[] { 3, 1, 1 }, items.Select (i => i.Number));
			Assert.Equal ("100 г", items [2].GoodVariant.Name);
			Assert.Equal (180, items [2].GoodVariant.Price);
			Assert.Equal (100, items [0].GoodVariant.Price);
			// Total 680 = 3 × 100 + 200 + 180.
			Assert.Equal (680, Basket.GetTotalPrice ());

			// Deleting the 180 line leaves 500; setting the first line to 1 gives 100 + 200 = 300.
			Basket.DeleteItem (items [2].Id);
			Assert.Equal (500, Basket.GetTotalPrice ());
			Basket.ChangeItemNumber (items [0].Id, 1);
			Assert.Equal (300, Basket.GetTotalPrice ());
			Basket.Clear ();
			Assert.Empty (Basket.GetBusketItems ());
			Assert.Equal (0, Basket.GetTotalPrice ());
		}

		[Fact]
		public void CategoriesWithoutGoodsAreHiddenUnlessAskedFor ()
		{
			// Кофе has no goods, so it appears only when the third argument is true.
			Assert.Equal (new[] { "Чай" }, CategoryController.GetList (0, 0).Select (c => c.Name));
			Assert.Equal (new[] { "Чай", "Кофе" }, CategoryController.GetList (0, 0, true).Select (c => c.Name));
			Assert.Equal (new[] { "Зелёный" }, CategoryController.GetList (1, 0).Select (c => c.Name));
			Assert.Equal (new[] { "Улун" }, CategoryController.GetList (0, 2).Select (c => c.Name));
			Assert.Equal (1, CategoryController.GetCategory (2).IdCategoryParent);
			// A missing id gives null rather than an exception.
			Assert.Null (CategoryController.GetCategory (9));
		}

		[Fact]
		public void VendorsAreListedForACategory ()
		{
			Assert.Equal (new[] { "Ахмад", "Тесс" }, VendorController.GetList (0).Select (v => v.Name));
			// Only Тесс is linked to category 3; GetDictionary for category 2 gives just Ахмад.
			Assert.Equal (new[] { "Тесс" }, VendorController.GetList (3).Select (v => v.Name));
			Assert.Equal ("Тесс", VendorController.GetVendor (2).Name);
			Assert.Null (VendorController.GetVendor (9));
			Assert.Equal (new Dictionary<int, string> { { 1, "Ахмад" } }, VendorController.GetDictionary (2));
		}

		[Fact]
		public void CashIsOfferedOnlyForDeliveryInMoscow ()
		{
			// Deliveries and payments are inserted here because the constructor leaves those
			// tables empty.
			DBManager.Execute ("INSERT INTO delivery (idDelivery, name, price) VALUES (1, 'Доставка по Москве', 300), (2, 'Доставка по России', 700.5)");
			DBManager.Execute ("INSERT INTO payment (idPayment, name) VALUES (1, 'Оплата наличными курьеру'), (2, 'Оплата картой')");
			Assert.Equal (new[] { "Доставка по Москве", "Доставка по России" }, DeliveryController.GetDeliveryList ().Select (d => d.Name));
			Delivery russia = DeliveryController.GetDelivery (2);
			Assert.Equal (700.5, russia.Price);
			Assert.Null (DeliveryController.GetDelivery (9));

			// Cash to the courier is offered only with delivery 1: delivery 2 gets just the card
			// payment, and a null delivery gets both.
			Assert.Equal (2, PaymentController.GetPaymentList (DeliveryController.GetDelivery (1)).Count);
			Assert.Equal (new[] { "Оплата картой" }, PaymentController.GetPaymentList (russia).Select (p => p.Name));
			Assert.Equal (2, PaymentController.GetPaymentList (null).Count);
			Assert.Equal ("Оплата картой", PaymentController.GetPayment (2).Name);
		}
	}
}
