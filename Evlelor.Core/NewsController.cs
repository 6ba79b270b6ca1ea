/*
 * Reads news rows through DBManager, newest first by default, and maps each row with ReadNews.
 * Sorting is shared static state: GetSortDictionary builds the labels and their ORDER BY
 * fragments, and the SortIndex setter switches orderBy, so GetSortDictionary must run first.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Data.Common;

using Mono.Data.Sqlite;


namespace Evlelor.Core
{
	public class NewsController
	{


		public NewsController ()
		{
		}


		/// <summary>
		/// A limit of zero or less returns every row.
		/// </summary>
		public static List<News> GetList (int limit) {

			string query = "SELECT * FROM news  ORDER BY " + orderBy;
			if (limit>0) {
				query = query + " LIMIT 0, " + limit;
			}
			System.Console.WriteLine (query);

			return DBManager.GetOjectList<News> (query, ReadNews);
		}


		/// <summary>
		/// start is an offset that applies only when limit is positive; (10, 5) gives LIMIT 10, 5.
		/// </summary>
		public static List<News> GetSubList (int start, int limit) 
		{

			string query = "SELECT * FROM news  ORDER BY " + orderBy;
			if (limit>0) {
				query = query + " LIMIT " + start + ", " + limit;
			}
			System.Console.WriteLine (query);

			return DBManager.GetOjectList<News> (query, ReadNews);
		}


		public static News GetNews(int idNews) {
			
			string query = "SELECT * FROM news WHERE idNews = " + idNews;

			
			
			System.Console.WriteLine (query);

			return DBManager.GetOject<News> (query, ReadNews);
		}


		/// <summary>
		/// The date uses culture-dependent DateTime.Parse; any column that fails to parse throws
		/// out of the mapper.
		/// </summary>
		private static News ReadNews(DbDataReader reader) {
			return new  News{
				Id= int.Parse(reader ["idNews"].ToString ()),
				Name= reader ["name"].ToString (),
				Subject = reader ["subject"].ToString (),
				Date = DateTime.Parse(reader ["date"].ToString ()),
				Body = reader ["body"].ToString (),
				PictureListURL = reader["pictureListURL"].ToString(),
				PictureBackgroundURL = reader["pictureBackgroundURL"].ToString()
			};
		}

		private static SortedDictionary<int, string> SortDictionary;

		private static SortedDictionary<int, string> OrderByDictionary;

		public static SortedDictionary<int, string> GetSortDictionary ()
		{
			if (SortDictionary != null) {
				return SortDictionary;
			}

			SortDictionary = new SortedDictionary<int, string> ();
			OrderByDictionary = new SortedDictionary<int, string> ();


			SortDictionary.Add (1, "По дате");
			SortDictionary.Add (2, "По дате");
			

			// Key 1 is newest first and matches the default orderBy; key 2 is oldest first.
			OrderByDictionary.Add (1, "date DESC");
			OrderByDictionary.Add (2, "date");

			return SortDictionary;


		}

		private static int sortIndex = 1;
		private static string orderBy = "date DESC";
		public static int SortIndex {
			get{ 
				return sortIndex;
			}
			set { sortIndex = value;
				orderBy= OrderByDictionary[sortIndex];
			}
		}

	}
}
