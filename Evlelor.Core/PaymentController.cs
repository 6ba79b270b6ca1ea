/*
 * Lists and looks up payment methods in the payment table, reading through the shared SQLite
 * connection from DBManager. Only id and name are mapped, so Price stays unset. A SqliteException
 * is printed, and an empty list or null is returned.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Data.Common;
using Mono.Data.Sqlite;


namespace Evlelor.Core
{
	public class PaymentController
	{
		public PaymentController ()
		{
		}

		public static  string createTableQuery =
			"CREATE TABLE `payment` (" +
				"`idPayment` integer primary key," +
				"`name` varchar(512)," +
				"`price` decimal(10,2)" +
				");";
		

		/// <summary>
		/// When a delivery is given and its name lacks the substring "Москв", rows whose name
		/// contains "наличными" are excluded. A null delivery returns every method.
		/// </summary>
		public static List<Payment> GetPaymentList (Delivery delivery)
		{
			List<Payment> payments = new List<Payment> ();

			string query = "SELECT * FROM `payment`";
			if (delivery != null && !delivery.Name.Contains("Москв")) {
				query = query + " WHERE name not like '%наличными%' ";				
			}
			

			System.Console.WriteLine (query);

			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();
			using (SqliteCommand cmd = dbConnection.CreateCommand()) {
				try {
					cmd.CommandText = query;
					using (SqliteDataReader reader = cmd.ExecuteReader()) {
						while (reader.Read ()) {

							Payment payment = new Payment ();
							payment.Id = int.Parse (reader ["idPayment"].ToString ());
							payment.Name = reader ["name"].ToString ();

							payments.Add (payment);
						}
					}
					
				} catch (SqliteException ex) { 
					Console.WriteLine (ex.Message);
					Console.WriteLine (ex.StackTrace);
					
				} finally {
					
				}
			}

			return payments;
		}

		/// <summary>
		/// Returns null when no row matches; if several rows match, the last one read wins.
		/// </summary>
		public static Payment GetPayment (int idPayment)
		{
			Payment payment = null;
			string query = "SELECT * FROM `payment` where idPayment=" + idPayment;

			System.Console.WriteLine (query);

			Mono.Data.Sqlite.SqliteConnection dbConnection = DBManager.GetConnection ();
			using (SqliteCommand cmd = dbConnection.CreateCommand()) {
				try {
					cmd.CommandText = query;
					using (SqliteDataReader reader = cmd.ExecuteReader()) {
						while (reader.Read ()) {

							payment = new Payment ();
							payment.Id = int.Parse (reader ["idPayment"].ToString ());
							payment.Name = reader ["name"].ToString ();

						}
					}
					
				} catch (SqliteException ex) { 
					Console.WriteLine (ex.Message);
					Console.WriteLine (ex.StackTrace);
					
				} finally {
					
				}
			}
			return payment;

		}
	}
}
