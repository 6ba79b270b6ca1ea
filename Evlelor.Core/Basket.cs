/*
 * Keeps a shopping basket in the SQLite table `basket`, where each row holds a good id, a variant
 * id and a quantity. PutToBasket looks for an existing row for the same variant, or for the plain
 * good when the variant id is not positive. If it finds one it adds to that row's quantity through
 * ChangeItemNumber; otherwise it inserts a new row through insertItem. GetTotalPrice and
 * GetBusketItems both join basket with good and left-join goodvariant, taking the variant price
 * when it is positive and the good's price otherwise. All members are static and use the
 * connection from DBManager.GetConnection, and caught database errors are only printed to the
 * console.
 */
using System;
using System.Collections.Generic;

using Evlelor.Core.Goods;
using Mono.Data.Sqlite;

namespace Evlelor.Core
{
    public class Basket
    {
        public Basket()
        {
        }

        /// <summary>
        /// idBasket is the row key that ChangeItemNumber, DeleteItem and BasketItem.Id refer to.
        /// </summary>
        public static string createTableQuery = "CREATE TABLE basket (idBasket integer primary key autoincrement, idGood integer, idGoodVariant integer, number integer);";

        /// <summary>
        /// Adds a quantity of one.
        /// </summary>
        public static void PutToBasket(GoodVariant goodVariant)
        {
            PutToBasket(goodVariant, 1);
        }

