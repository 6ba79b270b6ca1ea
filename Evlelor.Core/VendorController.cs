/*
 * Reads vendor rows into Vendor objects, filling Id and Name only, and returns them as a list, a
 * single vendor or a SortedDictionary from id to name. The list and dictionary forms narrow the
 * rows to one category through category2vendor when idCategory is positive. These methods call
 * DBManager.GetConnection and run their readers directly rather than through DBManager's locked
 * helpers, logging and swallowing SqliteException in the same way.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Evlelor.Core
{
    public class VendorController
    {
          /*Query for creating vendor table*/
        public static string createTableQuery = "CREATE TABLE vendor (" +
                                                  "idVendor integer primary key, " +
                                                  "name varchar(255), " + 
                                                  "nameIdx varchar(255)" +
                                                ");";

        public VendorController()
        {
        }

        public static List<Vendor> GetList(int idCategory)
        {
            List<Vendor> list = new List<Vendor>();

            string selectQuery = "SELECT v.* " +
                                 "FROM vendor v";

            // Zero or a negative id returns every vendor; a positive one, e.g. 4, keeps only
            // vendors with a category2vendor row for category 4. Selecting v.* keeps the join's
            // columns out of the rows.
            if (idCategory > 0)
            {
                selectQuery += " INNER JOIN category2vendor c2v on v.idVendor = c2v.idVendor AND c2v.idCategory = " + idCategory; 
            }

            Console.WriteLine(selectQuery);

            SqliteConnection dbcon = DBManager.GetConnection();

            using (SqliteCommand dbcmd = dbcon.CreateCommand())
            {
                try
                {
                    dbcmd.CommandText = selectQuery;
                    using (SqliteDataReader reader = dbcmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Vendor vendor = new Vendor();

                            // A NULL idVendor reads as "" and int.Parse throws FormatException,
                            // which isn't caught here.
                            vendor.Id = int.Parse(reader["idVendor"].ToString());

                            vendor.Name = reader["name"].ToString();

                            list.Add(vendor);
                        }
                    }
                }
                catch (SqliteException ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
                finally
                {
                }
            }

            return list;
        }

        /// <summary>
        /// Returns vendor by id
        /// </summary>
        /// <param name="idVendor">id of vendor</param>
        /// <returns></returns>
        public static Vendor GetVendor(int idVendor)
        {
            // Stays null when no row matches or the query fails.
            Vendor vendor = null;

            string selectQuery = "SELECT * FROM vendor WHERE idVendor=" + idVendor;

            Console.WriteLine(selectQuery);

            SqliteConnection dbcon = DBManager.GetConnection();

            using (SqliteCommand dbcmd = dbcon.CreateCommand())
            {
                try
                {
                    dbcmd.CommandText = selectQuery;
                    using (SqliteDataReader reader = dbcmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            vendor = new Vendor();

                            vendor.Id = int.Parse(reader["idVendor"].ToString());

                            vendor.Name = reader["name"].ToString();
                        }
                    }
                }
                catch (SqliteException ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
                finally
                {
                }
            }

            return vendor;
        }

        public static SortedDictionary<int, string> GetDictionary(int idCategory)
        {
            // Keys come out in ascending id order whatever order the query returns.
            SortedDictionary<int, string> dict = new SortedDictionary<int, string>();

            string selectQuery = "SELECT v.* " +
                                 "FROM vendor v";

            if (idCategory > 0)
            {
                selectQuery += " INNER JOIN category2vendor c2v on v.idVendor = c2v.idVendor AND c2v.idCategory = " + idCategory; 
            }

            Console.WriteLine(selectQuery);

            SqliteConnection dbcon = DBManager.GetConnection();

            using (SqliteCommand dbcmd = dbcon.CreateCommand())
            {
                try
                {
                    dbcmd.CommandText = selectQuery;
                    using (SqliteDataReader reader = dbcmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Vendor vendor = new Vendor();

                            vendor.Id = int.Parse(reader["idVendor"].ToString());

                            vendor.Name = reader["name"].ToString();

                            // Add throws ArgumentException on a repeated id, for instance when
                            // category2vendor links the same pair twice, and since only
                            // SqliteException is caught that exception leaves the method.
                            dict.Add(vendor.Id, vendor.Name);
                        }
                    }
                }
                catch (SqliteException ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
                finally
                {
                }
            }

            return dict;
        }
    }
}
