/*
 * Reads actions from the local database and filters them by how often each has been used. Usage
 * counts are kept in platform default storage under keys "action_count_<id>", not in the action
 * table. The static constructor subscribes to the data-update-finished event, so after a sync the
 * counts are rebuilt from the log table. GetAllowedList runs GetList and then FilterActions, which
 * compares each action's stored count with its limit.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Evlelor;
using Evlelor.Core;

namespace Evlelor.Core
{
	public class ActionController
	{
		/// <summary>
		/// The handler is attached only when the class is first used, so an update that finishes
		/// before then does not refresh the counts.
		/// </summary>
		static ActionController()
		{
			EventsHandler.OnDataUpdateFinished += delegate {
				UpdateActionUsageCountFromDB();
			};
		}

		#region ActionController object methods:
		public static List<Action> GetList()
		{
			// `datetimeStop IS NULL` sorts as 0 or 1, so rows that have a stop time come first,
			// newest stop first, and open-ended rows follow; ties go to the higher id.
			var commandStr = "SELECT * FROM action ORDER BY datetimeStop IS NULL, datetimeStop DESC, idAction DESC";
			Console.WriteLine(commandStr);
			return DBManager.GetOjectList<Action>(commandStr, ReadAction);
		}
		public static List<Action> GetAllowedList()
		{
			return FilterActions(GetList());
		}
		public static Action GetAction(int idAction)
		{
			var commandStr = "SELECT * FROM action WHERE idAction = " + idAction;
			Console.WriteLine(commandStr);
			return DBManager.GetOject<Action>(commandStr, ReadAction);
		}
		public static Action GetAction(Action.SpecialType specialType)
		{
			var commandStr = "SELECT * FROM action WHERE specialType = '" + specialType + "'";
			Console.WriteLine(commandStr);
			return DBManager.GetOject<Action>(commandStr, ReadAction);
		}
		/// <summary>
		/// Only the two datetime columns are tested for NULL; every other column is read directly
		/// by name.
		/// </summary>
		private static Action ReadAction(DbDataReader reader)
		{
			var action = new Action();
			
			action.IdAction = reader.GetInt32(reader.GetOrdinal("IdAction"));
			action.name = reader.GetString(reader.GetOrdinal("name"));
			action.description_full = reader.GetString(reader.GetOrdinal("descriptionfull"));
			action.description_short = reader.GetString(reader.GetOrdinal("descriptionshort"));
			action.picture_list_url = reader.GetString(reader.GetOrdinal("pictureListURL"));
			action.picture_background_url = reader.GetString(reader.GetOrdinal("pictureBackgroundURL"));
			action.max_usage_count = reader.GetInt32 (reader.GetOrdinal ("maxUsageCount"));
			
			if (reader.IsDBNull(reader.GetOrdinal("datetimeStart"))) {
				action.datetime_start = null;
			} else {
				action.datetime_start = reader.GetDateTime (reader.GetOrdinal ("datetimeStart"));
			}
			if (reader.IsDBNull(reader.GetOrdinal("datetimeStop"))) {
				action.datetime_stop = null;
			} else {
				action.datetime_stop = reader.GetDateTime (reader.GetOrdinal ("datetimeStop"));
			}
			action.need_approve = reader.GetBoolean (reader.GetOrdinal ("needApprove"));
			action.ignore_action_button = reader.GetBoolean (reader.GetOrdinal ("ignoreActionButton"));
			
			return action;
		}

		/// <summary>
		/// A max_usage_count of 0 means no limit. Otherwise, with a limit of 3, a stored count of 2
		/// keeps the action and a count of 3 drops it.
		/// </summary>
		protected static List<Action> FilterActions(List<Action> actionList)
		{
			var list = new List<Action>();
			foreach (Action action in actionList)
			{
				Console.WriteLine("action = " + action.IdAction + ", max_usage_count = " + action.max_usage_count);
				if (action.max_usage_count == 0 || GetActionUsageCount (action.IdAction) < action.max_usage_count)
				{
					list.Add(action);
				}
			}
			return list;
		}

		public static void SetActionUsageCount(int idAction, int count)
		{
			Console.WriteLine("set action_count_" + idAction + "=" + count);
			IPlatformUtility.Instance.SaveDefaultInteger("action_count_" + idAction, count);
		}

		public static int GetActionUsageCount(int idAction)
		{
			Console.WriteLine("get action_count_" + idAction + "=" + IPlatformUtility.Instance.GetDefaultInteger("action_count_" + idAction));
			return IPlatformUtility.Instance.GetDefaultInteger("action_count_" + idAction);
		}

		/// <summary>
		/// Only ids that appear in the log are written, so an action with no log rows keeps
		/// whatever count was stored before. Rows whose idObject is NULL are skipped.
		/// </summary>
		protected static void UpdateActionUsageCountFromDB()
		{
			string commandStr = "SELECT idObject, count(*) as c FROM `log` WHERE actionType = 'action' GROUP BY idObject ORDER BY idObject";
			DBManager.ProcessResult(commandStr, delegate (DbDataReader reader) {
				if (!reader.IsDBNull(reader.GetOrdinal("idObject"))) {
					int idObject = reader.GetInt32 (reader.GetOrdinal ("idObject"));
					int c = reader.GetInt32 (reader.GetOrdinal ("c"));
					SetActionUsageCount (idObject, c);
				}
			});
		}

		#endregion
	}
}