        /// <summary>
        /// Merges with an existing row instead of duplicating it. For example, if a row already has
        /// number 2 and this call adds 3, ChangeItemNumber sets that row to 5.
        /// </summary>
        public static void PutToBasket(GoodVariant goodVariant, int number)
        {            
            string query = "SELECT * FROM basket WHERE ";
            // A positive Id is a real variant and is matched alone. Otherwise the good has no
            // variant, and insertItem stores that non-positive Id, so the lookup matches rows by
            // good with idGoodVariant <= 0.
            if (goodVariant.Id > 0)
            {
                query += "idGoodVariant=" + goodVariant.Id;
            }
            else
            {
                query += "idGood=" + goodVariant.Good.Id + " AND idGoodVariant<=0";
            }
            SqliteConnection conn = DBManager.GetConnection();
            using (SqliteCommand cmdSelect = conn.CreateCommand())
            {
                try
                {
                    cmdSelect.CommandText = query;
                    using (SqliteDataReader reader = cmdSelect.ExecuteReader())
                    {
                        // Only the first matching row is read and updated.
                        if (reader.Read())
                        {
                            int id = int.Parse(reader["idBasket"].ToString());
                            int curNumber = int.Parse(reader["number"].ToString());
                            ChangeItemNumber(id, curNumber + number);
                        }
                        else
                        {
                            insertItem(goodVariant, number);
                        }
                    }
                }
                catch (SqliteException cnt_ex)
                {
                    Console.WriteLine(cnt_ex.Message);
                    Console.WriteLine(cnt_ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Sets the quantity outright rather than adding to it. A number of 0 is stored as given
        /// and the row stays; removing a row takes DeleteItem.
        /// </summary>
        public static void ChangeItemNumber(int id, int number)
        {
            string updateQuery = "UPDATE basket SET `number`=" + number+ " WHERE idBasket=" + id;
            Console.WriteLine(updateQuery);
            DBManager.Execute(updateQuery);
        }

        /// <summary>
        /// Removes a single basket row, selected by its idBasket.
        /// </summary>
        public static void DeleteItem(int id)
        {
            string deleteQuery = "DELETE FROM basket WHERE idBasket=" + id;
            Console.WriteLine(deleteQuery);
            DBManager.Execute(deleteQuery);
        }

        /// <summary>
        /// Empties the whole basket table.
        /// </summary>
        public static void Clear()
        {
            string query = "DELETE FROM basket";
            Console.WriteLine(query);
            DBManager.Execute(query);
        }

        /// <summary>
        /// Any exception in the query or in parsing is printed, and the total then stays at 0.
        /// </summary>
        public static double GetTotalPrice()
        {            
            double totalPrice = 0;
            // The price is chosen per row before it is multiplied by number. A missing variant row
            // gives NULL, and NULL > 0 is not true, so the good price is used. Example: a good at
            // 100 with no variant and number 2, plus a variant at 150 with number 1, sums to 350.
            string query = "SELECT sum(CASE WHEN CAST(goodvariant.price AS REAL) > 0 THEN goodvariant.price ELSE good.price END*basket.number) as price FROM basket INNER JOIN good ON good.idGood=basket.idGood LEFT OUTER JOIN goodvariant on basket.idGoodVariant=goodvariant.idGoodVariant;";
            Console.WriteLine(query);
            using (SqliteCommand cmdSelect = DBManager.GetConnection().CreateCommand())
            {
                try
                {
                    cmdSelect.CommandText = query;
                    using (SqliteDataReader reader = cmdSelect.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            totalPrice = CoreUtility.GetDoubleFromString(reader[0].ToString());
                            
                        }
                    }
                }
                catch (Exception cnt_ex)
                {
                    Console.WriteLine(cnt_ex.Message);
                    Console.WriteLine(cnt_ex.StackTrace);
                }
            }
            return totalPrice;
        }

        /// <summary>
        /// Writes goodVariant.Id even when it is 0 or negative, which the `idGoodVariant&lt;=0`
        /// lookup in PutToBasket relies on.
        /// </summary>
        private static void insertItem(GoodVariant goodVariant, int number)
        {
            string insertQuery = "INSERT INTO basket (idGood, idGoodVariant, `number`) VALUES (" + goodVariant.Good.Id + "," + goodVariant.Id + "," + number + ")";
            Console.WriteLine(insertQuery);
            DBManager.Execute(insertQuery);
        }
        

        /// <summary>
        /// Builds one BasketItem per row, with a Good filled from good.* and a GoodVariant on top
        /// of it. On a SqliteException, the items read before the error are still returned.
        /// </summary>
        public static List<BasketItem> GetBusketItems()
        {
            List<BasketItem> listGood = new List<BasketItem>();
            // The variant columns are aliased so they do not clash with good.name and good.price
            // in good.*.
            string query = "SELECT good.*, basket.idBasket, basket.number, basket.idGoodVariant, goodvariant.name as variant_name, goodvariant.price as variant_price FROM basket INNER JOIN good ON good.idGood=basket.idGood LEFT OUTER JOIN goodvariant on basket.idGoodVariant=goodvariant.idGoodVariant;";
            Console.WriteLine(query);
            SqliteConnection conn = DBManager.GetConnection();
            using (SqliteCommand cmdSelect = conn.CreateCommand())
            {
                try
                {
                    cmdSelect.CommandText = query;
                    using (SqliteDataReader reader = cmdSelect.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            BasketItem basketItem = new BasketItem();
                            basketItem.Id = int.Parse(reader["idBasket"].ToString());
                            basketItem.Number = int.Parse(reader["number"].ToString());

                            Good good = new Good();
                            good.Id = int.Parse(reader["idGood"].ToString());
                            good.Name = reader["name"].ToString();
                            good.Price = CoreUtility.GetDoubleFromString(reader["price"].ToString());
                            good.Description = reader["description"].ToString();
                            good.PictureUrl = reader["pictureUrl"].ToString();

                            // A value of 0 or less means the row was stored for the plain good.
                            int idGoodVariant = int.Parse(reader["idGoodVariant"].ToString());
                            if (idGoodVariant > 0)
                            {
                                GoodVariant variant = new GoodVariant();
                                variant.Id = idGoodVariant;
                                variant.Good = good;
                                variant.Name = reader["variant_name"].ToString();
                                // This is the same fallback as the CASE in GetTotalPrice. An empty
                                // or non-positive variant price makes the variant take the good's
                                // price.
                                if (reader["variant_price"] != null && reader["variant_price"].ToString()!=String.Empty && CoreUtility.GetDoubleFromString(reader["variant_price"].ToString()) > 0)
                                {
                                    variant.Price = CoreUtility.GetDoubleFromString(reader["variant_price"].ToString());
                                }
                                else
                                {
                                    variant.Price = good.Price;
                                }
                                // Options are not part of this query, so an empty dictionary is
                                // set.
                                variant.VariantOptions = new Dictionary<string, string>();
                                basketItem.GoodVariant = variant;
                            }
                            else
                            {
                                basketItem.GoodVariant = new GoodVariant(good);
                            }

                            listGood.Add(basketItem);
                        }                        
                    }
                }
                catch (SqliteException cnt_ex)
                {
                    Console.WriteLine(cnt_ex.Message);
                    Console.WriteLine(cnt_ex.StackTrace);
                }
                return listGood;
            }
        }

    }

    /// <summary>
    /// One basket row as returned by GetBusketItems. Id is the idBasket value to pass to
    /// ChangeItemNumber or DeleteItem.
    /// </summary>
    public class BasketItem
    {
        public BasketItem()
        {
        }

        public int Id { get; set; }

        public GoodVariant GoodVariant { get; set; }

        public int Number { get; set; } // количество
    }
}
