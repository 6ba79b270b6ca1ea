/*
 * Loads Present records from the local present table through DBManager, builds the SQL text and
 * hands each row to the shared ReadPresent mapper. Every query is echoed to the console before it
 * runs.
 */
using System;
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Collections.Generic;

namespace Evlelor.Core
{
    public class PresentController
    {
        public PresentController()
        {

        }

		/// <summary>
		/// A single cached delegate instance wraps ReadPresent and is passed to every DBManager
		/// call below.
		/// </summary>
		private static DBManager.ReadObjectDelegate<Present> 		readPresent = new DBManager.ReadObjectDelegate<Present>(ReadPresent);

		public static List<Present> GetList()
		{
			String sql = "SELECT * FROM present";
			Console.WriteLine(sql);
			return DBManager.GetOjectList<Present>(sql, readPresent);
		}
		/// <summary>
		/// A null or empty array returns every row. Otherwise the ids become a comma list, so {3,
		/// 7, 12} adds "WHERE idPresent not in (3,7,12)". The values are integers, so they need no
		/// quoting.
		/// </summary>
		public static List<Present> GetListExceptIds(Int32[] ids)
		{
			String sql = "SELECT * FROM present ";
			
			if(ids != null && ids.Length > 0)
			{
				var sb = new System.Text.StringBuilder();
				for (int i = 0; i < ids.Length; i++)
				{
					sb.Append(ids[i].ToString());
					if(i != ids.Length - 1)
					{
						sb.Append(",");
					}
				}
				
				sql += " WHERE idPresent not in (" + sb + ")";
				
			}
			
			Console.WriteLine(sql);
			return DBManager.GetOjectList<Present>(sql, readPresent);
		}

		public static Present GetPresent(int idPresent)
		{
			String sql = "SELECT * FROM present WHERE idPresent = " +idPresent;
			Console.WriteLine(sql);
			return DBManager.GetOject<Present>(sql, readPresent);
		}

		static Present ReadPresent(DbDataReader reader)
		{
			Present present = new Present();

			present.IdPresent  		  = reader.GetInt32(reader.GetOrdinal("IdPresent"));
			present.name  		  = reader.GetString(reader.GetOrdinal("name"));
			present.description_full  = reader.GetString(reader.GetOrdinal("descriptionfull"));
			present.description_short  = reader.GetString(reader.GetOrdinal("descriptionshort"));
			present.picture_list_url  = reader.GetString(reader.GetOrdinal("pictureListURL"));
			present.picture_background_url  = reader.GetString(reader.GetOrdinal("pictureBackgroundURL"));
			present.price  = reader.GetInt32(reader.GetOrdinal("price"));



			// The type column is read inside a try block. The text "present" maps to PRESENT and
			// any other value maps to DISCOUNT. If the read fails, the error is swallowed and
			// current_type keeps whatever value Present gave it on construction.
			try
			{
				string typeText = reader.GetString(reader.GetOrdinal("type"));
				if(typeText=="present")
				{
					present.current_type = Present.PresentType.PRESENT;
				}
				else
				{
					present.current_type = Present.PresentType.DISCOUNT;
				}
			}
			catch
			{
			}

			return present;
		}

    }
}
