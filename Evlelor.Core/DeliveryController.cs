/*
 * Reads delivery options from the SQLite delivery table. GetDeliveryList maps every row and
 * GetDelivery maps a single id, filling Delivery objects the same way. A SqliteException is
 * printed, and then the rows read so far, or null for a single lookup, are returned.
 */
using System;
using System.Collections.Generic;

using Mono.Data.Sqlite;

namespace Evlelor.Core
{
    public class DeliveryController
    {
        /// <summary>
        /// decimal(10,2) prices come back through the reader and are converted with
        /// CoreUtility.GetDoubleFromString.
        /// </summary>
        public static string createTableQuery = "CREATE TABLE `delivery` (`idDelivery` integer primary key,`name` varchar(512),`price` decimal(10,2));";

        public DeliveryController()
        {
        }

        /// <summary>
        /// Returns an empty list when the table has no rows.
        /// </summary>
        public static List<Delivery> GetDeliveryList()
        {
            List<Delivery> list = new List<Delivery>();            
            string query = "SELECT * FROM `delivery`";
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
                            Delivery item = new Delivery();
                            item.Id = int.Parse(reader["idDelivery"].ToString());
                            item.Name = reader["name"].ToString();
                            // A NULL price reads as an empty string and leaves Price at 0.
                            if (reader["price"] != null && reader["price"].ToString() != string.Empty)
                            {
                                item.Price = CoreUtility.GetDoubleFromString(reader["price"].ToString());
                            }
                            list.Add(item);
                        }                        
                    }
                }
                catch (SqliteException cnt_ex)
                {
                    Console.WriteLine(cnt_ex.Message);
                    Console.WriteLine(cnt_ex.StackTrace);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns null when no row matches. The loop overwrites the result, so if several rows
        /// matched, the last one would be returned.
        /// </summary>
        public static Delivery GetDelivery(int idDelivery)
        {
            Delivery delivery = null;
            string query = "SELECT * FROM `delivery` where idDelivery=" + idDelivery;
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
                            delivery = new Delivery();
                            delivery.Id = int.Parse(reader["idDelivery"].ToString());
                            delivery.Name = reader["name"].ToString();
                            if (reader["price"] != null && reader["price"].ToString() != string.Empty)
                            {
                                delivery.Price = CoreUtility.GetDoubleFromString(reader["price"].ToString());
                            }                        
                        }
                    }
                }
                catch (SqliteException cnt_ex)
                {
                    Console.WriteLine(cnt_ex.Message);
                    Console.WriteLine(cnt_ex.StackTrace);
                }
            }
            return delivery;
        }
    }
}
