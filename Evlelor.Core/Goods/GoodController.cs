/*
 * Builds SQL text for the good, goodVariant and picture tables by joining strings, runs it through
 * DBManager, and maps the rows into goods, variants, option lists, dictionaries or URL lists. List
 * queries share static ordering state: FIRST_ORDER_BY is a prefix and orderBy is set by SortIndex
 * from a table that GetGoodsSortDictionary builds, so that method must run before SortIndex is
 * assigned. Methods that read rows themselves lock DBManager.DBLocker around a command on the
 * shared connection. A SqliteException is printed and whatever was collected is returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Json;
using Mono.Data.Sqlite;
using System.Globalization;
using System.Data.Common;

namespace Evlelor.Core.Goods
{
	public class GoodController
	{
		/// <summary>
		/// The *Idx columns are what SearchGoods matches with LIKE, separate from the display
		/// columns.
		/// </summary>
		public static string createTableQuery = "CREATE TABLE good (" +
			"idGood integer primary key, available tinyint(1), url varchar(255), price decimal(10,2), currency varchar(45), " +
			"idCategory integer, pictureUrl varchar(255), pictureSmallUrl varchar(255), name text, description text, deliveryCost decimal(10,2), " +
			"vendorName varchar(255), idVendor integer, picture blob, pictureSmall blob, nameIdx text, descriptionIdx text, vendorNameIdx varchar(255), specOffer tinyint(1) DEFAULT 0);";

		public static string createVariantsTableQuery = "CREATE TABLE goodVariant (idGoodVariant integer primary key, idGood integer, name text, nameIdx text, price decimal(10,2) );";
		public static string createPicturesTableQuery = "CREATE TABLE `picture` (idPicture integer primary key, idGood integer, pictureUrl varchar(255))";

		/// <summary>
		/// These defaults equal entry 1 of GoodsOrderByDictionary, so lists sort by name before
		/// SortIndex is ever set.
		/// </summary>
		private static int sortIndex = 1;
		private static string orderBy = "name";

		private static System.Collections.Generic.SortedDictionary<int, string> GoodsSortDictionary;

		private static System.Collections.Generic.SortedDictionary<int, string> GoodsOrderByDictionary;
		/// <summary>
		/// Placed before orderBy in every ORDER BY clause. While it is empty the clause is just
		/// orderBy; any other value must end with a comma to keep the SQL valid.
		/// </summary>
		public static String FIRST_ORDER_BY = string.Empty;


		public GoodController ()
		{
		}

		/// <summary>
		/// Filters on the good's own category and vendor, ignoring ids of zero or less. With
		/// neither filter it returns an empty list rather than every good; for example (5, 0) gives
		/// WHERE idCategory = 5.
		/// </summary>
		public static List<Good> GetList (int idCategory, int idVendor)
		{

			string criterias = string.Empty;
			if (idCategory > 0) {
				criterias = criterias + " idCategory = " + idCategory;
			}
			if (idVendor > 0) {
				if (criterias != string.Empty) {
					criterias = criterias + " AND ";
				}

				criterias = criterias + " idVendor= " + idVendor;
			}

			if (criterias == string.Empty) {
				return new List<Good> (0);
			}

			string query = "SELECT * FROM good WHERE " + criterias + " ORDER BY " + FIRST_ORDER_BY + " " + orderBy;
			System.Console.WriteLine (query);

			return DBManager.GetOjectList<Good> (query, ReadObject);
		}

		/// <summary>
		/// Shared row mapper for every Good-returning query here. It fills only id, name, price,
		/// description and picture URL, and an empty price leaves Price unset.
		/// </summary>
		private static Good ReadObject (DbDataReader reader)
		{
			Good good = new Good ();
			good.Id = int.Parse (reader ["idGood"].ToString ());
			good.Name = reader ["name"].ToString ();
			if (reader ["price"] != null && reader ["price"].ToString () != String.Empty) {
				good.Price = CoreUtility.GetDoubleFromString (reader ["price"].ToString ());
			}
			good.Description = reader ["description"].ToString ();
			good.PictureUrl = reader ["pictureUrl"].ToString ();
			return good;
		}

		/// <summary>
		/// Also matches goods whose category ancestor at categoryLevel equals idCategory. Level 1
		/// tests cat1, the good's own category; level 2 tests its parent cat2; level 3 tests the
		/// grandparent cat3. The OR still keeps goods filed directly under idCategory.
		/// </summary>
		public static List<Good> GetList (int idCategory, int idVendor, int categoryLevel)
		{

			string criterias = string.Empty;
			if (idCategory > 0) {
				criterias = criterias + " (cat" + categoryLevel + ".idCategory = " + idCategory + " or good.idCategory =" + idCategory + ") ";
			}
			if (idVendor > 0) {
				if (criterias != string.Empty) {
					criterias = criterias + " AND ";
				}

				criterias = criterias + " idVendor= " + idVendor;
			}

			if (criterias == string.Empty) {
				return new List<Good> (0);
			}


			string query = "SELECT good.* FROM good inner join category cat1 on good.idCategory=cat1.idCategory ";

			// Outer joins keep goods whose category has no parent, so such goods still reach the
			// WHERE clause.
			if (categoryLevel > 1) {
				query = query + " left outer join category cat2 on cat2.idCategory=cat1.idCategoryParent ";

			}
			if (categoryLevel > 2) {
				query = query + " left outer join category cat3 on cat3.idCategory=cat2.idCategoryParent ";
	
			}

			query = query + " WHERE " + criterias + " ORDER BY " + FIRST_ORDER_BY + " " + orderBy;

			System.Console.WriteLine (query);

			return DBManager.GetOjectList<Good> (query, ReadObject);
		}


		/// <summary>
		/// The same category-tree filter without a vendor, paged with SQLite's "LIMIT offset,
		/// count" form. For example, start 20 and length 10 return rows 21 to 30 in the current
		/// order.
		/// </summary>
		public static List<Good> GetList (int idCategory,  int categoryLevel, int start, int length)
		{

			string criterias = string.Empty;
			if (idCategory > 0) {
				criterias = criterias + " (cat" + categoryLevel + ".idCategory = " + idCategory + " or good.idCategory =" + idCategory + ") ";
			}
					
			if (criterias == string.Empty) {
				return new List<Good> (0);
			}


			string query = "SELECT good.* FROM good inner join category cat1 on good.idCategory=cat1.idCategory ";

			if (categoryLevel > 1) {
				query = query + " left outer join category cat2 on cat2.idCategory=cat1.idCategoryParent ";

			}
			if (categoryLevel > 2) {
				query = query + " left outer join category cat3 on cat3.idCategory=cat2.idCategoryParent ";

			}

			query = query + " WHERE " + criterias + " ORDER BY " + FIRST_ORDER_BY + " " + orderBy;

			query = query + " LIMIT " + start + ", " + length;

			System.Console.WriteLine (query);

			return DBManager.GetOjectList<Good> (query, ReadObject);
		}

		/// <summary>
		/// Counts every row the paged GetList would return across all pages, so callers can work
		/// out page totals. The inner query has no ORDER BY because order does not change a count.
		/// It returns 0 when no category is given.
		/// </summary>
		public static int GetListCount (int idCategory, int categoryLevel)
		{

			string criterias = string.Empty;
			if (idCategory > 0) {
				criterias = criterias + " (cat" + categoryLevel + ".idCategory = " + idCategory + " or good.idCategory =" + idCategory + ") ";
			}

			if (criterias == string.Empty) {
				return 0;
			}


			string innerQuery = "SELECT good.* FROM good inner join category cat1 on good.idCategory=cat1.idCategory ";

			if (categoryLevel > 1) {
				innerQuery = innerQuery + " left outer join category cat2 on cat2.idCategory=cat1.idCategoryParent ";

			}
			if (categoryLevel > 2) {
				innerQuery = innerQuery + " left outer join category cat3 on cat3.idCategory=cat2.idCategoryParent ";
	
			}

			innerQuery = innerQuery + " WHERE " + criterias;

			string fullQuery = "SELECT count(*) FROM (" + innerQuery + ") as R";

			String result = DBManager.GetScalar (fullQuery);

			// A null or non-numeric scalar throws here and yields 0.
			try {
				return int.Parse(result);
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
				Console.WriteLine (ex.StackTrace);
			}

			return 0;
		
		}

		public static Good GetGood (int idGood)
		{	
			string query = "SELECT * FROM good WHERE idGood = " + idGood;
			System.Console.WriteLine (query);

			return  DBManager.GetOject<Good>(query, ReadObject);
		}
	

		/// <summary>
		/// Reads the variant row under the lock and loads its Good after the lock block ends.
		/// idGood stays 0 when no row matched, which skips the Good lookup and returns null.
		/// </summary>
		public static GoodVariant GetGoodVariant (int idGoodVariant)
		{	
			
			String query = "SELECT * FROM goodvariant WHERE idGoodVariant = " + idGoodVariant;

			GoodVariant variant = null;
			int idGood = 0;

			System.Console.WriteLine (query);
			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();

			lock (DBManager.DBLocker) {

				using (SqliteCommand cmd = dbConnection.CreateCommand()) {
					try { 
						cmd.CommandText = query;
						using (SqliteDataReader reader = cmd.ExecuteReader()) {
							if (reader.Read ()) {
								variant = new GoodVariant ();
								variant.Id = int.Parse (reader ["idGoodVariant"].ToString ());
								variant.Name = reader ["name"].ToString ();
		                        if (reader["price"] !=null && reader["price"].ToString() != String.Empty) {
									// Invariant culture parses the stored dot decimal the same way
									// in every locale.
									variant.Price = double.Parse(reader ["price"].ToString (), System.Globalization.CultureInfo.InvariantCulture);
								} 
                                idGood = int.Parse(reader ["idGood"].ToString ());
							} 
						}
					}
					catch (SqliteException ex) { 
						Console.WriteLine (ex.Message);
						Console.WriteLine (ex.StackTrace);
						
					}
					finally {
						
					}
				}

			}

			if (idGood> 0) {
				variant.Good = GetGood (idGood);
				// A price of exactly 0 counts as unset, so the variant takes the good's price; a
				// variant priced 0 under a good priced 150 ends up at 150.
				if (variant.Price == 0.0) {
					variant.Price = variant.Good.Price;
				}
			}

			return variant;

		}


	

		/// <summary>
		/// Lists the distinct values of column optionKey among one good's variants, narrowed by
		/// options already chosen. Each optionValues entry maps a column to a variant id, and only
		/// variants sharing that variant's value in that column are kept. A placeholder row with id
		/// 0 and optionOrder -100000 always comes first. Each real value is paired with the
		/// smallest variant id that carries it.
		/// </summary>
		public static List<GoodVariant.Option> GetVariantsOptionDomain (int idGood, string optionKey, Dictionary<string, int> optionValues, bool isFirst)
		{

			List<GoodVariant.Option> variants = new List<GoodVariant.Option> ();

			string criterias = "idGood = " + idGood;

			if (optionValues.Count > 0) {
				foreach (KeyValuePair<string, int> pair in optionValues) {
					// For example, {color: 12} appends AND color IN (SELECT color FROM goodvariant
					// WHERE idGoodVariant=12).
					criterias = criterias + " AND " + pair.Key + " IN (SELECT " + pair.Key + " FROM  goodvariant WHERE  idGoodVariant=" + pair.Value + ") ";
				}
			}



		

			String query = "SELECT * FROM (SELECT 0 as idGoodVariant, 'Выбрать' as " + optionKey + ", -100000 as optionOrder ";

			// Without isFirst or a prior choice, only the placeholder row is returned.
			if (isFirst || optionValues.Count > 0) {
				// optionOrder keeps the raw column value, so sorting follows the stored value
				// while the display text is cast to varchar.
				query = query + " UNION SELECT min(idGoodVariant) as idGoodVariant, cast(" + optionKey + " as varchar(255)) as " + optionKey + ", " + optionKey + "" +
					" as optionOrder " +
					" FROM goodvariant WHERE " + criterias + " and " + optionKey + " is not null and " + optionKey + " !='' GROUP BY " + optionKey + "";
			}


			query = query + ") as R ORDER BY optionOrder";


			System.Console.WriteLine (query);
			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();

			lock (DBManager.DBLocker) {
				using (SqliteCommand cmd = dbConnection.CreateCommand()) {
					try { 
						cmd.CommandText = query;
						using (SqliteDataReader reader = cmd.ExecuteReader()) {
							while (reader.Read ()) {

								// The name is read from the column aliased as optionKey, so
								// placeholder and real rows have one shape.
								variants.Add (new GoodVariant.Option (optionKey, int.Parse (reader ["idGoodVariant"].ToString ()), reader [optionKey].ToString ()));

							
							} 
						}

					}
					catch (SqliteException ex) { 
						Console.WriteLine (ex.Message);
						Console.WriteLine (ex.StackTrace);
						
					}
					finally {
						
					}
				}
			}



			return variants;


		}

		/// <summary>
		/// Substring match on nameIdx or descriptionIdx, ordered like the other lists. A null or
		/// empty search returns an empty list.
		/// </summary>
		public static List<Good> SearchGoods (string searchCriteria, int idCategory)
		{
			if (searchCriteria == null || searchCriteria == string.Empty) {
				return new List<Good> (0);
			}

			// Doubling single quotes keeps the search text inside the SQL string literal.
			string escapedCriteria = searchCriteria.Replace ("'", "''");
			string query = "SELECT * FROM good WHERE nameIdx  LIKE '%" + escapedCriteria + "%' OR descriptionIdx  LIKE '%" + escapedCriteria + "%' ORDER BY " + FIRST_ORDER_BY + " " + orderBy;
			System.Console.WriteLine (query);
			return DBManager.GetOjectList<Good> (query, ReadObject);
		}




		/// <summary>
		/// Maps variant id to name for one good, sorted by id.
		/// </summary>
		public static SortedDictionary<int, string> GetVariantsDictionary (int idGood)
		{
			SortedDictionary<int, string> variants = new SortedDictionary<int, string> ();


			String query = "SELECT * FROM goodvariant where idGood=" + idGood;
			System.Console.WriteLine (query);
			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();

			lock (DBManager.DBLocker) {
				using (SqliteCommand cmd = dbConnection.CreateCommand()) {
					try { 
						cmd.CommandText = query;
						using (SqliteDataReader reader = cmd.ExecuteReader()) {
							while (reader.Read ()) {

								Console.WriteLine (reader ["idGoodVariant"].ToString () + " " + reader ["name"].ToString ());
								variants.Add (int.Parse (reader ["idGoodVariant"].ToString ()), reader ["name"].ToString ());

							} 
						}

					}
					catch (SqliteException ex) { 
						Console.WriteLine (ex.Message);
						Console.WriteLine (ex.StackTrace);
						
					}
					finally {
						
					}
				}

			}
			return variants;
		}

		/// <summary>
		/// Lazily builds the sort labels and, under the same keys, the ORDER BY fragments that the
		/// SortIndex setter reads. Keys 1 and 2 sort by name ascending and descending; keys 3 and 4
		/// do the same by price.
		/// </summary>
		public static SortedDictionary<int, string> GetGoodsSortDictionary ()
		{

			if (GoodsSortDictionary != null) {
				return GoodsSortDictionary;
			}


			GoodsSortDictionary = new SortedDictionary<int, string> ();
			GoodsOrderByDictionary = new SortedDictionary<int, string> ();


			GoodsSortDictionary.Add (1, "По названию");
			GoodsSortDictionary.Add (2, "По названию");
			GoodsSortDictionary.Add (3, "По цене");
			GoodsSortDictionary.Add (4, "По цене");

			GoodsOrderByDictionary.Add (1, "name");
			GoodsOrderByDictionary.Add (2, "name DESC");
			GoodsOrderByDictionary.Add (3, "price");
			GoodsOrderByDictionary.Add (4, "price DESC");


			return GoodsSortDictionary;


		}

		/// <summary>
		/// Setting stores the key and looks up its ORDER BY text for all later list queries. A key
		/// outside 1 to 4 throws KeyNotFoundException after sortIndex has already changed, and
		/// orderBy keeps its old text.
		/// </summary>
		public static int SortIndex {
			get{ 
				return sortIndex;
			}
			set { sortIndex = value;
				orderBy = GoodsOrderByDictionary [sortIndex];
			}
		}

		/// <summary>
		/// Returns distinct URLs for one good, in idPicture order.
		/// </summary>
		public static List<String> GetPictureUrls (int idGood)
		{	
			List<String> pictureUrls = new List<String> ();
			String query = "SELECT distinct pictureUrl FROM `picture` WHERE idGood=" + idGood + " ORDER BY idPicture";

			System.Console.WriteLine (query);
			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();

			lock (DBManager.DBLocker) {
				using (SqliteCommand cmd = dbConnection.CreateCommand()) {
					try { 
						cmd.CommandText = query;
						using (SqliteDataReader reader = cmd.ExecuteReader()) {
							while (reader.Read ()) {
								pictureUrls.Add (reader ["pictureUrl"].ToString ());
							}
						}
					}
					catch (SqliteException ex) { 
						Console.WriteLine (ex.Message);
						Console.WriteLine (ex.StackTrace);
						
					}
					finally {
						
					}
				}
			}
			return pictureUrls;
		}

		public static void InsertGoodVariant (GoodVariant goodVariant)
		{

			// The price gets two decimals, and any comma becomes a dot, so locales that use a
			// decimal comma still produce valid SQL; 1234.5 becomes 1234.50. Quotes in the name
			// are doubled, a null Name is stored as empty text, and goodVariant.Good must not be
			// null.
			String query = "INSERT INTO goodVariant (idGoodVariant, idGood, name, price) VALUES (" + goodVariant.Id + "," + goodVariant.Good.Id + ",'" + (goodVariant.Name ?? string.Empty).Replace ("'", "''") + "', " + string.Format ("{0:#########0.00}", goodVariant.Price).Replace (",", ".") + ")";
			Console.WriteLine (query);
			DBManager.Execute (query);

		
		}

	}
}
