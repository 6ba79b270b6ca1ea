/*
 * Defines the Shop record and reads shops from the local shop table through DBManager, building
 * the SQL text and mapping each row with readShop. Shops compare equal by Id, so they can be
 * deduplicated in sets and dictionaries.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Evlelor.Core
{
    public class Shop
    {
        public Shop()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string City { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public string Phone { get; set; }

        public string WorkHours { get; set; }

        public string PictureListUrl { get; set; }
        public string PictureBackgroundUrl { get; set; }

        public double LocationLatitude { get; set; }

        public double LocationLongitude { get; set; }

        /// <summary>
        /// Not a database column. readShop never sets it, so it stays 0 unless the caller fills it
        /// in.
        /// </summary>
        public double DistanceFromCurrentLocation { get; set; }

        /// <summary>
        /// Equality depends only on Id and requires the exact type Shop. An instance of a derived
        /// type therefore never equals a Shop, even with the same Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != typeof(Shop))
            {
                return false;
            }

            Shop other = (Shop)obj;
            return this.Id == other.Id;
        }

        /// <summary>
        /// Hashes the same Id that Equals compares, which keeps the two consistent for hashed
        /// collections.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }

    public class ShopController
    {
        #region ReadObjectDelegates

        private static DBManager.ReadObjectDelegate<Shop> shopReader = new DBManager.ReadObjectDelegate<Shop>(readShop);

        #endregion

        #region Methods

        public static List<Shop> GetList()
        {
            return GetList(null);
        }

        /// <summary>
        /// A null or empty city returns all shops. Otherwise single quotes are doubled before the
        /// name is embedded, so O'Hara becomes WHERE city='O''Hara'.
        /// </summary>
        public static List<Shop> GetList(string city)
        {
            string sql = "SELECT * FROM shop";

            if (city != null && city != string.Empty)
            {
                sql += " WHERE city='" + city.Replace("'", "''") + "'";
            }

            Console.WriteLine(sql);
            return DBManager.GetOjectList<Shop>(sql, shopReader);
        }

        /// <summary>
        /// A null or empty array applies no filter. Otherwise the ids are joined with commas, so
        /// {4, 9} produces WHERE idShop not in(4,9).
        /// </summary>
        public static List<Shop> GetListExceptIds(int[] ids)
        {
            string sql = "SELECT * FROM shop";

            if (ids != null && ids.Length > 0)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < ids.Length; i++)
                {
                    sb.Append(ids[i].ToString());
                    if (i != ids.Length - 1)
                    {
                        sb.Append(",");
                    }
                }

                sql += " WHERE idShop not in(" + sb + ")";
            }

            Console.WriteLine(sql);
            return DBManager.GetOjectList<Shop>(sql, shopReader);
        }

        public static Shop GetShop(int idShop)
        {
            string sql = "SELECT * FROM shop WHERE idShop=" + idShop;
            Console.WriteLine(sql);
            return DBManager.GetOject<Shop>(sql, shopReader);
        }

        /// <summary>
        /// Every column is read by name and converted through ToString, so a database null comes
        /// out as an empty string. The id is then parsed back with int.Parse.
        /// </summary>
        private static Shop readShop(DbDataReader reader)
        {
            Shop shop = new Shop();
            shop.Id = int.Parse(reader["idShop"].ToString());
            shop.Name = reader["name"].ToString();
            shop.City = reader["city"].ToString();
            shop.Address = reader["address"].ToString();
            shop.Description = reader["description"].ToString();
            shop.Phone = reader["phone"].ToString();
            shop.PictureListUrl = reader["pictureListUrl"].ToString();
            shop.PictureBackgroundUrl = reader["pictureBackgroundUrl"].ToString();
            shop.WorkHours = reader["workHours"].ToString();

            // Coordinates are parsed only when non-empty, and a parse failure is swallowed. A
            // missing or malformed value therefore leaves the coordinate at 0.
            if (reader["latitude"] != null && reader["latitude"].ToString() != string.Empty)
            {
                try
                {
                    shop.LocationLatitude = CoreUtility.GetDoubleFromString(reader["latitude"].ToString());
                }
                catch (Exception)
                {
                }
            }

            if (reader["longitude"] != null && reader["longitude"].ToString() != string.Empty)
            {
                try
                {
                    shop.LocationLongitude = CoreUtility.GetDoubleFromString(reader["longitude"].ToString());
                }
                catch (Exception)
                {
                }
            }

            return shop;
        }

        #endregion
		
		#region Работа с группами объектов

        /// <summary>
        /// Returns each city once. No ORDER BY is given, so the order is whatever the database
        /// yields.
        /// </summary>
        public static List<string> GetCityList()
        {
            string sql = "SELECT distinct city FROM shop";
            Console.WriteLine(sql);
            return DBManager.GetStringList(sql);
        }
		
        #endregion
    }
}
