/*
 * Reads text settings by key from the constants table one at a time. Also provides a fixed map
 * from page keys to display titles, built on first use and cached in a static property.
 */
using System;
using System.Collections.Generic;

using Mono.Data.Sqlite;

namespace Evlelor.Core
{
    public class Constants
    {        
        public Constants()
        {
        }

        public static string createTableQuery = "CREATE TABLE constants (key ntext, value ntext )";

        private static Dictionary<string, string> constantsNames
        {
            get;
            set;
        }

        public static string GetStringConstant(string name)
        {
            // Doubling single quotes keeps the name inside the SQL string literal; for example,
            // O'Neil becomes O''Neil.
            string safeName = name == null ? null : name.Replace("'", "''");
            string query = "SELECT `value` FROM constants WHERE `key`='" + safeName + "'";
            return DBManager.GetScalar(query);
        }

        /// <summary>
        /// The first call fills the dictionary; later calls return that same instance, so any
        /// change a caller makes to it is seen by every caller.
        /// </summary>
        public static Dictionary<string, string> GetConstantsNames()
        {
            if (constantsNames != null)
            {
                return constantsNames;
            }

            constantsNames = new Dictionary<string, string>();
            constantsNames.Add("infoPage", "О магазине");
            constantsNames.Add("deliveryPage", "Доставка");
            constantsNames.Add("contactsPage", "Контакты");
            constantsNames.Add("paymentPage", "Оплата");
            constantsNames.Add("specOffersPage", "Акции");
            return constantsNames;
        }
    }
}
