/*
 * News item holding a date, name, subject, body and two picture URLs. Two items are equal when
 * their Ids match, and the hash uses that same Id, so items behave consistently as dictionary keys
 * or in sets.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Json;


namespace Evlelor.Core
{
	public class News
	{
		public News ()
		{
		}


		public int Id{ get; set; }

		public DateTime Date{ get; set; }

		public string Name{ get; set; }

		public string Subject{ get; set; }

		public string Body{ get; set; }


		public string PictureListURL { get; set; }

		public string PictureBackgroundURL { get; set; }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != typeof(News))
				return false;
			News a = (News)obj;
			return this.Id == a.Id;
		}

		public override int GetHashCode()
		{
			return this.Id.GetHashCode();
		}


	}
}
