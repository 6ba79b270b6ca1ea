/*
 * Holds one row of the action table as built by ActionController.ReadAction; the start and stop
 * times are nullable because those columns may hold NULL.
 */
using System;
using Evlelor;

namespace Evlelor.Core
{
	public class Action
	{
		/// <summary>
		/// ActionController.GetAction matches these names as text against the specialType column.
		/// </summary>
		public enum SpecialType 
		{
			bd_reminder,
			return_guest,
			first_present
		};
		
		public int IdAction {get; set;}
        public string name {get; set;}
        public string description_short  {get; set;}
        public string description_full {get; set;}
        public string picture_list_url {get; set;}
        public string picture_background_url {get; set;}
        public DateTime? datetime_start {get; set;}
        public DateTime? datetime_stop {get; set;}
        public bool need_approve {get; set;}
        public int max_usage_count {get; set;}
		public bool ignore_action_button {get; set;}
	}
}
