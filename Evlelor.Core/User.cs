/*
 * User is a plain record of one user row whose Balance setter raises the static OnBalanceChanged
 * event and whose equality compares all six properties. UserController turns SELECT statements on
 * the user table into User objects by handing ReadUser to DBManager.GetOjectList or GetOject, so
 * every loaded row also passes through the Balance setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Evlelor.Core
{
    public class User
    {
        /// <summary>
        /// Static, so one subscription hears every User instance, with the instance as sender. It
        /// fires on every assignment, including an unchanged value and the one made in ReadUser.
        /// </summary>
        public static event EventHandler<EventArgs> OnBalanceChanged;

        private double balance = 0;

        public User()
        {
        }

        /// <summary>
        /// Values match the integers stored in the status column; ReadUser casts them without a
        /// range check.
        /// </summary>
        public enum USER_TYPE { 
            ACTIVE = 1,
            BANKRUPT = 2
        };

        /// <summary>
        /// Returns a fixed label for each known value and null for anything else, such as a status
        /// of 3 read from the database.
        /// </summary>
        public static string GetUserType(USER_TYPE type)
        {
            string res = null;
            switch (type)
            {
                case USER_TYPE.ACTIVE:
                    res = "Активен";
                    break;
                case USER_TYPE.BANKRUPT:
                    res = "Банкрот";
                    break;
            }

            return res;
        }

        
        public int IdUser { get; set; }
        public string Login{ get; set; }
        public USER_TYPE Status { get; set; }
        public double Balance
        { 
            get { return balance; }
            set
            {
                balance = value;
                if (OnBalanceChanged != null)
                {
                    OnBalanceChanged(this, EventArgs.Empty);
                }
            }
        }
        public double PosLat { get; set; }
        public double PosLon { get; set; }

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

            // The exact type test means an instance of a subclass never equals a User.
            if (obj.GetType() != typeof (User))
            {
                return false;
            }

            User toCompare = (User) obj;

            // Doubles are compared with ==, so a NaN balance or coordinate makes two otherwise
            // identical users unequal.
            return IdUser == toCompare.IdUser && Login == toCompare.Login && Status == toCompare.Status && Balance == toCompare.Balance && PosLat == toCompare.PosLat && PosLon == toCompare.PosLon;
        }

        public override int GetHashCode()
        {
            // Built from the same fields Equals compares, so equal users hash alike; since all are
            // settable, changing one while the User sits in a hash-based collection changes its
            // hash.
            return IdUser.GetHashCode() ^ (Login!=null ? Login.GetHashCode() : 0) ^ Status.GetHashCode() ^ Balance.GetHashCode() ^ PosLat.GetHashCode() ^ PosLon.GetHashCode();
        }
    }

    /// <summary>
    /// Contains methods for reading users from the local database
    /// </summary>
    public class UserController
    {
        public UserController()
        {
        }

        /*Query for creating user table*/
        public static string createTableQuery = "CREATE TABLE user (" +
                                                "idUser integer primary key, " +
                                                "login varchar(255), " +
                                                "status integer, " +
                                                "balance decimal(10,2), " +
                                                "posLat decimal(10,6), " +
                                                "posLon decimal(10,6)" +
                                                "); ";

        /// <summary>
        /// Returns list of all users
        /// </summary>
        /// <returns></returns>
        public static List<User> GetList()
        {
            string selectQuery = "SELECT * FROM user ";

            Console.WriteLine(selectQuery);
            return DBManager.GetOjectList<User>(selectQuery, ReadUser);
        }

        /// <summary>
        /// Returns list of all users, except those with the given ids
        /// </summary>
        /// <returns></returns>
        public static List<User> GetListExceptIds(int[] ids)
        {
            string selectQuery = "SELECT * FROM user ";

            // Null or empty ids returns every user. Example: {3, 5} yields "SELECT * FROM user
            // WHERE idUser not in (3,5)".
            if (ids != null && ids.Length > 0)
            {
                var builder = new StringBuilder();

                for (int i = 0; i < ids.Length; i++)
                {
                    builder.Append(ids[i].ToString());

                    if (i != ids.Length - 1)
                    {
                        builder.Append(",");
                    }
                }
                
                selectQuery += " WHERE idUser not in (" + builder + ")";
            }

            Console.WriteLine(selectQuery);
            return DBManager.GetOjectList<User>(selectQuery, ReadUser);
        }

        /// <summary>
        /// Returns user by id
        /// </summary>
        /// <param name="idUser">id of user</param>
        /// <returns></returns>
        public static User GetUser(int idUser)
        {
            string selectQuery = "SELECT * FROM user WHERE idUser = " + idUser;
            Console.WriteLine(selectQuery);
            // The result is null when no row matches.
            return DBManager.GetOject<User>(selectQuery, ReadUser);
        }

        /// <summary>
        /// Returns user by login
        /// </summary>
        /// <param name="login">login of user</param>
        /// <returns></returns>
        public static User GetUser(string login)
        {
            // Quotes in the login are doubled, and a null login searches for the empty string.
            string selectQuery = "SELECT * FROM user WHERE login = '" + (login ?? string.Empty).Replace("'", "''") + "'";
            Console.WriteLine(selectQuery);
            return DBManager.GetOject<User>(selectQuery, ReadUser);
        }

        private static User ReadUser(System.Data.Common.DbDataReader reader)
        {
            User user = new User();

            // idUser and status go through int.Parse, so a NULL in either (read as "") throws
            // FormatException, which GetOject and GetOjectList don't catch.
            user.IdUser = int.Parse(reader["idUser"].ToString());

            user.Login = reader["login"].ToString();

            user.Status = (User.USER_TYPE)int.Parse(reader["status"].ToString());

            // The indexer yields DBNull rather than null for SQL NULL, and DBNull prints as "", so
            // the emptiness test is what skips NULL columns and leaves the property at 0.
            if (reader["balance"] != null && reader["balance"].ToString() != string.Empty)
            {
                try
                {
                    user.Balance = CoreUtility.GetDoubleFromString(reader["balance"].ToString());
                }
                catch (Exception ex)
                {
                }
            }

            if (reader["posLon"] != null && reader["posLon"].ToString() != string.Empty)
            {
                try
                {
                    user.PosLon = CoreUtility.GetDoubleFromString(reader["posLon"].ToString());
                }
                catch (Exception ex)
                {
                }
            }

            if (reader["posLat"] != null && reader["posLat"].ToString() != string.Empty)
            {
                try
                {
                    user.PosLat = CoreUtility.GetDoubleFromString(reader["posLat"].ToString());
                }
                catch (Exception ex)
                {
                }
            }

            return user;
        }
    }
}
